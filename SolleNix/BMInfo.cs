/*
 * Holds one snapshot of device readings as settable values: electrical and temperature figures,
 * position and orientation with their averages and deviations, GPS date and time parts with a
 * satellite count, per-receiver satellite channel arrays, and board and AISG readings. Every value
 * starts at zero, and GPSTime is the only member that computes anything.
 */
using System;

namespace SolleNix
{
    public class BMInfo
    {
        /// <summary>
        /// Builds month/day/year and then hour:minute:second with no zero padding, so hour 9,
        /// minute 5 and second 7 show as "GMT - 9:5:7". uHundredthSecond is left out of the text.
        /// </summary>
        public string GPSTime
        {
            get { return String.Format(String.Format("{0}/{1}/{2}, GMT - {3}:{4}:{5}", uMonth, uDay, uYear, uHour, uMinute, uSecond)); }
        }
        public double Temp { get; set; } = 0; 
        public double Voltage { get; set; } = 0; 
        public double Current { get; set; } = 0; 
        public double SOC_Temp { get; set; } = 0; 

        public double Latitude { get; set; } = 0;
        public double Longitude { get; set; } = 0; 
        public double Altitude { get; set; } = 0; 
        public double Azimuth { get; set; } = 0;
        public double Roll { get; set; } = 0; 
        public double Tilt { get; set; } = 0;

        public double AverageLatitude { get; set; } = 0; 
        public double AverageLongitude { get; set; } = 0;
        public double AverageAltitude { get; set; } = 0;

        public double DevLatitude { get; set; } = 0;
        public double DevLongitude { get; set; } = 0;
        public double DevAltitude { get; set; } = 0;

        public ushort uYear { get; set; } = 0;
        public byte uMonth { get; set; } = 0;
        public byte uDay { get; set; } = 0;
        public byte uHour { get; set; } = 0;
        public byte uMinute { get; set; } = 0;
        public byte uSecond { get; set; } = 0;
        public byte uHundredthSecond { get; set; } = 0;

        public ushort SatellitesNum { get; set; } = 0;

        /// <summary>
        /// These are public fields, not properties, and each is a fixed 20-slot array created per
        /// instance. There is one array for each of receivers 0 and 1 for CN0, azimuth and
        /// elevation.
        /// </summary>
        public SvChannel[] Rx0GNSS_CN0 = new SvChannel[20];
        public SvChannel[] Rx1GNSS_CN0 = new SvChannel[20];
        public SvChannel[] Rx0GNSS_Az = new SvChannel[20];
        public SvChannel[] Rx1GNSS_Az = new SvChannel[20];
        public SvChannel[] Rx0GNSS_Elev = new SvChannel[20];
        public SvChannel[] Rx1GNSS_Elev = new SvChannel[20];

        public short Boardtemperature { get; set; } = 0; 
        public short AISGVoltage { get; set; } = 0; 
        public short AISGCurrent { get; set; } = 0; 
    }
}
