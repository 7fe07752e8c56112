/*
 * Shows and changes the mechanical azimuth, roll and tilt settings of one subunit of a device by
 * running named ASD scripts through AisgTaskScript. Each button handler disables an outer
 * container, runs one or two script calls, redraws the text boxes from the subunit's information
 * record, then re-enables the container. The script helpers only validate results and let failures
 * propagate, and the handlers catch them into errMsg, which DisplayText appends to the alarm box.
 * The displayed numbers come only from the subunit record after the calls; the script results
 * themselves are never read here.
 */
using SolleNix.Scripts;
using System;
using System.Windows.Forms;

namespace SolleNix.UserControls
{
    public partial class uSubunitPanelASD : UserControl
    {
        #region Public Parameters

        public bool polling = false;

        #endregion

        #region Private Parameters

        /// <summary>
        /// Device passed to every script call; its DeliveryParam also carries the encoded value for
        /// the set operations.
        /// </summary>
        private DUT _dut = null;
        private string _subunitNr = string.Empty;
        /// <summary>
        /// Last failure message from a handler. SetControlEnabled(false) clears it and DisplayText
        /// appends it to the alarm box, so a message stays visible until the next action starts.
        /// </summary>
        private string errMsg = string.Empty;

        /// <summary>
        /// Record the raw data
        /// </summary>
        private string _recordFile = string.Empty;

        /// <summary>
        /// Record the beam master log
        /// </summary>
        private string _recordBMFile = string.Empty;

        /// <summary>
        /// True when the device's product type equals "BEAM_MASTER" in any letter case;
        /// CreateLogFile then also creates the second log.
        /// </summary>
        private bool _isBm = false;

        #endregion

        /// <summary>
        /// Looked up again on every access, so each line of DisplayText does its own lookup by
        /// number against the device's current state.
        /// </summary>
        private Subunit _subunit => SharedScript.GetSubunitByNr(_dut, _subunitNr);


        #region Constructors

        /// <summary>
        /// dut must not be null, because the product type is read from it here.
        /// </summary>
        public uSubunitPanelASD(DUT dut, string subunitNr)
        {
            InitializeComponent();

            _dut = dut;
            _subunitNr = subunitNr;

            _isBm = _dut.Information.ProductType.Equals("BEAM_MASTER", StringComparison.OrdinalIgnoreCase);
        }

        #endregion Constructors

        #region Private Funtions

        /// <summary>
        /// Enables or disables the ancestor four levels up, so the panel must sit at least that
        /// deep or this throws. Disabling blocks further clicks while the script calls run and also
        /// resets errMsg. Re-enabling keeps errMsg, since handlers call DisplayText before it.
        /// </summary>
        private void SetControlEnabled(bool enabled)
        {
            Parent.Parent.Parent.Parent.Enabled = enabled;
            if (!enabled) errMsg = string.Empty;
        }

        /// <summary>
        /// Only direct children whose exact type is TextBox or ComboBox are matched; subclasses and
        /// controls nested in containers are left as they are.
        /// </summary>
        private void ClearText()
        {
            foreach (Control c in Controls)
            {
                if (c.GetType() == typeof(TextBox))
                {
                    ((TextBox)c).Clear();
                }

                if (c.GetType() == typeof(ComboBox))
                {
                    ((ComboBox)c).Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Clears the alarm box, fills all nine value boxes from the subunit record, then rebuilds
        /// the alarm box. With showAlarm false and errMsg "timeout", the box shows just "timeout";
        /// with showAlarm true it shows the record's alarm text, a line break, then "timeout". The
        /// editable target boxes are overwritten too, so a typed value is replaced by the record's
        /// value.
        /// </summary>
        private void DisplayText(bool showAlarm = false)
        {
            txtAlarm.Text = string.Empty;

            txtASDCalAz.Text = _subunit.Information.asdInfo.CalculatedAzimuth.ToString();
            txtAzPrecision.Text = _subunit.Information.asdInfo.AzimuthPrecision.ToString();
            txtASDTargetAz.Text = _subunit.Information.asdInfo.TargetMechanicalAzimuth.ToString();

            //ARoll
            txtASDCalRoll.Text = _subunit.Information.asdInfo.CalculatedRoll.ToString();
            txtRollPrecision.Text = _subunit.Information.asdInfo.RollPrecision.ToString();
            txtASDTargetRoll.Text = _subunit.Information.asdInfo.TargetMechanicalRoll.ToString();

            //Tilt
            txtASDCalTilt.Text = _subunit.Information.asdInfo.CalculatedTilt.ToString();
            txtTiltPrecision.Text = _subunit.Information.asdInfo.TiltPrecision.ToString();
            txtASDTargetTilt.Text = _subunit.Information.asdInfo.TargetMechanicalTilt.ToString();

            if (showAlarm) txtAlarm.Text = _subunit.Information.Alarm + "\r\n";
            if (!string.IsNullOrEmpty(errMsg)) txtAlarm.Text += errMsg;
            // Processes pending window messages so the new text paints while the calling handler
            // is still running.
            Application.DoEvents();
        }

        private void uDevice_Load(object sender, EventArgs e)
        {
            // The first display uses whatever the record already holds and sends nothing to the
            // device.
            DisplayText(false);
        }

        #endregion Private Funtions

        #region Public Functions

        /// <summary>
        /// Stores the raw-data log file path for this subunit; for the beam master product type a
        /// second log is created as well.
        /// </summary>
        private void CreateLogFile()
        {
            _recordFile = Utils.CreateLogFile(_dut, _subunitNr);
            if (_isBm) _recordBMFile = Utils.CreateBmLogFile(_dut, _subunitNr);
        }

        /// <summary>
        /// Refreshes every value in a fixed order: alarm, roll, tilt, azimuth. One try block covers
        /// all six reads, so the first failure skips the rest and its message goes to errMsg. The
        /// outer catch covers failures while disabling or clearing. The finally block always
        /// redraws with the alarm shown and re-enables the container.
        /// </summary>
        public void ReadData()
        {
            try
            {
                SetControlEnabled(false);

                // Empties the boxes first, so a value the record cannot supply is not left over
                // from an earlier read.
                ClearText();
                try
                {
                    GetAlarm();
                    ASD_GET_MECH_ROLL();
                    ASD_GET_TARGET_MECH_ROLL();

                    ASDGetMechTilt();
                    ASDGetTargetMechTilt();

                    ASD_GET_MECH_AZIMUTH();
                    ASD_GET_TARGET_MECH_AZIMUTH();
                }
                catch (Exception ex)
                {
                    errMsg = ex.Message;
                }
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
        /// Every script helper follows this pattern: run the named ASDScript method for this device
        /// and subunit, validate the result, and pass any exception from either step on to the
        /// caller.
        /// </summary>
        private void GetAlarm()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(ASDScript), nameof(ASDScript.ASD_GET_ALARM_STATUS), _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Only asks the device to clear alarms; the alarm text shown afterward is whatever the
        /// record holds.
        /// </summary>
        private void ClearAlarm()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(ASDScript), nameof(ASDScript.ASD_CLEAR_ACTIVE_ALARMS), _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void ASD_GET_MECH_AZIMUTH()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(ASDScript), nameof(ASDScript.ASD_GET_MECH_AZIMUTH), _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void ASD_GET_MECH_ROLL()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(ASDScript), nameof(ASDScript.ASD_GET_MECH_ROLL), _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void ASDGetMechTilt()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(ASDScript), nameof(ASDScript.ASD_GET_MECH_TILT), _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void ASDGetTargetMechTilt()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(ASDScript), nameof(ASDScript.ASD_GET_TARGET_MECH_TILT), _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void ASD_GET_TARGET_MECH_ROLL()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(ASDScript), nameof(ASDScript.ASD_GET_TARGET_MECH_ROLL), _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void ASD_GET_TARGET_MECH_AZIMUTH()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(ASDScript), nameof(ASDScript.ASD_GET_TARGET_MECH_AZIMUTH), _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Converts the typed tilt to tenths and sends it as a little-endian 16-bit value. "12.3"
        /// gives 123, sent as bytes 0x7B, 0x00; "-1.5" gives -15, sent as 0xF1, 0xFF.
        /// </summary>
        private void ASDSetTargetMechTilt()
        {
            try
            {
                // Convert.ToInt16 rounds half to even, so "12.35" gives 123.5 and becomes 124,
                // while "12.25" gives 122. Text outside -3276.8 to 3276.7, empty text, or
                // non-numeric text throws, and the message ends up in errMsg. Parsing follows the
                // current culture's decimal separator.
                var data = Convert.ToInt16(Convert.ToDecimal(txtASDTargetTilt.Text) * 10);
                // DeliveryParam is shared device state, so each set helper assigns it right before
                // its own run rather than relying on an earlier value.
                _dut.DeliveryParam = new byte[] { (byte)(data & 0xFF), (byte)((data >> 8) & 0xFF) };

                var result = AisgTaskScript.Run(typeof(ASDScript), nameof(ASDScript.ASD_SET_TARGET_MECH_TILT), _dut, _subunitNr);
                Utils.ValidateResult(result);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Needs no parameter, so DeliveryParam is left unchanged.
        /// </summary>
        private void ASD_AUTOSET_MECH_TARGET_AZIMUTH()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(ASDScript), nameof(ASDScript.ASD_AUTOSET_MECH_TARGET_AZIMUTH), _dut, _subunitNr);
                Utils.ValidateResult(result);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void ASD_SET_TARGET_MECH_ROLL()
        {
            try
            {
                // Uses the same tenths, low-byte-first encoding as the tilt setter, taking the
                // value from the roll target box.
                var data = Convert.ToInt16(Convert.ToDecimal(txtASDTargetRoll.Text) * 10);
                _dut.DeliveryParam = new byte[] { (byte)(data & 0xFF), (byte)((data >> 8) & 0xFF) };

                var result = AisgTaskScript.Run(typeof(ASDScript), nameof(ASDScript.ASD_SET_TARGET_MECH_ROLL), _dut, _subunitNr);
                Utils.ValidateResult(result);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void ASD_AUTOSET_MECH_TARGET_ROLL()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(ASDScript), nameof(ASDScript.ASD_AUTOSET_MECH_TARGET_ROLL), _dut, _subunitNr);
                Utils.ValidateResult(result);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void ASD_SET_TARGET_MECH_AZIMUTH()
        {
            try
            {
                // Uses the same encoding again, with the azimuth target box as the source.
                var data = Convert.ToInt16(Convert.ToDecimal(txtASDTargetAz.Text) * 10);
                _dut.DeliveryParam = new byte[] { (byte)(data & 0xFF), (byte)((data >> 8) & 0xFF) };

                var result = AisgTaskScript.Run(typeof(ASDScript), nameof(ASDScript.ASD_SET_TARGET_MECH_AZIMUTH), _dut, _subunitNr);
                Utils.ValidateResult(result);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Like the other autoset helpers, this one takes no input from the text boxes.
        /// </summary>
        private void ASDAutosetMechTargetTilt()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(ASDScript), nameof(ASDScript.ASD_AUTOSET_MECH_TARGET_TILT), _dut, _subunitNr);
                Utils.ValidateResult(result);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        #endregion Public Functions

        #region Events

        private void grpASD_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Reads the current azimuth and then its target. If the first read fails, the target read
        /// is skipped and the record's older values are shown.
        /// </summary>
        private void btnGetAz_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                ASD_GET_MECH_AZIMUTH();
                ASD_GET_TARGET_MECH_AZIMUTH();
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

        private void btnGetARoll_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                ASD_GET_MECH_ROLL();
                ASD_GET_TARGET_MECH_ROLL();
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
                ASDGetMechTilt();
                ASDGetTargetMechTilt();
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

        /// <summary>
        /// Writes the typed target and then reads the target back, so the box ends up showing the
        /// record's value after the write. If the write fails, the read-back is skipped.
        /// </summary>
        private void btnSetAz_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                ASD_SET_TARGET_MECH_AZIMUTH();
                ASD_GET_TARGET_MECH_AZIMUTH();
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

        private void btnSetRoll_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                ASD_SET_TARGET_MECH_ROLL();
                ASD_GET_TARGET_MECH_ROLL();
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

        private void btnSetTilt_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                ASDSetTargetMechTilt();
                ASDGetTargetMechTilt();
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

        /// <summary>
        /// Asks the device to choose the azimuth target itself, then reads it back so the new value
        /// is shown.
        /// </summary>
        private void btnAutoAz_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                ASD_AUTOSET_MECH_TARGET_AZIMUTH();
                ASD_GET_TARGET_MECH_AZIMUTH();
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

        private void btnAutoRoll_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                ASD_AUTOSET_MECH_TARGET_ROLL();
                ASD_GET_TARGET_MECH_ROLL();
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

        private void btnAutoTilt_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                ASDAutosetMechTargetTilt();
                ASDGetTargetMechTilt();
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

        /// <summary>
        /// The only single-action handler that shows the record's alarm text.
        /// </summary>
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
                DisplayText(true);
                SetControlEnabled(true);
            }
        }

        /// <summary>
        /// Shows the alarm text already held in the record; no new alarm read follows the clear, so
        /// the text shown may be the older alarm.
        /// </summary>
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
                DisplayText(true);
                SetControlEnabled(true);
            }
        }


        #endregion Events
    }
}
