/*
 * Holds the descriptive and configuration data for one device as a serializable set of properties:
 * identity and connection values such as ID, address, port, vendor, serial number and hardware and
 * software versions, plus the antenna, position-sensing, encoder, telemetry and
 * drive-configuration objects read for it. Every object-valued and list field starts as a new
 * empty instance, so the getters return non-null values until a caller assigns null through a
 * setter. The properties only store and return values; the one piece of logic is the static
 * conversion of a bus-mode enum value to its display text.
 */
using System;
using System.Collections.Generic;
using SolleNix;
using AISG = SolleNix.AISG;
using DeviceHeader = SolleNix.AntennaHeader;
using AntConfigData = SolleNix.AntennaConfigData;
using AntDriveConfig = SolleNix.AISG.AntennaDriveConfig;
using SubunitAntennaData = SolleNix.AntennaBandData;

namespace Swap_Configuration
{
    /// <summary>
    /// The Serializable attribute lets the runtime's formatters include all fields of this class,
    /// so every type referenced by those fields must also be serializable for serialization to
    /// succeed.
    /// </summary>
    [Serializable()]
    public class DeviceInfo
    {
        /// <summary>
        /// The second member has no explicit value, so enumAISG20 takes 1, following enumAISG11 at
        /// 0.
        /// </summary>
        public enum enumBusModeSupport
        {
            enumAISG11 = 0,
            enumAISG20
        }

        /// <summary>
        /// Starts as the text "Default" rather than null, so a device whose build date was never
        /// set still yields a non-null string.
        /// </summary>
        private string _swBuildDate = "Default";
        private bool _supportBoost = false;
        private bool _supportedJamRetires = false;
        private bool _jamRetriesEnable = false;

        public string DeviceID { get; set; }

        public byte Address { get; set; }

        public string COMPort { get; set; }

        public string Vendor { get; set; }

        public string SerialNumber { get; set; }

        public string Type { get; set; }

        public string ProductType { get; set; }

        public string AISGMode { get; set; }

        public string HW { get; set; }

        public string SW { get; set; }

        public string SWBuildDate { get => _swBuildDate; set => _swBuildDate = value; }
        public AISG.enum3GPPRelease ThreeGPPRelease
        {
            get; set;
        }
        public string PCBSN { get; set; }

        public bool SupportedBoost { get => _supportBoost; set => _supportBoost = value; }

        public bool SupportedJamRetries { get => _supportedJamRetires; set => _supportedJamRetires = value; }

        public bool JamRetriesEnable { get => _jamRetriesEnable; set => _jamRetriesEnable = value; }

        /// <summary>
        /// The device header and the target header start as separate new instances, so they stay
        /// independent unless a setter assigns the same object to both.
        /// </summary>
        private DeviceHeader _Device_Header = new DeviceHeader();

        private PositionSensing _posSensing = new PositionSensing();
        private DeviceHeader _TargetDevice_Header = new DeviceHeader();

        private AntConfigData _antnnaConfigData = new AntConfigData();

        /// <summary>
        /// Starts empty so callers can add antenna entries without a null check; the
        /// TargetAntennaData setter can replace it with any list, including null.
        /// </summary>
        private IList<SubunitAntennaData> _subunitAntennaData = new List<SubunitAntennaData>();

        private IList<SubunitAntennaTableMember> _subunitAntennaTable = new List<SubunitAntennaTableMember>();

        private EncoderStatisticsItems _Encoder = new EncoderStatisticsItems();

        private TelemetryItems _Telemetry = new TelemetryItems();

        private IList<AntDriveConfig> _driveConfig = new List<AntDriveConfig>();



        public DeviceInfo()
        {

        }
        /// <summary>
        /// Only enumAISG11 maps to "AISG 1.1"; every other value falls through to "AISG 2.0",
        /// including enumAISG20 and an integer cast outside the enum, such as
        /// (enumBusModeSupport)7.
        /// </summary>
        public static string ConvertBusModeSupportToString(enumBusModeSupport busMode)
        {
            switch (busMode)
            {
                case enumBusModeSupport.enumAISG11:
                    return "AISG 1.1";
            }
            return "AISG 2.0";
        }



        public byte AISGPort { get; set; }

        public enumProtocolMode AISGPort1Protocol { get; set; }

        public enumProtocolMode AISGPort2Protocol { get; set; }

        /// <summary>
        /// This setter and the ones below store the given reference as is, so the caller and this
        /// device then share one object and later changes to it show through both.
        /// </summary>
        public DeviceHeader Device_Header {
            get
            {
                return _Device_Header;
            }
            set
            {
                _Device_Header = value;
            }
        }

        public PositionSensing Position_Sensing
        {
            get
            {
                return _posSensing;
            }
            set
            {
                _posSensing = value;
            }
        }
        public DeviceHeader TargetDevice_Header
        {
            get
            {
                return _TargetDevice_Header;
            }
            set
            {
                _TargetDevice_Header = value;
            }
        }

        public AntConfigData AntennaConfigData
        {
            get
            {
                return _antnnaConfigData;
            }
            set
            {
                _antnnaConfigData = value;
            }
        }

        public IList<SubunitAntennaData> TargetAntennaData
        {
            get
            {

                return _subunitAntennaData;
            }
            set
            {
                _subunitAntennaData = value;
            }
        }

        public IList<SubunitAntennaTableMember> TargetAntennaTable
        {
            get
            {
                return _subunitAntennaTable;
            }
            set
            {
                _subunitAntennaTable = value;
            }
        }
        public EncoderStatisticsItems Encoder {
            get {
                return _Encoder;
            }
            set
            {
                _Encoder = value;
            }
        }

        public TelemetryItems Telemetry
        {
            get
            {
                return _Telemetry;
            }
            set
            {
                _Telemetry = value;
            }
        }

        public IList<AntDriveConfig> AntDriveConfigs { get => _driveConfig; set => _driveConfig = value; }


    }
}
