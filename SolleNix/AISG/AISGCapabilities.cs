/*
 * Maps between operating band numbers, their uplink and downlink frequency ranges, and five 16-bit
 * words in which each band is a single bit. A static table lists each band with its ranges and its
 * bit, and band numbers fall into five groups, one per word: the main word, then extension words
 * 8, 9, A and B. The same bit value recurs from group to group. Encoding methods either pick every
 * band whose ranges fit inside a frequency span or add one band by number, then set chaining bits
 * so that a nonzero later word is flagged in an earlier one. Decoding methods turn the words back
 * into band numbers or into a narrowed span, and helpers parse a comma list and build a selectable
 * list for display.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace SolleNix.AISG
{
    /// <summary>
    /// One row of a band pick list as built by GetFreqBandListWithSelectBands: the band number, a
    /// text giving its uplink and downlink ranges, and whether the band was among those selected.
    /// </summary>
    public class Freq_Band_Data
    {
        /// <summary>
        /// Holds the band number cast to byte; every table number is below 256, so no value is cut.
        /// </summary>
        public byte Freq_Band_Value { get; set; }
        public string Freq_Band_Descp { get; set; }
        /// <summary>
        /// Settable after construction, so the selection can be changed once the list has been
        /// built.
        /// </summary>
        public bool Freq_Band_Selected { get; set; }

        public Freq_Band_Data(byte _value, string _descp, bool _select)
        {
            this.Freq_Band_Value = _value;
            this.Freq_Band_Descp = _descp;
            this.Freq_Band_Selected = _select;
        }
    }

    /// <summary>
    /// Every member is static and reads the one shared band table; no method here writes to the
    /// table, so calls do not affect each other except through the ref words callers pass in.
    /// </summary>
    public static class ThreeGPPOperatingBand
    {
        #region Table
        /// <summary>
        /// One band: its number, a text label, uplink and downlink edges in MHz, and its bit within
        /// the word of its group. Rows with the same uplink and downlink edges describe one shared
        /// range; rows with both uplink edges zero have only a downlink range, and the matching
        /// code treats those separately.
        /// </summary>
        public struct OP_BAND_TABLE
        {
            public string bandUTRA;
            public int bandNumber;
            public double UL_Low;
            public double UL_High;
            public double DL_Low;
            public double DL_High;
            /// <summary>
            /// The bit has meaning only together with the band's group, since for example
            /// 0x00000020 is band 1 in the main word, band 20 in extension 8, band 38 in extension
            /// 9 and band 70 in extension A.
            /// </summary>
            public uint bitValue;
        }

        /// <summary>
        /// Rows are not in band-number order (65 to 85 are interleaved with 45 to 52), and
        /// GetLowHighFreqForOperatingBand reads fixed index ranges of this array, so inserting or
        /// reordering rows shifts which bands those loops visit. Each row's number falls in exactly
        /// one of the five groups tested by the encode and decode methods, and no number appears
        /// twice.
        /// </summary>
        static OP_BAND_TABLE[] bandTable = new OP_BAND_TABLE[]
        {
            new OP_BAND_TABLE {bandUTRA="I", bandNumber=1, UL_Low=1920, UL_High=1980, DL_Low=2110, DL_High=2170, bitValue=0x00000020},
            new OP_BAND_TABLE {bandUTRA="II", bandNumber=2, UL_Low=1850, UL_High=1910, DL_Low=1930 ,DL_High=1990, bitValue=0x00000010},
            new OP_BAND_TABLE {bandUTRA="III", bandNumber=3, UL_Low=1710, UL_High=1785, DL_Low=1805, DL_High=1880, bitValue=0x00000008},
            new OP_BAND_TABLE {bandUTRA="IV", bandNumber=4, UL_Low=1710, UL_High=1755, DL_Low=2110, DL_High=2155, bitValue=0x00000004},
            new OP_BAND_TABLE {bandUTRA="V", bandNumber=5, UL_Low=824, UL_High=849, DL_Low=869, DL_High=894, bitValue=0x00000002},
            new OP_BAND_TABLE {bandUTRA="VI", bandNumber=6, UL_Low=830, UL_High=840, DL_Low=875, DL_High=885, bitValue=0x00000001},
            new OP_BAND_TABLE {bandUTRA="VII", bandNumber=7, UL_Low=2500, UL_High=2570, DL_Low=2620, DL_High=2690, bitValue=0x00000040},
            new OP_BAND_TABLE {bandUTRA="VIII", bandNumber=8, UL_Low=880, UL_High=915, DL_Low=925, DL_High=960, bitValue=0x00000080},
            new OP_BAND_TABLE {bandUTRA="IX", bandNumber=9, UL_Low=1749.9, UL_High=1784.9, DL_Low=1844.9, DL_High=1879.9, bitValue=0x00000100},
            new OP_BAND_TABLE {bandUTRA="X", bandNumber=10, UL_Low=1710, UL_High=1770, DL_Low=2110, DL_High=2170, bitValue=0x00000200},
            new OP_BAND_TABLE {bandUTRA="XI", bandNumber=11, UL_Low=1427.9, UL_High=1447.9, DL_Low=1475.9, DL_High=1495.9, bitValue=0x00000400},
            new OP_BAND_TABLE {bandUTRA="XII", bandNumber=12, UL_Low=699, UL_High=716, DL_Low=729, DL_High=746, bitValue=0x00000800},
            new OP_BAND_TABLE {bandUTRA="XIII", bandNumber=13, UL_Low=777, UL_High=787, DL_Low=746, DL_High=756, bitValue=0x00001000},
            new OP_BAND_TABLE {bandUTRA="XIV", bandNumber=14, UL_Low=788, UL_High=798, DL_Low=758, DL_High=768, bitValue=0x00002000},
            new OP_BAND_TABLE {bandUTRA="XVII", bandNumber=17, UL_Low=704, UL_High=716, DL_Low=734, DL_High=746, bitValue=0x00000004},
            new OP_BAND_TABLE {bandUTRA="XVIII", bandNumber=18, UL_Low=815, UL_High=830, DL_Low=860, DL_High=875, bitValue=0x00000008},
            new OP_BAND_TABLE {bandUTRA="XIX", bandNumber=19, UL_Low=830, UL_High=845, DL_Low=875, DL_High=890, bitValue=0x00000010},
            new OP_BAND_TABLE {bandUTRA="XX", bandNumber=20, UL_Low=832, UL_High=862, DL_Low=791, DL_High=821, bitValue=0x00000020},
            new OP_BAND_TABLE {bandUTRA="XXI", bandNumber=21, UL_Low=1447.9, UL_High=1462.9, DL_Low=1495.9, DL_High=1510.9, bitValue=0x00000040},
            new OP_BAND_TABLE {bandUTRA="XXII", bandNumber=22, UL_Low=3410, UL_High=3490, DL_Low=3510, DL_High=3590, bitValue=0x00000080},
            new OP_BAND_TABLE {bandUTRA="23", bandNumber=23, UL_Low=2000, UL_High=2020, DL_Low=2180, DL_High=2200, bitValue=0x00000100},
            new OP_BAND_TABLE {bandUTRA="24", bandNumber=24, UL_Low=1626.5, UL_High=1660.5, DL_Low=1525, DL_High=1559, bitValue=0x00000200},
            new OP_BAND_TABLE {bandUTRA="XXV", bandNumber=25, UL_Low=1850, UL_High=1915, DL_Low=1930, DL_High=1995, bitValue=0x00000400},
            new OP_BAND_TABLE {bandUTRA="XXVI", bandNumber=26, UL_Low=814, UL_High=849, DL_Low=859, DL_High=894, bitValue=0x00000800},
            new OP_BAND_TABLE {bandUTRA="27", bandNumber=27, UL_Low=807, UL_High=824, DL_Low=852, DL_High=869, bitValue=0x00001000},
            new OP_BAND_TABLE {bandUTRA="28", bandNumber=28, UL_Low=703, UL_High=748, DL_Low=758, DL_High=803, bitValue=0x00002000},
            new OP_BAND_TABLE {bandUTRA="29", bandNumber=29, UL_Low=0, UL_High=0, DL_Low=717, DL_High=728, bitValue=0x00004000},
            new OP_BAND_TABLE {bandUTRA="30", bandNumber=30, UL_Low=2305, UL_High=2315, DL_Low=2350, DL_High=2360, bitValue=0x00008000},
            new OP_BAND_TABLE {bandUTRA="31", bandNumber=31, UL_Low=452.5, UL_High=457.5, DL_Low=462.5, DL_High=467.5, bitValue=0x00001000},
            new OP_BAND_TABLE {bandUTRA="32", bandNumber=32, UL_Low=0, UL_High=0  , DL_Low=1452, DL_High=1496, bitValue=0x00002000},
            new OP_BAND_TABLE {bandUTRA="33", bandNumber=33, UL_Low=1900, UL_High=1920, DL_Low=1900, DL_High=1920, bitValue=0x00000001},
            new OP_BAND_TABLE {bandUTRA="34", bandNumber=34, UL_Low=2010, UL_High=2025, DL_Low=2010, DL_High=2025, bitValue=0x00000002},
            new OP_BAND_TABLE {bandUTRA="35", bandNumber=35, UL_Low=1850, UL_High=1910, DL_Low=1850, DL_High=1910, bitValue=0x00000004},
            new OP_BAND_TABLE {bandUTRA="36", bandNumber=36, UL_Low=1930, UL_High=1990, DL_Low=1930, DL_High=1990, bitValue=0x00000008},
            new OP_BAND_TABLE {bandUTRA="37", bandNumber=37, UL_Low=1910, UL_High=1930, DL_Low=1910, DL_High=1930, bitValue=0x00000010},
            new OP_BAND_TABLE {bandUTRA="38", bandNumber=38, UL_Low=2570, UL_High=2620, DL_Low=2570, DL_High=2620, bitValue=0x00000020},
            new OP_BAND_TABLE {bandUTRA="39", bandNumber=39, UL_Low=1880, UL_High=1920, DL_Low=1880, DL_High=1920, bitValue=0x00000040},
            new OP_BAND_TABLE {bandUTRA="40", bandNumber=40, UL_Low=2300, UL_High=2400, DL_Low=2300, DL_High=2400, bitValue=0x00000080},
            new OP_BAND_TABLE {bandUTRA="41", bandNumber=41, UL_Low=2496, UL_High=2690, DL_Low=2496, DL_High=2690, bitValue=0x00000100},
            new OP_BAND_TABLE {bandUTRA="42", bandNumber=42, UL_Low=3400, UL_High=3600, DL_Low=3400, DL_High=3600, bitValue=0x00000200},
            new OP_BAND_TABLE {bandUTRA="43", bandNumber=43, UL_Low=3600, UL_High=3800, DL_Low=3600, DL_High=3800, bitValue=0x00000400},
            new OP_BAND_TABLE {bandUTRA="44", bandNumber=44, UL_Low=703, UL_High=803, DL_Low=703, DL_High=803, bitValue=0x00000800},
            new OP_BAND_TABLE {bandUTRA="65", bandNumber=65, UL_Low=1920, UL_High=2010, DL_Low=2110, DL_High=2200, bitValue=0x00004000},
            new OP_BAND_TABLE {bandUTRA="66", bandNumber=66, UL_Low=1710, UL_High=1780, DL_Low=2110, DL_High=2200, bitValue=0x00000001},
            new OP_BAND_TABLE {bandUTRA="67", bandNumber=67, UL_Low=0  , UL_High=0  , DL_Low=738, DL_High=758, bitValue=0x00000002},
            new OP_BAND_TABLE {bandUTRA="45", bandNumber=45, UL_Low=1447, UL_High=1467, DL_Low=1447, DL_High=1467, bitValue=0x00000004},
            new OP_BAND_TABLE {bandUTRA="68", bandNumber=68, UL_Low=698, UL_High=728, DL_Low=753, DL_High=783, bitValue=0x00000008},
            new OP_BAND_TABLE {bandUTRA="46", bandNumber=46, UL_Low=5150, UL_High=5925, DL_Low=5150, DL_High=5925, bitValue=0x00000010},
            new OP_BAND_TABLE {bandUTRA="70", bandNumber=70, UL_Low=1695, UL_High=1710, DL_Low=1995, DL_High=2020, bitValue=0x00000020},
            new OP_BAND_TABLE {bandUTRA="69", bandNumber=69, UL_Low=0, UL_High=0 , DL_Low=2570, DL_High=2620, bitValue=0x00000040},
            new OP_BAND_TABLE {bandUTRA="48", bandNumber=48, UL_Low=3550, UL_High=3700, DL_Low=3550, DL_High=3700, bitValue=0x00000080},
            new OP_BAND_TABLE {bandUTRA="50", bandNumber=50, UL_Low=1432, UL_High=1517, DL_Low=1432, DL_High=1517, bitValue=0x00000100},
            new OP_BAND_TABLE {bandUTRA="51", bandNumber=51, UL_Low=1427, UL_High=1432, DL_Low=1427, DL_High=1432, bitValue=0x00000200},
            new OP_BAND_TABLE {bandUTRA="49", bandNumber=49, UL_Low=0, UL_High=0 , DL_Low=3550, DL_High=3700, bitValue=0x00000400},
            new OP_BAND_TABLE {bandUTRA="71", bandNumber=71, UL_Low=663, UL_High=698, DL_Low=617, DL_High=652, bitValue=0x00000800},
            new OP_BAND_TABLE {bandUTRA="72", bandNumber=72, UL_Low=451, UL_High=456, DL_Low=461, DL_High=466, bitValue=0x00001000},
            new OP_BAND_TABLE {bandUTRA="74", bandNumber=74, UL_Low=1427, UL_High=1470, DL_Low=1475, DL_High=1518, bitValue=0x00002000},
            new OP_BAND_TABLE {bandUTRA="75", bandNumber=75, UL_Low=0, UL_High=0, DL_Low=1432, DL_High=1517, bitValue=0x00004000},
            new OP_BAND_TABLE {bandUTRA="76", bandNumber=76, UL_Low=0, UL_High=0 , DL_Low=1427, DL_High=1432, bitValue=0x00000001},
            new OP_BAND_TABLE {bandUTRA="73", bandNumber=73, UL_Low=450, UL_High=455, DL_Low=460, DL_High=465, bitValue=0x00000002},
            new OP_BAND_TABLE {bandUTRA="52", bandNumber=52, UL_Low=3300, UL_High=3400, DL_Low=3300, DL_High=3400, bitValue=0x00000004},
            new OP_BAND_TABLE {bandUTRA="85", bandNumber=85, UL_Low=698, UL_High=716, DL_Low=728, DL_High=746, bitValue=0x00000008},
        };
        #endregion
        /// <summary>
        /// Same as the next overload, but the extension B word is dropped. B's chaining into words
        /// A, 9 and the main word still happens, so if only band 85 fits, the caller gets 0x8000 in
        /// the main word, 9 and A and nothing else.
        /// </summary>
        public static bool GetOperatingBandBitValue(double lowFreq, double highFreq, out ushort operBand, out ushort operBandExt8,
                                    out ushort operBandExt9, out ushort operBandExtA)
        {
            ushort operBandTempB;
            return GetOperatingBandBitValue(lowFreq, highFreq, out operBand, out operBandExt8,
                                out operBandExt9, out operBandExtA, out operBandTempB);
        }

        /// <summary>
        /// Sets a band's bit when the span lowFreq to highFreq encloses the whole band: lowFreq
        /// must be at or below both lower edges and highFreq at or above both upper edges, so a
        /// band that only partly overlaps is left out. Always returns true. Example: 824 to 894
        /// takes band 5 (824-849, 869-894), band 6 and band 19, but not band 8, whose 960 top edge
        /// is above 894; the result is main word 0x4003 and extension 8 0x0010.
        /// </summary>
        public static bool GetOperatingBandBitValue(double lowFreq, double highFreq, out ushort operBand, out ushort operBandExt8,
                                           out ushort operBandExt9, out ushort operBandExtA, out ushort operBandExtB)
        {
            StringBuilder sbOperBand = new StringBuilder("OB(0x3): ");
            StringBuilder sbOperBandExt8 = new StringBuilder("OB(0x8): ");
            StringBuilder sbOperBandExt9 = new StringBuilder("OB(0x9): ");
            StringBuilder sbOperBandExtA = new StringBuilder("OB(0xA): ");
            StringBuilder sbOperBandExtB = new StringBuilder("OB(0xB): ");

            // All five outputs start at zero, so results never carry over from earlier calls,
            // unlike the ref method below.
            operBand = operBandExt8 = operBandExt9 = operBandExtA = operBandExtB = 0x0000;

            for(int i = 0; i < bandTable.Length; i++)
            {
                // The first clause needs both uplink edges above zero; the second handles rows
                // whose uplink edges are both zero, testing the downlink edges alone. A row with
                // only one uplink edge zero would match neither clause.
                if((bandTable[i].UL_Low > 0 && bandTable[i].UL_High > 0 && lowFreq <= bandTable[i].UL_Low && lowFreq <= bandTable[i].DL_Low
                        && highFreq >= bandTable[i].UL_High && highFreq >= bandTable[i].DL_High)
                        || (bandTable[i].UL_Low == 0 && bandTable[i].UL_High == 0 && lowFreq <= bandTable[i].DL_Low && highFreq >= bandTable[i].DL_High))
                {
                    // The group ranges decide which output word receives the bit, and continue
                    // keeps a matched row from being tested against later groups.
                    if(bandTable[i].bandNumber >= 1 && bandTable[i].bandNumber <= 14)
                    {
                        operBand |= (ushort)bandTable[i].bitValue;
                        sbOperBand.Append(bandTable[i].bandUTRA);
                        sbOperBand.Append(", ");
                        continue;
                    }

                    if(bandTable[i].bandNumber >= 17 && bandTable[i].bandNumber <= 30)
                    {
                        operBandExt8 |= (ushort)bandTable[i].bitValue;
                        sbOperBandExt8.Append(bandTable[i].bandUTRA);
                        sbOperBandExt8.Append(", ");
                        continue;
                    }

                    if((bandTable[i].bandNumber >= 31 && bandTable[i].bandNumber <= 44) || bandTable[i].bandNumber == 65)
                    {
                        operBandExt9 |= (ushort)bandTable[i].bitValue;
                        sbOperBandExt9.Append(bandTable[i].bandUTRA);
                        sbOperBandExt9.Append(", ");
                        continue;
                    }

                    if(bandTable[i].bandNumber == 66 || bandTable[i].bandNumber == 67 || bandTable[i].bandNumber == 45 ||
                        bandTable[i].bandNumber == 68 || bandTable[i].bandNumber == 46 || bandTable[i].bandNumber == 70 ||
                        bandTable[i].bandNumber == 69 || bandTable[i].bandNumber == 48 || bandTable[i].bandNumber == 50 ||
                        bandTable[i].bandNumber == 51 || bandTable[i].bandNumber == 49 || bandTable[i].bandNumber == 71 ||
                        bandTable[i].bandNumber == 72 || bandTable[i].bandNumber == 74 || bandTable[i].bandNumber == 75)
                    {
                        operBandExtA |= (ushort)bandTable[i].bitValue;
                        sbOperBandExtA.Append(bandTable[i].bandUTRA);
                        sbOperBandExtA.Append(", ");
                        continue;
                    }

                    if(bandTable[i].bandNumber == 76 || bandTable[i].bandNumber == 73 || bandTable[i].bandNumber == 52 || bandTable[i].bandNumber == 85)
                    {
                        operBandExtB |= (ushort)bandTable[i].bitValue;
                        sbOperBandExtB.Append(bandTable[i].bandUTRA);
                        sbOperBandExtB.Append(", ");
                        continue;
                    }
                }
            }

            // Chaining bits: a nonzero B sets 0x8000 in A, a nonzero A sets 0x8000 in 9, a nonzero
            // 9 sets 0x8000 in the main word, and a nonzero 8 sets 0x4000 in the main word. The
            // order runs from B upward so that a bit set because of B makes A nonzero and carries
            // on to 9 and the main word in one pass; the reverse order would lose the higher
            // links.
            if(operBandExtB != 0) operBandExtA |= (ushort)0x8000;
            if(operBandExtA != 0) operBandExt9 |= (ushort)0x8000;
            if(operBandExt9 != 0) operBand |= (ushort)0x8000;
            if(operBandExt8 != 0) operBand |= (ushort)0x4000;

            return true;
        }

        /// <summary>
        /// Adds one band, looked up by number, to words the caller supplies. The words are ORed
        /// into, not cleared, so calling once per band builds up a set. A number not in the table
        /// adds no band bit, though the chaining bits are still recomputed from what the words
        /// already hold. Always returns true. Example from all zero: 66 gives A 0x8001, 9 0x8000
        /// and main 0x8000; a later call with 1 makes main 0x8020.
        /// </summary>
        public static bool GetOperaBandFieldsForFreqBandValues(double freqValue,
                                            ref ushort operBand, ref ushort operBandExt8,
                                            ref ushort operBandExt9, ref ushort operBandExtA, ref ushort operBandExtB)
        {
            StringBuilder sbOperBand = new StringBuilder("OB(0x3): ");
            StringBuilder sbOperBandExt8 = new StringBuilder("OB(0x8): ");
            StringBuilder sbOperBandExt9 = new StringBuilder("OB(0x9): ");
            StringBuilder sbOperBandExtA = new StringBuilder("OB(0xA): ");
            StringBuilder sbOperBandExtB = new StringBuilder("OB(0xB): ");

            for(int i = 0; i < bandTable.Length; i++)
            {
                // Compares an int with a double, so 3.0 matches band 3 and 3.5 matches nothing;
                // break ends the scan at the first match, since each number appears once in the
                // table.
                if(bandTable[i].bandNumber == freqValue)
                {
                    if(bandTable[i].bandNumber >= 1 && bandTable[i].bandNumber <= 14)
                    {
                        operBand |= (ushort)bandTable[i].bitValue;
                        sbOperBand.Append(bandTable[i].bandUTRA);
                        sbOperBand.Append(", ");
                        break;
                    }

                    if(bandTable[i].bandNumber >= 17 && bandTable[i].bandNumber <= 30)
                    {
                        operBandExt8 |= (ushort)bandTable[i].bitValue;
                        sbOperBandExt8.Append(bandTable[i].bandUTRA);
                        sbOperBandExt8.Append(", ");
                        break;
                    }

                    if((bandTable[i].bandNumber >= 31 && bandTable[i].bandNumber <= 44) || bandTable[i].bandNumber == 65)
                    {
                        operBandExt9 |= (ushort)bandTable[i].bitValue;
                        sbOperBandExt9.Append(bandTable[i].bandUTRA);
                        sbOperBandExt9.Append(", ");
                        break;
                    }

                    if(bandTable[i].bandNumber == 66 || bandTable[i].bandNumber == 67 || bandTable[i].bandNumber == 45 ||
                        bandTable[i].bandNumber == 68 || bandTable[i].bandNumber == 46 || bandTable[i].bandNumber == 70 ||
                        bandTable[i].bandNumber == 69 || bandTable[i].bandNumber == 48 || bandTable[i].bandNumber == 50 ||
                        bandTable[i].bandNumber == 51 || bandTable[i].bandNumber == 49 || bandTable[i].bandNumber == 71 ||
                        bandTable[i].bandNumber == 72 || bandTable[i].bandNumber == 74 || bandTable[i].bandNumber == 75)
                    {
                        operBandExtA |= (ushort)bandTable[i].bitValue;
                        sbOperBandExtA.Append(bandTable[i].bandUTRA);
                        sbOperBandExtA.Append(", ");
                        break;
                    }

                    if(bandTable[i].bandNumber == 76 || bandTable[i].bandNumber == 73 || bandTable[i].bandNumber == 52 || bandTable[i].bandNumber == 85)
                    {
                        operBandExtB |= (ushort)bandTable[i].bitValue;
                        sbOperBandExtB.Append(bandTable[i].bandUTRA);
                        sbOperBandExtB.Append(", ");
                        break;
                    }
                }
            }

            // Same chaining as the span method; because OR cannot clear a bit, chaining bits set
            // by earlier calls stay set.
            if (operBandExtB != 0) operBandExtA |= (ushort)0x8000;
            if (operBandExtA != 0) operBandExt9 |= (ushort)0x8000;
            if (operBandExt9 != 0) operBand |= (ushort)0x8000;
            if (operBandExt8 != 0) operBand |= (ushort)0x4000;

            return true;
        }

        /// <summary>
        /// Reverses the encoding: for each table row it tests the row's bit in the word of its
        /// group and lists the band number when that bit is set. The output follows table order,
        /// not numeric order, so band 66 comes before 45. The 0x4000 and 0x8000 bits in the main
        /// word and 0x8000 in words 9 and A match no row of those groups, so they add no band; in
        /// word 8, 0x4000 and 0x8000 are the bits of bands 29 and 30. Example: main 0x4003 and
        /// extension 8 0x0010 give {5, 6, 19}.
        /// </summary>
        public static int[] GetFreqBandValuesForOperaBandFields(
                                            ushort operBand, ushort operBandExt8,
                                            ushort operBandExt9, ushort operBandExtA, ushort operBandExtB)
        {
            List<int> selBandlist = new List<int>();

            for (int i = 0; i < bandTable.Length; i++)
            {
                if (bandTable[i].bandNumber >= 1 && bandTable[i].bandNumber <= 14)
                {
                    // A full-mask compare; since every bitValue has a single bit, this equals
                    // testing that the bit is set.
                    if ((operBand & bandTable[i].bitValue) == bandTable[i].bitValue)
                    {
                        selBandlist.Add(bandTable[i].bandNumber);
                    }
                    continue;
                }

                if (bandTable[i].bandNumber >= 17 && bandTable[i].bandNumber <= 30)
                {
                    if ((operBandExt8 & bandTable[i].bitValue) == bandTable[i].bitValue)
                    {
                        selBandlist.Add(bandTable[i].bandNumber);
                    }
                    continue;
                }

                if ((bandTable[i].bandNumber >= 31 && bandTable[i].bandNumber <= 44) || bandTable[i].bandNumber == 65)
                {
                    if ((operBandExt9 & bandTable[i].bitValue) == bandTable[i].bitValue)
                    {
                        selBandlist.Add(bandTable[i].bandNumber);
                    }
                    continue;
                }

                if (bandTable[i].bandNumber == 66 || bandTable[i].bandNumber == 67 || bandTable[i].bandNumber == 45 ||
                    bandTable[i].bandNumber == 68 || bandTable[i].bandNumber == 46 || bandTable[i].bandNumber == 70 ||
                    bandTable[i].bandNumber == 69 || bandTable[i].bandNumber == 48 || bandTable[i].bandNumber == 50 ||
                    bandTable[i].bandNumber == 51 || bandTable[i].bandNumber == 49 || bandTable[i].bandNumber == 71 ||
                    bandTable[i].bandNumber == 72 || bandTable[i].bandNumber == 74 || bandTable[i].bandNumber == 75)
                {
                    if ((operBandExtA & bandTable[i].bitValue) == bandTable[i].bitValue)
                    {
                        selBandlist.Add(bandTable[i].bandNumber);
                    }
                    continue;
                }

                if (bandTable[i].bandNumber == 76 || bandTable[i].bandNumber == 73 || bandTable[i].bandNumber == 52 || bandTable[i].bandNumber == 85)
                {
                    if ((operBandExtB & bandTable[i].bitValue) == bandTable[i].bitValue)
                    {
                        selBandlist.Add(bandTable[i].bandNumber);
                    }
                    continue;
                }
            }

            return selBandlist.ToArray();
        }

        /// <summary>
        /// Parses text such as "3,1,,20" into an ascending array, here {1, 3, 20}; empty items
        /// between commas are dropped and int.Parse accepts spaces around a number. Returns null,
        /// not an empty array, when the text is null, empty or holds only commas. int.Parse throws
        /// on any item that is not a whole number, and the numbers are not checked against the
        /// table.
        /// </summary>
        public static int[] GetFreqBandValueArrayFromString(string freqBandListStr)
        {
            string[] tempArr = null;
            // Null and empty text are checked before Split so that they yield a null result
            // instead of an exception.
            if (freqBandListStr != null && freqBandListStr.Length > 0)
            {
                tempArr = freqBandListStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }

            int[] ret = null;

            if (tempArr != null && tempArr.Length > 0)
            {
                ret = Array.ConvertAll(tempArr, int.Parse);
                Array.Sort(ret);
            }

            return ret;
        }

        /// <summary>
        /// Builds one Freq_Band_Data per table row, in table order, marking a row selected when its
        /// band number appears in selectedBands. The description reads, for example, "1) UL:
        /// 1920-1980 MHz, DL: 2110-2170 MHz"; downlink-only rows show "UL: 0-0 MHz". String.Format
        /// here uses the current culture, so decimal separators such as in 1749.9 follow it.
        /// </summary>
        public static ObservableCollection<Freq_Band_Data> GetFreqBandListWithSelectBands(int[] selectedBands)
        {
            ObservableCollection<Freq_Band_Data> freqBandList = new ObservableCollection<Freq_Band_Data>();

            // Sorts the caller's array in place, so the caller sees it reordered; the lookup below
            // is Array.IndexOf, a linear search, so the sort does not change which rows are
            // selected.
            if(selectedBands != null && selectedBands.Length > 0)
                Array.Sort(selectedBands);

            for (int i=0;i<bandTable.Length;i++)
            {
                OP_BAND_TABLE band = bandTable[i];

                bool select = false;

                // A null or empty selection leaves every row unselected.
                if (selectedBands != null && selectedBands.Length > 0 && Array.IndexOf(selectedBands, bandTable[i].bandNumber) >= 0)
                {
                    select = true;
                }

                Freq_Band_Data bandData = new Freq_Band_Data((byte)band.bandNumber,
                                                String.Format("{0}) UL: {1}-{2} MHz, DL: {3}-{4} MHz", band.bandNumber,
                                                       band.UL_Low, band.UL_High, band.DL_Low, band.DL_High),
                                                select);
                freqBandList.Add(bandData);
            }

            return freqBandList;
        }

        /// <summary>
        /// The value is compared with band numbers, not with frequency edges, and must match
        /// exactly, so 15, 16 or 2.5 give false while 3 or 3.0 give true.
        /// </summary>
        public static bool IsOperatingBandFrequencyValid(double freqValue)
        {
            bool ret = false;

            for (int i = 0; i < bandTable.Length; i++)
            {
                if (bandTable[i].bandNumber == freqValue)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Narrows a span from the bands set in the words: lowFreqband ends as the highest uplink
        /// lower edge and highFreqBand as the lowest downlink upper edge among the set bands.
        /// Example: main word 0x0003 (bands 5 and 6) gives 830 and 885. With no band matched, both
        /// come back 0.
        /// </summary>
        public static void GetLowHighFreqForOperatingBand(ushort operband, ushort operBandExt8, ushort operBandExt9, ushort operBandExtA,
                                                      out double lowFreqband, out double highFreqBand)
        {
            lowFreqband = 0;
            // Int32.MaxValue means nothing found yet, so the first matched band always lowers it;
            // if it is still unchanged at the end, it becomes 0.
            highFreqBand = Int32.MaxValue;

            if (operband != 0)
            {
                // Indexes 0 to 13 hold bands 1 to 14, the main-word group.
                for(int i=0; i<=13; i++)
                {
                    if((operband & bandTable[i].bitValue) == bandTable[i].bitValue)
                    {
                        if (lowFreqband < bandTable[i].UL_Low)
                            lowFreqband = bandTable[i].UL_Low;

                        if (highFreqBand > bandTable[i].DL_High)
                            highFreqBand = bandTable[i].DL_High;
                    }
                }
            }

            if (operBandExt8 != 0)
            {
                // This loop runs only when bit 0x4000 of extension 8 is set, and it visits indexes
                // 14 to 21, which hold bands 17 to 24 in table order.
                if ((operBandExt8 & 0x4000) == 0x4000)
                {
                    for (int i = 14; i <= 21; i++)
                    {
                        if ((operBandExt8 & bandTable[i].bitValue) == bandTable[i].bitValue)
                        {
                            if (lowFreqband < bandTable[i].UL_Low)
                                lowFreqband = bandTable[i].UL_Low;

                            if (highFreqBand > bandTable[i].DL_High)
                                highFreqBand = bandTable[i].DL_High;
                        }
                    }
                }
            }

            if (operBandExt9 != 0)
            {
                // Runs only when bit 0x8000 of extension 9 is set, and visits indexes 22 to 32,
                // which hold bands 25 to 35 in table order; each row's bit is tested against word
                // 9.
                if ((operBandExt9 & 0x8000) == 0x8000)
                {
                    for (int i = 22; i < 33; i++)
                    {
                        if ((operBandExt9 & bandTable[i].bitValue) == bandTable[i].bitValue)
                        {
                            if (lowFreqband < bandTable[i].UL_Low)
                                lowFreqband = bandTable[i].UL_Low;

                            if (highFreqBand > bandTable[i].DL_High)
                                highFreqBand = bandTable[i].DL_High;
                        }
                    }
                }
            }

            // Only the high value needs resetting, since the low value already starts at 0 and
            // stays there when nothing matched.
            if (highFreqBand == Int32.MaxValue)
            {
                highFreqBand = 0;
            }
        }
    }
}
