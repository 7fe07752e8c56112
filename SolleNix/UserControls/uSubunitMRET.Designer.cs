namespace SolleNix.UserControls
{
    partial class uSubunitMRET
    {
        private System.ComponentModel.IContainer components = null;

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
            this.txtMessage = new System.Windows.Forms.TextBox();
            this.btnGetTilt = new System.Windows.Forms.Button();
            this.btnSetTilt = new System.Windows.Forms.Button();
            this.txtTilt = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.btnCal = new System.Windows.Forms.Button();
            this.btnGetAllDeviceData = new System.Windows.Forms.Button();
            this.btnClearAlarm = new System.Windows.Forms.Button();
            this.btnGetAlarm = new System.Windows.Forms.Button();
            this.txtSN = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtModel = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtBands3 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtBeamWidth = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtGain = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtMechTilt = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtBearing = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtSectorID = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtInstallDate = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtInstallID = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.btnSetInstallDate = new System.Windows.Forms.Button();
            this.btnSetInstallID = new System.Windows.Forms.Button();
            this.btnSetSectorID = new System.Windows.Forms.Button();
            this.btnSetBaseStationID = new System.Windows.Forms.Button();
            this.txtBasestation = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.btnGetSerial = new System.Windows.Forms.Button();
            this.btnGetModel = new System.Windows.Forms.Button();
            this.btnGetBand3 = new System.Windows.Forms.Button();
            this.btnGetBeamwidth = new System.Windows.Forms.Button();
            this.btnGetGain = new System.Windows.Forms.Button();
            this.btnGetBearing = new System.Windows.Forms.Button();
            this.btnGetInstallDate = new System.Windows.Forms.Button();
            this.btnGetMechTilt = new System.Windows.Forms.Button();
            this.btnGetBaseStationID = new System.Windows.Forms.Button();
            this.btnGetSectorID = new System.Windows.Forms.Button();
            this.btnGetInstallID = new System.Windows.Forms.Button();
            this.txtArrayID = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.txtRodID = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtBand = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.btnSetBandB = new System.Windows.Forms.Button();
            this.btnGetBandB = new System.Windows.Forms.Button();
            this.txtBandsB = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.btnSetBandA = new System.Windows.Forms.Button();
            this.btnGetBandA = new System.Windows.Forms.Button();
            this.txtBandsA = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.btnSetBand9 = new System.Windows.Forms.Button();
            this.btnGetBand9 = new System.Windows.Forms.Button();
            this.txtBands9 = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.btnSetBand8 = new System.Windows.Forms.Button();
            this.btnGetBand8 = new System.Windows.Forms.Button();
            this.txtBands8 = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.btnSetBeamwidth = new System.Windows.Forms.Button();
            this.btnSetBand3 = new System.Windows.Forms.Button();
            this.btnSetModel = new System.Windows.Forms.Button();
            this.btnSetSerial = new System.Windows.Forms.Button();
            this.btnSetMechTilt = new System.Windows.Forms.Button();
            this.btnSetBearing = new System.Windows.Forms.Button();
            this.btnSetGain = new System.Windows.Forms.Button();
            this.btnSetMaxTilt = new System.Windows.Forms.Button();
            this.btnGetMaxTilt = new System.Windows.Forms.Button();
            this.txtMaxTilt = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.btnSetMinTilt = new System.Windows.Forms.Button();
            this.btnGetMinTilt = new System.Windows.Forms.Button();
            this.txtMinTilt = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtMessage
            // 
            this.txtMessage.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtMessage.Location = new System.Drawing.Point(0, 274);
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtMessage.Size = new System.Drawing.Size(605, 176);
            this.txtMessage.TabIndex = 54;
            // 
            // btnGetTilt
            // 
            this.btnGetTilt.Location = new System.Drawing.Point(428, 8);
            this.btnGetTilt.Name = "btnGetTilt";
            this.btnGetTilt.Size = new System.Drawing.Size(50, 23);
            this.btnGetTilt.TabIndex = 76;
            this.btnGetTilt.Text = "Get Tilt";
            this.btnGetTilt.UseVisualStyleBackColor = true;
            this.btnGetTilt.Click += new System.EventHandler(this.btnGetTilt_Click);
            // 
            // btnSetTilt
            // 
            this.btnSetTilt.Location = new System.Drawing.Point(477, 8);
            this.btnSetTilt.Name = "btnSetTilt";
            this.btnSetTilt.Size = new System.Drawing.Size(50, 23);
            this.btnSetTilt.TabIndex = 74;
            this.btnSetTilt.Text = "Set Tilt";
            this.btnSetTilt.UseVisualStyleBackColor = true;
            this.btnSetTilt.Click += new System.EventHandler(this.btnSetTilt_Click);
            // 
            // txtTilt
            // 
            this.txtTilt.Location = new System.Drawing.Point(377, 10);
            this.txtTilt.Name = "txtTilt";
            this.txtTilt.Size = new System.Drawing.Size(50, 20);
            this.txtTilt.TabIndex = 72;
            this.txtTilt.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(347, 13);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(24, 13);
            this.label17.TabIndex = 71;
            this.label17.Text = "Tilt:";
            // 
            // btnCal
            // 
            this.btnCal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCal.Location = new System.Drawing.Point(533, 8);
            this.btnCal.Name = "btnCal";
            this.btnCal.Size = new System.Drawing.Size(69, 23);
            this.btnCal.TabIndex = 81;
            this.btnCal.Text = "Calibrate";
            this.btnCal.UseVisualStyleBackColor = true;
            this.btnCal.Click += new System.EventHandler(this.btnCal_Click);
            // 
            // btnGetAllDeviceData
            // 
            this.btnGetAllDeviceData.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnGetAllDeviceData.Location = new System.Drawing.Point(458, 219);
            this.btnGetAllDeviceData.Name = "btnGetAllDeviceData";
            this.btnGetAllDeviceData.Size = new System.Drawing.Size(145, 23);
            this.btnGetAllDeviceData.TabIndex = 73;
            this.btnGetAllDeviceData.Text = "Get All Device Data";
            this.btnGetAllDeviceData.UseVisualStyleBackColor = true;
            this.btnGetAllDeviceData.Click += new System.EventHandler(this.btnGetDeviceData_Click);
            // 
            // btnClearAlarm
            // 
            this.btnClearAlarm.Location = new System.Drawing.Point(377, 219);
            this.btnClearAlarm.Name = "btnClearAlarm";
            this.btnClearAlarm.Size = new System.Drawing.Size(75, 23);
            this.btnClearAlarm.TabIndex = 79;
            this.btnClearAlarm.Text = "Clear Alarms";
            this.btnClearAlarm.UseVisualStyleBackColor = true;
            this.btnClearAlarm.Click += new System.EventHandler(this.btnClearAlarm_Click);
            // 
            // btnGetAlarm
            // 
            this.btnGetAlarm.Location = new System.Drawing.Point(304, 219);
            this.btnGetAlarm.Name = "btnGetAlarm";
            this.btnGetAlarm.Size = new System.Drawing.Size(75, 23);
            this.btnGetAlarm.TabIndex = 78;
            this.btnGetAlarm.Text = "Get Alarms";
            this.btnGetAlarm.UseVisualStyleBackColor = true;
            this.btnGetAlarm.Click += new System.EventHandler(this.btnGetAlarm_Click);
            // 
            // txtSN
            // 
            this.txtSN.Location = new System.Drawing.Point(72, 65);
            this.txtSN.Name = "txtSN";
            this.txtSN.Size = new System.Drawing.Size(140, 20);
            this.txtSN.TabIndex = 85;
            this.txtSN.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(30, 68);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(36, 13);
            this.label9.TabIndex = 84;
            this.label9.Text = "Serial:";
            // 
            // txtModel
            // 
            this.txtModel.Location = new System.Drawing.Point(72, 91);
            this.txtModel.Name = "txtModel";
            this.txtModel.Size = new System.Drawing.Size(140, 20);
            this.txtModel.TabIndex = 83;
            this.txtModel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(26, 94);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(39, 13);
            this.label8.TabIndex = 82;
            this.label8.Text = "Model:";
            // 
            // txtBands3
            // 
            this.txtBands3.Location = new System.Drawing.Point(72, 117);
            this.txtBands3.Name = "txtBands3";
            this.txtBands3.Size = new System.Drawing.Size(140, 20);
            this.txtBands3.TabIndex = 87;
            this.txtBands3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 120);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 13);
            this.label1.TabIndex = 86;
            this.label1.Text = "Bands 3:";
            // 
            // txtBeamWidth
            // 
            this.txtBeamWidth.Location = new System.Drawing.Point(72, 247);
            this.txtBeamWidth.Name = "txtBeamWidth";
            this.txtBeamWidth.Size = new System.Drawing.Size(140, 20);
            this.txtBeamWidth.TabIndex = 89;
            this.txtBeamWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 250);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 13);
            this.label2.TabIndex = 88;
            this.label2.Text = "Beamwidth:";
            // 
            // txtGain
            // 
            this.txtGain.Location = new System.Drawing.Point(377, 39);
            this.txtGain.Name = "txtGain";
            this.txtGain.Size = new System.Drawing.Size(140, 20);
            this.txtGain.TabIndex = 91;
            this.txtGain.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(339, 42);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(32, 13);
            this.label3.TabIndex = 90;
            this.label3.Text = "Gain:";
            // 
            // txtMechTilt
            // 
            this.txtMechTilt.Location = new System.Drawing.Point(377, 196);
            this.txtMechTilt.Name = "txtMechTilt";
            this.txtMechTilt.Size = new System.Drawing.Size(140, 20);
            this.txtMechTilt.TabIndex = 101;
            this.txtMechTilt.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(317, 199);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(54, 13);
            this.label4.TabIndex = 100;
            this.label4.Text = "Mech Tilt:";
            // 
            // txtBearing
            // 
            this.txtBearing.Location = new System.Drawing.Point(377, 65);
            this.txtBearing.Name = "txtBearing";
            this.txtBearing.Size = new System.Drawing.Size(140, 20);
            this.txtBearing.TabIndex = 99;
            this.txtBearing.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(325, 68);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(46, 13);
            this.label5.TabIndex = 98;
            this.label5.Text = "Bearing:";
            // 
            // txtSectorID
            // 
            this.txtSectorID.Location = new System.Drawing.Point(377, 143);
            this.txtSectorID.Name = "txtSectorID";
            this.txtSectorID.Size = new System.Drawing.Size(140, 20);
            this.txtSectorID.TabIndex = 97;
            this.txtSectorID.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(316, 146);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(55, 13);
            this.label6.TabIndex = 96;
            this.label6.Text = "Sector ID:";
            // 
            // txtInstallDate
            // 
            this.txtInstallDate.Location = new System.Drawing.Point(377, 91);
            this.txtInstallDate.Name = "txtInstallDate";
            this.txtInstallDate.Size = new System.Drawing.Size(140, 20);
            this.txtInstallDate.TabIndex = 95;
            this.txtInstallDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(308, 94);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(63, 13);
            this.label7.TabIndex = 94;
            this.label7.Text = "Install Date:";
            // 
            // txtInstallID
            // 
            this.txtInstallID.Location = new System.Drawing.Point(377, 117);
            this.txtInstallID.Name = "txtInstallID";
            this.txtInstallID.Size = new System.Drawing.Size(140, 20);
            this.txtInstallID.TabIndex = 93;
            this.txtInstallID.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(320, 120);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(51, 13);
            this.label10.TabIndex = 92;
            this.label10.Text = "Install ID:";
            // 
            // btnSetInstallDate
            // 
            this.btnSetInstallDate.Location = new System.Drawing.Point(560, 89);
            this.btnSetInstallDate.Name = "btnSetInstallDate";
            this.btnSetInstallDate.Size = new System.Drawing.Size(43, 23);
            this.btnSetInstallDate.TabIndex = 103;
            this.btnSetInstallDate.Text = "Set";
            this.btnSetInstallDate.UseVisualStyleBackColor = true;
            this.btnSetInstallDate.Click += new System.EventHandler(this.btnSetInstallDate_Click);
            // 
            // btnSetInstallID
            // 
            this.btnSetInstallID.Location = new System.Drawing.Point(560, 115);
            this.btnSetInstallID.Name = "btnSetInstallID";
            this.btnSetInstallID.Size = new System.Drawing.Size(43, 23);
            this.btnSetInstallID.TabIndex = 104;
            this.btnSetInstallID.Text = "Set";
            this.btnSetInstallID.UseVisualStyleBackColor = true;
            this.btnSetInstallID.Click += new System.EventHandler(this.btnSetInstallID_Click);
            // 
            // btnSetSectorID
            // 
            this.btnSetSectorID.Location = new System.Drawing.Point(560, 141);
            this.btnSetSectorID.Name = "btnSetSectorID";
            this.btnSetSectorID.Size = new System.Drawing.Size(43, 23);
            this.btnSetSectorID.TabIndex = 105;
            this.btnSetSectorID.Text = "Set";
            this.btnSetSectorID.UseVisualStyleBackColor = true;
            this.btnSetSectorID.Click += new System.EventHandler(this.btnSetSectorID_Click);
            // 
            // btnSetBaseStationID
            // 
            this.btnSetBaseStationID.Location = new System.Drawing.Point(560, 167);
            this.btnSetBaseStationID.Name = "btnSetBaseStationID";
            this.btnSetBaseStationID.Size = new System.Drawing.Size(43, 23);
            this.btnSetBaseStationID.TabIndex = 108;
            this.btnSetBaseStationID.Text = "Set";
            this.btnSetBaseStationID.UseVisualStyleBackColor = true;
            this.btnSetBaseStationID.Click += new System.EventHandler(this.btnSetBaseStationID_Click);
            // 
            // txtBasestation
            // 
            this.txtBasestation.Location = new System.Drawing.Point(377, 169);
            this.txtBasestation.Name = "txtBasestation";
            this.txtBasestation.Size = new System.Drawing.Size(140, 20);
            this.txtBasestation.TabIndex = 107;
            this.txtBasestation.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(301, 172);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(70, 13);
            this.label11.TabIndex = 106;
            this.label11.Text = "Base Station:";
            // 
            // btnGetSerial
            // 
            this.btnGetSerial.Location = new System.Drawing.Point(212, 63);
            this.btnGetSerial.Name = "btnGetSerial";
            this.btnGetSerial.Size = new System.Drawing.Size(43, 23);
            this.btnGetSerial.TabIndex = 109;
            this.btnGetSerial.Text = "Get";
            this.btnGetSerial.UseVisualStyleBackColor = true;
            this.btnGetSerial.Click += new System.EventHandler(this.btnGetSerial_Click);
            // 
            // btnGetModel
            // 
            this.btnGetModel.Location = new System.Drawing.Point(212, 89);
            this.btnGetModel.Name = "btnGetModel";
            this.btnGetModel.Size = new System.Drawing.Size(43, 23);
            this.btnGetModel.TabIndex = 111;
            this.btnGetModel.Text = "Get";
            this.btnGetModel.UseVisualStyleBackColor = true;
            this.btnGetModel.Click += new System.EventHandler(this.btnGetModel_Click);
            // 
            // btnGetBand3
            // 
            this.btnGetBand3.Location = new System.Drawing.Point(212, 115);
            this.btnGetBand3.Name = "btnGetBand3";
            this.btnGetBand3.Size = new System.Drawing.Size(43, 23);
            this.btnGetBand3.TabIndex = 113;
            this.btnGetBand3.Text = "Get";
            this.btnGetBand3.UseVisualStyleBackColor = true;
            this.btnGetBand3.Click += new System.EventHandler(this.btnGetBand3_Click);
            // 
            // btnGetBeamwidth
            // 
            this.btnGetBeamwidth.Location = new System.Drawing.Point(212, 245);
            this.btnGetBeamwidth.Name = "btnGetBeamwidth";
            this.btnGetBeamwidth.Size = new System.Drawing.Size(43, 23);
            this.btnGetBeamwidth.TabIndex = 115;
            this.btnGetBeamwidth.Text = "Get";
            this.btnGetBeamwidth.UseVisualStyleBackColor = true;
            this.btnGetBeamwidth.Click += new System.EventHandler(this.btnGetBeamwidth_Click);
            // 
            // btnGetGain
            // 
            this.btnGetGain.Location = new System.Drawing.Point(517, 37);
            this.btnGetGain.Name = "btnGetGain";
            this.btnGetGain.Size = new System.Drawing.Size(43, 23);
            this.btnGetGain.TabIndex = 117;
            this.btnGetGain.Text = "Get";
            this.btnGetGain.UseVisualStyleBackColor = true;
            this.btnGetGain.Click += new System.EventHandler(this.btnGetGain_Click);
            // 
            // btnGetBearing
            // 
            this.btnGetBearing.Location = new System.Drawing.Point(517, 63);
            this.btnGetBearing.Name = "btnGetBearing";
            this.btnGetBearing.Size = new System.Drawing.Size(43, 23);
            this.btnGetBearing.TabIndex = 119;
            this.btnGetBearing.Text = "Get";
            this.btnGetBearing.UseVisualStyleBackColor = true;
            this.btnGetBearing.Click += new System.EventHandler(this.btnGetBearing_Click);
            // 
            // btnGetInstallDate
            // 
            this.btnGetInstallDate.Location = new System.Drawing.Point(517, 89);
            this.btnGetInstallDate.Name = "btnGetInstallDate";
            this.btnGetInstallDate.Size = new System.Drawing.Size(43, 23);
            this.btnGetInstallDate.TabIndex = 120;
            this.btnGetInstallDate.Text = "Get";
            this.btnGetInstallDate.UseVisualStyleBackColor = true;
            this.btnGetInstallDate.Click += new System.EventHandler(this.btnGetInstallDate_Click);
            // 
            // btnGetMechTilt
            // 
            this.btnGetMechTilt.Location = new System.Drawing.Point(517, 194);
            this.btnGetMechTilt.Name = "btnGetMechTilt";
            this.btnGetMechTilt.Size = new System.Drawing.Size(43, 23);
            this.btnGetMechTilt.TabIndex = 124;
            this.btnGetMechTilt.Text = "Get";
            this.btnGetMechTilt.UseVisualStyleBackColor = true;
            this.btnGetMechTilt.Click += new System.EventHandler(this.btnGetMechTilt_Click);
            // 
            // btnGetBaseStationID
            // 
            this.btnGetBaseStationID.Location = new System.Drawing.Point(517, 167);
            this.btnGetBaseStationID.Name = "btnGetBaseStationID";
            this.btnGetBaseStationID.Size = new System.Drawing.Size(43, 23);
            this.btnGetBaseStationID.TabIndex = 123;
            this.btnGetBaseStationID.Text = "Get";
            this.btnGetBaseStationID.UseVisualStyleBackColor = true;
            this.btnGetBaseStationID.Click += new System.EventHandler(this.btnGetBaseStationID_Click);
            // 
            // btnGetSectorID
            // 
            this.btnGetSectorID.Location = new System.Drawing.Point(517, 141);
            this.btnGetSectorID.Name = "btnGetSectorID";
            this.btnGetSectorID.Size = new System.Drawing.Size(43, 23);
            this.btnGetSectorID.TabIndex = 122;
            this.btnGetSectorID.Text = "Get";
            this.btnGetSectorID.UseVisualStyleBackColor = true;
            this.btnGetSectorID.Click += new System.EventHandler(this.btnGetSectorID_Click);
            // 
            // btnGetInstallID
            // 
            this.btnGetInstallID.Location = new System.Drawing.Point(517, 115);
            this.btnGetInstallID.Name = "btnGetInstallID";
            this.btnGetInstallID.Size = new System.Drawing.Size(43, 23);
            this.btnGetInstallID.TabIndex = 121;
            this.btnGetInstallID.Text = "Get";
            this.btnGetInstallID.UseVisualStyleBackColor = true;
            this.btnGetInstallID.Click += new System.EventHandler(this.btnGetInstallID_Click);
            // 
            // txtArrayID
            // 
            this.txtArrayID.Location = new System.Drawing.Point(552, 247);
            this.txtArrayID.Name = "txtArrayID";
            this.txtArrayID.ReadOnly = true;
            this.txtArrayID.Size = new System.Drawing.Size(50, 20);
            this.txtArrayID.TabIndex = 138;
            this.txtArrayID.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(512, 250);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(34, 13);
            this.label14.TabIndex = 137;
            this.label14.Text = "Array:";
            // 
            // txtRodID
            // 
            this.txtRodID.Location = new System.Drawing.Point(456, 247);
            this.txtRodID.Name = "txtRodID";
            this.txtRodID.ReadOnly = true;
            this.txtRodID.Size = new System.Drawing.Size(50, 20);
            this.txtRodID.TabIndex = 136;
            this.txtRodID.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(420, 250);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(30, 13);
            this.label13.TabIndex = 135;
            this.label13.Text = "Rod:";
            // 
            // txtBand
            // 
            this.txtBand.Location = new System.Drawing.Point(364, 247);
            this.txtBand.Name = "txtBand";
            this.txtBand.ReadOnly = true;
            this.txtBand.Size = new System.Drawing.Size(50, 20);
            this.txtBand.TabIndex = 134;
            this.txtBand.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(323, 250);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(35, 13);
            this.label12.TabIndex = 133;
            this.label12.Text = "Band:";
            // 
            // btnSetBandB
            // 
            this.btnSetBandB.Location = new System.Drawing.Point(253, 219);
            this.btnSetBandB.Name = "btnSetBandB";
            this.btnSetBandB.Size = new System.Drawing.Size(43, 23);
            this.btnSetBandB.TabIndex = 167;
            this.btnSetBandB.Text = "Set";
            this.btnSetBandB.UseVisualStyleBackColor = true;
            this.btnSetBandB.Click += new System.EventHandler(this.btnSetBandB_Click);
            // 
            // btnGetBandB
            // 
            this.btnGetBandB.Location = new System.Drawing.Point(212, 219);
            this.btnGetBandB.Name = "btnGetBandB";
            this.btnGetBandB.Size = new System.Drawing.Size(43, 23);
            this.btnGetBandB.TabIndex = 166;
            this.btnGetBandB.Text = "Get";
            this.btnGetBandB.UseVisualStyleBackColor = true;
            this.btnGetBandB.Click += new System.EventHandler(this.btnGetBandB_Click);
            // 
            // txtBandsB
            // 
            this.txtBandsB.Location = new System.Drawing.Point(72, 221);
            this.txtBandsB.Name = "txtBandsB";
            this.txtBandsB.Size = new System.Drawing.Size(140, 20);
            this.txtBandsB.TabIndex = 165;
            this.txtBandsB.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(17, 224);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(50, 13);
            this.label20.TabIndex = 164;
            this.label20.Text = "Bands B:";
            // 
            // btnSetBandA
            // 
            this.btnSetBandA.Location = new System.Drawing.Point(253, 193);
            this.btnSetBandA.Name = "btnSetBandA";
            this.btnSetBandA.Size = new System.Drawing.Size(43, 23);
            this.btnSetBandA.TabIndex = 163;
            this.btnSetBandA.Text = "Set";
            this.btnSetBandA.UseVisualStyleBackColor = true;
            this.btnSetBandA.Click += new System.EventHandler(this.btnSetBandA_Click);
            // 
            // btnGetBandA
            // 
            this.btnGetBandA.Location = new System.Drawing.Point(212, 193);
            this.btnGetBandA.Name = "btnGetBandA";
            this.btnGetBandA.Size = new System.Drawing.Size(43, 23);
            this.btnGetBandA.TabIndex = 162;
            this.btnGetBandA.Text = "Get";
            this.btnGetBandA.UseVisualStyleBackColor = true;
            this.btnGetBandA.Click += new System.EventHandler(this.btnGetBandA_Click);
            // 
            // txtBandsA
            // 
            this.txtBandsA.Location = new System.Drawing.Point(72, 195);
            this.txtBandsA.Name = "txtBandsA";
            this.txtBandsA.Size = new System.Drawing.Size(140, 20);
            this.txtBandsA.TabIndex = 161;
            this.txtBandsA.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(17, 198);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(50, 13);
            this.label19.TabIndex = 160;
            this.label19.Text = "Bands A:";
            // 
            // btnSetBand9
            // 
            this.btnSetBand9.Location = new System.Drawing.Point(253, 167);
            this.btnSetBand9.Name = "btnSetBand9";
            this.btnSetBand9.Size = new System.Drawing.Size(43, 23);
            this.btnSetBand9.TabIndex = 159;
            this.btnSetBand9.Text = "Set";
            this.btnSetBand9.UseVisualStyleBackColor = true;
            this.btnSetBand9.Click += new System.EventHandler(this.btnSetBand9_Click);
            // 
            // btnGetBand9
            // 
            this.btnGetBand9.Location = new System.Drawing.Point(212, 167);
            this.btnGetBand9.Name = "btnGetBand9";
            this.btnGetBand9.Size = new System.Drawing.Size(43, 23);
            this.btnGetBand9.TabIndex = 158;
            this.btnGetBand9.Text = "Get";
            this.btnGetBand9.UseVisualStyleBackColor = true;
            this.btnGetBand9.Click += new System.EventHandler(this.btnGetBand9_Click);
            // 
            // txtBands9
            // 
            this.txtBands9.Location = new System.Drawing.Point(72, 169);
            this.txtBands9.Name = "txtBands9";
            this.txtBands9.Size = new System.Drawing.Size(140, 20);
            this.txtBands9.TabIndex = 157;
            this.txtBands9.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(17, 172);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(49, 13);
            this.label18.TabIndex = 156;
            this.label18.Text = "Bands 9:";
            // 
            // btnSetBand8
            // 
            this.btnSetBand8.Location = new System.Drawing.Point(253, 141);
            this.btnSetBand8.Name = "btnSetBand8";
            this.btnSetBand8.Size = new System.Drawing.Size(43, 23);
            this.btnSetBand8.TabIndex = 155;
            this.btnSetBand8.Text = "Set";
            this.btnSetBand8.UseVisualStyleBackColor = true;
            this.btnSetBand8.Click += new System.EventHandler(this.btnSetBand8_Click);
            // 
            // btnGetBand8
            // 
            this.btnGetBand8.Location = new System.Drawing.Point(212, 141);
            this.btnGetBand8.Name = "btnGetBand8";
            this.btnGetBand8.Size = new System.Drawing.Size(43, 23);
            this.btnGetBand8.TabIndex = 154;
            this.btnGetBand8.Text = "Get";
            this.btnGetBand8.UseVisualStyleBackColor = true;
            this.btnGetBand8.Click += new System.EventHandler(this.btnGetBand8_Click);
            // 
            // txtBands8
            // 
            this.txtBands8.Location = new System.Drawing.Point(72, 143);
            this.txtBands8.Name = "txtBands8";
            this.txtBands8.Size = new System.Drawing.Size(140, 20);
            this.txtBands8.TabIndex = 153;
            this.txtBands8.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(17, 146);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(49, 13);
            this.label16.TabIndex = 152;
            this.label16.Text = "Bands 8:";
            // 
            // btnSetBeamwidth
            // 
            this.btnSetBeamwidth.Location = new System.Drawing.Point(253, 245);
            this.btnSetBeamwidth.Name = "btnSetBeamwidth";
            this.btnSetBeamwidth.Size = new System.Drawing.Size(43, 23);
            this.btnSetBeamwidth.TabIndex = 171;
            this.btnSetBeamwidth.Text = "Set";
            this.btnSetBeamwidth.UseVisualStyleBackColor = true;
            this.btnSetBeamwidth.Click += new System.EventHandler(this.btnSetBeamwidth_Click);
            // 
            // btnSetBand3
            // 
            this.btnSetBand3.Location = new System.Drawing.Point(252, 115);
            this.btnSetBand3.Name = "btnSetBand3";
            this.btnSetBand3.Size = new System.Drawing.Size(43, 23);
            this.btnSetBand3.TabIndex = 170;
            this.btnSetBand3.Text = "Set";
            this.btnSetBand3.UseVisualStyleBackColor = true;
            this.btnSetBand3.Click += new System.EventHandler(this.btnSetBand3_Click);
            // 
            // btnSetModel
            // 
            this.btnSetModel.Location = new System.Drawing.Point(252, 89);
            this.btnSetModel.Name = "btnSetModel";
            this.btnSetModel.Size = new System.Drawing.Size(43, 23);
            this.btnSetModel.TabIndex = 169;
            this.btnSetModel.Text = "Set";
            this.btnSetModel.UseVisualStyleBackColor = true;
            this.btnSetModel.Click += new System.EventHandler(this.btnSetModel_Click);
            // 
            // btnSetSerial
            // 
            this.btnSetSerial.Location = new System.Drawing.Point(252, 63);
            this.btnSetSerial.Name = "btnSetSerial";
            this.btnSetSerial.Size = new System.Drawing.Size(43, 23);
            this.btnSetSerial.TabIndex = 168;
            this.btnSetSerial.Text = "Set";
            this.btnSetSerial.UseVisualStyleBackColor = true;
            this.btnSetSerial.Click += new System.EventHandler(this.btnSetSerial_Click);
            // 
            // btnSetMechTilt
            // 
            this.btnSetMechTilt.Location = new System.Drawing.Point(560, 194);
            this.btnSetMechTilt.Name = "btnSetMechTilt";
            this.btnSetMechTilt.Size = new System.Drawing.Size(43, 23);
            this.btnSetMechTilt.TabIndex = 174;
            this.btnSetMechTilt.Text = "Set";
            this.btnSetMechTilt.UseVisualStyleBackColor = true;
            this.btnSetMechTilt.Click += new System.EventHandler(this.btnSetMechTilt_Click);
            // 
            // btnSetBearing
            // 
            this.btnSetBearing.Location = new System.Drawing.Point(559, 63);
            this.btnSetBearing.Name = "btnSetBearing";
            this.btnSetBearing.Size = new System.Drawing.Size(43, 23);
            this.btnSetBearing.TabIndex = 173;
            this.btnSetBearing.Text = "Set";
            this.btnSetBearing.UseVisualStyleBackColor = true;
            this.btnSetBearing.Click += new System.EventHandler(this.btnSetBearing_Click);
            // 
            // btnSetGain
            // 
            this.btnSetGain.Location = new System.Drawing.Point(559, 37);
            this.btnSetGain.Name = "btnSetGain";
            this.btnSetGain.Size = new System.Drawing.Size(43, 23);
            this.btnSetGain.TabIndex = 172;
            this.btnSetGain.Text = "Set";
            this.btnSetGain.UseVisualStyleBackColor = true;
            this.btnSetGain.Click += new System.EventHandler(this.btnSetGain_Click);
            // 
            // btnSetMaxTilt
            // 
            this.btnSetMaxTilt.Location = new System.Drawing.Point(253, 37);
            this.btnSetMaxTilt.Name = "btnSetMaxTilt";
            this.btnSetMaxTilt.Size = new System.Drawing.Size(43, 23);
            this.btnSetMaxTilt.TabIndex = 182;
            this.btnSetMaxTilt.Text = "Set";
            this.btnSetMaxTilt.UseVisualStyleBackColor = true;
            this.btnSetMaxTilt.Click += new System.EventHandler(this.btnSetMaxTilt_Click);
            // 
            // btnGetMaxTilt
            // 
            this.btnGetMaxTilt.Location = new System.Drawing.Point(212, 37);
            this.btnGetMaxTilt.Name = "btnGetMaxTilt";
            this.btnGetMaxTilt.Size = new System.Drawing.Size(43, 23);
            this.btnGetMaxTilt.TabIndex = 181;
            this.btnGetMaxTilt.Text = "Get";
            this.btnGetMaxTilt.UseVisualStyleBackColor = true;
            this.btnGetMaxTilt.Click += new System.EventHandler(this.btnGetMaxTilt_Click);
            // 
            // txtMaxTilt
            // 
            this.txtMaxTilt.Location = new System.Drawing.Point(72, 39);
            this.txtMaxTilt.Name = "txtMaxTilt";
            this.txtMaxTilt.Size = new System.Drawing.Size(140, 20);
            this.txtMaxTilt.TabIndex = 180;
            this.txtMaxTilt.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(18, 42);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(47, 13);
            this.label21.TabIndex = 179;
            this.label21.Text = "Max Tilt:";
            // 
            // btnSetMinTilt
            // 
            this.btnSetMinTilt.Location = new System.Drawing.Point(253, 11);
            this.btnSetMinTilt.Name = "btnSetMinTilt";
            this.btnSetMinTilt.Size = new System.Drawing.Size(43, 23);
            this.btnSetMinTilt.TabIndex = 178;
            this.btnSetMinTilt.Text = "Set";
            this.btnSetMinTilt.UseVisualStyleBackColor = true;
            this.btnSetMinTilt.Click += new System.EventHandler(this.btnSetMinTilt_Click);
            // 
            // btnGetMinTilt
            // 
            this.btnGetMinTilt.Location = new System.Drawing.Point(212, 11);
            this.btnGetMinTilt.Name = "btnGetMinTilt";
            this.btnGetMinTilt.Size = new System.Drawing.Size(43, 23);
            this.btnGetMinTilt.TabIndex = 177;
            this.btnGetMinTilt.Text = "Get";
            this.btnGetMinTilt.UseVisualStyleBackColor = true;
            this.btnGetMinTilt.Click += new System.EventHandler(this.btnGetMinTilt_Click);
            // 
            // txtMinTilt
            // 
            this.txtMinTilt.Location = new System.Drawing.Point(72, 13);
            this.txtMinTilt.Name = "txtMinTilt";
            this.txtMinTilt.Size = new System.Drawing.Size(140, 20);
            this.txtMinTilt.TabIndex = 176;
            this.txtMinTilt.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(22, 16);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(44, 13);
            this.label15.TabIndex = 175;
            this.label15.Text = "Min Tilt:";
            // 
            // uSubunitMRET
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnSetMaxTilt);
            this.Controls.Add(this.btnGetMaxTilt);
            this.Controls.Add(this.txtMaxTilt);
            this.Controls.Add(this.label21);
            this.Controls.Add(this.btnSetMinTilt);
            this.Controls.Add(this.btnGetMinTilt);
            this.Controls.Add(this.txtMinTilt);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.btnSetMechTilt);
            this.Controls.Add(this.btnSetBearing);
            this.Controls.Add(this.btnSetGain);
            this.Controls.Add(this.btnSetBeamwidth);
            this.Controls.Add(this.btnSetBand3);
            this.Controls.Add(this.btnSetModel);
            this.Controls.Add(this.btnSetSerial);
            this.Controls.Add(this.btnSetBandB);
            this.Controls.Add(this.btnGetBandB);
            this.Controls.Add(this.txtBandsB);
            this.Controls.Add(this.label20);
            this.Controls.Add(this.btnSetBandA);
            this.Controls.Add(this.btnGetBandA);
            this.Controls.Add(this.txtBandsA);
            this.Controls.Add(this.label19);
            this.Controls.Add(this.btnSetBand9);
            this.Controls.Add(this.btnGetBand9);
            this.Controls.Add(this.txtBands9);
            this.Controls.Add(this.label18);
            this.Controls.Add(this.btnSetBand8);
            this.Controls.Add(this.btnGetBand8);
            this.Controls.Add(this.txtBands8);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.txtArrayID);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.txtRodID);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.txtBand);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.btnGetMechTilt);
            this.Controls.Add(this.btnGetBaseStationID);
            this.Controls.Add(this.btnGetSectorID);
            this.Controls.Add(this.btnGetInstallID);
            this.Controls.Add(this.btnGetInstallDate);
            this.Controls.Add(this.btnGetBearing);
            this.Controls.Add(this.btnGetGain);
            this.Controls.Add(this.btnGetBeamwidth);
            this.Controls.Add(this.btnGetBand3);
            this.Controls.Add(this.btnGetModel);
            this.Controls.Add(this.btnGetSerial);
            this.Controls.Add(this.btnSetBaseStationID);
            this.Controls.Add(this.txtBasestation);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.btnSetSectorID);
            this.Controls.Add(this.btnSetInstallID);
            this.Controls.Add(this.btnSetInstallDate);
            this.Controls.Add(this.txtMechTilt);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtBearing);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtSectorID);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtInstallDate);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtInstallID);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.txtGain);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtBeamWidth);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtBands3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtSN);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.txtModel);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.btnGetTilt);
            this.Controls.Add(this.btnSetTilt);
            this.Controls.Add(this.txtTilt);
            this.Controls.Add(this.label17);
            this.Controls.Add(this.btnCal);
            this.Controls.Add(this.btnGetAllDeviceData);
            this.Controls.Add(this.btnClearAlarm);
            this.Controls.Add(this.btnGetAlarm);
            this.Controls.Add(this.txtMessage);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "uSubunitMRET";
            this.Size = new System.Drawing.Size(605, 450);
            this.Load += new System.EventHandler(this.uSubunitMRET_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox txtMessage;
        private System.Windows.Forms.Button btnGetTilt;
        private System.Windows.Forms.Button btnSetTilt;
        private System.Windows.Forms.TextBox txtTilt;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Button btnCal;
        private System.Windows.Forms.Button btnGetAllDeviceData;
        private System.Windows.Forms.Button btnClearAlarm;
        private System.Windows.Forms.Button btnGetAlarm;
        private System.Windows.Forms.TextBox txtSN;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox txtModel;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtBands3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtBeamWidth;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtGain;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtMechTilt;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtBearing;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtSectorID;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtInstallDate;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtInstallID;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Button btnSetInstallDate;
        private System.Windows.Forms.Button btnSetInstallID;
        private System.Windows.Forms.Button btnSetSectorID;
        private System.Windows.Forms.Button btnSetBaseStationID;
        private System.Windows.Forms.TextBox txtBasestation;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Button btnGetSerial;
        private System.Windows.Forms.Button btnGetModel;
        private System.Windows.Forms.Button btnGetBand3;
        private System.Windows.Forms.Button btnGetBeamwidth;
        private System.Windows.Forms.Button btnGetGain;
        private System.Windows.Forms.Button btnGetBearing;
        private System.Windows.Forms.Button btnGetInstallDate;
        private System.Windows.Forms.Button btnGetMechTilt;
        private System.Windows.Forms.Button btnGetBaseStationID;
        private System.Windows.Forms.Button btnGetSectorID;
        private System.Windows.Forms.Button btnGetInstallID;
        private System.Windows.Forms.TextBox txtArrayID;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox txtRodID;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox txtBand;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Button btnSetBandB;
        private System.Windows.Forms.Button btnGetBandB;
        private System.Windows.Forms.TextBox txtBandsB;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Button btnSetBandA;
        private System.Windows.Forms.Button btnGetBandA;
        private System.Windows.Forms.TextBox txtBandsA;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Button btnSetBand9;
        private System.Windows.Forms.Button btnGetBand9;
        private System.Windows.Forms.TextBox txtBands9;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Button btnSetBand8;
        private System.Windows.Forms.Button btnGetBand8;
        private System.Windows.Forms.TextBox txtBands8;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Button btnSetBeamwidth;
        private System.Windows.Forms.Button btnSetBand3;
        private System.Windows.Forms.Button btnSetModel;
        private System.Windows.Forms.Button btnSetSerial;
        private System.Windows.Forms.Button btnSetMechTilt;
        private System.Windows.Forms.Button btnSetBearing;
        private System.Windows.Forms.Button btnSetGain;
        private System.Windows.Forms.Button btnSetMaxTilt;
        private System.Windows.Forms.Button btnGetMaxTilt;
        private System.Windows.Forms.TextBox txtMaxTilt;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Button btnSetMinTilt;
        private System.Windows.Forms.Button btnGetMinTilt;
        private System.Windows.Forms.TextBox txtMinTilt;
        private System.Windows.Forms.Label label15;
    }
}
