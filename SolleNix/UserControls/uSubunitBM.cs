/*
 * Provides a Windows Forms panel for one Beam Master subunit of a device under test. It shows the
 * subunit's stored orientation and position values and offers buttons that send vendor commands to
 * it. Each button handler either calls one of the two Run overloads or, for mode and serial number
 * changes, builds its own command sequence; every command goes through AisgTaskScript.Run with the
 * BmVendorCommandScript type, the shared DUT and the subunit number. While a command runs,
 * SetControlEnabled disables the enclosing frmTool. Afterwards DisplayText rereads the subunit and
 * refreshes the text boxes, whether the command succeeded or not.
 */
namespace SolleNix.UserControls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Linq;
    using System.Collections.Generic;
    using SolleNix.Tools;
    using SolleNix.Scripts;

    public class uSubunitBM : System.Windows.Forms.UserControl
    {
        #region Variable Define

        private System.Windows.Forms.Button btnGetAllData;
        private Button btnSetMode;
        private ComboBox comboMode;
        private TextBox txtCaltavelTilt;
        private Label label17;
        private TextBox txtCaltavelRoll;
        private Label label18;
        private TextBox txtCaltavelAzimuth;
        private Label label19;
        private TextBox txtCaltavelAltitudePrec;
        private Label label12;
        private TextBox txtCaltavelLongtitudePrec;
        private Label label13;
        private TextBox txtCaltavelLatitudePrec;
        private Label label14;
        private TextBox txtCaltavelAltitude;
        private Label label11;
        private TextBox txtCaltavelLongtitude;
        private Label label10;
        private TextBox txtCaltavelLatitude;
        private Label label9;
        private Button btnGetADCData;
        private Button btnGetGPSData;
        private Button btnGET_INSTANTANEOUS_ANGLES;
        private Button btnSetSN;
        private Button btnGetRx0CN0;
        private Button btnGetRx0Az;
        private Button btnGetRx0Elev;
        private Button btnGetRx1CN0;
        private Button btnGetRx1Az;
        private Button btnGetRx1Elev;
        private Button btnReadBmInfo;
        /// <summary>
        /// Device handle passed to every script run; btnSetSN also uses it to hand the serial
        /// number to the script through DeliveryParam.
        /// </summary>
        private DUT _dut = null;
        /// <summary>
        /// Subunit number, the key _subunit uses to find this control's subunit on _dut.
        /// </summary>
        private string _subunitNr = string.Empty;
        private System.ComponentModel.IContainer components = null;
        #endregion


        #region Class Constructors

        /// <summary>
        /// DisplayText must come after InitializeComponent, which creates the text boxes it writes
        /// to, and after both fields are set, since _subunit reads them.
        /// </summary>
        public uSubunitBM(DUT dut, string subunitNr)
        {
            this.InitializeComponent();
            this._dut = dut;
            this._subunitNr = subunitNr;
            this.DisplayText();
        }
        #endregion

        #region Properties


        /// <summary>
        /// Every access repeats the GetSubunitByNr lookup, so the control keeps no Subunit
        /// reference of its own and each read sees whatever subunit the DUT currently holds for
        /// _subunitNr.
        /// </summary>
        private Subunit _subunit
        {
            get
            {
                return SolleNix.Scripts.SharedScript.GetSubunitByNr(_dut, this._subunitNr);
            }
        }
        #endregion



        /// <summary>
        /// Walks up the Parent chain, starting at this control or at obj, until it reaches a parent
        /// whose exact type is frmTool, and sets that form's Enabled; disabling the form blocks
        /// input to all its controls during a command. If the chain ends without such a form,
        /// nothing changes.
        /// </summary>
        private void SetControlEnabled(bool enabled, Control obj = null)
        {
            Control _parent = null;
            if (obj != null)
            {
                _parent = obj.Parent;
            }
            else
            {
                _parent = this.Parent;
            }

            if (_parent == null)
                return;

            // The GetType() comparison matches frmTool itself, not a type derived from it.
            if (_parent.GetType() == typeof(frmTool))
            {
                ((frmTool)_parent).Enabled = enabled;
            }
            else
            {
                this.SetControlEnabled(enabled, _parent);
            }
        }

        private void ClearText()
        {
            foreach (object obj in this.Controls)
            {
                if (obj.GetType() == typeof(TextBox))
                {
                    ((TextBox)obj).Clear();
                }
            }
        }

        /// <summary>
        /// Copies the subunit's bmInfo values into the read-only text boxes; string.Format with
        /// "{0}" turns a null value into an empty string, so such a value shows as a blank box.
        /// </summary>
        private void DisplayText()
        {
            this.txtCaltavelAzimuth.Text = string.Format("{0}", _subunit.Information.bmInfo.Azimuth);
            this.txtCaltavelRoll.Text = string.Format("{0}", _subunit.Information.bmInfo.Roll);
            this.txtCaltavelTilt.Text = string.Format("{0}", _subunit.Information.bmInfo.Tilt);
            this.txtCaltavelAltitude.Text = string.Format("{0}", _subunit.Information.bmInfo.AverageAltitude);
            this.txtCaltavelAltitudePrec.Text = string.Format("{0}", _subunit.Information.bmInfo.DevAltitude);
            this.txtCaltavelLatitude.Text = string.Format("{0}", _subunit.Information.bmInfo.AverageLatitude);
            this.txtCaltavelLatitudePrec.Text = string.Format("{0}", _subunit.Information.bmInfo.DevLatitude);
            this.txtCaltavelLongtitude.Text = string.Format("{0}", _subunit.Information.bmInfo.AverageLongitude);
            this.txtCaltavelLongtitudePrec.Text = string.Format("{0}", _subunit.Information.bmInfo.DevLongitude);


            // Processes pending window messages so the new text can be painted before the work
            // that follows.
            Application.DoEvents();

            List<GPSData> rx0Data = new List<GPSData>();

            for (int i = 0; i < _subunit.Information.bmInfo.Rx0GNSS_CN0.Count(); i++)
            {
                if ((_subunit.Information.bmInfo.Rx0GNSS_CN0[i].SVID > 0) &&
                    (rx0Data.Where(o => o.SV == _subunit.Information.bmInfo.Rx0GNSS_CN0[i].SVID).Count() == 0))
                {
                    GPSData gpsData = new GPSData();
                    gpsData.SV = _subunit.Information.bmInfo.Rx0GNSS_CN0[i].SVID;
                    gpsData.CN0 = _subunit.Information.bmInfo.Rx0GNSS_CN0[i].Value;
                    gpsData.Az = _subunit.Information.bmInfo.Rx0GNSS_Az[i].Value;
                    gpsData.Ele = _subunit.Information.bmInfo.Rx0GNSS_Elev[i].Value;
                    rx0Data.Add(gpsData);
                }

                rx0Data = rx0Data.OrderBy(o => o.SV).ToList();
            }

            List<GPSData> rx1Data = new List<GPSData>();

            for (int i = 0; i < _subunit.Information.bmInfo.Rx1GNSS_CN0.Count(); i++)
            {
                if ((_subunit.Information.bmInfo.Rx1GNSS_CN0[i].SVID > 0) &&
                    (rx1Data.Where(o => o.SV == _subunit.Information.bmInfo.Rx1GNSS_CN0[i].SVID).Count() == 0))
                {
                    GPSData gpsData = new GPSData();
                    gpsData.SV = _subunit.Information.bmInfo.Rx1GNSS_CN0[i].SVID;
                    gpsData.CN0 = _subunit.Information.bmInfo.Rx1GNSS_CN0[i].Value;
                    gpsData.Az = _subunit.Information.bmInfo.Rx1GNSS_Az[i].Value;
                    gpsData.Ele = _subunit.Information.bmInfo.Rx1GNSS_Elev[i].Value;
                    rx1Data.Add(gpsData);
                }

                rx1Data = rx1Data.OrderBy(o => o.SV).ToList();
            }

        }

        /// <summary>
        /// Maps the selected mode name, compared case-insensitively, to one of four SET_TO_
        /// commands; for example "asd+gls" selects SET_TO_ASDGLS. An empty selection or an unlisted
        /// name is thrown as an exception so the single catch reports it.
        /// </summary>
        private void btnSetMode_Click(object sender, EventArgs e)
        {
            try
            {
                // Disabled before the checks so the re-enable in finally always pairs with it,
                // including when validation throws.
                SetControlEnabled(false);
                string modeName = comboMode.Text;

                if (string.IsNullOrEmpty(modeName))
                {
                    throw new Exception("Please select mode first!");
                }

                TestResult tsResult = new TestResult(TestResult.enumTestStatus.Pass);
                if (modeName.Equals("ASD", StringComparison.OrdinalIgnoreCase))
                {
                    tsResult = AisgTaskScript.Run(typeof(BmVendorCommandScript), "SET_TO_ASD", _dut, _subunit.Information.SubunitNr);
                }
                else if (modeName.Equals("ASD+GLS", StringComparison.OrdinalIgnoreCase))
                {
                    tsResult = AisgTaskScript.Run(typeof(BmVendorCommandScript), "SET_TO_ASDGLS", _dut, _subunit.Information.SubunitNr);
                }
                else if (modeName.Equals("RAE", StringComparison.OrdinalIgnoreCase))
                {
                    tsResult = AisgTaskScript.Run(typeof(BmVendorCommandScript), "SET_TO_RAE", _dut, _subunit.Information.SubunitNr);
                }
                else if (modeName.Equals("RET", StringComparison.OrdinalIgnoreCase))
                {
                    tsResult = AisgTaskScript.Run(typeof(BmVendorCommandScript), "SET_TO_RET", _dut, _subunit.Information.SubunitNr);
                }
                else
                {
                    // comboMode is a DropDownList holding exactly these four names, so Text is
                    // empty or one of them unless the designer list and this chain differ.
                    throw new Exception("Invalide Mode Name");
                }

                // A failing status is rethrown with the script's results text, so it reaches the
                // same error dialog as the validation errors.
                if (tsResult.status == TestResult.enumTestStatus.Pass)
                {
                    MessageBox.Show("Device set to " + modeName + " done, please rescan device!");
                }
                else
                {
                    throw new Exception(tsResult.results);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs after success and failure alike, so the boxes reflect whatever the command
                // left in the subunit data and the form is always re-enabled.
                this.DisplayText();
                SetControlEnabled(true);
            }
        }


        /// <summary>
        /// Sends one command and passes its TestResult to Utils.ValidateResult; any exception from
        /// the script or from the validation is shown in an error dialog rather than leaving the
        /// handler.
        /// </summary>
        private void Run(string command)
        {
            try
            {
                SetControlEnabled(false);

                TestResult tsResult = AisgTaskScript.Run(typeof(BmVendorCommandScript), command, _dut, _subunit.Information.SubunitNr);

                Utils.ValidateResult(tsResult);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                this.DisplayText();
                SetControlEnabled(true);
            }
        }

        /// <summary>
        /// Sends every command in order without stopping at a failed one. Each result is folded
        /// into a single TestResult through UpdateResult, and that combined result is validated
        /// once, so at most one error dialog appears for the batch.
        /// </summary>
        private void Run(string[] commands)
        {
            try
            {
                SetControlEnabled(false);

                // The combined result starts as Pass; UpdateResult decides how each later result
                // changes it.
                TestResult tsResult = new TestResult(TestResult.enumTestStatus.Pass);

                foreach (string command in commands)
                {
                    TestResult result = AisgTaskScript.Run(typeof(BmVendorCommandScript), command, _dut, _subunit.Information.SubunitNr);

                    tsResult.UpdateResult(result);
                }

                Utils.ValidateResult(tsResult);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                this.DisplayText();
                SetControlEnabled(true);
            }
        }


        private void btnGetADCData_Click(object sender, EventArgs e)
        {
            Run("GET_GPS_ADC_DATA");
        }

        private void btnGetGPSData_Click(object sender, EventArgs e)
        {
            Run("GET_GPS_DATA");
        }

        private void btnGET_INSTANTANEOUS_ANGLES_Click(object sender, EventArgs e)
        {
            Run("GET_INSTANTANEOUS_ANGLES");
        }


        /// <summary>
        /// Same three reads as the Get ADC Data, Get GPS Data and Get Angles buttons, in that
        /// order, but with one refresh and one error report at the end.
        /// </summary>
        private void btnGetAllData_Click(object sender, EventArgs e)
        {
            string[] commands = new string[] { "GET_GPS_ADC_DATA", "GET_GPS_DATA", "GET_INSTANTANEOUS_ANGLES" };
            Run(commands);
        }

        private void btnReadBmInfo_Click(object sender, EventArgs e)
        {
            // ReadBmInfo sends every read in its fixed order and returns the error text, empty
            // when all of them passed.
            try
            {
                SetControlEnabled(false);
                string errMsg = new ReadBmInfo(_dut, _subunit).ReadBmInformation();
                if (!string.IsNullOrEmpty(errMsg))
                    MessageBox.Show(errMsg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // With no catch here, an exception from ReadBmInformation still re-enables the
                // form and refreshes the boxes before it leaves the handler.
                this.DisplayText();
                SetControlEnabled(true);
            }
        }

        private void btnGetRx0CN0_Click(object sender, EventArgs e)
        {
            Run("GET_RX0_GNSS_CN0_SATS");
        }

        private void btnGetRx1CN0_Click(object sender, EventArgs e)
        {
            Run("GET_RX1_GNSS_CN0_SATS");
        }

        private void btnGetRx0Az_Click(object sender, EventArgs e)
        {
            Run("GET_RX0_GNSS_AZ_SATS");
        }

        private void btnGetRx1Az_Click(object sender, EventArgs e)
        {
            Run("GET_RX1_GNSS_AZ_SATS");
        }

        private void btnGetRx0Elev_Click(object sender, EventArgs e)
        {
            Run("GET_RX0_GNSS_ELEV_SATS");
        }

        private void btnGetRx1Elev_Click(object sender, EventArgs e)
        {
            Run("GET_RX1_GNSS_ELEV_SATS");
        }

        private void txtFWFile_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Asks for a new serial number, prefilled from the DUT's UniqueID, then sends three
        /// commands in order: enter manufacturing mode, set the serial number, leave manufacturing
        /// mode.
        /// </summary>
        private void btnSetSN_Click(object sender, EventArgs e)
        {
            string strMsg = "Set the AISG serial number of Beam Master assigns the serial number returned in the Get Information message.\r\n - From 1 to 16 ASCII characters.\r\n";

            // The prefill drops the first two characters and the last one of UniqueID; for a
            // 10-character ID, Substring(2, 7) keeps the characters at indexes 2 to 8. UniqueID
            // needs at least 3 characters, or Substring throws before the dialog opens.
            frmSetDeviceData frmDialog = new frmSetDeviceData("Set AISG Serial Number", strMsg, _dut.Information.UniqueID.Substring(2, _dut.Information.UniqueID.Length - 3));
            if (frmDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    string strSN = frmDialog.ReturnData;
                    // Accepts 1 to 16 characters, as the prompt states; only the length is checked
                    // here.
                    if (string.IsNullOrEmpty(strSN) || (strSN.Length > 16))
                        throw new Exception("Illegal SN");

                    // Each Run call catches and reports its own errors, so a failure in one of
                    // these three steps shows a dialog and the next step is still sent.
                    Run("SET_MANUFACTURING_MODE");

                    // Run passes only the command, the DUT and the subunit number, so the serial
                    // number has to travel on the DUT and must be set before SET_SERIAL_NUMBER is
                    // sent.
                    _dut.DeliveryParam = Utils.FormatParameterArry(strSN);
                    Run("SET_SERIAL_NUMBER");

                    Run("CLEAR_MANUFACTURING_MODE");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void comboMode_SelectedIndexChanged(object sender, EventArgs e)
        {

        }


        #region Generate from designer
        /// <summary>
        /// Releases the components container only when called with disposing true, then lets the
        /// base class dispose its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed layout. All nine text boxes are read-only, so they show only what
        /// DisplayText writes, and each button's Click event is wired to its handler above.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnGetAllData = new System.Windows.Forms.Button();
            this.btnSetMode = new System.Windows.Forms.Button();
            this.comboMode = new System.Windows.Forms.ComboBox();
            this.txtCaltavelTilt = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.txtCaltavelRoll = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.txtCaltavelAzimuth = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.txtCaltavelAltitudePrec = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.txtCaltavelLongtitudePrec = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtCaltavelLatitudePrec = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.txtCaltavelAltitude = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.txtCaltavelLongtitude = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtCaltavelLatitude = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.btnGetADCData = new System.Windows.Forms.Button();
            this.btnGetGPSData = new System.Windows.Forms.Button();
            this.btnGET_INSTANTANEOUS_ANGLES = new System.Windows.Forms.Button();
            this.btnSetSN = new System.Windows.Forms.Button();
            this.btnGetRx0CN0 = new System.Windows.Forms.Button();
            this.btnGetRx0Az = new System.Windows.Forms.Button();
            this.btnGetRx0Elev = new System.Windows.Forms.Button();
            this.btnGetRx1CN0 = new System.Windows.Forms.Button();
            this.btnGetRx1Az = new System.Windows.Forms.Button();
            this.btnGetRx1Elev = new System.Windows.Forms.Button();
            this.btnReadBmInfo = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnGetAllData
            // 
            this.btnGetAllData.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnGetAllData.Location = new System.Drawing.Point(422, 5);
            this.btnGetAllData.Name = "btnGetAllData";
            this.btnGetAllData.Size = new System.Drawing.Size(175, 23);
            this.btnGetAllData.TabIndex = 14;
            this.btnGetAllData.Text = "Get All Data";
            this.btnGetAllData.UseVisualStyleBackColor = true;
            this.btnGetAllData.Click += new System.EventHandler(this.btnGetAllData_Click);
            // 
            // btnSetMode
            // 
            this.btnSetMode.Location = new System.Drawing.Point(269, 5);
            this.btnSetMode.Name = "btnSetMode";
            this.btnSetMode.Size = new System.Drawing.Size(80, 23);
            this.btnSetMode.TabIndex = 4;
            this.btnSetMode.Text = "Set Mode";
            this.btnSetMode.UseVisualStyleBackColor = true;
            this.btnSetMode.Click += new System.EventHandler(this.btnSetMode_Click);
            // 
            // comboMode
            // 
            this.comboMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboMode.FormattingEnabled = true;
            this.comboMode.Items.AddRange(new object[] {
            "ASD",
            "ASD+GLS",
            "RAE",
            "RET"});
            this.comboMode.Location = new System.Drawing.Point(4, 7);
            this.comboMode.Name = "comboMode";
            this.comboMode.Size = new System.Drawing.Size(259, 21);
            this.comboMode.TabIndex = 52;
            this.comboMode.SelectedIndexChanged += new System.EventHandler(this.comboMode_SelectedIndexChanged);
            // 
            // txtCaltavelTilt
            // 
            this.txtCaltavelTilt.Location = new System.Drawing.Point(56, 101);
            this.txtCaltavelTilt.Name = "txtCaltavelTilt";
            this.txtCaltavelTilt.ReadOnly = true;
            this.txtCaltavelTilt.Size = new System.Drawing.Size(120, 20);
            this.txtCaltavelTilt.TabIndex = 74;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(26, 104);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(24, 13);
            this.label17.TabIndex = 73;
            this.label17.Text = "Tilt:";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtCaltavelRoll
            // 
            this.txtCaltavelRoll.Location = new System.Drawing.Point(56, 80);
            this.txtCaltavelRoll.Name = "txtCaltavelRoll";
            this.txtCaltavelRoll.ReadOnly = true;
            this.txtCaltavelRoll.Size = new System.Drawing.Size(120, 20);
            this.txtCaltavelRoll.TabIndex = 72;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(22, 83);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(28, 13);
            this.label18.TabIndex = 71;
            this.label18.Text = "Roll:";
            this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtCaltavelAzimuth
            // 
            this.txtCaltavelAzimuth.Location = new System.Drawing.Point(56, 59);
            this.txtCaltavelAzimuth.Name = "txtCaltavelAzimuth";
            this.txtCaltavelAzimuth.ReadOnly = true;
            this.txtCaltavelAzimuth.Size = new System.Drawing.Size(120, 20);
            this.txtCaltavelAzimuth.TabIndex = 70;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(3, 63);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(47, 13);
            this.label19.TabIndex = 69;
            this.label19.Text = "Azimuth:";
            this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtCaltavelAltitudePrec
            // 
            this.txtCaltavelAltitudePrec.Location = new System.Drawing.Point(477, 102);
            this.txtCaltavelAltitudePrec.Name = "txtCaltavelAltitudePrec";
            this.txtCaltavelAltitudePrec.ReadOnly = true;
            this.txtCaltavelAltitudePrec.Size = new System.Drawing.Size(120, 20);
            this.txtCaltavelAltitudePrec.TabIndex = 64;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(418, 105);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(53, 13);
            this.label12.TabIndex = 63;
            this.label12.Text = "Precision:";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtCaltavelLongtitudePrec
            // 
            this.txtCaltavelLongtitudePrec.Location = new System.Drawing.Point(477, 81);
            this.txtCaltavelLongtitudePrec.Name = "txtCaltavelLongtitudePrec";
            this.txtCaltavelLongtitudePrec.ReadOnly = true;
            this.txtCaltavelLongtitudePrec.Size = new System.Drawing.Size(120, 20);
            this.txtCaltavelLongtitudePrec.TabIndex = 62;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(418, 84);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(53, 13);
            this.label13.TabIndex = 61;
            this.label13.Text = "Precision:";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtCaltavelLatitudePrec
            // 
            this.txtCaltavelLatitudePrec.Location = new System.Drawing.Point(477, 60);
            this.txtCaltavelLatitudePrec.Name = "txtCaltavelLatitudePrec";
            this.txtCaltavelLatitudePrec.ReadOnly = true;
            this.txtCaltavelLatitudePrec.Size = new System.Drawing.Size(120, 20);
            this.txtCaltavelLatitudePrec.TabIndex = 60;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(418, 63);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(53, 13);
            this.label14.TabIndex = 59;
            this.label14.Text = "Precision:";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtCaltavelAltitude
            // 
            this.txtCaltavelAltitude.Location = new System.Drawing.Point(269, 102);
            this.txtCaltavelAltitude.Name = "txtCaltavelAltitude";
            this.txtCaltavelAltitude.ReadOnly = true;
            this.txtCaltavelAltitude.Size = new System.Drawing.Size(120, 20);
            this.txtCaltavelAltitude.TabIndex = 58;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(218, 105);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(45, 13);
            this.label11.TabIndex = 57;
            this.label11.Text = "Altitude:";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtCaltavelLongtitude
            // 
            this.txtCaltavelLongtitude.Location = new System.Drawing.Point(269, 81);
            this.txtCaltavelLongtitude.Name = "txtCaltavelLongtitude";
            this.txtCaltavelLongtitude.ReadOnly = true;
            this.txtCaltavelLongtitude.Size = new System.Drawing.Size(120, 20);
            this.txtCaltavelLongtitude.TabIndex = 56;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(203, 84);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(60, 13);
            this.label10.TabIndex = 55;
            this.label10.Text = "Longtitude:";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtCaltavelLatitude
            // 
            this.txtCaltavelLatitude.Location = new System.Drawing.Point(269, 60);
            this.txtCaltavelLatitude.Name = "txtCaltavelLatitude";
            this.txtCaltavelLatitude.ReadOnly = true;
            this.txtCaltavelLatitude.Size = new System.Drawing.Size(120, 20);
            this.txtCaltavelLatitude.TabIndex = 54;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(215, 64);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(48, 13);
            this.label9.TabIndex = 53;
            this.label9.Text = "Latitude:";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnGetADCData
            // 
            this.btnGetADCData.Location = new System.Drawing.Point(4, 135);
            this.btnGetADCData.Name = "btnGetADCData";
            this.btnGetADCData.Size = new System.Drawing.Size(120, 23);
            this.btnGetADCData.TabIndex = 75;
            this.btnGetADCData.Text = "Get ADC Data";
            this.btnGetADCData.UseVisualStyleBackColor = true;
            this.btnGetADCData.Click += new System.EventHandler(this.btnGetADCData_Click);
            // 
            // btnGetGPSData
            // 
            this.btnGetGPSData.Location = new System.Drawing.Point(130, 135);
            this.btnGetGPSData.Name = "btnGetGPSData";
            this.btnGetGPSData.Size = new System.Drawing.Size(120, 23);
            this.btnGetGPSData.TabIndex = 76;
            this.btnGetGPSData.Text = "Get GPS Data";
            this.btnGetGPSData.UseVisualStyleBackColor = true;
            this.btnGetGPSData.Click += new System.EventHandler(this.btnGetGPSData_Click);
            // 
            // btnGET_INSTANTANEOUS_ANGLES
            // 
            this.btnGET_INSTANTANEOUS_ANGLES.Location = new System.Drawing.Point(256, 135);
            this.btnGET_INSTANTANEOUS_ANGLES.Name = "btnGET_INSTANTANEOUS_ANGLES";
            this.btnGET_INSTANTANEOUS_ANGLES.Size = new System.Drawing.Size(120, 23);
            this.btnGET_INSTANTANEOUS_ANGLES.TabIndex = 77;
            this.btnGET_INSTANTANEOUS_ANGLES.Text = "Get Angles";
            this.btnGET_INSTANTANEOUS_ANGLES.UseVisualStyleBackColor = true;
            this.btnGET_INSTANTANEOUS_ANGLES.Click += new System.EventHandler(this.btnGET_INSTANTANEOUS_ANGLES_Click);
            // 
            // btnSetSN
            // 
            this.btnSetSN.Location = new System.Drawing.Point(477, 135);
            this.btnSetSN.Name = "btnSetSN";
            this.btnSetSN.Size = new System.Drawing.Size(120, 23);
            this.btnSetSN.TabIndex = 78;
            this.btnSetSN.Text = "Set Serial Number";
            this.btnSetSN.UseVisualStyleBackColor = true;
            this.btnSetSN.Click += new System.EventHandler(this.btnSetSN_Click);
            // 
            // btnGetRx0CN0
            // 
            this.btnGetRx0CN0.Location = new System.Drawing.Point(4, 164);
            this.btnGetRx0CN0.Name = "btnGetRx0CN0";
            this.btnGetRx0CN0.Size = new System.Drawing.Size(120, 23);
            this.btnGetRx0CN0.TabIndex = 79;
            this.btnGetRx0CN0.Text = "Get Rx0 CN0";
            this.btnGetRx0CN0.UseVisualStyleBackColor = true;
            this.btnGetRx0CN0.Click += new System.EventHandler(this.btnGetRx0CN0_Click);
            // 
            // btnGetRx0Az
            // 
            this.btnGetRx0Az.Location = new System.Drawing.Point(130, 164);
            this.btnGetRx0Az.Name = "btnGetRx0Az";
            this.btnGetRx0Az.Size = new System.Drawing.Size(120, 23);
            this.btnGetRx0Az.TabIndex = 80;
            this.btnGetRx0Az.Text = "Get Rx0 Azimuth";
            this.btnGetRx0Az.UseVisualStyleBackColor = true;
            this.btnGetRx0Az.Click += new System.EventHandler(this.btnGetRx0Az_Click);
            // 
            // btnGetRx0Elev
            // 
            this.btnGetRx0Elev.Location = new System.Drawing.Point(256, 164);
            this.btnGetRx0Elev.Name = "btnGetRx0Elev";
            this.btnGetRx0Elev.Size = new System.Drawing.Size(120, 23);
            this.btnGetRx0Elev.TabIndex = 81;
            this.btnGetRx0Elev.Text = "Get Rx0 Elevation";
            this.btnGetRx0Elev.UseVisualStyleBackColor = true;
            this.btnGetRx0Elev.Click += new System.EventHandler(this.btnGetRx0Elev_Click);
            // 
            // btnGetRx1CN0
            // 
            this.btnGetRx1CN0.Location = new System.Drawing.Point(4, 193);
            this.btnGetRx1CN0.Name = "btnGetRx1CN0";
            this.btnGetRx1CN0.Size = new System.Drawing.Size(120, 23);
            this.btnGetRx1CN0.TabIndex = 82;
            this.btnGetRx1CN0.Text = "Get Rx1 CN0";
            this.btnGetRx1CN0.UseVisualStyleBackColor = true;
            this.btnGetRx1CN0.Click += new System.EventHandler(this.btnGetRx1CN0_Click);
            // 
            // btnGetRx1Az
            // 
            this.btnGetRx1Az.Location = new System.Drawing.Point(130, 193);
            this.btnGetRx1Az.Name = "btnGetRx1Az";
            this.btnGetRx1Az.Size = new System.Drawing.Size(120, 23);
            this.btnGetRx1Az.TabIndex = 83;
            this.btnGetRx1Az.Text = "Get Rx1 Azimuth";
            this.btnGetRx1Az.UseVisualStyleBackColor = true;
            this.btnGetRx1Az.Click += new System.EventHandler(this.btnGetRx1Az_Click);
            // 
            // btnGetRx1Elev
            // 
            this.btnGetRx1Elev.Location = new System.Drawing.Point(256, 193);
            this.btnGetRx1Elev.Name = "btnGetRx1Elev";
            this.btnGetRx1Elev.Size = new System.Drawing.Size(120, 23);
            this.btnGetRx1Elev.TabIndex = 84;
            this.btnGetRx1Elev.Text = "Get Rx1 Elevation";
            this.btnGetRx1Elev.UseVisualStyleBackColor = true;
            this.btnGetRx1Elev.Click += new System.EventHandler(this.btnGetRx1Elev_Click);
            // 
            // btnReadBmInfo
            // 
            this.btnReadBmInfo.Location = new System.Drawing.Point(382, 164);
            this.btnReadBmInfo.Name = "btnReadBmInfo";
            this.btnReadBmInfo.Size = new System.Drawing.Size(120, 23);
            this.btnReadBmInfo.TabIndex = 85;
            this.btnReadBmInfo.Text = "Read BM Info";
            this.btnReadBmInfo.UseVisualStyleBackColor = true;
            this.btnReadBmInfo.Click += new System.EventHandler(this.btnReadBmInfo_Click);
            // 
            // uSubunitBM
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtCaltavelTilt);
            this.Controls.Add(this.label17);
            this.Controls.Add(this.txtCaltavelRoll);
            this.Controls.Add(this.label18);
            this.Controls.Add(this.txtCaltavelAzimuth);
            this.Controls.Add(this.label19);
            this.Controls.Add(this.txtCaltavelAltitudePrec);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.txtCaltavelLongtitudePrec);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.txtCaltavelLatitudePrec);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.txtCaltavelAltitude);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.txtCaltavelLongtitude);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.txtCaltavelLatitude);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.comboMode);
            this.Controls.Add(this.btnGetAllData);
            this.Controls.Add(this.btnSetMode);
            this.Controls.Add(this.btnGetADCData);
            this.Controls.Add(this.btnGetGPSData);
            this.Controls.Add(this.btnGET_INSTANTANEOUS_ANGLES);
            this.Controls.Add(this.btnSetSN);
            this.Controls.Add(this.btnGetRx0CN0);
            this.Controls.Add(this.btnGetRx0Az);
            this.Controls.Add(this.btnGetRx0Elev);
            this.Controls.Add(this.btnGetRx1CN0);
            this.Controls.Add(this.btnGetRx1Az);
            this.Controls.Add(this.btnGetRx1Elev);
            this.Controls.Add(this.btnReadBmInfo);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "uSubunitBM";
            this.Size = new System.Drawing.Size(600, 450);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
