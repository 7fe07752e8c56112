namespace SolleNix.UserControls
{
    partial class uDevicePanel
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(uDevicePanel));
            this.grpMain = new System.Windows.Forms.GroupBox();
            this.txtSW = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtHW = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.btnFWDownload = new System.Windows.Forms.Button();
            this.comboMode = new System.Windows.Forms.ComboBox();
            this.btnSetMode = new System.Windows.Forms.Button();
            this.txtStatus = new System.Windows.Forms.TextBox();
            this.tabSubunit = new System.Windows.Forms.TabControl();
            this.pictureBoxProduct = new System.Windows.Forms.PictureBox();
            this.btnReadData = new System.Windows.Forms.Button();
            this.txtDeviceId = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtProduct = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deviceImageList = new System.Windows.Forms.ImageList(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.grpMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxProduct)).BeginInit();
            this.SuspendLayout();
            // 
            // grpMain
            // 
            this.grpMain.Controls.Add(this.txtSW);
            this.grpMain.Controls.Add(this.label5);
            this.grpMain.Controls.Add(this.txtHW);
            this.grpMain.Controls.Add(this.label6);
            this.grpMain.Controls.Add(this.btnFWDownload);
            this.grpMain.Controls.Add(this.comboMode);
            this.grpMain.Controls.Add(this.btnSetMode);
            this.grpMain.Controls.Add(this.txtStatus);
            this.grpMain.Controls.Add(this.tabSubunit);
            this.grpMain.Controls.Add(this.pictureBoxProduct);
            this.grpMain.Controls.Add(this.btnReadData);
            this.grpMain.Controls.Add(this.txtDeviceId);
            this.grpMain.Controls.Add(this.label2);
            this.grpMain.Controls.Add(this.txtProduct);
            this.grpMain.Controls.Add(this.label7);
            this.grpMain.Location = new System.Drawing.Point(3, 3);
            this.grpMain.Name = "grpMain";
            this.grpMain.Size = new System.Drawing.Size(366, 367);
            this.grpMain.TabIndex = 14;
            this.grpMain.TabStop = false;
            this.grpMain.Text = "Device";
            // 
            // txtSW
            // 
            this.txtSW.Location = new System.Drawing.Point(128, 87);
            this.txtSW.Name = "txtSW";
            this.txtSW.ReadOnly = true;
            this.txtSW.Size = new System.Drawing.Size(152, 20);
            this.txtSW.TabIndex = 66;
            this.txtSW.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(75, 90);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(47, 13);
            this.label5.TabIndex = 65;
            this.label5.Text = "SW Ver:";
            // 
            // txtHW
            // 
            this.txtHW.Location = new System.Drawing.Point(128, 61);
            this.txtHW.Name = "txtHW";
            this.txtHW.ReadOnly = true;
            this.txtHW.Size = new System.Drawing.Size(152, 20);
            this.txtHW.TabIndex = 64;
            this.txtHW.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(74, 64);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(48, 13);
            this.label6.TabIndex = 63;
            this.label6.Text = "HW Ver:";
            // 
            // btnFWDownload
            // 
            this.btnFWDownload.Location = new System.Drawing.Point(284, 61);
            this.btnFWDownload.Name = "btnFWDownload";
            this.btnFWDownload.Size = new System.Drawing.Size(76, 46);
            this.btnFWDownload.TabIndex = 62;
            this.btnFWDownload.Text = "FW Download";
            this.btnFWDownload.UseVisualStyleBackColor = true;
            this.btnFWDownload.Click += new System.EventHandler(this.btnFWDownload_Click);
            // 
            // comboMode
            // 
            this.comboMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboMode.FormattingEnabled = true;
            this.comboMode.Items.AddRange(new object[] {
            "ASD",
            "ASD+GLS",
            "RAE"});
            this.comboMode.Location = new System.Drawing.Point(128, 111);
            this.comboMode.Name = "comboMode";
            this.comboMode.Size = new System.Drawing.Size(154, 21);
            this.comboMode.TabIndex = 61;
            // 
            // btnSetMode
            // 
            this.btnSetMode.Location = new System.Drawing.Point(284, 111);
            this.btnSetMode.Name = "btnSetMode";
            this.btnSetMode.Size = new System.Drawing.Size(76, 23);
            this.btnSetMode.TabIndex = 60;
            this.btnSetMode.Text = "Set Mode";
            this.btnSetMode.UseVisualStyleBackColor = true;
            this.btnSetMode.Click += new System.EventHandler(this.btnSetMode_Click);
            // 
            // txtStatus
            // 
            this.txtStatus.AccessibleRole = System.Windows.Forms.AccessibleRole.Grip;
            this.txtStatus.BackColor = System.Drawing.Color.LimeGreen;
            this.txtStatus.Location = new System.Drawing.Point(6, 94);
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.ReadOnly = true;
            this.txtStatus.Size = new System.Drawing.Size(64, 20);
            this.txtStatus.TabIndex = 18;
            this.txtStatus.Text = "Connected";
            this.txtStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtStatus.TextChanged += new System.EventHandler(this.txtStatus_TextChanged);
            // 
            // tabSubunit
            // 
            this.tabSubunit.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tabSubunit.Location = new System.Drawing.Point(3, 140);
            this.tabSubunit.Name = "tabSubunit";
            this.tabSubunit.SelectedIndex = 0;
            this.tabSubunit.Size = new System.Drawing.Size(360, 224);
            this.tabSubunit.TabIndex = 16;
            // 
            // pictureBoxProduct
            // 
            this.pictureBoxProduct.Image = global::SolleNix.Properties.Resources.RAE;
            this.pictureBoxProduct.Location = new System.Drawing.Point(6, 16);
            this.pictureBoxProduct.Name = "pictureBoxProduct";
            this.pictureBoxProduct.Size = new System.Drawing.Size(64, 72);
            this.pictureBoxProduct.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxProduct.TabIndex = 12;
            this.pictureBoxProduct.TabStop = false;
            this.pictureBoxProduct.DoubleClick += new System.EventHandler(this.pictureBoxProduct_DoubleClick_1);
            // 
            // btnReadData
            // 
            this.btnReadData.Location = new System.Drawing.Point(284, 13);
            this.btnReadData.Name = "btnReadData";
            this.btnReadData.Size = new System.Drawing.Size(76, 46);
            this.btnReadData.TabIndex = 15;
            this.btnReadData.Text = "Read All Data";
            this.btnReadData.UseVisualStyleBackColor = true;
            this.btnReadData.Click += new System.EventHandler(this.btnReadData_Click);
            // 
            // txtDeviceId
            // 
            this.txtDeviceId.Location = new System.Drawing.Point(128, 35);
            this.txtDeviceId.Name = "txtDeviceId";
            this.txtDeviceId.ReadOnly = true;
            this.txtDeviceId.Size = new System.Drawing.Size(152, 20);
            this.txtDeviceId.TabIndex = 3;
            this.txtDeviceId.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(78, 38);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(44, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Device:";
            // 
            // txtProduct
            // 
            this.txtProduct.Location = new System.Drawing.Point(128, 13);
            this.txtProduct.Name = "txtProduct";
            this.txtProduct.ReadOnly = true;
            this.txtProduct.Size = new System.Drawing.Size(152, 20);
            this.txtProduct.TabIndex = 1;
            this.txtProduct.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(77, 16);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(47, 13);
            this.label7.TabIndex = 0;
            this.label7.Text = "Product:";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // deviceImageList
            // 
            this.deviceImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("deviceImageList.ImageStream")));
            this.deviceImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.deviceImageList.Images.SetKeyName(0, "ASD.png");
            this.deviceImageList.Images.SetKeyName(1, "GLS.png");
            this.deviceImageList.Images.SetKeyName(2, "MRET.png");
            this.deviceImageList.Images.SetKeyName(3, "RAE.png");
            this.deviceImageList.Images.SetKeyName(4, "SRET.png");
            this.deviceImageList.Images.SetKeyName(5, "TMA.png");
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // uDevicePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpMain);
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "uDevicePanel";
            this.Size = new System.Drawing.Size(370, 373);
            this.Load += new System.EventHandler(this.uDevice_Load);
            this.grpMain.ResumeLayout(false);
            this.grpMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxProduct)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox grpMain;
        private System.Windows.Forms.PictureBox pictureBoxProduct;
        private System.Windows.Forms.TextBox txtDeviceId;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtProduct;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button btnReadData;
        private System.Windows.Forms.ImageList deviceImageList;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.TabControl tabSubunit;
        private System.Windows.Forms.TextBox txtStatus;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ComboBox comboMode;
        private System.Windows.Forms.Button btnSetMode;
        private System.Windows.Forms.Button btnFWDownload;
        private System.Windows.Forms.TextBox txtHW;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtSW;
        private System.Windows.Forms.Label label5;
    }
}
