using System;
using Torritix.Client.Framework.Interfaces;

namespace Torritix.SupportAssist.Client.ServiceRegistry
{
    /// <summary>
    /// Finds the agent's other plugins.
    /// </summary>
    public interface IPluginResolver
    {
        /// <summary>
        /// The agent's loaded plugin that publishes the given interface, or null.
        /// </summary>
        object GetInternalPlugin(IAgent agent, Type pluginType);
    }

    /// <summary>
    /// Asks the agent for its loaded plugin by published interface.
    /// </summary>
    public class PluginResolver : IPluginResolver
    {
        /// <inheritdoc/>
        public object GetInternalPlugin(IAgent agent, Type pluginType)
        {
            return agent?.GetLoadedPlugin(pluginType);
        }
    }
}
