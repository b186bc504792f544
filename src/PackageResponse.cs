namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    /// <summary>
    /// Store the  upload package response
    /// </summary>
    public class PackageResponse
    {
        public PackageResponse()
        { }

        /// <summary>
        /// Sets both values in one step for responses that carry a batch and a zip file.
        /// </summary>
        public PackageResponse(string batchId, string zipFile)
        {
            BatchId = batchId;
            ZipFile = zipFile;
        }

        /// <summary>
        /// Gets or sets the BathId
        /// </summary>
        public string BatchId { set; get; }

        /// <summary>
        /// Gets or sets the ZipFile
        /// </summary>
        public string ZipFile { set; get; }

        /// <summary>
        /// Not set by either constructor; it stays false unless set explicitly.
        /// </summary>
        public bool IseSupportDebugUpload { set; get; }
    }
}
