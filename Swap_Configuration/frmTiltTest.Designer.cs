namespace Swap_Configuration
{
    partial class frmTiltTest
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
            this.btnCreatePlan = new System.Windows.Forms.Button();
            this.btnRun = new System.Windows.Forms.Button();
            this.btnOneByOne = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.lblMovements = new System.Windows.Forms.Label();
            this.nudMovements = new System.Windows.Forms.NumericUpDown();
            this.lblCoolDown = new System.Windows.Forms.Label();
            this.nudCoolDown = new System.Windows.Forms.NumericUpDown();
            this.lvwSystems = new System.Windows.Forms.ListView();
            this.lblConfigFolder = new System.Windows.Forms.Label();
            this.txtConfigFolder = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btnLoadConfigs = new System.Windows.Forms.Button();
            this.lstModels = new System.Windows.Forms.ListBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.tmrRun = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.nudMovements)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCoolDown)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCreatePlan
            // 
            this.btnCreatePlan.Location = new System.Drawing.Point(12, 12);
            this.btnCreatePlan.Name = "btnCreatePlan";
            this.btnCreatePlan.Size = new System.Drawing.Size(90, 23);
            this.btnCreatePlan.TabIndex = 0;
            this.btnCreatePlan.Text = "Create plan";
            this.btnCreatePlan.UseVisualStyleBackColor = true;
            this.btnCreatePlan.Click += new System.EventHandler(this.btnCreatePlan_Click);
            // 
            // btnRun
            // 
            this.btnRun.Location = new System.Drawing.Point(108, 12);
            this.btnRun.Name = "btnRun";
            this.btnRun.Size = new System.Drawing.Size(90, 23);
            this.btnRun.TabIndex = 1;
            this.btnRun.Text = "Run";
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // btnOneByOne
            // 
            this.btnOneByOne.Location = new System.Drawing.Point(204, 12);
            this.btnOneByOne.Name = "btnOneByOne";
            this.btnOneByOne.Size = new System.Drawing.Size(90, 23);
            this.btnOneByOne.TabIndex = 2;
            this.btnOneByOne.Text = "One by one";
            this.btnOneByOne.UseVisualStyleBackColor = true;
            this.btnOneByOne.Click += new System.EventHandler(this.btnOneByOne_Click);
            // 
            // btnStop
            // 
            this.btnStop.Enabled = false;
            this.btnStop.Location = new System.Drawing.Point(300, 12);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(90, 23);
            this.btnStop.TabIndex = 3;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // lblMovements
            // 
            this.lblMovements.Location = new System.Drawing.Point(420, 16);
            this.lblMovements.Name = "lblMovements";
            this.lblMovements.Size = new System.Drawing.Size(70, 16);
            this.lblMovements.Text = "Movements";
            // 
            // nudMovements
            // 
            this.nudMovements.Location = new System.Drawing.Point(492, 13);
            this.nudMovements.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nudMovements.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudMovements.Name = "nudMovements";
            this.nudMovements.Size = new System.Drawing.Size(80, 22);
            this.nudMovements.TabIndex = 4;
            // 
            // lblCoolDown
            // 
            this.lblCoolDown.Location = new System.Drawing.Point(590, 16);
            this.lblCoolDown.Name = "lblCoolDown";
            this.lblCoolDown.Size = new System.Drawing.Size(80, 16);
            this.lblCoolDown.Text = "Cool down (s)";
            // 
            // nudCoolDown
            // 
            this.nudCoolDown.Location = new System.Drawing.Point(672, 13);
            this.nudCoolDown.Maximum = new decimal(new int[] { 3600, 0, 0, 0 });
            this.nudCoolDown.Name = "nudCoolDown";
            this.nudCoolDown.Size = new System.Drawing.Size(60, 22);
            this.nudCoolDown.TabIndex = 5;
            // 
            // lvwSystems
            // 
            this.lvwSystems.CheckBoxes = true;
            this.lvwSystems.FullRowSelect = true;
            this.lvwSystems.GridLines = true;
            this.lvwSystems.Location = new System.Drawing.Point(12, 44);
            this.lvwSystems.Name = "lvwSystems";
            this.lvwSystems.Size = new System.Drawing.Size(876, 300);
            this.lvwSystems.TabIndex = 6;
            this.lvwSystems.UseCompatibleStateImageBehavior = false;
            this.lvwSystems.View = System.Windows.Forms.View.Details;
            this.lvwSystems.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvwSystems_ItemChecked);
            // 
            // lblConfigFolder
            // 
            this.lblConfigFolder.Location = new System.Drawing.Point(12, 357);
            this.lblConfigFolder.Name = "lblConfigFolder";
            this.lblConfigFolder.Size = new System.Drawing.Size(110, 16);
            this.lblConfigFolder.Text = "RET configurations";
            // 
            // txtConfigFolder
            // 
            this.txtConfigFolder.Location = new System.Drawing.Point(124, 354);
            this.txtConfigFolder.Name = "txtConfigFolder";
            this.txtConfigFolder.Size = new System.Drawing.Size(632, 22);
            this.txtConfigFolder.TabIndex = 7;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(762, 353);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(30, 23);
            this.btnBrowse.TabIndex = 8;
            this.btnBrowse.Text = "...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // btnLoadConfigs
            // 
            this.btnLoadConfigs.Location = new System.Drawing.Point(798, 353);
            this.btnLoadConfigs.Name = "btnLoadConfigs";
            this.btnLoadConfigs.Size = new System.Drawing.Size(90, 23);
            this.btnLoadConfigs.TabIndex = 9;
            this.btnLoadConfigs.Text = "Load";
            this.btnLoadConfigs.UseVisualStyleBackColor = true;
            this.btnLoadConfigs.Click += new System.EventHandler(this.btnLoadConfigs_Click);
            // 
            // lstModels
            // 
            this.lstModels.IntegralHeight = false;
            this.lstModels.Location = new System.Drawing.Point(12, 384);
            this.lstModels.Name = "lstModels";
            this.lstModels.Size = new System.Drawing.Size(876, 100);
            this.lstModels.TabIndex = 10;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 492);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(876, 18);
            // 
            // tmrRun
            // 
            this.tmrRun.Interval = 500;
            this.tmrRun.Tick += new System.EventHandler(this.tmrRun_Tick);
            // 
            // frmTiltTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 518);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lstModels);
            this.Controls.Add(this.btnLoadConfigs);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtConfigFolder);
            this.Controls.Add(this.lblConfigFolder);
            this.Controls.Add(this.lvwSystems);
            this.Controls.Add(this.nudCoolDown);
            this.Controls.Add(this.lblCoolDown);
            this.Controls.Add(this.nudMovements);
            this.Controls.Add(this.lblMovements);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnOneByOne);
            this.Controls.Add(this.btnRun);
            this.Controls.Add(this.btnCreatePlan);
            this.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTiltTest";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Tilt life test";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmTiltTest_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.nudMovements)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCoolDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button btnCreatePlan;
        private System.Windows.Forms.Button btnRun;
        private System.Windows.Forms.Button btnOneByOne;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Label lblMovements;
        internal System.Windows.Forms.NumericUpDown nudMovements;
        private System.Windows.Forms.Label lblCoolDown;
        internal System.Windows.Forms.NumericUpDown nudCoolDown;
        internal System.Windows.Forms.ListView lvwSystems;
        private System.Windows.Forms.Label lblConfigFolder;
        internal System.Windows.Forms.TextBox txtConfigFolder;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Button btnLoadConfigs;
        internal System.Windows.Forms.ListBox lstModels;
        internal System.Windows.Forms.Label lblStatus;
        internal System.Windows.Forms.Timer tmrRun;
    }
}
