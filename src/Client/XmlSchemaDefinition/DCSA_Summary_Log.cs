using System.Xml;
using System.Xml.Serialization;

namespace Torritix.SupportAssist.Client.XmlSchemaDefinition.Generated
{
    /// <summary>
    /// Summary log written by the data vault (DCSA summary XML).
    /// </summary>
    [XmlRoot("DCSA_Summary_Log")]
    public class DCSA_Summary_Log
    {
        /// <summary>Hardware part of the summary.</summary>
        public DCSA_Summary_LogHardware_Info Hardware_Info { get; set; }

        /// <summary>Installed software; null leaves the element out.</summary>
        public DCSA_Summary_LogSoftware_Inventory Software_Inventory { get; set; }
    }

    /// <summary>
    /// Hardware part of the summary.
    /// </summary>
    public class DCSA_Summary_LogHardware_Info
    {
        /// <summary>Host name.</summary>
        public string Hostname { get; set; }

        /// <summary>Bluetooth modules.</summary>
        [XmlElement("BTModule")]
        public DCSA_Summary_LogHardware_InfoBTModule[] BTModule { get; set; }

        /// <summary>Wireless adapters.</summary>
        [XmlElement("WlanAdapter")]
        public DCSA_Summary_LogHardware_InfoWlanAdapter[] WlanAdapter { get; set; }

        /// <summary>Wired adapters.</summary>
        [XmlElement("LanAdapter")]
        public DCSA_Summary_LogHardware_InfoLanAdapter[] LanAdapter { get; set; }

        /// <summary>Installed memory in GB.</summary>
        public double System_RAM_GB { get; set; }

        /// <summary>Share of time with this much memory available, in percent.</summary>
        public double AvailMem_0_256MB_Pct { get; set; }

        /// <summary>Share of time with this much memory available, in percent.</summary>
        public double AvailMem_256_512MB_Pct { get; set; }

        /// <summary>Share of time with this much memory available, in percent.</summary>
        public double AvailMem_512_768MB_Pct { get; set; }

        /// <summary>Share of time with this much memory available, in percent.</summary>
        public double AvailMem_768_1024MB_Pct { get; set; }

        /// <summary>Share of time with this much memory available, in percent.</summary>
        public double AvailMem_1024_1280MB_Pct { get; set; }

        /// <summary>Share of time with this much memory available, in percent.</summary>
        public double AvailMem_1280_1536MB_Pct { get; set; }

        /// <summary>Share of time with this much memory available, in percent.</summary>
        public double AvailMem_1536_1792MB_Pct { get; set; }

        /// <summary>Share of time with this much memory available, in percent.</summary>
        public double AvailMem_1792_2048MB_Pct { get; set; }

        /// <summary>Share of time with this much memory available, in percent.</summary>
        public double AvailMem_2048_2304MB_Pct { get; set; }

        /// <summary>Share of time with this much memory available, in percent.</summary>
        public double AvailMem_2304_2560MB_Pct { get; set; }

        /// <summary>Share of time with this much memory available, in percent.</summary>
        public double AvailMem_2560_2816MB_Pct { get; set; }

        /// <summary>Share of time with this much memory available, in percent.</summary>
        public double AvailMem_2816_3072MB_Pct { get; set; }

        /// <summary>Share of time with this much memory available, in percent.</summary>
        public double AvailMem_GT3072MB_Pct { get; set; }

        /// <summary>Share of time with CPU usage in this band, in percent.</summary>
        public double CPU_80_100_Pct { get; set; }

        /// <summary>Share of time with CPU usage in this band, in percent.</summary>
        public double CPU_60_80_Pct { get; set; }

        /// <summary>Share of time with CPU usage in this band, in percent.</summary>
        public double CPU_40_60_Pct { get; set; }

        /// <summary>Share of time with CPU usage in this band, in percent.</summary>
        public double CPU_20_40_Pct { get; set; }

        /// <summary>Share of time with CPU usage in this band, in percent.</summary>
        public double CPU_1_20_Pct { get; set; }
    }

    /// <summary>
    /// A Bluetooth module.
    /// </summary>
    public class DCSA_Summary_LogHardware_InfoBTModule
    {
        /// <summary>Device address.</summary>
        public string Address { get; set; }

        /// <summary>Device name.</summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// A wireless adapter.
    /// </summary>
    public class DCSA_Summary_LogHardware_InfoWlanAdapter
    {
        /// <summary>MAC address.</summary>
        public string MAC { get; set; }
    }

    /// <summary>
    /// A wired adapter.
    /// </summary>
    public class DCSA_Summary_LogHardware_InfoLanAdapter
    {
        /// <summary>MAC address.</summary>
        public string MAC { get; set; }
    }

    /// <summary>
    /// Installed software, kept as the elements the data vault wrote.
    /// </summary>
    public class DCSA_Summary_LogSoftware_Inventory
    {
        /// <summary>The software entries.</summary>
        [XmlAnyElement]
        public XmlElement[] Any { get; set; }
    }
}
