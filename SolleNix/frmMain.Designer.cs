namespace SolleNix
{
    partial class frmMain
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
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.mnuBus = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTools = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCleanBus = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuReset = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuResetBroadcast = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuRevert11 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuRevert11Broadcast = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuRevert20 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGetInfo = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAddressAssign = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSNRM = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuReconnect = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAISGTrace = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuReconnectIfNotResponding = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTiltTest = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlPort = new System.Windows.Forms.Panel();
            this.lblPort = new System.Windows.Forms.Label();
            this.cboPort = new System.Windows.Forms.ComboBox();
            this.btnScan = new System.Windows.Forms.Button();
            this.splitMain = new System.Windows.Forms.SplitContainer();
            this.tabDevices = new System.Windows.Forms.TabControl();
            this.splitLog = new System.Windows.Forms.SplitContainer();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.txtTrace = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.mnuBus.Text = "Bus";
            this.mnuDevice.Text = "Device";
            this.mnuOptions.Text = "Options";
            this.mnuTools.Text = "Tools";
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.mnuBus, this.mnuDevice, this.mnuOptions, this.mnuTools });
            this.menuStrip1.Name = "menuStrip1";
            this.mnuCleanBus.Name = "mnuCleanBus";
            this.mnuCleanBus.Text = "Clean bus";
            this.mnuCleanBus.Tag = "CleanAisgBus";
            this.mnuCleanBus.Click += new System.EventHandler(this.busMenuItem_Click);
            this.mnuBus.DropDownItems.Add(this.mnuCleanBus);
            this.mnuReset.Name = "mnuReset";
            this.mnuReset.Text = "AISG 2.0 reset";
            this.mnuReset.Tag = "aisg20Reset";
            this.mnuReset.Click += new System.EventHandler(this.busMenuItem_Click);
            this.mnuBus.DropDownItems.Add(this.mnuReset);
            this.mnuResetBroadcast.Name = "mnuResetBroadcast";
            this.mnuResetBroadcast.Text = "AISG 2.0 reset (broadcast)";
            this.mnuResetBroadcast.Tag = "aisg20Reset_Broadcast";
            this.mnuResetBroadcast.Click += new System.EventHandler(this.busMenuItem_Click);
            this.mnuBus.DropDownItems.Add(this.mnuResetBroadcast);
            this.mnuRevert11.Name = "mnuRevert11";
            this.mnuRevert11.Text = "Revert to AISG 1.1";
            this.mnuRevert11.Tag = "aisg11Revert";
            this.mnuRevert11.Click += new System.EventHandler(this.busMenuItem_Click);
            this.mnuBus.DropDownItems.Add(this.mnuRevert11);
            this.mnuRevert11Broadcast.Name = "mnuRevert11Broadcast";
            this.mnuRevert11Broadcast.Text = "Revert to AISG 1.1 (broadcast)";
            this.mnuRevert11Broadcast.Tag = "aisg11Revert_Broadcast";
            this.mnuRevert11Broadcast.Click += new System.EventHandler(this.busMenuItem_Click);
            this.mnuBus.DropDownItems.Add(this.mnuRevert11Broadcast);
            this.mnuRevert20.Name = "mnuRevert20";
            this.mnuRevert20.Text = "Revert to AISG 2.0";
            this.mnuRevert20.Tag = "aisg20Revert";
            this.mnuRevert20.Click += new System.EventHandler(this.busMenuItem_Click);
            this.mnuBus.DropDownItems.Add(this.mnuRevert20);
            this.mnuGetInfo.Name = "mnuGetInfo";
            this.mnuGetInfo.Text = "Get info";
            this.mnuGetInfo.Tag = "getInfo";
            this.mnuGetInfo.Click += new System.EventHandler(this.deviceMenuItem_Click);
            this.mnuDevice.DropDownItems.Add(this.mnuGetInfo);
            this.mnuAddressAssign.Name = "mnuAddressAssign";
            this.mnuAddressAssign.Text = "Assign address";
            this.mnuAddressAssign.Tag = "addressAssign";
            this.mnuAddressAssign.Click += new System.EventHandler(this.deviceMenuItem_Click);
            this.mnuDevice.DropDownItems.Add(this.mnuAddressAssign);
            this.mnuSNRM.Name = "mnuSNRM";
            this.mnuSNRM.Text = "SNRM";
            this.mnuSNRM.Tag = "SNRM";
            this.mnuSNRM.Click += new System.EventHandler(this.deviceMenuItem_Click);
            this.mnuDevice.DropDownItems.Add(this.mnuSNRM);
            this.mnuReconnect.Name = "mnuReconnect";
            this.mnuReconnect.Text = "Reconnect with factory unlock";
            this.mnuReconnect.Click += new System.EventHandler(this.mnuReconnect_Click);
            this.mnuDevice.DropDownItems.Add(this.mnuReconnect);
            this.mnuAISGTrace.Name = "mnuAISGTrace";
            this.mnuAISGTrace.Text = "AISG trace";
            this.mnuAISGTrace.Click += new System.EventHandler(this.mnuAISGTrace_Click);
            this.mnuOptions.DropDownItems.Add(this.mnuAISGTrace);
            this.mnuReconnectIfNotResponding.Name = "mnuReconnectIfNotResponding";
            this.mnuReconnectIfNotResponding.Text = "Reconnect if not responding";
            this.mnuReconnectIfNotResponding.Click += new System.EventHandler(this.mnuReconnectIfNotResponding_Click);
            this.mnuOptions.DropDownItems.Add(this.mnuReconnectIfNotResponding);
            this.mnuSettings.Name = "mnuSettings";
            this.mnuSettings.Text = "Show settings";
            this.mnuSettings.Click += new System.EventHandler(this.mnuSettings_Click);
            this.mnuOptions.DropDownItems.Add(this.mnuSettings);
            this.mnuTiltTest.Name = "mnuTiltTest";
            this.mnuTiltTest.Text = "Tilt life test";
            this.mnuTiltTest.Click += new System.EventHandler(this.mnuTiltTest_Click);
            this.mnuTools.DropDownItems.Add(this.mnuTiltTest);
            this.mnuAISGTrace.CheckOnClick = true;
            this.mnuReconnectIfNotResponding.CheckOnClick = true;
            // 
            // pnlPort
            // 
            this.pnlPort.Controls.Add(this.btnScan);
            this.pnlPort.Controls.Add(this.cboPort);
            this.pnlPort.Controls.Add(this.lblPort);
            this.pnlPort.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPort.Height = 34;
            this.pnlPort.Name = "pnlPort";
            this.lblPort.Location = new System.Drawing.Point(8, 9);
            this.lblPort.Size = new System.Drawing.Size(40, 20);
            this.lblPort.Text = "Port";
            this.cboPort.Location = new System.Drawing.Point(50, 6);
            this.cboPort.Name = "cboPort";
            this.cboPort.Size = new System.Drawing.Size(220, 22);
            this.btnScan.Location = new System.Drawing.Point(280, 5);
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new System.Drawing.Size(80, 24);
            this.btnScan.Text = "Scan";
            this.btnScan.UseVisualStyleBackColor = true;
            this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
            // 
            // splitMain: device panels above, logs below
            // 
            this.splitMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitMain.Name = "splitMain";
            this.splitMain.Panel1.Controls.Add(this.tabDevices);
            this.splitMain.Panel2.Controls.Add(this.splitLog);
            this.tabDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabDevices.Name = "tabDevices";
            this.splitLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitLog.Name = "splitLog";
            this.splitLog.Panel1.Controls.Add(this.txtLog);
            this.splitLog.Panel2.Controls.Add(this.txtTrace);
            this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtTrace.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtTrace.Multiline = true;
            this.txtTrace.Name = "txtTrace";
            this.txtTrace.ReadOnly = true;
            this.txtTrace.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            // 
            // frmMain
            // 
            this.ClientSize = new System.Drawing.Size(1024, 760);
            this.Controls.Add(this.splitMain);
            this.Controls.Add(this.pnlPort);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "frmMain";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
            this.splitMain.SplitterDistance = 480;
            this.splitLog.SplitterDistance = 500;
        }

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mnuBus;
        private System.Windows.Forms.ToolStripMenuItem mnuDevice;
        private System.Windows.Forms.ToolStripMenuItem mnuOptions;
        private System.Windows.Forms.ToolStripMenuItem mnuTools;
        private System.Windows.Forms.ToolStripMenuItem mnuCleanBus;
        private System.Windows.Forms.ToolStripMenuItem mnuReset;
        private System.Windows.Forms.ToolStripMenuItem mnuResetBroadcast;
        private System.Windows.Forms.ToolStripMenuItem mnuRevert11;
        private System.Windows.Forms.ToolStripMenuItem mnuRevert11Broadcast;
        private System.Windows.Forms.ToolStripMenuItem mnuRevert20;
        private System.Windows.Forms.ToolStripMenuItem mnuGetInfo;
        private System.Windows.Forms.ToolStripMenuItem mnuAddressAssign;
        private System.Windows.Forms.ToolStripMenuItem mnuSNRM;
        private System.Windows.Forms.ToolStripMenuItem mnuReconnect;
        private System.Windows.Forms.ToolStripMenuItem mnuAISGTrace;
        private System.Windows.Forms.ToolStripMenuItem mnuReconnectIfNotResponding;
        private System.Windows.Forms.ToolStripMenuItem mnuSettings;
        private System.Windows.Forms.ToolStripMenuItem mnuTiltTest;
        private System.Windows.Forms.Panel pnlPort;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.ComboBox cboPort;
        private System.Windows.Forms.Button btnScan;
        private System.Windows.Forms.SplitContainer splitMain;
        private System.Windows.Forms.TabControl tabDevices;
        private System.Windows.Forms.SplitContainer splitLog;
        internal System.Windows.Forms.TextBox txtLog;
        internal System.Windows.Forms.TextBox txtTrace;
    }
}
