using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SolleNix;
using SolleNix.AISG;

namespace Swap_Configuration
{
    /// <summary>
    /// Tilt life test: builds the test plan of Global.TiltTestPlanDoc from a bus scan, runs it
    /// (all systems together or one subunit at a time) until stopped, and reads the RET
    /// configuration models of a folder.
    /// </summary>
    public partial class frmTiltTest : Form
    {
        /// <summary>
        /// True while a document call that pumps the UI (scan, pass, CompleteMoving) is running;
        /// handlers then must not start another one.
        /// </summary>
        private bool _busy = false;
        private bool _stopping = false;
        private bool _oneByOne = false;
        private bool _filling = false;

        public frmTiltTest()
        {
            InitializeComponent();
            Global.GlobalSettings.TestParameters defaults = new Global.GlobalSettings.TestParameters();
            nudMovements.Value = defaults.TotalMovements;
            nudCoolDown.Value = defaults.CoolDownSec;
            txtConfigFolder.Text = Global.RETConfigurationFolder;
            // One column per RETSystem.GetSysRowData field; the fields it leaves blank stay hidden.
            foreach (string header in new[] { "System", "RET model", "Antenna model", "", "", "", "", "Total", "Tested", "", "Selected", "", "", "Failures", "Max failures", "Status" })
                lvwSystems.Columns.Add(header, header == string.Empty ? 0 : 100);
            RefreshRows();
        }

        /// <summary>
        /// One row per RET system of the plan, checked while the system is selected.
        /// </summary>
        private void RefreshRows()
        {
            _filling = true;
            lvwSystems.BeginUpdate();
            lvwSystems.Items.Clear();
            foreach (RETSystem retSys in Global.TiltTestPlanDoc.RETSystemList)
                lvwSystems.Items.Add(new ListViewItem(retSys.GetSysRowData()) { Tag = retSys, Checked = retSys.Selected });
            lvwSystems.EndUpdate();
            _filling = false;
        }

        private void EnableButtons(bool idle)
        {
            btnCreatePlan.Enabled = btnRun.Enabled = btnOneByOne.Enabled = idle;
            btnStop.Enabled = Global.IsRunning;
        }

        private void lvwSystems_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (!_filling)
                ((RETSystem)e.Item.Tag).Selected = e.Item.Checked;
        }

        /// <summary>
        /// Scans the bus and builds the plan. With no device found the document shows its own
        /// message box; the status line then reads from the plan what came of it.
        /// </summary>
        internal void btnCreatePlan_Click(object sender, EventArgs e)
        {
            _busy = true;
            EnableButtons(false);
            lblStatus.Text = "Scanning the bus ...";
            int errors = 0;
            try
            {
                errors = Global.TiltTestPlanDoc.createNewTestPlan();
            }
            catch (Exception ex)
            {
                errors++;
                CSLog.Output.WriteLine(ex.Message);
            }
            _busy = false;
            RefreshRows();
            EnableButtons(true);
            lblStatus.Text = string.Format("{0} RET system(s) from {1} device(s), {2} error(s)", Global.TiltTestPlanDoc.RETSystemList.Count, DeviceTable.Devices.Count, errors);
        }

        internal void btnRun_Click(object sender, EventArgs e)
        {
            StartRun(false);
        }

        internal void btnOneByOne_Click(object sender, EventArgs e)
        {
            StartRun(true);
        }

        /// <summary>
        /// Sets what the move scripts read (globalSettings, each system's test parameters) and
        /// starts the passes.
        /// </summary>
        private void StartRun(bool oneByOne)
        {
            if (Global.globalSettings == null)
                Global.globalSettings = new Global.GlobalSettings();
            if (Global.globalSettings.ReportSavePath == string.Empty)
                Global.globalSettings.ReportSavePath = Global.ExecutablePath;
            foreach (RETSystem retSys in Global.TiltTestPlanDoc.RETSystemList)
            {
                Global.GlobalSettings.TestParameters param = Global.GetTestParameter(retSys.Ret_Model);
                param.TotalMovements = (int)nudMovements.Value;
                param.CoolDownSec = (int)nudCoolDown.Value;
                retSys.SetupParameter(param);
            }
            _oneByOne = oneByOne;
            _stopping = false;
            Global.IsRunning = true;
            EnableButtons(false);
            lblStatus.Text = oneByOne ? "Running one by one" : "Running";
            tmrRun.Start();
        }

        /// <summary>
        /// One pass per tick. The pass pumps the UI while its moves run, so the timer is off
        /// meanwhile and Stop only asks for the end.
        /// </summary>
        private void tmrRun_Tick(object sender, EventArgs e)
        {
            tmrRun.Stop();
            _busy = true;
            try
            {
                if (_oneByOne)
                    Global.TiltTestPlanDoc.RunTestOneByOne();
                else
                    Global.TiltTestPlanDoc.RunTest();
            }
            catch (Exception ex)
            {
                CSLog.Output.WriteLine(ex.Message);
                _stopping = true;
            }
            _busy = false;
            RefreshRows();
            if (_stopping || !Global.TiltTestPlanDoc.RETSystemList.Any(s => s.HasDUTNeedToBeTested))
                StopRun();
            else
                tmrRun.Start();
        }

        internal void btnStop_Click(object sender, EventArgs e)
        {
            _stopping = true;
            if (!_busy)
                StopRun();
        }

        /// <summary>
        /// Lets the moves in progress finish, then ends the run.
        /// </summary>
        private void StopRun()
        {
            tmrRun.Stop();
            _busy = true;
            Global.TiltTestPlanDoc.CompleteMoving();
            _busy = false;
            Global.IsRunning = false;
            _stopping = false;
            RefreshRows();
            EnableButtons(true);
            lblStatus.Text = "Stopped";
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = txtConfigFolder.Text;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    txtConfigFolder.Text = dialog.SelectedPath;
                    btnLoadConfigs_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// Reads every .ngcr2s file of the folder and lists the models read; a file that fails
        /// ends the read with its error, and the models read before it stay listed.
        /// </summary>
        internal void btnLoadConfigs_Click(object sender, EventArgs e)
        {
            lstModels.Items.Clear();
            try
            {
                Global.ReadAllNgcr2sModels(txtConfigFolder.Text);
                lblStatus.Text = Global.Ngcr2sFiles.Count + " RET configuration(s) read";
            }
            catch (Exception ex)
            {
                lblStatus.Text = ex.Message;
                CSLog.Output.WriteLine(ex.Message);
            }
            foreach (Ngcr2sModel model in Global.Ngcr2sFiles)
                lstModels.Items.Add(model.Header.AntennaModel + "  (" + Path.GetFileName(model.IniFile) + ")");
        }

        private void frmTiltTest_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A document call still waits on the bus: stop after it, and close again then.
            if (_busy)
            {
                e.Cancel = true;
                _stopping = true;
            }
            else if (Global.IsRunning)
                StopRun();
        }
    }
}
