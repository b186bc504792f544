// Stand-in of the agent's shared plugin (ISharedPlugin); a stand-in, not the real shared plugin: it
// answers from the agent's state.
using System.Threading.Tasks;
using Torritix.SupportAssist.Client.AgentContracts;

namespace Agent
{
    /// <summary>
    /// Answers whether auto upgrade is allowed from the agent's current <see cref="AgentState"/>.
    /// </summary>
    public class StandInSharedPlugin : ISharedPlugin
    {
        private readonly StandInAgent _agent;

        /// <summary>
        /// Creates the shared plugin over the agent's state.
        /// </summary>
        public StandInSharedPlugin(StandInAgent agent)
        {
            _agent = agent;
        }

        /// <summary>State.AutoUpgradeAllowed.</summary>
        public Task<bool> IsAutoUpgradeAllowedAsync()
        {
            return Task.FromResult(_agent.State.AutoUpgradeAllowed);
        }
    }
}
