using static SolleNix.AISG.Fields;

namespace SolleNix
{
    /// <summary>
    /// One row of the 3GPP operating band table: the bit in a frequency band field and the band
    /// it stands for.
    /// </summary>
    public class OperatingBand
    {
        public int BitNo { get; set; }
        public enumFieldNo FieldNo { get; set; }
        public int EUtraOperatingBand { get; set; }
        public string UtraOperatingBand { get; set; }

        /// <summary>
        /// Lowest and highest frequency in MHz over the uplink and downlink ranges.
        /// </summary>
        public double Freq_Min { get; set; }
        public double Freq_Max { get; set; }
        public string Freq_Range { get; set; }
    }
}
