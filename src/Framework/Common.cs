using System;

namespace Torritix.Client.Framework.Common
{
    /// <summary>
    /// Describes a plugin to the agent.
    /// </summary>
    public class AgentPluginInfo
    {
        /// <summary>
        /// Gets or sets the plugin name.
        /// </summary>
        public string PluginName { get; set; }

        /// <summary>
        /// Gets or sets the plugin id.
        /// </summary>
        public Guid PluginGuid { get; set; }

        /// <summary>
        /// Gets or sets the plugin version.
        /// </summary>
        public string PluginVersion { get; set; }

        /// <summary>
        /// Gets or sets the plugin description.
        /// </summary>
        public string PluginDescription { get; set; }

        /// <summary>
        /// Gets or sets the plugin api version.
        /// </summary>
        public string PluginApiVersion { get; set; }
    }
}
