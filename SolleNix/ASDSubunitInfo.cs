/*
 * Holds one ASD subunit's state as plain settable properties. There is a supported-functions
 * string and a fail code byte. Tilt, azimuth and roll each get the same seven double values:
 * target, calculated, precision, lowest and highest calculated, and upper and lower thresholds.
 */
using SolleNix.AISG;

namespace SolleNix
{
    public class ASDSubunitInfo
    {
        /// <summary>
        /// Every property starts at empty or zero, so a fresh instance reads as all-zero angles
        /// rather than null until it is filled in.
        /// </summary>
        public string SupportedFunctions { get; set; } = string.Empty;
        public byte FailCode { get; set; } = 0x00;
        public double TargetMechanicalTilt { get; set; } = 0;
        public double CalculatedTilt { get; set; } = 0;
        public double TiltPrecision { get; set; } = 0;
        public double LowestCalculatedTilt { get; set; } = 0;
        public double HighestCalculatedTilt { get; set; } = 0;
        public double MechTiltThresholdsUpper { get; set; } = 0;
        public double MechTiltThresholdsLower { get; set; } = 0;
        public double TargetMechanicalAzimuth { get; set; } = 0;
        public double CalculatedAzimuth { get; set; } = 0;
        public double AzimuthPrecision { get; set; } = 0;
        public double LowestCalculatedAzimuth { get; set; } = 0;
        public double HighestCalculatedAzimuth { get; set; } = 0;
        public double MechAzimuthThresholdsUpper { get; set; } = 0;
        public double MechAzimuthThresholdsLower { get; set; } = 0;
        public double TargetMechanicalRoll { get; set; } = 0;
        public double CalculatedRoll { get; set; } = 0;
        public double RollPrecision { get; set; } = 0;
        public double LowestCalculatedRoll { get; set; } = 0;
        public double HighestCalculatedRoll { get; set; } = 0;
        public double MechRollThresholdsUpper { get; set; } = 0;
        public double MechRollThresholdsLower { get; set; } = 0;
    }
}
