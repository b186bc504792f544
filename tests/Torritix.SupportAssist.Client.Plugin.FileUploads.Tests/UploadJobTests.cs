/*
 * Drives each upload job of the FileUpload plugin through the shared agent fixture and checks what
 * the backend received under each route. It checks the headers and packaged zip entries, along
 * with the upload records kept in the FileUploadDetails table. Tests either call plugin methods
 * directly or raise agent events for the scheduled jobs, then read the received folders, whose
 * names end with the upload's FusId. Several tests make a second upload after
 * AgentFixture.NextSecond and then read the last received folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Torritix.SupportAssist.Client.DomainModel;
using Xunit;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads.Tests
{
    /// <summary>
    /// One test a job, through the plugin as the agent stand-in starts it, against the backend stand-in.
    /// </summary>
    [Collection("Agent")]
    public class UploadJobTests
    {
        private readonly AgentFixture _fixture;

        /// <summary>
        /// As in the heartbeat tests, Reset runs before each test because the fixture is shared
        /// across the Agent collection.
        /// </summary>
        public UploadJobTests(AgentFixture fixture)
        {
            _fixture = fixture;
            _fixture.Reset();
        }

        private FileUpload Plugin => _fixture.FileUpload;

        /// <summary>
        /// Checks what every successful upload shares: a true status, a received folder named with
        /// an underscore and the FusId, and the type and auth token headers. DeviceID is checked
        /// against ABC1234, the fixture's service tag.
        /// </summary>
        private static void AssertUploaded(FusDetails result, string folder, string uploadType, string authToken)
        {
            Assert.True(result.Status);
            Assert.EndsWith("_" + result.FusId, folder);
            var headers = AgentFixture.Headers(folder);
            Assert.Equal((uploadType, authToken, "ABC1234"), (headers["UploadType"], headers["AuthToken"], headers["DeviceID"]));
        }

        [Fact]
        public void StartSchedulesThePeriodicJobsAndSubscribesTheRetry()
        {
            // Only three jobs are scheduled at start. UploadFailedCollections is registered as an
            // event but has no job until the retry runs, as the retry test shows.
            Assert.Equal(new[] { "PeriodicClickFeedUpload", "PeriodicRegularUpload", "SendHeartBeat" }, _fixture.Agent.Scheduler.Jobs.Keys.OrderBy(x => x));
            Assert.All(new[] { "PeriodicClickFeedUpload", "PeriodicRegularUpload", "SendHeartBeat", "UploadFailedCollections" },
                name => Assert.True(_fixture.Agent.IsRegisteredForEvent(name)));
        }

        [Theory]
        [InlineData(EUploadType.Regular, "SAA/RemoteAction", "API-sit-collection-key", "_SupportAssistClient_")]
        [InlineData(EUploadType.Optimization, "SAA/AutoFix", "API-sit-autofix-key", "_autofix.zip")]
        public async Task CollectionIsUploadedWithTheTypeAndAnonymousKeyOfItsKind(EUploadType uploadType, string sentType, string authToken, string packageName)
        {
            // Regular collections go as SAA/RemoteAction with the collection key, and Optimization
            // ones go as SAA/AutoFix with the autofix key. Both write one ManualCollection record
            // marked Success under the returned FusId.
            FusDetails result = await Plugin.UploadCollectionsAsync(uploadType);

            string folder = Assert.Single(_fixture.Received("collections"));
            AssertUploaded(result, folder, sentType, authToken);
            Assert.Contains(packageName, Path.GetFileName(AgentFixture.UploadedFile(folder)));
            Assert.Contains("MetaData.json", AgentFixture.ZipEntries(folder));
            var record = Assert.Single(_fixture.Records);
            Assert.Equal((result.FusId, uploadType, EUploadFileType.ManualCollection, EUploadStatus.Success), (record.FusId, record.UploadType, record.FileType, record.UploadStatus));
        }

        [Fact]
        public void PeriodicCollectionRunsWhenItsEventIsRaised()
        {
            // The asserts follow RaiseEvent at once, so the handler's upload must be finished by
            // the time it returns. The periodic run sends SAA/Periodic with a _log.zip package and
            // records the Periodic type.
            _fixture.Agent.RaiseEvent("PeriodicRegularUpload");

            string folder = Assert.Single(_fixture.Received("collections"));
            Assert.Equal("SAA/Periodic", AgentFixture.Headers(folder)["UploadType"]);
            Assert.EndsWith("_log.zip", AgentFixture.UploadedFile(folder));
            Assert.Equal(EUploadType.Periodic, Assert.Single(_fixture.Records).UploadType);
        }

        [Fact]
        public async Task UserCollectionZipsAChosenFileIntoThePackageAndRefusesOneOverFiveMegabytes()
        {
            string notes = Path.Combine(_fixture.State.DataFolder, "userfiles", "notes.txt");

            // The chosen file is first zipped on its own, notes.txt into notes.zip, and that zip
            // goes inside the uploaded package. The package is sent as SAA/OnDemand and recorded
            // as UserCollection.
            FusDetails result = await Plugin.UploadUserCollectionAsync(new List<string> { notes });

            string folder = Assert.Single(_fixture.Received("collections"));
            AssertUploaded(result, folder, "SAA/OnDemand", "API-sit-collection-key");
            using (ZipArchive package = ZipFile.OpenRead(AgentFixture.UploadedFile(folder)))
            using (var inner = new ZipArchive(package.GetEntry("notes.zip").Open()))
            {
                Assert.Equal("notes.txt", Assert.Single(inner.Entries).FullName);
            }
            Assert.Equal(EUploadFileType.UserCollection, Assert.Single(_fixture.Records).FileType);

            AgentFixture.NextSecond();
            string large = Path.Combine(_fixture.State.DataFolder, "userfiles", "large.bin");
            // Six megabytes of random bytes put the file over the five-megabyte limit. The refusal
            // returns error 2 before any upload, so the received folders and records both stay at
            // one.
            File.WriteAllBytes(large, Enumerable.Range(0, 6 * 1024 * 1024).Select(_ => (byte)Random.Shared.Next(256)).ToArray());
            FusDetails refused = await Plugin.UploadUserCollectionAsync(new List<string> { large });

            Assert.Equal((false, "2", "File Size Exceeded."), (refused.Status, refused.ErrorNumber, refused.Description));
            Assert.Single(_fixture.Received("collections"));
            Assert.Single(_fixture.Records);
        }

        [Fact]
        public async Task ClickFeedIsUploadedOnDemandAndPeriodicallyAndItsDataDeletedAfterwards()
        {
            string clickData = Path.Combine(_fixture.ProgramDataDir, "ClickFeedData");

            // Entries keep their subfolder, such as ClickStream/ or Survey/, inside the zip. After
            // a successful upload every file under ClickFeedData is deleted.
            FusDetails result = await Plugin.UploadClickFeedAsync(EUploadType.Regular);

            string folder = Assert.Single(_fixture.Received("clickstream"));
            AssertUploaded(result, folder, "SAAnalytics/RemoteAction", "API-sit-clickstream-key");
            Assert.Superset(new HashSet<string> { "ClickStream/clickstream_20260301.txt", "Driver/driver_20260301.txt", "Survey/survey_20260301.json" }, AgentFixture.ZipEntries(folder).ToHashSet());
            Assert.Empty(Directory.GetFiles(clickData, "*", SearchOption.AllDirectories));

            AgentFixture.NextSecond();
            // A new file is written because the first upload emptied the folder. The periodic
            // event sends it as SAAnalytics/Periodic and again leaves the folder empty.
            File.WriteAllText(Path.Combine(clickData, "ClickStream", "clickstream_20261214.txt"), "click");
            _fixture.Agent.RaiseEvent("PeriodicClickFeedUpload");

            Assert.Equal("SAAnalytics/Periodic", AgentFixture.Headers(_fixture.Received("clickstream").Last())["UploadType"]);
            Assert.Empty(Directory.GetFiles(clickData, "*", SearchOption.AllDirectories));
            Assert.All(_fixture.Records, x => Assert.Equal((EUploadFileType.ClickFeed, EUploadStatus.Success), (x.FileType, x.UploadStatus)));

            AgentFixture.NextSecond();
            // Directory.Delete without recursion works here only because the earlier uploads left
            // Driver empty. The upload still succeeds with that subfolder gone.
            Directory.Delete(Path.Combine(clickData, "Driver"));
            File.WriteAllText(Path.Combine(clickData, "ClickStream", "clickstream_20261215.txt"), "click");
            Assert.True((await Plugin.UploadClickFeedAsync(EUploadType.Regular)).Status);
            Assert.Contains("ClickStream/clickstream_20261215.txt", AgentFixture.ZipEntries(_fixture.Received("clickstream").Last()));
        }

        [Fact]
        public async Task OobeDataIsUploadedWithTheBootDate()
        {
            // The OOBE upload returns a bool rather than FusDetails. It sends the boot date in the
            // bootDate header as a UTC timestamp with milliseconds.
            Assert.True(await Plugin.UploadOobeCollectionsAsync());

            string folder = Assert.Single(_fixture.Received("oobe"));
            var headers = AgentFixture.Headers(folder);
            Assert.Equal(("SAA/OOBE", "API-sit-oobe-key", "2026-01-12T09:30:00.000Z"), (headers["UploadType"], headers["AuthToken"], headers["bootDate"]));
            Assert.Superset(new HashSet<string> { "userdata.blob", "sessionkey.blob", "pubkey.blob", "userchoices.xml" }, AgentFixture.ZipEntries(folder).ToHashSet());

            AgentFixture.NextSecond();
            // A missing userchoices.xml is left out of the package instead of failing the upload.
            File.Delete(Path.Combine(_fixture.State.DataFolder, "oobe", "info\\userchoices.xml"));
            Assert.True(await Plugin.UploadOobeCollectionsAsync());
            Assert.DoesNotContain("userchoices.xml", AgentFixture.ZipEntries(_fixture.Received("oobe").Last()));
        }

        [Fact]
        public async Task DebugLogsAreUploadedWithTheirDebugType()
        {
            // Both log kinds go in one upload. The DebugType header carries DdvCrashDump, and the
            // DupLogs file lands under DupLogs/.
            var request = new List<DebugLogsRequest>
            {
                new DebugLogsRequest { DebugLogType = EDebugLogType.DupLogs, LogFilePath = new List<string> { "dup.log" } },
                new DebugLogsRequest { DebugLogType = EDebugLogType.DataVaultCrashDump }
            };

            FusDetails result = await Plugin.UploadDebugLogsAsync(request);

            string folder = Assert.Single(_fixture.Received("logs"));
            AssertUploaded(result, folder, "SAA/DebugLogs", "API-");
            Assert.Equal("DdvCrashDump", AgentFixture.Headers(folder)["DebugType"]);
            Assert.Contains("DupLogs/dup.log", AgentFixture.ZipEntries(folder));
            Assert.Equal(EUploadFileType.DebugLogs, Assert.Single(_fixture.Records).FileType);

            AgentFixture.NextSecond();
            // With no registration and the first request marked as a registration failure, the
            // DebugType header becomes RegistrationFailure and the upload still succeeds.
            _fixture.State.Registration = null;
            request[0].IsRegistrationFailure = true;
            Assert.True((await Plugin.UploadDebugLogsAsync(request)).Status);
            Assert.Equal("RegistrationFailure", AgentFixture.Headers(_fixture.Received("logs").Last())["DebugType"]);
        }

        [Fact]
        public async Task TpmFailureLogsAreUploadedOnceInADay()
        {
            // The first call stores its time in Unix seconds. The second call on the same day
            // neither uploads nor rewrites that time.
            await Plugin.UploadTpmFailureDebugLogsAsync();
            string timeStamp = _fixture.State.AppSettings["TpmFailureLogsLastCollectionTimestamp"];
            AgentFixture.NextSecond();
            await Plugin.UploadTpmFailureDebugLogsAsync();

            Assert.Single(_fixture.Received("logs"));
            Assert.InRange(long.Parse(timeStamp), DateTimeOffset.UtcNow.AddMinutes(-1).ToUnixTimeSeconds(), DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            Assert.Equal(timeStamp, _fixture.State.AppSettings["TpmFailureLogsLastCollectionTimestamp"]);
        }

        [Fact]
        public async Task AlertFilesAreUploadedWithAndWithoutArchiveAndABatchIsUploadedOnce()
        {
            string alertFile = Path.Combine(_fixture.State.InstallDetails.ProgramDataDDVDir, "ABC1234_DCSA_Alerts_1.xml");

            // Three calls are made. The first is a plain Ddv upload with no batch, and the second
            // an archived DdvSilent upload whose entry sits under DDV/Archive/. The third repeats
            // the plain batch id and returns the first FusId without a new upload or record.
            FusDetails plain = await Plugin.UploadAlertFilesAsync(string.Empty, EEventSource.Ddv, alertFile);
            AgentFixture.NextSecond();
            FusDetails archived = await Plugin.UploadAlertFilesAsync(string.Empty, EEventSource.DdvSilent, alertFile, true);
            FusDetails again = await Plugin.UploadAlertFilesAsync(plain.BatchId, EEventSource.Ddv, alertFile);

            var folders = _fixture.Received("collections");
            Assert.Equal(2, folders.Count);
            AssertUploaded(plain, folders[0], "SAA/OnDemand", "API-sit-collection-key");
            Assert.Contains("DDV/ABC1234_DCSA_Alerts_1.xml", AgentFixture.ZipEntries(folders[0]));
            Assert.DoesNotContain(AgentFixture.ZipEntries(folders[0]), x => x.StartsWith("DDV/Archive/"));
            Assert.Contains("DDV/Archive/ABC1234_DCSA_Alerts_1.xml", AgentFixture.ZipEntries(folders[1]));
            Assert.Equal(plain.FusId, again.FusId);
            Assert.Equal(2, _fixture.Records.Count);
        }

        [Fact]
        public async Task DiagnosticAlertIsUploadedAndItsDiagnosticsFileDeleted()
        {
            string diagnostics = Path.Combine(_fixture.ProgramDataDir, "Diagnostics", "filtered_diagnostics.xml");

            // An SODiagnostic alert needs no file path. The package gets a diagnostic entry named
            // with the service tag, and filtered_diagnostics.xml is gone afterwards.
            FusDetails result = await Plugin.UploadAlertFilesAsync(string.Empty, EEventSource.SODiagnostic, string.Empty);

            string folder = Assert.Single(_fixture.Received("collections"));
            AssertUploaded(result, folder, "SAA/OnDemand", "API-sit-collection-key");
            Assert.Contains(AgentFixture.ZipEntries(folder), x => x.StartsWith("Disha/ABC1234_Disha_Diagnostic_"));
            Assert.False(File.Exists(diagnostics));
        }

        [Fact]
        public async Task FullSysInfoIsUploadedFullThenAsAPatchOfTheFullUpload()
        {
            string sysInfo = Path.Combine(_fixture.State.DataFolder, "sysinfo", "full_sysinfo.json");

            // A patch requested before any full upload returns no FusId and sends nothing, as the
            // later count of two folders shows. The patch made after the full upload is sent as
            // PATCH, with the full upload's FusId in FullUploadRef, as a .txt.gz file.
            Assert.Null((await Plugin.UploadFullSysInfoAsync(sysInfo, true)).FusId);
            FusDetails full = await Plugin.UploadFullSysInfoAsync(sysInfo, false);
            AgentFixture.NextSecond();
            FusDetails patch = await Plugin.UploadFullSysInfoAsync(sysInfo, true);

            var folders = _fixture.Received("fullsysinfo");
            Assert.Equal(2, folders.Count);
            AssertUploaded(full, folders[0], "SAA/FullSysInfo", "API-");
            AssertUploaded(patch, folders[1], "SAA/FullSysInfo", "API-");
            Assert.Equal(("FULL", ""), (AgentFixture.Headers(folders[0])["UploadPattern"], AgentFixture.Headers(folders[0])["FullUploadRef"]));
            Assert.Equal(("PATCH", full.FusId), (AgentFixture.Headers(folders[1])["UploadPattern"], AgentFixture.Headers(folders[1])["FullUploadRef"]));
            Assert.EndsWith(".txt.gz", AgentFixture.UploadedFile(folders[1]));
            Assert.Equal(new[] { EUploadFileType.FullSysInfo, EUploadFileType.FullSysInfoPatch }, _fixture.Records.Select(x => x.FileType).OrderBy(x => x));
        }

        [Fact]
        public async Task ClientInfoIsSentForTheAntivirusAndForAddOns()
        {
            // Both calls return ResponseStatusCode 10. The antivirus call sends UploadReason DPP
            // with the client-info key, and the add-ons go as Periodic with the add-on list under
            // Data.CustomAddOn.
            ClientInfoServiceDetails antivirus = await Plugin.UploadDPPAntiVirusClientInfoAsync();
            ClientInfoServiceDetails addOns = await Plugin.UploadAddOnInfoAsync(new List<AddOnDetails> { new AddOnDetails { Name = "Optimizer", Version = "1.2.0" } });

            Assert.Equal(("10", "10"), (antivirus.ResponseStatusCode, addOns.ResponseStatusCode));
            var folders = _fixture.Received("clientinfo");
            Assert.Equal(("DPP", "API-sit-clientinfo-key"), (AgentFixture.Headers(folders[0])["UploadReason"], AgentFixture.Headers(folders[0])["AuthToken"]));
            Assert.Equal("Antivirus Suite", (string)AgentFixture.Body(folders[0], "body.json")["Data"]["AVDetails"][0]["ProductName"]);
            Assert.Equal("Periodic", AgentFixture.Headers(folders[1])["UploadReason"]);
            Assert.Equal("Optimizer", (string)AgentFixture.Body(folders[1], "body.json")["Data"]["CustomAddOn"][0]["Name"]);
        }

        [Fact]
        public async Task FailedUploadOlderThanADayIsUploadedAgainWhenTheRetryRuns()
        {
            string serviceTag = _fixture.State.DeviceDetails.ServiceTag;
            // An empty service tag makes the upload fail before anything is sent, leaving a Fail
            // record. The tag is restored right after so later steps send normally.
            _fixture.State.DeviceDetails.ServiceTag = string.Empty;
            FusDetails failed = await Plugin.UploadCollectionsAsync(EUploadType.Regular);
            _fixture.State.DeviceDetails.ServiceTag = serviceTag;
            Assert.Equal(EUploadStatus.Fail, Assert.Single(_fixture.Records).UploadStatus);
            Assert.Empty(_fixture.Received("collections"));
            // Moves every record two days back, past the one-day age the retry looks for; at this
            // point the only record is the first failure.
            _fixture.Sql("UPDATE FileUploadDetails SET ModifiedTime = @time", ("@time", DateTimeOffset.UtcNow.AddDays(-2).ToUnixTimeSeconds()));
            AgentFixture.NextSecond();
            _fixture.State.DeviceDetails.ServiceTag = string.Empty;
            // This second failure is made now and stays younger than a day. The retry leaves it as
            // Fail while the older one is sent and marked Success.
            FusDetails newFailure = await Plugin.UploadCollectionsAsync(EUploadType.Optimization);
            _fixture.State.DeviceDetails.ServiceTag = serviceTag;

            _fixture.Agent.RaiseEvent("UploadFailedCollections");

            var record = _fixture.Records.Single(x => x.FileName == failed.FileName);
            string folder = Assert.Single(_fixture.Received("collections"));
            Assert.Equal(EUploadStatus.Success, record.UploadStatus);
            Assert.EndsWith("_" + record.FusId, folder);
            Assert.Equal(EUploadStatus.Fail, _fixture.Records.Single(x => x.FileName == newFailure.FileName).UploadStatus);
            // Running the retry leaves an UploadFailedCollections job in the scheduler.
            Assert.Contains("UploadFailedCollections", _fixture.Agent.Scheduler.Jobs.Keys);
        }

        [Fact]
        public async Task EveryUploadIsRefusedWhenThePrivacySettingIsOff()
        {
            // With EnableEsupport set to False, every upload method returns error 1 and the
            // privacy message before packaging. The OOBE call returns false, no file reaches the
            // store and no record is written.
            _fixture.State.AppSettings["EnableEsupport"] = "False";
            string sysInfo = Path.Combine(_fixture.State.DataFolder, "sysinfo", "full_sysinfo.json");

            var results = new[]
            {
                await Plugin.UploadCollectionsAsync(EUploadType.Regular), await Plugin.UploadPeriodicCollectionAsync(),
                await Plugin.UploadUserCollectionAsync(new List<string> { sysInfo }), await Plugin.UploadClickFeedAsync(EUploadType.Regular),
                await Plugin.UploadPeriodicClickFeedAsync(), await Plugin.UploadDebugLogsAsync(new List<DebugLogsRequest>()),
                await Plugin.UploadFullSysInfoAsync(sysInfo, false)
            };

            Assert.All(results, x => Assert.Equal((false, "1", "Privacy setting is false for File upload."), (x.Status, x.ErrorNumber, x.Description)));
            Assert.False(await Plugin.UploadOobeCollectionsAsync());
            // The store folder may not exist at all, so either no folder or an empty folder
            // passes.
            Assert.False(Directory.Exists(_fixture.Store) && Directory.EnumerateFiles(_fixture.Store, "*", SearchOption.AllDirectories).Any());
            Assert.Empty(_fixture.Records);
        }

        [Fact]
        public async Task SwitchboardDataVaultUploadHasTheDataVaultWriteAFreshSummaryAndIsSentAsRegular()
        {
            // Taken before the call as yyyyMMddHHmmss, a format whose strings sort in time order.
            // An ordinal compare therefore shows whether the summary was written during or after
            // the call.
            string calledAt = DateTime.UtcNow.ToString("yyyyMMddHHmmss");

            // SwitchboardDDV has the data vault write a new summary and is then sent as
            // SAA/RemoteAction.
            FusDetails result = await Plugin.UploadCollectionsAsync(EUploadType.SwitchboardDDV);

            string folder = Assert.Single(_fixture.Received("collections"));
            AssertUploaded(result, folder, "SAA/RemoteAction", "API-sit-collection-key");
            string summary = Assert.Single(AgentFixture.ZipEntries(folder), x => x.StartsWith("DDV/DCSA_Summary_"));
            // The range strips the DDV/DCSA_Summary_ prefix and the .xml suffix, leaving the
            // timestamp from the entry name.
            Assert.True(string.CompareOrdinal(summary["DDV/DCSA_Summary_".Length..^".xml".Length], calledAt) >= 0);
            // The record stores SwitchboardDDV under the Regular upload type.
            Assert.Equal(EUploadType.Regular, Assert.Single(_fixture.Records).UploadType);
        }
    }
}
