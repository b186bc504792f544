// Stand-in of the agent's policy manager plugin (IPolicyManager); a stand-in, not the real policy
// manager: it answers from the agent's state.
using System.Threading.Tasks;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;

namespace Agent
{
    /// <summary>
    /// Answers feature states and control logic from the agent's current <see cref="AgentState"/>.
    /// </summary>
    public class StandInPolicyManager : IPolicyManager
    {
        private readonly StandInAgent _agent;

        /// <summary>
        /// Creates the policy manager over the agent's state.
        /// </summary>
        public StandInPolicyManager(StandInAgent agent)
        {
            _agent = agent;
        }

        /// <summary>State.ControlLogic of the flow; true when the flow is missing.</summary>
        public Task<bool> CheckControlLogicAsync(ERenewablePeriodFlow flow)
        {
            var values = _agent.State.ControlLogic;
            return Task.FromResult(values == null || !values.TryGetValue(flow.ToString(), out bool allowed) || allowed);
        }

        /// <summary>State.FeatureStates of the feature, whatever the context; false when missing.</summary>
        public Task<bool> GetFeatureStateAsync(EFeatureName featureName, ELaunchContext context, string subFeatureName = null)
        {
            var values = _agent.State.FeatureStates;
            return Task.FromResult(values != null && values.TryGetValue(featureName.ToString(), out bool enabled) && enabled);
        }
    }
}
