/*
 * Plain data models for antenna devices: each class holds a group of readings or settings, with
 * defaults set by property initializers, and the file has no static fields. FactoryInformation is
 * the hub. It builds its own header, motor PWM and start-speed settings, position sensing,
 * AntennaConfigData, encoder, OEM and telemetry objects, and DeviceInfo in turn owns a
 * FactoryInformation. TelemetryItems, EncoderStatisticsItems and OEMInformation have clear methods
 * that put fields back to their start values, so one instance can be reused between readings.
 * AntennaConfigData.Clone is the only method here that copies nested objects instead of sharing
 * them.
 */
using System.Collections.Generic;
using System.Diagnostics;


namespace SolleNix
{
    /// <summary>
    /// Holds four numeric values per instance, all starting at zero; there is no method or check,
    /// so any value, including a negative number or a NaN double, is stored as given.
    /// </summary>
    public class GPSData
    {
        public int SV { get; set; } = 0;
        public double CN0 { get; set; } = 0;
        public double Az { get; set; } = 0;
        public double Ele { get; set; } = 0;
    }

    [System.Serializable]
    public class TelemetryItems
    {
        /// <summary>
        /// Readings are whole numbers held as long and start at 0, the same values Clear restores.
        /// </summary>
        public long OrdVolt { get; set; } = 0;
        public long AISG1Volt { get; set; } = 0;
        public long Current { get; set; } = 0;
        public long Temp { get; set; } = 0;

        public string ProtocolMode { get; set; } = string.Empty;

        /// <summary>
        /// Back to the start values, before a new reading.
        /// </summary>
        public void Clear()
        {
            OrdVolt = 0;
            AISG1Volt = 0;
            Current = 0;
            Temp = 0;
            // ProtocolMode goes back to an empty string, not null, so it can be compared or
            // printed right after Clear without a null check.
            ProtocolMode = string.Empty;
        }
    }



    [System.Serializable]
    public class CRETv3MotorPWM
    {
        /// <summary>
        /// All three PWM values start at 200 and are unsigned, so a negative value cannot be
        /// stored.
        /// </summary>
        public uint Drive_PWM { get; set; } = 200;
        public uint Index_PWM { get; set; } = 200;
        public uint Push_PWM { get; set; } = 200;
    }

    [System.Serializable]
    public class CRETv3MotorStartSpeed
    {
        /// <summary>
        /// Start speeds are bytes, so each is limited to 0 to 255, and all default to 10; separate
        /// room- and cold-temperature values are kept for both index and drive.
        /// </summary>
        public byte IndexSpeedRoomTemperature { get; set; } = 10;
        public byte IndexSpeedColdTemperature { get; set; } = 10;
        public byte DriveSpeedRoomTemperature { get; set; } = 10;
        public byte DriveSpeedColdTemperature { get; set; } = 10;
    }

    [System.Serializable]
    public class AntennaHeader
    {
        public string Antenna_Model { get; set; } = "Default";
        public int MotoNum { get; set; } = 0;
        public int AISG_Connector_Num { get; set; } = 0;
        /// <summary>
        /// Numeric header fields start at -99, and PositionSensing at -999, rather than 0, while
        /// Sharing_Mode starts as the string "0" and Antenna_Model as "Default"; anything reading a
        /// fresh header sees these values until real ones are set.
        /// </summary>
        public int Drive_Moto_Power_Level { get; set; } = -99;
        public int Index_Moto_Power_Level { get; set; } = -99;
        public string Protocal_Mode { get; set; } = string.Empty;
        public decimal Boost_Temperature { get; set; } = -99;
        public int Drive_Moto_Boost_Power_Level { get; set; } = -99;
        public int Index_Moto_Boost_Power_Level { get; set; } = -99;

        public int PositionSensing { get; set; } = -999;
        public int DriveRodCount { get; set; } = -99;

        public string Sharing_Mode { get; set; } = "0";
    }

    [System.Serializable]
    public class PositionSensing
    {
        public float Tilt { get; set; } = 0;
        public float Roll { get; set; } = 0;
        public float Azimuth { get; set; } = 0;
        public int XSense { get; set; } = 0;
        public int YSense { get; set; } = 0;
        public int ZSense { get; set; } = 0;
    }

    [System.Serializable]
    public class AntennaConfigData
    {
        /// <summary>
        /// Builds a deep copy: a fresh list of new BusMap objects, each with the same port number
        /// and protocol mode and a new char list holding the same drive rod IDs in the same order,
        /// so later edits to the copy's map do not reach this instance. For example, an entry on
        /// port 1 with IDs 'A','B' yields a new entry on port 1 with a new list 'A','B'. AISGBusMap
        /// and every DriveRodID must be non-null, or the foreach loops throw
        /// NullReferenceException. The copy's list is always a List&lt;BusMap&gt;, whatever IList
        /// type the source held.
        /// </summary>
        public AntennaConfigData Clone()
        {
            AntennaConfigData c = new AntennaConfigData();
            // AntModel is a string, so sharing the reference is enough, since strings cannot be
            // changed in place.
            c.AntModel = AntModel;
            c.AISGBusMap = new List<BusMap>();

            foreach (BusMap busMap in AISGBusMap)
            {
                BusMap b = new BusMap();
                b.AISGPortNum = busMap.AISGPortNum;
                b.ProtocolMode = busMap.ProtocolMode;
                b.DriveRodID = new List<char>();

                foreach (char c2 in busMap.DriveRodID)
                {
                    b.DriveRodID.Add(c2);
                }
                c.AISGBusMap.Add(b);
            }

            return c;                   
        }

        public string AntModel { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to an empty list, so Clone on a new instance returns an empty map instead of
        /// throwing.
        /// </summary>
        public IList<BusMap> AISGBusMap { get; set; } = new List<BusMap>();
    }

    [System.Serializable]
    public class BusMap
    {
        public byte AISGPortNum { get; set; } = 0;
        /// <summary>
        /// Defaults to enumDefault, unlike the per-port protocols in FactoryInformation, which
        /// start at enumMultiRET.
        /// </summary>
        public enumProtocolMode ProtocolMode { get; set; } = enumProtocolMode.enumDefault;
        public IList<char> DriveRodID { get; set; } = new List<char>();
    }

    public class AntennaBandData
    {
        public string BandModel { get; set; } = string.Empty;
        public int MotoNum { get; set; } = 0;
        public int Connector_Num { get; set; } = 0;
        public int Sensor_Length { get; set; } = 0;
        public int Travel_Range { get; set; } = 0;
        public int Screw_Pitch { get; set; } = 0;
        public int Data_Pairs_Num { get; set; } = 0;
        public int Overshoot_Direction { get; set; } = 0;
        public int Overshoot_Amount { get; set; } = 0;
        public int Min_Tilt { get; set; } = 0;
        public int Max_Tilt { get; set; } = 0;
        /// <summary>
        /// The five Operation_Band0x values are ushort, so 0 to 65535, while Operation_Band1 to 3
        /// are int; the suffixes 03, 08, 09, 0A and 0B line up with the 3, 8, 9, A and B suffixes
        /// of the band strings in RETSubunitInfo.
        /// </summary>
        public ushort Operation_Band0x03 { get; set; } = 0;
        public ushort Operation_Band0x08 { get; set; } = 0;
        public ushort Operation_Band0x09 { get; set; } = 0;
        public ushort Operation_Band0x0A { get; set; } = 0;
        public ushort Operation_Band0x0B { get; set; } = 0;
        public int Operation_Band1 { get; set; } = 0;
        public int Operation_Band2 { get; set; } = 0;
        public int Operation_Band3 { get; set; } = 0;
        public int Beamwidth_Value1 { get; set; } = 0;
        public int Beamwidth_Value2 { get; set; } = 0;
        public int Beamwidth_Value3 { get; set; } = 0;
        public int Beamwidth_Value4 { get; set; } = 0;
        public int Gain_Value1 { get; set; } = 0;
        public int Gain_Value2 { get; set; } = 0;
        public int Gain_Value3 { get; set; } = 0;
        public int Gain_Value4 { get; set; } = 0;
        public string Drive_Rod_ID { get; set; } = string.Empty;
        public string Array_ID { get; set; } = string.Empty;
        /// <summary>
        /// TiltTable and SensorTable are public fields, not properties, and each instance gets its
        /// own empty list; nothing in this class ties their lengths to Data_Pairs_Num.
        /// </summary>
        public List<int> TiltTable = new List<int>();
        public List<int> SensorTable = new List<int>();
        public double LowFreq { get; set; } = 0;
        public double HighFreq { get; set; } = 0;
    }

    
    [System.Serializable]
    public class EncoderStatisticsItems
    {
        /// <summary>
        /// All five values are unsigned and start at 0, the same values Clear restores.
        /// </summary>
        public uint AbsolutePosition { get; set; } = 0;
        public uint RelativePosition { get; set; } = 0;
        public uint ZeroPositionReading { get; set; } = 0;
        public uint DirectionSetting { get; set; } = 0;
        public uint Status { get; set; } = 0;

        /// <summary>
        /// Back to the start values, before a new reading.
        /// </summary>
        public void Clear()
        {
            AbsolutePosition = 0;
            RelativePosition = 0;
            ZeroPositionReading = 0;
            DirectionSetting = 0;
            Status = 0;
        }
    }
    


    public class CommRetBand
    {
        /// <summary>
        /// These uint properties have no initializer and so start at 0, the default for uint.
        /// </summary>
        public uint E9_ExpectedPosition {  get; set; }
        public uint E9_ActualPosition {  get; set; }
        public uint StoredTilt {  get; set; }
        public uint ActualCounts {  get; set; }
        public uint OverallSensorRange {  get; set; }
        public uint ThreeGPPReleaseID {  get; set; }
        public uint MaxRetractedSensorPosition {  get; set; }
        public uint MaxExtendedSensorPosition {  get; set; }
        public uint CurrentSensorPosition {  get; set; }
        public uint CurrentTilt {  get; set; }
        public uint ActualTilt {  get; set; }
        /// <summary>
        /// BandData and DriveConfig are created with each instance, so neither is null on a fresh
        /// object; DriveConfig is a public field rather than a property.
        /// </summary>
        public AntennaBandData BandData { get; set; } = new AntennaBandData();

        public SolleNix.AISG.AntennaDriveConfig DriveConfig = new SolleNix.AISG.AntennaDriveConfig();

        public int MotoNum { get; set; } = 0;
    }

    public class RETSubunitInfo
    {        
        /// <summary>
        /// Strings start empty rather than null, and numbers start at 0.
        /// </summary>
        public int MotorNum { get; set; } = 0;
        public string RodId { get; set; } = string.Empty;        
        public string ArrayId { get; set; } = string.Empty;        
        public string AntennaModel { get; set; } = string.Empty;        
        public string AntennaSerial { get; set; } = string.Empty;        
        public string AntennaFreqBands3 { get; set; } = string.Empty;        
        public string AntennaFreqBands8 { get; set; } = string.Empty;        
        public string AntennaFreqBands9 { get; set; } = string.Empty;        
        public string AntennaFreqBandsA { get; set; } = string.Empty;        
        public string AntennaFreqBandsB { get; set; } = string.Empty;        
        public string AntennaFreqBands3Range { get; set; } = string.Empty;        
        public string AntennaFreqBands8Range { get; set; } = string.Empty;        
        public string AntennaFreqBands9Range { get; set; } = string.Empty;        
        public string AntennaFreqBandsARange { get; set; } = string.Empty;        
        public string AntennaFreqBandsBRange { get; set; } = string.Empty;        
        public string AntennaBeamWidth { get; set; } = string.Empty;        
        public string AntennaGain { get; set; } = string.Empty;        
        public string InstallDate { get; set; } = string.Empty;        
        public string InstallerID { get; set; } = string.Empty;        
        public string BaseStationID { get; set; } = string.Empty;        
        public string SectorID { get; set; } = string.Empty;        
        /// <summary>
        /// AntennaBearing and MechTilt are signed long and can hold negative values, while MaxTilt,
        /// MinTilt and CurrentTilt are uint and cannot.
        /// </summary>
        public long AntennaBearing { get; set; } = 0;
        public uint MaxTilt { get; set; } = 0;
        public uint MinTilt { get; set; } = 0;
        public uint CurrentTilt { get; set; } = 0;
        public long MechTilt { get; set; } = 0;

    }
    
    public class GLSSubunitInfo
    {
        public string SupportedFunctions { get; set; } = string.Empty;
        public byte FailCode { get; set; } = 0;
        /// <summary>
        /// Each coordinate has its own precision value beside it; all start at 0, as does FailCode.
        /// </summary>
        public double Latitude { get; set; } = 0;        
        public double LatitudePrecision { get; set; } = 0;
        public double Longitude { get; set; } = 0;
        public double LongitudePrecision { get; set; } = 0;
        public double Altitude { get; set; } = 0;
        public double AltitudePrecision { get; set; } = 0;
    }
    
    [System.Serializable]
    public class DeviceInfo
    {
        /// <summary>
        /// Maps enumAISG11 to "AISG 1.1" and every other value to "AISG 2.0". Because enumAISG20
        /// shares the default branch, an out-of-range cast such as (enumBusModeSupport)5 also gives
        /// "AISG 2.0" rather than throwing.
        /// </summary>
        public static string ConvertBusModeSupportToString(enumBusModeSupport busMode)
        {
            switch (busMode)
            {
                case enumBusModeSupport.enumAISG11:
                    return "AISG 1.1";

                case enumBusModeSupport.enumAISG20:
                default:
                    return "AISG 2.0";
            }        
        }

        /// <summary>
        /// Backed by int, with enumAISG11 as 0 and enumAISG20 as 1, so the default value of this
        /// enum is enumAISG11.
        /// </summary>
        public enum enumBusModeSupport : int
        {            
            enumAISG11 = 0,
            enumAISG20 = 1            
        }        
        
        /// <summary>
        /// These string properties have no initializer, so they are null until set, unlike most
        /// strings in this file, which start as string.Empty.
        /// </summary>
        public string DeviceID { get; set; }
        public byte Address { get; set; }
        public string COMPort { get; set; }
        
        public string Vendor { get; set; }
        public string UniqueID { get; set; }
        public string SerialNumber { get; set; }

        public string Type { get; set; }
        public string ProductType { get; set; }
        public string AISGMode { get; set; }
        public string HW { get; set; }
        public string SW { get; set; }

        /// <summary>
        /// Defaults to Release_15, and FacotryInfo to a new FactoryInformation, so a fresh
        /// DeviceInfo already carries a full set of factory sub-objects.
        /// </summary>
        public AISG.enum3GPPRelease ThreeGPPRelease { get; set; } = AISG.enum3GPPRelease.Release_15;
        public FactoryInformation FacotryInfo { get; set; } = new FactoryInformation();
    }

    [System.Serializable]
    public class OEMInformation
    {
        /// <summary>
        /// Resets the nine header strings to empty and the configuration mask to 0; the version and
        /// band data fields are left as they are.
        /// </summary>
        public void ClearOEMAntennaHeaderData()
        {
            OEM_ANTENNA_HEADER_VENDOR_CODE = string.Empty;
            OEM_ANTENNA_HEADER_SN_PREFIX = string.Empty;
            OEM_ANTENNA_HEADER_FACTORY_CODE = string.Empty;
            OEM_ANTENNA_HEADER_MANUF_YEAR = string.Empty;
            OEM_ANTENNA_HEADER_MANUF_WEEK = string.Empty;
            OEM_ANTENNA_HEADER_SEQUENCE_NUMBER = string.Empty;
            OEM_ANTENNA_HEADER_SN_SUFFFIX = string.Empty;
            OEM_ANTENNA_HEADER_ANTENNA_MODEL = string.Empty;
            OEM_ANTENNA_HEADER_PRODUCT_NUMBER = string.Empty;
            OEM_ANTENNA_HEADER_CONFIGURATION_MASK = 0;
        }

        /// <summary>
        /// Clears only the band data model string, the one band data field in this class.
        /// </summary>
        public void ClearOEMAntennaBandData()
        {            
            OEM_ANTENNA_BAND_DATA_ANTENNA_MODEL = string.Empty;
        }

        /// <summary>
        /// Clears both version strings; the header and band data fields are untouched.
        /// </summary>
        public void ClearOEMVersion()
        {            
            OEM_HW_VER = string.Empty;
            OEM_SW_VER = string.Empty;
        }

        //版號
        public string OEM_HW_VER { get; set; } = string.Empty;
        public string OEM_SW_VER { get; set; } = string.Empty;

        //antenna header
        public string OEM_ANTENNA_HEADER_VENDOR_CODE { get; set; } = string.Empty;
        //序號前面有固定字串
        public string OEM_ANTENNA_HEADER_SN_PREFIX { get; set; } = string.Empty;
        //工廠代碼
        public string OEM_ANTENNA_HEADER_FACTORY_CODE { get; set; } = string.Empty;
        //出貨年份後兩碼
        public string OEM_ANTENNA_HEADER_MANUF_YEAR { get; set; } = string.Empty;
        //出貨週數
        public string OEM_ANTENNA_HEADER_MANUF_WEEK { get; set; } = string.Empty;        
        //編號
        public string OEM_ANTENNA_HEADER_SEQUENCE_NUMBER { get; set; } = string.Empty;
        //序號後面有固定字串
        public string OEM_ANTENNA_HEADER_SN_SUFFFIX { get; set; } = string.Empty;
        //Model Number
        public string OEM_ANTENNA_HEADER_ANTENNA_MODEL { get; set; } = string.Empty;
        //Product Number
        public string OEM_ANTENNA_HEADER_PRODUCT_NUMBER { get; set; } = string.Empty;
        /// <summary>
        /// The mask is the only non-string OEM field; it is a uint and ClearOEMAntennaHeaderData
        /// sets it back to 0.
        /// </summary>
        public uint OEM_ANTENNA_HEADER_CONFIGURATION_MASK { get; set; } = 0;

        //band data
        public string OEM_ANTENNA_BAND_DATA_ANTENNA_MODEL { get; set; } = string.Empty;
    }

    [System.Serializable]
    public class FactoryInformation
    {
        /// <summary>
        /// Temperature and BoostTemperature use explicit backing fields with no checks, so any
        /// decimal, negatives included, is stored as given.
        /// </summary>
        public decimal Temperature
        {
            get { return _Temperature; }
            set { _Temperature = value; }
        }

        public decimal BoostTemperature
        {
            get { return _BoostTemperature; }
            set { _BoostTemperature = value; }
        }

        public byte GearRatio { get; set; } = 0;
        public string SWBuildDate { get; set; } = string.Empty;
        public string HWBuildDate { get; set; } = string.Empty;
        public string PCBSN { get; set; } = string.Empty;

        /// <summary>
        /// DebuggerBrowsable Never hides the backing fields from the debugger's variable windows,
        /// so only the Temperature and BoostTemperature properties appear there.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        decimal _Temperature = 0.0M;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        decimal _BoostTemperature = 0.0M;
        
        public uint DriveMotorBoostPowerLevel { get; set; } = 0;
        public uint IndexMotorBoostPowerLevel { get; set; } = 0;

        /// <summary>
        /// The boost and jam-retry flags all start false.
        /// </summary>
        public bool SupportedBoost { get; set; } = false;
        public bool SupportedJamRetries { get; set; } = false;
        public bool JamRetriesEnable { get; set; } = false;
        public byte AISGPort { get; set; } = 0;
        public byte AntennaSharingMode { get; set; } = 0;
        public byte TiltRangeID { get; set; } = 0;
        public uint MinimumTiltRangeValue { get; set; } = 0;
        public uint MaximumTiltRangeValue { get; set; } = 0;
        public uint MinEndFreeBufferSize { get; set; } = 0;
        public uint MaxEndFreeBufferSize { get; set; } = 0;

        /// <summary>
        /// Each of the three port protocols starts at enumMultiRET.
        /// </summary>
        public enumProtocolMode AISGPort1Protocol { get; set; } = enumProtocolMode.enumMultiRET;
        public enumProtocolMode AISGPort2Protocol { get; set; } = enumProtocolMode.enumMultiRET;
        public enumProtocolMode AISGPort3Protocol { get; set; } = enumProtocolMode.enumMultiRET;

        /// <summary>
        /// Every nested object is created with the instance, so a new FactoryInformation has no
        /// null members below it, though the setters still accept null.
        /// </summary>
        public AntennaHeader Device_Header { get; set; } = new AntennaHeader();
        public CRETv3MotorPWM CRETv3_MotorPWM { get; set; } = new CRETv3MotorPWM();
        public CRETv3MotorStartSpeed CRETv3_MotorStartSpeed { get; set; } = new CRETv3MotorStartSpeed();
        public PositionSensing Position_Sensing { get; set; } = new PositionSensing();
        public AntennaConfigData AntennaConfigData { get; set; } = new AntennaConfigData();
        public EncoderStatisticsItems Encoder { get; set; } = new EncoderStatisticsItems();        
        public OEMInformation OEM { get; set; } = new OEMInformation();
        public TelemetryItems Telemetry { get; set; } = new TelemetryItems();
        /// <summary>
        /// Starts as an empty list, one per instance.
        /// </summary>
        public IList<AISG.AntennaDriveConfig> AntennaDriveConfigs { get; set; } = new List<AISG.AntennaDriveConfig>();        
    }
}
