/*
 * Shows one TMA subunit of a DUT and lets the user read and write its mode, gain, alarms and four
 * device-data fields by running named TMAScript commands through AisgTaskScript. Each button
 * handler ends in one of the Run overloads. A Run call disables the enclosing frmTool, stages
 * parameters on the subunit (TargetFieldNo) or the DUT (DeliveryParam), runs the command or
 * commands and validates the result. Its finally block then redraws every field from the subunit's
 * cached Information and re-enables the form. Parameters must be staged before Run, because the
 * script reads them from those shared objects, and each field setter follows its write with a read
 * so the box shows what the device now holds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SolleNix;
using SolleNix.Scripts;
using SolleNix.Tools;
using static SolleNix.AISG.Fields;
using SolleNix.AISG;

namespace SolleNix.UserControls
{
    /// <summary>
    /// Built for a single subunit number of a single DUT; all device state it shows comes from that
    /// subunit's Information after a script run.
    /// </summary>
    public class uSubunitTMA : UserControl
    {
        #region Initialize Coding Part
       
        /// <summary>
        /// Last TestResult from any Run; DisplayText copies its results text into txtMessage, so it
        /// is initialised before the constructor's first DisplayText call.
        /// </summary>
        TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
        /// <summary>
        /// Shared DUT whose DeliveryParam carries the payload bytes for the set commands.
        /// </summary>
        DUT _dut = null;
        private TextBox txtMessage;
        private TextBox txtGainRes;
        private Label label6;
        private TextBox txtType;
        private Label label5;
        private TextBox txtTxBand;
        private Label label4;
        private TextBox txtRxBand;
        private Label label3;
        private TextBox txtModel;
        private Label label2;
        private ComboBox comboMode;
        private Button btnGetMode;
        private Button btnSetMode;
        private Button btnGetGain;
        private Button btnSetGain;
        private Label label35;
        private TextBox txtMinGain;
        private Label label36;
        private Label label37;
        private TextBox txtMaxGain;
        private TextBox txtGain;
        private Label label39;
        private Button btnClearAlarm;
        private Button btnGetAlarm;
        private Button btnGetBaseStationID;
        private Button btnGetSectorID;
        private Button btnGetInstallID;
        private Button btnGetInstallDate;
        private Button btnSetBaseStationID;
        private TextBox txtBasestation;
        private Label label11;
        private Button btnSetSectorID;
        private Button btnSetInstallID;
        private Button btnSetInstallDate;
        private TextBox txtSectorID;
        private Label label1;
        private TextBox txtInstallDate;
        private Label label7;
        private TextBox txtInstallID;
        private Label label10;
        /// <summary>
        /// Key used on every _subunit access to find the subunit inside _dut.
        /// </summary>
        private string _subunitNr = string.Empty;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must come first because loadTmaMode and DisplayText write into
        /// controls it creates.
        /// </summary>
        public uSubunitTMA(DUT dut, string subunitNr)
        {
            InitializeComponent();
            _dut = dut;
            this._subunitNr = subunitNr;
            loadTmaMode();
            DisplayText();
        }
        /// <summary>
        /// Walks up the Parent chain from obj, or from this control when obj is null, until it
        /// meets a control whose exact type is frmTool, then toggles that whole form. If no such
        /// ancestor exists the walk reaches a null parent and nothing is disabled.
        /// </summary>
        void SetControlEnabled(bool enabled, Control obj = null)
        {
            Control parentControl = null;
            if (obj != null)
            {
                parentControl = obj.Parent;
                 
            }
            else
            {
                parentControl = this.Parent;
            }
            if (parentControl == null) return;

            if (parentControl.GetType() == typeof(frmTool))
            {
                ((frmTool)parentControl).Enabled = enabled;
                return;
            }
            SetControlEnabled(enabled, parentControl);
        }
        /// <summary>
        /// Looked up again through SharedScript on every access rather than stored, so DisplayText
        /// alone performs a dozen lookups.
        /// </summary>
        Subunit _subunit
        {
            get { return SharedScript.GetSubunitByNr(_dut, _subunitNr); }
        }
        /// <summary>
        /// Clears only direct children whose exact type is TextBox; comboMode keeps its text.
        /// </summary>
        void ClearText()
        {
            foreach (Control item in this.Controls)
            {
                if (item.GetType() == typeof(TextBox))
                {

                    ((TextBox)item).Clear();
                }
            }
        }
        /// <summary>
        /// Shows cached values only and sends nothing to the device. DoEvents lets the form repaint
        /// between commands run from the same handler, such as a set followed by its read-back.
        /// </summary>
        void DisplayText()
        {             
            this.txtModel.Text = _dut.Information.ProductType;
            this.txtType.Text = _subunit.Information.tmaInfo.TMASubunitType;
            this.txtRxBand.Text = _subunit.Information.tmaInfo.TMARxBand;
            this.txtTxBand.Text = _subunit.Information.tmaInfo.TMATxBand;
            this.txtMinGain.Text = string.Format("{0}", _subunit.Information.tmaInfo.MinGain);
            this.txtMaxGain.Text = string.Format("{0}", _subunit.Information.tmaInfo.MaxGain);
            this.txtGainRes.Text = string.Format("{0}", _subunit.Information.tmaInfo.GainRes);
            // Shows the enum name, the same text loadTmaMode put into the list.
            this.comboMode.Text = string.Format("{0}", _subunit.Information.tmaInfo.Mode);
            this.txtGain.Text = string.Format("{0}", _subunit.Information.tmaInfo.GainFigure);
            txtInstallDate.Text = _subunit.Information.tmaInfo.InstallDate;
            txtInstallID.Text = _subunit.Information.tmaInfo.InstallerID;
            txtSectorID.Text = _subunit.Information.tmaInfo.SectorID;
            txtBasestation.Text = _subunit.Information.tmaInfo.BaseStationID;
            this.txtMessage.Text = result.results;
            Application.DoEvents();
        }
        /// <summary>
        /// Fills the list with enum names; ConvertToTmaMode maps a chosen name back to its value.
        /// </summary>
        void loadTmaMode()
        {
            foreach (enumTMAMode item in Enum.GetValues(typeof(enumTMAMode)))
            {
                comboMode.Items.Add(item.ToString());
            }
        }
        /// <summary>
        /// Errors from the script or from ValidateResult are shown in a message box and not
        /// rethrown, so callers continue after a failed command. The finally block refreshes and
        /// re-enables even on failure.
        /// </summary>
        void Run(string command)
        {
            try
            {
                SetControlEnabled(false);
                result = AisgTaskScript.Run(typeof(TMAScript), command, _dut, _subunit.Information.SubunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisplayText();
                SetControlEnabled(true);
            }
        }
        /// <summary>
        /// TargetFieldNo and DeliveryParam stay set on the shared objects after this call returns.
        /// </summary>
        void Run(string command,  Fields.enumFieldNo fieldNo, byte[] DeliveryParam)
        {
            try
            {
                SetControlEnabled(false);
                _subunit.TargetFieldNo = fieldNo;
                _dut.DeliveryParam = DeliveryParam;
                result = AisgTaskScript.Run(typeof(TMAScript), command, _dut, _subunit.Information.SubunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisplayText();
                SetControlEnabled(true);
            }
        }
        /// <summary>
        /// Leaves DeliveryParam as last staged; used for reads that need only the field number.
        /// </summary>
        void Run(string command, Fields.enumFieldNo fieldNo)
        {
            try
            {
                SetControlEnabled(false);
                _subunit.TargetFieldNo = fieldNo;
                result = AisgTaskScript.Run(typeof(TMAScript), command, _dut, _subunit.Information.SubunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisplayText();
                SetControlEnabled(true);
            }
        }
        /// <summary>
        /// Starts from a fresh Pass result and merges each command's result into it, validating
        /// once after the loop. A failure reported in a result does not stop later commands; an
        /// exception thrown by a run skips the rest.
        /// </summary>
        void Run(string[] commands)
        {
            try
            {
                SetControlEnabled(false);
                result = new TestResult(TestResult.enumTestStatus.Pass);
                foreach (var command in commands)
                {
                    TestResult _result = AisgTaskScript.Run(typeof(TMAScript), command, _dut, _subunit.Information.SubunitNr);
                    result.UpdateResult(_result);
                }

                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisplayText();
                SetControlEnabled(true);
            }
        }
        #endregion
        #region TMABehaviour
        private void btnGetInstallDate_Click(object sender, EventArgs e)
        {
            Run(nameof(TMAScript.TMA_GET_DEVICE_DATA), Fields.enumFieldNo.enumInstallDate);
        }
        /// <summary>
        /// Run handles its own errors, so this catch mainly sees conversion failures from
        /// stringToFieldsBytes. The read-back runs even when the write failed. The text box limits
        /// input to 6 characters.
        /// </summary>
        private void btnSetInstallDate_Click(object sender, EventArgs e)
        {
            try
            {
                byte[] data = Utils.stringToFieldsBytes(Fields.enumFieldNo.enumInstallDate, txtInstallDate.Text);
                Run(nameof(TMAScript.TMA_SET_DEVICE_DATA), Fields.enumFieldNo.enumInstallDate, data);
                Run(nameof(TMAScript.TMA_GET_DEVICE_DATA), Fields.enumFieldNo.enumInstallDate);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        private void btnGetInstallID_Click(object sender, EventArgs e)
        {
            Run(nameof(TMAScript.TMA_GET_DEVICE_DATA), Fields.enumFieldNo.enumInstallerID);
        }
        /// <summary>
        /// Same set-then-read pattern for the installer ID, whose box allows 5 characters.
        /// </summary>
        private void btnSetInstallID_Click(object sender, EventArgs e)
        {
            try
            {
                byte[] data = Utils.stringToFieldsBytes(Fields.enumFieldNo.enumInstallerID, txtInstallID.Text);
                Run(nameof(TMAScript.TMA_SET_DEVICE_DATA), Fields.enumFieldNo.enumInstallerID, data);
                Run(nameof(TMAScript.TMA_GET_DEVICE_DATA), Fields.enumFieldNo.enumInstallerID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void btnGetSectorID_Click(object sender, EventArgs e)
        {
            Run(nameof(TMAScript.TMA_GET_DEVICE_DATA), Fields.enumFieldNo.enumSectorID);
        }
        /// <summary>
        /// Same set-then-read pattern; the sector ID box allows 32 characters.
        /// </summary>
        private void btnSetSectorID_Click(object sender, EventArgs e)
        {
            try
            {
                byte[] data = Utils.stringToFieldsBytes(Fields.enumFieldNo.enumSectorID, txtSectorID.Text);
                Run(nameof(TMAScript.TMA_SET_DEVICE_DATA), Fields.enumFieldNo.enumSectorID, data);
                Run(nameof(TMAScript.TMA_GET_DEVICE_DATA), Fields.enumFieldNo.enumSectorID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void btnGetBaseStationID_Click(object sender, EventArgs e)
        {
            Run(nameof(TMAScript.TMA_GET_DEVICE_DATA), Fields.enumFieldNo.enumBaseStationID);
        }
        /// <summary>
        /// Same set-then-read pattern; the base station box allows 32 characters.
        /// </summary>
        private void btnSetBaseStationID_Click(object sender, EventArgs e)
        {
            try
            {
                byte[] data = Utils.stringToFieldsBytes(Fields.enumFieldNo.enumBaseStationID, txtBasestation.Text);
                Run(nameof(TMAScript.TMA_SET_DEVICE_DATA), Fields.enumFieldNo.enumBaseStationID, data);
                Run(nameof(TMAScript.TMA_GET_DEVICE_DATA), Fields.enumFieldNo.enumBaseStationID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        private void btnGetMode_Click(object sender, EventArgs e)
        {
            Run(nameof(TMAScript.TMA_GET_MODE));
        }
        /// <summary>
        /// The mode's numeric value is sent as one byte through DeliveryParam, then read back in
        /// the same batch. Text matching no enum name becomes enumUnknown, and that byte is still
        /// sent.
        /// </summary>
        private void btnSetMode_Click(object sender, EventArgs e)
        {
            string mode = comboMode.Text;

            enumTMAMode _mode = ConvertToTmaMode(mode);
            _dut.DeliveryParam = new byte[] { (byte)_mode };
            Run(new string[] { nameof(TMAScript.TMA_SET_MODE), nameof(TMAScript.TMA_GET_MODE) });
        }
        /// <summary>
        /// Case-insensitive match on enum names, so "BYPASS"-style casing of a listed name still
        /// resolves.
        /// </summary>
        enumTMAMode  ConvertToTmaMode(string mode)
        {
            foreach (enumTMAMode item in Enum.GetValues(typeof(enumTMAMode)))
            {
                if (item.ToString().Equals(mode, StringComparison.OrdinalIgnoreCase)) return item;
            }

            return enumTMAMode.enumUnknown;
        }
        private void btnGetGain_Click(object sender, EventArgs e)
        {
            Run(nameof(TMAScript.TMA_GET_GAIN));
        }
        private void btnSetGain_Click(object sender, EventArgs e)
        {
            // Reads supported functions and mode first, so the checks below use values fresh from
            // the device rather than what was last displayed. That refresh rewrites txtGain, so the
            // typed gain is taken before it.
            string gain = txtGain.Text;
            Run(new string[] { nameof(TMAScript.TMA_GET_SUPPORTED_FUNCTIONS), nameof(TMAScript.TMA_GET_MODE) });
            // These checks read Information as refreshed by the batch above; if that batch failed
            // they see whatever was cached before.
            if (_subunit.Information.tmaInfo.Mode == enumTMAMode.enumBypass)
            {
                MessageBox.Show("TMA under Bypass Mode!");
                return;
            }

            if (_subunit.Information.tmaInfo.Mode == enumTMAMode.enumUnknown)
            {
                MessageBox.Show("Unkown TMA Mode!");
                return;
            }

            // Equal limits are treated as a device with no adjustable gain, and nothing is sent.
            if (_subunit.Information.tmaInfo.MinGain == _subunit.Information.tmaInfo.MaxGain)
            {
                MessageBox.Show("TMA is fixed Gain!");
                return;
            }

            // Gain is sent in quarter steps: "12.5" becomes 50.0 and byte 50; "12.3" becomes 49.2
            // and the byte cast truncates it to 49.
            double newGain = Convert.ToDouble(Convert.ToDouble(gain) * 4);
            _dut.DeliveryParam = new byte[] { (byte)(newGain) };
            Run(new string[] { nameof(TMAScript.TMA_SET_GAIN), nameof(TMAScript.TMA_GET_GAIN) });
        }
        private void btnGetAlarm_Click(object sender, EventArgs e)
        {
            // Reads the alarm status; the outcome shows through the results text in txtMessage.
            Run(nameof(TMAScript.TMA_GET_ALARM_STATUS));
        }
        private void btnClearAlarm_Click(object sender, EventArgs e)
        {
            // Clears alarms without re-reading them; press Get Alarms to see the new status.
            Run(nameof(TMAScript.TMA_CLEAR_ACTIVE_ALARMS));
        }

        #endregion

        #region Designer Code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and only the base
            // disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtMessage = new TextBox();
            this.txtGainRes = new TextBox();
            this.label6 = new Label();
            this.txtType = new TextBox();
            this.label5 = new Label();
            this.txtTxBand = new TextBox();
            this.label4 = new Label();
            this.txtRxBand = new TextBox();
            this.label3 = new Label();
            this.txtModel = new TextBox();
            this.label2 = new Label();
            this.comboMode = new ComboBox();
            this.btnGetMode = new Button();
            this.btnSetMode = new Button();
            this.btnGetGain = new Button();
            this.btnSetGain = new Button();
            this.label35 = new Label();
            this.txtMinGain = new TextBox();
            this.label36 = new Label();
            this.label37 = new Label();
            this.txtMaxGain = new TextBox();
            this.txtGain = new TextBox();
            this.label39 = new Label();
            this.btnClearAlarm = new Button();
            this.btnGetAlarm = new Button();
            this.btnGetBaseStationID = new Button();
            this.btnGetSectorID = new Button();
            this.btnGetInstallID = new Button();
            this.btnGetInstallDate = new Button();
            this.btnSetBaseStationID = new Button();
            this.txtBasestation = new TextBox();
            this.label11 = new Label();
            this.btnSetSectorID = new Button();
            this.btnSetInstallID = new Button();
            this.btnSetInstallDate = new Button();
            this.txtSectorID = new TextBox();
            this.label1 = new Label();
            this.txtInstallDate = new TextBox();
            this.label7 = new Label();
            this.txtInstallID = new TextBox();
            this.label10 = new Label();
            this.SuspendLayout();
            // 
            // txtMessage
            // 
            this.txtMessage.Dock = DockStyle.Bottom;
            this.txtMessage.Location = new System.Drawing.Point(0, 186);
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ScrollBars = ScrollBars.Both;
            this.txtMessage.Size = new System.Drawing.Size(600, 264);
            this.txtMessage.TabIndex = 54;
            // 
            // txtGainRes
            // 
            this.txtGainRes.Location = new System.Drawing.Point(390, 105);
            this.txtGainRes.Name = "txtGainRes";
            this.txtGainRes.ReadOnly = true;
            this.txtGainRes.Size = new System.Drawing.Size(200, 20);
            this.txtGainRes.TabIndex = 76;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(330, 108);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(54, 13);
            this.label6.TabIndex = 75;
            this.label6.Text = "Gain Res:";
            this.label6.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtType
            // 
            this.txtType.Location = new System.Drawing.Point(390, 3);
            this.txtType.Name = "txtType";
            this.txtType.ReadOnly = true;
            this.txtType.Size = new System.Drawing.Size(200, 20);
            this.txtType.TabIndex = 74;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(324, 6);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(60, 13);
            this.label5.TabIndex = 73;
            this.label5.Text = "TMA Type:";
            this.label5.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtTxBand
            // 
            this.txtTxBand.Location = new System.Drawing.Point(390, 29);
            this.txtTxBand.Name = "txtTxBand";
            this.txtTxBand.ReadOnly = true;
            this.txtTxBand.Size = new System.Drawing.Size(200, 20);
            this.txtTxBand.TabIndex = 72;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(332, 32);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(52, 13);
            this.label4.TabIndex = 71;
            this.label4.Text = "TX Band:";
            this.label4.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtRxBand
            // 
            this.txtRxBand.Location = new System.Drawing.Point(79, 29);
            this.txtRxBand.Name = "txtRxBand";
            this.txtRxBand.ReadOnly = true;
            this.txtRxBand.Size = new System.Drawing.Size(200, 20);
            this.txtRxBand.TabIndex = 70;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(20, 32);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 13);
            this.label3.TabIndex = 69;
            this.label3.Text = "RX Band:";
            this.label3.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtModel
            // 
            this.txtModel.Location = new System.Drawing.Point(79, 3);
            this.txtModel.Name = "txtModel";
            this.txtModel.ReadOnly = true;
            this.txtModel.Size = new System.Drawing.Size(200, 20);
            this.txtModel.TabIndex = 68;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 6);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 13);
            this.label2.TabIndex = 67;
            this.label2.Text = "TMA Model:";
            this.label2.TextAlign = ContentAlignment.MiddleRight;
            // 
            // comboMode
            // 
            this.comboMode.FormattingEnabled = true;
            this.comboMode.Location = new System.Drawing.Point(390, 159);
            this.comboMode.Name = "comboMode";
            this.comboMode.Size = new System.Drawing.Size(120, 21);
            this.comboMode.TabIndex = 66;
            // 
            // btnGetMode
            // 
            this.btnGetMode.Location = new System.Drawing.Point(511, 157);
            this.btnGetMode.Name = "btnGetMode";
            this.btnGetMode.Size = new System.Drawing.Size(40, 23);
            this.btnGetMode.TabIndex = 65;
            this.btnGetMode.Text = "Get";
            this.btnGetMode.UseVisualStyleBackColor = true;
            this.btnGetMode.Click += new System.EventHandler(this.btnGetMode_Click);
            // 
            // btnSetMode
            // 
            this.btnSetMode.Location = new System.Drawing.Point(550, 157);
            this.btnSetMode.Name = "btnSetMode";
            this.btnSetMode.Size = new System.Drawing.Size(40, 23);
            this.btnSetMode.TabIndex = 64;
            this.btnSetMode.Text = "Set";
            this.btnSetMode.UseVisualStyleBackColor = true;
            this.btnSetMode.Click += new System.EventHandler(this.btnSetMode_Click);
            // 
            // btnGetGain
            // 
            this.btnGetGain.Location = new System.Drawing.Point(511, 131);
            this.btnGetGain.Name = "btnGetGain";
            this.btnGetGain.Size = new System.Drawing.Size(40, 23);
            this.btnGetGain.TabIndex = 63;
            this.btnGetGain.Text = "Get";
            this.btnGetGain.UseVisualStyleBackColor = true;
            this.btnGetGain.Click += new System.EventHandler(this.btnGetGain_Click);
            // 
            // btnSetGain
            // 
            this.btnSetGain.Location = new System.Drawing.Point(550, 131);
            this.btnSetGain.Name = "btnSetGain";
            this.btnSetGain.Size = new System.Drawing.Size(40, 23);
            this.btnSetGain.TabIndex = 62;
            this.btnSetGain.Text = "Set";
            this.btnSetGain.UseVisualStyleBackColor = true;
            this.btnSetGain.Click += new System.EventHandler(this.btnSetGain_Click);
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(315, 136);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(69, 13);
            this.label35.TabIndex = 61;
            this.label35.Text = "Current Gain:";
            this.label35.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtMinGain
            // 
            this.txtMinGain.Location = new System.Drawing.Point(390, 55);
            this.txtMinGain.Name = "txtMinGain";
            this.txtMinGain.ReadOnly = true;
            this.txtMinGain.Size = new System.Drawing.Size(200, 20);
            this.txtMinGain.TabIndex = 56;
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(332, 58);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(52, 13);
            this.label36.TabIndex = 55;
            this.label36.Text = "Min Gain:";
            this.label36.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(329, 82);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(55, 13);
            this.label37.TabIndex = 57;
            this.label37.Text = "Max Gain:";
            this.label37.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtMaxGain
            // 
            this.txtMaxGain.Location = new System.Drawing.Point(390, 79);
            this.txtMaxGain.Name = "txtMaxGain";
            this.txtMaxGain.ReadOnly = true;
            this.txtMaxGain.Size = new System.Drawing.Size(200, 20);
            this.txtMaxGain.TabIndex = 58;
            // 
            // txtGain
            // 
            this.txtGain.Location = new System.Drawing.Point(390, 133);
            this.txtGain.Name = "txtGain";
            this.txtGain.Size = new System.Drawing.Size(120, 20);
            this.txtGain.TabIndex = 60;
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Location = new System.Drawing.Point(310, 162);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(74, 13);
            this.label39.TabIndex = 59;
            this.label39.Text = "Bypass Mode:";
            this.label39.TextAlign = ContentAlignment.MiddleRight;
            // 
            // btnClearAlarm
            // 
            this.btnClearAlarm.Location = new System.Drawing.Point(159, 157);
            this.btnClearAlarm.Name = "btnClearAlarm";
            this.btnClearAlarm.Size = new System.Drawing.Size(120, 23);
            this.btnClearAlarm.TabIndex = 83;
            this.btnClearAlarm.Text = "Clear Alarms";
            this.btnClearAlarm.UseVisualStyleBackColor = true;
            this.btnClearAlarm.Click += new System.EventHandler(this.btnClearAlarm_Click);
            // 
            // btnGetAlarm
            // 
            this.btnGetAlarm.Location = new System.Drawing.Point(33, 157);
            this.btnGetAlarm.Name = "btnGetAlarm";
            this.btnGetAlarm.Size = new System.Drawing.Size(120, 23);
            this.btnGetAlarm.TabIndex = 82;
            this.btnGetAlarm.Text = "Get Alarms";
            this.btnGetAlarm.UseVisualStyleBackColor = true;
            this.btnGetAlarm.Click += new System.EventHandler(this.btnGetAlarm_Click);
            // 
            // btnGetBaseStationID
            // 
            this.btnGetBaseStationID.Location = new System.Drawing.Point(200, 131);
            this.btnGetBaseStationID.Name = "btnGetBaseStationID";
            this.btnGetBaseStationID.Size = new System.Drawing.Size(40, 23);
            this.btnGetBaseStationID.TabIndex = 139;
            this.btnGetBaseStationID.Text = "Get";
            this.btnGetBaseStationID.UseVisualStyleBackColor = true;
            this.btnGetBaseStationID.Click += new System.EventHandler(this.btnGetBaseStationID_Click);
            // 
            // btnGetSectorID
            // 
            this.btnGetSectorID.Location = new System.Drawing.Point(200, 105);
            this.btnGetSectorID.Name = "btnGetSectorID";
            this.btnGetSectorID.Size = new System.Drawing.Size(40, 23);
            this.btnGetSectorID.TabIndex = 138;
            this.btnGetSectorID.Text = "Get";
            this.btnGetSectorID.UseVisualStyleBackColor = true;
            this.btnGetSectorID.Click += new System.EventHandler(this.btnGetSectorID_Click);
            // 
            // btnGetInstallID
            // 
            this.btnGetInstallID.Location = new System.Drawing.Point(200, 79);
            this.btnGetInstallID.Name = "btnGetInstallID";
            this.btnGetInstallID.Size = new System.Drawing.Size(40, 23);
            this.btnGetInstallID.TabIndex = 137;
            this.btnGetInstallID.Text = "Get";
            this.btnGetInstallID.UseVisualStyleBackColor = true;
            this.btnGetInstallID.Click += new System.EventHandler(this.btnGetInstallID_Click);
            // 
            // btnGetInstallDate
            // 
            this.btnGetInstallDate.Location = new System.Drawing.Point(200, 53);
            this.btnGetInstallDate.Name = "btnGetInstallDate";
            this.btnGetInstallDate.Size = new System.Drawing.Size(40, 23);
            this.btnGetInstallDate.TabIndex = 136;
            this.btnGetInstallDate.Text = "Get";
            this.btnGetInstallDate.UseVisualStyleBackColor = true;
            this.btnGetInstallDate.Click += new System.EventHandler(this.btnGetInstallDate_Click);
            // 
            // btnSetBaseStationID
            // 
            this.btnSetBaseStationID.Location = new System.Drawing.Point(239, 131);
            this.btnSetBaseStationID.Name = "btnSetBaseStationID";
            this.btnSetBaseStationID.Size = new System.Drawing.Size(40, 23);
            this.btnSetBaseStationID.TabIndex = 135;
            this.btnSetBaseStationID.Text = "Set";
            this.btnSetBaseStationID.UseVisualStyleBackColor = true;
            this.btnSetBaseStationID.Click += new System.EventHandler(this.btnSetBaseStationID_Click);
            // 
            // txtBasestation
            // 
            this.txtBasestation.Location = new System.Drawing.Point(79, 133);
            this.txtBasestation.MaxLength = 32;
            this.txtBasestation.Name = "txtBasestation";
            this.txtBasestation.Size = new System.Drawing.Size(120, 20);
            this.txtBasestation.TabIndex = 134;
            this.txtBasestation.TextAlign = HorizontalAlignment.Center;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(3, 136);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(70, 13);
            this.label11.TabIndex = 133;
            this.label11.Text = "Base Station:";
            // 
            // btnSetSectorID
            // 
            this.btnSetSectorID.Location = new System.Drawing.Point(239, 105);
            this.btnSetSectorID.Name = "btnSetSectorID";
            this.btnSetSectorID.Size = new System.Drawing.Size(40, 23);
            this.btnSetSectorID.TabIndex = 132;
            this.btnSetSectorID.Text = "Set";
            this.btnSetSectorID.UseVisualStyleBackColor = true;
            this.btnSetSectorID.Click += new System.EventHandler(this.btnSetSectorID_Click);
            // 
            // btnSetInstallID
            // 
            this.btnSetInstallID.Location = new System.Drawing.Point(239, 79);
            this.btnSetInstallID.Name = "btnSetInstallID";
            this.btnSetInstallID.Size = new System.Drawing.Size(40, 23);
            this.btnSetInstallID.TabIndex = 131;
            this.btnSetInstallID.Text = "Set";
            this.btnSetInstallID.UseVisualStyleBackColor = true;
            this.btnSetInstallID.Click += new System.EventHandler(this.btnSetInstallID_Click);
            // 
            // btnSetInstallDate
            // 
            this.btnSetInstallDate.Location = new System.Drawing.Point(239, 53);
            this.btnSetInstallDate.Name = "btnSetInstallDate";
            this.btnSetInstallDate.Size = new System.Drawing.Size(40, 23);
            this.btnSetInstallDate.TabIndex = 130;
            this.btnSetInstallDate.Text = "Set";
            this.btnSetInstallDate.UseVisualStyleBackColor = true;
            this.btnSetInstallDate.Click += new System.EventHandler(this.btnSetInstallDate_Click);
            // 
            // txtSectorID
            // 
            this.txtSectorID.Location = new System.Drawing.Point(79, 107);
            this.txtSectorID.MaxLength = 32;
            this.txtSectorID.Name = "txtSectorID";
            this.txtSectorID.Size = new System.Drawing.Size(120, 20);
            this.txtSectorID.TabIndex = 129;
            this.txtSectorID.TextAlign = HorizontalAlignment.Center;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 110);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 13);
            this.label1.TabIndex = 128;
            this.label1.Text = "Sector ID:";
            // 
            // txtInstallDate
            // 
            this.txtInstallDate.Location = new System.Drawing.Point(79, 55);
            this.txtInstallDate.MaxLength = 6;
            this.txtInstallDate.Name = "txtInstallDate";
            this.txtInstallDate.Size = new System.Drawing.Size(120, 20);
            this.txtInstallDate.TabIndex = 127;
            this.txtInstallDate.TextAlign = HorizontalAlignment.Center;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(10, 58);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(63, 13);
            this.label7.TabIndex = 126;
            this.label7.Text = "Install Date:";
            // 
            // txtInstallID
            // 
            this.txtInstallID.Location = new System.Drawing.Point(79, 81);
            this.txtInstallID.MaxLength = 5;
            this.txtInstallID.Name = "txtInstallID";
            this.txtInstallID.Size = new System.Drawing.Size(120, 20);
            this.txtInstallID.TabIndex = 125;
            this.txtInstallID.TextAlign = HorizontalAlignment.Center;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(22, 84);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(51, 13);
            this.label10.TabIndex = 124;
            this.label10.Text = "Install ID:";
            // 
            // uSubunitTMA
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnGetBaseStationID);
            this.Controls.Add(this.btnGetSectorID);
            this.Controls.Add(this.btnGetInstallID);
            this.Controls.Add(this.btnGetInstallDate);
            this.Controls.Add(this.btnSetBaseStationID);
            this.Controls.Add(this.txtBasestation);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.btnSetSectorID);
            this.Controls.Add(this.btnSetInstallID);
            this.Controls.Add(this.btnSetInstallDate);
            this.Controls.Add(this.txtSectorID);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtInstallDate);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtInstallID);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.btnClearAlarm);
            this.Controls.Add(this.btnGetAlarm);
            this.Controls.Add(this.txtGainRes);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtType);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtTxBand);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtRxBand);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtModel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboMode);
            this.Controls.Add(this.btnGetMode);
            this.Controls.Add(this.btnSetMode);
            this.Controls.Add(this.btnGetGain);
            this.Controls.Add(this.btnSetGain);
            this.Controls.Add(this.label35);
            this.Controls.Add(this.txtMinGain);
            this.Controls.Add(this.label36);
            this.Controls.Add(this.label37);
            this.Controls.Add(this.txtMaxGain);
            this.Controls.Add(this.txtGain);
            this.Controls.Add(this.label39);
            this.Controls.Add(this.txtMessage);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "uSubunitTMA";
            this.Size = new System.Drawing.Size(600, 450);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }

}
