/*
 * Lets the user pick an antenna configuration file, edit its text, save it, and on OK parse it
 * through the Windows INI API into the public antennaHeader, antBands and antennaConfigData fields
 * for the caller to read after DialogResult.OK. Load, Save and Save As share the path in
 * TableFile, and OK parses the file at that path. Parsing reads from disk, not from the text box,
 * so edits count only once Save or Save As has written them. The DUT's product type picks the file
 * filter and decides which header keys are read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace SolleNix
{
    public partial class frmConfigRET : Form
    {
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filepath);

        /// <summary>
        /// Reads one key of one INI section into retval, copying at most size characters, and falls
        /// back to def when the key is absent.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retval, int size, string filePath);

        /// <summary>
        /// Source of the product type that drives the Load filter and the optional header keys in
        /// ReadNGCR.
        /// </summary>
        private DUT _dut;

        /// <summary>
        /// Path of the current file, empty until Load or Save As sets it; Save turns into Save As
        /// while it is empty.
        /// </summary>
        private string TableFile = string.Empty;

        private string selectFolder = string.Empty;

        /// <summary>
        /// Results of ReadNGCR; antennaHeader and antBands are replaced on each parse, while
        /// antennaConfigData keeps its instance and only gets AntModel and AISGBusMap reassigned.
        /// </summary>
        public AntennaHeader antennaHeader = new AntennaHeader();
        public AntennaConfigData antennaConfigData = new AntennaConfigData();
        public List<AntennaBandData> antBands = new List<AntennaBandData>();
        public frmConfigRET(DUT dut)
        {
            InitializeComponent();
            _dut = dut;
        }

        private void frmSetTiltTable_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns defaultValue when the key is missing or holds only whitespace, and otherwise the
        /// untrimmed text; values longer than the 1024-character buffer come back cut short.
        /// </summary>
        private string ContentValue(string Section, string key, string filename, string defaultValue = "")
        {
            StringBuilder stringBuilder = new StringBuilder(1024);
            int num = GetPrivateProfileString(Section, key, "", stringBuilder, 1024, filename);
            if (string.IsNullOrEmpty(stringBuilder.ToString().Trim()))
                return defaultValue;
            else
                return stringBuilder.ToString();

        }

        /// <summary>
        /// Parses the file into header, bands and bus maps; a missing key whose default is ""
        /// reaches Convert as an empty string and throws FormatException, so every such key is
        /// required and OK fails with a message.
        /// </summary>
        private void ReadNGCR(string filename)
        {
            try
            {
                this.antennaHeader = new AntennaHeader();
                this.antennaHeader.AISG_Connector_Num = Convert.ToInt32(ContentValue("header", "number of connectors", filename, ""));
                this.antennaHeader.Antenna_Model = ContentValue("header", "model", filename, "");
                // Models longer than 15 characters abort the whole parse.
                if (antennaHeader.Antenna_Model.Length > 15)
                {
                    throw new Exception("Max Length of 'Antenna Model' cannot exceed 15 characters!");
                }
                // Sets how many [bandN] sections are read, numbered from band1; a value of 0 gives
                // no bands.
                this.antennaHeader.MotoNum = Convert.ToInt32(ContentValue("header", "number of bands", filename, ""));
                this.antennaHeader.Drive_Moto_Power_Level = Convert.ToInt32(ContentValue("header", "Drive Power Level", filename, ""));
                // These keys are read only for COMMRET products that are not ExtCOMMRET; other
                // products keep whatever AntennaHeader sets by default, and Drive Rod Count alone
                // falls back to 10 when absent.
                if ((Global.IsCOMMRET(this._dut.Information.ProductType) && !Global.IsExtCOMMRET(this._dut.Information.ProductType)))
                {
                    this.antennaHeader.Index_Moto_Power_Level = Convert.ToInt32(ContentValue("header", "Index Power Level", filename, ""));
                    this.antennaHeader.Boost_Temperature = Convert.ToDecimal(ContentValue("header", "Boost Temp", filename, ""));
                    this.antennaHeader.Drive_Moto_Boost_Power_Level = Convert.ToInt32(ContentValue("header", "Drive Boost Power Level", filename, ""));
                    this.antennaHeader.Index_Moto_Boost_Power_Level = Convert.ToInt32(ContentValue("header", "Index Boost Power Level", filename, ""));
                    this.antennaHeader.DriveRodCount = Convert.ToInt32(ContentValue("header", "Drive Rod Count", filename, "10"));
                    this.antennaHeader.PositionSensing = Convert.ToInt32(ContentValue("control", "position sensing", filename, ""));
                }

                // Protocol Mode defaults to "MRET" and sharing mode to "0" when absent.
                this.antennaHeader.Protocal_Mode = ContentValue("header", "Protocol Mode", filename, "MRET");
                this.antennaHeader.Sharing_Mode = ContentValue("header", "sharing mode", filename, "0");
                this.antBands = new List<AntennaBandData>();
                BusMap busMap1, busMap2;
                string[] drivers;

                for (int index = 0; index < this.antennaHeader.MotoNum; ++index)
                {
                    AntennaBandData antennaBandData = new AntennaBandData();
                    antennaBandData.MotoNum = index + 1;
                    // The beamwidth key must hold at least four comma-separated integers, or the
                    // indexing throws; the key is read again for each element.
                    antennaBandData.Beamwidth_Value1 = Convert.ToInt16(ContentValue("band" + (index + 1).ToString(), "beamwidth", filename, "").Split(',')[0]);
                    antennaBandData.Beamwidth_Value2 = Convert.ToInt16(ContentValue("band" + (index + 1).ToString(), "beamwidth", filename, "").Split(',')[1]);
                    antennaBandData.Beamwidth_Value3 = Convert.ToInt16(ContentValue("band" + (index + 1).ToString(), "beamwidth", filename, "").Split(',')[2]);
                    antennaBandData.Beamwidth_Value4 = Convert.ToInt16(ContentValue("band" + (index + 1).ToString(), "beamwidth", filename, "").Split(',')[3]);
                    antennaBandData.Connector_Num = Convert.ToInt32(ContentValue("band" + (index + 1).ToString(), "connector number", filename, ""));
                    antennaBandData.Data_Pairs_Num = Convert.ToInt32(ContentValue("band" + (index + 1).ToString(), "number of points", filename, ""));
                    // Gains are stored as integers in tenths: "15.5" becomes 155.
                    antennaBandData.Gain_Value1 = Convert.ToInt32(Convert.ToSingle(ContentValue("band" + (index + 1).ToString(), "gain", filename, "").Split(',')[0]) * 10f);
                    antennaBandData.Gain_Value2 = Convert.ToInt32(Convert.ToSingle(ContentValue("band" + (index + 1).ToString(), "gain", filename, "").Split(',')[1]) * 10f);
                    antennaBandData.Gain_Value3 = Convert.ToInt32(Convert.ToSingle(ContentValue("band" + (index + 1).ToString(), "gain", filename, "").Split(',')[2]) * 10f);
                    antennaBandData.Gain_Value4 = Convert.ToInt32(Convert.ToSingle(ContentValue("band" + (index + 1).ToString(), "gain", filename, "").Split(',')[3]) * 10f);
                    // Tilt limits are also kept in tenths, so "12" becomes 120.
                    antennaBandData.Max_Tilt = Convert.ToInt32(Convert.ToSingle(ContentValue("band" + (index + 1).ToString(), "max tilt", filename, "")) * 10f);
                    antennaBandData.Min_Tilt = Convert.ToInt32(Convert.ToSingle(ContentValue("band" + (index + 1).ToString(), "min tilt", filename, "")) * 10f);
                    double lowFreq = Convert.ToDouble(ContentValue("band" + (index + 1).ToString(), "low freq", filename, ""));
                    double highFreq = Convert.ToDouble(ContentValue("band" + (index + 1).ToString(), "high freq", filename, ""));

                    ushort bandIndicator0x03, operatingBand_0x08, operatingBand_0x09, operatingBand_0x0A, operatingBand_0x0B;

                    // Turns the band's low and high frequencies into the five ushort values stored
                    // in the Operation_Band fields below.
                    SolleNix.AISG.ThreeGPPOperatingBand.GetOperatingBandBitValue(lowFreq, highFreq, out bandIndicator0x03, out operatingBand_0x08, out operatingBand_0x09, out operatingBand_0x0A, out operatingBand_0x0B);

                    antennaBandData.Operation_Band0x03 = bandIndicator0x03;
                    antennaBandData.Operation_Band0x08 = operatingBand_0x08;
                    antennaBandData.Operation_Band0x09 = operatingBand_0x09;
                    antennaBandData.Operation_Band0x0A = operatingBand_0x0A;
                    antennaBandData.Operation_Band0x0B = operatingBand_0x0B;

                    antennaBandData.Overshoot_Amount = Convert.ToInt32(ContentValue("band" + (index + 1).ToString(), "overshoot amount", filename, ""));
                    antennaBandData.Overshoot_Direction = Convert.ToInt32(ContentValue("band" + (index + 1).ToString(), "overshoot direction", filename, ""));
                    antennaBandData.Sensor_Length = Convert.ToInt32(ContentValue("band" + (index + 1).ToString(), "sensor length", filename, ""));
                    antennaBandData.Drive_Rod_ID = ContentValue("band" + (index + 1).ToString(), "drive rod id", filename, "");
                    antennaBandData.Array_ID = ContentValue("band" + (index + 1).ToString(), "array id", filename, "");

                    // Sensor and tilt entries pair up by position; the loop follows the sensor
                    // count, so the tilt list must be at least as long, and each tilt is stored in
                    // tenths as above.
                    string[] sensorTable = ContentValue("band" + (index + 1).ToString(), "sensor values", filename, "").Split(',');
                    string[] tiltTable = ContentValue("band" + (index + 1).ToString(), "tilt values", filename, "").Split(',');

                    for (int j = 0; j < sensorTable.Length; ++j)
                    {
                        antennaBandData.SensorTable.Add(Convert.ToInt32(sensorTable[j]));
                        antennaBandData.TiltTable.Add(Convert.ToInt32(Convert.ToSingle(tiltTable[j]) * 10f));
                    }

                    this.antBands.Add(antennaBandData);
                }

                antennaConfigData.AntModel = antennaHeader.Antenna_Model;
                antennaConfigData.AISGBusMap = new List<BusMap>();
                // Both AISG ports start in the default protocol mode and switch only on an exact,
                // case-sensitive "MRET" or "SRET"; any other text keeps enumDefault.
                busMap1 = new BusMap() { AISGPortNum = 1, ProtocolMode = enumProtocolMode.enumDefault };
                busMap2 = new BusMap() { AISGPortNum = 2, ProtocolMode = enumProtocolMode.enumDefault };

                if (antennaHeader.Protocal_Mode.Equals("MRET"))
                {
                    busMap1.ProtocolMode = enumProtocolMode.enumMultiRET;
                    busMap2.ProtocolMode = enumProtocolMode.enumMultiRET;
                }
                else if (antennaHeader.Protocal_Mode.Equals("SRET"))
                {
                    busMap1.ProtocolMode = enumProtocolMode.enumSingleRET;
                    busMap2.ProtocolMode = enumProtocolMode.enumSingleRET;
                }


                // The RET map lists ports separated by ';' and band numbers separated by ','; for
                // example "1,2;3" puts the drive rod IDs of bands 1 and 2 on port 1 and that of
                // band 3 on port 2.
                drivers = ContentValue("control", "ret map", filename, "")?.Split(';');

                if (drivers == null)
                    throw new Exception("Read RET Map Information error!");

                // Port 1 is always added, even with no IDs.
                busMap1.DriveRodID = GetAisgBusDriveRodIdList(antBands, drivers[0].Split(','));
                antennaConfigData.AISGBusMap.Add(busMap1);

                // Port 2 is added only when a second group exists and yields at least one ID.
                if (drivers.Count() > 1)
                {
                    busMap2.DriveRodID = GetAisgBusDriveRodIdList(antBands, drivers[1].Split(','));
                    if (busMap2.DriveRodID.Count() > 0)
                        antennaConfigData.AISGBusMap.Add(busMap2);
                }



            }
            catch (Exception ex)
            {
                // Passes the failure up to btnOK_Click, which shows its message.
                throw ex;
            }
        }

        /// <summary>
        /// Matches each entry against the band's MotoNum as exact text, so " 2" with a space does
        /// not match "2". Numbers with no band and bands without a drive rod ID are skipped, and
        /// only the ID's first character is kept, in map order.
        /// </summary>
        private List<char> GetAisgBusDriveRodIdList(List<AntennaBandData> bands, string[] motornums)
        {
            List<char> DriveRodIDs = new List<char>();

            foreach (var num in motornums)
            {
                var band = bands.Where(o => o.MotoNum.ToString().Equals(num)).FirstOrDefault();

                if (band == null) continue;

                if (String.IsNullOrEmpty(band.Drive_Rod_ID)) continue;

                DriveRodIDs.Add(band.Drive_Rod_ID.ToCharArray()[0]);
            }

            return DriveRodIDs;
        }

        /// <summary>
        /// On a successful parse the dialog closes with OK; on any failure it shows the message and
        /// stays open so the file can be fixed and saved again.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                ReadNGCR(TableFile);
                DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The public fields keep whatever an earlier OK attempt left in them.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Overwrites the current file with the text box contents.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(TableFile))
                {
                    btnSaveAs_Click(null, null);
                }

                else
                {
                    File.WriteAllText(TableFile, txtTableContent.Text);
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Cancelling the dialog leaves TableFile and the file unchanged; on success the chosen
        /// path becomes the target for later Save and OK clicks.
        /// </summary>
        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog fileDialog = new SaveFileDialog();
                fileDialog.InitialDirectory = TableFile;
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    TableFile = fileDialog.FileName;
                    File.WriteAllText(TableFile, txtTableContent.Text);
                    txtFilePath.Text = TableFile;
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }

        }

        private void btnLoad_Click(object sender, EventArgs e)
        {

            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.InitialDirectory = selectFolder;
            // The first matching product check sets the filter; if none match, the dialog shows no
            // filter.
            if (Global.IsCOMMRET2(_dut.Information.ProductType))
            {
                fileDialog.Filter = "ngcr2 File | *.ngcr2";
            }
            else if (Global.IsCOMMRET2E(_dut.Information.ProductType))
            {
                fileDialog.Filter = "ngcr2e File | *.ngcr2e";
            }
            else if (Global.IsExtCOMMRET(_dut.Information.ProductType))
            {
                fileDialog.Filter = "ngcr2s File | *.ngcr2s";
            }
           
            // A loaded file replaces the text box contents and becomes the file that Save and OK
            // use.
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                TableFile = fileDialog.FileName;
                txtFilePath.Text = TableFile;
                txtTableContent.Text = File.ReadAllText(TableFile);
            }
        }

    }
}
