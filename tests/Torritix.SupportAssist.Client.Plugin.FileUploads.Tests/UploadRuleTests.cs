/*
 * Checks the rules of the file-upload plugin against a shared agent fixture. Each test sets state,
 * preferences or files on the fixture, calls one upload method, then inspects what the fixture
 * received per endpoint: headers, zip entries and saved records. The constructor resets the
 * fixture so every test starts clean. One test builds its own StandInAgent and calls
 * CommercialUploadHelper directly on XML files instead of going through the plugin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Agent;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.ServiceRegistry;
using Xunit;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads.Tests
{
    /// <summary>
    /// The rules the upload jobs rest on.
    /// </summary>
    [Collection("Agent")]
    public class UploadRuleTests
    {
        /// <summary>
        /// Injected by xUnit; membership in the "Agent" collection keeps these tests from running
        /// in parallel with others in that collection.
        /// </summary>
        private readonly AgentFixture _fixture;

        public UploadRuleTests(AgentFixture fixture)
        {
            _fixture = fixture;
            // xUnit builds a new class instance per test, so this reset runs before every test,
            // and received requests or records from an earlier test cannot satisfy assertions such
            // as Assert.Empty(_fixture.Records).
            _fixture.Reset();
        }

        private FileUpload Plugin => _fixture.FileUpload;

        [Fact]
        public async Task PeriodicCollectionAsksTheRenewablePeriodOnlyAfterEarlierUploadsAndWithoutAToken()
        {
            // With this switch false, the first call is expected to succeed, the second without a
            // token to be refused, and the third with a token to succeed.
            _fixture.State.ControlLogic["UploadCollectionPeriodic"] = false;

            Assert.True((await Plugin.UploadPeriodicCollectionAsync()).Status);
            AgentFixture.NextSecond();
            // Expected to return Status false with no ErrorNumber and to send nothing.
            FusDetails refused = await Plugin.UploadPeriodicCollectionAsync();
            _fixture.State.AccessToken = "user-token";
            AgentFixture.NextSecond();
            FusDetails signedIn = await Plugin.UploadPeriodicCollectionAsync();

            Assert.Equal((false, null), (refused.Status, refused.ErrorNumber));
            var folders = _fixture.Received("collections");
            // Two requests, from the first and third calls, confirm that the refused call sent no
            // folder.
            Assert.Equal(2, folders.Count);
            // The AuthToken header moves from the "API-" collection key to "IDM-" plus the access
            // token once a token is present.
            Assert.Equal(("API-sit-collection-key", "IDM-user-token"), (AgentFixture.Headers(folders[0])["AuthToken"], AgentFixture.Headers(folders[1])["AuthToken"]));
            Assert.True(signedIn.Status);
        }

        [Fact]
        public async Task UserCollectionAnsweredAsAnInvalidFileIsNotSaved()
        {
            // A package archive that already exists for the batch is uploaded as it is; this one is no zip.
            string reports = Path.Combine(_fixture.ProgramDataDir, "reports");
            Directory.CreateDirectory(reports);
            for (int second = 0; second < 5; second++)
            {
                // File names cover the current UTC second and the next four, and each file holds
                // plain text rather than zip data.
                File.WriteAllText(Path.Combine(reports, $"ABC1234_SupportAssistClient_{DateTime.UtcNow.AddSeconds(second):yyyyMMddHHmmss}.zip"), "not a zip");
            }

            FusDetails result = await Plugin.UploadUserCollectionAsync(new List<string> { Path.Combine(_fixture.State.DataFolder, "userfiles", "notes.txt") });

            // The invalid archive must give status false with code "26", and no record may be
            // saved.
            Assert.Equal((false, "26"), (result.Status, result.StatusCode));
            Assert.Empty(_fixture.Records);
        }

        [Theory]
        [InlineData("RegistrationFailure", "registration-failure", "siteconfig-failure", "TorritixDataVaultLogs")]
        [InlineData("SiteConfigCallFailed", "siteconfig-failure", "TorritixDataVaultLogs")]
        [InlineData("Ddv", "PredictiveFailureProactiveEngine", "TorritixDataVaultLogs")]
        [InlineData("DdvMsiExec", "ESupportExecution", "DataVaultMSIExecution")]
        [InlineData("DesktopSettingUtilityLogs", "PredictiveFailureProactiveEngine", "DownloadManager")]
        [InlineData("", "DupLogs")]
        [InlineData("AutoDep", "esupport-file", "registration-failure", "TorritixDataVaultLogs")]
        public async Task DebugTypeIsTheFirstMatchingRule(string expected, params string[] items)
        {
            // Only items that parse as EDebugLogType become requests, in order; the other items
            // act as flags. For example, in the first row only TorritixDataVaultLogs becomes a
            // request, both failure flags are set, and "RegistrationFailure" is expected, so it
            // ranks above a site-config failure.
            var requests = items.Where(x => Enum.TryParse<EDebugLogType>(x, out _))
                .Select(x => new DebugLogsRequest { DebugLogType = Enum.Parse<EDebugLogType>(x), LogFilePath = new List<string>() }).ToList();
            // Failure flags go only on the first request.
            requests[0].IsRegistrationFailure = items.Contains("registration-failure");
            requests[0].IsSiteConfigCallFailed = items.Contains("siteconfig-failure");
            // When present, the esupport.json file outranks a registration failure, as in the
            // "AutoDep" row.
            if (items.Contains("esupport-file"))
            {
                Directory.CreateDirectory(Path.Combine(_fixture.ProgramDataDir, "ESupport"));
                File.WriteAllText(Path.Combine(_fixture.ProgramDataDir, "ESupport", "esupport.json"), "{}");
            }

            await Plugin.UploadDebugLogsAsync(requests);

            // A missing DebugType header compares as an empty string, which is what the "DupLogs"
            // row expects; Assert.Single also requires exactly one logs request.
            Assert.Equal(expected, AgentFixture.Headers(Assert.Single(_fixture.Received("logs"))).GetValueOrDefault("DebugType") ?? string.Empty);
        }

        [Fact]
        public async Task DataVaultArchiveHoldsAtMostTenFilesOfEachKindFromTheLastTenDays()
        {
            string dataVault = _fixture.State.InstallDetails.ProgramDataDDVDir;
            string latest = Path.Combine(dataVault, "ABC1234_DCSA_Summary_1.xml");
            for (int day = 1; day <= 12; day++)
            {
                string summary = Path.Combine(dataVault, $"ABC1234_DCSA_Summary_Day{day}.xml");
                File.Copy(latest, summary);
                // Days 1–6 are aged 1–6 days, and days 7–12 are aged 11–16 days (day 7: -7-4 =
                // -11). Only Day1 to Day6 fall inside ten days, while the twelve Alerts copies
                // exceed the cap of ten.
                File.SetCreationTime(summary, DateTime.Now.AddDays(day <= 6 ? -day : -day - 4));
                File.Copy(Path.Combine(dataVault, "ABC1234_DCSA_Alerts_1.xml"), Path.Combine(dataVault, $"ABC1234_DCSA_Alerts_Hour{day}.xml"));
            }

            await Plugin.UploadAlertFilesAsync(string.Empty, EEventSource.Ddv, string.Empty, true);

            // Only entries under DDV/Archive/ in the single uploaded zip are checked.
            var archive = AgentFixture.ZipEntries(Assert.Single(_fixture.Received("collections"))).Where(x => x.StartsWith("DDV/Archive/")).ToList();
            Assert.Equal(Enumerable.Range(1, 6).Select(day => $"DDV/Archive/ABC1234_DCSA_Summary_Day{day}.xml").OrderBy(x => x), archive.Where(x => x.Contains("Summary")).OrderBy(x => x));
            Assert.Equal(10, archive.Count(x => x.Contains("Alerts")));
        }

        [Fact]
        public async Task AddOnInfoIsNotSentWhileTheFeatureIsOff()
        {
            // With the feature off, no clientinfo request may be sent and the status code stays
            // null.
            _fixture.State.FeatureStates["UploadAddOn"] = false;

            ClientInfoServiceDetails result = await Plugin.UploadAddOnInfoAsync(new List<AddOnDetails>());

            Assert.Null(result.ResponseStatusCode);
            Assert.Empty(_fixture.Received("clientinfo"));
        }

        [Theory]
        [InlineData("False", "True", true, true)]
        [InlineData(null, null, false, false)]
        public void CommercialSummaryMasksPiiOnlyWhenRefusedAndSoftwareUnlessAllowed(string sendPii, string collectSoftware, bool piiMasked, bool softwareKept)
        {
            // A separate agent keeps these preferences out of the shared fixture state.
            using var agent = new StandInAgent(new AgentState());
            agent.State.Preferences["SendPII"] = sendPii;
            agent.State.Preferences["EnableSoftwareCollection"] = collectSoftware;
            string summary = Path.Combine(_fixture.State.InstallDetails.ProgramDataDDVDir, "ABC1234_DCSA_Summary_1.xml");
            string empty = Path.Combine(_fixture.State.DataFolder, "empty_DCSA_Summary.xml");
            // Masking an empty file must leave its length at zero.
            File.WriteAllText(empty, string.Empty);
            var helper = new CommercialUploadHelper(new PluginResolver(), agent);

            helper.MaskDdvSummarySoftwareInventory(summary, agent.CentralDataStore);
            helper.MaskDdvSummarySoftwareInventory(empty, agent.CentralDataStore);

            XElement hardware = XDocument.Load(summary).Root.Element("Hardware_Info");
            var pii = new[] { "Hostname", "BTModule/Address", "BTModule/Name", "WlanAdapter/MAC", "LanAdapter/MAC" }
                .Select(path => path.Split('/').Aggregate(hardware, (element, name) => element.Element(name)).Value);
            // A masked value reads "TOKEN"; when unmasked, none may.
            Assert.All(pii, value => Assert.Equal(piiMasked, value == "TOKEN"));
            // The null-conditional makes a removed Software_Inventory count as not kept.
            Assert.Equal(softwareKept, XDocument.Load(summary).Root.Element("Software_Inventory")?.Elements("Software").Count() == 2);
            Assert.Equal(0, new FileInfo(empty).Length);
        }
    }
}
