// Stand-in of the agent's registration manager plugin (IRegistrationManager); a stand-in, not the
// real registration manager: it registers into the agent's state and calls no service.
using System;
using System.Threading.Tasks;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;

namespace Agent
{
    /// <summary>
    /// Registers the device anonymously by storing a new registration in the agent's current
    /// <see cref="AgentState"/>, and records the version sent.
    /// </summary>
    public class StandInRegistrationManager : IRegistrationManager
    {
        private readonly StandInAgent _agent;
        private readonly object _lock = new object();

        /// <summary>
        /// Creates the registration manager over the agent's state.
        /// </summary>
        public StandInRegistrationManager(StandInAgent agent)
        {
            _agent = agent;
        }

        /// <summary>
        /// Stores a new anonymous registration when State.Registration is missing or has no id;
        /// always succeeds.
        /// </summary>
        public Task<bool> DoAnonymousRegistrationAsync(bool forceRegistration = false, bool isUserInitiated = false)
        {
            AgentState state = _agent.State;
            lock (_lock)
            {
                if (state.Registration == null || string.IsNullOrEmpty(state.Registration.RegistrationId))
                {
                    state.Registration = new RegisterResponse { RegistrationId = Guid.NewGuid().ToString(), IsAnonymousRegistration = true };
                }
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Does nothing; the registration service is not here.
        /// </summary>
        public Task UpdateVersionAsync()
        {
            return Task.CompletedTask;
        }
    }
}
