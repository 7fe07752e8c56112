/*
 * Lets an operator read and write the settings of one antenna tilt subunit of a device under test
 * by clicking buttons that send named script commands. Each click handler picks an optional field
 * number and builds an optional byte payload, then calls a Run overload. Run disables the nearest
 * enclosing frmTool, runs the command through AisgTaskScript with SRETScript, validates the
 * result, and in every case refreshes all text boxes from the subunit's stored information before
 * re-enabling the form. Every set handler is followed by a get of the same value. Between calls,
 * the last result is kept here, and the field number and payload are left on the subunit and DUT
 * objects.
 */
using static SolleNix.AISG.Fields;
using SolleNix.Scripts;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SolleNix.UserControls
{
    public partial class uSubunitSRET : UserControl
    {
        /// <summary>
        /// Looked up again through SharedScript on every access rather than cached, so each use
        /// sees whatever subunit object the DUT currently holds for this number.
        /// </summary>
        private Subunit _subunit
        {
            get { return SharedScript.GetSubunitByNr(_dut, _subunitNr); }
        }

        /// <summary>
        /// The device under test shared with the script layer; the payload for a command is placed
        /// on this object before the command runs.
        /// </summary>
        private DUT _dut = null;
        /// <summary>
        /// The key used to find the subunit; Run passes the subunit's own Information.SubunitNr to
        /// the script instead.
        /// </summary>
        private string _subunitNr = string.Empty;
        /// <summary>
        /// Starts as a pass so the message box has something to show before any command runs;
        /// replaced by each Run and rebuilt by RunGetDeviceData.
        /// </summary>
        private TestResult result = new TestResult(TestResult.enumTestStatus.Pass);

        public uSubunitSRET(DUT dut, string subunitNr)
        {
            InitializeComponent();

            _dut = dut;
            _subunitNr = subunitNr;
            // Must follow InitializeComponent, because ClearText walks the child controls that
            // InitializeComponent creates.
            ClearText();
        }

        /// <summary>
        /// Wired to the Load event in the designer; fills the boxes once the control is shown.
        /// </summary>
        private void uSubunitMRET_Load(object sender, EventArgs e)
        {
            DisplayText();
        }

        /// <summary>
        /// Climbs the parent chain one level per recursive call until it reaches a frmTool, then
        /// enables or disables that whole form. If no frmTool is found before the chain ends, it
        /// does nothing. The type check is exact, so a subclass of frmTool is passed over.
        /// </summary>
        private void SetControlEnabled(bool enabled, Control obj = null)
        {
            Control p = null;
            if (obj != null)
            {
                p = obj.Parent;
            }
            else
            {
                p = this.Parent;
            }
            if (p == null) return;

            if (p.GetType() == typeof(Tools.frmTool))
            {
                ((Tools.frmTool)p).Enabled = enabled;
            }
            else
            {
                SetControlEnabled(enabled, p);
            }
        }

        private void ClearText()
        {
            foreach (Control obj in this.Controls)
            {
                // Exact type match: only direct children whose type is exactly TextBox are
                // cleared. Controls nested inside containers are not reached.
                if (obj.GetType() == typeof(TextBox))
                {
                    ((TextBox)obj).Clear();
                }
            }
        }

        /// <summary>
        /// Copies every shown value from the subunit's retInfo into its box and shows the last
        /// result's text. Each _subunit access repeats the lookup.
        /// </summary>
        private void DisplayText()
        {
            txtSN.Text = _subunit.Information.retInfo.AntennaSerial;
            txtModel.Text = _subunit.Information.retInfo.AntennaModel;

            // The tilt values are held in tenths of a degree. A stored CurrentTilt of 35 shows as
            // 3.5.
            txtTilt.Text = (Convert.ToDecimal(_subunit.Information.retInfo.CurrentTilt) / 10).ToString();
            txtMinTilt.Text = (Convert.ToDecimal(_subunit.Information.retInfo.MinTilt) / 10).ToString();
            txtMaxTilt.Text = (Convert.ToDecimal(_subunit.Information.retInfo.MaxTilt) / 10).ToString();

            txtBands3.Text = _subunit.Information.retInfo.AntennaFreqBands3;
            txtBands8.Text = _subunit.Information.retInfo.AntennaFreqBands8;
            txtBands9.Text = _subunit.Information.retInfo.AntennaFreqBands9;
            txtBandsA.Text = _subunit.Information.retInfo.AntennaFreqBandsA;
            txtBandsB.Text = _subunit.Information.retInfo.AntennaFreqBandsB;
            txtBeamWidth.Text = _subunit.Information.retInfo.AntennaBeamWidth;

            txtGain.Text = _subunit.Information.retInfo.AntennaGain;

            txtInstallDate.Text = _subunit.Information.retInfo.InstallDate;
            txtInstallID.Text = _subunit.Information.retInfo.InstallerID;
            txtSectorID.Text = _subunit.Information.retInfo.SectorID;
            txtBearing.Text = _subunit.Information.retInfo.AntennaBearing.ToString();
            // Also in tenths, but divided as a double rather than a decimal. A stored value of -25
            // shows as -2.5.
            txtMechTilt.Text = (Convert.ToDouble(_subunit.Information.retInfo.MechTilt) / 10).ToString();
            txtBasestation.Text = _subunit.Information.retInfo.BaseStationID;

            // Shows the motor number with a fixed prefix. A MotorNum of 2 shows as Band2.
            txtBand.Text = string.Format("Band{0}", _subunit.Information.retInfo.MotorNum);
            // A null rod or array ID is shown as an empty box.
            txtRodID.Text = _subunit.Information.retInfo.RodId ?? "";
            txtArrayID.Text = _subunit.Information.retInfo.ArrayId ?? "";

            txtMessage.Text = this.result.results;
        }

        /// <summary>
        /// Runs a command with no field number and no payload. Neither TargetFieldNo nor
        /// DeliveryParam is reset here, so whatever an earlier call left on the subunit and DUT
        /// stays in place.
        /// </summary>
        private void Run(string command)
        {
            try
            {
                SetControlEnabled(false);
                // The call itself takes only the command, the DUT and the subunit number.
                result = AisgTaskScript.Run(typeof(SRETScript), command, _dut, _subunit.Information.SubunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                // Any exception from the script or from ValidateResult is shown here and not
                // rethrown. Because of this, a caller that runs a set and then a get always
                // reaches the get, even after the set fails.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs on success and on failure, so the boxes and the message text always show
                // the latest state and the form is never left disabled.
                DisplayText();
                SetControlEnabled(true);
            }
        }

        /// <summary>
        /// Same as the basic Run, but first sets the field number on the subunit so the command
        /// applies to that one field.
        /// </summary>
        private void Run(string command, SolleNix.AISG.Fields.enumFieldNo fieldNo)
        {
            try
            {
                SetControlEnabled(false);
                _subunit.TargetFieldNo = fieldNo;
                result = AisgTaskScript.Run(typeof(SRETScript), command, _dut, _subunit.Information.SubunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisplayText();
                SetControlEnabled(true);
            }
        }

        /// <summary>
        /// Puts the payload on the DUT before running; the field number is left as it was.
        /// </summary>
        private void Run(string command, byte[] DeliveryParam)
        {
            try
            {
                SetControlEnabled(false);
                _dut.DeliveryParam = DeliveryParam;
                result = AisgTaskScript.Run(typeof(SRETScript), command, _dut, _subunit.Information.SubunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisplayText();
                SetControlEnabled(true);
            }
        }

        /// <summary>
        /// Sets both the field number and the payload before running; used by all SET_DEVICE_DATA
        /// handlers.
        /// </summary>
        private void Run(string command, SolleNix.AISG.Fields.enumFieldNo fieldNo, byte[] DeliveryParam)
        {
            try
            {
                SetControlEnabled(false);
                _subunit.TargetFieldNo = fieldNo;
                _dut.DeliveryParam = DeliveryParam;
                result = AisgTaskScript.Run(typeof(SRETScript), command, _dut, _subunit.Information.SubunitNr);
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisplayText();
                SetControlEnabled(true);
            }
        }

        /// <summary>
        /// Sends one GET_DEVICE_DATA per field, in array order, with the form disabled only once
        /// for the whole batch.
        /// </summary>
        private void RunGetDeviceData(SolleNix.AISG.Fields.enumFieldNo[] fieldNos)
        {
            try
            {
                SetControlEnabled(false);
                this.result = new TestResult(TestResult.enumTestStatus.Pass);
                // If any read throws, the loop stops at that field and the remaining fields are
                // not read.
                foreach (SolleNix.AISG.Fields.enumFieldNo fieldNo in fieldNos)
                {
                    _subunit.TargetFieldNo = fieldNo;
                    TestResult tempResult = AisgTaskScript.Run(typeof(SRETScript), "GET_DEVICE_DATA", _dut, _subunit.Information.SubunitNr);
                    // Each field's result is merged into a fresh result started for this read.
                    this.result.UpdateResult(tempResult);
                }
                // Validated only once, after every field has been read and merged, so a failed
                // field is reported together with the others at the end.
                Utils.ValidateResult(result);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisplayText();
                SetControlEnabled(true);
            }
        }

        private void btnGetAlarm_Click(object sender, EventArgs e)
        {
            Run("GET_ALARM_STATUS");
        }

        private void btnClearAlarm_Click(object sender, EventArgs e)
        {
            Run("CLEAR_ACTIVE_ALARMS");
        }

        private void btnGetTilt_Click(object sender, EventArgs e)
        {
            Run("GET_TILT");
        }

        private void btnSetTilt_Click(object sender, EventArgs e)
        {
            // The value is converted to tenths and rounded to an unsigned integer. A negative or
            // non-numeric entry makes the conversion throw before Run is reached, so no command is
            // sent.
            UInt32 value = Convert.ToUInt32(Convert.ToDecimal(txtTilt.Text) * 10);

            // Sent little-endian as the low 16 bits. For example, 3.5 becomes 35, which is sent as
            // 0x23, 0x00.
            Run("SET_TILT", new byte[] { (byte)((value) & 0xFF), (byte)((value) >> 8 & 0xFF) });
            // Reads the tilt back so the box shows the reported value after the move.
            Run("GET_TILT");
        }

        private void btnCal_Click(object sender, EventArgs e)
        {
            // A tilt read follows so the box reflects the position after calibration.
            Run("CALIBRATE");
            Run("GET_TILT");
        }

        private void btnGetDeviceData_Click(object sender, EventArgs e)
        {
            // The fields read by the bulk button. Order sets only the order of the reads, and a
            // field left out here is never fetched by this button.
            enumFieldNo[] fieldsNo = new enumFieldNo[] 
            { 
                enumFieldNo.enumAntennaSerial, 
                enumFieldNo.enumAntennaModel, 
                enumFieldNo.enumMinSupportedTilt, 
                enumFieldNo.enumMaxSupportedTilt, 
                enumFieldNo.enumAntennaFreqBands0x03,
                enumFieldNo.enumAntennaFreqBands0x08, 
                enumFieldNo.enumAntennaFreqBands0x09, 
                enumFieldNo.enumAntennaFreqBands0x0A, 
                enumFieldNo.enumAntennaFreqBands0x0B,
                enumFieldNo.enumAntennaBeamWidth, 
                enumFieldNo.enumAntennaBearing, 
                enumFieldNo.enumAntennaGain, 
                enumFieldNo.enumInstallDate, 
                enumFieldNo.enumInstallerID, 
                enumFieldNo.enumSectorID, 
                enumFieldNo.enumBaseStationID, 
                enumFieldNo.enumMechTilt 
            };       
            RunGetDeviceData(fieldsNo);
        }

        private void btnSetInstallDate_Click(object sender, EventArgs e)
        {
            // The text is turned into field bytes by Utils according to the field. The get that
            // follows refreshes the box.
            Run("SET_DEVICE_DATA", enumFieldNo.enumInstallDate, Utils.stringToFieldsBytes(enumFieldNo.enumInstallDate, txtInstallDate.Text));
            Run("GET_DEVICE_DATA", enumFieldNo.enumInstallDate);
        }

        private void btnSetInstallID_Click(object sender, EventArgs e)
        {
            Run("SET_DEVICE_DATA", enumFieldNo.enumInstallerID, Utils.stringToFieldsBytes(enumFieldNo.enumInstallerID, txtInstallID.Text));
            Run("GET_DEVICE_DATA", enumFieldNo.enumInstallerID);
        }

        private void btnSetSectorID_Click(object sender, EventArgs e)
        {
            Run("SET_DEVICE_DATA", enumFieldNo.enumSectorID, Utils.stringToFieldsBytes(enumFieldNo.enumSectorID, txtSectorID.Text));
            Run("GET_DEVICE_DATA", enumFieldNo.enumSectorID);
        }

        private void btnSetBaseStationID_Click(object sender, EventArgs e)
        {
            Run("SET_DEVICE_DATA", enumFieldNo.enumBaseStationID, Utils.stringToFieldsBytes(enumFieldNo.enumBaseStationID, txtBasestation.Text));
            Run("GET_DEVICE_DATA", enumFieldNo.enumBaseStationID);
        }

        private void btnGetSerial_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaSerial);
        }
        private void btnGetModel_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaModel);
        }

        private void btnGetBand3_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x03);
        }

        private void btnGetBeamwidth_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaBeamWidth);
        }

        private void btnGetGain_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaGain);
        }

        private void btnGetBearing_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaBearing);
        }

        private void btnGetInstallDate_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumInstallDate);
        }

        private void btnGetInstallID_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumInstallerID);
        }

        private void btnGetSectorID_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumSectorID);
        }

        private void btnGetBaseStationID_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumBaseStationID);
        }

        private void btnGetMechTilt_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumMechTilt);
        }

        private void btnGetBand8_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x08);
        }

        private void btnGetBand9_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x09);
        }

        private void btnGetBandA_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x0A);
        }

        private void btnGetBandB_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x0B);
        }

        private void btnSetSerial_Click(object sender, EventArgs e)
        {
            Run("SET_DEVICE_DATA", enumFieldNo.enumAntennaSerial, Utils.stringToFieldsBytes(enumFieldNo.enumAntennaSerial, txtSN.Text));
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaSerial);
        }

        private void btnSetModel_Click(object sender, EventArgs e)
        {
            Run("SET_DEVICE_DATA", enumFieldNo.enumAntennaModel, Utils.stringToFieldsBytes(enumFieldNo.enumAntennaModel, txtModel.Text));
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaModel);
        }

        private void btnSetBeamwidth_Click(object sender, EventArgs e)
        {
            // Accepts both an ASCII comma and a full-width comma as separators between values.
            string[] strs = this.txtBeamWidth.Text.Split(new char[] { ',', '，' });

            List<byte> intValues = new List<byte>();
            foreach (string str in strs)
            {
                int temp = 0;
                // Pieces that are not integers, including empty ones, are silently skipped. Text
                // with no valid value sends an empty payload.
                if (int.TryParse(str, out temp))
                {
                    // Each value becomes two little-endian bytes. For example, "65,33" becomes
                    // 0x41, 0x00, 0x21, 0x00.
                    intValues.AddRange(new byte[] { (byte)(temp & 0xFF), (byte)((temp >> 8) & 0xFF) });
                }
            }

            Run("SET_DEVICE_DATA", enumFieldNo.enumAntennaBeamWidth, intValues.ToArray());
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaBeamWidth);
        }

        private void btnSetBand3_Click(object sender, EventArgs e)
        {
            // The band setters do not read their text boxes. The payload comes from
            // Utils.getNewRawValue for the field.
            Run("SET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x03, Utils.getNewRawValue(enumFieldNo.enumAntennaFreqBands0x03));
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x03);
        }

        private void btnSetBand8_Click(object sender, EventArgs e)
        {
            Run("SET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x08, Utils.getNewRawValue(enumFieldNo.enumAntennaFreqBands0x08));
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x08);
        }

        private void btnSetBand9_Click(object sender, EventArgs e)
        {
            Run("SET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x09, Utils.getNewRawValue(enumFieldNo.enumAntennaFreqBands0x09));
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x09);
        }

        private void btnSetBandA_Click(object sender, EventArgs e)
        {
            Run("SET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x0A, Utils.getNewRawValue(enumFieldNo.enumAntennaFreqBands0x0A));
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x0A);
        }

        private void btnSetBandB_Click(object sender, EventArgs e)
        {
            Run("SET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x0B, Utils.getNewRawValue(enumFieldNo.enumAntennaFreqBands0x0B));
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x0B);
        }

        private void btnSetGain_Click(object sender, EventArgs e)
        {
            string[] strs = this.txtGain.Text.Split(new char[] { ',', '，' });

            List<byte> intValues = new List<byte>();
            foreach (string str in strs)
            {
                decimal temp = 0;
                if (decimal.TryParse(str, out temp))
                {
                    // Gain is stored in tenths, one byte per value. For example, 17.5 becomes 175.
                    // Anything above 25.5 or below zero is refused.
                    decimal tenths = Math.Round(temp * 10);
                    // One out-of-range piece stops the whole handler, so nothing is sent, not even
                    // the valid pieces. For example, "17.5,18" sends 175, 180, while "17.5,30"
                    // sends nothing.
                    if (tenths < 0 || tenths > byte.MaxValue)
                    {
                        MessageBox.Show("Invalid Gain Value: " + str);
                        return;
                    }

                    intValues.Add(Convert.ToByte(Convert.ToInt16(temp * 10)));
                }
            }

            Run("SET_DEVICE_DATA", enumFieldNo.enumAntennaGain, intValues.ToArray());
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaGain);
        }

        private void btnSetBearing_Click(object sender, EventArgs e)
        {
            // An integer in whole units with no scaling. Text with a decimal point makes the
            // conversion throw before any command runs.
            Int32 value = Convert.ToInt32(txtBearing.Text);

            // Sent as two little-endian bytes. For example, 120 becomes 0x78, 0x00.
            Run("SET_DEVICE_DATA", enumFieldNo.enumAntennaBearing, new byte[] { (byte)((value) & 0xFF), (byte)((value) >> 8 & 0xFF) });
            Run("GET_DEVICE_DATA", enumFieldNo.enumAntennaBearing);
        }

        private void btnSetMechTilt_Click(object sender, EventArgs e)
        {
            // Scaled to tenths as a signed integer, so negative tilts are allowed.
            Int32 value = Convert.ToInt32(Convert.ToDecimal(txtMechTilt.Text) * 10);

            // Negative values go out in two's complement. For example, -2.5 becomes -25, which is
            // sent as 0xE7, 0xFF.
            Run("SET_DEVICE_DATA", enumFieldNo.enumMechTilt, new byte[] { (byte)((value) & 0xFF), (byte)((value) >> 8 & 0xFF) });
            Run("GET_DEVICE_DATA", enumFieldNo.enumMechTilt);
        }

        private void btnGetMinTilt_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumMinSupportedTilt);
        }

        private void btnGetMaxTilt_Click(object sender, EventArgs e)
        {
            Run("GET_DEVICE_DATA", enumFieldNo.enumMaxSupportedTilt);
        }

        private void btnSetMinTilt_Click(object sender, EventArgs e)
        {
            // Uses the same signed tenths encoding as the mechanical tilt. For example, 2 becomes
            // 20, which is sent as 0x14, 0x00.
            Int32 value = Convert.ToInt32(Convert.ToDecimal(txtMinTilt.Text) * 10);

            Run("SET_DEVICE_DATA", enumFieldNo.enumMinSupportedTilt, new byte[] { (byte)((value) & 0xFF), (byte)((value) >> 8 & 0xFF) });
            Run("GET_DEVICE_DATA", enumFieldNo.enumMinSupportedTilt);
        }

        private void btnSetMaxTilt_Click(object sender, EventArgs e)
        {
            // Uses the same encoding for the maximum tilt, and the get that follows refreshes the
            // box.
            Int32 value = Convert.ToInt32(Convert.ToDecimal(txtMaxTilt.Text) * 10);

            Run("SET_DEVICE_DATA", enumFieldNo.enumMaxSupportedTilt, new byte[] { (byte)((value) & 0xFF), (byte)((value) >> 8 & 0xFF) });
            Run("GET_DEVICE_DATA", enumFieldNo.enumMaxSupportedTilt);
        }
    }
}
