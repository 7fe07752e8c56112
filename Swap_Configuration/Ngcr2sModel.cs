/*
 * Loads an antenna configuration from an INI-style ".ngcr2s" file into a header, an OEM block and
 * a list of bands. It can also split a configuration that covers several RETs into one model per
 * RET. The filename constructor reads the header, control and oem sections first, then reads
 * sections band1 to bandN, where N is the band count just read. SplitToSubList clones the whole
 * model once for each '|'-separated entry of the ret map. Each clone gets the matching sbt and
 * ailp entries, and it is narrowed to the bands that entry lists. Band properties carry
 * TypeConverter and ReadOnly attributes that a PropertyGrid uses when the bands are edited there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;


namespace Swap_Configuration
{
    /// <summary>
    /// Holds one antenna configuration, either read from a file or produced as a per-RET clone by
    /// SplitToSubList.
    /// </summary>
    public class Ngcr2sModel : ICloneable
    {      
        /// <summary>
        /// The position of this model in the list SplitToSubList returns; it stays 0 for a model
        /// loaded straight from a file.
        /// </summary>
        public int RetIndex { get; set; } = 0;

        /// <summary>
        /// These are public fields rather than properties, and Clone replaces all three with new
        /// objects instead of copying into them.
        /// </summary>
        public List<Ngcr2s_Band> Bands;
        public Ngcr2s_Header Header;
        public Ngcr2s_OEM OEM;
        public string IniFile { get; set; } = string.Empty;
        /// <summary>
        /// Gives an empty model, and Clone builds on it; IniFile stays empty, so nothing here
        /// touches a file.
        /// </summary>
        public Ngcr2sModel()
        {
            RetIndex = 0;
            IniFile = string.Empty;
            Bands = new List<Ngcr2s_Band>();
            Header = new Ngcr2s_Header();
            OEM = new Ngcr2s_OEM();
        }

        /// <summary>
        /// All three containers must exist before LoadDataFromFile runs, because the loaders assign
        /// into Header and OEM and add to Bands.
        /// </summary>
        public Ngcr2sModel(string filename)
        {
            RetIndex = 0;
            IniFile = filename;

            Bands = new List<Ngcr2s_Band>();

            Header = new Ngcr2s_Header();

            OEM = new Ngcr2s_OEM();
            
            // ReadIni is given the file before any reads start; each read below also passes
            // IniFile explicitly.
            ReadIni.INI_File = filename;
            LoadDataFromFile();
        }

        /// <summary>
        /// The header must be read first, because its band count decides whether band sections are
        /// read at all. A count of zero or less leaves Bands empty.
        /// </summary>
        private void LoadDataFromFile()
        {
            LoadHeaderDataFromFile();

            if (Header.NumberOfBands > 0)
            {
                LoadBandDataFromFile();
            }
        }

        private void LoadHeaderDataFromFile()
        {
            // Derives the full model name from the file name: the text after the last backslash,
            // with ".ngcr2s" removed. For example, "C:\cfg\XY-12.ngcr2s" gives "XY-12". With no
            // backslash, LastIndexOf returns -1, so the +1 makes the whole path the starting
            // point.
            Header.AntennaFullModel = IniFile.Substring(IniFile.LastIndexOf("\\") + 1).Replace(".ngcr2s", "");
            Header.AntennaModel = Convert.ToString(ReadIni.LoadNGCRDataFromFile("header", "model", string.Empty, IniFile));
            // Convert.ToInt32 throws FormatException on text that is not a number, which makes the
            // whole load fail. Only the connector count below is guarded this way.
            Header.NumberOfBands = Convert.ToInt32(ReadIni.LoadNGCRDataFromFile("header", "number of bands", 0, IniFile));
            // A bad connector count does not stop loading; it is stored as the text "1". A good
            // value is round-tripped through int, so padded text such as " 2 " is stored as "2".
            try
            {
                Header.NumberOfConnectors = Convert.ToInt32(ReadIni.LoadNGCRDataFromFile("header", "number of connectors", 1, IniFile)).ToString();
            }
            catch
            {
                Header.NumberOfConnectors = "1";
            }            
            Header.DrivePowerLevel = Convert.ToInt32(ReadIni.LoadNGCRDataFromFile("header", "drive power level", 350, IniFile));
            Header.IndexPowerLevel = Convert.ToInt32(ReadIni.LoadNGCRDataFromFile("header", "index power level", 250, IniFile));
            Header.BoostTemp = Convert.ToSingle(ReadIni.LoadNGCRDataFromFile("header", "boost temp", -25f, IniFile));
            Header.DriveBoostPowerLevel = Convert.ToInt32(ReadIni.LoadNGCRDataFromFile("header", "drive boost power level", 500, IniFile));
            Header.IndexBoostPowerLevel = Convert.ToInt32(ReadIni.LoadNGCRDataFromFile("header", "index boost power level", 300, IniFile));
            Header.ProtocolMode = Convert.ToString(ReadIni.LoadNGCRDataFromFile("header", "protocol mode", string.Empty, IniFile));
            Header.ScrewPitch = Convert.ToSingle(ReadIni.LoadNGCRDataFromFile("header", "screw pitch", 2.116f, IniFile));
            // Keys from here on are read from the "control" section, but they are still stored on
            // Header.
            Header.SbtPort = Convert.ToInt32(ReadIni.LoadNGCRDataFromFile("control", "sbt port", 0, IniFile));
            Header.ShipOffsetTilt = Convert.ToString(ReadIni.LoadNGCRDataFromFile("control", "ship offset tilt", "0", IniFile));
            Header.PositionSensing = Convert.ToInt32(ReadIni.LoadNGCRDataFromFile("control", "position sensing", 0, IniFile));
            Header.RetMap = Convert.ToString(ReadIni.LoadNGCRDataFromFile("control", "ret map", string.Empty, IniFile));
            Header.SbtMap = Convert.ToString(ReadIni.LoadNGCRDataFromFile("control", "sbt map", string.Empty, IniFile));
            Header.AilpMap = Convert.ToString(ReadIni.LoadNGCRDataFromFile("control", "ailp map", string.Empty, IniFile));
            Header.CalPort = Convert.ToString(ReadIni.LoadNGCRDataFromFile("control", "cal port", string.Empty, IniFile));
            Header.BeamMaster = Convert.ToString(ReadIni.LoadNGCRDataFromFile("control", "beam master", string.Empty, IniFile));
            Header.AilpNumber = Convert.ToString(ReadIni.LoadNGCRDataFromFile("control", "ailp number", string.Empty, IniFile));
            // The hide list and the pn are trimmed because SplitToSubList splits and compares them
            // as text.
            Header.HideRetArr = Convert.ToString(ReadIni.LoadNGCRDataFromFile("control", "hide ret arr", string.Empty, IniFile)).Trim();
            Header.cRETv2s_pn = Convert.ToString(ReadIni.LoadNGCRDataFromFile("control", "pn", string.Empty, IniFile)).Trim();
            Header.cRETv2s_type = Convert.ToString(ReadIni.LoadNGCRDataFromFile("control", "type", string.Empty, IniFile));
            
            // The OEM values are all kept as the raw strings read, with no conversion, so nothing
            // here can throw a format error.
            OEM.OEM_VendorCode = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "vendor code", string.Empty, IniFile));
            OEM.OEM_UIDPrefix = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "prefix", string.Empty, IniFile));
            OEM.OEM_UIDSuffix = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "suffix", string.Empty, IniFile));
            OEM.OEM_FactoryCode = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "factory code", string.Empty, IniFile));
            OEM.OEM_MfgYear = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "mfg year", string.Empty, IniFile));
            OEM.OEM_MfgWeek = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "mfg week", string.Empty, IniFile));
            OEM.OEM_SequenceNo = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "sequence number", string.Empty, IniFile));
            OEM.OEM_ProductNum = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "product number", string.Empty, IniFile));
            OEM.ant_serial_num_uses_prefix = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "ant serial num uses prefix", string.Empty, IniFile));
            OEM.ant_serial_num_uses_suffix = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "ant serial num uses suffix", string.Empty, IniFile));
            OEM.ant_serial_num_uses_array_id = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "ant serial num uses array id", string.Empty, IniFile));
            OEM.op_bands_is_write_enabled = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "op bands is write enabled", string.Empty, IniFile));
            OEM.beamwidth_is_write_enabled = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "beamwidth is write enabled", string.Empty, IniFile));
            OEM.gain_is_write_enabled = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "gain is write enabled", string.Empty, IniFile));
            OEM.band1_model = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "band 1 model", string.Empty, IniFile));
            OEM.band2_model = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "band 2 model", string.Empty, IniFile));
            OEM.band3_model = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "band 3 model", string.Empty, IniFile));
            OEM.band4_model = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "band 4 model", string.Empty, IniFile));
            OEM.band5_model = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "band 5 model", string.Empty, IniFile));
            OEM.band6_model = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "band 6 model", string.Empty, IniFile));
            OEM.band1_freqs = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "band 1 freqs", string.Empty, IniFile));
            OEM.band2_freqs = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "band 2 freqs", string.Empty, IniFile));
            OEM.band3_freqs = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "band 3 freqs", string.Empty, IniFile));
            OEM.band4_freqs = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "band 4 freqs", string.Empty, IniFile));
            OEM.band5_freqs = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "band 5 freqs", string.Empty, IniFile));
            OEM.band6_freqs = Convert.ToString(ReadIni.LoadNGCRDataFromFile("oem", "band 6 freqs", string.Empty, IniFile));
        }

        /// <summary>
        /// Band sections are named "band1", "band2" and so on, and BandNumber takes the same
        /// 1-based index. SplitToSubList later looks bands up by this number.
        /// </summary>
        private void LoadBandDataFromFile()
        {
            for (int i = 1; i <= Header.NumberOfBands; i++)
            {
                Ngcr2s_Band inBand = new Ngcr2s_Band();
                string band = "band" + i.ToString();
                inBand.BandNumber = i;
                inBand.AntennaModel = Convert.ToString(ReadIni.LoadNGCRDataFromFile(band, "model", string.Empty, IniFile));
                inBand.ArrayId = Convert.ToString(ReadIni.LoadNGCRDataFromFile(band, "array id", string.Empty, IniFile));
                inBand.DriveRodId = Convert.ToString(ReadIni.LoadNGCRDataFromFile(band, "drive rod id", string.Empty, IniFile));
                // The third argument of each read is the default handed to ReadIni for that key,
                // for example 105 for sensor length and "2" for overshoot direction.
                inBand.ConnectorNumber = Convert.ToInt32(ReadIni.LoadNGCRDataFromFile(band, "connector number", 1, IniFile));
                inBand.SensorLength = Convert.ToInt32(ReadIni.LoadNGCRDataFromFile(band, "sensor length", 105, IniFile));
                inBand.OverShootDirection = Convert.ToString(ReadIni.LoadNGCRDataFromFile(band, "overshoot direction", "2", IniFile));
                inBand.OverShootAmount = Convert.ToInt32(ReadIni.LoadNGCRDataFromFile(band, "overshoot amount", 779, IniFile));
                inBand.MinTilt = Convert.ToSingle(ReadIni.LoadNGCRDataFromFile(band, "min tilt", 0f, IniFile));
                inBand.MaxTilt = Convert.ToSingle(ReadIni.LoadNGCRDataFromFile(band, "max tilt", 0f, IniFile));
                inBand.LowFreq = Convert.ToInt32(ReadIni.LoadNGCRDataFromFile(band, "low freq", 0, IniFile));
                inBand.HighFreq = Convert.ToInt32(ReadIni.LoadNGCRDataFromFile(band, "high freq", 0, IniFile));
                inBand.BeamWidth = Convert.ToString(ReadIni.LoadNGCRDataFromFile(band, "beamwidth", string.Empty, IniFile));
                inBand.Gain = Convert.ToString(ReadIni.LoadNGCRDataFromFile(band, "gain", string.Empty, IniFile));
                inBand.TiltValues = Convert.ToString(ReadIni.LoadNGCRDataFromFile(band, "tilt values", string.Empty, IniFile));
                inBand.SensorValues = Convert.ToString(ReadIni.LoadNGCRDataFromFile(band, "sensor values", string.Empty, IniFile));
                inBand.TravelRange = Convert.ToInt32(ReadIni.LoadNGCRDataFromFile(band, "travel range", 0, IniFile));
                inBand.NumberOfPoints = Convert.ToInt32(ReadIni.LoadNGCRDataFromFile(band, "number of points", 2, IniFile));

                // Bands are appended in section order, so Bands[k] has BandNumber k+1 after a
                // load.
                Bands.Add(inBand);
            }
        }

        /// <summary>
        /// Splits a NGCR into multiple sub-levels 
        /// </summary>
        public List<Ngcr2sModel> SplitToSubList()
        {
            // Returns one cloned model per ret map entry. Any exception, including the mapping
            // checks below, reaches the caller.
            List<Ngcr2sModel> ret = new List<Ngcr2sModel>();
            try
            {
                // The ret, sbt and ailp maps are parallel '|'-separated lists. For example, RetMap
                // "1;2|3,4" with SbtMap "a|b" and AilpMap "x|y" gives two sub-models:
                // "1;2"/"a"/"x" and "3,4"/"b"/"y".
                string[] retmaps = Header.RetMap.Split('|');
                int retmapsCount = retmaps.Count();

                string[] sbtmaps = Header.SbtMap.Split('|');
                int sbtmapsCount = sbtmaps.Count();

                string[] ailpmaps = Header.AilpMap.Split('|');
                int ailpCount = ailpmaps.Count();

                string[] pns = Header.cRETv2s_pn.Split('|');
                int pnCount = pns.Count();

                string[] types = Header.cRETv2s_type.Split('|');
                int typeCount = types.Count();

                if (retmapsCount == 0) throw new Exception("No RET mapping information!");
                if (sbtmapsCount != retmapsCount) throw new Exception("SBT mapping doesn't match RET Mapping!");
                if (ailpCount != retmapsCount) throw new Exception("AILP mapping doesn't match RET Mapping!");

                // The pn and type lists only have to match in count when there is more than one
                // RET. With a single entry they are neither checked nor split.
                if (retmapsCount > 1)
                {
                    if (pnCount != retmapsCount) throw new Exception("cRETv2s_pn mapping doesn't match RET Mapping!");
                    if (typeCount != retmapsCount) throw new Exception("cRETv2s_type mapping doesn't match RET Mapping!");
                }

                for (int i = 0; i < retmapsCount; i++)
                {
                    // Each sub-model starts as a deep copy, so edits to it do not reach this
                    // model's header, OEM or bands.
                    Ngcr2sModel subModel = this.Clone() as Ngcr2sModel;
                    subModel.RetIndex = i;
                    // With several map entries the sub-model's ret map keeps this entry's
                    // separators but renumbers its bands from 1, e.g. "3;5,6" becomes "1;2,3",
                    // matching the renumbered bands below; a single entry is kept as loaded,
                    // matching the bands kept as loaded.
                    subModel.Header.RetMap = retmapsCount > 1 ? BuildSubRetMapString(retmaps[i]) : retmaps[i];
                    subModel.Header.SbtMap = sbtmaps[i];
                    subModel.Header.AilpMap = ailpmaps[i];
                    // Only with several entries is each model's band list rebuilt. With one entry
                    // the clone keeps every band, with its loaded numbering and pn/type.
                    if (retmapsCount > 1)
                    {
                        subModel.Header.cRETv2s_pn = pns[i];
                        subModel.Header.cRETv2s_type = types[i];
                        subModel.Bands.Clear();

                        // Get bands on this RET
                        string[] bandsOnRET = retmaps[i].Split(new char[] { ';', ',' });
                        for (int b = 0; b < bandsOnRET.Count(); b++)
                        {
                            //Get band details for band number
                            int bandNum = Convert.ToInt32(bandsOnRET[b]);
                            // Single throws unless exactly one loaded band has this number, so a
                            // ret map entry may only name band numbers that were loaded.
                            var origBandDetails = Bands.Where(o => o.BandNumber == bandNum).Single();
                            Ngcr2s_Band addBand = origBandDetails.Clone() as Ngcr2s_Band;
                            //Re-number band
                            addBand.BandNumber = b + 1;
                            //add band details
                            subModel.Bands.Add(addBand);
                        }
                    }
                    // The band count is recomputed so it agrees with the list this sub-model
                    // actually holds.
                    subModel.Header.NumberOfBands = subModel.Bands.Count();
                    //Find bands that are hidden in the ret array
                    List<string> hideRetArr = new List<string>();
                    // The hide list is narrowed to the array ids of this sub-model's bands.
                    // Matching ignores case and trims each item, and the stored text uses the
                    // band's own ArrayId. For example, HideRetArr "R1; r2" with band ids "r1" and
                    // "X" gives "r1".
                    if (!String.IsNullOrEmpty(Header.HideRetArr))
                    {
                        string[] hiddenBands = Header.HideRetArr.Split(new Char[] { ';', ',' });
                        foreach (var hiddenBand in hiddenBands)
                        {
                            foreach (var band in subModel.Bands)
                            {
                                // An id is added once for each matching pair, so a repeated hide
                                // item or two bands sharing an id produce repeated entries.
                                if (band.ArrayId.Equals(hiddenBand.Trim(), StringComparison.OrdinalIgnoreCase)) hideRetArr.Add(band.ArrayId);
                            }
                        }
                    }
                    // A sub-model with no matching hidden ids gets an empty hide list rather than
                    // the parent's.
                    if (hideRetArr.Count() > 0)
                    {
                        subModel.Header.HideRetArr = String.Join(",", hideRetArr);
                    }
                    else
                    {
                        subModel.Header.HideRetArr = String.Empty;
                    }
                    ret.Add(subModel);
                }
                return ret;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds a new sub RET Mapping based on the passed in RET map
        /// </summary>
        private string BuildSubRetMapString(string retmap)
        {
            try
            {
                // Null or empty input is returned unchanged rather than becoming "1".
                if (String.IsNullOrEmpty(retmap)) return retmap;
                // The input must already be a single RET entry; SplitToSubList guarantees this by
                // passing one element of the '|' split.
                if (retmap.Contains("|")) throw new Exception("Multiple RET configurations detected, please split into a single RET configuration first");
                List<char> SplitChars = new List<char>();
                foreach(char c in retmap)
                {
                    if (c.Equals(',') || c.Equals(';') )
                    {
                        SplitChars.Add(c);
                    }
                }
                int bandSeq = 1;
                string seq = bandSeq.ToString();
                foreach(char c in SplitChars)
                {
                    seq += c.ToString();
                    seq += (++bandSeq).ToString();
                }     
                return seq;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Copies RetIndex and deep-copies the header, the OEM block and every band. IniFile is not
        /// copied, so the clone keeps the empty string from the default constructor.
        /// </summary>
        public object Clone()
        {
            Ngcr2sModel ret = new Ngcr2sModel();
            ret.RetIndex = this.RetIndex;

            ret.Header = this.Header.Clone() as Ngcr2s_Header;
            ret.OEM = this.OEM.Clone() as Ngcr2s_OEM;
            // This replaces the empty list the default constructor created, so each band is added
            // exactly once.
            ret.Bands = new List<Ngcr2s_Band>();
            foreach (var band in this.Bands)
            {
                ret.Bands.Add(band.Clone() as Ngcr2s_Band);
            }
            return ret;
        }
    }

    /// <summary>
    /// Holds one band's settings. Its attributes shape how a PropertyGrid lets a user edit it.
    /// </summary>
    public class Ngcr2s_Band : ICloneable
    {
        public int BandNumber { get; set; }

        public string AntennaModel { get; set; }

        public string ArrayId { get; set; } = string.Empty;

        /// <summary>
        /// Editing in a grid is limited to the letters A to F listed in DriveRodIdItem. The
        /// loader's default of an empty string is not one of them.
        /// </summary>
        [TypeConverter(typeof(DriveRodIdItem))]
        public string DriveRodId { get; set; } = string.Empty;

        public int ConnectorNumber { get; set; }

        /// <summary>
        /// ReadOnly only stops editing in a property grid; the loader and Clone still set this
        /// value in code.
        /// </summary>
        [ReadOnly(true)]
        public int SensorLength { get; set; }

        public int NumberOfPoints { get; set; }
        /// <summary>
        /// Editing in a grid is limited to "0", "1" and "2"; the loader's default "2" is one of
        /// these.
        /// </summary>
        [TypeConverter(typeof(OverShootDirectionItem))]
        public string OverShootDirection { get; set; }

        public int OverShootAmount { get; set; }

        public float MinTilt { get; set; }

        public float MaxTilt { get; set; }

        public int LowFreq { get; set; }

        public int HighFreq { get; set; }

        public string BeamWidth { get; set; }

        public string Gain { get; set; }

        public string TiltValues { get; set; }

        public string SensorValues { get; set; }

        public int TravelRange { get; set; }

        /// <summary>
        /// Copies each of the band's eighteen properties. The string values are immutable, so
        /// sharing them between copies is harmless.
        /// </summary>
        public object Clone()
        {
            Ngcr2s_Band ret = new Ngcr2s_Band();
            ret.AntennaModel = this.AntennaModel;
            ret.ArrayId = this.ArrayId;
            ret.BandNumber = this.BandNumber;
            ret.BeamWidth = this.BeamWidth;
            ret.ConnectorNumber = this.ConnectorNumber;
            ret.DriveRodId = this.DriveRodId;
            ret.Gain = this.Gain;
            ret.HighFreq = this.HighFreq;
            ret.LowFreq = this.LowFreq;
            ret.MaxTilt = this.MaxTilt;
            ret.MinTilt = this.MinTilt;
            ret.NumberOfPoints = this.NumberOfPoints;
            ret.OverShootAmount = this.OverShootAmount;
            ret.OverShootDirection = this.OverShootDirection;
            ret.SensorLength = this.SensorLength;
            ret.SensorValues = this.SensorValues;
            ret.TiltValues = this.TiltValues;
            ret.TravelRange = this.TravelRange;
            return ret;
        }

        /// <summary>
        /// Supplies the fixed choices for OverShootDirection. Because the list is exclusive, the
        /// grid shows a drop-down and does not accept free text.
        /// </summary>
        class OverShootDirectionItem : StringConverter
        {
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new StandardValuesCollection(new string[] { "0", "1", "2" });
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
        }

        /// <summary>
        /// Supplies the fixed choices A to F for DriveRodId. Because the list is exclusive, the
        /// grid offers only these values.
        /// </summary>
        class DriveRodIdItem : StringConverter
        {
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new StandardValuesCollection(new string[] { "A", "B", "C", "D","E","F" });
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
        }
    }

}
