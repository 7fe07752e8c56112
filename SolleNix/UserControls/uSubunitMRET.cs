/*
 * Shows and edits the stored fields of one subunit of a device under test (DUT). Every button
 * handler goes through one of the Run overloads, or through RunGetDeviceData. These disable the
 * hosting tool form and stage a target field number and/or a byte payload on the shared subunit
 * and DUT objects. They then execute a named command through AisgTaskScript with MRETScript and
 * validate the result. In a finally block they refresh every text box from the subunit's retInfo
 * and re-enable the form. Set handlers send a set command and then a get command for the same
 * field, so the box shows what the device reports back.
 */
using static SolleNix.AISG.Fields;
using SolleNix.Scripts;
using System;
using System.Windows.Forms;

namespace SolleNix.UserControls
{
    public partial class uSubunitMRET : UserControl
    {
        /// <summary>
        /// The DUT and subunit number from the constructor; the subunit itself is looked up again
        /// from these on every access.
        /// </summary>
        DUT _dut = null;
        string _subunitNr = string.Empty;
        /// <summary>
        /// Holds the outcome of the most recent command and starts as Pass, so the first
        /// DisplayText call shows its results text; each Run replaces it.
        /// </summary>
        TestResult result = new TestResult(TestResult.enumTestStatus.Pass);

        public uSubunitMRET(DUT dut, string subunitNr)
        {
            InitializeComponent();
            _dut = dut;
            _subunitNr = subunitNr;
            // Empties the boxes at construction; the Load handler then fills them from the
            // subunit's stored values.
            ClearText();
        }

        private void uSubunitMRET_Load(object sender, EventArgs e)
        {
            DisplayText();
        }

        private Subunit _subunit
        {
            // Resolves on each read and is not cached, so DisplayText performs one lookup per
            // field it shows.
            get { return Scripts.SharedScript.GetSubunitByNr(_dut, _subunitNr); }
        }

        /// <summary>
        /// Walks up the Parent chain recursively until it reaches a frmTool and sets that form's
        /// Enabled, which blocks the whole tool while a command runs. If no frmTool ancestor
        /// exists, it returns without disabling anything.
        /// </summary>
        private void SetControlEnabled(bool enabled, Control obj = null)
        {
            Control ParentControl = null;
            if (obj != null)
            {
                ParentControl = obj.Parent;
            }
            else
            {
                ParentControl = this.Parent;
            }
            if (ParentControl == null)
                return;
            // An exact type comparison, so a class derived from frmTool is not matched and the
            // walk continues past it.
            if (ParentControl.GetType() == typeof(Tools.frmTool))
            {
                ((Tools.frmTool)ParentControl).Enabled = enabled;
            }
            else
            {
                SetControlEnabled(enabled, ParentControl);
            }
        }

        private void ClearText()
        {
            // Only direct children are visited; all text boxes on this control, including the
            // read-only ones and txtMessage, are direct children.
            foreach (Object ctrl in this.Controls)
            {
                if (ctrl.GetType()== typeof(TextBox))
                {
                    ((TextBox)ctrl).Clear();
                }
            }
        }

        private void DisplayText()
        {
            txtSN.Text = _subunit.Information.retInfo.AntennaSerial;
            txtModel.Text = _subunit.Information.retInfo.AntennaModel;
            // Tilt values are stored in tenths of a degree: a CurrentTilt of 35 is shown as 3.5.
            // MinTilt and MaxTilt below use the same scale.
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
            // The same tenths scale, but computed as a double: a MechTilt of -25 is shown as -2.5.
            txtMechTilt.Text = (Convert.ToDouble(_subunit.Information.retInfo.MechTilt) / 10).ToString();
            txtBasestation.Text = _subunit.Information.retInfo.BaseStationID;
            // Prefixes the motor number, so a MotorNum of 2 is shown as Band2.
            txtBand.Text = string.Format("Band{0}", _subunit.Information.retInfo.MotorNum);
            // Null rod or array ids are shown as empty boxes rather than left with older text.
            txtRodID.Text = _subunit.Information.retInfo.RodId ?? "";
            txtArrayID.Text = _subunit.Information.retInfo.ArrayId ?? "";
            // Shows the results text of the last command. If that command threw before returning,
            // this is still the previous command's text.
            txtMessage.Text = result.results;
        }

        /// <summary>
        /// Runs a command that needs no field number or payload. Any exception from the command or
        /// from validation is shown in an error box. The finally block always refreshes the display
        /// and re-enables the form, so the tool is never left disabled.
        /// </summary>
        private void Run(string command)
        {
            try
            {
                SetControlEnabled(false);
                result = AisgTaskScript.Run(typeof(MRETScript), command, _dut, _subunit.Information.SubunitNr);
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

        private void Run(string command, enumFieldNo fieldNo)
        {
            try
            {
                SetControlEnabled(false);
                // The field number is passed by storing it on the subunit rather than as an
                // argument, so it has to be set right before the command. It stays set afterwards;
                // no overload resets it.
                _subunit.TargetFieldNo = fieldNo;
                result = AisgTaskScript.Run(typeof(MRETScript), command, _dut, _subunit.Information.SubunitNr);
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

        private void Run(string command, byte[] DeliveryParam)
        {
            try
            {
                SetControlEnabled(false);
                // The payload is passed by storing it on the DUT, and it also remains there after
                // the call.
                _dut.DeliveryParam = DeliveryParam;
                result = AisgTaskScript.Run(typeof(MRETScript), command, _dut, _subunit.Information.SubunitNr);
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

        private void Run(string command, enumFieldNo fieldNo, byte[] DeliveryParam)
        {
            try
            {
                SetControlEnabled(false);
                // Both the field number and the payload are staged before the command, as a set of
                // a device data field needs.
                _subunit.TargetFieldNo = fieldNo;
                _dut.DeliveryParam = DeliveryParam;
                result = AisgTaskScript.Run(typeof(MRETScript), command, _dut, _subunit.Information.SubunitNr);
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
        /// Each field is fetched with its own command, and the outcomes are merged into a fresh
        /// result started for this read. Validation runs once after the loop. An
        /// exception on one field skips the fields after it, but the display still refreshes.
        /// </summary>
        private void RunGetDeviceData(enumFieldNo[] fieldNos)
        {
            try
            {
                SetControlEnabled(false);
                // A fresh Pass result keeps messages from an earlier operation out of the merged
                // outcome.
                result = new TestResult(TestResult.enumTestStatus.Pass);

                foreach (enumFieldNo fieldNo in fieldNos)
                {
                    // Overwritten on each pass, so after the loop the target field is the last one
                    // in the array.
                    _subunit.TargetFieldNo = fieldNo;
                    var resultNow = AisgTaskScript.Run(typeof(MRETScript), "ANTENNA_GET_DEVICE_DATA", _dut, _subunit.Information.SubunitNr);
                    result.UpdateResult(resultNow);
                }
                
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
            Run("ANTENNA_GET_ALARM_STATUS");
        }

        private void btnClearAlarm_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_CLEAR_ACTIVE_ALARMS");
        }

        private void btnGetTilt_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_TILT");
        }

        private void btnSetTilt_Click(object sender, EventArgs e)
        {
            uint value = Convert.ToUInt32(Convert.ToDecimal(txtTilt.Text) * 10);
            // Sends the tilt in tenths as two bytes, low byte first: "3.5" becomes 35, which is {
            // 0x23, 0x00 }. The text conversion above runs outside Run's try, so non-numeric or
            // negative input throws before any command is sent.
            Run("ANTENNA_SET_TILT", new byte[] { (byte)(value & 0xff), (byte)((value >> 8) & 0xff) });
            // Reads the tilt back so the box shows the device's value. This runs even when the set
            // failed, because Run catches the error itself.
            Run("ANTENNA_GET_TILT");
        }

        private void btnCal_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_CALIBRATE");
            // Reads the tilt after calibration so the display reflects the position the device
            // reports.
            Run("ANTENNA_GET_TILT");
        }

        private void GetAllDeviceData()
        {
            // Seventeen fields, read in this order by RunGetDeviceData. The current tilt is not
            // among them and has its own Get Tilt button.
            enumFieldNo[] fieldNos = { enumFieldNo.enumAntennaSerial, enumFieldNo.enumAntennaModel, enumFieldNo.enumMinSupportedTilt, enumFieldNo.enumMaxSupportedTilt,
                enumFieldNo.enumAntennaFreqBands0x03, enumFieldNo.enumAntennaFreqBands0x08, enumFieldNo.enumAntennaFreqBands0x09,
                enumFieldNo.enumAntennaFreqBands0x0A, enumFieldNo.enumAntennaFreqBands0x0B,
                enumFieldNo.enumAntennaBeamWidth, enumFieldNo.enumAntennaBearing, enumFieldNo.enumAntennaGain,
                enumFieldNo.enumInstallDate, enumFieldNo.enumInstallerID, enumFieldNo.enumSectorID, enumFieldNo.enumBaseStationID, enumFieldNo.enumMechTilt };

            RunGetDeviceData(fieldNos);
        }

        private void btnGetDeviceData_Click(object sender, EventArgs e)
        {
            GetAllDeviceData();
        }

        private void btnSetInstallDate_Click(object sender, EventArgs e)
        {
            // String fields are encoded by Utils.stringToFieldsBytes according to their field
            // number. The read-back that follows replaces the typed text with the stored value.
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumInstallDate, Utils.stringToFieldsBytes(enumFieldNo.enumInstallDate, txtInstallDate.Text));
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumInstallDate);
        }

        private void btnSetInstallID_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumInstallerID, Utils.stringToFieldsBytes(enumFieldNo.enumInstallerID, txtInstallID.Text));
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumInstallerID);
        }

        private void btnSetSectorID_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumSectorID, Utils.stringToFieldsBytes(enumFieldNo.enumSectorID, txtSectorID.Text));
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumSectorID);
        }

        private void btnSetBaseStationID_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumBaseStationID, Utils.stringToFieldsBytes(enumFieldNo.enumBaseStationID, txtBasestation.Text));
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumBaseStationID);
        }

        private void btnGetSerial_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaSerial);
        }

        private void btnGetModel_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaModel);
        }

        private void btnGetBand3_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x03);
        }

        private void btnGetBeamwidth_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaBeamWidth);
        }

        private void btnGetGain_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaGain);
        }

        private void btnGetBearing_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaBearing);
        }

        private void btnGetInstallDate_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumInstallDate);
        }

        private void btnGetInstallID_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumInstallerID);
        }

        private void btnGetSectorID_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumSectorID);
        }

        private void btnGetBaseStationID_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumBaseStationID);
        }

        private void btnGetMechTilt_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumMechTilt);
        }

        private void btnSetSerial_Click(object sender, EventArgs e)
        {
            // The serial and model setters below follow the same encode, set and read-back pattern
            // as the install and site fields.
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumAntennaSerial, Utils.stringToFieldsBytes(enumFieldNo.enumAntennaSerial, txtSN.Text));
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaSerial);
        }

        private void btnSetModel_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumAntennaModel, Utils.stringToFieldsBytes(enumFieldNo.enumAntennaModel, txtModel.Text));
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaModel);
        }

        private void btnSetBand3_Click(object sender, EventArgs e)
        {
            // The payload comes from Utils.getNewRawValue for the field; txtBands3 is not read
            // here. The band 8, 9, A and B setters work the same way.
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x03, Utils.getNewRawValue(enumFieldNo.enumAntennaFreqBands0x03));
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x03);
        }

        private void btnSetBand8_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x08, Utils.getNewRawValue(enumFieldNo.enumAntennaFreqBands0x08));
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x08);
        }

        private void btnSetBand9_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x09, Utils.getNewRawValue(enumFieldNo.enumAntennaFreqBands0x09));
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x09);
        }

        private void btnSetBandA_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x0A, Utils.getNewRawValue(enumFieldNo.enumAntennaFreqBands0x0A));
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x0A);
        }

        private void btnSetBandB_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x0B, Utils.getNewRawValue(enumFieldNo.enumAntennaFreqBands0x0B));
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x0B);
        }

        private void btnSetBeamwidth_Click(object sender, EventArgs e)
        {
            // Entries may be separated by ASCII or full-width commas, and an entry that does not
            // parse as an integer is skipped without notice. If no entry parses, an empty payload
            // is sent.
            var bandWidths = txtBeamWidth.Text.Split(',', '，');
            var byteData = new System.Collections.Generic.List<byte>();

            foreach (var bandWidth in bandWidths)
            {
                if (int.TryParse(bandWidth, out int value))
                {
                    // Each beamwidth takes two bytes, low byte first: "65,33" becomes { 0x41,
                    // 0x00, 0x21, 0x00 }.
                    byteData.AddRange(new byte[] { (byte)(value & 0xff), (byte)((value >> 8) & 0xff)} );
                }
            }
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumAntennaBeamWidth, byteData.ToArray());
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaBeamWidth);
        }

        private void btnSetGain_Click(object sender, EventArgs e)
        {
            var gains = txtGain.Text.Split(',', '，');
            var byteData = new System.Collections.Generic.List<byte>();

            foreach (var gain in gains)
            {
                if (decimal.TryParse(gain, out decimal value))
                {
                    // Gain is sent in tenths, one byte per entry: "17.5,18" becomes { 175, 180 }.
                    // Both rounding here and the conversion below round halves to even, so the
                    // range check and the sent byte agree.
                    var tenths = Math.Round(value * 10);
                    // Anything above 25.5 or below zero is rejected and nothing is sent.
                    if (tenths < 0 || tenths > byte.MaxValue)
                    {
                        MessageBox.Show("Invalid Gain Value: " + gain);
                        // Returning here abandons the whole set, including entries that were
                        // already valid, and skips the read-back.
                        return;
                    }
                    else
                    {
                        byteData.Add(Convert.ToByte(Convert.ToInt16(value * 10)));
                    }
                }
            }
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumAntennaGain, byteData.ToArray());
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaGain);
        }

        private void btnSetBearing_Click(object sender, EventArgs e)
        {
            // Bearing is a whole number sent as two bytes, low byte first: 270 becomes { 0x0E,
            // 0x01 }. Non-numeric text throws here, outside Run's handler.
            int value = Convert.ToInt32(txtBearing.Text);
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumAntennaBearing, new byte[] { (byte)(value & 0xff), (byte)((value >> 8) & 0xff) });
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaBearing);
        }

        private void btnSetMechTilt_Click(object sender, EventArgs e)
        {
            // Tenths again, but signed: "-2.5" gives -25, and the masks produce the
            // two's-complement pair { 0xE7, 0xFF }.
            int value = Convert.ToInt32(Convert.ToDecimal(txtMechTilt.Text) * 10);
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumMechTilt, new byte[] { (byte)(value & 0xff), (byte)((value >> 8) & 0xff) });
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumMechTilt);
        }

        private void btnGetBand8_Click(object sender, EventArgs e)
        {
            // The band getters here pair with the band setters above and only refresh the one
            // field.
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x08);
        }

        private void btnGetBand9_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x09);
        }

        private void btnGetBandA_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x0A);
        }

        private void btnGetBandB_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumAntennaFreqBands0x0B);
        }

        private void btnGetMinTilt_Click(object sender, EventArgs e)
        {
            // Reads the supported minimum and maximum tilt into their boxes, in tenths as
            // DisplayText shows them.
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumMinSupportedTilt);
        }

        private void btnGetMaxTilt_Click(object sender, EventArgs e)
        {
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumMaxSupportedTilt);
        }

        private void btnSetMinTilt_Click(object sender, EventArgs e)
        {
            // Uses the same signed tenths encoding as the mechanical tilt: "0" becomes { 0x00,
            // 0x00 }.
            int value = Convert.ToInt32(Convert.ToDecimal(txtMinTilt.Text) * 10);
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumMinSupportedTilt, new byte[] { (byte)(value & 0xff), (byte)((value >> 8) & 0xff) });
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumMinSupportedTilt);
        }

        private void btnSetMaxTilt_Click(object sender, EventArgs e)
        {
            int value = Convert.ToInt32(Convert.ToDecimal(txtMaxTilt.Text) * 10);
            // The maximum is encoded the same way; nothing here checks it against the minimum
            // before sending.
            Run("ANTENNA_SET_DEVICE_DATA", enumFieldNo.enumMaxSupportedTilt, new byte[] { (byte)(value & 0xff), (byte)((value >> 8) & 0xff) });
            Run("ANTENNA_GET_DEVICE_DATA", enumFieldNo.enumMaxSupportedTilt);
        }
    }
}
