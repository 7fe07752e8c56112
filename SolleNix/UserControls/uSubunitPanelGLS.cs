/*
 * A WinForms panel that shows the latitude, longitude and altitude, each with its precision, and
 * the alarm text for one subunit of a DUT, and lets the user fetch or clear these values. Each
 * action runs the same way: it disables an ancestor container, runs one named GLSScript command
 * through AisgTaskScript, and checks the result with Utils.ValidateResult. It then redraws the
 * fields from the subunit's Information and re-enables the container. Exceptions never leave the
 * handlers; their message is stored in errMsg and appended to the alarm box when the panel
 * redraws.
 */
using SolleNix.Scripts;
using System;
using System.Windows.Forms;

namespace SolleNix.UserControls
{
    public class uSubunitPanelGLS : UserControl
    {
        /// <summary>
        /// Together with _subunitNr, this DUT identifies the subunit that every read and command
        /// targets.
        /// </summary>
        private DUT _dut;
        #region Declaration
        private string _subunitNr = string.Empty;
        /// <summary>
        /// Holds the last exception message from an action. It is cleared whenever controls are
        /// disabled at the start of an action and appended to txtAlarm by DisplayText.
        /// </summary>
        private string errMsg = string.Empty;
        public bool polling = false;
        private string _recordFile = string.Empty;
        private string _recordBMFile = string.Empty;
        /// <summary>
        /// Decides whether CreateLogFile also creates the BM log file stored in _recordBMFile.
        /// </summary>
        bool _isBm = false;
        private TextBox txtGLSAltitudePres;
        private TextBox txtGLSLatitudePres;
        private Label label15;
        private TextBox txtGLSLatitude;
        private Label label16;
        private TextBox txtGLSLongtitudePres;
        private Label label17;
        private TextBox txtGLSLongtitude;
        private TextBox txtGLSAltitude;
        private Label label19;
        private TextBox txtAlarm;
        private Button btnClearAlarm;
        private Button btnGetAlarm;
        private Button btnGetCoordinate;
        private Button btnGetAltitude;
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Properties
        /// <summary>
        /// Nothing is cached: each access calls SharedScript.GetSubunitByNr again, so DisplayText
        /// makes one lookup per field it reads.
        /// </summary>
        Subunit _subunit
        {
            get
            {
                return SharedScript.GetSubunitByNr(_dut, _subunitNr);
            }
        }
        #endregion

        #region Fuctions
        public uSubunitPanelGLS(DUT dut, string subunitNr)
        {
            InitializeComponent();
            _dut = dut;
            _subunitNr = subunitNr;
            // The match ignores case, so a product type of "beam_master" also sets _isBm.
            _isBm = _dut.Information.ProductType.Equals("BEAM_MASTER", System.StringComparison.OrdinalIgnoreCase);
        }

        private void ClearText()
        {
            // Only the panel's direct children are visited, and the type test is exact, so
            // subclasses of TextBox or ComboBox are skipped. Labels and buttons keep their text.
            foreach (var control in Controls)
            {
                if (control.GetType() == typeof(TextBox))
                {
                    ((TextBox)control).Clear();
                }
                else if (control.GetType() == typeof(ComboBox))
                {
                    ((ComboBox)control).Text = string.Empty;
                }
            }
        }

        private void DisplayText(bool showAlarm = false)
        {
            // The alarm box is reset first so that it ends up holding only the optional alarm line
            // and the current error.
            txtAlarm.Text = string.Empty;

            txtGLSLatitude.Text = _subunit.Information.glsInfo.Latitude.ToString();
            txtGLSAltitude.Text = _subunit.Information.glsInfo.Altitude.ToString();
            txtGLSLongtitude.Text = _subunit.Information.glsInfo.Longitude.ToString();
            txtGLSAltitudePres.Text = _subunit.Information.glsInfo.AltitudePrecision.ToString();
            txtGLSLatitudePres.Text = _subunit.Information.glsInfo.LatitudePrecision.ToString();
            txtGLSLongtitudePres.Text = _subunit.Information.glsInfo.LongitudePrecision.ToString();

            // Only the two alarm buttons pass true. The trailing CRLF puts any errMsg on the
            // following line.
            if (showAlarm)
                txtAlarm.Text = _subunit.Information.Alarm + "\r\n";

            if (!string.IsNullOrEmpty(errMsg))
                txtAlarm.Text += errMsg;

            // Processes pending window messages so the new text is painted before the calling
            // handler continues.
            Application.DoEvents();
        }

        private void SetControlEnabled(bool enabled)
        {
            // Requires the panel to sit at least four containers deep, since every Parent in the
            // chain is dereferenced. Disabling also clears errMsg, so each action starts with no
            // old error.
            this.Parent.Parent.Parent.Parent.Enabled = enabled;
            if (!enabled)
                errMsg = string.Empty;
        }

        private void uDevice_Load(object sender, EventArgs e)
        {
            DisplayText();
        }

        private void CreateLogFile()
        {
            _recordFile = Utils.CreateLogFile(_dut, _subunitNr);
            if(_isBm)
                _recordBMFile = Utils.CreateBmLogFile(_dut, _subunitNr);
        }

        /// <summary>
        /// Full refresh: the alarm is read twice, then coordinates, then altitude. The first
        /// failure skips the remaining reads and keeps its message. The finally block always
        /// redraws without the alarm line and re-enables the container.
        /// </summary>
        public void ReadData()
        {
            try
            {
                SetControlEnabled(false);

                ClearText();
                try
                {
                    GetAlarm();
                    GetAlarm();

                    GetCoordinate();
                    GetAltitude();
                }
                catch (Exception Ex)
                {
                    errMsg = Ex.Message;
                }
            }
            catch (Exception Ex)
            {
                errMsg = Ex.Message;
            }
            finally
            {
                DisplayText(false);
                SetControlEnabled(true);
            }
        }

        /// <summary>
        /// Runs the alarm-status command for this DUT and subunit. Any failure from the run or the
        /// validation is rethrown to the caller, which records it in errMsg.
        /// </summary>
        private void GetAlarm()
        {
            try
            {
                TestResult tsRes = AisgTaskScript.Run(typeof(GLSScript), "GLS_GET_ALARM_STATUS", _dut, _subunitNr);
                Utils.ValidateResult(tsRes);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        /// <summary>
        /// Same pattern as GetAlarm, but this runs the command that clears active alarms.
        /// </summary>
        private void ClearAlarm()
        {
            try
            {
                TestResult tsRes = AisgTaskScript.Run(typeof(GLSScript), "GLS_CLEAR_ACTIVE_ALARMS", _dut, _subunitNr);
                Utils.ValidateResult(tsRes);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        /// <summary>
        /// Same pattern, running the coordinate command. The panel then shows the subunit's stored
        /// latitude and longitude values.
        /// </summary>
        private void GetCoordinate()
        {
            try
            {
                TestResult tsRes = AisgTaskScript.Run(typeof(GLSScript), "GLS_GET_COORDINATE", _dut, _subunitNr);
                Utils.ValidateResult(tsRes);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        /// <summary>
        /// Same pattern, running the altitude command.
        /// </summary>
        private void GetAltitude()
        {
            try
            {
                TestResult tsRes = AisgTaskScript.Run(typeof(GLSScript), "GLS_GET_ALTITUDE", _dut, _subunitNr);
                Utils.ValidateResult(tsRes);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        #endregion
        #region Button Event
        /// <summary>
        /// Redraws with showAlarm set to true, so the subunit's Alarm text appears even when the
        /// command failed, followed by any error.
        /// </summary>
        private void btnGetAlarm_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);

                GetAlarm();
            }
            catch (Exception Ex)
            {
                errMsg = Ex.Message;
            }
            finally
            {
                DisplayText(true);
                SetControlEnabled(true);
            }
        }

        /// <summary>
        /// Also redraws with the alarm line, so the user sees the alarm state that the subunit
        /// holds after the clear attempt.
        /// </summary>
        private void btnClearAlarm_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);

                ClearAlarm();
            }
            catch (Exception Ex)
            {
                errMsg = Ex.Message;
            }
            finally
            {
                DisplayText(true);
                SetControlEnabled(true);
            }
        }

        private void btnGetCoordinate_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);

                GetCoordinate();
            }
            catch (Exception Ex)
            {
                errMsg = Ex.Message;
            }
            finally
            {
                // The default argument is false, so only coordinate values and any error are
                // shown, and the alarm box is emptied.
                DisplayText();
                SetControlEnabled(true);
            }
        }

        private void btnGetAltitude_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);

                GetAltitude();
            }
            catch (Exception Ex)
            {
                errMsg = Ex.Message;
            }
            finally
            {
                // Like the coordinate button, this redraws without the alarm line.
                DisplayText();
                SetControlEnabled(true);
            }
        }
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is only disposed when disposing is true and it is non-null.
            // InitializeComponent here never assigns it, so it remains null.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtAlarm = new System.Windows.Forms.TextBox();
            this.txtGLSAltitudePres = new System.Windows.Forms.TextBox();
            this.txtGLSLatitude = new System.Windows.Forms.TextBox();
            this.txtGLSLatitudePres = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.txtGLSAltitude = new System.Windows.Forms.TextBox();
            this.txtGLSLongtitude = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.txtGLSLongtitudePres = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.btnClearAlarm = new System.Windows.Forms.Button();
            this.btnGetAlarm = new System.Windows.Forms.Button();
            this.btnGetCoordinate = new System.Windows.Forms.Button();
            this.btnGetAltitude = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtAlarm
            // 
            this.txtAlarm.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtAlarm.Location = new System.Drawing.Point(0, 159);
            this.txtAlarm.Multiline = true;
            this.txtAlarm.Name = "txtAlarm";
            this.txtAlarm.ReadOnly = true;
            this.txtAlarm.Size = new System.Drawing.Size(360, 41);
            this.txtAlarm.TabIndex = 32;
            // 
            // txtGLSAltitudePres
            // 
            this.txtGLSAltitudePres.Location = new System.Drawing.Point(164, 78);
            this.txtGLSAltitudePres.Name = "txtGLSAltitudePres";
            this.txtGLSAltitudePres.ReadOnly = true;
            this.txtGLSAltitudePres.Size = new System.Drawing.Size(90, 20);
            this.txtGLSAltitudePres.TabIndex = 29;
            // 
            // txtGLSLatitude
            // 
            this.txtGLSLatitude.Location = new System.Drawing.Point(72, 26);
            this.txtGLSLatitude.Name = "txtGLSLatitude";
            this.txtGLSLatitude.ReadOnly = true;
            this.txtGLSLatitude.Size = new System.Drawing.Size(90, 20);
            this.txtGLSLatitude.TabIndex = 19;
            // 
            // txtGLSLatitudePres
            // 
            this.txtGLSLatitudePres.Location = new System.Drawing.Point(164, 26);
            this.txtGLSLatitudePres.Name = "txtGLSLatitudePres";
            this.txtGLSLatitudePres.ReadOnly = true;
            this.txtGLSLatitudePres.Size = new System.Drawing.Size(90, 20);
            this.txtGLSLatitudePres.TabIndex = 27;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(21, 81);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(45, 13);
            this.label19.TabIndex = 22;
            this.label19.Text = "Altitude:";
            this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(161, 10);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(53, 13);
            this.label15.TabIndex = 26;
            this.label15.Text = "Precision:";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtGLSAltitude
            // 
            this.txtGLSAltitude.Location = new System.Drawing.Point(72, 78);
            this.txtGLSAltitude.Name = "txtGLSAltitude";
            this.txtGLSAltitude.ReadOnly = true;
            this.txtGLSAltitude.Size = new System.Drawing.Size(90, 20);
            this.txtGLSAltitude.TabIndex = 23;
            // 
            // txtGLSLongtitude
            // 
            this.txtGLSLongtitude.Location = new System.Drawing.Point(72, 52);
            this.txtGLSLongtitude.Name = "txtGLSLongtitude";
            this.txtGLSLongtitude.ReadOnly = true;
            this.txtGLSLongtitude.Size = new System.Drawing.Size(90, 20);
            this.txtGLSLongtitude.TabIndex = 21;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(18, 29);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(48, 13);
            this.label16.TabIndex = 18;
            this.label16.Text = "Latitude:";
            this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtGLSLongtitudePres
            // 
            this.txtGLSLongtitudePres.Location = new System.Drawing.Point(164, 52);
            this.txtGLSLongtitudePres.Name = "txtGLSLongtitudePres";
            this.txtGLSLongtitudePres.ReadOnly = true;
            this.txtGLSLongtitudePres.Size = new System.Drawing.Size(90, 20);
            this.txtGLSLongtitudePres.TabIndex = 25;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(6, 55);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(60, 13);
            this.label17.TabIndex = 20;
            this.label17.Text = "Longtitude:";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnClearAlarm
            // 
            this.btnClearAlarm.Location = new System.Drawing.Point(262, 130);
            this.btnClearAlarm.Name = "btnClearAlarm";
            this.btnClearAlarm.Size = new System.Drawing.Size(82, 23);
            this.btnClearAlarm.TabIndex = 87;
            this.btnClearAlarm.Text = "Clear Alarm";
            this.btnClearAlarm.UseVisualStyleBackColor = true;
            this.btnClearAlarm.Click += new System.EventHandler(this.btnClearAlarm_Click);
            // 
            // btnGetAlarm
            // 
            this.btnGetAlarm.Location = new System.Drawing.Point(174, 130);
            this.btnGetAlarm.Name = "btnGetAlarm";
            this.btnGetAlarm.Size = new System.Drawing.Size(82, 23);
            this.btnGetAlarm.TabIndex = 86;
            this.btnGetAlarm.Text = "Get Alarm";
            this.btnGetAlarm.UseVisualStyleBackColor = true;
            this.btnGetAlarm.Click += new System.EventHandler(this.btnGetAlarm_Click);
            // 
            // btnGetCoordinate
            // 
            this.btnGetCoordinate.Location = new System.Drawing.Point(262, 24);
            this.btnGetCoordinate.Name = "btnGetCoordinate";
            this.btnGetCoordinate.Size = new System.Drawing.Size(82, 48);
            this.btnGetCoordinate.TabIndex = 88;
            this.btnGetCoordinate.Text = "Get Coordinate";
            this.btnGetCoordinate.UseVisualStyleBackColor = true;
            this.btnGetCoordinate.Click += new System.EventHandler(this.btnGetCoordinate_Click);
            // 
            // btnGetAltitude
            // 
            this.btnGetAltitude.Location = new System.Drawing.Point(262, 76);
            this.btnGetAltitude.Name = "btnGetAltitude";
            this.btnGetAltitude.Size = new System.Drawing.Size(82, 23);
            this.btnGetAltitude.TabIndex = 89;
            this.btnGetAltitude.Text = "Get Altitude";
            this.btnGetAltitude.UseVisualStyleBackColor = true;
            this.btnGetAltitude.Click += new System.EventHandler(this.btnGetAltitude_Click);
            // 
            // uSubunitPanelGLS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnGetAltitude);
            this.Controls.Add(this.btnGetCoordinate);
            this.Controls.Add(this.btnClearAlarm);
            this.Controls.Add(this.btnGetAlarm);
            this.Controls.Add(this.txtAlarm);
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
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "uSubunitPanelGLS";
            this.Size = new System.Drawing.Size(360, 200);
            this.Load += new System.EventHandler(this.uDevice_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
