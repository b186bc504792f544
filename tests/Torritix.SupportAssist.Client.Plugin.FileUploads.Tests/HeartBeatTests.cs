/*
 * Runs the plugin's heartbeat against the shared agent fixture and reads back what the backend
 * received under the heartbeat route for install-0001. Each test edits the fixture's settings,
 * alerts, scan history or data-vault files, calls ProcessHeartBeatAsync, and then checks the JSON
 * message, its headers or the stored settings. The stored HeartBeatLastScanUnixTime decides
 * whether a heartbeat is due. Tests set it to a chosen age, or to an empty string to make a
 * heartbeat due again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Torritix.SupportAssist.Client.DomainModel;
using Xunit;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads.Tests
{
    /// <summary>
    /// The heartbeat job and its rules, through the plugin's own heartbeat as the agent starts it.
    /// </summary>
    [Collection("Agent")]
    public class HeartBeatTests
    {
        /// <summary>
        /// Trap id that the plugin counts as a BSOD; four alerts carrying it give a BSODCount24hrs
        /// of 4.
        /// </summary>
        private const string BsodTrapId = "5B811466-32B7-438F-A153-129257C58370";
        private readonly AgentFixture _fixture;

        /// <summary>
        /// xUnit builds this class once per test and passes in the fixture shared by the Agent
        /// collection. Reset therefore runs before every test, so no test inherits state left by
        /// the one before it.
        /// </summary>
        public HeartBeatTests(AgentFixture fixture)
        {
            _fixture = fixture;
            _fixture.Reset();
        }

        /// <summary>
        /// Received request folders for the heartbeat route, whose path carries the install ID;
        /// SendAsync treats the last one as the newest.
        /// </summary>
        private List<string> Sent => _fixture.Received("heartbeat/install-0001");

        /// <summary>
        /// A heartbeat of the plugin's own, due unless a test set the last one's time.
        /// </summary>
        private async Task<JsonNode> SendAsync(bool uploadSetting = true)
        {
            // ProcessHeartBeatAsync returns true both when it sends and when no heartbeat is due
            // yet. Only the change in folder count taken here tells the two apart, and null means
            // nothing was sent.
            int before = Sent.Count;
            Assert.True(await _fixture.FileUpload.ProcessHeartBeatAsync(uploadSetting));
            return Sent.Count > before ? AgentFixture.Body(Sent.Last(), "message.json") : null;
        }

        private void UseNoSummaryAndNoScans()
        {
            // Points the data vault at a folder that does not exist and empties the scan history,
            // so no summary file or scan result shapes the message.
            _fixture.State.InstallDetails.ProgramDataDDVDir = Path.Combine(_fixture.State.DataFolder, "no-data-vault");
            _fixture.State.ScanHistory.Clear();
        }

        [Fact]
        public async Task HeartBeatIsSentWithTheDeviceFiguresAndNotAgainWithinItsPeriod()
        {
            // The second call inside the period still returns true but adds no folder, which
            // Assert.Single below confirms.
            Assert.True(await _fixture.FileUpload.ProcessHeartBeatAsync(true));
            Assert.True(await _fixture.FileUpload.ProcessHeartBeatAsync(true));

            string folder = Assert.Single(Sent);
            JsonNode message = AgentFixture.Body(folder, "message.json");
            Assert.Equal(("ABC1234", "install-0001", true, "Consumer"), ((string)message["MetaData"]["ServiceTag"], (string)message["MetaData"]["InstallID"], (bool)message["MetaData"]["EULA"], (string)message["MetaData"]["ClientSubType"]));
            Assert.Equal(("120.00 GB", 96.875, 100, 1), ((string)message["Information"]["SystemDriveFreeSpace"], (double)message["Information"]["HighMemUsage"], (int)message["Information"]["HighCPUUsage"], (int)message["Information"]["ApplicationCrashesLast24hrs"]));
            Assert.Equal("Error", (string)message["Information"]["HardDrive-10012001"]["Status"]);
            // The SIT prefixes on both headers show that the SIT heartbeat keys were used.
            Assert.StartsWith("sit-hb-apikey-", AgentFixture.Headers(folder)["apikey"]);
            Assert.StartsWith("sit-hb-token-", AgentFixture.Headers(folder)["Token"]);
            // A sent heartbeat stores its time in Unix seconds, so the stored value must fall
            // within the last minute.
            Assert.InRange(long.Parse(_fixture.State.AppSettings["HeartBeatLastScanUnixTime"]), DateTimeOffset.UtcNow.AddMinutes(-1).ToUnixTimeSeconds(), DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }

        [Fact]
        public async Task EachHeartBeatStartsFromAnEmptyMessage()
        {
            string description = (string)(await SendAsync())["MetaData"]["Description"];
            // An empty stored time makes the next heartbeat due at once. The same description on
            // the second send shows that nothing carries over from the first message.
            _fixture.State.AppSettings["HeartBeatLastScanUnixTime"] = "";
            Assert.Equal(description, (string)(await SendAsync())["MetaData"]["Description"]);
            _fixture.State.AppSettings["HeartBeatLastScanUnixTime"] = "";
            JsonNode message = await SendAsync(uploadSetting: false);

            // With the upload setting off, the message shrinks to four MetaData keys, sorted here
            // so key order does not matter, and has no Information block.
            Assert.Equal(new[] { "EULA", "InstallID", "SchemaVersion", "UTCDate" }, message["MetaData"].AsObject().Select(x => x.Key).OrderBy(x => x));
            Assert.False((bool)message["MetaData"]["EULA"]);
            Assert.Null(message["Information"]);
        }

        [Fact]
        public async Task NothingIsSentWithoutInstallIdOrOutsideTheRenewablePeriod()
        {
            _fixture.State.DeviceDetails.InstallID = null;
            Assert.False(await _fixture.FileUpload.ProcessHeartBeatAsync(true));

            _fixture.State.DeviceDetails.InstallID = "install-0001";
            // With the renewable-period feature on but its control logic off, the call returns
            // false even though the last heartbeat is 25 hours old.
            _fixture.State.FeatureStates["RenewablePeriodFlow"] = true;
            _fixture.State.ControlLogic["RenewablePeriodFlow"] = false;
            _fixture.State.AppSettings["HeartBeatLastScanUnixTime"] = DateTimeOffset.UtcNow.AddHours(-25).ToUnixTimeSeconds().ToString();
            Assert.False(await _fixture.FileUpload.ProcessHeartBeatAsync(true));

            Assert.Empty(Sent);
        }

        [Theory]
        [InlineData(true, 10, 7, true)]
        [InlineData(true, 10, 5, false)]
        [InlineData(true, 30, 13, true)]
        [InlineData(true, 30, 11, false)]
        [InlineData(true, 50, 25, true)]
        [InlineData(true, 50, 23, false)]
        [InlineData(false, 10, 23, false)]
        public async Task HeartBeatIsDueAfterSixTwelveOrTwentyFourHoursByAgeWithDynamicPeriodicity(bool dynamic, int daysSinceFirstBoot, int hoursSinceLastHeartBeat, bool sent)
        {
            // With DynamicPeriodicity on, the period depends on days since first boot. At 10 days
            // a heartbeat 7 hours old is due and one 5 hours old is not; at 30 days the split is
            // 13 against 11 hours, and at 50 days 25 against 23. With it off, 23 hours is not yet
            // due at 10 days.
            _fixture.State.AppSettings["DynamicPeriodicity"] = dynamic.ToString();
            _fixture.State.DeviceDetails.FirstBootDate = DateTime.Now.AddDays(-daysSinceFirstBoot);
            _fixture.State.AppSettings["HeartBeatLastScanUnixTime"] = DateTimeOffset.UtcNow.AddHours(-hoursSinceLastHeartBeat).ToUnixTimeSeconds().ToString();

            Assert.Equal(sent, await SendAsync() != null);
        }

        [Theory]
        [InlineData("critical-enabled", "Error", "Critical Hardware Failure detected")]
        [InlineData("critical", "Informational", "Informational")]
        [InlineData("minor-enabled", "Warning", "Hardware Failure detected")]
        [InlineData("bsod", "Warning", "Informational; System recorded 4 BSOD")]
        public async Task StatusAndDescriptionFollowTheAlerts(string alerts, string status, string description)
        {
            // Each case swaps in its own alert list. An alert without AutoCaseType, the Memory
            // case, leaves the status Informational, while the SSD alert with AutoCaseType Enabled
            // gives Error.
            UseNoSummaryAndNoScans();
            _fixture.State.Alerts = alerts switch
            {
                "critical-enabled" => new List<AlertDetails> { new AlertDetails { TrapId = "1", EventId = "2", Commodity = "SSD", EventSource = "DDV", AutoCaseType = "Enabled" } },
                "critical" => new List<AlertDetails> { new AlertDetails { TrapId = "1", EventId = "2", Commodity = "Memory", EventSource = "DDV" } },
                "minor-enabled" => new List<AlertDetails> { new AlertDetails { TrapId = "1", EventId = "2", Commodity = "Fan", EventSource = "SODiagnostic", AutoCaseType = "ENABLED", Severity = ESeverity.Minor } },
                _ => Enumerable.Range(0, 4).Select(_ => new AlertDetails { TrapId = BsodTrapId }).ToList()
            };

            JsonNode message = await SendAsync();

            Assert.Equal((status, description), ((string)message["MetaData"]["Status"], (string)message["MetaData"]["Description"]));
            if (alerts == "minor-enabled")
            {
                // The Information key joins the commodity with the trap id and event id, so Fan
                // with 1 and 2 gives Fan-12.
                Assert.Equal(("DiagnosticsFailure", "Warning"), ((string)message["Information"]["Fan-12"]["Type"], (string)message["Information"]["Fan-12"]["Status"]));
            }
            if (alerts == "bsod")
            {
                Assert.Equal(4, (int)message["Information"]["BSODCount24hrs"]);
            }
        }

        [Theory]
        [InlineData("COMPLETE", 1, 1, 0, 0, "Warning", "Virus was Detected & Cleaned and Spyware was Not Detected")]
        [InlineData("COMPLETE", 0, 0, 2, 1, "Warning", "Virus was Not Detected and Spyware was Detected")]
        [InlineData("CANCELLED", 3, 0, 3, 0, "Informational", "Virus was Not Detected and Spyware was Not Detected")]
        public async Task VirusAndSpywareResultsComeFromCompletedScans(string finalResult, int virusDetected, int virusDeleted, int spywareDetected, int spywareDeleted, string status, string scanDescription)
        {
            // Only the single scan shapes the result. A completed scan with 1 virus found and 1
            // deleted reads Detected & Cleaned, and 2 spyware found with 1 deleted reads only
            // Detected. A cancelled scan's counts are ignored, which leaves the status
            // Informational.
            UseNoSummaryAndNoScans();
            _fixture.State.Alerts.Clear();
            _fixture.State.ScanHistory.Add(new ScanResult { FinalResult = finalResult, VirusDetected = virusDetected, VirusDeleted = virusDeleted, SpywareDetected = spywareDetected, SpywareDeleted = spywareDeleted });

            JsonNode message = await SendAsync();

            Assert.Equal((status, "No Failures detected; " + scanDescription), ((string)message["MetaData"]["Status"], (string)message["MetaData"]["Description"]));
        }

        [Theory]
        [InlineData("AvailMem_256_512MB_Pct", "CPU_1_20_Pct", 96.875, 20, true)]
        [InlineData("AvailMem_768_1024MB_Pct AvailMem_GT3072MB_Pct", "CPU_60_80_Pct CPU_20_40_Pct", 62.5, 80, false)]
        public async Task MemoryAndCpuFiguresComeFromTheNewestSummary(string emptyMemoryBuckets, string busyCpuBuckets, double memoryUsage, int cpuUsage, bool highMemory)
        {
            UseNoSummaryAndNoScans();
            _fixture.State.Alerts.Clear();
            string dataVault = _fixture.State.InstallDetails.ProgramDataDDVDir;
            Directory.CreateDirectory(dataVault);
            // The thirteen memory buckets get a share of 5 each, or 0 when listed as empty; the
            // five CPU buckets get 30 when listed as busy, else 0. One empty 256_512 bucket gives
            // 96.875 and a High Memory Usage note, while empty 768_1024 and GT3072 buckets give
            // 62.5 and no note. CPU usage follows the highest busy bucket, so 1_20 gives 20, and
            // 60_80 with 20_40 gives 80.
            var buckets = new[] { "0_256", "256_512", "512_768", "768_1024", "1024_1280", "1280_1536", "1536_1792", "1792_2048", "2048_2304", "2304_2560", "2560_2816", "2816_3072", "GT3072" }
                .Select(x => $"AvailMem_{x}MB_Pct").Select(x => $"<{x}>{(emptyMemoryBuckets.Split(' ').Contains(x) ? 0 : 5)}</{x}>")
                .Concat(new[] { "80_100", "60_80", "40_60", "20_40", "1_20" }.Select(x => $"CPU_{x}_Pct").Select(x => $"<{x}>{(busyCpuBuckets.Split(' ').Contains(x) ? 30 : 0)}</{x}>"));
            File.WriteAllText(Path.Combine(dataVault, "PC_DCSA_Summary_2.xml"), $"<DCSA_Summary_Log><Hardware_Info><System_RAM_GB>8</System_RAM_GB>{string.Concat(buckets)}</Hardware_Info></DCSA_Summary_Log>");
            File.WriteAllText(Path.Combine(dataVault, "PC_DCSA_Alerts_3.xml"), "<Alerts/>");

            JsonNode message = await SendAsync();

            Assert.Equal((memoryUsage, cpuUsage), ((double)message["Information"]["HighMemUsage"], (int)message["Information"]["HighCPUUsage"]));
            Assert.Equal(highMemory, ((string)message["MetaData"]["Description"]).Contains("High Memory Usage"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task ChangedCatalogChecksumStartsTheUpgradeWhenAllowedOrIsStored(bool autoUpgradeAllowed)
        {
            // Overwriting heartbeat.json with the checksum variant makes the backend answer carry
            // catalog checksum abc123, which differs from the stored value old.
            File.Copy(Path.Combine(_fixture.BackendData, "heartbeat-checksum.json"), Path.Combine(_fixture.BackendData, "heartbeat.json"), true);
            _fixture.State.CheckSums["SupportAssistCatalog"] = "old";
            _fixture.State.AutoUpgradeAllowed = autoUpgradeAllowed;
            string upgradeLog = Path.Combine(_fixture.State.InstallDetails.InstallBinDir, "UpgradeManager.log");

            await SendAsync();

            // The new checksum goes one of two ways. If auto-upgrade is allowed, the upgrade
            // manager starts, Highchecksum takes abc123 and the catalog keeps old. Otherwise no
            // upgrade log is written, Highchecksum stays empty and the catalog takes abc123.
            if (autoUpgradeAllowed)
            {
                // The upgrade log may appear after SendAsync has returned, so the test polls for
                // up to ten seconds until the log holds a complete line. On timeout SpinUntil
                // returns false and the assert below fails.
                SpinWait.SpinUntil(() => File.Exists(upgradeLog) && File.ReadAllText(upgradeLog).Contains('\n'), TimeSpan.FromSeconds(10));
                Assert.EndsWith("started with: AutoUpgrade", File.ReadAllText(upgradeLog).Trim());
                Assert.Equal(("abc123", "old"), (_fixture.State.AppSettings["Highchecksum"], _fixture.State.CheckSums["SupportAssistCatalog"]));
            }
            else
            {
                Assert.False(File.Exists(upgradeLog));
                Assert.Equal(("", "abc123"), (_fixture.State.AppSettings["Highchecksum"], _fixture.State.CheckSums["SupportAssistCatalog"]));
            }
        }
    }
}
