// Stand-in of the agent's account plugin (IMyAccount); a stand-in, not the real account plugin: it
// answers from the agent's state.
using System.Threading.Tasks;
using Torritix.SupportAssist.Client.AgentContracts;

namespace Agent
{
    /// <summary>
    /// Answers the access token from the agent's current <see cref="AgentState"/>.
    /// </summary>
    public class StandInMyAccount : IMyAccount
    {
        private readonly StandInAgent _agent;

        /// <summary>
        /// Creates the account plugin over the agent's state.
        /// </summary>
        public StandInMyAccount(StandInAgent agent)
        {
            _agent = agent;
        }

        /// <summary>State.AccessToken; empty when anonymous.</summary>
        public Task<string> GetAccessTokenAsync()
        {
            return Task.FromResult(_agent.State.AccessToken ?? string.Empty);
        }
    }
}
