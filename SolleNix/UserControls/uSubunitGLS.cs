/*
 * A WinForms panel that shows and edits GLS values (altitude, latitude, longitude and their
 * precisions) for one subunit of a DUT. Each button sends a named command through
 * AisgTaskScript.Run with GLSScript and stores the returned TestResult in a shared field. It then
 * refreshes the textboxes from the subunit's glsInfo and the result text. The set buttons first
 * pack the typed value into _dut.DeliveryParam as little-endian bytes, then send the set command
 * followed by the matching get command, so the fields show what the device reports afterwards.
 * While a command runs, the enclosing frmTool is disabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static SolleNix.Utils;
using SolleNix.Scripts;
using SolleNix.Tools;

namespace SolleNix.UserControls
{
    public class uSubunitGLS : UserControl
    {
        private TextBox txtASDMessage;
        private Button btnGLSGetAltitude;
        private Button btnGLSGetCoordinate;
        private TextBox txtGLSAltitudePres;
        private TextBox txtGLSLatitude;
        private Label label17;
        private TextBox txtGLSLongtitudePres;
        private TextBox txtGLSLatitudePres;
        private Label label19;
        private Label label16;
        private Label label15;
        private TextBox txtGLSLongtitude;
        private TextBox txtGLSAltitude;
        private Button btnSetAltitude;
        private Button btnSetCoordinate;
        private Button btnClearAlarm;
        private Button btnGetAlarm;

        private DUT _dut = null;
        private string _subunitNr = string.Empty;
        /// <summary>
        /// Starts as a Pass result so the first DisplayText call in the constructor has result text
        /// to show; each Run replaces it.
        /// </summary>
        private TestResult result = new TestResult(TestResult.enumTestStatus.Pass);

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        public uSubunitGLS(DUT dut, string subunitNr)
        {
            InitializeComponent();
            _dut = dut;
            _subunitNr = subunitNr;
            DisplayText();
        }

        /// <summary>
        /// Looked up again through SharedScript on every access instead of being cached, so each
        /// read reflects the current state of the DUT for this subunit number.
        /// </summary>
        Subunit _subunit
        {
            get
            {
                return SharedScript.GetSubunitByNr(_dut, _subunitNr);
            }
        }

        /// <summary>
        /// Walks up the Parent chain recursively until it finds a frmTool and toggles that form. If
        /// the chain ends first, it returns with nothing changed. The check is an exact type match,
        /// so a class derived from frmTool is not matched.
        /// </summary>
        private void SetControlEnabled(bool enabled, Control obj = null)
        {
            Control pare_ctrl = null;
            if (obj != null)
            {
                pare_ctrl = obj.Parent;
            }
            else
            {
                pare_ctrl = this.Parent;
            }

            if (pare_ctrl == null) return;
            if (pare_ctrl.GetType() == typeof(frmTool))
            {
                ((frmTool)pare_ctrl).Enabled = enabled;
            }
            else
            {
                SetControlEnabled(enabled, pare_ctrl);
            }
        }

        /// <summary>
        /// Only direct children of this control are checked, and only controls whose type is
        /// exactly TextBox are cleared.
        /// </summary>
        private void ClearText()
        {
            foreach(object obj in this.Controls)
            {
                if(obj.GetType() == typeof(TextBox))
                {
                    ((TextBox)obj).Clear();
                }
            }
        }

        void DisplayText()
        {
            txtGLSAltitude.Text = _subunit.Information.glsInfo.Altitude.ToString();
            txtGLSAltitudePres.Text = _subunit.Information.glsInfo.AltitudePrecision.ToString();
            txtGLSLatitude.Text = _subunit.Information.glsInfo.Latitude.ToString();
            txtGLSLatitudePres.Text = _subunit.Information.glsInfo.LatitudePrecision.ToString();
            txtGLSLongtitude.Text = _subunit.Information.glsInfo.Longitude.ToString();
            txtGLSLongtitudePres.Text = _subunit.Information.glsInfo.LongitudePrecision.ToString();
            txtASDMessage.Text = result.results;
        }

        /// <summary>
        /// Any exception is shown in a message box. The finally block still refreshes the display
        /// and re-enables the form, so the UI is never left disabled after a failure.
        /// </summary>
        void Run(string command)
        {
            try
            {
                SetControlEnabled(false);
                result = AisgTaskScript.Run(typeof(GLSScript), command, _dut, _subunit.Information.SubunitNr);
                ValidateResult(result);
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
        /// Each command's result is merged into a fresh Pass result through UpdateResult. An
        /// exception skips the remaining commands, and the partly merged result is still displayed.
        /// </summary>
        void Run(string[] commands)
        {
            try
            {
                SetControlEnabled(false);
                result = new TestResult(TestResult.enumTestStatus.Pass);
                foreach (string cmd in commands)
                {
                    TestResult result1 = AisgTaskScript.Run(typeof(GLSScript), cmd, _dut, _subunit.Information.SubunitNr);
                    result.UpdateResult(result1);
                }
                ValidateResult(result);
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

        private void btnGLSGetCoordinate_Click(object sender, EventArgs e)
        {
            Run("GLS_GET_COORDINATE");
        }

        private void btnGLSGetAltitude_Click(object sender, EventArgs e)
        {
            Run("GLS_GET_ALTITUDE");
        }

        private void btnSetCoordinate_Click(object sender, EventArgs e)
        {
            try
            {
                // Degrees are scaled to millionths and rounded by Convert.ToInt32, so 12.345678
                // becomes 12345678. Text that is not a number, or a value outside the Int32 range,
                // throws and is caught below.
                Int32 lat = Convert.ToInt32(Convert.ToDecimal(txtGLSLatitude.Text) * 1000000);
                Int32 log = Convert.ToInt32(Convert.ToDecimal(txtGLSLongtitude.Text) * 1000000);
                // Latitude fills bytes 0 to 3 and longitude fills bytes 4 to 7, lowest byte first.
                // For example, 12345678 is 0x00BC614E and is stored as 4E 61 BC 00.
                _dut.DeliveryParam = new byte[8] {
                    (byte) (lat & 0xFF),
                        (byte)((lat >> 8) & 0xFF),
                        (byte)((lat >> 16) & 0xFF),
                        (byte)((lat >> 24) & 0xFF),
                        (byte)((log >> 0) & 0xFF),
                        (byte)((log >> 8) & 0xFF),
                        (byte)((log >> 16) & 0xFF),
                        (byte)((log >> 24) & 0xFF)};
                Run("GLS_SET_COORDINATE");
                // Run catches its own exceptions, so this read-back still happens if the set
                // command fails.
                Run("GLS_GET_COORDINATE");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnSetAltitude_Click(object sender, EventArgs e)
        {
            try
            {
                // Altitude is sent in tenths, so 123.4 becomes 1234 (0x04D2) and is stored as D2
                // 04. A value outside the Int16 range, such as anything above 3276.7, throws and
                // is caught below.
                Int16 sh = Convert.ToInt16(Convert.ToDecimal(txtGLSAltitude.Text) * 10);
                _dut.DeliveryParam = new byte[2] { (byte)(sh & 0xFF), (byte)((sh >> 0x8) & 0xff) };
                Run("GLS_SET_ALTITUDE");
                Run("GLS_GET_ALTITUDE");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void uSubunitGLS_Load(object sender, EventArgs e)
        {

        }

        private void btnGetAlarm_Click(object sender, EventArgs e)
        {
            Run("GLS_GET_ALARM_STATUS");
        }

        private void btnClearAlarm_Click(object sender, EventArgs e)
        {
            Run("GLS_CLEAR_ACTIVE_ALARMS");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.txtASDMessage = new TextBox();
            this.btnGLSGetAltitude = new Button();
            this.btnGLSGetCoordinate = new Button();
            this.txtGLSAltitudePres = new TextBox();
            this.txtGLSLatitude = new TextBox();
            this.label17 = new Label();
            this.txtGLSLongtitudePres = new TextBox();
            this.txtGLSLatitudePres = new TextBox();
            this.label19 = new Label();
            this.label16 = new Label();
            this.label15 = new Label();
            this.txtGLSLongtitude = new TextBox();
            this.txtGLSAltitude = new TextBox();
            this.btnSetAltitude = new Button();
            this.btnSetCoordinate = new Button();
            this.btnClearAlarm = new Button();
            this.btnGetAlarm = new Button();
            this.SuspendLayout();
            // 
            // txtASDMessage
            // 
            this.txtASDMessage.Dock = DockStyle.Bottom;
            this.txtASDMessage.Location = new Point(0, 169);
            this.txtASDMessage.Multiline = true;
            this.txtASDMessage.Name = "txtASDMessage";
            this.txtASDMessage.ScrollBars = ScrollBars.Both;
            this.txtASDMessage.Size = new Size(600, 281);
            this.txtASDMessage.TabIndex = 54;
            // 
            // btnGLSGetAltitude
            // 
            this.btnGLSGetAltitude.Location = new Point(383, 78);
            this.btnGLSGetAltitude.Name = "btnGLSGetAltitude";
            this.btnGLSGetAltitude.Size = new Size(101, 23);
            this.btnGLSGetAltitude.TabIndex = 57;
            this.btnGLSGetAltitude.Text = "Get Altitude";
            this.btnGLSGetAltitude.UseVisualStyleBackColor = true;
            this.btnGLSGetAltitude.Click += new EventHandler(this.btnGLSGetAltitude_Click);
            // 
            // btnGLSGetCoordinate
            // 
            this.btnGLSGetCoordinate.Location = new Point(383, 28);
            this.btnGLSGetCoordinate.Name = "btnGLSGetCoordinate";
            this.btnGLSGetCoordinate.Size = new Size(101, 46);
            this.btnGLSGetCoordinate.TabIndex = 56;
            this.btnGLSGetCoordinate.Text = "Get Coordinate";
            this.btnGLSGetCoordinate.UseVisualStyleBackColor = true;
            this.btnGLSGetCoordinate.Click += new EventHandler(this.btnGLSGetCoordinate_Click);
            // 
            // txtGLSAltitudePres
            // 
            this.txtGLSAltitudePres.Location = new Point(229, 80);
            this.txtGLSAltitudePres.Name = "txtGLSAltitudePres";
            this.txtGLSAltitudePres.ReadOnly = true;
            this.txtGLSAltitudePres.Size = new Size(140, 20);
            this.txtGLSAltitudePres.TabIndex = 67;
            // 
            // txtGLSLatitude
            // 
            this.txtGLSLatitude.Location = new Point(83, 28);
            this.txtGLSLatitude.Name = "txtGLSLatitude";
            this.txtGLSLatitude.Size = new Size(140, 20);
            this.txtGLSLatitude.TabIndex = 59;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new Point(17, 57);
            this.label17.Name = "label17";
            this.label17.Size = new Size(60, 13);
            this.label17.TabIndex = 60;
            this.label17.Text = "Longtitude:";
            this.label17.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtGLSLongtitudePres
            // 
            this.txtGLSLongtitudePres.Location = new Point(229, 54);
            this.txtGLSLongtitudePres.Name = "txtGLSLongtitudePres";
            this.txtGLSLongtitudePres.ReadOnly = true;
            this.txtGLSLongtitudePres.Size = new Size(140, 20);
            this.txtGLSLongtitudePres.TabIndex = 64;
            // 
            // txtGLSLatitudePres
            // 
            this.txtGLSLatitudePres.Location = new Point(229, 28);
            this.txtGLSLatitudePres.Name = "txtGLSLatitudePres";
            this.txtGLSLatitudePres.ReadOnly = true;
            this.txtGLSLatitudePres.Size = new Size(140, 20);
            this.txtGLSLatitudePres.TabIndex = 66;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new Point(32, 83);
            this.label19.Name = "label19";
            this.label19.Size = new Size(45, 13);
            this.label19.TabIndex = 62;
            this.label19.Text = "Altitude:";
            this.label19.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new Point(29, 31);
            this.label16.Name = "label16";
            this.label16.Size = new Size(48, 13);
            this.label16.TabIndex = 58;
            this.label16.Text = "Latitude:";
            this.label16.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new Point(226, 12);
            this.label15.Name = "label15";
            this.label15.Size = new Size(50, 13);
            this.label15.TabIndex = 65;
            this.label15.Text = "Precision";
            this.label15.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtGLSLongtitude
            // 
            this.txtGLSLongtitude.Location = new Point(83, 54);
            this.txtGLSLongtitude.Name = "txtGLSLongtitude";
            this.txtGLSLongtitude.Size = new Size(140, 20);
            this.txtGLSLongtitude.TabIndex = 61;
            // 
            // txtGLSAltitude
            // 
            this.txtGLSAltitude.Location = new Point(83, 80);
            this.txtGLSAltitude.Name = "txtGLSAltitude";
            this.txtGLSAltitude.Size = new Size(140, 20);
            this.txtGLSAltitude.TabIndex = 63;
            // 
            // btnSetAltitude
            // 
            this.btnSetAltitude.Location = new Point(490, 78);
            this.btnSetAltitude.Name = "btnSetAltitude";
            this.btnSetAltitude.Size = new Size(101, 23);
            this.btnSetAltitude.TabIndex = 69;
            this.btnSetAltitude.Text = "Set Altitude";
            this.btnSetAltitude.UseVisualStyleBackColor = true;
            this.btnSetAltitude.Click += new EventHandler(this.btnSetAltitude_Click);
            // 
            // btnSetCoordinate
            // 
            this.btnSetCoordinate.Location = new Point(490, 28);
            this.btnSetCoordinate.Name = "btnSetCoordinate";
            this.btnSetCoordinate.Size = new Size(101, 46);
            this.btnSetCoordinate.TabIndex = 68;
            this.btnSetCoordinate.Text = "Set Coordinate";
            this.btnSetCoordinate.UseVisualStyleBackColor = true;
            this.btnSetCoordinate.Click += new EventHandler(this.btnSetCoordinate_Click);
            // 
            // btnClearAlarm
            // 
            this.btnClearAlarm.Location = new Point(490, 123);
            this.btnClearAlarm.Name = "btnClearAlarm";
            this.btnClearAlarm.Size = new Size(101, 23);
            this.btnClearAlarm.TabIndex = 81;
            this.btnClearAlarm.Text = "Clear Alarms";
            this.btnClearAlarm.UseVisualStyleBackColor = true;
            this.btnClearAlarm.Click += new EventHandler(this.btnClearAlarm_Click);
            // 
            // btnGetAlarm
            // 
            this.btnGetAlarm.Location = new Point(383, 123);
            this.btnGetAlarm.Name = "btnGetAlarm";
            this.btnGetAlarm.Size = new Size(101, 23);
            this.btnGetAlarm.TabIndex = 80;
            this.btnGetAlarm.Text = "Get Alarms";
            this.btnGetAlarm.UseVisualStyleBackColor = true;
            this.btnGetAlarm.Click += new EventHandler(this.btnGetAlarm_Click);
            // 
            // uSubunitGLS
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnClearAlarm);
            this.Controls.Add(this.btnGetAlarm);
            this.Controls.Add(this.btnSetAltitude);
            this.Controls.Add(this.btnSetCoordinate);
            this.Controls.Add(this.txtGLSAltitudePres);
            this.Controls.Add(this.txtGLSLatitude);
            this.Controls.Add(this.label17);
            this.Controls.Add(this.txtGLSLongtitudePres);
            this.Controls.Add(this.txtGLSLatitudePres);
            this.Controls.Add(this.label19);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.txtGLSLongtitude);
            this.Controls.Add(this.txtGLSAltitude);
            this.Controls.Add(this.btnGLSGetAltitude);
            this.Controls.Add(this.btnGLSGetCoordinate);
            this.Controls.Add(this.txtASDMessage);
            this.Margin = new Padding(0);
            this.Name = "uSubunitGLS";
            this.Size = new Size(600, 450);
            this.Load += new EventHandler(this.uSubunitGLS_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
