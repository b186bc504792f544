/*
 * Tests FileUploadDataAccess against a SQLite file in a temporary folder that is new for each
 * test. OpenDataAccess points the current directory at that folder only while the constructor
 * runs, and Upload builds the records. Each test saves records and reads them back to check four
 * things: that every field round-trips, how retries are counted for each batch and file type,
 * which full system-info upload is picked, and that a table without a retry count column is
 * upgraded. Dispose clears the SQLite connection pools before deleting the folder, since pooled
 * connections can keep the database file open.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Data.Sqlite;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Plugin.FileUploads.DataStore;
using Xunit;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads.Tests
{
    public class FileUploadDataAccessTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// folder and its own empty database.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("fus-db-").FullName;

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// FileUploadDataAccess opens FileUploadDataStore.db in the current directory.
        /// </summary>
        private FileUploadDataAccess OpenDataAccess()
        {
            // The first test checks that the database file lands in _folder, and the later calls
            // still use it after the directory is restored.
            string previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = _folder;
            try
            {
                return new FileUploadDataAccess();
            }
            finally
            {
                // This runs in finally, so even a constructor that throws leaves the process's
                // current directory as it was.
                Environment.CurrentDirectory = previous;
            }
        }

        /// <summary>
        /// A null fusId stands for an upload without a token: StatusCode is null and Status is
        /// false, otherwise they are "10" and true. The other fields come from batchId; for example
        /// "b1" gives "/reports/b1.zip" and "answer b1".
        /// </summary>
        private static FusDetails Upload(string batchId, string fusId, EUploadStatus status, EUploadType uploadType = EUploadType.Regular, EUploadFileType fileType = EUploadFileType.ManualCollection)
        {
            return new FusDetails
            {
                BatchId = batchId, FusId = fusId, FileName = $"/reports/{batchId}.zip", StatusCode = fusId == null ? null : "10", Message = "answer " + batchId,
                SourceType = EScanSource.SupportAssist, UploadType = uploadType, FileType = fileType, UploadStatus = status, Status = fusId != null
            };
        }

        [Fact]
        public void NewRecordIsCreatedAndReadBackWithEveryField()
        {
            var dataAccess = OpenDataAccess();

            Assert.True(dataAccess.SaveFileUploadDetails(Upload("20261214101010", "token-1", EUploadStatus.Success)));

            var record = Assert.Single(dataAccess.GetFileUploadDetails());
            Assert.True(File.Exists(Path.Combine(_folder, "FileUploadDataStore.db")));
            Assert.Equal(("20261214101010", "token-1", "/reports/20261214101010.zip", "10", "answer 20261214101010", true),
                (record.BatchId, record.FusId, record.FileName, record.StatusCode, record.Message, record.Status));
            Assert.Equal((EScanSource.SupportAssist, EUploadType.Regular, EUploadFileType.ManualCollection, EUploadStatus.Success),
                (record.SourceType, record.UploadType, record.FileType, record.UploadStatus));
            // ModifiedDate is compared with local time, within a minute either way.
            Assert.InRange(record.ModifiedDate, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void SavingTheSameUploadUpdatesItsRowCountsTokenlessRetriesAndFailsPastFour()
        {
            var dataAccess = OpenDataAccess();
            // This first save creates the ManualCollection row of batch b1. The next save has
            // another file type, so it makes a second row, and the loop then updates only the
            // ManualCollection row.
            dataAccess.SaveFileUploadDetails(Upload("b1", null, EUploadStatus.Fail));
            dataAccess.SaveFileUploadDetails(Upload("b1", null, EUploadStatus.Fail, fileType: EUploadFileType.UserCollection));
            for (int retry = 1; retry <= 4; retry++)
            {
                dataAccess.SaveFileUploadDetails(Upload("b1", null, EUploadStatus.Fail));
            }

            // A save with a token keeps the count at four, so one more tokenless save is still a retry.
            dataAccess.SaveFileUploadDetails(Upload("b1", "token-2", EUploadStatus.Success));
            Assert.Equal("token-2", dataAccess.GetFileUploadDetails().Single(x => x.FileType == EUploadFileType.ManualCollection).FusId);
            dataAccess.SaveFileUploadDetails(Upload("b1", null, EUploadStatus.Fail));
            var row = dataAccess.GetFileUploadDetails().Single(x => x.FileType == EUploadFileType.ManualCollection);
            // The failed tokenless save overwrites the token from the earlier success, setting
            // FusId back to null and Status to false.
            Assert.Equal((EUploadStatus.Fail, (string)null, false), (row.UploadStatus, row.FusId, row.Status));

            // This is the sixth tokenless update of the ManualCollection row. The UserCollection
            // row, saved only once, is expected to stay Fail, which shows that retries are counted
            // per file type.
            dataAccess.SaveFileUploadDetails(Upload("b1", null, EUploadStatus.Fail));

            var rows = dataAccess.GetFileUploadDetails();
            Assert.Equal(2, rows.Count);
            Assert.Equal(EUploadStatus.Failed, rows.Single(x => x.FileType == EUploadFileType.ManualCollection).UploadStatus);
            Assert.Equal(EUploadStatus.Fail, rows.Single(x => x.FileType == EUploadFileType.UserCollection).UploadStatus);
        }

        [Fact]
        public void FullSysInfoDetailsAreTheNewestSuccessfulFullUpload()
        {
            var dataAccess = OpenDataAccess();
            // With no rows at all, the method still returns an object, whose FusId is null.
            Assert.Null(dataAccess.GetFullSysInfoUploadDetails().FusId);
            dataAccess.SaveFileUploadDetails(Upload("old", "full-old", EUploadStatus.Success, EUploadType.FullSysInfo, EUploadFileType.FullSysInfo));
            // The wait gives the two full uploads different modified times, even if those times
            // are stored in whole seconds.
            Thread.Sleep(1100);
            dataAccess.SaveFileUploadDetails(Upload("new", "full-new", EUploadStatus.Success, EUploadType.FullSysInfo, EUploadFileType.FullSysInfo));
            // The patch file type and the failed upload without a token are both newer than "new",
            // but the test expects neither to be chosen.
            dataAccess.SaveFileUploadDetails(Upload("patch", "patch", EUploadStatus.Success, EUploadType.FullSysInfo, EUploadFileType.FullSysInfoPatch));
            dataAccess.SaveFileUploadDetails(Upload("failed", null, EUploadStatus.Fail, EUploadType.FullSysInfo, EUploadFileType.FullSysInfo));

            Assert.Equal("full-new", dataAccess.GetFullSysInfoUploadDetails().FusId);
        }

        [Fact]
        public void TableWithoutRetryCountIsUpgradedAndItsRowsStillReadAndUpdate()
        {
            // This builds the older table by hand, without a retry count column, and adds one Fail
            // row that has no token.
            using (var connection = new SqliteConnection($"Data Source={Path.Combine(_folder, "FileUploadDataStore.db")}"))
            {
                connection.Open();
                using var command = connection.CreateCommand();
                command.CommandText = "CREATE TABLE FileUploadDetails (Id INTEGER PRIMARY KEY AUTOINCREMENT, FileName TEXT, UploadType TEXT, FusToken TEXT, SourceType TEXT, FileType TEXT, UploadStatus TEXT, StatusCode TEXT, StatusDescription TEXT, ModifiedTime INTEGER, CreationTime INTEGER, BatchId TEXT);"
                    + "INSERT INTO FileUploadDetails (FileName, UploadType, SourceType, FileType, UploadStatus, ModifiedTime, CreationTime, BatchId) VALUES ('/old.zip', 'Periodic', 'SupportAssist', 'ManualCollection', 'Fail', 1, 1, 'old')";
                command.ExecuteNonQuery();
            }
            var dataAccess = OpenDataAccess();

            // The upgrade runs twice, and the test only passes if the second run on the already
            // upgraded table does not throw.
            dataAccess.SqlQueryToUpdateTable();
            dataAccess.SqlQueryToUpdateTable();

            var row = Assert.Single(dataAccess.GetFileUploadDetails());
            Assert.Equal(("old", EUploadStatus.Fail), (row.BatchId, row.UploadStatus));
            // The batch, upload type and default file type match the old row. Single then proves
            // that the save updated that row instead of adding a new one.
            Assert.True(dataAccess.SaveFileUploadDetails(Upload("old", "token-3", EUploadStatus.Success, EUploadType.Periodic)));
            Assert.Equal("token-3", Assert.Single(dataAccess.GetFileUploadDetails()).FusId);
        }
    }
}
