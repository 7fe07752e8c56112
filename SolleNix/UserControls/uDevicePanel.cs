/*
 * A user control for one device under test: it shows product, device id, HW and SW versions and a
 * connection status, plus one tab per subunit, each holding a subunit panel for the device's type.
 * On load it fills the fields, enables the mode controls only for a beam master product, and picks
 * the image and tab builder from the device type found in the device table. It then reads data
 * into every subunit panel. A 500 ms timer keeps the fields and status current. The context menu,
 * Set Mode and FW Download handlers send commands to the device, disabling the panel while each
 * runs and re-enabling it in a finally block.
 */
using SolleNix.AISG;
using SolleNix.Scripts;
using SolleNix.Tools;
using static SolleNix.CSLog;
using static SolleNix.CSLog.Output;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SolleNix.UserControls
{
    public partial class uDevicePanel : UserControl
    {
        /// <summary>
        /// The device under test this panel shows. It is set once in the constructor, and the
        /// handlers read its Information and Subunits from it.
        /// </summary>
        private DUT _dut = null;
        public bool polling = false;
        /// <summary>
        /// Builds the context menu with one item per enum3GPPRelease value, using the value name as
        /// the item text. Every item is wired to btnSet3GPP_Click. The menu is cleared first, so no
        /// designer items remain.
        /// </summary>
        public uDevicePanel(DUT dut)
        {
            InitializeComponent();
            _dut = dut;
            contextMenuStrip1.Items.Clear();
            var values = Enum.GetValues(typeof(enum3GPPRelease)).Cast<enum3GPPRelease>();
            foreach (var value in values)
            {
                // The item text must be a name that Utils.ConvertStringTo3GPPRelease accepts,
                // because the click handler converts the text back into a release.
                contextMenuStrip1.Items.Add(value.ToString(), null, btnSet3GPP_Click);
            }
        }

        /// <summary>
        /// Looks the device up in DeviceTable by COM port and device id on every access, so the
        /// result can be null when the table has no match. Callers test it for null before use, and
        /// each mention repeats the lookup.
        /// </summary>
        private Device _device
        {
            get
            {
                return DeviceTable.getDevice(_dut.Information.COMPort, _dut.Information.DeviceID);
            }
        }

        /// <summary>
        /// Runs once when the control loads and only does work when a DUT was passed in. It fills
        /// the fields, chooses the image and subunit tabs, then reads all subunit data.
        /// </summary>
        private void uDevice_Load(object sender, EventArgs e)
        {
            if (_dut != null)
            {
                txtDeviceId.Text = _dut.Information?.DeviceID;
                txtProduct.Text = _dut.Information?.ProductType;
                txtHW.Text = _dut.Information?.HW;
                txtSW.Text = _dut.Information?.SW;

                //for BM Mode
                bool bMode = false;

                // The mode combo and Set Mode button are enabled only when the product type equals
                // "BEAM_MASTER", ignoring case. A null or empty product type leaves both disabled.
                if (!String.IsNullOrEmpty(_dut.Information.ProductType))
                    bMode = _dut.Information.ProductType.Equals("BEAM_MASTER", StringComparison.OrdinalIgnoreCase);

                comboMode.Enabled = bMode;
                btnSetMode.Enabled = bMode;
                 
                if (_device!= null)
                {
                    // Image indices follow the key order set in the designer: 0 ASD, 1 GLS, 2
                    // MRET, 3 RAE, 4 SRET, 5 TMA. A device type not listed here keeps the
                    // designer's RAE image and gets no tabs. A null device also gets no tabs.
                    if (_device.DeviceType == enumDeviceType.enumASDDevice)
                    {
                        pictureBoxProduct.Image = deviceImageList.Images[0];
                        AddAsdSubunitTabpage();
                    }
                    else if (_device.DeviceType == enumDeviceType.enumGLSDevice)
                    {
                        pictureBoxProduct.Image = deviceImageList.Images[1];
                        AddGlsSubunitTabpage();
                    }
                    else if (_device.DeviceType == enumDeviceType.enumMRETDevice)
                    {
                        pictureBoxProduct.Image = deviceImageList.Images[2];
                        AddMretSubunitTabpage();
                    }
                    else if (_device.DeviceType == enumDeviceType.enumRAEDevice)
                    {
                        pictureBoxProduct.Image = deviceImageList.Images[3];
                        AddRaeSubunitTabpage();
                    }
                    else if (_device.DeviceType == enumDeviceType.enumSRETDevice)
                    {
                        pictureBoxProduct.Image = deviceImageList.Images[4];
                        AddSretSubunitTabpage();
                    }
                    else if (_device.DeviceType == enumDeviceType.enumTMADevice)
                    {
                        pictureBoxProduct.Image = deviceImageList.Images[5];
                        AddTmaSubunitTabpage();
                    }
                }

                // Lets pending paint messages run, so the filled fields and new tabs appear before
                // ReadData starts its per-subunit reads.
                Application.DoEvents();
                // ReadData rethrows its errors and this handler has no catch, so a failed read
                // leaves the Load event with an exception.
                ReadData();
            }
        }

        /// <summary>
        /// Adds one tab per DUT subunit. The tab is named and labelled from the subunit number:
        /// subunit 2 gives a page named "tabSubunit2" labelled "#2". The page holds a panel that
        /// fills it and receives the DUT and that number.
        /// </summary>
        private void AddAsdSubunitTabpage()
        {
            foreach (var subunit in _dut.Subunits)
            {
                TabPage page = new TabPage();
                page.Name = "tabSubunit" + subunit.Information.SubunitNr;
                page.Text = "#" + subunit.Information.SubunitNr;

                uSubunitPanelASD asd = new uSubunitPanelASD(_dut, subunit.Information.SubunitNr);
                asd.Dock = DockStyle.Fill;
                page.Controls.Add(asd);

                tabSubunit.TabPages.Add(page);
            }
        }


        /// <summary>
        /// Same tab layout as the ASD builder, with an MRET panel on each page.
        /// </summary>
        private void AddMretSubunitTabpage()
        {

            foreach (var subunit in _dut.Subunits)
            {

                TabPage page = new TabPage();
                page.Name = "tabSubunit" + subunit.Information.SubunitNr;
                page.Text = "#" + subunit.Information.SubunitNr;

                uSubunitPanelMRET mret = new uSubunitPanelMRET(_dut, subunit.Information.SubunitNr);
                mret.Dock = DockStyle.Fill;
                page.Controls.Add(mret);

                tabSubunit.TabPages.Add(page);
            }
        }

        /// <summary>
        /// Same tab layout as the ASD builder, with an SRET panel on each page.
        /// </summary>
        private void AddSretSubunitTabpage()
        {

            foreach (var subunit in _dut.Subunits)
            {
                TabPage page = new TabPage();
                page.Name = "tabSubunit" + subunit.Information.SubunitNr;
                page.Text = "#" + subunit.Information.SubunitNr;

                uSubunitPanelSRET sret = new uSubunitPanelSRET(_dut, subunit.Information.SubunitNr);
                sret.Dock = DockStyle.Fill;
                page.Controls.Add(sret);

                tabSubunit.TabPages.Add(page);
            }
        }

        /// <summary>
        /// Same tab layout as the ASD builder, with a TMA panel on each page.
        /// </summary>
        private void AddTmaSubunitTabpage()
        {
            foreach (var subunit in _dut.Subunits)
            {
                TabPage page = new TabPage();
                page.Name = "tabSubunit" + subunit.Information.SubunitNr;
                page.Text = "#" + subunit.Information.SubunitNr;

                uSubunitPanelTMA tma = new uSubunitPanelTMA(_dut, subunit.Information.SubunitNr);
                tma.Dock = DockStyle.Fill;
                page.Controls.Add(tma);

                tabSubunit.TabPages.Add(page);
            }
        }

        /// <summary>
        /// Same tab layout as the ASD builder, with an RAE panel on each page.
        /// </summary>
        private void AddRaeSubunitTabpage()
        {

            foreach (var subunit in _dut.Subunits)
            {
                TabPage page = new TabPage();
                page.Name = "tabSubunit" + subunit.Information.SubunitNr;
                page.Text = "#" + subunit.Information.SubunitNr;

                uSubunitPanelRAE rae= new uSubunitPanelRAE(_dut, subunit.Information.SubunitNr);
                rae.Dock = DockStyle.Fill;
                page.Controls.Add(rae);

                tabSubunit.TabPages.Add(page);
            }
        }

        /// <summary>
        /// Same tab layout as the ASD builder, with a GLS panel on each page.
        /// </summary>
        private void AddGlsSubunitTabpage()
        {
            foreach (var subunit in _dut.Subunits)
            {
                TabPage page = new TabPage();
                page.Name = "tabSubunit" + subunit.Information.SubunitNr;
                page.Text = "#" + subunit.Information.SubunitNr;

                uSubunitPanelGLS gls = new uSubunitPanelGLS(_dut, subunit.Information.SubunitNr);
                gls.Dock = DockStyle.Fill;
                page.Controls.Add(gls);

                tabSubunit.TabPages.Add(page);
            }
        }

        /// <summary>
        /// Stops the shared AISG poller before the manual read and starts it again in finally, so
        /// polling resumes even when ReadData throws. Errors are shown in a message box instead of
        /// leaving the handler.
        /// </summary>
        private void btnReadData_Click(object sender, EventArgs e)
        {
            try
            {
                AISGPoller.getSharedInstance().stop();
                
                ReadData();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                AISGPoller.getSharedInstance().run();
            }
        }

        /// <summary>
        /// Walks the tabs in order. On each page it finds the first control whose exact type is one
        /// of the six subunit panels and calls that panel's ReadData. The break stops at that one
        /// panel per page. A subclass of a panel type would not match the type comparison.
        /// </summary>
        public void ReadData()
        {
            try
            {
                // The read button stays disabled for the whole walk and is re-enabled in finally,
                // even when a panel's read fails.
                btnReadData.Enabled = false;

                foreach (TabPage page in tabSubunit.TabPages)
                {
                    // Selecting each tab brings into view the page whose panel is being read.
                    // After the loop, the last tab is left selected.
                    tabSubunit.SelectedTab = page;
                    foreach (var control in page.Controls)
                    {
                        if (control.GetType() == typeof(uSubunitPanelASD))
                        {
                            ((uSubunitPanelASD)control).ReadData();
                            break;
                        }
                        else if (control.GetType() == typeof(uSubunitPanelGLS))
                        {
                            ((uSubunitPanelGLS)control).ReadData();
                            break;
                        }
                        else if (control.GetType() == typeof(uSubunitPanelMRET))
                        {
                            ((uSubunitPanelMRET)control).ReadData();
                            break;
                        }
                        else if (control.GetType() == typeof(uSubunitPanelRAE))
                        {
                            ((uSubunitPanelRAE)control).ReadData();
                            break;
                        }
                        else if (control.GetType() == typeof(uSubunitPanelSRET))
                        {
                            ((uSubunitPanelSRET)control).ReadData();
                            break;
                        }
                        else if (control.GetType() == typeof(uSubunitPanelTMA))
                        {
                            ((uSubunitPanelTMA)control).ReadData();
                            break;
                        }
                    }
                }
            }
            catch(Exception ep)
            {
                // Errors go back to the caller: the read button handler shows them, and the load
                // handler does not catch them.
                throw ep;
            }
            finally
            {
                btnReadData.Enabled = true;
            }
        }

        private void label5_Click(object sender, EventArgs e)
        {

        }

        private void txtSW_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Fires every 500 ms, because the designer enables the timer with that interval. It copies
        /// the DUT information into the fields again and sets the status box. The status is red
        /// "Not Responding" when the device table has no match or the device reports NotResponding.
        /// Otherwise it is green "Connected".
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (_device != null)
            {
                txtDeviceId.Text = _dut.Information?.DeviceID;
                txtProduct.Text = _dut.Information?.ProductType;
                txtHW.Text = _dut.Information?.HW;
                txtSW.Text = _dut.Information?.SW;
                if (_device.NotResponding)
                {
                    txtStatus.BackColor = Color.Red;
                    txtStatus.Text = "Not Responding";
                }
                else
                {
                    txtStatus.BackColor = Color.LimeGreen;
                    txtStatus.Text = "Connected";
                }
                // Processes pending messages so the new status colour and text are painted during
                // this tick.
                Application.DoEvents();
            }
            else
            {
                txtDeviceId.Text = _dut.Information?.DeviceID;
                txtProduct.Text = _dut.Information?.ProductType;
                txtHW.Text = _dut.Information?.HW;
                txtSW.Text = _dut.Information?.SW;
                txtStatus.BackColor = Color.Red;
                txtStatus.Text = "Not Responding";
            }
        }

        private void pictureBoxProduct_DoubleClick(object sender, EventArgs e)
        {
            frmTool toolform = new frmTool(_dut);
            toolform.StartPosition = FormStartPosition.CenterScreen;
            toolform.Show(this);
        }

        private void pictureBoxProduct_Click(object sender, EventArgs e)
        {

        }

        private void txtStatus_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The sender is the clicked context-menu item. Its text is turned back into a release and
        /// passed to the DUT. The panel is disabled during the change, and any error is shown in a
        /// message box.
        /// </summary>
        private void btnSet3GPP_Click(object sender, EventArgs e)
        {
            try
            {
                this.Enabled = false;
                ToolStripMenuItem mItem = (sender as ToolStripMenuItem);
                var release = Utils.ConvertStringTo3GPPRelease(mItem.Text);
                _dut.Change3GPPRelease(release);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                this.Enabled = true;
            }
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {

        }

        /// <summary>
        /// Maps the combo text to a vendor command name, each run with the argument "1". ASD gives
        /// SET_TO_ASD, ASD+GLS gives SET_TO_ASDGLS, RAE gives SET_TO_RAE and RET gives SET_TO_RET.
        /// The combo lists only the first three.
        /// </summary>
        private void btnSetMode_Click(object sender, EventArgs e)
        {
            try
            {
                this.Enabled = false;
                String strMode = comboMode.Text;

                // An empty selection, an unknown name and a non-pass result all throw, and the
                // catch below turns each into an error box.
                if (String.IsNullOrEmpty(strMode))
                {
                    throw new Exception("Please select mode first!");
                }

                // This starting value is always replaced, because every branch below either
                // assigns the script result or throws.
                TestResult tr = new TestResult(TestResult.enumTestStatus.Pass);

                if (strMode.Equals("ASD", StringComparison.OrdinalIgnoreCase))
                {
                   tr = AisgTaskScript.Run(typeof(BmVendorCommandScript), "SET_TO_ASD",_dut,"1");
                }
                else if (strMode.Equals("ASD+GLS", StringComparison.OrdinalIgnoreCase))
                {
                    tr = AisgTaskScript.Run(typeof(BmVendorCommandScript), "SET_TO_ASDGLS", _dut, "1");
                }
                else if (strMode.Equals("RAE", StringComparison.OrdinalIgnoreCase))
                {
                    tr = AisgTaskScript.Run(typeof(BmVendorCommandScript), "SET_TO_RAE", _dut, "1");
                }
                else if (strMode.Equals("RET", StringComparison.OrdinalIgnoreCase))
                {
                    tr = AisgTaskScript.Run(typeof(BmVendorCommandScript), "SET_TO_RET", _dut, "1");
                }
                else
                {
                    throw new Exception("Invalide Mode Name");
                }

                if (tr.status == TestResult.enumTestStatus.Pass)
                {
                    // On a pass the user is asked to rescan, since the device has been switched to
                    // another mode.
                    MessageBox.Show("Device set to " + strMode + " done, please rescan device!");
                }
                else
                {
                    throw new Exception(tr.results);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message,"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
            }
            finally
            {
                this.Enabled = true;
            }
        }

        /// <summary>
        /// Asks for a .bin firmware file and downloads it to the DUT. The dialog opens in the
        /// folder used last time if that folder still exists, otherwise in the application's
        /// startup folder.
        /// </summary>
        private void btnFWDownload_Click(object sender, EventArgs e)
        {


            String fileName = string.Empty;
            OpenFileDialog fileDialog = new OpenFileDialog();
            if (!String.IsNullOrEmpty(Global.fwPath) && Directory.Exists(Global.fwPath))
            {
                fileDialog.InitialDirectory = Global.fwPath;
            }
            else
            {
                fileDialog.InitialDirectory = Application.StartupPath;
            }

            fileDialog.Filter = "bin File | *.bin";
            fileDialog.FileName = string.Empty;

            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                if (fileDialog.FileName != string.Empty)
                {
                    fileName = fileDialog.FileName;
                    // Saves the chosen folder in Global.fwPath, so the next download dialog opens
                    // there.
                    Global.fwPath = Path.GetDirectoryName(fileDialog.FileName);
                }

                // If the dialog returned OK with an empty name, fileName is still empty and
                // File.Exists fails, so the error box is shown.
                if (!File.Exists(fileName))
                {
                   MessageBox.Show("FW file is not existed!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    try
                    {
                        this.Enabled = false;

                        // Opens a progress dialog owned by the main form, with both buttons
                        // cleared, before the download starts. The finally block below logs done,
                        // closes the progress and re-enables the panel, whether the download
                        // passed or failed.
                        Progress.createNew(frmMain.getSharedInstance());
                        Progress.SetButton1(null, null, null);
                        Progress.SetButton2(null, null, null);
                        Progress.Show("FW Download", "Downloading FW ... ");
                        LogTest.Info("FW downloading, please wait ... this may take few minutes");
                        TestResult trd = AisgTaskScript.RunDownload(fileName, _dut);
                        if (trd.status == TestResult.enumTestStatus.Pass)
                        {
                            // The progress is set to 100 only on a pass. A failed result is thrown
                            // as an exception and reported as "Download failed" followed by its
                            // message.
                            Progress.ProgressChanged(100);
                            LogTest.Info("FW download completed.");
                            MessageBox.Show("FW Download completed, please re-scan device!");
                        }
                        else
                        {
                            throw new Exception(trd.results);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Download failed: " + ex.Message);
                    }
                    finally
                    {
                        LogTest.Done();
                        Progress.DoneWithProgress(frmMain.getSharedInstance());
                        this.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Opens a tool window for this DUT, centred on screen and owned by this panel. It is shown
        /// without blocking, so the panel stays usable.
        /// </summary>
        private void pictureBoxProduct_DoubleClick_1(object sender, EventArgs e)
        {
            frmTool toolform = new frmTool(_dut);
            toolform.StartPosition = FormStartPosition.CenterScreen;
            toolform.Show(this);
        }
    }
}
