/*
 * Maps the bit-flag fields that report antenna frequency bands to LTE/UMTS operating band
 * descriptions. A fixed table lists one entry per bit position 0 to 15 for each of five band
 * fields, giving the E-UTRA band number, UTRA label and frequency span. GetOperatingBand checks
 * that the field is one of those five and turns its hex string into a bit string whose index
 * equals the bit number. For each set bit it looks up the table entry for that field and bit, and
 * it keeps only entries with a nonzero E-UTRA band. HexStringToReverseBinaryString and Reverse do
 * the conversion and are also public on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static SolleNix.AISG.Fields;

namespace SolleNix
{
    public static class ThreeGPP_Release_Operation_Bands
    {

        /// <summary>
        /// 3GPP Release 15 Operating Bands
        /// </summary>
        /// 3GPP 36.101 - Release15 5.5 IMT-2000, UMTS and LTE operating bands 
        public static List<OperatingBand> OperatingBandTable
        {
            // Every read builds a new list of 80 entries, so changing the returned list or its
            // items never affects later reads. Code that reads the property inside a loop rebuilds
            // the whole table on each pass.
            get
            {
                // Entries are grouped by field in the order 0x03, 0x08, 0x09, 0x0A, 0x0B, and each
                // field has exactly one entry for each bit 0 to 15. Freq_Min and Freq_Max mostly
                // cover uplink and downlink together, whichever lies lower. For band 20, with UL
                // 832-862 and DL 791-821, that gives 791 to 862, and rows marked UL:NA use only
                // the downlink range. Entries with EUtraOperatingBand 0 mark extension, reserved
                // or spare bits, carry zero frequencies and are filtered out by GetOperatingBand.
                return new List<OperatingBand>()
                { //0x03 Antenna Op Band: Frequency Bands B7~B0	Frequency Bands B15~B8
                  //0x08 Antenna OP Band ++++: Frequency Bands B7~B0	Frequency Bands B15~B8
                  //0x09 Antenna OP Band ++++: Frequency Bands B7~B0	Frequency Bands B15~B8
                  //0x0A Antenna OP Band ++++: Frequency Bands B7~B0	Frequency Bands B15~B8
                  //0x0B Antenna OP Band ++++: Frequency Bands B7~B0	Frequency Bands B15~B8
                  new OperatingBand(){BitNo=0,  FieldNo = enumFieldNo.enumAntennaFreqBands0x03,EUtraOperatingBand=6, UtraOperatingBand="VI",  Freq_Min=830, Freq_Max=885, Freq_Range="UL:830-840/DL:875-885"},
                  new OperatingBand(){BitNo=1,  FieldNo = enumFieldNo.enumAntennaFreqBands0x03,EUtraOperatingBand=5, UtraOperatingBand="V",   Freq_Min=824, Freq_Max=894, Freq_Range="UL:824-849/DL:869-894"},
                  new OperatingBand(){BitNo=2,  FieldNo = enumFieldNo.enumAntennaFreqBands0x03,EUtraOperatingBand=4, UtraOperatingBand="IV",  Freq_Min=1710, Freq_Max=2170, Freq_Range="UL:1710-1755/DL:2110-2170"},
                  new OperatingBand(){BitNo=3,  FieldNo = enumFieldNo.enumAntennaFreqBands0x03,EUtraOperatingBand=3, UtraOperatingBand="III", Freq_Min=1710, Freq_Max=1880, Freq_Range="UL:1710-1785/DL:1805-1880"},
                  new OperatingBand(){BitNo=4,  FieldNo = enumFieldNo.enumAntennaFreqBands0x03,EUtraOperatingBand=2, UtraOperatingBand="II",  Freq_Min=1850, Freq_Max=1990, Freq_Range="UL:1850-1910/DL:1930-1990"},
                  new OperatingBand(){BitNo=5,  FieldNo = enumFieldNo.enumAntennaFreqBands0x03,EUtraOperatingBand=1, UtraOperatingBand="I",     Freq_Min=1920, Freq_Max=2170, Freq_Range="UL:1920-1980/DL:2110-2170"},
                  new OperatingBand(){BitNo=6,  FieldNo = enumFieldNo.enumAntennaFreqBands0x03, EUtraOperatingBand=7, UtraOperatingBand="VII",  Freq_Min=2500, Freq_Max=2690, Freq_Range="UL:2500-2570/DL:2620-2690"},
                  new OperatingBand(){BitNo=7,  FieldNo = enumFieldNo.enumAntennaFreqBands0x03, EUtraOperatingBand=8, UtraOperatingBand="VIII",  Freq_Min=880,  Freq_Max=960,  Freq_Range="UL:880-915/DL:925-960"},
                  new OperatingBand(){BitNo=8,  FieldNo = enumFieldNo.enumAntennaFreqBands0x03, EUtraOperatingBand=9, UtraOperatingBand="IX",  Freq_Min=1749.9, Freq_Max=1879.9, Freq_Range="UL:1749.9-1784.9/DL:1844.9-1879.9"},
                  new OperatingBand(){BitNo=9,  FieldNo = enumFieldNo.enumAntennaFreqBands0x03, EUtraOperatingBand=10, UtraOperatingBand="X", Freq_Min=1710,   Freq_Max=2170, Freq_Range="UL:1710-1770/DL:2110-2170"},
                  new OperatingBand(){BitNo=10, FieldNo = enumFieldNo.enumAntennaFreqBands0x03, EUtraOperatingBand=11, UtraOperatingBand="XI",  Freq_Min=1427.9, Freq_Max=1495.9, Freq_Range="UL:1427.9-1447.9/DL:1475.9-1495.9"},
                  new OperatingBand(){BitNo=11, FieldNo = enumFieldNo.enumAntennaFreqBands0x03, EUtraOperatingBand=12, UtraOperatingBand="XII", Freq_Min=699, Freq_Max=746, Freq_Range="UL:699-716/DL:729-746"},
                  new OperatingBand(){BitNo=12, FieldNo = enumFieldNo.enumAntennaFreqBands0x03, EUtraOperatingBand=13, UtraOperatingBand="XIII",Freq_Min=746, Freq_Max=787, Freq_Range="UL:777-787/DL:746-756"},
                  new OperatingBand(){BitNo=13, FieldNo = enumFieldNo.enumAntennaFreqBands0x03, EUtraOperatingBand=14, UtraOperatingBand="XIV", Freq_Min=758, Freq_Max=798, Freq_Range="UL:788-798/DL:758-768"},
                  new OperatingBand(){BitNo=14, FieldNo = enumFieldNo.enumAntennaFreqBands0x03, EUtraOperatingBand=0,  UtraOperatingBand="Ext08",Freq_Min=0,    Freq_Max=0,    Freq_Range="Ext08"},
                  new OperatingBand(){BitNo=15, FieldNo = enumFieldNo.enumAntennaFreqBands0x03, EUtraOperatingBand=0,  UtraOperatingBand="Ext09",Freq_Min=0,    Freq_Max=0,    Freq_Range="Ext09"},
                  new OperatingBand(){BitNo=0,  FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=0,  UtraOperatingBand="Res", Freq_Min=0,    Freq_Max=0,    Freq_Range="Res"},
                  new OperatingBand(){BitNo=1,  FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=0,  UtraOperatingBand="Res", Freq_Min=0,    Freq_Max=0,    Freq_Range="Res"},
                  new OperatingBand(){BitNo=2,  FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=17, UtraOperatingBand="XVII",Freq_Min=704,  Freq_Max=746,  Freq_Range="UL:704-716/DL:734-746"},  
                  new OperatingBand(){BitNo=3,  FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=18, UtraOperatingBand="XVIII",Freq_Min=815,  Freq_Max=875,  Freq_Range="UL:815-830/DL:860-875"},
                  new OperatingBand(){BitNo=4,  FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=19, UtraOperatingBand="XIX", Freq_Min=830,  Freq_Max=890,  Freq_Range="UL:830-845/DL:875-890"},
                  new OperatingBand(){BitNo=5,  FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=20, UtraOperatingBand="XX",  Freq_Min=791,  Freq_Max=862,  Freq_Range="UL:832-862/DL:791-821"},
                  new OperatingBand(){BitNo=6,  FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=21, UtraOperatingBand="XXI", Freq_Min=1447.9,Freq_Max=1510.9,Freq_Range="UL:1447.9-1462.9/DL:1495.9-1510.9"},
                  new OperatingBand(){BitNo=7,  FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=22, UtraOperatingBand="XXII",Freq_Min=3410, Freq_Max=3590, Freq_Range="UL:3410-3490/DL:3510-3590"},
                  new OperatingBand(){BitNo=8,  FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=23, UtraOperatingBand="-",    Freq_Min=2000, Freq_Max=2200, Freq_Range="UL:2000-2020/DL:2180-2200"},
                  new OperatingBand(){BitNo=9,  FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=24, UtraOperatingBand="-",    Freq_Min=1559, Freq_Max=1660.5,  Freq_Range="UL:1626.5-1660.5/DL:1525-1559"},
                  new OperatingBand(){BitNo=10, FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=25, UtraOperatingBand="XXV", Freq_Min=1850, Freq_Max=1995, Freq_Range="UL:1850-1915/DL:1930-1995"},
                  new OperatingBand(){BitNo=11, FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=26, UtraOperatingBand="XXVI",Freq_Min=814,  Freq_Max=894,  Freq_Range="UL:814-849/DL:859-894"},
                  new OperatingBand(){BitNo=12, FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=27, UtraOperatingBand="-",    Freq_Min=807,  Freq_Max=869,  Freq_Range="UL:807-824/DL:852-869"},
                  new OperatingBand(){BitNo=13, FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=28, UtraOperatingBand="-",    Freq_Min=703,  Freq_Max=803,  Freq_Range="UL:703-748/DL:758-803"},
                  new OperatingBand(){BitNo=14, FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=29, UtraOperatingBand="-",    Freq_Min=717,  Freq_Max=728,  Freq_Range="UL:NA/DL:717-728"},
                  new OperatingBand(){BitNo=15, FieldNo = enumFieldNo.enumAntennaFreqBands0x08, EUtraOperatingBand=30, UtraOperatingBand="-",    Freq_Min=2305, Freq_Max=2360, Freq_Range="UL:2305-2315/DL:2350-2360"},
                  new OperatingBand(){BitNo=0,  FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=33, UtraOperatingBand="a)33", Freq_Min=1900, Freq_Max=1920, Freq_Range="UL:1900-1920/DL:1900-1920"},
                  new OperatingBand(){BitNo=1,  FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=34, UtraOperatingBand="a)34", Freq_Min=2010, Freq_Max=2025, Freq_Range="UL:2010-2025/DL:2010-2025"},
                  new OperatingBand(){BitNo=2,  FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=35, UtraOperatingBand="b)35", Freq_Min=1850, Freq_Max=1910, Freq_Range="UL:1850-1910/DL:1850-1910"},
                  new OperatingBand(){BitNo=3,  FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=36, UtraOperatingBand="b)36", Freq_Min=1930, Freq_Max=1990, Freq_Range="UL:1930-1990/DL:1930-1990"},
                  new OperatingBand(){BitNo=4,  FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=37, UtraOperatingBand="c",  Freq_Min=1910, Freq_Max=1930, Freq_Range="UL:1910-1930/DL:1910-1930"},
                  new OperatingBand(){BitNo=5,  FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=38, UtraOperatingBand="d",  Freq_Min=2570, Freq_Max=2620, Freq_Range="UL:2570-2620/DL:2570-2620"},   
                  new OperatingBand(){BitNo=6,  FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=39, UtraOperatingBand="f",  Freq_Min=1880, Freq_Max=1920, Freq_Range="UL:1880-1920/DL:1880-1920"},
                  new OperatingBand(){BitNo=7,  FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=40, UtraOperatingBand="e",  Freq_Min=2300, Freq_Max=2400, Freq_Range="UL:2300-2400/DL:2300-2400"},
                  new OperatingBand(){BitNo=8,  FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=41, UtraOperatingBand="-",  Freq_Min=2496, Freq_Max=2690, Freq_Range="UL: 2496-2690/DL:2496-2690"},
                  new OperatingBand(){BitNo=9,  FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=42, UtraOperatingBand="-",  Freq_Min=3400, Freq_Max=3600, Freq_Range="UL:3400-3600/DL:3400-3600"},
                  new OperatingBand(){BitNo=10, FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=43, UtraOperatingBand="-",  Freq_Min=3600, Freq_Max=3800, Freq_Range="UL:3600-3800/DL:3600-3800"},
                  new OperatingBand(){BitNo=11, FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=44, UtraOperatingBand="-",  Freq_Min=703,  Freq_Max=803, Freq_Range="UL:703-803/DL:703-803"},
                  new OperatingBand(){BitNo=12, FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=31, UtraOperatingBand="-",  Freq_Min=452.5,Freq_Max=467.5,Freq_Range="UL:452.5-457.5/DL:462.5-467.5"},
                  new OperatingBand(){BitNo=13, FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=32, UtraOperatingBand="XXXII",Freq_Min=1452,  Freq_Max=1496,Freq_Range="UL:NA/DL:1452-1496"},
                  new OperatingBand(){BitNo=14, FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=65, UtraOperatingBand="-",  Freq_Min=1920, Freq_Max=2200,Freq_Range="UL:1920-2010/DL:2110-2200"},
                  new OperatingBand(){BitNo=15, FieldNo = enumFieldNo.enumAntennaFreqBands0x09, EUtraOperatingBand=0,  UtraOperatingBand="Ext0A",Freq_Min=0,    Freq_Max=0,    Freq_Range="Ext0A"},
                  new OperatingBand(){BitNo=0,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=66, UtraOperatingBand="-",  Freq_Min=1710, Freq_Max=2200,Freq_Range="UL:1710-1780/DL:2110-2200"},
                  new OperatingBand(){BitNo=1,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=67, UtraOperatingBand="-",  Freq_Min=738,  Freq_Max=758, Freq_Range="UL:NA/DL:738-758"},
                  new OperatingBand(){BitNo=2,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=45, UtraOperatingBand="-",  Freq_Min=1447, Freq_Max=1467,Freq_Range="UL:1447-1467/DL:1447-1467"},
                  new OperatingBand(){BitNo=3,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=68, UtraOperatingBand="-",  Freq_Min=698,  Freq_Max=783, Freq_Range="UL:698-728/DL:753-783"},
                  new OperatingBand(){BitNo=4,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=46, UtraOperatingBand="-",  Freq_Min=5150, Freq_Max=5925,Freq_Range="UL:5150-5925/DL:5150-5925"},
                  new OperatingBand(){BitNo=5,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=70, UtraOperatingBand="-",  Freq_Min=1695, Freq_Max=2020,Freq_Range="UL:1695-1710/DL:1995-2020"},
                  new OperatingBand(){BitNo=6,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=69, UtraOperatingBand="-",  Freq_Min=2570, Freq_Max=2620,Freq_Range="UL:NA/DL:2570-2620"},
                  new OperatingBand(){BitNo=7,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=48, UtraOperatingBand="-",  Freq_Min=3550, Freq_Max=3700,Freq_Range="UL:3550-3700/DL:3550-3700"},   
                  new OperatingBand(){BitNo=8,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=50, UtraOperatingBand="-",  Freq_Min=1432, Freq_Max=1517,Freq_Range="UL:1432-1517/DL:1432-1517"},
                  new OperatingBand(){BitNo=9,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=51, UtraOperatingBand="-",  Freq_Min=1427, Freq_Max=1432,Freq_Range="UL:1427-1432/DL:1427-1432"},
                  new OperatingBand(){BitNo=10, FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=49, UtraOperatingBand="-",  Freq_Min=3550, Freq_Max=3700,Freq_Range="UL:NA/DL:3550-3700"},
                  new OperatingBand(){BitNo=11, FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=71, UtraOperatingBand="-",  Freq_Min=617,  Freq_Max=698, Freq_Range="UL:663-698/DL:617-652"},
                  new OperatingBand(){BitNo=12, FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=72, UtraOperatingBand="-",  Freq_Min=451,  Freq_Max=466,Freq_Range="UL:451-456/DL:461-466"},
                  new OperatingBand(){BitNo=13, FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=74, UtraOperatingBand="-",  Freq_Min=1427, Freq_Max=1518,Freq_Range="UL:1427-1470/DL:1475-1518"},
                  new OperatingBand(){BitNo=14, FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=75, UtraOperatingBand="-",  Freq_Min=1432, Freq_Max=1517,Freq_Range="UL:NA/DL:1432-1517"},
                  new OperatingBand(){BitNo=15, FieldNo = enumFieldNo.enumAntennaFreqBands0x0A, EUtraOperatingBand=0,  UtraOperatingBand="Ext0B",Freq_Min=0,    Freq_Max=0,    Freq_Range="Ext0B"},
                  new OperatingBand(){BitNo=0,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=76, UtraOperatingBand="-",  Freq_Min=1427, Freq_Max=1432,Freq_Range="UL:NA/DL:1427-1432"},
                  new OperatingBand(){BitNo=1,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=73, UtraOperatingBand="-",  Freq_Min=450,  Freq_Max=465, Freq_Range="UL:450-455/DL:460-465"},
                  new OperatingBand(){BitNo=2,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=52, UtraOperatingBand="-",  Freq_Min=3300, Freq_Max=3400,Freq_Range="UL:3300-3400/DL:3300-3400"},
                  new OperatingBand(){BitNo=3,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=85, UtraOperatingBand="-",  Freq_Min=698,  Freq_Max=746, Freq_Range="UL:698-716/DL:728-746"},
                  new OperatingBand(){BitNo=4,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=0,  UtraOperatingBand="-",  Freq_Min=0,    Freq_Max=0,   Freq_Range="Spare"},
                  new OperatingBand(){BitNo=5,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=0,  UtraOperatingBand="-",  Freq_Min=0,    Freq_Max=0,   Freq_Range="Spare"},
                  new OperatingBand(){BitNo=6,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=0,  UtraOperatingBand="-",  Freq_Min=0,    Freq_Max=0,   Freq_Range="Spare"},
                  new OperatingBand(){BitNo=7,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=0,  UtraOperatingBand="-",  Freq_Min=0,    Freq_Max=0,   Freq_Range="Spare"},
                  new OperatingBand(){BitNo=8,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=0,  UtraOperatingBand="-",  Freq_Min=0,    Freq_Max=0,   Freq_Range="Spare"},
                  new OperatingBand(){BitNo=9,  FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=0,  UtraOperatingBand="-",  Freq_Min=0,    Freq_Max=0,   Freq_Range="Spare"},
                  new OperatingBand(){BitNo=10, FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=0,  UtraOperatingBand="-",  Freq_Min=0,    Freq_Max=0,   Freq_Range="Spare"},
                  new OperatingBand(){BitNo=11, FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=0,  UtraOperatingBand="-",  Freq_Min=0,    Freq_Max=0,   Freq_Range="Spare"},
                  new OperatingBand(){BitNo=12, FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=0,  UtraOperatingBand="-",  Freq_Min=0,    Freq_Max=0,   Freq_Range="Spare"},
                  new OperatingBand(){BitNo=13, FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=0,  UtraOperatingBand="-",  Freq_Min=0,    Freq_Max=0,   Freq_Range="Spare"},
                  new OperatingBand(){BitNo=14, FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=0,  UtraOperatingBand="-",  Freq_Min=0,    Freq_Max=0,   Freq_Range="Spare"},
                  new OperatingBand(){BitNo=15, FieldNo = enumFieldNo.enumAntennaFreqBands0x0B, EUtraOperatingBand=0,  UtraOperatingBand="Res",Freq_Min=0,    Freq_Max=0,   Freq_Range="Res"}
                };
            }
        }

        /// <summary>
        /// These are the five fields GetOperatingBand accepts, the same five that tag the table
        /// entries. A field outside this array is rejected before any hex conversion happens.
        /// </summary>
        public static enumFieldNo[] FreqBandEnumList = { enumFieldNo.enumAntennaFreqBands0x03, enumFieldNo.enumAntennaFreqBands0x08, enumFieldNo.enumAntennaFreqBands0x09, enumFieldNo.enumAntennaFreqBands0x0A, enumFieldNo.enumAntennaFreqBands0x0B };
        /// <summary>
        /// Returns the bands whose bits are set in freqHexString, in ascending bit order. For field
        /// 0x03 and "0021", the reversed bit string is "1000010000000000", so bits 0 and 5 are set.
        /// The result is band 6 followed by band 1. Bits set on placeholder rows add nothing, so
        /// the list can be shorter than the number of set bits.
        /// </summary>
        public static List<OperatingBand> GetOperatingBand(enumFieldNo FieldNo, string freqHexString)
        {
            try
            {
                // This throws inside the try block, so the catch below passes it on to the caller
                // unchanged in type and message.
                if (!FreqBandEnumList.Contains(FieldNo)) throw new Exception("Invalid Freq Band Field!");
                List<OperatingBand> list = new List<OperatingBand>();
                // Reversal makes index i equal bit i, with bit 0 taken from the lowest bit of the
                // last hex digit, so the first character of the string holds the highest bits. A
                // null string throws from the Select call inside the conversion, and a non-hex
                // character makes Convert.ToInt32 throw a FormatException.
                string s = HexStringToReverseBinaryString(freqHexString);
                // The string holds four characters per hex digit, so a four-digit input covers
                // bits 0 to 15. Longer inputs give indexes above 15 that match no table row and
                // are ignored.
                for (int i = 0; i < s.Length; i++)
                {
                    if (s.Substring(i, 1) == "1")
                    {
                        // The lookup matches on bit, field and a nonzero band. Since each field
                        // has one row per bit, FirstOrDefault finds at most one entry. A set
                        // extension or spare bit, such as bit 15 of 0x09, yields null and is
                        // skipped.
                        OperatingBand obj = OperatingBandTable.Where(o => o.BitNo == i && o.FieldNo == FieldNo && o.EUtraOperatingBand != 0).FirstOrDefault();
                        if (obj != null) list.Add(obj);
                    }
                }
                // An empty hex string, or one with no set bits, gives an empty list rather than
                // null.
                return list;
            }
            catch (Exception ex)
            {
                // Every exception raised above, including the invalid-field one and conversion
                // errors, reaches the caller through this rethrow.
                throw ex;
            }
        }

        /// <summary>
        /// Turns each hex digit into four binary digits, joins them with the first digit's bits
        /// first, and then reverses the whole string. The result reads from bit 0 upward.
        /// </summary>
        public static string HexStringToReverseBinaryString(string hex)
        {
            // PadLeft keeps every digit at exactly four bits; without it, "21" would become "101"
            // instead of "00100001" and every later bit position would shift. Convert with base 16
            // accepts both upper and lower case digits.
            return Reverse(string.Join("", hex.Select(c => Convert.ToString(Convert.ToInt32(c.ToString(), 16), 2).PadLeft(4, '0'))));
        }

        public static string Reverse(string Input)
        {
            // Null or empty input comes back as it is, so an empty hex string produces an empty
            // bit string and no loop passes in the caller.
            if (string.IsNullOrEmpty(Input))
                return Input;
            else
            {
                char[] x = Input.ToCharArray();
                string result = string.Empty;
                // Walks from the last character to the first, appending each one so the output is
                // the input mirrored. For example, "0011" becomes "1100".
                for (int i = x.Length - 1; i > -1; i--)
                {
                    // Each append creates a new string, so the work grows with the square of the
                    // length. That cost stays small for the short bit strings built from band
                    // fields.
                    result += x[i];
                }
                return result;
            }
        }
    }
}
