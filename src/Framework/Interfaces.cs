using System;

namespace Torritix.Client.Framework.Interfaces
{
    /// <summary>
    /// The agent service that loads the plugins: it raises named events and hands out its loaded plugins.
    /// </summary>
    public interface IAgent
    {
        /// <summary>
        /// Subscribes the handler to the named event.
        /// </summary>
        void RegisterForEvent(string eventName, EventHandler<EventManagerArgs> handler);

        /// <summary>
        /// Removes the handler from the named event.
        /// </summary>
        void UnregisterForEvent(string eventName, EventHandler<EventManagerArgs> handler);

        /// <summary>
        /// Returns the loaded plugin that publishes the given interface, or null when none is loaded.
        /// </summary>
        object GetLoadedPlugin(Type publishedInterface);
    }

    /// <summary>
    /// Arguments of an event raised by the agent.
    /// </summary>
    public class EventManagerArgs : EventArgs
    {
    }
}
