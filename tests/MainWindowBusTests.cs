/*
 * Drives the shared main window against the simulated bus from BusFixture. Each test clicks Scan
 * on the fixture's application port, then checks several things: the device table, the device tabs
 * and panel fields, how the poller treats a silent device, bus commands, and the text that reaches
 * the log. The form is one process-wide instance, so tabs, log text and port name carry over
 * between tests. Checks on UI text go through Ui.WaitFor, which pumps the message loop until the
 * asynchronous update lands or the timeout passes.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SolleNix;
using SolleNix.AISG;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The constructor takes a BusFixture without IClassFixture, so xUnit supplies it as the
    /// collection fixture of "bus". Every class in this collection therefore works on the same
    /// simulated bus.
    /// </summary>
    [Collection("bus")]
    public class MainWindowBusTests
    {
        private readonly BusFixture _bus;
        /// <summary>
        /// getSharedInstance hands every test class the same form, so each test rescans rather than
        /// relying on tabs left by an earlier test.
        /// </summary>
        private readonly frmMain _form = frmMain.getSharedInstance();

        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one; setting
        /// PortName here points the next Scan at the fixture's application port.
        /// </summary>
        public MainWindowBusTests(BusFixture bus)
        {
            _bus = bus;
            _form.Show();
            _form.PortName = bus.AppPort;
        }

        private static string Field(Control panel, string name)
        {
            // Find searches nested children. Single throws when the name is missing or appears
            // twice, so a renamed or duplicated control fails the test at this call.
            return panel.Controls.Find(name, true).Single().Text;
        }

        /// <summary>
        /// Searched again on every use, so it sees the tabs as the most recent scan left them.
        /// </summary>
        private TabControl Tabs { get { return (TabControl)_form.Controls.Find("tabDevices", true).Single(); } }

        private Control Panel(string deviceId)
        {
            // The cast expects every tab's Tag to hold a DUT; the tab is chosen by the device ID
            // in its information.
            TabPage page = Tabs.TabPages.Cast<TabPage>().Single(p => ((DUT)p.Tag).Information.DeviceID == deviceId);
            Tabs.SelectedTab = page;
            // The device panel is the first child of its tab page.
            return page.Controls[0];
        }

        [Fact]
        public void ScanShowsOnePanelPerSimulatedDevice()
        {
            // The assertions right after the call expect the scan to have filled DeviceTable by
            // the time the handler returns.
            _form.btnScan_Click(null, EventArgs.Empty);

            // Serial, expected device class and product number for each of the eight devices on
            // the default bus. The two AN entries show that other product names still map to the
            // SRET and MRET classes.
            var expected = new[]
            {
                Tuple.Create("SN00001", typeof(SRETDevice), "SIM-SRET"), Tuple.Create("SN00002", typeof(MRETDevice), "SIM-MRET2"),
                Tuple.Create("SN00003", typeof(TMADevice), "SIM-TMA2"), Tuple.Create("SN00004", typeof(ASDDevice), "SIM-ASD"),
                Tuple.Create("SN00005", typeof(GLSDevice), "SIM-GLS"), Tuple.Create("SN00006", typeof(RAEDevice), "SIM-RAE"),
                Tuple.Create("AN00007", typeof(SRETDevice), "BEAM_MASTER"), Tuple.Create("AN00008", typeof(MRETDevice), "COMMRET2"),
            };
            // Equal counts rule out extra devices; the same count must appear in the device table,
            // the tabs and the global DUT table.
            Assert.Equal(expected.Length, DeviceTable.Devices.Count);
            foreach (var e in expected)
            {
                // Devices are looked up by port and device ID together.
                Device device = DeviceTable.getDevice(_bus.AppPort, e.Item1);
                Assert.IsType(e.Item2, device);
                Assert.Equal(e.Item3, device.ProdNr);
                Assert.False(device.NotResponding);
            }
            Assert.Equal(expected.Length, Tabs.TabPages.Count);
            Assert.Equal(expected.Length, Global.DutTable.Count);

            Control panel = Panel("SN00001");
            // The status field is filled after the scan, so the check waits up to the default 5000
            // ms for "Connected".
            Assert.True(Ui.WaitFor(() => Field(panel, "txtStatus") == "Connected"));
            Assert.Equal("SIM-SRET", Field(panel, "txtProduct"));
            Assert.Equal("SN00001", Field(panel, "txtDeviceId"));
            Assert.Equal("HW1.0", Field(panel, "txtHW"));
            Assert.Equal("SW2.3.1", Field(panel, "txtSW"));
        }

        [Fact]
        public void SilencedDeviceIsNotRespondingUntilItAnswersAgain()
        {
            _form.btnScan_Click(null, EventArgs.Empty);
            // With the background poller stopped, the test is the only caller of pollDevice, so
            // the silent and awake phases happen exactly when the test drives them.
            AISGPoller.getSharedInstance().stop();
            Device device = DeviceTable.getDevice(_bus.AppPort, "SN00001");
            Control panel = Panel("SN00001");

            // A command on the fixture's control channel that stops SN00001 from answering.
            _bus.Send("silence SN00001");
            // Polling the silent device must return 1 and set its NotResponding flag.
            Assert.Equal(1, AISGPoller.getSharedInstance().pollDevice(device));
            Assert.True(device.NotResponding);
            Assert.True(Ui.WaitFor(() => Field(panel, "txtStatus") == "Not Responding"));

            _bus.Send("wake SN00001");
            // Global setting, turned on only for the reconnect part and set back to false at the
            // end of the test.
            Global.ReconnectIfNotResponding = true;
            // Waits up to 15 seconds until the device's poll stopwatch has passed POLL_RATE_MSEC,
            // so the single manual poll that follows finds it due.
            Assert.True(Ui.WaitFor(() => device.PollStopWatch.ElapsedMilliseconds >= AISGPoller.POLL_RATE_MSEC, 15000));
            // One poll pass run by hand, with null as its argument.
            AISGPoller.getSharedInstance().poll(null);
            Assert.False(device.NotResponding);
            Assert.True(Ui.WaitFor(() => Field(panel, "txtStatus") == "Connected"));
            Global.ReconnectIfNotResponding = false;
        }
    
        [Fact]
        public void BusAndDeviceCommandsRunAndLogTheirResult()
        {
            _form.btnScan_Click(null, EventArgs.Empty);
            // Panel returns the device panel; its Parent is the TabPage whose Tag holds the DUT.
            DUT mret = (DUT)Panel("SN00002").Parent.Tag;
            foreach (string command in new[] { "getInfo", "addressAssign", "SNRM" })
                Assert.Equal(TestResult.enumTestStatus.Pass, _form.RunBusCommand(command, mret).status);
            // The reconnect menu reports through the log, so the result is awaited as a log line.
            _form.mnuReconnect_Click(null, EventArgs.Empty);
            Assert.True(Ui.WaitFor(() => _form.txtLog.Text.Contains("SN00002 reconnect with factory unlock: done")));

            // Bus-wide commands run with a null DUT. Each must return Pass and also write "name:
            // Pass" to the log.
            foreach (string command in new[] { "CleanAisgBus", "aisg20Reset", "aisg20Reset_Broadcast", "aisg11Revert", "aisg11Revert_Broadcast", "aisg20Revert" })
            {
                Assert.Equal(TestResult.enumTestStatus.Pass, _form.RunBusCommand(command, null).status);
                Assert.True(Ui.WaitFor(() => _form.txtLog.Text.Contains(command + ": Pass")));
            }
            // After these resets and reverts the device table holds no devices.
            Assert.Empty(DeviceTable.Devices);
        }

        [Fact]
        public void ScanReportsAnEmptyBusAndAPortThatCannotOpen()
        {
            // Restarts the simulated bus with no devices. The finally block restarts it with
            // default options so later tests find the usual eight devices.
            _bus.Start("--only NONE");
            try
            {
                _form.btnScan_Click(null, EventArgs.Empty);
                Assert.Empty(DeviceTable.Devices);
                Assert.Empty(Tabs.TabPages);
                Assert.True(Ui.WaitFor(() => _form.txtLog.Text.Contains("No device found on " + _bus.AppPort)));

                // A path with no serial port behind it, so opening fails and the log must say so.
                _form.PortName = "/nonexistent/port";
                _form.btnScan_Click(null, EventArgs.Empty);
                Assert.True(Ui.WaitFor(() => _form.txtLog.Text.Contains("Cannot open port /nonexistent/port")));
            }
            finally
            {
                _bus.Start();
            }
        }
    }
}
