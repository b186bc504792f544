using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    /// <summary>
    /// Holds the services response of upload api
    /// </summary>
    [DataContract]
    public class FileUploadResponse
    {
        /// <summary>
        /// Guid used to identify the file after successfull upload
        /// </summary>
        [DataMember(Name = "Code")]
        [JsonPropertyName("Code")]
        public string Code { get; set; }

        /// <summary>
        /// Error response message
        /// </summary>
        [DataMember(Name = "Message")]
        [JsonPropertyName("Message")]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the id
        /// </summary>
        [DataMember(Name = "FileToken")]
        [JsonPropertyName("FileToken")]
        public string Id { get; set; }
    }
}
