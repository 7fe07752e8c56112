/*
 * Main window of the program, kept as a single instance that is created again once the old one is
 * disposed. The constructor routes the output and AISG log categories to the two text boxes and
 * fills the port box. A scan stops the AISG poller, opens the chosen port and drops the old device
 * tabs and DutTable entries. It then runs the vendorScan script and builds one DUT, tab and
 * uDevicePanel for each entry of DeviceTable.Devices before restarting the poller. Bus and device
 * menu items carry a SharedScript method name in their Tag, which RunBusCommand runs and logs.
 */
using SolleNix.AISG;
using SolleNix.Scripts;
using SolleNix.UserControls;
using System;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace SolleNix
{
    /// <summary>
    /// Main window: the bus port, one device panel per found device, the bus commands and the
    /// two logs. One instance for the process.
    /// </summary>
    public partial class frmMain : Form
    {
        private static frmMain _sharedInstance;

        public static frmMain getSharedInstance()
        {
            // A disposed instance is replaced, so a caller never gets a closed window back.
            if (_sharedInstance == null || _sharedInstance.IsDisposed)
                _sharedInstance = new frmMain();
            return _sharedInstance;
        }

        private frmMain()
        {
            InitializeComponent();
            Text = Global.ApplicationName;
            new TextboxTraceListener(TextboxTraceListener.Category.Output, txtLog);
            new TextboxTraceListener(TextboxTraceListener.Category.AISG, txtTrace);
            // The first listed port is preselected; with no ports the box stays empty and PortName
            // is "".
            cboPort.Items.AddRange(SerialPort.GetPortNames());
            if (cboPort.Items.Count > 0)
                cboPort.SelectedIndex = 0;
        }

        public string PortName
        {
            // The box text is used as it stands, so a typed port name not in the list is also
            // accepted.
            get { return cboPort.Text; }
            set { cboPort.Text = value; }
        }

        /// <summary>
        /// The DUT of the selected device tab, or null.
        /// </summary>
        public DUT SelectedDut
        {
            get { return tabDevices.SelectedTab?.Tag as DUT; }
        }

        /// <summary>
        /// Scans the bus with the poller stopped and shows one device panel per device found.
        /// </summary>
        public void btnScan_Click(object sender, EventArgs e)
        {
            AISGPoller.getSharedInstance().stop();
            // When the port fails to open, the method returns here and the poller is left stopped.
            if (!OpenPort())
                return;
            // The pages are copied to a list first, because disposing a page takes it out of
            // tabDevices while it is being looped over.
            foreach (TabPage page in tabDevices.TabPages.Cast<TabPage>().ToList())
                page.Dispose();
            Global.DutTable.Clear();
            AisgTaskScript.Run(typeof(SharedScript), "vendorScan", null, "");
            foreach (Device device in DeviceTable.Devices)
            {
                DUT dut = new DUT(device);
                Global.DutTable.Add(dut);
                // The Tag holds the DUT so SelectedDut can find it from the selected tab. A
                // caption reads, for example, "MRET " followed by the unique ID.
                TabPage page = new TabPage(device.ConvertDeviceTypeToString() + " " + device.UniqueID) { Tag = dut };
                page.Controls.Add(new uDevicePanel(dut) { Dock = DockStyle.Fill });
                tabDevices.TabPages.Add(page);
            }
            if (DeviceTable.Devices.Count == 0)
                CSLog.Output.WriteLine("No device found on " + cboPort.Text);
            AISGPoller.getSharedInstance().run();
        }

        /// <summary>
        /// Runs one SharedScript entry on the worker pool and logs its outcome.
        /// </summary>
        public TestResult RunBusCommand(string methodName, DUT dut)
        {
            TestResult result = AisgTaskScript.Run(typeof(SharedScript), methodName, dut, "");
            CSLog.Output.WriteLine(methodName + ": " + result.status);
            return result;
        }

        private void busMenuItem_Click(object sender, EventArgs e)
        {
            // The Tag is the script method name, e.g. "aisg20Reset", and bus commands run with no
            // DUT.
            RunBusCommand((string)((ToolStripItem)sender).Tag, null);
        }

        private void deviceMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedDut == null)
                CSLog.Output.WriteLine("Select a device first.");
            else
                RunBusCommand((string)((ToolStripItem)sender).Tag, SelectedDut);
        }

        internal void mnuReconnect_Click(object sender, EventArgs e)
        {
            if (SelectedDut == null)
            {
                CSLog.Output.WriteLine("Select a device first.");
                return;
            }
            // The poller is stopped around the reconnect and restarted whether the device was
            // found or not.
            AISGPoller.getSharedInstance().stop();
            CSLog.Output.WriteLine(SelectedDut.Information.DeviceID + " reconnect with factory unlock: " + (SelectedDut.Reconnect() ? "done" : "device not found"));
            AISGPoller.getSharedInstance().run();
        }

        private void mnuAISGTrace_Click(object sender, EventArgs e)
        {
            // With CheckOnClick the Checked state has already flipped when Click fires, so this
            // reads the new setting.
            Global.EnableAISGTrace = mnuAISGTrace.Checked;
        }

        private void mnuReconnectIfNotResponding_Click(object sender, EventArgs e)
        {
            Global.ReconnectIfNotResponding = mnuReconnectIfNotResponding.Checked;
        }

        private void mnuSettings_Click(object sender, EventArgs e)
        {
            CSLog.Output.WriteLine(CS.GetSettings());
        }

        /// <summary>
        /// Opens the port of the port box; a failure is told in the log.
        /// </summary>
        private bool OpenPort()
        {
            try
            {
                AISGComm.Open(cboPort.Text);
                return true;
            }
            catch (Exception ex)
            {
                CSLog.Output.WriteLine("Cannot open port " + cboPort.Text + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The tilt life test scans the bus itself, on the port of the port box.
        /// </summary>
        private void mnuTiltTest_Click(object sender, EventArgs e)
        {
            // A port is opened only when none is open. The dialog opens even if that open fails,
            // since the result is not checked.
            if (AISGComm.serial_port == null || !AISGComm.serial_port.IsOpen)
                OpenPort();
            using (Swap_Configuration.frmTiltTest form = new Swap_Configuration.frmTiltTest())
                form.ShowDialog(this);
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The poller is stopped when the main window closes.
            AISGPoller.getSharedInstance().stop();
        }
    }
}
