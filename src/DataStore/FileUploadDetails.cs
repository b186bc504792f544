using FluentNHibernate.Mapping;
using System;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads.DataStore
{
    /// <summary>
    /// Model class for FileUploadDetails table
    /// </summary>
    [Serializable]
    public class FileUploadDetails
    {
        /// <summary>
        /// identity key
        /// </summary>
        public virtual long Id { get; protected set; }

        /// <summary>
        /// Fus id
        /// </summary>
        public virtual string FusToken { get; set; }

        /// <summary>
        /// Indicates file name
        /// </summary>
        public virtual string FileName { get; set; }

        /// <summary>
        /// Indicates a file upload type (Alert/Maintenance)
        /// </summary>
        public virtual string UploadType { get; set; }

        /// <summary>
        /// Indicates a source type(Torritix, ImageAssist, TechDirect, Factory)
        /// </summary>
        public virtual string SourceType { get; set; }

        /// <summary>
        /// Indiactes a file type(Log, Alert, NonPerioidcLog, VideoCapture, AudioCapture, EventValidation, CustomerConcent, ServiceMode)
        /// </summary>
        public virtual string FileType { get; set; }

        /// <summary>
        /// Indicates an upload status
        /// </summary>
        public virtual string UploadStatus { get; set; }

        /// <summary>
        /// Indicates status code
        /// </summary>
        public virtual string StatusCode { get; set; }

        /// <summary>
        /// Indicates status desc
        /// </summary>
        public virtual string StatusDescription { get; set; }

        /// <summary>
        /// Indicates a modified time in unix time stamp
        /// </summary>
        public virtual long ModifiedTime { get; set; }

        /// <summary>
        /// Indicates a creation time in unix time stamp
        /// </summary>
        public virtual long CreationTime { get; set; }

        /// <summary>
        /// Indicates a batch id
        /// </summary> 
        public virtual string BatchId { get; set; }

        /// <summary>
        /// Indicates FileUpload query Retry Count
        /// </summary>
        public virtual int RetryCount { get; set; }
    }

    /// <summary>
    /// Mapping to DB table
    /// </summary>
    public class FileUploadDetailsMap : ClassMap<FileUploadDetails>
    {
        /// <summary>
        /// Mapping the Table to DB columns
        /// </summary>
        public FileUploadDetailsMap()
        {
            // Column names follow the property names, so renaming a property renames the column
            // the mapping expects.
            Id(x => x.Id);
            Map(x => x.FileName);
            Map(x => x.UploadType);
            Map(x => x.FusToken);
            Map(x => x.SourceType);
            Map(x => x.FileType);
            Map(x => x.UploadStatus);
            Map(x => x.StatusCode);
            Map(x => x.StatusDescription);
            Map(x => x.ModifiedTime);
            Map(x => x.CreationTime);
            Map(x => x.BatchId);
            // RetryCount is mapped even on tables lacking the column, so SqlQueryToUpdateTable has
            // to run before rows are read or written.
            Map(x => x.RetryCount);
        }
    }
}
