namespace SolleNix.Tools
{
    partial class frmTool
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
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbVendorCommands = new System.Windows.Forms.ToolStripButton();
            this.tsbConfigRET = new System.Windows.Forms.ToolStripButton();
            this.tabSubunit = new System.Windows.Forms.TabControl();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbVendorCommands,
            this.tsbConfigRET});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(620, 25);
            this.toolStrip1.TabIndex = 0;
            // 
            // tsbVendorCommands
            // 
            this.tsbVendorCommands.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbVendorCommands.Name = "tsbVendorCommands";
            this.tsbVendorCommands.Text = "Vendor Commands";
            this.tsbVendorCommands.Click += new System.EventHandler(this.tsbVendorCommands_Click);
            // 
            // tsbConfigRET
            // 
            this.tsbConfigRET.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbConfigRET.Name = "tsbConfigRET";
            this.tsbConfigRET.Text = "Configure RET...";
            this.tsbConfigRET.Click += new System.EventHandler(this.tsbConfigRET_Click);
            // 
            // tabSubunit
            // 
            this.tabSubunit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabSubunit.Location = new System.Drawing.Point(0, 25);
            this.tabSubunit.Name = "tabSubunit";
            this.tabSubunit.SelectedIndex = 0;
            this.tabSubunit.Size = new System.Drawing.Size(620, 480);
            this.tabSubunit.TabIndex = 1;
            // 
            // frmTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(620, 505);
            this.Controls.Add(this.tabSubunit);
            this.Controls.Add(this.toolStrip1);
            this.Name = "frmTool";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Tool";
            this.Load += new System.EventHandler(this.frmTool_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbVendorCommands;
        private System.Windows.Forms.ToolStripButton tsbConfigRET;
        private System.Windows.Forms.TabControl tabSubunit;
    }
}
