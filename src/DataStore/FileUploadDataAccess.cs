/*
 * Stores upload records in a local database file through a unit of work and turns them into
 * FusDetails objects for callers. Each read or save opens a transaction, commits on success, and
 * on an exception logs the message and rolls back, so callers get an empty list, a blank object or
 * false rather than an exception. Saving looks for a row with the same batch id, source type, file
 * type and upload type; a match is updated in place with retry counting, otherwise a new row is
 * created. SqlQueryToUpdateTable adds the RetryCount column to a table that lacks it.
 */
using Torritix.SupportAssist.Client.DataStore;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads.DataStore
{
    /// <summary>
    /// Marked Windows-only, so platform analyzers warn about calls from code that is not guarded
    /// for Windows.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class FileUploadDataAccess : IFileUploadDataAccess
    {
        #region Private Variables

        /// <summary>
        /// Initializing the Logger.
        /// </summary>
        private readonly ILogger Logger = LogManager.GetLogger(typeof(FileUploadDataAccess));

        /// <summary>
        /// Assign the FileUploadDataStore.db file
        /// </summary>
        private readonly string dbFilePath = "FileUploadDataStore.db";

        #endregion

        #region Public Properties

        /// <summary>
        /// Unit of work for the file upload data store
        /// </summary>
        public IUnitOfWork<FileUploadDataAccess> UnitOfWork { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// File Upload Data Access Constructor
        /// </summary>
        public FileUploadDataAccess()
        {
            // The property has a public setter, so this unit of work can be replaced after
            // construction.
            UnitOfWork = new UnitOfWork<FileUploadDataAccess>(dbFilePath, false);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns File upload details
        /// </summary>
        /// <returns>File upload details</returns>
        public List<FusDetails> GetFileUploadDetails()
        {
            // Created before the try, so a failure returns an empty or partly filled list instead
            // of throwing.
            List<FusDetails> fusDetailsList = new List<FusDetails>();
            try
            {
                Logger.Debug("Executing GetFileUploadDetails");
                UnitOfWork.BeginTransaction();
                IEnumerable<FileUploadDetails> fileUploadDetails = UnitOfWork.Repository<FileUploadDetails>().Read();
                // The transaction covers only the read; the mapping below runs after the commit.
                UnitOfWork.CommitTransaction();

                foreach (FileUploadDetails fileUploadDetail in fileUploadDetails)
                {
                    FusDetails fusDetails = new FusDetails();
                    fusDetails.BatchId = fileUploadDetail.BatchId;
                    fusDetails.Message = fileUploadDetail.StatusDescription;
                    fusDetails.FileName = fileUploadDetail.FileName;
                    fusDetails.FusId = fileUploadDetail.FusToken;
                    // Enum columns are stored as strings and parsed back, with the second argument
                    // given as the default for each: Torritix source, None file type, None status
                    // and Alert upload type.
                    fusDetails.SourceType = EnumUtility<EScanSource>.TryParse(fileUploadDetail.SourceType, EScanSource.Torritix);
                    fusDetails.FileType = EnumUtility<EUploadFileType>.TryParse(fileUploadDetail.FileType, EUploadFileType.None);
                    fusDetails.UploadStatus = EnumUtility<EUploadStatus>.TryParse(fileUploadDetail.UploadStatus, EUploadStatus.None);
                    // Status means a token was stored; a null or empty FusToken gives false.
                    fusDetails.Status = !string.IsNullOrEmpty(fileUploadDetail.FusToken);
                    fusDetails.StatusCode = fileUploadDetail.StatusCode;
                    fusDetails.UploadType = EnumUtility<EUploadType>.TryParse(fileUploadDetail.UploadType, EUploadType.Alert);
                    // ModifiedTime holds a Unix timestamp written by the save path; only this list
                    // mapping fills ModifiedDate.
                    fusDetails.ModifiedDate = Extension.ConvertToSystemDateTimeFromUnixTimeStamp(fileUploadDetail.ModifiedTime);
                    fusDetailsList.Add(fusDetails);
                }
            }
            catch (Exception e)
            {
                Logger.Error("DataStoreException occured in Get file upload details: " + e.Message);
                UnitOfWork.RollbackTransaction();
            }
            return fusDetailsList;
        }

        /// <summary>
        /// Save or Update the file upload details
        /// </summary>
        public bool SaveFileUploadDetails(FusDetails fusDetails)
        {
            try
            {
                // Null input opens no transaction and falls through to return false.
                if (fusDetails is not null)
                {
                    UnitOfWork.BeginTransaction();

                    // Stored strings are compared with the ToString of the incoming values.
                    // FirstOrDefault takes the first row if several match. A null BatchId throws
                    // once any row is compared, which ends in the catch and returns false.
                    FileUploadDetails existingfileUploads = UnitOfWork.Repository<FileUploadDetails>().Read()
                    .FirstOrDefault(x => x.BatchId == fusDetails.BatchId.ToString() &&
                    x.SourceType == fusDetails.SourceType.ToString() &&
                    x.FileType == fusDetails.FileType.ToString() &&
                    x.UploadType == fusDetails.UploadType.ToString());

                    // Update and insert share this transaction, so the commit below persists
                    // either one.
                    SaveUploaddetails(existingfileUploads, fusDetails);
                    UnitOfWork.CommitTransaction();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Exception occurred while saving file upload Details: " + ex.Message);
                UnitOfWork.RollbackTransaction();
            }
            return false;
        }

        /// <summary>
        /// Get the full sys info upload details from database
        /// </summary>
        public FusDetails GetFullSysInfoUploadDetails()
        {
            // Returned blank when no row matches or the query fails.
            FusDetails fusDetails = new FusDetails();
            try
            {
                Logger.Debug("Executing GetFileUploadDetails");
                // Reuses the GetFileUploadDetails debug text, so log lines from the two methods
                // look the same.
                UnitOfWork.BeginTransaction();
                // Picks the most recently modified successful full system report among full
                // system info uploads; failed or pending ones are ignored.
                FileUploadDetails fileUploadDetail = UnitOfWork.Repository<FileUploadDetails>().Read()
                    .Where(x => x.UploadType == EUploadType.FullSysInfo.ToString() &&
                        x.FileType == EUploadFileType.FullSysInfo.ToString() &&
                        x.UploadStatus == EUploadStatus.Success.ToString())
                    .OrderByDescending(x => x.ModifiedTime)
                    .FirstOrDefault();
                UnitOfWork.CommitTransaction();

                if (fileUploadDetail is not null)
                {
                    // Same mapping as the list method except ModifiedDate, which stays unset here.
                    fusDetails.BatchId = fileUploadDetail.BatchId;
                    fusDetails.Message = fileUploadDetail.StatusDescription;
                    fusDetails.FileName = fileUploadDetail.FileName;
                    fusDetails.FusId = fileUploadDetail.FusToken;
                    fusDetails.SourceType = EnumUtility<EScanSource>.TryParse(fileUploadDetail.SourceType, EScanSource.Torritix);
                    fusDetails.FileType = EnumUtility<EUploadFileType>.TryParse(fileUploadDetail.FileType, EUploadFileType.None);
                    fusDetails.UploadStatus = EnumUtility<EUploadStatus>.TryParse(fileUploadDetail.UploadStatus, EUploadStatus.None);
                    fusDetails.Status = !string.IsNullOrEmpty(fileUploadDetail.FusToken);
                    fusDetails.StatusCode = fileUploadDetail.StatusCode;
                    fusDetails.UploadType = EnumUtility<EUploadType>.TryParse(fileUploadDetail.UploadType, EUploadType.Alert);
                }
            }
            catch (Exception e)
            {
                Logger.Error("DataStoreException occured in Get full sys info upload details: " + e.Message);
                UnitOfWork.RollbackTransaction();
            }
            return fusDetails;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Save or Update the file upload transaction
        /// </summary>
        private void SaveUploaddetails(FileUploadDetails existingfileUploads, FusDetails fusDetails)
        {
            // A matching row with an empty FileName counts as absent, so a new row is added beside
            // it.
            if (existingfileUploads is not null && !string.IsNullOrEmpty(existingfileUploads.FileName))
            {
                // Tokenless saves count retries. A new row starts at 0; five tokenless updates
                // raise it from 0 to 5 and store the incoming status; the sixth sees 5 > 4 and
                // marks the row Failed without incrementing. A save with a token copies its status
                // and leaves the count unchanged.
                if (string.IsNullOrEmpty(fusDetails.FusId) && existingfileUploads.RetryCount > 4)
                {
                    existingfileUploads.UploadStatus = EUploadStatus.Failed.ToString();
                }
                else
                {
                    if (string.IsNullOrEmpty(fusDetails.FusId))
                    {
                        existingfileUploads.RetryCount = existingfileUploads.RetryCount + 1;
                    }
                    existingfileUploads.UploadStatus = fusDetails.UploadStatus.ToString();
                }
                // Token, code and description are overwritten in both branches, so a tokenless
                // save clears any stored token.
                existingfileUploads.FusToken = fusDetails.FusId;
                existingfileUploads.StatusCode = fusDetails.StatusCode;
                existingfileUploads.StatusDescription = fusDetails.Message;
                // Refreshed on every update; GetFullSysInfoUploadDetails orders by this value to
                // pick the newest row.
                existingfileUploads.ModifiedTime = DateTime.Now.ToUnixTimeStamp();
            }
            else
            {
                CreateFileUploadDetails(fusDetails);
            }
        }

        /// <summary>
        /// Creating file upload details in data base
        /// </summary>
        /// <param name="fusDetails"></param>
        private void CreateFileUploadDetails(FusDetails fusDetails)
        {
            // New rows take StatusDescription from Message, as updates do.
            FileUploadDetails fileUploadDetails = new FileUploadDetails();
            // Enums are stored as their names so the TryParse calls in the read methods can map
            // them back.
            fileUploadDetails.UploadType = fusDetails.UploadType.ToString();
            fileUploadDetails.FileName = fusDetails.FileName;
            fileUploadDetails.FusToken = fusDetails.FusId;
            fileUploadDetails.SourceType = fusDetails.SourceType.ToString();
            fileUploadDetails.FileType = fusDetails.FileType.ToString();
            fileUploadDetails.UploadStatus = fusDetails.UploadStatus.ToString();
            fileUploadDetails.StatusCode = fusDetails.StatusCode;
            fileUploadDetails.StatusDescription = fusDetails.Message;
            fileUploadDetails.BatchId = fusDetails.BatchId;
            // Two separate DateTime.Now reads, so CreationTime and ModifiedTime can differ
            // slightly.
            fileUploadDetails.CreationTime = DateTime.Now.ToUnixTimeStamp();
            fileUploadDetails.ModifiedTime = DateTime.Now.ToUnixTimeStamp();
            // Starts the retry count that SaveUploaddetails increments on tokenless updates.
            fileUploadDetails.RetryCount = 0;
            // Opens no transaction of its own and relies on the one begun in
            // SaveFileUploadDetails.
            UnitOfWork.Repository<FileUploadDetails>().Create(fileUploadDetails);
        }

        /// <summary>
        /// Has no try/catch, unlike the other methods, so database errors reach the caller.
        /// </summary>
        public void SqlQueryToUpdateTable()
        {
            // The column check makes repeated calls harmless: once RetryCount exists, nothing
            // runs.
            if (!UnitOfWork.CheckIfColumnExists("FileUploadDetails", "RetryCount"))
            {
                // Builds an ALTER statement that adds RetryCount to FileUploadDetails as an
                // INTEGER column.
                string query = Torritix.SupportAssist.Client.Utilities.CommonUtility.GenerateAlterSqlQuery("FileUploadDetails", "RetryCount", AlterSqlCommandType.ADD, AlterSqlDataType.INTEGER);
                UnitOfWork.BeginTransaction();
                UnitOfWork.RunSqlQuery(query);
                UnitOfWork.CommitTransaction();
                Logger.Debug("Ending FileUpload Database Update query execution.");
            }
        }
        #endregion
    }
}
