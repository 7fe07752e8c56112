/*
 * Holds a .ngcr2s configuration as two property bags: one for the header and control sections, one
 * for the OEM section. Their text properties start as non-null strings, so a new object holds no
 * nulls. Each class implements ICloneable through MemberwiseClone, which copies every property
 * value into a new object. Clone returns object, so callers must cast the result back to the class
 * they cloned.
 */
using System;

namespace Swap_Configuration
{
    /// <summary>
    /// The [header] and [control] sections of a .ngcr2s configuration. Every field is a value type
    /// or a string, so a memberwise copy shares nothing that can be changed.
    /// </summary>
    public class Ngcr2s_Header : ICloneable
    {
        public string AntennaFullModel { get; set; } = string.Empty;
        public string AntennaModel { get; set; } = string.Empty;
        /// <summary>
        /// Numeric settings default to zero, so a zero here does not tell an unset value from one
        /// set to zero.
        /// </summary>
        public int NumberOfBands { get; set; }
        /// <summary>
        /// Kept as text with a default of "1", unlike the int NumberOfBands, so code that needs a
        /// count has to parse it.
        /// </summary>
        public string NumberOfConnectors { get; set; } = "1";
        public int DrivePowerLevel { get; set; }
        public int IndexPowerLevel { get; set; }
        public float BoostTemp { get; set; }
        public int DriveBoostPowerLevel { get; set; }
        public int IndexBoostPowerLevel { get; set; }
        public string ProtocolMode { get; set; } = string.Empty;
        public float ScrewPitch { get; set; }
        public int SbtPort { get; set; }
        /// <summary>
        /// Text defaulting to "0", so code that parses it as a number gets zero when nothing was
        /// assigned.
        /// </summary>
        public string ShipOffsetTilt { get; set; } = "0";
        public int PositionSensing { get; set; }
        public string RetMap { get; set; } = string.Empty;
        public string SbtMap { get; set; } = string.Empty;
        public string AilpMap { get; set; } = string.Empty;
        public string CalPort { get; set; } = string.Empty;
        public string BeamMaster { get; set; } = string.Empty;
        public string AilpNumber { get; set; } = string.Empty;
        public string HideRetArr { get; set; } = string.Empty;
        public string cRETv2s_pn { get; set; } = string.Empty;
        public string cRETv2s_type { get; set; } = string.Empty;

        /// <summary>
        /// MemberwiseClone is protected on object, so outside code can copy these settings only
        /// through this public method.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// The [oem] section of a .ngcr2s configuration; all values are kept as text.
    /// </summary>
    public class Ngcr2s_OEM : ICloneable
    {
        public string OEM_VendorCode { get; set; } = string.Empty;
        public string OEM_UIDPrefix { get; set; } = string.Empty;
        public string OEM_UIDSuffix { get; set; } = string.Empty;
        public string OEM_FactoryCode { get; set; } = string.Empty;
        public string OEM_MfgYear { get; set; } = string.Empty;
        public string OEM_MfgWeek { get; set; } = string.Empty;
        public string OEM_SequenceNo { get; set; } = string.Empty;
        public string OEM_ProductNum { get; set; } = string.Empty;
        /// <summary>
        /// Flag-like settings are stored as raw strings rather than bools, and their text is kept
        /// unchanged.
        /// </summary>
        public string ant_serial_num_uses_prefix { get; set; } = string.Empty;
        public string ant_serial_num_uses_suffix { get; set; } = string.Empty;
        public string ant_serial_num_uses_array_id { get; set; } = string.Empty;
        public string op_bands_is_write_enabled { get; set; } = string.Empty;
        public string beamwidth_is_write_enabled { get; set; } = string.Empty;
        public string gain_is_write_enabled { get; set; } = string.Empty;
        /// <summary>
        /// The six bands are separate fixed properties rather than a collection, so a seventh band
        /// needs new properties here.
        /// </summary>
        public string band1_model { get; set; } = string.Empty;
        public string band2_model { get; set; } = string.Empty;
        public string band3_model { get; set; } = string.Empty;
        public string band4_model { get; set; } = string.Empty;
        public string band5_model { get; set; } = string.Empty;
        public string band6_model { get; set; } = string.Empty;
        public string band1_freqs { get; set; } = string.Empty;
        public string band2_freqs { get; set; } = string.Empty;
        public string band3_freqs { get; set; } = string.Empty;
        public string band4_freqs { get; set; } = string.Empty;
        public string band5_freqs { get; set; } = string.Empty;
        public string band6_freqs { get; set; } = string.Empty;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
