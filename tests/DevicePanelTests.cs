/*
 * Drives the program's WinForms main window against the simulated bus. A base class scans, finds
 * device and subunit tabs through their DUT, and presses buttons and answers file dialogs by
 * reflection. The tests check panel texts, the Ui message list, DeviceTable entries and the log.
 * Tests that silence a device or switch its type undo it in finally blocks, since the collection
 * shares one bus.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SolleNix;
using SolleNix.AISG;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Scans the simulated bus through the main window and drives a device panel or one of its
    /// subunit tabs through the Click wiring of its own buttons.
    /// </summary>
    public abstract class PanelTests
    {
        protected readonly BusFixture Bus;
        protected readonly frmMain Form = frmMain.getSharedInstance();

        protected PanelTests(BusFixture bus)
        {
            Bus = bus;
            Form.Show();
            Form.PortName = bus.AppPort;
            // Clearing the dialog hook and the message list makes each test see only the dialogs
            // and messages it causes.
            Ui.AnswerDialogs();
            Ui.Dialog = null;
            Ui.Messages.Clear();
        }

        private TabControl Tabs { get { return Find<TabControl>(Form, "tabDevices"); } }

        private TabPage Page(string id)
        {
            // Matches a tab through the DeviceID of the DUT in its Tag; null when no tab has that
            // device.
            return Tabs.TabPages.Cast<TabPage>().FirstOrDefault(p => ((DUT)p.Tag).Information.DeviceID == id);
        }

        /// <summary>The device panel, shown (its Load reads all data); scans first when the device has no tab.</summary>
        protected Control Device(string id)
        {
            // A scan also runs when the tab exists but DeviceTable has no entry for the id on this
            // port.
            if (Page(id) == null || DeviceTable.getDevice(Bus.AppPort, id) == null)
                Form.btnScan_Click(null, EventArgs.Empty);
            Tabs.SelectedTab = Page(id);
            Control panel = Page(id).Controls[0];
            // Waits until the panel has built its subunit tabs, which Sub indexes by number.
            Assert.True(Ui.WaitFor(() => Find<TabControl>(panel, "tabSubunit").TabPages.Count > 0));
            return panel;
        }

        protected DUT Dut(string id)
        {
            return (DUT)Page(id).Tag;
        }

        /// <summary>The panel on subunit tab nr of the device, selected.</summary>
        protected Control Sub(string id, int nr = 1)
        {
            TabControl subs = Find<TabControl>(Device(id), "tabSubunit");
            // nr counts from 1, so tab nr-1 is selected before its panel is returned.
            subs.SelectedIndex = nr - 1;
            return subs.TabPages[nr - 1].Controls[0];
        }

        /// <summary>Drops what the panel last read, so a box only shows a value a Get brings back.</summary>
        protected void Forget(string id, int nr = 1)
        {
            SubunitInfo info = Dut(id).Subunits[nr - 1].Information;
            info.retInfo = new RETSubunitInfo();
            info.tmaInfo = new TMASubunitInfo();
            info.asdInfo = new ASDSubunitInfo();
            info.glsInfo = new GLSSubunitInfo();
            info.raeInfo = new RAESubunitInfo();
        }

        protected static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants; Single throws unless exactly one control has the name.
            return (T)parent.Controls.Find(name, true).Single();
        }

        protected static string Text(Control panel, string name)
        {
            return Find<Control>(panel, name).Text;
        }

        /// <summary>Types the text into the box, clicks the button and returns the panel's message box text.</summary>
        protected static string Click(Control panel, string button, string box = null, string text = null)
        {
            if (box != null)
                Find<Control>(panel, box).Text = text;
            // Calling OnClick by reflection raises the button's Click handlers directly, unlike
            // PerformClick, which skips a button that cannot be selected.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Find<Button>(panel, button), new object[] { EventArgs.Empty });
            Control[] alarm = panel.Controls.Find("txtAlarm", true);
            // Null when the panel has no txtAlarm box or has more than one.
            return alarm.Length == 1 ? alarm[0].Text : null;
        }

        /// <summary>Answers the next open-file dialog (Mono's FileDialog form) with the path.</summary>
        protected static void ChooseFile(string path, bool mustExist = true)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // The hook reaches the FileDialog behind Mono's dialog form and presses Open through
            // private members, so it depends on those Mono member names.
            Ui.Dialog = form =>
            {
                FileDialog dialog = (FileDialog)form.GetType().GetField("owner", flags).GetValue(form);
                dialog.CheckFileExists = mustExist;
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", flags).GetValue(dialog)).Text = path;
                typeof(FileDialog).GetMethod("OnClickOpenSaveButton", flags).Invoke(dialog, new object[] { null, EventArgs.Empty });
            };
        }
    }

    [Collection("bus")]
    public class DevicePanelTests : PanelTests
    {
        public DevicePanelTests(BusFixture bus) : base(bus) { }

        [Fact]
        public void ReadAllDataRefreshesEverySubunitTab()
        {
            Control panel = Device("SN00002");
            // Different alarms go to subunits 1 and 2, so a single btnReadData click must update
            // both subunit tabs.
            Bus.Send("alarm SN00002 1 0x03");
            Bus.Send("alarm SN00002 2 0x06");
            Click(panel, "btnReadData");
            Assert.Contains("Actuator Jam", Text(Sub("SN00002", 1), "txtAlarm"));
            Assert.Contains("CheckSum error", Text(Sub("SN00002", 2), "txtAlarm"));
        }

        [Fact]
        public void Set3GppReleaseFromThePanelMenuNegotiatesTheRelease()
        {
            Control panel = Device("SN00001");
            panel.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Release_12").PerformClick();
            // The release is checked both on the panel's DUT and on the scanned device in
            // DeviceTable, and the panel must be enabled again afterwards.
            Assert.Equal(enum3GPPRelease.Release_12, Dut("SN00001").Information.ThreeGPPRelease);
            Assert.Equal(enum3GPPRelease.Release_12, DeviceTable.getDevice(Bus.AppPort, "SN00001").ThreeGPPRelease);
            Assert.True(panel.Enabled);
        }

        [Fact]
        public void BeamMasterModeSwitchIsOnlyOfferedToBeamMasterAndNeedsAMode()
        {
            Control sret = Device("SN00001");
            Assert.False(Find<ComboBox>(sret, "comboMode").Enabled);
            Assert.False(Find<Button>(sret, "btnSetMode").Enabled);
            try
            {
                Control bm = Device("AN00007");
                // With no mode selected the click only shows a message. The second click, with
                // RAE, switches the device, and the rescan must then build an RAEDevice.
                Find<ComboBox>(bm, "comboMode").SelectedIndex = -1;
                Click(bm, "btnSetMode");
                Find<ComboBox>(bm, "comboMode").SelectedItem = "RAE";
                Click(bm, "btnSetMode");
                Assert.Equal(new[] { "Please select mode first!", "Device set to RAE done, please rescan device!" }, Ui.Messages);
                Form.btnScan_Click(null, EventArgs.Empty);
                Assert.IsType<RAEDevice>(DeviceTable.getDevice(Bus.AppPort, "AN00007"));
            }
            finally
            {
                // Restarting the bus with its default devices and rescanning gives AN00007 its
                // first type back for the other tests.
                Bus.Start();
                Form.btnScan_Click(null, EventArgs.Empty);
            }
        }

        [Fact]
        public void FirmwareDownloadSendsTheBinFileWithProgress()
        {
            string file = Path.Combine(Path.GetTempPath(), "p5-fw.bin");
            File.WriteAllBytes(file, new byte[600]);
            ChooseFile(file);
            Click(Device("SN00004"), "btnFWDownload");
            Assert.Equal(new[] { "FW Download completed, please re-scan device!" }, Ui.Messages);
            Assert.True(Ui.WaitFor(() => !Application.OpenForms.OfType<ProgressForm>().Any()));
            // The chosen file's folder is kept in Global.fwPath.
            Assert.Equal(Path.GetDirectoryName(file), Global.fwPath);
            // After 512 of the 600 bytes the log line shows 512 / 600 = 85.33%.
            Assert.True(Ui.WaitFor(() => Form.txtLog.Text.Contains("512 of 600 bytes transferred 85.33%")));
        }

        [Fact]
        public void FirmwareDownloadReportsAMissingFileAndADeviceThatDoesNotAnswer()
        {
            Control panel = Device("SN00004");
            // With mustExist false the dialog accepts a path that does not exist, so the panel's
            // own check reports it.
            ChooseFile(Path.Combine(Path.GetTempPath(), "p5-missing.bin"), false);
            Click(panel, "btnFWDownload");

            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "p5-fw.bin"), new byte[10]);
            ChooseFile(Path.Combine(Path.GetTempPath(), "p5-fw.bin"));
            // The device is silenced so the second download gets no answer. Waking it in finally
            // keeps it answering for later tests, even if the click throws.
            Bus.Send("silence SN00004");
            try
            {
                Click(panel, "btnFWDownload");
            }
            finally
            {
                Bus.Send("wake SN00004");
            }
            Assert.Equal(new[] { "FW file is not existed!", "Download failed: Connect To BUS: Device Not Responding." }, Ui.Messages);
            Assert.True(Ui.WaitFor(() => !Application.OpenForms.OfType<ProgressForm>().Any()));
            Assert.True(panel.Enabled);
        }
    }
}
