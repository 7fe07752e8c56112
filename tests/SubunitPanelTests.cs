/*
 * Drives the subunit tabs of the device panels through the shared bus fixture and checks what each
 * button reports and what ends up in the boxes. Most tests follow one pattern. Sub picks a panel.
 * Click presses a button, optionally after typing a value into a box, and returns the reported
 * message; an empty string means no error. Text reads a box back. Set-then-get tests call Forget
 * between the two clicks and check the box only after the get.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SolleNix;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The subunit tabs of the device panels (SRET, MRET, TMA, ASD, GLS, RAE) against the stand-in.
    /// RET rows: SRET SN00001 subunit 1 and MRET SN00002 subunit 2.
    /// </summary>
    [Collection("bus")]
    public class SubunitPanelTests : PanelTests
    {
        /// <summary>
        /// This is the message text of .NET's FormatException, which the panels report when a
        /// numeric box is empty or not a number; tests compare the reported text to it exactly.
        /// </summary>
        private const string NotANumber = "Input string was not in a correct format.";

        /// <summary>
        /// xUnit supplies the shared bus fixture, which is passed on to the base class.
        /// </summary>
        public SubunitPanelTests(BusFixture bus) : base(bus) { }

        [Theory]
        [InlineData("SN00001", 1)]
        [InlineData("SN00002", 2)]
        public void RetSetTiltThenGetTiltReadsBackTheTypedTilt(string id, int nr)
        {
            Control panel = Sub(id, nr);
            // A successful set reports an empty message. The value 7.5 lies inside the accepted
            // tilt range, while -1 and 12.5 in the next test fall outside it.
            Assert.Equal("", Click(panel, "btnSetTilt", "txtCurrTilt", "7.5"));
            Forget(id, nr);
            // The box is checked only after the get, so the 7.5 compared below is what the get
            // left there.
            Assert.Equal("", Click(panel, "btnGetTilt"));
            Assert.Equal("7.5", Text(panel, "txtCurrTilt"));
        }

        [Theory]
        [InlineData("SN00001", 1)]
        [InlineData("SN00002", 2)]
        public void RetTiltEntryThatIsEmptyNotANumberNegativeOrTooHighIsReported(string id, int nr)
        {
            Control panel = Sub(id, nr);
            // Neither the empty entry nor abc parses as a number, so both report FormatException's
            // message.
            Assert.Equal(NotANumber, Click(panel, "btnSetTilt", "txtCurrTilt", ""));
            Assert.Equal(NotANumber, Click(panel, "btnSetTilt", "txtCurrTilt", "abc"));
            // A negative tilt is sent; the stand-in's range starts at 0.0.
            Assert.Equal("Out of Range", Click(panel, "btnSetTilt", "txtCurrTilt", "-1"));
            // 12.5 parses but lies above the top of the range, so it gets the same Out of Range
            // reply as -1.
            Assert.Equal("Out of Range", Click(panel, "btnSetTilt", "txtCurrTilt", "12.5"));
        }

        /// <summary>
        /// Each command runs on both RET rows, and only the last row passes bus options.
        /// </summary>
        [Theory]
        [InlineData("SN00001", 1, "btnCalibration")]
        [InlineData("SN00002", 2, "btnCalibration")]
        [InlineData("SN00001", 1, "btnAlarmSubscribe")]
        [InlineData("SN00002", 2, "btnAlarmSubscribe")]
        [InlineData("SN00001", 1, "btnResetSoftware")]
        [InlineData("SN00002", 2, "btnResetSoftware")]
        [InlineData("SN00001", 1, "btnSelfTest")]
        [InlineData("SN00002", 2, "btnSelfTest")]
        [InlineData("SN00002", 2, "btnSelfTest", "--busy 2")]
        public void RetCommandRunsWithoutError(string id, int nr, string button, string busOptions = null)
        {
            // With bus options (a device that answers RR first, polled until its reply comes) the
            // bus runs with them for this command only.
            if (busOptions != null) Rescan(busOptions);
            // The finally restores the default bus even when the assertion fails. Tests in the bus
            // collection run one at a time, so later tests then see the default bus again.
            try
            {
                Assert.Equal("", Click(Sub(id, nr), button));
            }
            finally
            {
                if (busOptions != null) Rescan("");
            }
        }

        /// <summary>
        /// Restarts the bus with the given options and calls the scan handler directly, with no
        /// sender, so the form scans the restarted bus. An empty string returns the bus to its
        /// default options.
        /// </summary>
        private void Rescan(string busOptions)
        {
            Bus.Start(busOptions);
            Form.btnScan_Click(null, EventArgs.Empty);
        }

        [Theory]
        [InlineData("SN00001", 1)]
        [InlineData("SN00002", 2)]
        public void RetSendConfigDataSendsTheChosenBinFile(string id, int nr)
        {
            // The file sits in the temp folder under a fixed name and is overwritten on each run;
            // its four bytes give a small, known payload.
            string file = Path.Combine(Path.GetTempPath(), "p5-config.bin");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4 });
            // The file is chosen before the click that sends it.
            ChooseFile(file);
            Assert.Equal("", Click(Sub(id, nr), "btnSendConfigData"));
        }

        [Theory]
        [InlineData("SN00001", 1)]
        [InlineData("SN00002", 2)]
        public void RetWriteUserDataThenReadUserDataReadsItBack(string id, int nr)
        {
            Control panel = Sub(id, nr);
            // The dialog callback fills the write dialog with offset 20 and the text, then accepts
            // it with OK.
            Ui.Dialog = form =>
            {
                Find<NumericUpDown>(form, "nudOffset").Value = 20;
                Find<TextBox>(form, "txtData").Text = "Hello" + id;
                form.DialogResult = DialogResult.OK;
            };
            Assert.Equal("Write user data done", Click(panel, "btnWriteUserData"));
            Ui.Dialog = form =>
            {
                Find<NumericUpDown>(form, "nudOffset").Value = 20;
                // Length 12 covers exactly the written text, read from the same offset 20: Hello
                // plus SN00001 is 5 + 7 = 12 characters.
                Find<NumericUpDown>(form, "nudLength").Value = 12;
                form.DialogResult = DialogResult.OK;
            };
            // Contains is used because the reply carries more than the read text.
            Assert.Contains("Read User Data (ASCII): Hello" + id, Click(panel, "btnReadUserData"));
        }

        [Theory]
        [InlineData("SN00001", 1, "0x02", "Motor Jam")]
        [InlineData("SN00002", 2, "0x03", "Actuator Jam")]
        [InlineData("SN00003", 2, "0x1A", "Minor TMA Fault")]
        [InlineData("SN00004", 1, "0x11", "HARDWARE_ERROR")]
        [InlineData("SN00005", 1, "0x0E", "NOT_CALIBRATED")]
        [InlineData("SN00006", 1, "0x0F", "NOT_CONFIGURED")]
        public void GetAlarmShowsTheDeviceAlarmAndClearAlarmClearsIt(string id, int nr, string code, string text)
        {
            Control panel = Sub(id, nr);
            // Bus.Send puts the alarm code on the given device and subunit before the panel asks.
            // For the first row the text sent is alarm SN00001 1 0x02, which the panel reports as
            // Motor Jam.
            Bus.Send(string.Format("alarm {0} {1} {2}", id, nr, code));
            Assert.Contains(text, Click(panel, "btnGetAlarm"));
            // Trim drops whitespace around the reply, so only the No Alarm text is compared. The
            // second get checks that the alarm no longer shows after the clear.
            Assert.Equal("No Alarm", Click(panel, "btnClearAlarm").Trim());
            Assert.Equal("No Alarm", Click(panel, "btnGetAlarm").Trim());
        }

        [Fact]
        public void TmaSetGainThenGetGainReadsBackTheTypedGain()
        {
            Control panel = Sub("SN00003", 2);
            // Setting the gain in bypass mode gives TMA under Bypass Mode!, as the refusal test
            // shows, so amplifier mode is set first.
            Assert.Equal("", Click(panel, "btnSetMode", "comboMode", "enumAmplifier"));
            Assert.Equal("", Click(panel, "btnSetGain", "txtGain", "10.25"));
            Forget("SN00003", 2);
            Assert.Equal("", Click(panel, "btnGetGain"));
            Assert.Equal("10.25", Text(panel, "txtGain"));
        }

        [Fact]
        public void TmaSetModeThenGetModeReadsBackTheChosenMode()
        {
            Control panel = Sub("SN00003", 2);
            // Bypass comes first and amplifier last, so each round changes the mode and the
            // subunit is left in amplifier mode.
            foreach (string mode in new[] { "enumBypass", "enumAmplifier" })
            {
                Assert.Equal("", Click(panel, "btnSetMode", "comboMode", mode));
                Forget("SN00003", 2);
                Assert.Equal("", Click(panel, "btnGetMode"));
                Assert.Equal(mode, Text(panel, "comboMode"));
            }
        }

        [Fact]
        public void TmaRefusesBadGainOrModeBypassAndFixedGain()
        {
            // This test uses subunit 1 of SN00003, while the gain and mode read-back tests use
            // subunit 2.
            Control panel = Sub("SN00003", 1);
            Assert.Equal(NotANumber, Click(panel, "btnSetGain", "txtGain", ""));
            Assert.Equal(NotANumber, Click(panel, "btnSetGain", "txtGain", "abc"));
            Assert.Equal("Out of Range", Click(panel, "btnSetGain", "txtGain", "12.25"));
            Assert.Equal("Unkown TMA Mode", Click(panel, "btnSetMode", "comboMode", "Boost"));
            // The reply of this mode change is not checked; it only puts the subunit into the mode
            // the next assertion needs.
            Click(panel, "btnSetMode", "comboMode", "enumBypass");
            Assert.Equal("TMA under Bypass Mode!", Click(panel, "btnSetGain", "txtGain", "8"));
            Click(panel, "btnSetMode", "comboMode", "enumAmplifier");
            // With both numbers equal, a gain change is answered with TMA is fixed Gain!. The
            // finally sends 16 48 back even if that check fails.
            Bus.Send("gain SN00003 1 40 40");
            try
            {
                Assert.Equal("TMA is fixed Gain!", Click(panel, "btnSetGain", "txtGain", "10"));
            }
            finally
            {
                Bus.Send("gain SN00003 1 16 48");
            }
        }

        [Theory]
        [InlineData("btnSetAz", "btnGetAz", "txtASDTargetAz", "45.5", "txtASDCalAz", "120")]
        [InlineData("btnSetRoll", "btnGetARoll", "txtASDTargetRoll", "-1.5", "txtASDCalRoll", "-0.3")]
        [InlineData("btnSetTilt", "btnGetTilt", "txtASDTargetTilt", "6.5", "txtASDCalTilt", "2.5")]
        public void AsdSetTargetThenGetReadsBackTheTypedTarget(string set, string get, string target, string value, string measured, string standIn)
        {
            // Here, and for the GLS and RAE panels, Sub is called with only the device id.
            Control panel = Sub("SN00004");
            Assert.Equal("", Click(panel, set, target, value));
            Forget("SN00004");
            Assert.Equal("", Click(panel, get));
            // After the get, the target box must hold the typed value and the measured box the
            // device's own value, for example 120 for azimuth.
            Assert.Equal(value, Text(panel, target));
            Assert.Equal(standIn, Text(panel, measured));
        }

        [Theory]
        [InlineData("btnSetAz", "btnAutoAz", "txtASDTargetAz", "120")]
        [InlineData("btnSetRoll", "btnAutoRoll", "txtASDTargetRoll", "-0.3")]
        [InlineData("btnSetTilt", "btnAutoTilt", "txtASDTargetTilt", "2.5")]
        public void AsdAutoSetMakesTheStandInsMeasuredValueTheTarget(string set, string auto, string target, string measured)
        {
            Control panel = Sub("SN00004");
            // The target is set to 10 first so the check shows that auto replaced it. After
            // btnAutoAz the target box reads 120, the same measured azimuth as in the set-then-get
            // test.
            Assert.Equal("", Click(panel, set, target, "10"));
            Assert.Equal("", Click(panel, auto));
            Assert.Equal(measured, Text(panel, target));
        }

        [Fact]
        public void AsdTargetThatIsEmptyNotANumberOrTooLargeIsReported()
        {
            Control panel = Sub("SN00004");
            Assert.Equal(NotANumber, Click(panel, "btnSetAz", "txtASDTargetAz", ""));
            Assert.Equal(NotANumber, Click(panel, "btnSetRoll", "txtASDTargetRoll", "abc"));
            // 4000 parses as a number, but the panel's conversion to a 16-bit integer overflows,
            // and the OverflowException message is reported.
            Assert.Equal("Value was either too large or too small for an Int16.", Click(panel, "btnSetTilt", "txtASDTargetTilt", "4000"));
        }

        [Fact]
        public void GlsGetCoordinateAndGetAltitudeShowTheStandInPosition()
        {
            Control panel = Sub("SN00005");
            Forget("SN00005");
            Assert.Equal("", Click(panel, "btnGetCoordinate"));
            // After the coordinate get, the altitude box reads 0; only btnGetAltitude fills it
            // with 35.
            Assert.Equal(new[] { "51.5", "-0.12", "0" }, new[] { Text(panel, "txtGLSLatitude"), Text(panel, "txtGLSLongtitude"), Text(panel, "txtGLSAltitude") });
            Assert.Equal("", Click(panel, "btnGetAltitude"));
            Assert.Equal("35", Text(panel, "txtGLSAltitude"));
        }

        [Theory]
        [InlineData("btnGetRAELongAltitude", "txtRAELatitude", "51.5")]
        [InlineData("btnGetRAEAltitude", "txtRAEAltitude", "123.4")]
        [InlineData("btnGetAzimuth", "txtRAEAzimuth", "120")]
        [InlineData("btnGetMechTilt", "txtRAEMechTilt", "2")]
        public void RaeGetShowsTheStandInValue(string button, string box, string standIn)
        {
            Control panel = Sub("SN00006");
            Forget("SN00006");
            // The reply is not checked, only the box the button fills. Note that
            // btnGetRAELongAltitude fills the latitude box.
            Click(panel, button);
            Assert.Equal(standIn, Text(panel, box));
        }
    }
}
