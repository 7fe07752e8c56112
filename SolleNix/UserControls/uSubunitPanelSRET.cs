/*
 * Drives one RET subunit of a device under test through named script tasks, and shows its tilt
 * range, current tilt and alarm text. Each handler follows the same pattern: it locks the
 * enclosing container and, where needed, puts parameter bytes on the DUT's DeliveryParam. It then
 * runs a task through AisgTaskScript.Run with the DUT and subunit number, checks the result with
 * Utils.ValidateResult, redraws from the subunit's Information and unlocks. Failures are caught
 * into errMsg, which DisplayText appends to the alarm box. ReadData refreshes the alarm, the
 * supported tilt range and the current tilt in one pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

using static SolleNix.AISG.Fields;
using SolleNix.Scripts;

namespace SolleNix.UserControls
{
  public partial class uSubunitPanelSRET : UserControl
  {
    /// <summary>
    /// Device under test; each handler that needs parameter bytes assigns its DeliveryParam just
    /// before the matching Run call.
    /// </summary>
    DUT _dut = null;
    string _subunitNr = string.Empty;
    /// <summary>
    /// Error text of the current action; SetControlEnabled(false) clears it at the start of each
    /// action, and DisplayText appends it to the alarm box.
    /// </summary>
    string errMsg = string.Empty;
    public bool polling = false;

    private string _recordFile = string.Empty;
    private string _recordBMFile = string.Empty;
    private bool _isBm = false;

    public uSubunitPanelSRET(DUT dut, string subunitNr)
    {
      InitializeComponent();

      _dut = dut;
      _subunitNr = subunitNr;

      // Case-insensitive product type match; only when true does CreateLogFile also create the BM
      // log file.
      _isBm = _dut.Information.ProductType.Equals("BEAM_MASTER", StringComparison.OrdinalIgnoreCase);

    }

    /// <summary>
    /// Looked up again on every access by subunit number, so each read sees whatever subunit the
    /// DUT holds for that number at that moment.
    /// </summary>
    private Subunit _subunit
    {
      get { return SharedScript.GetSubunitByNr(_dut, _subunitNr); }
    }

    private void uDevice_Load( object sender, EventArgs e )
    {
      DisplayText();
    }

    private void CreateLogFile()
    {
      _recordFile = Utils.CreateLogFile(_dut, _subunitNr);

      if (_isBm)
        _recordBMFile = Utils.CreateBmLogFile(_dut, _subunitNr);
    }

    private void SetControlEnabled( bool enabled )
    {
      // Locks the container four parent levels up, so the whole enclosing area is disabled while a
      // task runs, not just this panel.
      this.Parent.Parent.Parent.Parent.Enabled = enabled;
      if (!enabled) errMsg = string.Empty;
    }

    private void ClearText()
    {
      foreach (var ctrl in this.Controls)
      {
        // Only controls whose exact type is TextBox or ComboBox are cleared; labels and buttons
        // are left as they are.
        if (ctrl.GetType() == typeof(TextBox))
        {
          ((TextBox)ctrl).Clear();
        }
        else if(ctrl.GetType() == typeof(ComboBox))
        {
          ((ComboBox)ctrl).Text = string.Empty;
        }
      }
    }

    private void DisplayText( bool showAlarm = false )
    {
      txtAlarm.Text = string.Empty;
      // Tilt values are held in tenths of a degree and are shown in degrees, e.g. a stored 35
      // displays as 3.5.
      txtMinTilt.Text = string.Format("{0}", Convert.ToDouble(_subunit.Information.retInfo.MinTilt) / 10.0);
      txtMaxTilt.Text = string.Format("{0}", Convert.ToDouble(_subunit.Information.retInfo.MaxTilt) / 10.0);
      txtCurrTilt.Text = string.Format("{0}", Convert.ToDouble(_subunit.Information.retInfo.CurrentTilt) / 10.0);
      
      // The alarm text replaces the box only when asked; otherwise the box stays empty before
      // errMsg is appended.
      if(showAlarm)
        txtAlarm.Text = _subunit.Information.Alarm + "\r\n";

      if (!string.IsNullOrEmpty(errMsg))
        txtAlarm.Text += string.Format("{0}", errMsg);

      // Pumps pending window messages so the new text paints before the caller goes on with
      // blocking work.
      Application.DoEvents();
    }

    /// <summary>
    /// Reads in the order alarm, max tilt, min tilt, current tilt; the first failure skips the
    /// remaining reads and keeps its message. The finally block still redraws with the alarm shown
    /// and unlocks the controls.
    /// </summary>
    public void ReadData()
    {
      try
      {
        SetControlEnabled(false);

        ClearText();

        try
        {
          GetAlarm();
          GetRETDeviceData(enumFieldNo.enumMaxSupportedTilt);
          GetRETDeviceData(enumFieldNo.enumMinSupportedTilt);
          GetTilt();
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
    /// Runs one named task; any exception from the run or from validation is rethrown to the
    /// caller's catch.
    /// </summary>
    private void GetAlarm()
    {
      try
      {
        TestResult tRes = AisgTaskScript.Run(typeof(SRETScript), "GET_ALARM_STATUS", _dut, _subunitNr);
        Utils.ValidateResult(tRes);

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
        TestResult tRes = AisgTaskScript.Run(typeof(SRETScript), "CLEAR_ACTIVE_ALARMS", _dut, _subunitNr);
        Utils.ValidateResult(tRes);

      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    private void GetRETDeviceData(enumFieldNo TargetFieldNo)
    {
      try
      {
        // The requested field is stored on the subunit before the GET_DEVICE_DATA task runs;
        // ReadData calls this once per field, max first, then min.
        _subunit.TargetFieldNo = TargetFieldNo;

        TestResult tRes = AisgTaskScript.Run(typeof(SRETScript), "GET_DEVICE_DATA", _dut, _subunitNr);
        Utils.ValidateResult(tRes);

      }
      catch (Exception ex)
      {
        throw ex;
      }
    }


    private void GetTilt()
    {
      try
      {
        TestResult tRes = AisgTaskScript.Run(typeof(SRETScript), "GET_TILT", _dut, _subunitNr);
        Utils.ValidateResult(tRes);

      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    #region Event

    private void grpRET_Enter( object sender, EventArgs e )
    {

    }

    private void btnSetTilt_Click( object sender, EventArgs e )
    {
      try
      {
        SetControlEnabled(false);

        // The tilt box holds degrees, but the device takes tenths as a signed value. For
        // example, 3.5 becomes 35 and is sent as { 0x23, 0x00 }, low byte first. A non-numeric
        // entry throws, and the message goes to the alarm box.
        int currTilt = Convert.ToInt32(Convert.ToDouble(txtCurrTilt.Text) * 10);
        // A negative tilt such as -2.0 gives -20, sent in two's complement as { 0xEC, 0xFF }.
        _dut.DeliveryParam = new byte[] { ((byte)(currTilt & 0xff)), ((byte)((currTilt >> 8) & 0xff)) };

        TestResult tRes = AisgTaskScript.Run(typeof(SRETScript), "SET_TILT", _dut, _subunitNr);
        Utils.ValidateResult(tRes);

        // Reads the tilt again after setting it, so the redraw shows the current tilt read from
        // the subunit rather than the typed value.
        GetTilt();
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

    private void btnCalibration_Click( object sender, EventArgs e )
    {
      try
      {
        SetControlEnabled(false);

        TestResult tRes = AisgTaskScript.Run(typeof(SRETScript), "CALIBRATE", _dut, _subunitNr);
        Utils.ValidateResult(tRes);

        // After calibration the tilt is read again so the box reflects the new position.
        GetTilt();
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

    private void btnGetTilt_Click( object sender, EventArgs e )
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
        DisplayText();
        SetControlEnabled(true);
      }
    }

    private void btnGetAlarm_Click( object sender, EventArgs e )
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
        // The alarm handlers redraw with showAlarm set so the subunit's alarm text is shown; the
        // other handlers redraw without it.
        DisplayText(true);
        SetControlEnabled(true);
      }
    }

    private void btnClearAlarm_Click( object sender, EventArgs e )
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

    private void btnAlarmSubscribe_Click( object sender, EventArgs e )
    {
      try
      {
        SetControlEnabled(false);

        // Alarm subscribe, reset and self test run SharedScript tasks and pass no parameter bytes.
        TestResult tRes = AisgTaskScript.Run(typeof(SharedScript), "alarmSubscribe", _dut, _subunitNr);
        Utils.ValidateResult(tRes);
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

    private void btnResetSoftware_Click( object sender, EventArgs e )
    {
      try
      {
        SetControlEnabled(false);

        TestResult tRes = AisgTaskScript.Run(typeof(SharedScript), "resetSoftware", _dut, _subunitNr);
        Utils.ValidateResult(tRes);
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

    private void btnSelfTest_Click( object sender, EventArgs e )
    {
      try
      {
        SetControlEnabled(false);

        TestResult tRes = AisgTaskScript.Run(typeof(SharedScript), "selfTest", _dut, _subunitNr);
        Utils.ValidateResult(tRes);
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

    private void btnSendConfigData_Click( object sender, EventArgs e )
    {
      try
      {
        SetControlEnabled(false);

        OpenFileDialog openFileDialog = new OpenFileDialog();
        // Opens the picker in the remembered folder if it is set and still exists, otherwise in
        // the application folder.
        if (!string.IsNullOrEmpty(Global.fwPath) && Directory.Exists(Global.fwPath))
        {
          openFileDialog.InitialDirectory = Global.fwPath;
        }
        else
        {
          openFileDialog.InitialDirectory = Application.StartupPath;
        }
        openFileDialog.Filter = "bin File | *.bin";
        openFileDialog.FileName = string.Empty;
        if (openFileDialog.ShowDialog() == DialogResult.OK)
        {
          // Remembers the folder the dialog was opened in for the next pick.
          Global.fwPath = openFileDialog.InitialDirectory;

          if (openFileDialog.FileName != string.Empty)
          {
            // The whole selected .bin file is passed as the parameter bytes, unchanged.
            byte[] data = File.ReadAllBytes(openFileDialog.FileName);
            _dut.DeliveryParam = data;

            TestResult tRes = AisgTaskScript.Run(typeof(SRETScript), "SEND_CONFIG_DATA", _dut, _subunitNr);
            Utils.ValidateResult(tRes);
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

    private void btnReadUserData_Click( object sender, EventArgs e )
    {
      // Created before the try so the finally block can always append its results; when the dialog
      // is cancelled or the run throws, it is still this fresh instance.
      TestResult tRes = new TestResult();

      try
      {
        SetControlEnabled(false);

        frmReadUserData dlg = new frmReadUserData();
        if (dlg.ShowDialog() == DialogResult.OK)
        {
          uint offset = dlg.Offset;
          uint len = dlg.DataLength;

          // Layout is the offset as two bytes, low first, then the length as one byte; e.g. offset
          // 0x0102 and length 16 give { 0x02, 0x01, 0x10 }. A length above 255 keeps only its low
          // byte.
          _dut.DeliveryParam = new byte[] { ((byte)(offset & 0xff)), ((byte)((offset >> 8) & 0xff)), ((byte)len) };

          tRes = AisgTaskScript.Run(typeof(SharedScript), "READ_USER_DATA", _dut, _subunitNr);
          Utils.ValidateResult(tRes);
        }
      }
      catch (Exception ex)
      {
        errMsg = ex.Message;
      }
      finally
      {
        DisplayText();
        txtAlarm.Text += string.Format("{0}", tRes.results);
        SetControlEnabled(true);
      }
    }

    private void btnWriteUserData_Click( object sender, EventArgs e )
    {
      try
      {
        SetControlEnabled(false);

        frmWriteUserData dlg = new frmWriteUserData();
        if (dlg.ShowDialog() == DialogResult.OK)
        {
          uint offset = dlg.Offset;
          string strData = dlg.DataContent;

          List<byte> lstData = new List<byte>();
          // Same three-byte header as the read, with the string's character count as the length,
          // followed by the UTF-8 bytes of the text.
          lstData.AddRange(new byte[] { ((byte)(offset & 0xff)), ((byte)((offset >> 8) & 0xff)), ((byte)strData.Length) });
          lstData.AddRange(Encoding.UTF8.GetBytes(strData));

          _dut.DeliveryParam = lstData.ToArray();

          TestResult tRes = AisgTaskScript.Run(typeof(SharedScript), "WRITE_USER_DATA", _dut, _subunitNr);
          // Waits 500 ms, then reads the same range back. The check below runs on the write result
          // updated with that read.
          Utils.sleep(500);

          // The read-back uses the same offset and length as the write.
          _dut.DeliveryParam = new byte[] { ((byte)(offset & 0xff)), ((byte)((offset >> 8) & 0xff)), ((byte)strData.Length) };
          tRes.UpdateResult(AisgTaskScript.Run(typeof(SharedScript), "READ_USER_DATA", _dut, _subunitNr));
          Utils.ValidateResult(tRes);
        }


      }
      catch (Exception ex)
      {
        errMsg = ex.Message;
      }
      finally
      {
        DisplayText();
        // Appended in finally, so the message appears even when the dialog was cancelled or the
        // write threw.
        txtAlarm.Text += "Write user data done";
        SetControlEnabled(true);
      }
    }

    #endregion Event
  }
}
