using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SolleNix.UserControls
{
  partial class uSubunitPanelSRET
  {
    private Button btnCalibration;
    private Button btnGetTilt;
    private Button btnSetTilt;
    private TextBox txtAlarm;
    private TextBox txtCurrTilt;
    private Label label23;
    private TextBox txtMinTilt;
    private Label label24;
    private Label label25;
    private TextBox txtMaxTilt;
    private Button btnClearAlarm;
    private Button btnGetAlarm;
    private Button btnResetSoftware;
    private Button btnSelfTest;
    private Button btnAlarmSubscribe;
    private Button btnSendConfigData;
    private Button btnReadUserData;
    private Button btnWriteUserData;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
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
      this.btnCalibration = new System.Windows.Forms.Button();
      this.btnGetTilt = new System.Windows.Forms.Button();
      this.btnSetTilt = new System.Windows.Forms.Button();
      this.txtAlarm = new System.Windows.Forms.TextBox();
      this.txtCurrTilt = new System.Windows.Forms.TextBox();
      this.label23 = new System.Windows.Forms.Label();
      this.txtMinTilt = new System.Windows.Forms.TextBox();
      this.label24 = new System.Windows.Forms.Label();
      this.label25 = new System.Windows.Forms.Label();
      this.txtMaxTilt = new System.Windows.Forms.TextBox();
      this.btnClearAlarm = new System.Windows.Forms.Button();
      this.btnGetAlarm = new System.Windows.Forms.Button();
      this.btnResetSoftware = new System.Windows.Forms.Button();
      this.btnSelfTest = new System.Windows.Forms.Button();
      this.btnAlarmSubscribe = new System.Windows.Forms.Button();
      this.btnSendConfigData = new System.Windows.Forms.Button();
      this.btnReadUserData = new System.Windows.Forms.Button();
      this.btnWriteUserData = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // btnCalibration
      // 
      this.btnCalibration.Location = new System.Drawing.Point(190, 39);
      this.btnCalibration.Name = "btnCalibration";
      this.btnCalibration.Size = new System.Drawing.Size(152, 23);
      this.btnCalibration.TabIndex = 34;
      this.btnCalibration.Text = "Calibration";
      this.btnCalibration.UseVisualStyleBackColor = true;
      this.btnCalibration.Click += new System.EventHandler(this.btnCalibration_Click);
      // 
      // btnGetTilt
      // 
      this.btnGetTilt.Location = new System.Drawing.Point(256, 13);
      this.btnGetTilt.Name = "btnGetTilt";
      this.btnGetTilt.Size = new System.Drawing.Size(40, 23);
      this.btnGetTilt.TabIndex = 33;
      this.btnGetTilt.Text = "Get";
      this.btnGetTilt.UseVisualStyleBackColor = true;
      this.btnGetTilt.Click += new System.EventHandler(this.btnGetTilt_Click);
      // 
      // btnSetTilt
      // 
      this.btnSetTilt.Location = new System.Drawing.Point(302, 13);
      this.btnSetTilt.Name = "btnSetTilt";
      this.btnSetTilt.Size = new System.Drawing.Size(40, 23);
      this.btnSetTilt.TabIndex = 32;
      this.btnSetTilt.Text = "Set";
      this.btnSetTilt.UseVisualStyleBackColor = true;
      this.btnSetTilt.Click += new System.EventHandler(this.btnSetTilt_Click);
      // 
      // txtAlarm
      // 
      this.txtAlarm.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.txtAlarm.Location = new System.Drawing.Point(0, 159);
      this.txtAlarm.Multiline = true;
      this.txtAlarm.Name = "txtAlarm";
      this.txtAlarm.ReadOnly = true;
      this.txtAlarm.Size = new System.Drawing.Size(360, 41);
      this.txtAlarm.TabIndex = 30;
      // 
      // txtCurrTilt
      // 
      this.txtCurrTilt.Location = new System.Drawing.Point(190, 15);
      this.txtCurrTilt.Name = "txtCurrTilt";
      this.txtCurrTilt.Size = new System.Drawing.Size(60, 20);
      this.txtCurrTilt.TabIndex = 27;
      // 
      // label23
      // 
      this.label23.AutoSize = true;
      this.label23.Location = new System.Drawing.Point(160, 18);
      this.label23.Name = "label23";
      this.label23.Size = new System.Drawing.Size(24, 13);
      this.label23.TabIndex = 26;
      this.label23.Text = "Tilt:";
      this.label23.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // txtMinTilt
      // 
      this.txtMinTilt.Location = new System.Drawing.Point(63, 15);
      this.txtMinTilt.Name = "txtMinTilt";
      this.txtMinTilt.ReadOnly = true;
      this.txtMinTilt.Size = new System.Drawing.Size(60, 20);
      this.txtMinTilt.TabIndex = 19;
      // 
      // label24
      // 
      this.label24.AutoSize = true;
      this.label24.Location = new System.Drawing.Point(13, 18);
      this.label24.Name = "label24";
      this.label24.Size = new System.Drawing.Size(44, 13);
      this.label24.TabIndex = 18;
      this.label24.Text = "Min Tilt:";
      this.label24.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // label25
      // 
      this.label25.AutoSize = true;
      this.label25.Location = new System.Drawing.Point(10, 44);
      this.label25.Name = "label25";
      this.label25.Size = new System.Drawing.Size(47, 13);
      this.label25.TabIndex = 20;
      this.label25.Text = "Max Tilt:";
      this.label25.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // txtMaxTilt
      // 
      this.txtMaxTilt.Location = new System.Drawing.Point(63, 41);
      this.txtMaxTilt.Name = "txtMaxTilt";
      this.txtMaxTilt.ReadOnly = true;
      this.txtMaxTilt.Size = new System.Drawing.Size(60, 20);
      this.txtMaxTilt.TabIndex = 21;
      // 
      // btnClearAlarm
      // 
      this.btnClearAlarm.Location = new System.Drawing.Point(196, 130);
      this.btnClearAlarm.Name = "btnClearAlarm";
      this.btnClearAlarm.Size = new System.Drawing.Size(70, 23);
      this.btnClearAlarm.TabIndex = 87;
      this.btnClearAlarm.Text = "Clear Alarm";
      this.btnClearAlarm.UseVisualStyleBackColor = true;
      this.btnClearAlarm.Click += new System.EventHandler(this.btnClearAlarm_Click);
      // 
      // btnGetAlarm
      // 
      this.btnGetAlarm.Location = new System.Drawing.Point(120, 130);
      this.btnGetAlarm.Name = "btnGetAlarm";
      this.btnGetAlarm.Size = new System.Drawing.Size(70, 23);
      this.btnGetAlarm.TabIndex = 86;
      this.btnGetAlarm.Text = "Get Alarm";
      this.btnGetAlarm.UseVisualStyleBackColor = true;
      this.btnGetAlarm.Click += new System.EventHandler(this.btnGetAlarm_Click);
      // 
      // btnResetSoftware
      // 
      this.btnResetSoftware.Location = new System.Drawing.Point(190, 97);
      this.btnResetSoftware.Name = "btnResetSoftware";
      this.btnResetSoftware.Size = new System.Drawing.Size(152, 23);
      this.btnResetSoftware.TabIndex = 93;
      this.btnResetSoftware.Text = "Reset Software";
      this.btnResetSoftware.UseVisualStyleBackColor = true;
      this.btnResetSoftware.Click += new System.EventHandler(this.btnResetSoftware_Click);
      // 
      // btnSelfTest
      // 
      this.btnSelfTest.Location = new System.Drawing.Point(272, 130);
      this.btnSelfTest.Name = "btnSelfTest";
      this.btnSelfTest.Size = new System.Drawing.Size(70, 23);
      this.btnSelfTest.TabIndex = 92;
      this.btnSelfTest.Text = "Self Test";
      this.btnSelfTest.UseVisualStyleBackColor = true;
      this.btnSelfTest.Click += new System.EventHandler(this.btnSelfTest_Click);
      // 
      // btnAlarmSubscribe
      // 
      this.btnAlarmSubscribe.Location = new System.Drawing.Point(11, 130);
      this.btnAlarmSubscribe.Name = "btnAlarmSubscribe";
      this.btnAlarmSubscribe.Size = new System.Drawing.Size(103, 23);
      this.btnAlarmSubscribe.TabIndex = 91;
      this.btnAlarmSubscribe.Text = "Alarm Subscribe";
      this.btnAlarmSubscribe.UseVisualStyleBackColor = true;
      this.btnAlarmSubscribe.Click += new System.EventHandler(this.btnAlarmSubscribe_Click);
      // 
      // btnSendConfigData
      // 
      this.btnSendConfigData.Location = new System.Drawing.Point(190, 68);
      this.btnSendConfigData.Name = "btnSendConfigData";
      this.btnSendConfigData.Size = new System.Drawing.Size(152, 23);
      this.btnSendConfigData.TabIndex = 94;
      this.btnSendConfigData.Text = "Send Config Data";
      this.btnSendConfigData.UseVisualStyleBackColor = true;
      this.btnSendConfigData.Click += new System.EventHandler(this.btnSendConfigData_Click);
      // 
      // btnReadUserData
      // 
      this.btnReadUserData.Location = new System.Drawing.Point(13, 68);
      this.btnReadUserData.Name = "btnReadUserData";
      this.btnReadUserData.Size = new System.Drawing.Size(152, 23);
      this.btnReadUserData.TabIndex = 95;
      this.btnReadUserData.Text = "Read User Data";
      this.btnReadUserData.UseVisualStyleBackColor = true;
      this.btnReadUserData.Click += new System.EventHandler(this.btnReadUserData_Click);
      // 
      // btnWriteUserData
      // 
      this.btnWriteUserData.Location = new System.Drawing.Point(13, 97);
      this.btnWriteUserData.Name = "btnWriteUserData";
      this.btnWriteUserData.Size = new System.Drawing.Size(152, 23);
      this.btnWriteUserData.TabIndex = 96;
      this.btnWriteUserData.Text = "Write User Data";
      this.btnWriteUserData.UseVisualStyleBackColor = true;
      this.btnWriteUserData.Click += new System.EventHandler(this.btnWriteUserData_Click);
      // 
      // uSubunitPanelSRET
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.btnWriteUserData);
      this.Controls.Add(this.btnReadUserData);
      this.Controls.Add(this.btnSendConfigData);
      this.Controls.Add(this.btnResetSoftware);
      this.Controls.Add(this.btnSelfTest);
      this.Controls.Add(this.btnAlarmSubscribe);
      this.Controls.Add(this.btnClearAlarm);
      this.Controls.Add(this.btnGetAlarm);
      this.Controls.Add(this.btnCalibration);
      this.Controls.Add(this.btnGetTilt);
      this.Controls.Add(this.txtMinTilt);
      this.Controls.Add(this.btnSetTilt);
      this.Controls.Add(this.txtMaxTilt);
      this.Controls.Add(this.txtAlarm);
      this.Controls.Add(this.label25);
      this.Controls.Add(this.txtCurrTilt);
      this.Controls.Add(this.label24);
      this.Controls.Add(this.label23);
      this.Margin = new System.Windows.Forms.Padding(0);
      this.Name = "uSubunitPanelSRET";
      this.Size = new System.Drawing.Size(360, 200);
      this.Load += new System.EventHandler(this.uDevice_Load);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
