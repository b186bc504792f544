// Stand-in of the agent service that loads the FileUpload plugin (events, plugin lookup); a
// stand-in, not the real agent.
using System;
using System.Collections.Generic;
using System.Threading;
using Torritix.Client.Framework.Interfaces;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.Plugin.FileUploads;

namespace Agent
{
    /// <summary>
    /// The agent as the plugin sees it: named events and the agent's other plugins, which answer
    /// from <see cref="State"/>.
    /// </summary>
    public class StandInAgent : IAgent, IDisposable
    {
        private const string LastStartEvent = "UploadFailedCollections";
        private readonly Dictionary<string, EventHandler<EventManagerArgs>> _events = new Dictionary<string, EventHandler<EventManagerArgs>>();
        private readonly object _eventsLock = new object();

        /// <summary>
        /// Creates the agent and its stand-in plugins over the given state.
        /// </summary>
        public StandInAgent(AgentState state)
        {
            State = state;
            CentralDataStore = new StandInCentralDataStore(this);
            PolicyManager = new StandInPolicyManager(this);
            MyAccount = new StandInMyAccount(this);
            RegistrationManager = new StandInRegistrationManager(this);
            Scheduler = new StandInScheduler(this);
            SharedPlugin = new StandInSharedPlugin(this);
        }

        /// <summary>
        /// The state the stand-in plugins answer from; read at every call, so it may be replaced or
        /// changed at any time.
        /// </summary>
        public AgentState State { get; set; }

        /// <summary>The central data store stand-in.</summary>
        public StandInCentralDataStore CentralDataStore { get; }

        /// <summary>The policy manager stand-in.</summary>
        public StandInPolicyManager PolicyManager { get; }

        /// <summary>The account stand-in.</summary>
        public StandInMyAccount MyAccount { get; }

        /// <summary>The registration manager stand-in.</summary>
        public StandInRegistrationManager RegistrationManager { get; }

        /// <summary>The scheduler stand-in.</summary>
        public StandInScheduler Scheduler { get; }

        /// <summary>The shared plugin stand-in.</summary>
        public StandInSharedPlugin SharedPlugin { get; }

        /// <summary>
        /// Creates the plugin the way the agent does, starts it and waits until its start has
        /// finished (its last step subscribes to "UploadFailedCollections"), then 200 ms more.
        /// Throws <see cref="TimeoutException"/> when the start does not finish in time; the
        /// plugin's log lines say why.
        /// </summary>
        public static FileUpload StartFileUpload(StandInAgent agent, TimeSpan timeout)
        {
            int handlersBefore = agent.HandlerCount(LastStartEvent);
            var fileUpload = new FileUpload(agent);
            fileUpload.OnStartPlugin();

            DateTime deadline = DateTime.UtcNow + timeout;
            while (agent.HandlerCount(LastStartEvent) <= handlersBefore)
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException($"The FileUpload plugin did not finish its start within {timeout.TotalSeconds} s.");
                }
                Thread.Sleep(50);
            }
            Thread.Sleep(200);
            return fileUpload;
        }

        /// <summary>
        /// Subscribes the handler to the named event.
        /// </summary>
        public void RegisterForEvent(string eventName, EventHandler<EventManagerArgs> handler)
        {
            lock (_eventsLock)
            {
                _events.TryGetValue(eventName, out EventHandler<EventManagerArgs> handlers);
                _events[eventName] = handlers + handler;
            }
        }

        /// <summary>
        /// Removes the handler (compared by delegate equality) from the named event.
        /// </summary>
        public void UnregisterForEvent(string eventName, EventHandler<EventManagerArgs> handler)
        {
            lock (_eventsLock)
            {
                if (_events.TryGetValue(eventName, out EventHandler<EventManagerArgs> handlers))
                {
                    handlers -= handler;
                    if (handlers == null)
                    {
                        _events.Remove(eventName);
                    }
                    else
                    {
                        _events[eventName] = handlers;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the handlers of the named event now, on the calling thread.
        /// </summary>
        public void RaiseEvent(string eventName)
        {
            EventHandler<EventManagerArgs> handlers;
            lock (_eventsLock)
            {
                _events.TryGetValue(eventName, out handlers);
            }
            handlers?.Invoke(this, new EventManagerArgs());
        }

        /// <summary>
        /// Whether any handler is subscribed to the named event.
        /// </summary>
        public bool IsRegisteredForEvent(string eventName)
        {
            return HandlerCount(eventName) > 0;
        }

        /// <summary>
        /// The stand-in plugin that publishes the given interface, or null.
        /// </summary>
        public object GetLoadedPlugin(Type publishedInterface)
        {
            if (publishedInterface == typeof(ICentralDataStore))
            {
                return CentralDataStore;
            }
            if (publishedInterface == typeof(IPolicyManager))
            {
                return PolicyManager;
            }
            if (publishedInterface == typeof(IMyAccount))
            {
                return MyAccount;
            }
            if (publishedInterface == typeof(IRegistrationManager))
            {
                return RegistrationManager;
            }
            if (publishedInterface == typeof(IScheduler))
            {
                return Scheduler;
            }
            if (publishedInterface == typeof(ISharedPlugin))
            {
                return SharedPlugin;
            }
            return null;
        }

        /// <summary>
        /// Stops the scheduler's timer.
        /// </summary>
        public void Dispose()
        {
            Scheduler.Dispose();
        }

        private int HandlerCount(string eventName)
        {
            lock (_eventsLock)
            {
                return _events.TryGetValue(eventName, out EventHandler<EventManagerArgs> handlers) ? handlers.GetInvocationList().Length : 0;
            }
        }
    }
}
