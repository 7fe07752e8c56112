/*
 * Exercises the tilt life test window against the simulated bus. It covers creating a plan from a
 * scan, running and stopping tilt movements, the one-by-one run, the case with no devices, and
 * loading model configuration files. The constructor starts the timer that answers message boxes
 * and clears the collected messages, so each test asserts only on the boxes it caused. Tests that
 * need their own devices restart the bus through StartBus, which marks the bus as changed so that
 * Dispose restores the default bus. Dispose also drops any dialog handler left by a test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Swap_Configuration;
using Xunit;

namespace Tests
{
    [Collection("bus")]
    public class TiltTestTests : IDisposable
    {
        private readonly BusFixture _fixture;
        /// <summary>
        /// Set only by StartBus; Dispose restarts the default bus just when it is true, so tests on
        /// the default bus cost no restart.
        /// </summary>
        private bool _busChanged = false;

        public TiltTestTests(BusFixture fixture)
        {
            _fixture = fixture;
            // AnswerDialogs returns at once when its timer already runs, so calling it for every
            // test still starts only one timer.
            Ui.AnswerDialogs();
            // Cleared per test because the message list is static and shared with the other test
            // classes.
            Ui.Messages.Clear();
        }

        private void StartBus(string options)
        {
            _fixture.Start(options);
            _busChanged = true;
        }

        /// <summary>
        /// A test that chose its devices leaves the default bus to the next one.
        /// </summary>
        public void Dispose()
        {
            Ui.Dialog = null;
            if (_busChanged)
                _fixture.Start();
        }

        private static string[] Column(frmTiltTest form, int column)
        {
            // Reads one subitem column of the plan list as text. The tests use column 0 for the
            // system ID, 1 for the model, 8 for the tested movements and 15 for the status.
            return form.lvwSystems.Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToArray();
        }

        [Fact]
        public void ToolsMenuOpensTheTiltTestWindowWhoseCreatePlanNeedsNoScan()
        {
            SolleNix.frmMain main = SolleNix.frmMain.getSharedInstance();
            main.Show();
            main.PortName = _fixture.AppPort;
            // As after the program's start: no Scan has opened the port yet.
            SolleNix.AISG.AISGComm.serial_port.Close();
            // Setting the field to null as well as closing the port leaves no port object for
            // Create Plan to reuse.
            SolleNix.AISG.AISGComm.serial_port = null;
            frmTiltTest opened = null;
            string[] systems = null;
            // The menu shows the window modally, so the test reaches it only through the dialog
            // timer. The handler removes itself first so that later ticks leave the window alone.
            Ui.Dialog = f =>
            {
                Ui.Dialog = null;
                // Captured for the assertions after PerformClick, which returns only once the
                // modal window has closed.
                opened = (frmTiltTest)f;
                // Run outside the timer's tick, so the timer answers a message box of the plan.
                f.BeginInvoke((Action)(() =>
                {
                    opened.btnCreatePlan_Click(null, EventArgs.Empty);
                    systems = Column(opened, 0);
                    f.Close();
                }));
            };
            // Menu items are found by their visible text, so a renamed menu fails the Single
            // lookup.
            ToolStripMenuItem tools = (ToolStripMenuItem)main.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Tools");
            tools.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Tilt life test").PerformClick();
            Assert.Equal("Tilt life test", opened.Text);
            // The same four systems that CreatePlanListsOneRowPerRetSystem explains.
            Assert.Equal(new[] { "AN000", "AN00008", "SN000", "SN00002" }, systems.OrderBy(s => s));
            // Creating the plan from the menu must raise no message box.
            Assert.Empty(Ui.Messages);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The closed window must end up disposed.
            Assert.True(opened.IsDisposed);
        }

        [Fact]
        public void CreatePlanListsOneRowPerRetSystem()
        {
            // Shown modelessly, so the test calls the handlers itself and the timer only answers
            // message boxes.
            using (frmTiltTest form = new frmTiltTest())
            {
                form.Show();
                form.btnCreatePlan_Click(null, EventArgs.Empty);
                // A second scan finds the devices again.
                form.btnCreatePlan_Click(null, EventArgs.Empty);
                Assert.Empty(Ui.Messages);
                // SRETs group by ID without its last 2 characters (multi-single default); MRETs
                // are systems of their own; TMA, ASD, GLS and RAE are not tilt systems.
                Assert.Equal(new[] { "AN000", "AN00008", "SN000", "SN00002" }, Column(form, 0).OrderBy(s => s));
                Assert.Contains("COMMRET2", Column(form, 1));
                Assert.Contains("SIMANT-08", Column(form, 2));
                // Every new row starts with status Not_Test and is checked.
                Assert.All(Column(form, 15), s => Assert.Equal("Not_Test", s));
                Assert.All(form.lvwSystems.Items.Cast<ListViewItem>(), i => Assert.True(i.Checked));

                // A model whose name holds another model's name gets its own systems.
                StartBus("--device SRET:SN00011:SIM-SRET2 --device SRET:SN00012:SIM-SRET");
                // Rescanning after the restart replaces the earlier rows, so only the two new
                // models remain.
                form.btnCreatePlan_Click(null, EventArgs.Empty);
                Assert.Equal(new[] { "SIM-SRET", "SIM-SRET2" }, Column(form, 1).OrderBy(s => s));
            }
        }

        [Fact]
        public void RunMovesTiltsUntilStopped()
        {
            // One SRET and one MRET, which give the two systems counted below.
            StartBus("--only SN00001,AN00008");
            using (frmTiltTest form = new frmTiltTest())
            {
                form.Show();
                form.btnCreatePlan_Click(null, EventArgs.Empty);
                Assert.Empty(Ui.Messages);
                IList<RETSystem> systems = Global.TiltTestPlanDoc.RETSystemList;
                Assert.Equal(2, systems.Count);
                // With a cool-down of zero, movements follow each other without pause, so two
                // records per system can arrive within the 60-second wait.
                form.nudCoolDown.Value = 0;
                form.btnRun_Click(null, EventArgs.Empty);
                // IsRunning must already be set when the Run handler returns.
                Assert.True(Global.IsRunning);
                // Waits up to 60 seconds until every system has at least two movement records.
                Assert.True(Ui.WaitFor(() => systems.All(s => s.TempTestRecords.Count >= 2), 60000));
                // While the run is going, at least one row shows Testing.
                Assert.Contains("Testing", Column(form, 15));

                form.btnStop_Click(null, EventArgs.Empty);
                // Stopping is not immediate; the run is given up to 30 seconds to wind down. After
                // that the run timer is off and every row reads Stop.
                Assert.True(Ui.WaitFor(() => !Global.IsRunning, 30000));
                Assert.False(form.tmrRun.Enabled);
                Assert.All(Column(form, 15), s => Assert.Equal("Stop", s));
                // The movements column must match each system's TestedMovements, in list order.
                Assert.Equal(systems.Select(s => s.TestedMovements.ToString()), Column(form, 8));
                Assert.All(systems.SelectMany(s => s.TempTestRecords), r => Assert.Equal("Pass", r.Result));
                // At least one record moved to a target above zero and read back exactly that
                // position.
                Assert.Contains(systems.SelectMany(s => s.TempTestRecords), r => r.TargetPosition > 0 && r.ActualPosition == r.TargetPosition);
            }
        }

        [Fact]
        public void OneByOneMovesOneSubunitAtATimeToTheEnd()
        {
            // SN00002 alone, the device with two subunits, forms a single system.
            StartBus("--only SN00002");
            using (frmTiltTest form = new frmTiltTest())
            {
                form.Show();
                form.btnCreatePlan_Click(null, EventArgs.Empty);
                Assert.Empty(Ui.Messages);
                // With two movements set, the finished run reports 2 in the movements column and
                // keeps one record per subunit, t1 before t2.
                form.nudMovements.Value = 2;
                form.nudCoolDown.Value = 0;
                form.btnOneByOne_Click(null, EventArgs.Empty);
                // The run ends by itself once every subunit has done its movements.
                Assert.True(Ui.WaitFor(() => !Global.IsRunning, 30000));
                Assert.Equal(new[] { "t1", "t2" }, Global.TiltTestPlanDoc.RETSystemList[0].TempTestRecords.Select(r => r.Tilt_ID));
                Assert.Equal(new[] { "2" }, Column(form, 8));
                Assert.Equal(new[] { "Pass" }, Column(form, 15));
            }
        }

        [Fact]
        public void CreatePlanWithoutDevicesShowsTheDocumentsMessage()
        {
            // "--only NONE" leaves no device on the bus.
            StartBus("--only NONE");
            using (frmTiltTest form = new frmTiltTest())
            {
                form.Show();
                form.btnCreatePlan_Click(null, EventArgs.Empty);
                // The document's own message box (answered by the test); the window reads the plan.
                Assert.Equal(new[] { "No devices were found. Please check your AISG connections." }, Ui.Messages);
                Assert.Empty(form.lvwSystems.Items);
                // The status line counts systems, devices and errors; the empty bus counts as one
                // error.
                Assert.Equal("0 RET system(s) from 0 device(s), 1 error(s)", form.lblStatus.Text);
            }
        }

        [Fact]
        public void LoadRetConfigurationsListsTheModelsOrTheError()
        {
            // A fresh folder named from the first 8 hex digits of a GUID keeps files from other
            // runs out of the model list.
            string folder = Path.Combine(Path.GetTempPath(), "ngcr2s-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "A.ngcr2s"), "[header]\nmodel = MODEL-A\nnumber of bands = 1\n[band1]\narray id = R1\n");
            // B declares two bands but has no band sections, and it is still listed.
            File.WriteAllText(Path.Combine(folder, "B.ngcr2s"), "[header]\nmodel = MODEL-B\nnumber of bands = 2\n");
            using (frmTiltTest form = new frmTiltTest())
            {
                form.txtConfigFolder.Text = folder;
                form.btnLoadConfigs_Click(null, EventArgs.Empty);
                // Each entry is the model name, two spaces, then the file name in parentheses.
                Assert.Equal(new[] { "MODEL-A  (A.ngcr2s)", "MODEL-B  (B.ngcr2s)" }, form.lstModels.Items.Cast<string>().OrderBy(s => s));
                // The loaded files are kept in Global.Ngcr2sFiles; A's first band carries the
                // array id R1.
                Assert.Equal("R1", Global.Ngcr2sFiles.Single(m => m.Header.AntennaModel == "MODEL-A").Bands[0].ArrayId);

                // C's band count is not a number, so reloading the folder must put the parse error
                // in the status label.
                File.WriteAllText(Path.Combine(folder, "C.ngcr2s"), "[header]\nmodel = MODEL-C\nnumber of bands = two\n");
                form.btnLoadConfigs_Click(null, EventArgs.Empty);
                // The expected text is taken from Convert.ToInt32 on the same input, so it matches
                // the exception message in any UI culture.
                Assert.Equal(Assert.Throws<FormatException>(() => Convert.ToInt32("two")).Message, form.lblStatus.Text);
            }
            Directory.Delete(folder, true);
        }
    }
}
