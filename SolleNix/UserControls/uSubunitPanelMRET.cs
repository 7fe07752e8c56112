/*
 * A panel that operates one subunit of a device under test by running named script tasks and
 * showing its tilt range, current tilt and alarm text. Each button handler follows one pattern:
 * disable the enclosing container, put any request bytes in _dut.DeliveryParam, run a task by name
 * through AisgTaskScript.Run, check the result with Utils.ValidateResult, then redraw in finally
 * and re-enable. Failures are not shown at once; they are caught, kept in errMsg and appended to
 * the alarm box by DisplayText. ReadData is the public refresh that fetches alarm, tilt limits and
 * current tilt in turn, and DisplayText shows the values the subunit's Information holds
 * afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;

using SolleNix.Scripts;

namespace SolleNix.UserControls
{
    public partial class uSubunitPanelMRET : UserControl
    {
        /// <summary>
        /// Device shared with the scripts; request payloads travel through its DeliveryParam, so
        /// each handler sets that property just before the Run call that uses it.
        /// </summary>
        DUT _dut = null;
        /// <summary>
        /// Used both to look up the subunit and as the target passed to every task.
        /// </summary>
        string _subunitNr = string.Empty;
        /// <summary>
        /// Last error or status text. SetControlEnabled(false) clears it at the start of each
        /// operation, and DisplayText appends it, so it stays visible until the next operation
        /// begins.
        /// </summary>
        private string errMsg = string.Empty;

        public bool polling = false;
        private string _recordFile = string.Empty;
        /// <summary>
        /// Filled only when _isBm is true.
        /// </summary>
        private string _recordBMFile = string.Empty;

        bool _isBm = false;

        public uSubunitPanelMRET(DUT dut, string subunitNr)
        {
            InitializeComponent();
            _dut = dut;
            _subunitNr = subunitNr;

            // The comparison ignores case, so "beam_master" also sets the flag; ProductType must
            // not be null here, since Equals is called on it.
            _isBm = _dut.Information.ProductType.Equals("BEAM_MASTER",
                StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Looked up again on every access rather than cached, so DisplayText and GetRETDeviceData
        /// each fetch the subunit anew; a failed lookup surfaces as an exception where it is used.
        /// </summary>
        Subunit _subunit
        {
            get { return SharedScript.GetSubunitByNr(_dut, _subunitNr); }
        }

        /// <summary>
        /// Shows the values already held for the subunit without running any task.
        /// </summary>
        private void uDevice_Load(object sender, EventArgs e)
        {
            DisplayText();
        }

        private void CreateLogFile()
        {
            _recordFile = Utils.CreateLogFile(_dut, _subunitNr);
            if (_isBm) _recordBMFile = Utils.CreateBmLogFile(_dut, _subunitNr);
        }

        /// <summary>
        /// Toggles the ancestor four levels up, so the panel must sit at least that deep or Parent
        /// is null and this throws. Clearing errMsg only on disable gives each operation a fresh
        /// message while keeping the outcome shown after re-enabling.
        /// </summary>
        private void SetControlEnabled(bool enabled)
        {
            this.Parent.Parent.Parent.Parent.Enabled = enabled;
            if (!enabled) errMsg = string.Empty;
        }

        /// <summary>
        /// Only direct children are visited, and the exact-type test skips subclasses of TextBox or
        /// ComboBox.
        /// </summary>
        private void ClearText()
        {
            foreach (Control ctrl in this.Controls)
            {
                if (ctrl.GetType() == typeof(TextBox))
                {
                    ((TextBox)ctrl).Clear();
                }
                else if (ctrl.GetType() == typeof(ComboBox))
                {
                    ((ComboBox)ctrl).Text = String.Empty;
                }
            }
        }

        /// <summary>
        /// Tilt values are held in tenths of a degree and divided by 10 for display: MinTilt 35
        /// shows "3.5", -20 shows "-2". Formatting follows the current culture. The alarm text is
        /// shown only when showAlarm is true, and any errMsg goes after it.
        /// </summary>
        private void DisplayText(bool showAlarm = false)
        {
            txtAlarm.Text = string.Empty;

            txtMinTilt.Text = string.Format("{0}", Convert.ToDouble(_subunit.Information.retInfo.MinTilt) / 10d);
            txtMaxTilt.Text = string.Format("{0}", Convert.ToDouble(_subunit.Information.retInfo.MaxTilt) / 10d);
            txtCurrTilt.Text = string.Format("{0}", Convert.ToDouble(_subunit.Information.retInfo.CurrentTilt) / 10d);

            if (showAlarm) txtAlarm.Text = _subunit.Information.Alarm + Environment.NewLine;
            if (!string.IsNullOrEmpty(errMsg)) txtAlarm.Text += errMsg;

            // Processes pending messages so the new text paints before the caller re-enables the
            // container.
            Application.DoEvents();
        }

        /// <summary>
        /// Steps run in order alarm, minimum tilt, maximum tilt, current tilt; the first failure
        /// skips the rest, but finally still redraws, with the alarm shown, and re-enables.
        /// </summary>
        public void ReadData()
        {
            try
            {
                SetControlEnabled(false);

                ClearText();

                GetAlarm();
                GetRETDeviceData(SolleNix.AISG.Fields.enumFieldNo.enumMinSupportedTilt);
                GetRETDeviceData(SolleNix.AISG.Fields.enumFieldNo.enumMaxSupportedTilt);
                GetTilt();
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            finally
            {
                DisplayText(true);
                SetControlEnabled(true);
            }
        }

        /// <summary>
        /// Like ClearAlarm, GetRETDeviceData and GetTilt, the catch only rethrows, so a failed task
        /// propagates to the calling handler, which stores the message.
        /// </summary>
        private void GetAlarm()
        {
            try
            {
                TestResult result = AisgTaskScript.Run(typeof(MRETScript),
                                            "ANTENNA_GET_ALARM_STATUS",
                                            _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception) { throw; }
        }

        private void ClearAlarm()
        {
            try
            {
                // Also cleared here so the message from before this run does not follow the alarm
                // text.
                errMsg = string.Empty;
                TestResult result = AisgTaskScript.Run(typeof(MRETScript),
                                            "ANTENNA_CLEAR_ACTIVE_ALARMS",
                                            _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception) { throw; }
        }

        private void GetRETDeviceData(SolleNix.AISG.Fields.enumFieldNo TargetFieldNo)
        {
            try
            {
                // The field to read is handed over on the subunit, not in DeliveryParam; the task
                // is run with the same subunit number, so it must find this value on the subunit
                // object the lookup returns.
                _subunit.TargetFieldNo = TargetFieldNo;
                TestResult result = AisgTaskScript.Run(typeof(MRETScript),
                                            "ANTENNA_GET_DEVICE_DATA",
                                            _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception) { throw; }
        }

        private void GetTilt()
        {
            try
            {
                TestResult result = AisgTaskScript.Run(typeof(MRETScript),
                                            "ANTENNA_GET_TILT",
                                            _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception) { throw; }
        }

        private void grpRET_Enter(object sender, EventArgs e)
        {

        }

        private void btnSetTilt_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);

                // The tilt box holds degrees, but the unit takes tenths, rounded to a whole number
                // and sent as two little-endian bytes. For example, "3.5" gives 35, sent as 0x23,
                // 0x00. Text that does not parse throws, and the message appears in the alarm
                // box.
                int tilt = Convert.ToInt32(Convert.ToDouble(txtCurrTilt.Text) * 10);
                // Low byte first, using the two's complement of the tenths value: -2.5 gives -25,
                // sent as 0xE7, 0xFF. Only the low 16 bits are sent.
                _dut.DeliveryParam = new byte[] { (byte)(tilt & 0xFF), (byte)((tilt >> 8) & 0xFF) };
                TestResult result = AisgTaskScript.Run(typeof(MRETScript),
                                            "ANTENNA_SET_TILT",
                                            _dut, _subunitNr);
                Utils.ValidateResult(result);

                // Reads the tilt back so the box shows what the unit reports; even on failure
                // DisplayText overwrites the typed text with the stored value.
                GetTilt();
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            finally
            {
                DisplayText(false);
                SetControlEnabled(true);
            }
        }

        private void btnCalibration_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);

                TestResult result = AisgTaskScript.Run(typeof(MRETScript),
                                            "ANTENNA_CALIBRATE",
                                            _dut, _subunitNr);
                Utils.ValidateResult(result);

                // Calibration can change the tilt, so it is read again before redrawing.
                GetTilt();
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            finally
            {
                DisplayText(false);
                SetControlEnabled(true);
            }
        }

        private void btnGetTilt_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                GetTilt();
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            finally
            {
                DisplayText(false);
                SetControlEnabled(true);
            }
        }

        private void btnGetAlarm_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                GetAlarm();
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            finally
            {
                // Passes true so the alarm text just fetched is shown.
                DisplayText(true);
                SetControlEnabled(true);
            }
        }

        private void btnClearAlarm_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                ClearAlarm();
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            finally
            {
                // Passes true so the alarm state after clearing is shown.
                DisplayText(true);
                SetControlEnabled(true);
            }
        }

        private void btnAlarmSubscribe_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                TestResult result = AisgTaskScript.Run(typeof(SharedScript),
                                            "alarmSubscribe",
                                            _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            finally
            {
                // The default false blanks the alarm box, leaving only errMsg in it.
                DisplayText();
                SetControlEnabled(true);
            }
        }

        private void btnResetSoftware_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                TestResult result = AisgTaskScript.Run(typeof(SharedScript),
                                            "resetSoftware",
                                            _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            finally
            {
                DisplayText();
                SetControlEnabled(true);
            }
        }

        private void btnSelfTest_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                TestResult result = AisgTaskScript.Run(typeof(SharedScript),
                                            "selfTest",
                                            _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            finally
            {
                DisplayText();
                SetControlEnabled(true);
            }
        }

        private void btnSendConfigData_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);

                OpenFileDialog dlg = new OpenFileDialog();

                // Starts in the last folder used if it still exists, otherwise in the
                // application's folder.
                if (!string.IsNullOrEmpty(Global.fwPath) &&
                    Directory.Exists(Global.fwPath))
                {
                    dlg.InitialDirectory = Global.fwPath;
                }
                else
                {
                    dlg.InitialDirectory = Application.StartupPath;
                }

                dlg.Filter = "bin File | *.bin";
                dlg.FileName = string.Empty;
                DialogResult dr = dlg.ShowDialog();

                if (dr == DialogResult.OK)
                {
                    // Remembers the chosen folder for the next dialog, whether or not the send
                    // succeeds.
                    Global.fwPath = string.IsNullOrEmpty(dlg.FileName) ? dlg.InitialDirectory : Path.GetDirectoryName(dlg.FileName);

                    if (dlg.FileName != string.Empty)
                    {
                        // The whole file is sent as the payload; cancelling the dialog or leaving
                        // no file name sends nothing.
                        byte[] fwBytes = File.ReadAllBytes(dlg.FileName);
                        _dut.DeliveryParam = fwBytes;
                        TestResult result = AisgTaskScript.Run(typeof(MRETScript),
                                                                "ANTENNA_SEND_CONFIG_DATA",
                                                                _dut, _subunitNr);
                        Utils.ValidateResult(result);
                    }
                }
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            finally
            {
                DisplayText();
                SetControlEnabled(true);
            }
        }

        private void btnReadUserData_Click(object sender, EventArgs e)
        {
            TestResult result = new TestResult();
            try
            {
                SetControlEnabled(false);

                frmReadUserData frm = new frmReadUserData();
                DialogResult dr = frm.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    uint offset = frm.Offset;
                    uint count = frm.DataLength;

                    // Request is offset low byte, offset high byte, then length: offset 0x0123
                    // with length 16 gives 0x23, 0x01, 0x10. Offsets above 0xFFFF and lengths
                    // above 255 lose their upper bits.
                    _dut.DeliveryParam = new byte[]
                    {
                        (byte)(offset & 0xFF),
                        (byte)((offset >> 8) & 0xFF),
                        (byte)count
                    };
                    result = AisgTaskScript.Run(typeof(SharedScript),
                                                "READ_USER_DATA",
                                                _dut, _subunitNr);
                    Utils.ValidateResult(result);
                    // The read data is shown in the alarm box through errMsg; a null result
                    // becomes empty text.
                    errMsg = result.results ?? "";
                }
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            finally
            {
                DisplayText();
                SetControlEnabled(true);
            }
        }

        private void btnWriteUserData_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);

                frmWriteUserData frm = new frmWriteUserData();
                DialogResult dr = frm.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    uint offset = frm.Offset;
                    string str = frm.DataContent;
                    List<byte> list = new List<byte>();

                    // Header has the same shape as the read request, followed by the text as
                    // UTF-8: "abc" at offset 0x10 gives 0x10, 0x00, 0x03, 0x61, 0x62, 0x63.
                    list.AddRange(new byte[]
                    {
                        (byte)(offset & 0xFF),
                        (byte)((offset >> 8) & 0xFF),
                        (byte)str.Length
                    });
                    list.AddRange(Encoding.UTF8.GetBytes(str));
                    _dut.DeliveryParam = list.ToArray();
                    // The write's result is not checked on its own; it is combined with the
                    // read-back's through UpdateResult and checked once below.
                    TestResult result = AisgTaskScript.Run(typeof(SharedScript),
                                                "WRITE_USER_DATA",
                                                _dut, _subunitNr);
                    // Pauses half a second before reading the written region back.
                    Utils.sleep(500);

                    // Same offset and length as the write, so the read covers exactly the bytes
                    // just written.
                    _dut.DeliveryParam = new byte[]
                    {
                        (byte)(offset & 0xFF),
                        (byte)((offset >> 8) & 0xFF),
                        (byte)str.Length
                    };
                    result.UpdateResult(AisgTaskScript.Run(typeof(SharedScript),
                                                "READ_USER_DATA",
                                                _dut, _subunitNr));
                    Utils.ValidateResult(result);
                    // Reached only if ValidateResult did not throw; otherwise the catch puts the
                    // error text in errMsg instead.
                    errMsg = $"Write user data done"; 
                }
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            finally
            {
                DisplayText();
                SetControlEnabled(true); 
            }
        }
    }
}
