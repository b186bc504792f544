using System.IO;
using System.Xml.Serialization;
using Torritix.SupportAssist.Client.XmlSchemaDefinition.Generated;

namespace Torritix.SupportAssist.Client.SystemInformation
{
    /// <summary>
    /// Reads the data vault's summary files.
    /// </summary>
    public static class DdvSummaryInfo
    {
        /// <summary>
        /// Reads a DCSA summary XML file.
        /// </summary>
        public static DCSA_Summary_Log ReadSupportAssistAgentSoftwareBundle(string xmlPath)
        {
            using (var stream = File.OpenRead(xmlPath))
            {
                return (DCSA_Summary_Log)new XmlSerializer(typeof(DCSA_Summary_Log)).Deserialize(stream);
            }
        }
    }
}
