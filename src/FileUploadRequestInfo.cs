using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Utilities;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    /// <summary>
    /// Holds the parameters for uploading the file
    /// </summary>
    public class FileUploadRequestInfo
    {
        /// <summary>
        /// Gets or sets the azure url
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the azure access token to upload files
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// Gets or sets the full path of the file being uploaded
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Gets or sets the file upload type
        /// </summary>
        public string UploadType { get; set; }

        /// <summary>
        /// Gets or sets the customer contact information from collect system info
        /// </summary>
        public CustomerContact CustomerContact { get; set; }

        /// <summary>
        ///  Gets or sets the device details from collect system info
        /// </summary>
        public DeviceDetails DeviceDetails { get; set; }

        /// <summary>
        /// RegId from SRS
        /// </summary>
        public string RegId { get; set; }

        /// <summary>
        /// Only code in this assembly can set this value, so outside callers can read the upload
        /// flow but not change it.
        /// </summary>
        public EUploadType UploadTypeFlow { get; internal set; }
    }
}
