/*
 * Records what the tilt test knows about one subunit: identity strings, tilt and sensor values,
 * jam retry counts, antenna metadata, and an antenna table and a calibration table. It also
 * defines the row types of those two tables. Every class is [Serializable]. Runtime serialization
 * walks every field, including the lists and the aliased antenna data, so each of those types must
 * be serializable as well.
 */
using System;
using System.Collections.Generic;
using SubunitAntennaData = SolleNix.AntennaBandData;

namespace Swap_Configuration
{
    /// <summary>
    /// What the tilt test knows about one subunit (motor). Tilts are in tenths of a degree.
    /// </summary>
    [Serializable]
    public class SubunitInfo
    {
        /// <summary>
        /// DeviceID (single RET) or DeviceID.SubunitNr (multi RET).
        /// </summary>
        public string SubunitID { get; set; } = string.Empty;
        public string SubunitNr { get; set; } = string.Empty;
        public string SubAddress { get; set; } = string.Empty;
        public string TiltID { get; set; } = string.Empty;
        public int MotoNum { get; set; } = 0;
        public bool Calibrated { get; set; } = false;

        /// <summary>
        /// These tilts are unsigned and cannot hold a negative value; MechTilt below is the only
        /// signed tilt.
        /// </summary>
        public uint CurrentTilt { get; set; } = 0;
        public uint ActualTilt { get; set; } = 0;
        public uint StoredTilt { get; set; } = 0;
        public uint MinTilt { get; set; } = 0;
        public uint MaxTilt { get; set; } = 0;
        public int MechTilt { get; set; } = 0;

        /// <summary>
        /// Sensor positions and counts are kept as unsigned device values, with no unit conversion
        /// in this class.
        /// </summary>
        public uint ActualCounts { get; set; } = 0;
        public uint CurrentSensorPosition { get; set; } = 0;
        public uint MaxRetractedSensorPosition { get; set; } = 0;
        public uint MaxExtendedSensorPosition { get; set; } = 0;
        public uint OverallSensorRange { get; set; } = 0;
        public uint ThreeGPPReleaseID { get; set; } = 0;

        public int MotorJamRetriesBefore { get; set; } = 0;
        public int MotorJamRetriesAfter { get; set; } = 0;
        /// <summary>
        /// Degrees Celsius.
        /// </summary>
        public float Temperature { get; set; } = 0;

        public string AntennaModel { get; set; } = string.Empty;
        public string AntennaSerial { get; set; } = string.Empty;
        public string AntennaBeamWidth { get; set; } = string.Empty;
        public int AntennaBearing { get; set; } = 0;
        public string AntennaFreqBands3 { get; set; } = string.Empty;
        public string BaseStationID { get; set; } = string.Empty;
        public string SectorID { get; set; } = string.Empty;
        public string InstallDate { get; set; } = string.Empty;

        /// <summary>
        /// The type is SolleNix.AntennaBandData under a local alias. Each new SubunitInfo gets its
        /// own instance, and its own table lists, so two objects share them only if one is assigned
        /// to the other.
        /// </summary>
        public SubunitAntennaData AntennaData { get; set; } = new SubunitAntennaData();
        public List<SubunitAntennaTableMember> AntennaTable { get; set; } = new List<SubunitAntennaTableMember>();
        public List<SubunitCalibrationTableMember> CalibrationTable { get; set; } = new List<SubunitCalibrationTableMember>();
    }

    /// <summary>
    /// One row of a subunit's antenna (tilt to sensor position) table.
    /// </summary>
    [Serializable]
    public class SubunitAntennaTableMember
    {
        /// <summary>
        /// Tilt and Sensor_Position are independent lists, and the class enforces no relation
        /// between their lengths. Code that reads them as pairs by index has to check both counts.
        /// </summary>
        public int MotoNum { get; set; } = 0;
        public List<int> Tilt { get; set; } = new List<int>();
        public List<int> Sensor_Position { get; set; } = new List<int>();
    }

    /// <summary>
    /// One row of a subunit's calibration (sensor position to tilt) table.
    /// </summary>
    [Serializable]
    public class SubunitCalibrationTableMember
    {
        /// <summary>
        /// The same shape as the antenna row but a separate type, so a row cannot be added to the
        /// wrong table without a compile error.
        /// </summary>
        public int MotoNum { get; set; } = 0;
        public List<int> Tilt { get; set; } = new List<int>();
        public List<int> Sensor_Position { get; set; } = new List<int>();
    }
}
