/*
 * Helpers for uploads: building a click feed folder layout, choosing an auth token prefix, masking
 * software inventory in a summary file and checking whether anonymous upload is allowed.
 */
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    public interface IUploadHelper
    {
        void CreateClickFeedRootDirectoryStructure(string rootDir);
        string GetAuthTokenPrefix(bool isAnonymousUpload);
        void MaskDdvSummarySoftwareInventory(string destDDVSummaryFile, ICentralDataStore centralDataStore);
        bool CanDoAnonymousFileUpload(EUploadType uploadType);
    }
}
