/*
 * Builds the file-upload dependency-injection container and hands it out through one lazily
 * created shared resolver. GetInstance creates the resolver, and its constructor reads
 * applicationSettings.json; the static Configuration property reads endPoints.json on first
 * access. Register fills a ServiceCollection with singletons and asks the plugin resolver for the
 * central data store to choose between the consumer and commercial upload helpers. It then caches
 * the built ServiceProvider, so the agent captured by the factories is the one from the first
 * call.
 */
using Torritix.Client.Framework.Interfaces;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.AutoUpdateUtilities;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Plugin.FileUploads.DataStore;
using Torritix.SupportAssist.Client.RestFramework;
using Torritix.SupportAssist.Client.SecurityHelper;
using Torritix.SupportAssist.Client.ServiceRegistry;
using Torritix.SupportAssist.Client.Utilities;
using Torritix.SupportAssist.Client.Utilities.Contracts;
using Torritix.SupportAssist.Client.Utilities.KeyCodeConverters;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public class FileUploadDependencyResolver
    {
        private static FileUploadDependencyResolver _resolver;
        /// <summary>
        /// Holds the endPoints.json configuration once the Configuration getter has built it; every
        /// caller shares it.
        /// </summary>
        private static IConfigurationRoot _configuration;

        private IPluginResolver _pluginResolver;
        public IConfigurationRoot applicationSettingsConfiguration { get; }

        public ServiceProvider ServiceProvider { set; get; }

        public static IConfigurationRoot Configuration
        {
            get
            {
                if (_configuration == null)
                {
                    // AddJsonFile without the optional flag makes Build throw when endPoints.json
                    // is absent, so the field stays null and the next access tries again.
                    _configuration = new ConfigurationBuilder()
                        .AddJsonFile("endPoints.json").Build();
                }

                return _configuration;
            }
        }

        /// <summary>
        /// Private, so instances come only from GetInstance; applicationSettings.json is read once,
        /// when the shared instance is first created.
        /// </summary>
        private FileUploadDependencyResolver()
        {
            var builder = new ConfigurationBuilder()
                .AddJsonFile("applicationSettings.json");
            applicationSettingsConfiguration = builder.Build();
        }

        public static FileUploadDependencyResolver GetInstance()
        {
            if (_resolver == null)
            {
                _resolver = new FileUploadDependencyResolver();
            }

            return _resolver;
        }

        public ServiceProvider Register(IAgent agent)
        {
            var serviceCollection = new ServiceCollection();
            // On later calls nothing is registered and the cached provider is returned, so a
            // different agent passed then has no effect.
            if (ServiceProvider == null)
            {
                // This line and the next both register IConfigurationRoot; resolving one
                // IConfigurationRoot gives the last registration, applicationSettings, while
                // IEnumerable<IConfigurationRoot> gives both.
                serviceCollection.AddSingleton(Configuration);

                serviceCollection.AddSingleton<IConfigurationRoot>(applicationSettingsConfiguration);
                serviceCollection.AddSingleton<IKeyCodeConverter, KeyCodeConverter>();
                serviceCollection.AddRestClient();
                serviceCollection.AddSingleton<IFileUploadDataAccess, FileUploadDataAccess>();
                serviceCollection.AddSingleton<IFileUploadKeyProvider, FileUploadKeyProvider>();
                serviceCollection.AddSingleton<IEncryptionDecryption, EncryptionDecryption>();
                // This instance is used only for the central data store lookup below; the
                // container builds its own PluginResolver for every service that resolves
                // IPluginResolver.
                _pluginResolver ??= new PluginResolver();
                serviceCollection.AddSingleton<IPluginResolver, PluginResolver>();
                serviceCollection.AddSingleton<ICertificateUtility, CertificateUtility>();
                serviceCollection.AddSingleton<IHeartBeat>(x => new HeartBeat(agent));
                serviceCollection.AddSingleton<IAutoUpdate, AutoUpdate>();
                serviceCollection.AddSingleton<IRegistryUtility, RegistryUtility>();
                // The factory runs on first resolution, so IUploadHelper, registered further down,
                // is already present when it is needed.
                serviceCollection.AddSingleton<IUploadPackage>(x => new UploadPackage(agent, x.GetService<IUploadHelper>(), x.GetService<IPluginResolver>()));

                serviceCollection.AddSingleton<IDllImports, DllImports>();
                serviceCollection.AddSingleton<IRegistryUtility, RegistryUtility>();
                serviceCollection.AddSingleton<IServiceWindowLauncher, ServiceWindowLauncher>();
                serviceCollection.AddSingleton<IApplicationUtility, ApplicationUtility>();

                var centralDataStore = _pluginResolver?.GetInternalPlugin(agent, typeof(ICentralDataStore)) as ICentralDataStore;
                // If the plugin is missing or is not an ICentralDataStore, the null-conditional
                // chain gives null, which falls back to Consumer; any project type other than
                // Consumer selects CommercialUploadHelper.
                if ((centralDataStore?.GetSubClientTypeAsync().GetAsyncResult() ?? EProjectType.Consumer) == EProjectType.Consumer)
                {
                    serviceCollection.AddSingleton<IUploadHelper, ConsumerUploadHelper>();
                }
                else
                {
                    serviceCollection.AddSingleton<IUploadHelper>(x => new CommercialUploadHelper(x.GetService<IPluginResolver>(), agent));
                }

                ServiceProvider = serviceCollection.BuildServiceProvider();
            }
            return ServiceProvider;
        }
    }
}
