/*
 * A WinForms panel that drives one TMA subunit of a device under test by running named TMAScript
 * tasks through AisgTaskScript, then shows the values those tasks leave on the subunit's
 * Information. Each button handler disables an ancestor control, runs one Get or Set helper,
 * stores any exception message in errMsg, and in its finally block redraws the fields with
 * DisplayText and re-enables. The helpers only rethrow, so the handler or ReadData decides how a
 * failure is shown. Set helpers read the value back after writing, and the subunit is looked up
 * again on every access by its stored number.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using SolleNix.AISG;
using static SolleNix.AISG.Fields;
using static SolleNix.Protocol.HDLCBuf;
using SolleNix.Scripts;

namespace SolleNix.UserControls
{
    public partial class uSubunitPanelTMA : UserControl
    {
        /// <summary>
        /// Device passed to every script run; set tasks also receive their payload bytes through
        /// its DeliveryParam.
        /// </summary>
        private DUT _dut = null;
        private string _subunitNr = string.Empty;
        /// <summary>
        /// Last failure message; cleared when an operation starts and appended below the alarm text
        /// by DisplayText.
        /// </summary>
        private string errMsg = string.Empty;
        public bool polling = false;

        /// <summary>
        /// Resolved on each access rather than cached, so reads always see what the latest script
        /// run wrote for this subunit number.
        /// </summary>
        private Subunit _subunit
        {
            get
            {
                return SharedScript.GetSubunitByNr(_dut, _subunitNr);
            }
        }

        public uSubunitPanelTMA(DUT dut, string subunitNr)
        {
            InitializeComponent();
            _dut = dut;
            _subunitNr = subunitNr;
        }

        /// <summary>
        /// Toggles the control four parents up, so the panel must sit at least that deep or this
        /// throws. Clearing errMsg on disable keeps an old error from showing after a new
        /// operation.
        /// </summary>
        private void SetControlEnabled(bool enabled)
        {
            this.Parent.Parent.Parent.Parent.Enabled = enabled;
            if (!enabled) errMsg = string.Empty;
        }

        /// <summary>
        /// Fills the mode list first so DisplayText can put the cached mode name into the combo;
        /// alarms are not shown on load.
        /// </summary>
        private void uDevice_Load(object sender, EventArgs e)
        {
            loadTmaMode();
            DisplayText(false);
        }
        private string _recordFile = string.Empty;
        private void CreateLogFile()
        {
            // Keeps the path Utils.CreateLogFile returns for this device and subunit.
            _recordFile = Utils.CreateLogFile(_dut, _subunitNr);
        }

        /// <summary>
        /// The combo lists every enumTMAMode name, and SetMode maps the chosen text back through
        /// these same names.
        /// </summary>
        private void loadTmaMode()
        {
            foreach (enumTMAMode enumList in Enum.GetValues(typeof(enumTMAMode)))
            {
                comboMode.Items.Add(enumList.ToString());
            }
        }

        /// <summary>
        /// Case-insensitive name match, e.g. "ENUMBYPASS" gives enumBypass; text that matches no
        /// name gives enumUnknown, which SetMode rejects.
        /// </summary>
        private enumTMAMode ConvertToTmaMode(string mode)
        {
            foreach (enumTMAMode enumList in Enum.GetValues(typeof(enumTMAMode)))
            {
                if(enumList.ToString().Equals(mode, StringComparison.OrdinalIgnoreCase))
                {
                    return enumList;
                }
            }

            return enumTMAMode.enumUnknown;
        }

        private void ClearText()
        {
            // Only direct children whose exact type is TextBox or ComboBox are reset.
            foreach (var item in this.Controls)
            {
                if (item.GetType() == typeof(TextBox))
                {
                    ((TextBox)item).Clear();
                }
                else if (item.GetType() == typeof(ComboBox))
                {
                    ((ComboBox)item).Text = string.Empty;
                }
            }
        }

        private void DisplayText(bool showAlarm = false)
        {
            // The alarm box is rebuilt each time: emptied, then the alarm line when showAlarm is
            // set, then any error message.
            txtAlarm.Text = string.Empty;
            txtModel.Text = _dut.Information.ProductType;
            txtType.Text = _subunit.Information.tmaInfo.TMASubunitType;
            txtRxBand.Text = _subunit.Information.tmaInfo.TMARxBand;
            txtTxBand.Text = _subunit.Information.tmaInfo.TMATxBand;
            txtMinGain.Text = string.Format("{0}", _subunit.Information.tmaInfo.MinGain);
            txtMaxGain.Text = string.Format("{0}", _subunit.Information.tmaInfo.MaxGain);
            txtGainRes.Text = string.Format("{0}", _subunit.Information.tmaInfo.GainRes);
            comboMode.Text = string.Format("{0}",_subunit.Information.tmaInfo.Mode);
            txtGain.Text = string.Format("{0}", _subunit.Information.tmaInfo.GainFigure);
            if (showAlarm) txtAlarm.Text = _subunit.Information.Alarm + "\r\n";
            if (!string.IsNullOrEmpty(errMsg)) txtAlarm.Text += errMsg;
            // Lets the window repaint while the ancestor control is still disabled during a long
            // sequence of reads.
            Application.DoEvents();
        }

        /// <summary>
        /// Reads everything in a fixed order; the first failing step skips all later ones, but
        /// finally still shows whatever was read, with alarm and error text.
        /// </summary>
        public void ReadData()
        {
            try
            {
            SetControlEnabled(false);
                ClearText();

                GetAlarm();
                GetMode();
                GetGain();
                GetSupportedFunctions();
                // Each call queries one device data field, one script run per field.
                GetTmaDeviceData(enumFieldNo.enumTMASubunitType);
                GetTmaDeviceData(enumFieldNo.enumTMASubunitRXBand);
                GetTmaDeviceData(enumFieldNo.enumTMASubunitTXBand);
                GetTmaDeviceData(enumFieldNo.enumInstallDate);
                GetTmaDeviceData(enumFieldNo.enumInstallerID);
                GetTmaDeviceData(enumFieldNo.enumSectorID);
                GetTmaDeviceData(enumFieldNo.enumBaseStationID);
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
        private void GetGain()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(TMAScript), "TMA_GET_GAIN", _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Refreshes supported functions and mode first so the checks below use current device
        /// values rather than stale ones.
        /// </summary>
        private void SetGain()
        {
            try
            {
                GetSupportedFunctions();
                GetMode();
                if (_subunit.Information.tmaInfo.Mode == enumTMAMode.enumBypass)
                {
                    throw new Exception("TMA under Bypass Mode!");
                }
                if (_subunit.Information.tmaInfo.Mode == enumTMAMode.enumUnknown)
                {
                    throw new Exception("Unkown TMA Mode!");
                }
                // Equal min and max gain means the gain cannot be changed, so no set is sent.
                if (_subunit.Information.tmaInfo.MinGain == _subunit.Information.tmaInfo.MaxGain)
                {
                    throw new Exception("TMA is fixed Gain!");
                }
                // The entered gain is scaled by 4 and cast to a byte, e.g. "2.5" gives 10 and
                // "2.6" gives 10.4, truncated to 10. Non-numeric text throws here and ends up in
                // errMsg.
                double figure =Convert.ToDouble(Convert.ToDouble(txtGain.Text) * 4);
                _dut.DeliveryParam = new byte[] { (byte)figure };
                var result = AisgTaskScript.Run(typeof(TMAScript), "TMA_SET_GAIN", _dut, _subunitNr);
                Utils.ValidateResult(result);

                //read back
                GetGain();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void GetMode()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(TMAScript), "TMA_GET_MODE", _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void SetMode()
        {
            try
            {
                // The combo text, not its selected index, decides the mode, so typed text works if
                // it matches a mode name.
                string mode = comboMode.Text;
                enumTMAMode val = ConvertToTmaMode(mode);
                if (val == enumTMAMode.enumUnknown)
                    throw new Exception("Unkown TMA Mode");

                // The payload is the numeric value of the enum member.
                _dut.DeliveryParam = new byte[] { (byte)(val) };
                var result = AisgTaskScript.Run(typeof(TMAScript), "TMA_SET_MODE", _dut, _subunitNr);
                Utils.ValidateResult(result);

                //read back
                GetMode();

                // Gain is read again only after switching to amplifier mode.
                if (val == enumTMAMode.enumAmplifier)
                    GetGain();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void GetSupportedFunctions()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(TMAScript), "TMA_GET_SUPPORTED_FUNCTIONS", _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void GetTmaDeviceData(enumFieldNo fieldNo)
        {
            try
            {
                // The task gets only the device and subunit number, so the wanted field is stored
                // on the subunit before the run.
                _subunit.TargetFieldNo = fieldNo;
                var result = AisgTaskScript.Run(typeof(TMAScript), "TMA_GET_DEVICE_DATA", _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Every button handler follows the same pattern: disable, run one helper, record any
        /// error, then always redraw and re-enable.
        /// </summary>
        private void btnGetGain_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                GetGain();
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

        private void btnSetGain_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                SetGain();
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

        private void btnGetMode_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                GetMode();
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

        private void btnSetMode_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                SetMode();
                // SetMode already reads the mode back, so this is a second read.
                GetMode();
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

        private void GetAlarm()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(TMAScript), "TMA_GET_ALARM_STATUS", _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void ClearAlarm()
        {
            try
            {
                var result = AisgTaskScript.Run(typeof(TMAScript), "TMA_CLEAR_ACTIVE_ALARMS", _dut, _subunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void grpTMA_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Alarm handlers pass true so the alarm text is shown after the call.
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

        private void btnClearAlarm_Click(object sender, EventArgs e)
        {
            try
            {
                SetControlEnabled(false);
                // After clearing, the display shows the alarm text already stored on the subunit;
                // no new alarm read is made here.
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
    }
}
