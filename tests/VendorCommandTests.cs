/*
 * Drives the shared main form end to end (scan, a device's tool window, then its vendor command
 * and RET configuration dialogs) and checks the text those dialogs produce. Private handlers and
 * designer controls are reached by reflection through Call and Field. OpenTool and
 * OpenVendorCommands return the newest open form of the wanted type. Run fills the command form's
 * inputs, presses its run handler and hands back the result box. Dialogs are answered through Ui,
 * whose Messages list records shown texts and is counted by most tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SolleNix;
using SolleNix.Tools;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Vendor commands and NGCR configuration of the stand-in's COMMRET RET (AN00008, COMMRET2,
    /// 2 motors), through main window -> device panel -> tool window.
    /// </summary>
    [Collection("bus")]
    public class VendorCommandTests
    {
        /// <summary>
        /// Public and non-public instance members only, so the helpers reach private handlers and
        /// designer fields; static members are not found with these flags.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly frmMain _form = frmMain.getSharedInstance();
        private readonly BusFixture _bus;

        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one: it re-points
        /// the form at the fixture's application port, arms automatic dialog answers and empties
        /// the message log that assertions count.
        /// </summary>
        public VendorCommandTests(BusFixture bus)
        {
            _bus = bus;
            _form.Show();
            _form.PortName = bus.AppPort;
            Ui.AnswerDialogs();
            Ui.Messages.Clear();
        }

        private static object Call(object target, string method, params object[] args)
        {
            // GetMethod matches by name alone: a missing name gives null and a
            // NullReferenceException, an overloaded one throws AmbiguousMatchException, and
            // exceptions from the handler arrive wrapped in TargetInvocationException.
            return target.GetType().GetMethod(method, Any).Invoke(target, args);
        }

        private static T Field<T>(object target, string name)
        {
            // A missing field gives null and fails on GetValue; a wrong T throws
            // InvalidCastException.
            return (T)target.GetType().GetField(name, Any).GetValue(target);
        }

        /// <summary>Scans, then double-clicks the product picture of the device's panel.</summary>
        private frmTool OpenTool(string deviceId)
        {
            // Scanning first creates the tab pages; each page's Tag is a DUT, and Single throws
            // unless exactly one page carries the requested DeviceID.
            _form.btnScan_Click(null, EventArgs.Empty);
            TabControl tabs = (TabControl)_form.Controls.Find("tabDevices", true).Single();
            Control panel = tabs.TabPages.Cast<TabPage>().Single(p => ((DUT)p.Tag).Information.DeviceID == deviceId).Controls[0];
            // The panel is passed as its own sender, as a real double-click would.
            Call(panel, "pictureBoxProduct_DoubleClick_1", panel, EventArgs.Empty);
            // Last takes the most recently opened tool window, the one the double-click just
            // created.
            return Application.OpenForms.OfType<frmTool>().Last();
        }

        private frmRetVendorCommand OpenVendorCommands(frmTool tool)
        {
            Field<ToolStripButton>(tool, "tsbVendorCommands").PerformClick();
            return Application.OpenForms.OfType<frmRetVendorCommand>().Last();
        }

        /// <summary>
        /// SelectedItem must equal one of the combo's strings exactly. The result box is returned
        /// as the handler left it: decoded output, an error text, or empty.
        /// </summary>
        private static string Run(frmRetVendorCommand form, string command, int motor = 1, string param = "")
        {
            Field<ComboBox>(form, "cboCommand").SelectedItem = command;
            Field<NumericUpDown>(form, "numMotor").Value = motor;
            Field<TextBox>(form, "txtParam").Text = param;
            Call(form, "btnRun_Click", null, EventArgs.Empty);
            return Field<TextBox>(form, "txtResult").Text;
        }

        [Fact]
        public void VendorGetShowsTheStandInsValues()
        {
            _bus.Start();
            frmTool plainMret = OpenTool("SN00002");
            // The SN00002 device gets no vendor command button, while AN00008 shows both vendor
            // and RET configuration buttons.
            Assert.False(Field<ToolStripButton>(plainMret, "tsbVendorCommands").Available);
            plainMret.Close();
            frmTool tool = OpenTool("AN00008");
            Assert.True(Field<ToolStripButton>(tool, "tsbConfigRET").Available);
            frmRetVendorCommand form = OpenVendorCommands(tool);

            Assert.Contains("GetMotorStatistics", Field<ComboBox>(form, "cboCommand").Items.Cast<string>());
            string header = Run(form, "GetAntennaHeader");
            Assert.Contains("Number of Motors: 2\r\n", header);
            Assert.Contains("Antenna Model Name: SIMANT-08\r\n", header);
            Assert.Contains("Drive Rod Count: 2\r\n", header);
            // The exact text keeps the trailing space before the line break.
            Assert.Equal("AISG Vendor Code: AN COMMRET2 AN00008 \r\n", Run(form, "GetAisgIdValues"));
            Assert.Empty(Ui.Messages);
            tool.Close();
        }

        [Fact]
        public void VendorSetThenGetReadsBackTheBytesGiven()
        {
            frmTool tool = OpenTool("AN00008");
            frmRetVendorCommand form = OpenVendorCommands(tool);

            // Space-separated hex is accepted here and read back as decoded fields.
            Assert.Equal("Done\r\n", Run(form, "SetMotorBoost", param: "C4 FF 64 00 C8 00"));
            Assert.Equal("Boost Temperature: -6\r\nDrive Motor Boost Power Level: 100\r\nIndex Motor Boost Power Level: 200\r\n",
                Run(form, "GetMotorBoost"));
            // Comma-separated hex is accepted too; motor 2's table reads back as two tilt and
            // position rows.
            Assert.Equal("Done\r\n", Run(form, "SetAntennaTable", 2, "32,00,2C,01,78,00,4C,04"));
            Assert.Equal("Tilt\t Position\t\r\n5\t 300\t\r\n12\t 1100\t\r\n", Run(form, "GetAntennaTable", 2));
            Assert.Empty(Ui.Messages);
            tool.Close();
        }

        [Fact]
        public void VendorCommandWithoutItsParameterOrWithBadHexGetsAMessage()
        {
            frmTool tool = OpenTool("AN00008");
            frmRetVendorCommand form = OpenVendorCommands(tool);

            // SetJamRetry reads its first parameter byte before sending: the script's own error.
            Assert.Equal("Index was outside the bounds of the array.", Run(form, "SetJamRetry"));
            // The failure is also shown as a message, not only written to the result box.
            Assert.Equal(new[] { "Index was outside the bounds of the array." }, Ui.Messages);
            // "1G" is not valid hex: the result stays empty and a second message is logged.
            Assert.Equal("", Run(form, "SetJamRetry", param: "1G"));
            Assert.Equal(2, Ui.Messages.Count);
            Assert.Equal("Jam Retries Enabled\r\n", Run(form, "SetJamRetry", param: "01"));
            // After both failures the form still runs commands normally.
            Assert.Contains("Number of Motors: 2", Run(form, "GetAntennaHeader"));
            tool.Close();
        }

        /// <summary>
        /// Header, control and two band sections; each band's sensor and tilt value lists hold as
        /// many entries as its number of points, 3 and 2.
        /// </summary>
        private const string Ngcr =
            "[header]\r\nnumber of connectors=1\r\nmodel=TESTANT-1\r\nnumber of bands=2\r\nDrive Power Level=300\r\n" +
            "Index Power Level=250\r\nBoost Temp=-5.5\r\nDrive Boost Power Level=400\r\nIndex Boost Power Level=350\r\n" +
            "Drive Rod Count=6\r\nProtocol Mode=MRET\r\n[control]\r\nposition sensing=1\r\nret map=1;2\r\n" +
            "[band1]\r\nbeamwidth=65,64,63,62\r\nconnector number=1\r\nnumber of points=3\r\ngain=17.5,17,16.5,16\r\n" +
            "max tilt=12\r\nmin tilt=2\r\nlow freq=1710\r\nhigh freq=2170\r\novershoot amount=20\r\novershoot direction=1\r\n" +
            "sensor length=100\r\ndrive rod id=A\r\narray id=R1\r\nsensor values=100,600,1100\r\ntilt values=2,7,12\r\n" +
            "[band2]\r\nbeamwidth=33,32,31,30\r\nconnector number=1\r\nnumber of points=2\r\ngain=20,19.5,19,18.5\r\n" +
            "max tilt=10\r\nmin tilt=0\r\nlow freq=690\r\nhigh freq=960\r\novershoot amount=10\r\novershoot direction=0\r\n" +
            "sensor length=90\r\ndrive rod id=B\r\narray id=Y1\r\nsensor values=50,950\r\ntilt values=0,10\r\n";

        [Fact]
        public void NgcrFileIsLoadedSavedParsedAndWrittenToTheRet()
        {
            // A random six-character suffix keeps parallel or repeated runs from sharing a file.
            string path = Path.Combine(Path.GetTempPath(), "p7-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".ngcr2");
            File.WriteAllText(path, Ngcr);
            string loaded = null, filter = null, savedLong = null;
            bool configBusy = false;
            Form config = null;
            Ui.Dialog = dialog =>
            {
                // The null-conditional read lets dialogs without an owner field fall through; for
                // a file dialog the wrapped OpenFileDialog is driven by typing the path into its
                // private name box and clicking its open button.
                object owner = dialog.GetType().GetField("owner", Any)?.GetValue(dialog);
                if (owner is OpenFileDialog)
                {
                    filter = ((OpenFileDialog)owner).Filter;
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(owner)).Text = path;
                    ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(owner)).PerformClick();
                }
                else if (dialog is frmConfigRET && !configBusy)
                {
                    // Run outside the timer's tick, so the timer answers the dialogs this opens.
                    configBusy = true;
                    config = dialog;
                    // BeginInvoke queues the script until after this handler returns.
                    dialog.BeginInvoke((Action)(() =>
                    {
                        TextBox content = Field<TextBox>(dialog, "txtTableContent");
                        Call(dialog, "btnLoad_Click", null, EventArgs.Empty);
                        loaded = content.Text;
                        // "TESTANT-12345678" is 16 characters, one over the 15 allowed, so the
                        // next OK is refused with message 0, although Save still writes the long
                        // name.
                        content.Text = loaded.Replace("TESTANT-1", "TESTANT-12345678");
                        Call(dialog, "btnSave_Click", null, EventArgs.Empty);
                        savedLong = File.ReadAllText(path);
                        Call(dialog, "btnOK_Click", null, EventArgs.Empty);
                        // Restoring and saving the original text brings the file back to Ngcr, and
                        // this OK writes to the RET and yields message 1.
                        content.Text = loaded;
                        Call(dialog, "btnSave_Click", null, EventArgs.Empty);
                        Call(dialog, "btnOK_Click", null, EventArgs.Empty);
                    }));
                }
            };
            frmTool tool = OpenTool("AN00008");
            try
            {
                Field<ToolStripButton>(tool, "tsbConfigRET").PerformClick();
            }
            finally
            {
                // Cleared in finally so later tests never inherit this handler.
                Ui.Dialog = null;
            }

            Assert.Equal("ngcr2 File | *.ngcr2", filter);
            Assert.Equal(Ngcr, loaded);
            Assert.Contains("model=TESTANT-12345678\r\n", savedLong);
            Assert.Equal(Ngcr, File.ReadAllText(path));
            Assert.Equal(2, Ui.Messages.Count);
            Assert.Equal("Max Length of 'Antenna Model' cannot exceed 15 characters!", Ui.Messages[0]);
            Assert.Equal("SetAntennaHeader: Done\r\nSetAntennaData Band1: Done\r\nSetAntennaTable Band1: Done\r\n" +
                "SetAntennaData Band2: Done\r\nSetAntennaTable Band2: Done\r\nSetAntennaConfigData: Done", Ui.Messages[1]);

            frmRetVendorCommand form = OpenVendorCommands(tool);
            Assert.Equal("Number of Motors: 2\r\nNumber of AISG Connectors: 1\r\nMotor Power Level: 300\r\n" +
                "Antenna Model Name: TESTANT-1\r\nIndex Moto Power Level: 250\r\nBoost Temperature: -5.5; \r\n" +
                "Drive Motor Boost Power Level: 400\r\nIndex Motor Boost Power Level: 350\r\nPosition Sensing: 1\r\n" +
                "Drive Rod Count: 6\r\n", Run(form, "GetAntennaHeader"));
            string band1 = Run(form, "GetAntennaData", 1);
            foreach (string line in new[] { "Connector_Num: 1", "Sensor_Length: 100", "Number_Of_Points: 3", "Overshoot_Direction: 1",
                "Overshoot_Amount: 20", "Min_Tilt: 2", "Max_Tilt: 12", "Beamwidth_Value4: 62", "Gain_Value1: 17.5", "Gain_Value4: 16",
                "Array ID: R1", "Drive Rod ID: A" })
                Assert.Contains(line + "; \r\n", band1);
            Assert.Contains("Low Frequency: 1710 MHz, High Frequency 2170 MHz", band1);
            // Band 2's rows come from its tilt values 0,10 paired with sensor values 50,950.
            Assert.Equal("Tilt\t Position\t\r\n0\t 50\t\r\n10\t 950\t\r\n", Run(form, "GetAntennaTable", 2));
            // The ret map "1;2" yields two bus maps with rods A and B, and Protocol Mode MRET
            // shows as Multi RET.
            Assert.Equal("Antenna Model: TESTANT-1\r\nBus Map 1:\r\nAISG Port Num: 1\r\nAISG Port1 Protocol Mode: Multi RET\r\n" +
                "Assigned Rod ID: A,\r\nBus Map 2:\r\nAISG Port Num: 2\r\nAISG Port2 Protocol Mode: Multi RET\r\nAssigned Rod ID: B,\r\n",
                Run(form, "GetAntennaConfigData"));
            // Pressing OK closed and disposed the configuration dialog.
            Assert.True(config.IsDisposed);
            tool.Close();
            File.Delete(path);
        }

        [Fact]
        public void ConfigureRetDialogIsDisposedWhenClosed()
        {
            bool disposed = false;
            Ui.Dialog = dialog =>
            {
                if (dialog is frmConfigRET)
                {
                    // Disposed is hooked before Close so the flag records whether closing disposes
                    // the dialog.
                    dialog.Disposed += (sender, e) => disposed = true;
                    dialog.Close();
                }
            };
            frmTool tool = OpenTool("AN00008");
            try
            {
                Field<ToolStripButton>(tool, "tsbConfigRET").PerformClick();
            }
            finally
            {
                Ui.Dialog = null;
            }
            Assert.True(disposed);
            // An undisposed dialog would be disposed by its finalizer after its font, which ends Mono.
            GC.Collect();
            // Waiting lets any pending finalizer run before the message log is checked.
            GC.WaitForPendingFinalizers();
            Assert.Empty(Ui.Messages);
            tool.Close();
        }

        /// <summary>
        /// Swap_Configuration's INI read goes through the kernel32 stand-in: case-blind section and key, value
        /// trimmed and unquoted, empty when the key or the file is missing.
        /// </summary>
        [Fact]
        public void IniValuesAreReadThroughTheKernel32StandIn()
        {
            string path = Path.Combine(Path.GetTempPath(), "p7-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".ngcr2s");
            // Mixed-case section, spaces around "=", a quoted value with trailing space, and bare
            // "\n" line endings.
            File.WriteAllText(path, "[Header]\nModel = \"AB 12\" \n[band1]\nArray ID=Y1\n");
            Assert.Equal("AB 12", Swap_Configuration.Global.ContentValue("header", "MODEL", path));
            Assert.Equal("Y1", Swap_Configuration.Global.ContentValue("BAND1", "array id", path));
            Assert.Equal("", Swap_Configuration.Global.ContentValue("band1", "model", path));
            File.Delete(path);
            // The file is gone now, so the same key that read "Y1" comes back empty.
            Assert.Equal("", Swap_Configuration.Global.ContentValue("band1", "array id", path));
        }
    }
}
