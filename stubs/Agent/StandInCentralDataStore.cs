// Stand-in of the agent's central data store plugin (ICentralDataStore); a stand-in, not the real
// data store: it answers from the agent's state and keeps what is saved there.
using System.Collections.Generic;
using System.Threading.Tasks;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;

namespace Agent
{
    /// <summary>
    /// Answers every query from the agent's current <see cref="AgentState"/> and saves settings and
    /// checksums into it.
    /// </summary>
    public class StandInCentralDataStore : ICentralDataStore
    {
        private readonly StandInAgent _agent;
        private readonly object _saveLock = new object();

        /// <summary>
        /// Creates the store over the agent's state.
        /// </summary>
        public StandInCentralDataStore(StandInAgent agent)
        {
            _agent = agent;
        }

        private AgentState State => _agent.State;

        /// <summary>The preference from State.Preferences, or null.</summary>
        public Task<string> GetPreferenceValueAsync(EPreference preference)
        {
            return Task.FromResult(Lookup(State.Preferences, preference.ToString()));
        }

        /// <summary>State.SubClientType.</summary>
        public Task<EProjectType> GetSubClientTypeAsync()
        {
            return Task.FromResult(State.SubClientType);
        }

        /// <summary>State.InstallDetails.</summary>
        public Task<InstallDetails> GetInstallDetailsAsync()
        {
            return Task.FromResult(State.InstallDetails);
        }

        /// <summary>State.DeviceDetails.</summary>
        public Task<DeviceDetails> GetDeviceDetailsAsync()
        {
            return Task.FromResult(State.DeviceDetails);
        }

        /// <summary>State.Contacts.</summary>
        public Task<List<CustomerContact>> GetContactDetailsAsync()
        {
            return Task.FromResult(State.Contacts);
        }

        /// <summary>State.Registration.</summary>
        public Task<RegisterResponse> GetRegistrationDetailsAsync()
        {
            return Task.FromResult(State.Registration);
        }

        /// <summary>State.McAfeeSubscription.</summary>
        public Task<McAfeeSubscriptionDetails> GetMcAfeeAntiVirusInstalledDataAsync()
        {
            return Task.FromResult(State.McAfeeSubscription);
        }

        /// <summary>State.AntiVirusProducts.</summary>
        public Task<List<AntiVirusInformation>> GetAllAntiVirusInstalledInformationAsync()
        {
            return Task.FromResult(State.AntiVirusProducts);
        }

        /// <summary>The setting from State.AppSettings, or null.</summary>
        public Task<string> GetAppSettingsValueAsync(EAppSetting setting)
        {
            return Task.FromResult(Lookup(State.AppSettings, setting.ToString()));
        }

        /// <summary>Stores the setting in State.AppSettings (encryption is not imitated).</summary>
        public Task SaveAppSettingValueAsync(EAppSetting setting, string value, bool isEncrypted = false)
        {
            AgentState state = State;
            lock (_saveLock)
            {
                state.AppSettings[setting.ToString()] = value;
            }
            return Task.CompletedTask;
        }

        /// <summary>State.TorritixConnect.</summary>
        public Task<TorritixConnectDetails> GetTorritixConnectDetailsAsync()
        {
            return Task.FromResult(State.TorritixConnect);
        }

        /// <summary>State.Warranty.</summary>
        public Task<WarrantyDetails> GetWarrantyAsync()
        {
            return Task.FromResult(State.Warranty);
        }

        /// <summary>State.Alerts.</summary>
        public Task<List<AlertDetails>> GetAlertInformationforHBAsync()
        {
            return Task.FromResult(State.Alerts);
        }

        /// <summary>State.ScanHistory.</summary>
        public Task<List<ScanResult>> GetAntiVirusScanHistoryForHBAsync()
        {
            return Task.FromResult(State.ScanHistory);
        }

        /// <summary>State.CrashCount.</summary>
        public Task<int> GetAppCrashBsodCountInLast24HoursAsync()
        {
            return Task.FromResult(State.CrashCount);
        }

        /// <summary>The checksum from State.CheckSums keyed by the driver type's name, or null.</summary>
        public Task<string> GetCheckSumDetailsAsync(EDriverType driverType)
        {
            return Task.FromResult(Lookup(State.CheckSums, driverType.ToString()));
        }

        /// <summary>Stores CheckSumValue in State.CheckSums under the name held in Type.</summary>
        public Task SaveCheckSumDetailsAsync(CheckSumDetails checkSumDetails)
        {
            AgentState state = State;
            if (!string.IsNullOrEmpty(checkSumDetails?.Type))
            {
                lock (_saveLock)
                {
                    state.CheckSums[checkSumDetails.Type] = checkSumDetails.CheckSumValue;
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>State.Proxy.</summary>
        public Task<ProxyDetails> GetProxyAsync()
        {
            return Task.FromResult(State.Proxy);
        }

        /// <summary>State.AppStates.</summary>
        public Task<IEnumerable<AppState>> GetCurrentAppStateAsync()
        {
            return Task.FromResult<IEnumerable<AppState>>(State.AppStates);
        }

        /// <summary>State.AssetDetails.</summary>
        public Task<AssetDetails> GetAssetDetailsAsync()
        {
            return Task.FromResult(State.AssetDetails);
        }

        private string Lookup(Dictionary<string, string> values, string name)
        {
            lock (_saveLock)
            {
                return values.TryGetValue(name, out string value) ? value : null;
            }
        }
    }
}
