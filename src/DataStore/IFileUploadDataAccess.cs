using System.Collections.Generic;
using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads.DataStore
{
    /// <summary>
    /// Interface for File Upload Data Repository
    /// </summary>
    public interface IFileUploadDataAccess
    {
        /// <summary>
        /// Gets the file upload details from database
        /// </summary>
        /// <returns>File upload details</returns>
        List<FusDetails> GetFileUploadDetails();

        /// <summary>
        /// Save or Update the FusDetails
        /// </summary>
        bool SaveFileUploadDetails(FusDetails fusDetails);

        /// <summary>
        /// Gets the full sys info upload details from database
        /// </summary>
        /// <returns>Full sys info upload details</returns>
        FusDetails GetFullSysInfoUploadDetails();

        /// <summary>
        /// Set Updated alter sql query to update existing table in users machine
        /// </summary>
        void SqlQueryToUpdateTable();
    }
}
