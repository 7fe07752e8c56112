/*
 * A WinForms panel shows the location and orientation values (latitude, longitude, altitude,
 * azimuth, mechanical tilt) and the alarm text for one subunit of a DUT. Each button and ReadData
 * follow the same cycle: disable an ancestor container, run one or more named RAEScript tasks
 * through AisgTaskScript, and validate each result. In a finally block the panel then redraws from
 * the subunit's Information and re-enables the container. Exceptions are not shown when thrown;
 * their message is kept in errMsg and appended to the alarm box on the next redraw.
 */
using SolleNix.Scripts;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SolleNix.UserControls
{
	public class uSubunitPanelRAE : UserControl
	{
		private TextBox txtRAEAltitude;

		private Label label11;

		private TextBox txtRAELongtitude;

		private Label label10;

		private TextBox txtRAELatitude;

		private Label label9;

		private TextBox txtRAEMechTilt;

		private Label label1;

		private ImageList deviceImageList;

		private TextBox txtRAEAzimuth;

		private Label label8;

		private Timer timer1;

		private TextBox txtAlarm;

		private Button btnClearAlarm;

		private Button btnGetAlarm;

		private Button btnGetRAELongAltitude;

		private Button btnGetRAEAltitude;

		private Button btnGetAzimuth;

		private Button btnGetMechTilt;

		private DUT _dut = null;

		private string _subunitNr = string.Empty;

		private string errMsg = string.Empty;

		public bool polling = false;

		private string _recordFile = string.Empty;

		private string _recordBMFile = string.Empty;

		private bool _isBm = false;

		private IContainer components = null;

		/// <summary>
		/// The subunit is looked up again by number on every access, so each read and each
		/// TargetFieldNo assignment goes to whatever GetSubunitByNr returns at that moment.
		/// </summary>
		private Subunit _subunit => SharedScript.GetSubunitByNr(_dut, _subunitNr);

		public uSubunitPanelRAE(DUT dut, string subunitNr)
		{
			InitializeComponent();
			_dut = dut;
			_subunitNr = subunitNr;
			// The match ignores case, so "beam_master" also counts; the flag only decides whether
			// CreateLogFile opens a second log.
			_isBm = _dut.Information.ProductType.Equals("BEAM_MASTER", StringComparison.OrdinalIgnoreCase);
		}

		private void ClearText()
		{
			// Only direct children are visited, and the exact-type check skips subclasses of
			// TextBox or ComboBox.
			foreach (Control control in base.Controls)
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
			// The alarm box is emptied first, so without showAlarm it holds at most errMsg; with
			// alarm "A" and errMsg "timeout" it reads "A\r\ntimeout".
			txtAlarm.Text = string.Empty;
			txtRAELongtitude.Text = $"{_subunit.Information.raeInfo.Longitude}";
			txtRAELatitude.Text = $"{_subunit.Information.raeInfo.Latitude}";
			txtRAEAltitude.Text = $"{_subunit.Information.raeInfo.Altitude}";
			txtRAEAzimuth.Text = $"{_subunit.Information.raeInfo.Azimuth}";
			txtRAEMechTilt.Text = $"{_subunit.Information.raeInfo.MechTilt}";
			if (showAlarm)
			{
				txtAlarm.Text = _subunit.Information.Alarm + "\r\n";
			}
			if (!string.IsNullOrEmpty(errMsg))
			{
				txtAlarm.Text += errMsg;
			}
			// Lets the new text paint at once, since the caller re-enables the container right
			// after.
			Application.DoEvents();
		}

		private void SetControlEnabled(bool enabled)
		{
			// Disables the control four levels up, so the whole surrounding container is locked
			// during a task; a panel nested less deeply throws here.
			base.Parent.Parent.Parent.Parent.Enabled = enabled;
			if (!enabled)
			{
				// errMsg is cleared only when an action starts, so a failure message stays visible
				// until the next action.
				errMsg = string.Empty;
			}
		}

		private void uDevice_Load(object sender, EventArgs e)
		{
			DisplayText();
		}

		private void CreateLogFile()
		{
			_recordFile = Utils.CreateLogFile(_dut, _subunitNr);
			if (_isBm)
			{
				_recordBMFile = Utils.CreateBmLogFile(_dut, _subunitNr);
			}
		}

		public void ReadData()
		{
			try
			{
				// The steps run in a fixed order and the first failure skips the rest; finally
				// still redraws with the alarm and re-enables.
				SetControlEnabled(enabled: false);
				ClearText();
				GetAlarm();
				raeGetDeviceData(AISG.Fields.enumFieldNo.enumRAEAltitude);
				raeGetDeviceData(AISG.Fields.enumFieldNo.enumRAELongAltitude);
				raeGetDeviceData(AISG.Fields.enumFieldNo.enumAntennaBearing);
				raeGetDeviceData(AISG.Fields.enumFieldNo.enumMechTilt);
				raeGetSupportedFunctions();
			}
			catch (Exception ex)
			{
				errMsg = ex.Message;
			}
			finally
			{
				DisplayText(showAlarm: true);
				SetControlEnabled(enabled: true);
			}
		}

		private void GetAlarm()
		{
			try
			{
				// The task gets only the DUT and subunit number; any exception from the run or
				// from ValidateResult reaches the caller, which stores its message.
				TestResult testResult = AisgTaskScript.Run(typeof(RAEScript), "RAE_GET_ALARM_STATUS", _dut, _subunitNr);
				Utils.ValidateResult(testResult);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		private void ClearAlarm()
		{
			try
			{
				TestResult testResult = AisgTaskScript.Run(typeof(RAEScript), "RAE_CLEAR_ACTIVE_ALARMS", _dut, _subunitNr);
				Utils.ValidateResult(testResult);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		private void raeGetSupportedFunctions()
		{
			try
			{
				TestResult testResult = AisgTaskScript.Run(typeof(RAEScript), "RAE_GET_SUPPORTED_FUNCTIONS", _dut, _subunitNr);
				Utils.ValidateResult(testResult);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		private void raeGetDeviceData(AISG.Fields.enumFieldNo fieldNo)
		{
			try
			{
				// The field to read is set on the subunit before the task runs, because the task
				// call itself carries only the DUT and subunit number.
				_subunit.TargetFieldNo = fieldNo;
				TestResult testResult = AisgTaskScript.Run(typeof(RAEScript), "RAE_GET_DEVICE_DATA", _dut, _subunitNr);
				Utils.ValidateResult(testResult);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		private void raeGetWeightingFactor(AISG.Fields.enumWeightingFactorFieldNo fieldNo)
		{
			try
			{
				// Same pattern as raeGetDeviceData, with the weighting factor field set on the
				// subunit before the task.
				_subunit.TargetWeightingFactorFieldNo = fieldNo;
				TestResult testResult = AisgTaskScript.Run(typeof(RAEScript), "RAE_GET_WEIGHTING_FACTOR", _dut, _subunitNr);
				Utils.ValidateResult(testResult);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		private void btnGetAlarm_Click(object sender, EventArgs e)
		{
			try
			{
				SetControlEnabled(enabled: false);
				GetAlarm();
			}
			catch (Exception ex)
			{
				errMsg = ex.Message;
			}
			finally
			{
				DisplayText(showAlarm: true);
				SetControlEnabled(enabled: true);
			}
		}

		private void btnClearAlarm_Click(object sender, EventArgs e)
		{
			try
			{
				SetControlEnabled(enabled: false);
				ClearAlarm();
			}
			catch (Exception ex)
			{
				errMsg = ex.Message;
			}
			finally
			{
				DisplayText(showAlarm: true);
				SetControlEnabled(enabled: true);
			}
		}

		/// <summary>
		/// Each Get button reads the alarm status before its one field, so an alarm-read failure
		/// leaves that field unread.
		/// </summary>
		private void btnGetRAELongAltitude_Click(object sender, EventArgs e)
		{
			try
			{
				SetControlEnabled(enabled: false);
				GetAlarm();
				raeGetDeviceData(AISG.Fields.enumFieldNo.enumRAELongAltitude);
			}
			catch (Exception ex)
			{
				errMsg = ex.Message;
			}
			finally
			{
				DisplayText(showAlarm: true);
				SetControlEnabled(enabled: true);
			}
		}

		private void btnGetRAEAltitude_Click(object sender, EventArgs e)
		{
			try
			{
				SetControlEnabled(enabled: false);
				GetAlarm();
				raeGetDeviceData(AISG.Fields.enumFieldNo.enumRAEAltitude);
			}
			catch (Exception ex)
			{
				errMsg = ex.Message;
			}
			finally
			{
				DisplayText(showAlarm: true);
				SetControlEnabled(enabled: true);
			}
		}

		private void btnGetAzimuth_Click(object sender, EventArgs e)
		{
			try
			{
				SetControlEnabled(enabled: false);
				GetAlarm();
				raeGetDeviceData(AISG.Fields.enumFieldNo.enumAntennaBearing);
			}
			catch (Exception ex)
			{
				errMsg = ex.Message;
			}
			finally
			{
				DisplayText(showAlarm: true);
				SetControlEnabled(enabled: true);
			}
		}

		private void btnGetMechTilt_Click(object sender, EventArgs e)
		{
			try
			{
				SetControlEnabled(enabled: false);
				GetAlarm();
				raeGetDeviceData(AISG.Fields.enumFieldNo.enumMechTilt);
			}
			catch (Exception ex)
			{
				errMsg = ex.Message;
			}
			finally
			{
				DisplayText(showAlarm: true);
				SetControlEnabled(enabled: true);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// components owns the image list and the timer, so disposing it releases both.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout and wires each button's Click event and the Load event; Load shows the
		/// current values without the alarm text.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SolleNix.UserControls.uSubunitPanelRAE));
			this.txtRAEAltitude = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.txtRAELongtitude = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.txtRAELatitude = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.txtRAEMechTilt = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtAlarm = new System.Windows.Forms.TextBox();
			this.txtRAEAzimuth = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.deviceImageList = new System.Windows.Forms.ImageList(this.components);
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.btnClearAlarm = new System.Windows.Forms.Button();
			this.btnGetAlarm = new System.Windows.Forms.Button();
			this.btnGetRAELongAltitude = new System.Windows.Forms.Button();
			this.btnGetRAEAltitude = new System.Windows.Forms.Button();
			this.btnGetAzimuth = new System.Windows.Forms.Button();
			this.btnGetMechTilt = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.txtRAEAltitude.Location = new System.Drawing.Point(73, 58);
			this.txtRAEAltitude.Name = "txtRAEAltitude";
			this.txtRAEAltitude.ReadOnly = true;
			this.txtRAEAltitude.Size = new System.Drawing.Size(214, 20);
			this.txtRAEAltitude.TabIndex = 11;
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(22, 61);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(45, 13);
			this.label11.TabIndex = 10;
			this.label11.Text = "Altitude:";
			this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.txtRAELongtitude.Location = new System.Drawing.Point(73, 36);
			this.txtRAELongtitude.Name = "txtRAELongtitude";
			this.txtRAELongtitude.ReadOnly = true;
			this.txtRAELongtitude.Size = new System.Drawing.Size(214, 20);
			this.txtRAELongtitude.TabIndex = 9;
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(7, 39);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(60, 13);
			this.label10.TabIndex = 8;
			this.label10.Text = "Longtitude:";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.txtRAELatitude.Location = new System.Drawing.Point(73, 14);
			this.txtRAELatitude.Name = "txtRAELatitude";
			this.txtRAELatitude.ReadOnly = true;
			this.txtRAELatitude.Size = new System.Drawing.Size(214, 20);
			this.txtRAELatitude.TabIndex = 7;
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(19, 17);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(48, 13);
			this.label9.TabIndex = 6;
			this.label9.Text = "Latitude:";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.txtRAEMechTilt.Location = new System.Drawing.Point(73, 102);
			this.txtRAEMechTilt.Name = "txtRAEMechTilt";
			this.txtRAEMechTilt.ReadOnly = true;
			this.txtRAEMechTilt.Size = new System.Drawing.Size(214, 20);
			this.txtRAEMechTilt.TabIndex = 13;
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(14, 105);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(54, 13);
			this.label1.TabIndex = 12;
			this.label1.Text = "Mech Tilt:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.txtAlarm.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.txtAlarm.Location = new System.Drawing.Point(0, 159);
			this.txtAlarm.Multiline = true;
			this.txtAlarm.Name = "txtAlarm";
			this.txtAlarm.ReadOnly = true;
			this.txtAlarm.Size = new System.Drawing.Size(360, 41);
			this.txtAlarm.TabIndex = 34;
			this.txtRAEAzimuth.Location = new System.Drawing.Point(73, 80);
			this.txtRAEAzimuth.Name = "txtRAEAzimuth";
			this.txtRAEAzimuth.ReadOnly = true;
			this.txtRAEAzimuth.Size = new System.Drawing.Size(214, 20);
			this.txtRAEAzimuth.TabIndex = 17;
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(21, 83);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(47, 13);
			this.label8.TabIndex = 16;
			this.label8.Text = "Azimuth:";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.deviceImageList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("deviceImageList.ImageStream");
			this.deviceImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.deviceImageList.Images.SetKeyName(0, "ASD.png");
			this.deviceImageList.Images.SetKeyName(1, "GLS.png");
			this.deviceImageList.Images.SetKeyName(2, "RAE.png");
			this.deviceImageList.Images.SetKeyName(3, "RET.png");
			this.deviceImageList.Images.SetKeyName(4, "TMA.png");
			this.btnClearAlarm.Location = new System.Drawing.Point(264, 130);
			this.btnClearAlarm.Name = "btnClearAlarm";
			this.btnClearAlarm.Size = new System.Drawing.Size(82, 23);
			this.btnClearAlarm.TabIndex = 87;
			this.btnClearAlarm.Text = "Clear Alarm";
			this.btnClearAlarm.UseVisualStyleBackColor = true;
			this.btnClearAlarm.Click += new System.EventHandler(btnClearAlarm_Click);
			this.btnGetAlarm.Location = new System.Drawing.Point(176, 130);
			this.btnGetAlarm.Name = "btnGetAlarm";
			this.btnGetAlarm.Size = new System.Drawing.Size(82, 23);
			this.btnGetAlarm.TabIndex = 86;
			this.btnGetAlarm.Text = "Get Alarm";
			this.btnGetAlarm.UseVisualStyleBackColor = true;
			this.btnGetAlarm.Click += new System.EventHandler(btnGetAlarm_Click);
			this.btnGetRAELongAltitude.Location = new System.Drawing.Point(293, 12);
			this.btnGetRAELongAltitude.Name = "btnGetRAELongAltitude";
			this.btnGetRAELongAltitude.Size = new System.Drawing.Size(53, 44);
			this.btnGetRAELongAltitude.TabIndex = 88;
			this.btnGetRAELongAltitude.Text = "Get";
			this.btnGetRAELongAltitude.UseVisualStyleBackColor = true;
			this.btnGetRAELongAltitude.Click += new System.EventHandler(btnGetRAELongAltitude_Click);
			this.btnGetRAEAltitude.Location = new System.Drawing.Point(293, 56);
			this.btnGetRAEAltitude.Name = "btnGetRAEAltitude";
			this.btnGetRAEAltitude.Size = new System.Drawing.Size(53, 23);
			this.btnGetRAEAltitude.TabIndex = 90;
			this.btnGetRAEAltitude.Text = "Get";
			this.btnGetRAEAltitude.UseVisualStyleBackColor = true;
			this.btnGetRAEAltitude.Click += new System.EventHandler(btnGetRAEAltitude_Click);
			this.btnGetAzimuth.Location = new System.Drawing.Point(293, 78);
			this.btnGetAzimuth.Name = "btnGetAzimuth";
			this.btnGetAzimuth.Size = new System.Drawing.Size(53, 23);
			this.btnGetAzimuth.TabIndex = 91;
			this.btnGetAzimuth.Text = "Get";
			this.btnGetAzimuth.UseVisualStyleBackColor = true;
			this.btnGetAzimuth.Click += new System.EventHandler(btnGetAzimuth_Click);
			this.btnGetMechTilt.Location = new System.Drawing.Point(293, 100);
			this.btnGetMechTilt.Name = "btnGetMechTilt";
			this.btnGetMechTilt.Size = new System.Drawing.Size(53, 23);
			this.btnGetMechTilt.TabIndex = 92;
			this.btnGetMechTilt.Text = "Get";
			this.btnGetMechTilt.UseVisualStyleBackColor = true;
			this.btnGetMechTilt.Click += new System.EventHandler(btnGetMechTilt_Click);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this.btnGetMechTilt);
			base.Controls.Add(this.btnGetAzimuth);
			base.Controls.Add(this.btnGetRAEAltitude);
			base.Controls.Add(this.btnGetRAELongAltitude);
			base.Controls.Add(this.btnClearAlarm);
			base.Controls.Add(this.btnGetAlarm);
			base.Controls.Add(this.txtAlarm);
			base.Controls.Add(this.txtRAEAzimuth);
			base.Controls.Add(this.txtRAELatitude);
			base.Controls.Add(this.label8);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.label9);
			base.Controls.Add(this.label10);
			base.Controls.Add(this.txtRAELongtitude);
			base.Controls.Add(this.label11);
			base.Controls.Add(this.txtRAEMechTilt);
			base.Controls.Add(this.txtRAEAltitude);
			base.Margin = new System.Windows.Forms.Padding(0);
			base.Name = "uSubunitPanelRAE";
			base.Size = new System.Drawing.Size(360, 200);
			base.Load += new System.EventHandler(uDevice_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
