namespace SolleNix.UserControls
{
    partial class uSubunitPanelASD
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label3 = new System.Windows.Forms.Label();
            this.txtTiltPrecision = new System.Windows.Forms.TextBox();
            this.txtRollPrecision = new System.Windows.Forms.TextBox();
            this.txtAzPrecision = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnGetTilt = new System.Windows.Forms.Button();
            this.btnGetARoll = new System.Windows.Forms.Button();
            this.btnGetAz = new System.Windows.Forms.Button();
            this.txtAlarm = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtASDTargetTilt = new System.Windows.Forms.TextBox();
            this.txtASDTargetRoll = new System.Windows.Forms.TextBox();
            this.txtASDTargetAz = new System.Windows.Forms.TextBox();
            this.txtASDCalTilt = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.txtASDCalRoll = new System.Windows.Forms.TextBox();
            this.txtASDCalAz = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.btnClearAlarm = new System.Windows.Forms.Button();
            this.btnGetAlarm = new System.Windows.Forms.Button();
            this.btnSetAz = new System.Windows.Forms.Button();
            this.btnAutoAz = new System.Windows.Forms.Button();
            this.btnSetRoll = new System.Windows.Forms.Button();
            this.btnAutoRoll = new System.Windows.Forms.Button();
            this.btnSetTilt = new System.Windows.Forms.Button();
            this.btnAutoTilt = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(129, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(50, 13);
            this.label3.TabIndex = 46;
            this.label3.Text = "Precision";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtTiltPrecision
            // 
            this.txtTiltPrecision.BackColor = System.Drawing.SystemColors.Control;
            this.txtTiltPrecision.Location = new System.Drawing.Point(132, 77);
            this.txtTiltPrecision.Name = "txtTiltPrecision";
            this.txtTiltPrecision.ReadOnly = true;
            this.txtTiltPrecision.Size = new System.Drawing.Size(65, 20);
            this.txtTiltPrecision.TabIndex = 43;
            // 
            // txtRollPrecision
            // 
            this.txtRollPrecision.BackColor = System.Drawing.SystemColors.Control;
            this.txtRollPrecision.Location = new System.Drawing.Point(132, 51);
            this.txtRollPrecision.Name = "txtRollPrecision";
            this.txtRollPrecision.ReadOnly = true;
            this.txtRollPrecision.Size = new System.Drawing.Size(65, 20);
            this.txtRollPrecision.TabIndex = 44;
            // 
            // txtAzPrecision
            // 
            this.txtAzPrecision.BackColor = System.Drawing.SystemColors.Control;
            this.txtAzPrecision.Location = new System.Drawing.Point(132, 25);
            this.txtAzPrecision.Name = "txtAzPrecision";
            this.txtAzPrecision.ReadOnly = true;
            this.txtAzPrecision.Size = new System.Drawing.Size(65, 20);
            this.txtAzPrecision.TabIndex = 45;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(62, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 13);
            this.label2.TabIndex = 42;
            this.label2.Text = "Current";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnGetTilt
            // 
            this.btnGetTilt.Location = new System.Drawing.Point(266, 76);
            this.btnGetTilt.Name = "btnGetTilt";
            this.btnGetTilt.Size = new System.Drawing.Size(83, 23);
            this.btnGetTilt.TabIndex = 41;
            this.btnGetTilt.Text = "Get";
            this.btnGetTilt.UseVisualStyleBackColor = true;
            this.btnGetTilt.Click += new System.EventHandler(this.btnGetTilt_Click);
            // 
            // btnGetARoll
            // 
            this.btnGetARoll.Location = new System.Drawing.Point(266, 50);
            this.btnGetARoll.Name = "btnGetARoll";
            this.btnGetARoll.Size = new System.Drawing.Size(83, 23);
            this.btnGetARoll.TabIndex = 39;
            this.btnGetARoll.Text = "Get";
            this.btnGetARoll.UseVisualStyleBackColor = true;
            this.btnGetARoll.Click += new System.EventHandler(this.btnGetARoll_Click);
            // 
            // btnGetAz
            // 
            this.btnGetAz.Location = new System.Drawing.Point(266, 23);
            this.btnGetAz.Name = "btnGetAz";
            this.btnGetAz.Size = new System.Drawing.Size(83, 23);
            this.btnGetAz.TabIndex = 37;
            this.btnGetAz.Text = "Get";
            this.btnGetAz.UseVisualStyleBackColor = true;
            this.btnGetAz.Click += new System.EventHandler(this.btnGetAz_Click);
            // 
            // txtAlarm
            // 
            this.txtAlarm.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtAlarm.Location = new System.Drawing.Point(0, 159);
            this.txtAlarm.Multiline = true;
            this.txtAlarm.Name = "txtAlarm";
            this.txtAlarm.ReadOnly = true;
            this.txtAlarm.Size = new System.Drawing.Size(360, 41);
            this.txtAlarm.TabIndex = 34;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(196, 9);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(38, 13);
            this.label13.TabIndex = 16;
            this.label13.Text = "Target";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtASDTargetTilt
            // 
            this.txtASDTargetTilt.Location = new System.Drawing.Point(199, 77);
            this.txtASDTargetTilt.Name = "txtASDTargetTilt";
            this.txtASDTargetTilt.Size = new System.Drawing.Size(65, 20);
            this.txtASDTargetTilt.TabIndex = 12;
            // 
            // txtASDTargetRoll
            // 
            this.txtASDTargetRoll.Location = new System.Drawing.Point(199, 51);
            this.txtASDTargetRoll.Name = "txtASDTargetRoll";
            this.txtASDTargetRoll.Size = new System.Drawing.Size(65, 20);
            this.txtASDTargetRoll.TabIndex = 13;
            // 
            // txtASDTargetAz
            // 
            this.txtASDTargetAz.Location = new System.Drawing.Point(199, 25);
            this.txtASDTargetAz.Name = "txtASDTargetAz";
            this.txtASDTargetAz.Size = new System.Drawing.Size(65, 20);
            this.txtASDTargetAz.TabIndex = 14;
            // 
            // txtASDCalTilt
            // 
            this.txtASDCalTilt.Location = new System.Drawing.Point(65, 77);
            this.txtASDCalTilt.Name = "txtASDCalTilt";
            this.txtASDCalTilt.ReadOnly = true;
            this.txtASDCalTilt.Size = new System.Drawing.Size(65, 20);
            this.txtASDCalTilt.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(17, 80);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(42, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Cal Tilt:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(13, 56);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(46, 13);
            this.label12.TabIndex = 8;
            this.label12.Text = "Cal Roll:";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtASDCalRoll
            // 
            this.txtASDCalRoll.Location = new System.Drawing.Point(65, 51);
            this.txtASDCalRoll.Name = "txtASDCalRoll";
            this.txtASDCalRoll.ReadOnly = true;
            this.txtASDCalRoll.Size = new System.Drawing.Size(65, 20);
            this.txtASDCalRoll.TabIndex = 9;
            // 
            // txtASDCalAz
            // 
            this.txtASDCalAz.Location = new System.Drawing.Point(65, 25);
            this.txtASDCalAz.Name = "txtASDCalAz";
            this.txtASDCalAz.ReadOnly = true;
            this.txtASDCalAz.Size = new System.Drawing.Size(65, 20);
            this.txtASDCalAz.TabIndex = 11;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(19, 28);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(40, 13);
            this.label14.TabIndex = 10;
            this.label14.Text = "Cal Az:";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnClearAlarm
            // 
            this.btnClearAlarm.Location = new System.Drawing.Point(267, 130);
            this.btnClearAlarm.Name = "btnClearAlarm";
            this.btnClearAlarm.Size = new System.Drawing.Size(82, 23);
            this.btnClearAlarm.TabIndex = 85;
            this.btnClearAlarm.Text = "Clear Alarm";
            this.btnClearAlarm.UseVisualStyleBackColor = true;
            this.btnClearAlarm.Click += new System.EventHandler(this.btnClearAlarm_Click);
            // 
            // btnGetAlarm
            // 
            this.btnGetAlarm.Location = new System.Drawing.Point(179, 130);
            this.btnGetAlarm.Name = "btnGetAlarm";
            this.btnGetAlarm.Size = new System.Drawing.Size(82, 23);
            this.btnGetAlarm.TabIndex = 84;
            this.btnGetAlarm.Text = "Get Alarm";
            this.btnGetAlarm.UseVisualStyleBackColor = true;
            this.btnGetAlarm.Click += new System.EventHandler(this.btnGetAlarm_Click);
            // 
            // btnSetAz
            // 
            this.btnSetAz.Location = new System.Drawing.Point(5, 103);
            this.btnSetAz.Name = "btnSetAz";
            this.btnSetAz.Size = new System.Drawing.Size(83, 23);
            this.btnSetAz.TabIndex = 86;
            this.btnSetAz.Text = "Set Az";
            this.btnSetAz.UseVisualStyleBackColor = true;
            this.btnSetAz.Click += new System.EventHandler(this.btnSetAz_Click);
            // 
            // btnAutoAz
            // 
            this.btnAutoAz.Location = new System.Drawing.Point(91, 103);
            this.btnAutoAz.Name = "btnAutoAz";
            this.btnAutoAz.Size = new System.Drawing.Size(83, 23);
            this.btnAutoAz.TabIndex = 87;
            this.btnAutoAz.Text = "Auto Az";
            this.btnAutoAz.UseVisualStyleBackColor = true;
            this.btnAutoAz.Click += new System.EventHandler(this.btnAutoAz_Click);
            // 
            // btnSetRoll
            // 
            this.btnSetRoll.Location = new System.Drawing.Point(179, 103);
            this.btnSetRoll.Name = "btnSetRoll";
            this.btnSetRoll.Size = new System.Drawing.Size(83, 23);
            this.btnSetRoll.TabIndex = 88;
            this.btnSetRoll.Text = "Set Roll";
            this.btnSetRoll.UseVisualStyleBackColor = true;
            this.btnSetRoll.Click += new System.EventHandler(this.btnSetRoll_Click);
            // 
            // btnAutoRoll
            // 
            this.btnAutoRoll.Location = new System.Drawing.Point(267, 103);
            this.btnAutoRoll.Name = "btnAutoRoll";
            this.btnAutoRoll.Size = new System.Drawing.Size(83, 23);
            this.btnAutoRoll.TabIndex = 89;
            this.btnAutoRoll.Text = "Auto Roll";
            this.btnAutoRoll.UseVisualStyleBackColor = true;
            this.btnAutoRoll.Click += new System.EventHandler(this.btnAutoRoll_Click);
            // 
            // btnSetTilt
            // 
            this.btnSetTilt.Location = new System.Drawing.Point(5, 130);
            this.btnSetTilt.Name = "btnSetTilt";
            this.btnSetTilt.Size = new System.Drawing.Size(83, 23);
            this.btnSetTilt.TabIndex = 90;
            this.btnSetTilt.Text = "Set Tilt";
            this.btnSetTilt.UseVisualStyleBackColor = true;
            this.btnSetTilt.Click += new System.EventHandler(this.btnSetTilt_Click);
            // 
            // btnAutoTilt
            // 
            this.btnAutoTilt.Location = new System.Drawing.Point(91, 130);
            this.btnAutoTilt.Name = "btnAutoTilt";
            this.btnAutoTilt.Size = new System.Drawing.Size(83, 23);
            this.btnAutoTilt.TabIndex = 91;
            this.btnAutoTilt.Text = "Auto Tilt";
            this.btnAutoTilt.UseVisualStyleBackColor = true;
            this.btnAutoTilt.Click += new System.EventHandler(this.btnAutoTilt_Click);
            // 
            // uSubunitPanelASD
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnAutoTilt);
            this.Controls.Add(this.btnSetTilt);
            this.Controls.Add(this.btnAutoRoll);
            this.Controls.Add(this.btnSetRoll);
            this.Controls.Add(this.btnAutoAz);
            this.Controls.Add(this.btnSetAz);
            this.Controls.Add(this.btnClearAlarm);
            this.Controls.Add(this.btnGetAlarm);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtASDCalAz);
            this.Controls.Add(this.txtTiltPrecision);
            this.Controls.Add(this.txtASDCalRoll);
            this.Controls.Add(this.txtRollPrecision);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.txtAzPrecision);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtASDCalTilt);
            this.Controls.Add(this.btnGetTilt);
            this.Controls.Add(this.txtASDTargetAz);
            this.Controls.Add(this.txtASDTargetRoll);
            this.Controls.Add(this.btnGetARoll);
            this.Controls.Add(this.txtASDTargetTilt);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.btnGetAz);
            this.Controls.Add(this.txtAlarm);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "uSubunitPanelASD";
            this.Size = new System.Drawing.Size(360, 200);
            this.Load += new System.EventHandler(this.uDevice_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.TextBox txtASDCalTilt;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox txtASDCalRoll;
        private System.Windows.Forms.TextBox txtASDCalAz;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox txtASDTargetTilt;
        private System.Windows.Forms.TextBox txtASDTargetRoll;
        private System.Windows.Forms.TextBox txtASDTargetAz;
        private System.Windows.Forms.TextBox txtAlarm;
        private System.Windows.Forms.Button btnGetTilt;
        private System.Windows.Forms.Button btnGetARoll;
        private System.Windows.Forms.Button btnGetAz;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtTiltPrecision;
        private System.Windows.Forms.TextBox txtRollPrecision;
        private System.Windows.Forms.TextBox txtAzPrecision;
        private System.Windows.Forms.Button btnClearAlarm;
        private System.Windows.Forms.Button btnGetAlarm;
        private System.Windows.Forms.Button btnSetAz;
        private System.Windows.Forms.Button btnAutoAz;
        private System.Windows.Forms.Button btnSetRoll;
        private System.Windows.Forms.Button btnAutoRoll;
        private System.Windows.Forms.Button btnSetTilt;
        private System.Windows.Forms.Button btnAutoTilt;
    }
}
