/*
 * Holds one TMA subunit's mode, gain figures, band and installation strings, and antenna data as
 * plain settable properties with no logic.
 */
using System;

namespace SolleNix
{
    public class TMASubunitInfo
    {
        /// <summary>
        /// Properties without an initialiser start at their type default: Mode at the enum's zero
        /// value, the gain doubles at 0, and the strings from TMASubunitType to InstallerID at
        /// null.
        /// </summary>
        public AISG.enumTMAMode Mode{ get; set; }
        public double GainFigure { get; set; }
        public double MinGain { get; set; }
        public double MaxGain { get; set; }
        public double GainRes { get; set; }
        public string TMASubunitType { get; set; }
        public string TMARxBand { get; set; }
        public string TMATxBand { get; set; }
        public string BaseStationID { get; set; }
        public string SectorID { get; set; }
        public string InstallDate { get; set; }
        public string InstallerID { get; set; }
        /// <summary>
        /// SupportedFunctions is a single byte here, unlike the string of the same name in the ASD
        /// and RAE info classes; MechTilt below is a long, not a double.
        /// </summary>
        public Byte SupportedFunctions { get; set; } = 0;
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
        public long AntennaBearing { get; set; } = 0;
        public long MechTilt { get; set; } = 0;
    }
}
