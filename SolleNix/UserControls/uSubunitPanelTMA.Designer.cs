namespace SolleNix.UserControls
{
    partial class uSubunitPanelTMA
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
            this.txtGainRes = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtType = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtTxBand = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtRxBand = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtModel = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboMode = new System.Windows.Forms.ComboBox();
            this.btnGetMode = new System.Windows.Forms.Button();
            this.btnSetMode = new System.Windows.Forms.Button();
            this.btnGetGain = new System.Windows.Forms.Button();
            this.btnSetGain = new System.Windows.Forms.Button();
            this.txtAlarm = new System.Windows.Forms.TextBox();
            this.label35 = new System.Windows.Forms.Label();
            this.txtMinGain = new System.Windows.Forms.TextBox();
            this.label36 = new System.Windows.Forms.Label();
            this.label37 = new System.Windows.Forms.Label();
            this.txtMaxGain = new System.Windows.Forms.TextBox();
            this.txtGain = new System.Windows.Forms.TextBox();
            this.label39 = new System.Windows.Forms.Label();
            this.btnClearAlarm = new System.Windows.Forms.Button();
            this.btnGetAlarm = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtGainRes
            // 
            this.txtGainRes.Location = new System.Drawing.Point(293, 66);
            this.txtGainRes.Name = "txtGainRes";
            this.txtGainRes.ReadOnly = true;
            this.txtGainRes.Size = new System.Drawing.Size(50, 20);
            this.txtGainRes.TabIndex = 51;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(258, 69);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(29, 13);
            this.label6.TabIndex = 50;
            this.label6.Text = "Res:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtType
            // 
            this.txtType.Location = new System.Drawing.Point(243, 14);
            this.txtType.Name = "txtType";
            this.txtType.ReadOnly = true;
            this.txtType.Size = new System.Drawing.Size(100, 20);
            this.txtType.TabIndex = 49;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(203, 17);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(34, 13);
            this.label5.TabIndex = 48;
            this.label5.Text = "Type:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtTxBand
            // 
            this.txtTxBand.Location = new System.Drawing.Point(243, 40);
            this.txtTxBand.Name = "txtTxBand";
            this.txtTxBand.ReadOnly = true;
            this.txtTxBand.Size = new System.Drawing.Size(100, 20);
            this.txtTxBand.TabIndex = 46;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(185, 43);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(52, 13);
            this.label4.TabIndex = 45;
            this.label4.Text = "TX Band:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtRxBand
            // 
            this.txtRxBand.Location = new System.Drawing.Point(72, 40);
            this.txtRxBand.Name = "txtRxBand";
            this.txtRxBand.ReadOnly = true;
            this.txtRxBand.Size = new System.Drawing.Size(100, 20);
            this.txtRxBand.TabIndex = 42;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 43);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 13);
            this.label3.TabIndex = 41;
            this.label3.Text = "RX Band:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtModel
            // 
            this.txtModel.Location = new System.Drawing.Point(72, 14);
            this.txtModel.Name = "txtModel";
            this.txtModel.ReadOnly = true;
            this.txtModel.Size = new System.Drawing.Size(100, 20);
            this.txtModel.TabIndex = 40;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(27, 17);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(39, 13);
            this.label2.TabIndex = 39;
            this.label2.Text = "Model:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboMode
            // 
            this.comboMode.FormattingEnabled = true;
            this.comboMode.Location = new System.Drawing.Point(72, 94);
            this.comboMode.Name = "comboMode";
            this.comboMode.Size = new System.Drawing.Size(100, 21);
            this.comboMode.TabIndex = 38;
            // 
            // btnGetMode
            // 
            this.btnGetMode.Location = new System.Drawing.Point(174, 92);
            this.btnGetMode.Name = "btnGetMode";
            this.btnGetMode.Size = new System.Drawing.Size(40, 23);
            this.btnGetMode.TabIndex = 37;
            this.btnGetMode.Text = "Get";
            this.btnGetMode.UseVisualStyleBackColor = true;
            this.btnGetMode.Click += new System.EventHandler(this.btnGetMode_Click);
            // 
            // btnSetMode
            // 
            this.btnSetMode.Location = new System.Drawing.Point(216, 92);
            this.btnSetMode.Name = "btnSetMode";
            this.btnSetMode.Size = new System.Drawing.Size(40, 23);
            this.btnSetMode.TabIndex = 36;
            this.btnSetMode.Text = "Set";
            this.btnSetMode.UseVisualStyleBackColor = true;
            this.btnSetMode.Click += new System.EventHandler(this.btnSetMode_Click);
            // 
            // btnGetGain
            // 
            this.btnGetGain.Location = new System.Drawing.Point(174, 121);
            this.btnGetGain.Name = "btnGetGain";
            this.btnGetGain.Size = new System.Drawing.Size(40, 23);
            this.btnGetGain.TabIndex = 35;
            this.btnGetGain.Text = "Get";
            this.btnGetGain.UseVisualStyleBackColor = true;
            this.btnGetGain.Click += new System.EventHandler(this.btnGetGain_Click);
            // 
            // btnSetGain
            // 
            this.btnSetGain.Location = new System.Drawing.Point(216, 121);
            this.btnSetGain.Name = "btnSetGain";
            this.btnSetGain.Size = new System.Drawing.Size(40, 23);
            this.btnSetGain.TabIndex = 34;
            this.btnSetGain.Text = "Set";
            this.btnSetGain.UseVisualStyleBackColor = true;
            this.btnSetGain.Click += new System.EventHandler(this.btnSetGain_Click);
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
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(34, 126);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(32, 13);
            this.label35.TabIndex = 26;
            this.label35.Text = "Gain:";
            this.label35.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtMinGain
            // 
            this.txtMinGain.Location = new System.Drawing.Point(72, 66);
            this.txtMinGain.Name = "txtMinGain";
            this.txtMinGain.ReadOnly = true;
            this.txtMinGain.Size = new System.Drawing.Size(50, 20);
            this.txtMinGain.TabIndex = 19;
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(14, 69);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(52, 13);
            this.label36.TabIndex = 18;
            this.label36.Text = "Min Gain:";
            this.label36.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(136, 69);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(55, 13);
            this.label37.TabIndex = 20;
            this.label37.Text = "Max Gain:";
            this.label37.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtMaxGain
            // 
            this.txtMaxGain.Location = new System.Drawing.Point(197, 66);
            this.txtMaxGain.Name = "txtMaxGain";
            this.txtMaxGain.ReadOnly = true;
            this.txtMaxGain.Size = new System.Drawing.Size(50, 20);
            this.txtMaxGain.TabIndex = 21;
            // 
            // txtGain
            // 
            this.txtGain.Location = new System.Drawing.Point(72, 123);
            this.txtGain.Name = "txtGain";
            this.txtGain.Size = new System.Drawing.Size(100, 20);
            this.txtGain.TabIndex = 23;
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Location = new System.Drawing.Point(29, 97);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(37, 13);
            this.label39.TabIndex = 22;
            this.label39.Text = "Mode:";
            this.label39.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnClearAlarm
            // 
            this.btnClearAlarm.Location = new System.Drawing.Point(270, 121);
            this.btnClearAlarm.Name = "btnClearAlarm";
            this.btnClearAlarm.Size = new System.Drawing.Size(82, 23);
            this.btnClearAlarm.TabIndex = 87;
            this.btnClearAlarm.Text = "Clear Alarm";
            this.btnClearAlarm.UseVisualStyleBackColor = true;
            this.btnClearAlarm.Click += new System.EventHandler(this.btnClearAlarm_Click);
            // 
            // btnGetAlarm
            // 
            this.btnGetAlarm.Location = new System.Drawing.Point(270, 92);
            this.btnGetAlarm.Name = "btnGetAlarm";
            this.btnGetAlarm.Size = new System.Drawing.Size(82, 23);
            this.btnGetAlarm.TabIndex = 86;
            this.btnGetAlarm.Text = "Get Alarm";
            this.btnGetAlarm.UseVisualStyleBackColor = true;
            this.btnGetAlarm.Click += new System.EventHandler(this.btnGetAlarm_Click);
            // 
            // uSubunitPanelTMA
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnClearAlarm);
            this.Controls.Add(this.btnGetAlarm);
            this.Controls.Add(this.txtGainRes);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtModel);
            this.Controls.Add(this.txtType);
            this.Controls.Add(this.label39);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtGain);
            this.Controls.Add(this.txtTxBand);
            this.Controls.Add(this.txtMaxGain);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label37);
            this.Controls.Add(this.txtRxBand);
            this.Controls.Add(this.label36);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtMinGain);
            this.Controls.Add(this.label35);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtAlarm);
            this.Controls.Add(this.comboMode);
            this.Controls.Add(this.btnSetGain);
            this.Controls.Add(this.btnGetMode);
            this.Controls.Add(this.btnGetGain);
            this.Controls.Add(this.btnSetMode);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "uSubunitPanelTMA";
            this.Size = new System.Drawing.Size(360, 200);
            this.Load += new System.EventHandler(this.uDevice_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.TextBox txtMinGain;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.TextBox txtMaxGain;
        private System.Windows.Forms.TextBox txtGain;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.TextBox txtAlarm;
        private System.Windows.Forms.ComboBox comboMode;
        private System.Windows.Forms.Button btnGetMode;
        private System.Windows.Forms.Button btnSetMode;
        private System.Windows.Forms.Button btnGetGain;
        private System.Windows.Forms.Button btnSetGain;
        private System.Windows.Forms.TextBox txtModel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtGainRes;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtType;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtTxBand;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtRxBand;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnClearAlarm;
        private System.Windows.Forms.Button btnGetAlarm;
    }
}
