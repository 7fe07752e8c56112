/*
 * Opens the tool window the way a user does, by double-clicking the product picture on a device's
 * tab. It then drives each subunit editor through its buttons against the simulated bus. Clicks
 * and double-clicks are raised by calling Control's protected OnClick and OnDoubleClick through
 * reflection, so each handler runs on the test thread before the next step. The constructor clears
 * the log, trace and message list, then rescans the default bus before each test. Dispose closes
 * every open tool window and drops any dialog handler. Message boxes from the editors are closed
 * by the Ui timer and collected in Ui.Messages, which most tests expect to stay empty.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SolleNix;
using SolleNix.AISG;
using SolleNix.Tools;
using SolleNix.UserControls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tool window as the program opens it (scan, device panel, double-click on the picture)
    /// and the editors it hosts, driven through their buttons against the simulated bus.
    /// </summary>
    [Collection("bus")]
    public class ToolWindowTests : IDisposable
    {
        /// <summary>
        /// Device ID and 1-based subunit of each RET editor the RET tests loop over: subunit 1 of
        /// SN00001 and subunit 2 of SN00002.
        /// </summary>
        private static readonly string[][] Rets = { new[] { "SN00001", "1" }, new[] { "SN00002", "2" } };
        private readonly BusFixture _bus;
        /// <summary>
        /// The same shared main window as in the other test classes, so its tabs and log carry over
        /// unless cleared here.
        /// </summary>
        private readonly frmMain _form = frmMain.getSharedInstance();

        public ToolWindowTests(BusFixture bus)
        {
            _bus = bus;
            _form.Show();
            _form.PortName = bus.AppPort;
            Ui.AnswerDialogs();
            _form.txtLog.Clear();
            _form.txtTrace.Clear();
            // Every test starts from a fresh scan of the default bus, which gives the device tabs
            // that Open searches.
            _form.btnScan_Click(null, EventArgs.Empty);
            // Cleared after the scan so that boxes from scanning are not counted against the test.
            Ui.Messages.Clear();
        }

        public void Dispose()
        {
            Ui.Dialog = null;
            // ToList copies OpenForms first, because closing a form removes it from the collection
            // being enumerated.
            foreach (frmTool tool in Application.OpenForms.OfType<frmTool>().ToList())
                tool.Close();
        }

        private static void Raise(Control control, string method)
        {
            // Looks up the protected method on Control by name and invokes it with
            // EventArgs.Empty. This raises the event the way a real click would, without the
            // control needing focus.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        private static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }

        private DUT Dut(string deviceId)
        {
            // Single throws when no DUT, or more than one, has this device ID.
            return Global.DutTable.Single(d => d.Information.DeviceID == deviceId);
        }

        /// <summary>Double-clicks the picture of the device's panel and returns the tool window it opens.</summary>
        private frmTool Open(string deviceId)
        {
            TabControl devices = (TabControl)Find(_form, "tabDevices");
            TabPage page = devices.TabPages.Cast<TabPage>().Single(p => ((DUT)p.Tag).Information.DeviceID == deviceId);
            devices.SelectedTab = page;
            // The picture box is searched inside the tab's first control, the device panel.
            Raise(Find(page.Controls[0], "pictureBoxProduct"), "OnDoubleClick");
            // Last with the device ID in the title picks the newest tool window for this device,
            // since earlier steps of the same test may have opened another.
            return Application.OpenForms.OfType<frmTool>().Last(f => f.Text.Contains(deviceId));
        }

        /// <summary>The editor on the tab of a subunit (1-based) of the device's tool window.</summary>
        private Control Editor(string deviceId, string subunit = "1")
        {
            // Each call opens a new tool window for the device; Dispose closes them all after the
            // test.
            return Editor(Open(deviceId), subunit);
        }

        private static Control Editor(frmTool tool, string subunit = "1")
        {
            TabControl tabs = (TabControl)Find(tool, "tabSubunit");
            // Subunit numbers are 1-based strings, so "2" selects tab index 1.
            tabs.SelectedIndex = int.Parse(subunit) - 1;
            // The editor is the first control on the subunit's tab.
            return tabs.SelectedTab.Controls[0];
        }

        private static void Click(Control editor, string button)
        {
            Raise(Find(editor, button), "OnClick");
        }

        private static string Text(Control editor, string box)
        {
            return Find(editor, box).Text;
        }

        private static void Type(Control editor, string box, string text)
        {
            // Setting Text fills the box directly, without key events.
            Find(editor, box).Text = text;
        }

        [Fact]
        public void ToolWindowShowsOneEditorPerSubunitChosenByType()
        {
            // Device ID, editor type and number of subunit tabs. SN00004 opens with no subunit
            // tabs, so the inner loop never runs and its null type is never checked.
            var expected = new[]
            {
                Tuple.Create("SN00001", typeof(uSubunitSRET), 1), Tuple.Create("SN00002", typeof(uSubunitMRET), 2),
                Tuple.Create("SN00003", typeof(uSubunitTMA), 2), Tuple.Create("SN00005", typeof(uSubunitGLS), 1),
                Tuple.Create("AN00007", typeof(uSubunitBM), 1), Tuple.Create("SN00004", (Type)null, 0),
            };
            foreach (var e in expected)
            {
                TabControl tabs = (TabControl)Find(Open(e.Item1), "tabSubunit");
                Assert.Equal(e.Item3, tabs.TabPages.Count);
                foreach (TabPage page in tabs.TabPages)
                    Assert.IsType(e.Item2, page.Controls[0]);
            }
        }

        [Fact]
        public void RetGetAllDeviceDataShowsTheStandInFields()
        {
            // Restarting the default bus and rescanning makes the reads show the bus's initial
            // data, not values set by earlier tests on the shared fixture.
            _bus.Start();
            _form.btnScan_Click(null, EventArgs.Empty);
            foreach (string[] ret in Rets)
            {
                Control e = Editor(ret[0], ret[1]);
                Click(e, "btnGetAllDeviceData");
                string[] shown = new[] { "txtSN", "txtModel", "txtMinTilt", "txtMaxTilt", "txtBands3", "txtBeamWidth", "txtGain", "txtBearing",
                    "txtInstallDate", "txtInstallID", "txtSectorID", "txtBasestation", "txtMechTilt" }.Select(b => Text(e, b)).ToArray();
                // Expected values follow from the device ID and subunit. For SN00002 subunit 2 the
                // serial is ANTSN00002-2, the model SIMANT-02 (from Substring(5) of the ID) and
                // the sector SECTOR-2.
                Assert.Equal(new[] { "ANT" + ret[0] + "-" + ret[1], "SIMANT-" + ret[0].Substring(5), "0", "12", "0011", "65,65,65,65", "17,17,17,17",
                    "1200", "240115", "INST1", "SECTOR-" + ret[1], "BS-SIM-0001", "2" }, shown);
                // The base station ID must also appear in the message box of the editor.
                Assert.Contains("BaseStationID: BS-SIM-0001", Text(e, "txtMessage"));
            }
        }

        [Fact]
        public void RetSetTiltThenGetTiltReadsBackTheTypedTilt()
        {
            foreach (string[] ret in Rets)
            {
                Control e = Editor(ret[0], ret[1]);
                Type(e, "txtTilt", "5.5");
                Click(e, "btnSetTilt");
                // The box is set to 0 before Get Tilt, so the final 5.5 has to come back from the
                // device.
                Type(e, "txtTilt", "0");
                Click(e, "btnGetTilt");
                Assert.Equal("5.5", Text(e, "txtTilt"));
            }
            Assert.Empty(Ui.Messages);
        }

        [Fact]
        public void RetCalibrateReadsTheTiltAgain()
        {
            foreach (string[] ret in Rets)
            {
                Control e = Editor(ret[0], ret[1]);
                Click(e, "btnGetTilt");
                string tilt = Text(e, "txtTilt");
                // Typing 99 before calibrating shows that Cal rewrites the box: it must end up
                // equal to the tilt read just before.
                Type(e, "txtTilt", "99");
                Click(e, "btnCal");
                Assert.Equal(tilt, Text(e, "txtTilt"));
            }
            Assert.Empty(Ui.Messages);
        }

        [Fact]
        public void RetAlarmsAreReadAndCleared()
        {
            foreach (string[] ret in Rets)
            {
                // Raises alarm 0x02 on the given subunit through the fixture's control channel;
                // the editor must report it as Motor Jam.
                _bus.Send(string.Format("alarm {0} {1} 0x02", ret[0], ret[1]));
                Control e = Editor(ret[0], ret[1]);
                Click(e, "btnGetAlarm");
                Assert.Contains("Motor Jam", Text(e, "txtMessage"));
                // Clear Alarm is followed by another read, which must no longer show Motor Jam.
                Click(e, "btnClearAlarm");
                Click(e, "btnGetAlarm");
                Assert.DoesNotContain("Motor Jam", Text(e, "txtMessage"));
            }
        }

        [Fact]
        public void RetDeviceDataFieldsSetThenGetReadBackTheTypedValue()
        {
            // box, Set button, Get button, typed text. The band Sets send Utils.getNewRawValue ({2, 3},
            // shown as 0302), not the text.
            string[][] fields =
            {
                new[] { "txtSN", "btnSetSerial", "btnGetSerial", "SN-TEST-0042" },
                new[] { "txtModel", "btnSetModel", "btnGetModel", "MODEL-X1" },
                new[] { "txtMinTilt", "btnSetMinTilt", "btnGetMinTilt", "1.5" },
                new[] { "txtMaxTilt", "btnSetMaxTilt", "btnGetMaxTilt", "10.5" },
                new[] { "txtMechTilt", "btnSetMechTilt", "btnGetMechTilt", "-2.5" },
                new[] { "txtBearing", "btnSetBearing", "btnGetBearing", "270" },
                new[] { "txtBeamWidth", "btnSetBeamwidth", "btnGetBeamwidth", "60,33,30,90" },
                new[] { "txtGain", "btnSetGain", "btnGetGain", "17.5,18,12.5,25.5" },
                new[] { "txtInstallDate", "btnSetInstallDate", "btnGetInstallDate", "250301" },
                new[] { "txtInstallID", "btnSetInstallID", "btnGetInstallID", "AB123" },
                new[] { "txtSectorID", "btnSetSectorID", "btnGetSectorID", "SEC-9" },
                new[] { "txtBasestation", "btnSetBaseStationID", "btnGetBaseStationID", "BS-9" },
                new[] { "txtBands3", "btnSetBand3", "btnGetBand3", "FFFF" },
                new[] { "txtBands8", "btnSetBand8", "btnGetBand8", "FFFF" },
                new[] { "txtBands9", "btnSetBand9", "btnGetBand9", "FFFF" },
                new[] { "txtBandsA", "btnSetBandA", "btnGetBandA", "FFFF" },
                new[] { "txtBandsB", "btnSetBandB", "btnGetBandB", "FFFF" },
            };
            foreach (string[] ret in Rets)
            {
                Control e = Editor(ret[0], ret[1]);
                foreach (string[] f in fields)
                {
                    // The five band boxes expect 0302 whatever was typed; every other box expects
                    // its typed text.
                    string expected = f[0].StartsWith("txtBands") ? "0302" : f[3];
                    Type(e, f[0], f[3]);
                    Click(e, f[1]);
                    // Set already writes the value back into the box; TrimEnd ignores trailing
                    // whitespace in the shown text.
                    Assert.Equal(expected, Text(e, f[0]).TrimEnd());
                    // The box is emptied before Get, so the second check proves the value was read
                    // from the device.
                    Type(e, f[0], "");
                    Click(e, f[2]);
                    Assert.Equal(expected, Text(e, f[0]).TrimEnd());
                }
            }
            Assert.Empty(Ui.Messages);
        }

        [Fact]
        public void RetEntriesOutOfRangeGetTheirMessage()
        {
            foreach (string[] ret in Rets)
            {
                Control e = Editor(ret[0], ret[1]);
                Click(e, "btnGetGain");
                // The gain read before the bad entries, compared again at the end.
                string gain = Text(e, "txtGain");
                Type(e, "txtGain", "17,25.6");
                Click(e, "btnSetGain");
                // 25.6 and -1 are each refused with their own message. The final Get Gain then
                // equals the first, showing that neither refused Set changed the device.
                Assert.Equal("Invalid Gain Value: 25.6", Ui.Messages.Last());
                Type(e, "txtGain", "-1");
                Click(e, "btnSetGain");
                Assert.Equal("Invalid Gain Value: -1", Ui.Messages.Last());
                Click(e, "btnGetGain");
                Assert.Equal(gain, Text(e, "txtGain"));

                Type(e, "txtTilt", "20");
                Click(e, "btnSetTilt");
                // A tilt of 20 is refused with Out of Range.
                Assert.Equal("Out of Range", Ui.Messages.Last());
            }
        }

        [Fact]
        public void CommandOnASilentDeviceShowsTheErrorAndFreesTheWindow()
        {
            // Each row gives the device, the button clicked while silent, and the button clicked
            // after waking. The beam-master device uses Get All Data for both.
            foreach (string[] c in new[] { new[] { "SN00001", "btnGetTilt", "btnGetAllDeviceData" }, new[] { "AN00007", "btnGetAllData", "btnGetAllData" } })
            {
                frmTool tool = Open(c[0]);
                var enabled = new System.Collections.Generic.List<bool>();
                // Records every change of the window's Enabled state, so the test can see it
                // disabled during the command and enabled again afterwards.
                tool.EnabledChanged += (sender, args) => enabled.Add(tool.Enabled);
                _bus.Send("silence " + c[0]);
                try
                {
                    Click(Editor(tool), c[1]);
                }
                finally
                {
                    // In finally, so the device answers again for later tests even when the click
                    // throws.
                    _bus.Send("wake " + c[0]);
                }
                // Exactly one disable followed by one enable.
                Assert.Equal(new[] { false, true }, enabled);
                // The error box must start with the bus's not-responding text.
                Assert.StartsWith("Connect To BUS: Device Not Responding.", Ui.Messages.Last());
                // Awake again, the next read reports no error.
                int shown = Ui.Messages.Count;
                Click(Editor(tool), c[2]);
                // No new message box after the read.
                Assert.Equal(shown, Ui.Messages.Count);
            }
        }

        [Fact]
        public void TmaDeviceDataFieldsSetThenGetReadBackTheTypedValue()
        {
            string[][] fields =
            {
                new[] { "txtInstallDate", "btnSetInstallDate", "btnGetInstallDate", "250301" },
                new[] { "txtInstallID", "btnSetInstallID", "btnGetInstallID", "AB123" },
                new[] { "txtSectorID", "btnSetSectorID", "btnGetSectorID", "SEC-9" },
                new[] { "txtBasestation", "btnSetBaseStationID", "btnGetBaseStationID", "BS-9" },
            };
            // The TMA's second subunit holds these device data fields.
            Control e = Editor("SN00003", "2");
            foreach (string[] f in fields)
            {
                Type(e, f[0], f[3]);
                Click(e, f[1]);
                Type(e, f[0], "");
                Click(e, f[2]);
                Assert.Equal(f[3], Text(e, f[0]).TrimEnd());
            }
            Assert.Empty(Ui.Messages);
        }

        private static void SetMode(Control e, string mode)
        {
            ((ComboBox)Find(e, "comboMode")).SelectedItem = mode;
            Click(e, "btnSetMode");
        }

        [Fact]
        public void TmaSetModeThenGetModeReadsBackTheChosenMode()
        {
            Control e = Editor("SN00003");
            foreach (string mode in new[] { "enumBypass", "enumAmplifier" })
            {
                SetMode(e, mode);
                // After Set Mode the combo still shows the chosen mode, and Get Mode must show the
                // same mode read back.
                Assert.Equal(mode, Text(e, "comboMode"));
                Click(e, "btnGetMode");
                Assert.Equal(mode, Text(e, "comboMode"));
            }
            Assert.Empty(Ui.Messages);
        }

        [Fact]
        public void TmaSetGainThenGetGainReadsBackTheTypedGain()
        {
            Control e = Editor("SN00003");
            Type(e, "txtGain", "10.5");
            Click(e, "btnSetGain");
            Type(e, "txtGain", "");
            Click(e, "btnGetGain");
            Assert.Equal("10.5", Text(e, "txtGain"));
            Assert.Empty(Ui.Messages);
        }

        [Fact]
        public void TmaSetGainIsRefusedInBypassModeAndOutOfRange()
        {
            Control e = Editor("SN00003");
            try
            {
                SetMode(e, "enumBypass");
                Type(e, "txtGain", "6");
                Click(e, "btnSetGain");
                // In bypass mode the gain Set is refused. Its message must be the only box, since
                // the constructor cleared the list.
                Assert.Equal(new[] { "TMA under Bypass Mode!" }, Ui.Messages);
                SetMode(e, "enumAmplifier");
                Type(e, "txtGain", "20");
                Click(e, "btnSetGain");
                // Back in amplifier mode, a gain of 20 is refused as out of range.
                Assert.StartsWith("Out of Range", Ui.Messages.Last());
            }
            finally
            {
                // Leaves the TMA in amplifier mode for later tests, even when an assertion fails.
                SetMode(e, "enumAmplifier");
            }
        }

        [Fact]
        public void TmaAlarmsAreReadAndCleared()
        {
            // Raises alarm code 0x1B on subunit 1 of SN00003, which the editor must show as Major
            // TMA Fault.
            _bus.Send("alarm SN00003 1 0x1B");
            Control e = Editor("SN00003");
            Click(e, "btnGetAlarm");
            Assert.Contains("Major TMA Fault", Text(e, "txtMessage"));
            Click(e, "btnClearAlarm");
            Click(e, "btnGetAlarm");
            // After clearing, the message box holds only "No Alarm"; Trim ignores surrounding
            // whitespace.
            Assert.Equal("No Alarm", Text(e, "txtMessage").Trim());
        }

        [Fact]
        public void GlsSetCoordinateThenGetReadsBackTheTypedCoordinate()
        {
            // The GLS editor reads and writes latitude and longitude together through one Set and
            // one Get button.
            Control e = Editor("SN00005");
            Type(e, "txtGLSLatitude", "48.123456");
            Type(e, "txtGLSLongtitude", "-2.5");
            Click(e, "btnSetCoordinate");
            Type(e, "txtGLSLatitude", "");
            Click(e, "btnGLSGetCoordinate");
            // Latitude is cleared before the read, so its value must come back from the device.
            Assert.Equal("48.123456", Text(e, "txtGLSLatitude"));
            Assert.Equal("-2.5", Text(e, "txtGLSLongtitude"));
            Assert.Empty(Ui.Messages);
        }

        [Fact]
        public void GlsSetAltitudeThenGetReadsBackTheTypedAltitude()
        {
            Control e = Editor("SN00005");
            Type(e, "txtGLSAltitude", "123.4");
            Click(e, "btnSetAltitude");
            Type(e, "txtGLSAltitude", "");
            Click(e, "btnGLSGetAltitude");
            // The altitude box is cleared before Get, so 123.4 must be read from the device.
            Assert.Equal("123.4", Text(e, "txtGLSAltitude"));
            Assert.Empty(Ui.Messages);
        }

        [Fact]
        public void GlsAlarmsAreReadAndCleared()
        {
            // Alarm 0x0F on the GLS subunit; this editor reports it in txtASDMessage as
            // NOT_CONFIGURED.
            _bus.Send("alarm SN00005 1 0x0F");
            Control e = Editor("SN00005");
            Click(e, "btnGetAlarm");
            Assert.Contains("NOT_CONFIGURED", Text(e, "txtASDMessage"));
            Click(e, "btnClearAlarm");
            Click(e, "btnGetAlarm");
            Assert.DoesNotContain("NOT_CONFIGURED", Text(e, "txtASDMessage"));
        }

        [Fact]
        public void GlsBadEntriesGetTheirMessageAndSendNothing()
        {
            Control e = Editor("SN00005");
            Click(e, "btnGLSGetCoordinate");
            Click(e, "btnGLSGetAltitude");
            // Current longitude and altitude, read first so that the end of the test can show the
            // bad entries changed nothing on the device.
            string longitude = Text(e, "txtGLSLongtitude"), altitude = Text(e, "txtGLSAltitude");
            Type(e, "txtGLSLatitude", "north");
            Type(e, "txtGLSLongtitude", "1");
            Click(e, "btnSetCoordinate");
            Type(e, "txtGLSAltitude", "4000");
            Click(e, "btnSetAltitude");
            // Exactly two boxes, in click order. They carry the .NET parse and Int16-range
            // messages: one for the latitude "north", one for the altitude 4000.
            Assert.Equal(new[] { "Input string was not in a correct format.", "Value was either too large or too small for an Int16." }, Ui.Messages);
            Click(e, "btnGLSGetCoordinate");
            Click(e, "btnGLSGetAltitude");
            // Reading again returns the earlier values, so neither refused Set reached the device.
            Assert.Equal(new[] { longitude, altitude }, new[] { Text(e, "txtGLSLongtitude"), Text(e, "txtGLSAltitude") });
        }

        /// <summary>
        /// Clicks the button of the beam-master editor with empty readings and returns the vendor
        /// command octets ("AN" and the command) of the frames it sent.
        /// </summary>
        private byte[] SentVendorCommands(Control editor, string button)
        {
            // A fresh BMInfo empties the readings before the click.
            Dut("AN00007").Subunits[0].Information.bmInfo = new BMInfo();
            // The trace list is shared with the bus code, so it is cleared under its lock and only
            // frames sent by this click remain.
            lock (AISGComm.AISGTraceList)
                AISGComm.AISGTraceList.Clear();
            Click(editor, button);
            // Each " Command " trace line ends in octets written as dashed hex. Frames longer than
            // 8 octets with 0x90 at index 3 and 'A' (0x41), 'N' (0x4E) at indices 6 and 7 yield
            // the octet at index 8; for example, a line ending xx-xx-xx-90-xx-xx-41-4E-EA gives
            // 0xEA. ToArray runs the query while the lock is still held.
            lock (AISGComm.AISGTraceList)
                return AISGComm.AISGTraceList.Where(t => t.Contains(" Command "))
                    .Select(t => t.Substring(t.LastIndexOf(' ') + 1).Split('-').Select(h => Convert.ToByte(h, 16)).ToArray())
                    .Where(b => b.Length > 8 && b[3] == 0x90 && b[6] == (byte)'A' && b[7] == (byte)'N').Select(b => b[8]).ToArray();
        }

        [Fact]
        public void BmGetAllDataSendsItsThreeReadsAndShowsAnglesAndPosition()
        {
            Control e = Editor("AN00007");
            // Get All Data must send exactly these three commands, in this order.
            Assert.Equal(new byte[] { 0xEA, 0xFC, 0x4B }, SentVendorCommands(e, "btnGetAllData"));
            // The angles and position read back fill the six display boxes.
            Assert.Equal(new[] { "120", "-0.3", "2.5", "51.5", "-0.12", "35" },
                new[] { "txtCaltavelAzimuth", "txtCaltavelRoll", "txtCaltavelTilt", "txtCaltavelLatitude", "txtCaltavelLongtitude", "txtCaltavelAltitude" }.Select(b => Text(e, b)));
            Assert.Empty(Ui.Messages);
        }

        [Fact]
        public void BmReadBmInfoSendsItsNineReadsAndFillsTheSatellites()
        {
            Control e = Editor("AN00007");
            // Read BM Info sends the same three commands first, then six more.
            Assert.Equal(new byte[] { 0xEA, 0xFC, 0x4B, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4A }, SentVendorCommands(e, "btnReadBmInfo"));
            // SVID 20 at index 19 shows that the satellite table was filled to its twentieth
            // entry.
            Assert.Equal(20, Dut("AN00007").Subunits[0].Information.bmInfo.Rx1GNSS_Elev[19].SVID);
            Assert.Equal("120", Text(e, "txtCaltavelAzimuth"));
            Assert.Empty(Ui.Messages);
        }

        [Fact]
        public void BmSingleReadsFillTheirValues()
        {
            Control e = Editor("AN00007");
            SolleNix.Subunit sub = Dut("AN00007").Subunits[0];
            // Emptied first, so each value checked below must come from the single reads.
            sub.Information.bmInfo = new BMInfo();
            foreach (string button in new[] { "btnGetADCData", "btnGetGPSData", "btnGET_INSTANTANEOUS_ANGLES", "btnGetRx0CN0", "btnGetRx0Az",
                "btnGetRx0Elev", "btnGetRx1CN0", "btnGetRx1Az", "btnGetRx1Elev" })
                Click(e, button);
            BMInfo bm = sub.Information.bmInfo;
            // Receiver 0 readings are checked at index 0 and receiver 1 readings at index 1.
            Assert.Equal(new[] { 25, 28, 35, 120, 3.1, 31, 31, 3.2, 32, 32 }, new[] { bm.Temp, bm.Voltage, bm.AverageAltitude, bm.Azimuth,
                bm.Rx0GNSS_CN0[0].Value, bm.Rx0GNSS_Az[0].Value, bm.Rx0GNSS_Elev[0].Value, bm.Rx1GNSS_CN0[1].Value, bm.Rx1GNSS_Az[1].Value, bm.Rx1GNSS_Elev[1].Value });
            Assert.Equal("35", Text(e, "txtCaltavelAltitude"));
            Assert.Empty(Ui.Messages);
        }

        [Fact]
        public void BmSetModeSwitchesTheStandInDeviceAndNeedsAMode()
        {
            Control e = Editor("AN00007");
            Click(e, "btnSetMode");
            // Set Mode without a mode picked is refused with a prompt.
            Assert.Equal("Please select mode first!", Ui.Messages.Last());
            try
            {
                ((ComboBox)Find(e, "comboMode")).SelectedItem = "ASD";
                Click(e, "btnSetMode");
                // After switching to ASD, a rescan must find AN00007 as an ASDDevice.
                Assert.Equal("Device set to ASD done, please rescan device!", Ui.Messages.Last());
                _form.btnScan_Click(null, EventArgs.Empty);
                Assert.IsType<ASDDevice>(DeviceTable.getDevice(_bus.AppPort, "AN00007"));
            }
            finally
            {
                // Restarting the default bus returns AN00007 to its usual type for later tests.
                _bus.Start();
            }
        }

        [Fact]
        public void BmSetSerialNumberStoresItAndRefusesAnIllegalOne()
        {
            Control e = Editor("AN00007");
            string shown = null, typed = "BM-SN-0001";
            // The handler records the value the input dialog starts with, types the next serial
            // and sets DialogResult to OK, which closes the modal dialog.
            Ui.Dialog = f =>
            {
                shown = Find(f, "txtData").Text;
                Find(f, "txtData").Text = typed;
                f.DialogResult = DialogResult.OK;
            };
            Click(e, "btnSetSN");
            // The input dialog starts at 0000 for this device.
            Assert.Equal("0000", shown);
            Assert.Empty(Ui.Messages);
            // getInfo reads the device information again, so the stored serial can be checked.
            _form.RunBusCommand("getInfo", Dut("AN00007"));
            Assert.Equal("BM-SN-0001", Dut("AN00007").Information.SerialNumber);

            // An empty serial and a 17-character serial are both refused with Illegal SN.
            foreach (string illegal in new[] { "", new string('S', 17) })
            {
                typed = illegal;
                Click(e, "btnSetSN");
                Assert.Equal("Illegal SN", Ui.Messages.Last());
            }
        }
    }
}
