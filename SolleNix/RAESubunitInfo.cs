/*
 * Holds one RAE subunit's antenna and installation data as plain settable properties with no
 * logic. It covers installation identifiers, antenna model, serial and per-band frequency text,
 * and position and orientation numbers. It also holds weighting-factor, sample-point, beamwidth,
 * frequency-band and RF-port data.
 */
using SolleNix.AISG;

namespace SolleNix
{
    public class RAESubunitInfo
    {
        /// <summary>
        /// The four installation strings from here to InstallerID have no initialiser and are null
        /// until set; every other string property starts empty.
        /// </summary>
        public string BaseStationID { get; set; }
        public string SectorID { get; set; }
        public string InstallDate { get; set; }
        public string InstallerID { get; set; }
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
        /// <summary>
        /// AntennaBearing is a whole number (long), while the position and angle values below are
        /// doubles; all start at zero.
        /// </summary>
        public long AntennaBearing { get; set; } = 0;
        public double Altitude { get; set; } = 0;
        public double Longitude { get; set; } = 0;
        public double Latitude { get; set; } = 0;
        public double Azimuth { get; set; } = 0;
        public double MechTilt { get; set; } = 0;
        public string SupportedFunctions { get; set; } = string.Empty;
        public string WeightingFactorInfo { get; set; } = string.Empty;
        public string WeightingFactorVer { get; set; } = string.Empty;
        /// <summary>
        /// The counts here are independent ints that start at 0; nothing in this class ties a count
        /// to the length of the string beside it.
        /// </summary>
        public int EleTiltSmaplePointsNum { get; set; } = 0;
        public string EleTiltDeg { get; set; } = string.Empty;
        public int BroadcaseBeamwidthNum { get; set; } = 0;
        public string BroadcaseBeamwidthDeg { get; set; } = string.Empty;
        public int FreqBandNum { get; set; } = 0;
        public string FreqBands { get; set; } = string.Empty;
        public int RFPortNum { get; set; } = 0;
        public int AdvancedParams { get; set; } = 0;
        public string AmplitudePgase { get; set; } = string.Empty;
    }
}
