/*
 * Drives one AISG bus device with one or more numbered subunits, keeping a per-subunit record of
 * alarms, mode, gain, gain limits and data fields. Each procedure method builds a request in
 * AISGComm.msg_out and sends it. It then reads AISGComm.msg_in and updates this device's SeqNo,
 * AckNo, Busy and Disconnected state plus the matching subunit. Procedures are exposed as cached
 * delegates, and connectToBus, clearAllActiveAlarms and getAllActiveAlarms pass them to
 * invokeProcedure. connectToBus has to fill Subunits before any per-subunit procedure runs,
 * because those procedures index Subunits by subunit number minus one.
 */
using System;
using System.Collections.Generic;

namespace Swap_Configuration.AISG
{
  [Serializable]
  public class TMADevice : Device
  {
    /// <summary>
    /// Backing list for Subunits; position i holds subunit number i + 1, and the list is replaced
    /// wholesale by tmaGetNumberSubunits and by connectToBus on the older protocol version.
    /// </summary>
    private IList<TMASubunit> _subunits;
    public IList<TMASubunit> Subunits { get { return _subunits; } set { _subunits = value; } }

    /// <summary>
    /// Sets the identity fields again after the base constructor, marks the device as
    /// enumTMADevice, and starts with an empty subunit list so nothing can be indexed until
    /// connectToBus or tmaGetNumberSubunits fills it.
    /// </summary>
    public TMADevice(String deviceID, Byte address) : base(deviceID, address) { UniqueID = deviceID; Address = address; DeviceType = enumDeviceType.enumTMADevice; Subunits = new List<TMASubunit>(); Subunits.Clear(); }
    /// <summary>
    /// Builds fresh TMASubunit objects from the source's subunits through TMASubunit(Subunit), so
    /// the copy's list does not hold the source's subunit instances.
    /// </summary>
    public TMADevice(TMADevice src_device) : base(src_device.UniqueID, src_device.Address) { Subunits = new List<TMASubunit>(); Subunits.Clear(); foreach (TMASubunit src_subunit in src_device.Subunits) { this.Subunits.Add(new TMASubunit(src_subunit)); } }

    #region procedures

    #region tmaGetNumberSubunits

    /// <summary>
    /// Created on first read of InvokeTMAGetNumberSubunits and reused after that, so callers always
    /// receive the same delegate instance.
    /// </summary>
    private InvokeProcedureDelegate _invokeTMAGetNumberSubunits = null;

    /// <summary>
    /// Asks the device how many subunits it has and rebuilds Subunits from the answer; args is not
    /// read. Only reply frame types 0x00 and 0x01 are examined here, so any other frame type ends
    /// in invalid_response without touching Disconnected.
    /// </summary>
    private InvokeProcedure.enumRetVal tmaGetNumberSubunits(List<object> args)
    {
      if (Disconnected) return InvokeProcedure.enumRetVal.disconnected;

      // With no request pending, SeqNo advances modulo 8 (for example 7 becomes 0) and a new type
      // 0x00 frame carries the procedure code. While Busy, only a type 0x01 frame is sent with no
      // procedure code and the same SeqNo, which polls for the outcome of the request already
      // outstanding.
      if (!Busy)
      { SeqNo++; SeqNo = (Byte)(SeqNo & 0x07); AISGComm.msg_out.frameType = 0x00; AISGComm.aisgMsgOutAddEp((int)AISGComm.PDU_EP.TMA_GET_NUMBER_SUBUNITS, AISGVersion); }
      else { AISGComm.msg_out.frameType = 0x01; }

      // msg_out keeps its fields between sends, so every header field is overwritten here and
      // parameters is reset before each send.
      AISGComm.msg_out.address = Address;
      AISGComm.msg_out.seqNo = SeqNo;
      AISGComm.msg_out.ackNo = AckNo;
      AISGComm.msg_out.pf = 1;
      AISGComm.msg_out.parameters = new AISGComm.Identifier();
      AISGComm.SendMsgWithTimeOut(500);

      // With no reply or a garbled one, the method falls straight to invalid_response, leaving
      // SeqNo, AckNo and Busy as they were so a retry continues from the same state.
      if ((AISGComm.aisg_no_reply == false) && (AISGComm.messageGarbled == false))
      {
        if (AISGComm.msg_in.frameType == 0x00)
        {
          // decodeMsgIn returns a set of flags; the two checks below test it for NN_SEQ_VALID
          // first and then for NN_BUSY.
          int decodeMsgInResult = AISGComm.decodeMsgIn(this);
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_SEQ_VALID))
          {
            // Once the sequence is accepted, AckNo advances modulo 8, the pending request is
            // cleared and the poll timer restarts. This happens before the payload is inspected,
            // so it still takes effect if the payload is later rejected.
            AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = false; PollStopWatch.Restart();
            if (AISGComm.msg_in.payload.Length > 0)
            {
              // In this reply, byte 0 is the return code and byte 1 the subunit count. A return
              // code of 0x00 with at least two bytes is accepted, 0x0b gives fail_retcode, and any
              // other value falls through to the busy check.
              if ((AISGComm.msg_in.payload[0] == 0x00) && (AISGComm.msg_in.payload.Length > 1))
              {
                Subunits = new List<TMASubunit>();
                // Subunits are named by their 1-based number as a string. For example, payload {
                // 0x00, 0x03 } yields subunits "1", "2" and "3", and a count of 0 leaves an empty
                // list. The count comes from a single byte, so it is at most 255.
                for (int i = 0; i < AISGComm.msg_in.payload[1]; i++)
                {
                  Subunits.Add(new TMASubunit((i + 0x01).ToString()));
                }

                return InvokeProcedure.enumRetVal.no_error;
              }
              else
              {
                if (AISGComm.msg_in.payload[0] == 0x0b) return InvokeProcedure.enumRetVal.fail_retcode;
              }
            }
          }
          // Reached when the sequence check fails or the payload gives no result. A busy
          // indication still counts as acknowledged, so AckNo advances and Busy is set so that the
          // next call sends a poll frame instead of a new request.
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_BUSY))
          { AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x01)
        {
          // A type 0x01 reply counts as busy only when its ackNo equals SeqNo + 1 modulo 8. For
          // example, with SeqNo 7 the expected ackNo is 0. Any other value ends in
          // invalid_response.
          if ((Byte)((SeqNo + 0x01) & 0x07) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
      }

      return InvokeProcedure.enumRetVal.invalid_response;
    }

    /// <summary>
    /// Lazily wraps tmaGetNumberSubunits in a delegate that is cached in
    /// _invokeTMAGetNumberSubunits.
    /// </summary>
    public InvokeProcedureDelegate InvokeTMAGetNumberSubunits
    {
      get
      {
        if (_invokeTMAGetNumberSubunits == null) { _invokeTMAGetNumberSubunits = new InvokeProcedureDelegate(tmaGetNumberSubunits); }
        return _invokeTMAGetNumberSubunits;
      }
    }

    #endregion

    #region tmaGetActiveAlarms

    private InvokeProcedureDelegate _invokeTMAGetActiveAlarms = null;

    /// <summary>
    /// Passed as the only element of the args list; subunitNr is 1-based and is sent as a single
    /// byte.
    /// </summary>
    public class tmaGetActiveAlarmsArgs
    {
      public int subunitNr { get; set; }

      public tmaGetActiveAlarmsArgs(int subunitNr) { this.subunitNr = subunitNr; }
    }

    /// <summary>
    /// Reads the active alarm codes of one subunit into its alarms list. This method and the later
    /// ones also treat a reply frame of type 0x0f as a disconnect: they set Disconnected, so every
    /// later call returns disconnected at once until that flag is cleared elsewhere.
    /// </summary>
    private InvokeProcedure.enumRetVal tmaGetActiveAlarms(List<object> args)
    {
      // The cast runs before the Disconnected check, so a null args list or a wrong first element
      // throws even when the device is disconnected.
      tmaGetActiveAlarmsArgs myArgs = (tmaGetActiveAlarmsArgs)args[0];

      if (Disconnected) return InvokeProcedure.enumRetVal.disconnected;

      // The subunit number goes into the request as one octet after the procedure code; only this,
      // and the extra octets in the set procedures, differ from the shared framing pattern.
      if (!Busy)
      { SeqNo++; SeqNo = (Byte)(SeqNo & 0x07); AISGComm.msg_out.frameType = 0x00; AISGComm.aisgMsgOutAddEp((int)AISGComm.PDU_EP.TMA_GET_ACTIVE_ALARMS, AISGVersion); AISGComm.aisgMsgOutAddOctet((Byte)myArgs.subunitNr, 0x00); }
      else { AISGComm.msg_out.frameType = 0x01; }

      AISGComm.msg_out.address = Address;
      AISGComm.msg_out.seqNo = SeqNo;
      AISGComm.msg_out.ackNo = AckNo;
      AISGComm.msg_out.pf = 1;
      AISGComm.msg_out.parameters = new AISGComm.Identifier();
      AISGComm.SendMsgWithTimeOut(300);
      
      if ((AISGComm.aisg_no_reply == false) && (AISGComm.messageGarbled == false))
      {
        if (AISGComm.msg_in.frameType == 0x00)
        {
          int decodeMsgInResult = AISGComm.decodeMsgIn(this);
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_SEQ_VALID))
          {
            AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = false; PollStopWatch.Restart();
            // Per-subunit replies put the echoed subunit number in byte 0 and the return code in
            // byte 1. A reply for a different subunit is not accepted and falls to the busy check.
            if (AISGComm.msg_in.payload.Length > 1)
            {
              if (AISGComm.msg_in.payload[0] == myArgs.subunitNr)
              {
                if (AISGComm.msg_in.payload[1] == 0x00)
                {
                  // subunitNr must lie between 1 and Subunits.Count, or this indexing throws. The
                  // old alarm list is emptied before the new codes are copied in.
                  Subunits[myArgs.subunitNr - 1].alarms.Clear();

                  // Every byte from index 2 on is one alarm code. For example, payload { 1, 0x00,
                  // 0x1a, 0x1f } leaves alarms { 0x1a, 0x1f } on subunit 1, and a two-byte payload
                  // leaves the list empty.
                  for (int i = 2; i < AISGComm.msg_in.payload.Length; i++)
                  {
                    // Only the three codes listed here are accepted. On any other code the method
                    // returns invalid_response with the list already cleared and holding only the
                    // codes read before it.
                    if ((AISGComm.msg_in.payload[i] != 0x1f) && (AISGComm.msg_in.payload[i] != 0x1b) && (AISGComm.msg_in.payload[i] != 0x1a))
                    { return InvokeProcedure.enumRetVal.invalid_response; }

                    Subunits[myArgs.subunitNr - 1].alarms.Add(AISGComm.msg_in.payload[i]);
                  }

                  // An empty alarm list after a no_error return means the device reported no
                  // active alarms for that subunit.
                  return InvokeProcedure.enumRetVal.no_error;
                }
                else
                {
                  if (AISGComm.msg_in.payload[1] == 0x0b) return InvokeProcedure.enumRetVal.fail_retcode;
                }
              }
            }
          }
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_BUSY))
          { AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x01)
        {
          if ((Byte)((SeqNo + 0x01) & 0x07) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x0f) { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
      }

      return InvokeProcedure.enumRetVal.invalid_response;
    }

    public InvokeProcedureDelegate InvokeTMAGetActiveAlarms
    {
      get
      {
        if (_invokeTMAGetActiveAlarms == null) { _invokeTMAGetActiveAlarms = new InvokeProcedureDelegate(tmaGetActiveAlarms); }
        return _invokeTMAGetActiveAlarms;
      }
    }

    #endregion

    #region tmaClearActiveAlarms

    private InvokeProcedureDelegate _invokeTMAClearActiveAlarms = null;

    public class tmaClearActiveAlarmsArgs
    {
      public int subunitNr { get; set; }

      public tmaClearActiveAlarmsArgs(int subunitNr) { this.subunitNr = subunitNr; }
    }

    /// <summary>
    /// Asks the device to clear a subunit's active alarms. On a 0x00 return code the local alarm
    /// list is emptied too, so local state follows the device only on confirmed success.
    /// </summary>
    private InvokeProcedure.enumRetVal tmaClearActiveAlarms(List<object> args)
    {
      tmaClearActiveAlarmsArgs myArgs = (tmaClearActiveAlarmsArgs)args[0];

      if (Disconnected) return InvokeProcedure.enumRetVal.disconnected;

      if (!Busy)
      { SeqNo++; SeqNo = (Byte)(SeqNo & 0x07); AISGComm.msg_out.frameType = 0x00; AISGComm.aisgMsgOutAddEp((int)AISGComm.PDU_EP.TMA_CLEAR_ACTIVE_ALARMS, AISGVersion); AISGComm.aisgMsgOutAddOctet((Byte)myArgs.subunitNr, 0x00); }
      else { AISGComm.msg_out.frameType = 0x01; }

      AISGComm.msg_out.address = Address;
      AISGComm.msg_out.seqNo = SeqNo;
      AISGComm.msg_out.ackNo = AckNo;
      AISGComm.msg_out.pf = 1;
      AISGComm.msg_out.parameters = new AISGComm.Identifier();
      AISGComm.SendMsgWithTimeOut(200);

      if ((AISGComm.aisg_no_reply == false) && (AISGComm.messageGarbled == false))
      {
        if (AISGComm.msg_in.frameType == 0x00)
        {
          int decodeMsgInResult = AISGComm.decodeMsgIn(this);
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_SEQ_VALID))
          {
            AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = false; PollStopWatch.Restart();
            if (AISGComm.msg_in.payload.Length > 1)
            {
              if (AISGComm.msg_in.payload[0] == myArgs.subunitNr)
              {
                if (AISGComm.msg_in.payload[1] == 0x00)
                {
                  // The same 1-based indexing precondition as in tmaGetActiveAlarms applies:
                  // subunitNr - 1 must be a valid index into Subunits.
                  Subunits[myArgs.subunitNr - 1].alarms.Clear();
                  return InvokeProcedure.enumRetVal.no_error;
                }
                else
                {
                  if (AISGComm.msg_in.payload[1] == 0x0b) return InvokeProcedure.enumRetVal.fail_retcode;
                }
              }
            }
          }
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_BUSY))
          { AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x01)
        {
          if ((Byte)((SeqNo + 0x01) & 0x07) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x0f) { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
      }

      return InvokeProcedure.enumRetVal.invalid_response;
    }

    public InvokeProcedureDelegate InvokeTMAClearActiveAlarms
    {
      get
      {
        if (_invokeTMAClearActiveAlarms == null) { _invokeTMAClearActiveAlarms = new InvokeProcedureDelegate(tmaClearActiveAlarms); }
        return _invokeTMAClearActiveAlarms;
      }
    }

    #endregion

    #region tmaGetSupportedFunctions

    private InvokeProcedureDelegate _invokeTMAGetSupportedFunctions = null;

    public class tmaGetSupportedFunctionsArgs
    {
      public int subunitNr { get; set; }

      public tmaGetSupportedFunctionsArgs(int subunitNr) { this.subunitNr = subunitNr; }
    }

    /// <summary>
    /// Reads a subunit's gain limits into MinGain, MaxGain and GainRes. On a 0x0b return code it
    /// writes -1 into all three, marking them as unknown.
    /// </summary>
    private InvokeProcedure.enumRetVal tmaGetSupportedFunctions(List<object> args)
    {
      tmaGetSupportedFunctionsArgs myArgs = (tmaGetSupportedFunctionsArgs)args[0];

      if (Disconnected) return InvokeProcedure.enumRetVal.disconnected;

      if (!Busy)
      { SeqNo++; SeqNo = (Byte)(SeqNo & 0x07); AISGComm.msg_out.frameType = 0x00; AISGComm.aisgMsgOutAddEp((int)AISGComm.PDU_EP.TMA_GET_SUPPORTED_FUNCTIONS, AISGVersion); AISGComm.aisgMsgOutAddOctet((Byte)myArgs.subunitNr, 0x00); }
      else { AISGComm.msg_out.frameType = 0x01; }

      AISGComm.msg_out.address = Address;
      AISGComm.msg_out.seqNo = SeqNo;
      AISGComm.msg_out.ackNo = AckNo;
      AISGComm.msg_out.pf = 1;
      AISGComm.msg_out.parameters = new AISGComm.Identifier();
      AISGComm.SendMsgWithTimeOut(300);

      if ((AISGComm.aisg_no_reply == false) && (AISGComm.messageGarbled == false))
      {
        if (AISGComm.msg_in.frameType == 0x00)
        {
          int decodeMsgInResult = AISGComm.decodeMsgIn(this);
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_SEQ_VALID))
          {
            AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = false; PollStopWatch.Restart();
            if (AISGComm.msg_in.payload.Length > 1)
            {
              if (AISGComm.msg_in.payload[0] == myArgs.subunitNr)
              {
                if (AISGComm.msg_in.payload[1] == 0x00)
                {
                  // A successful reply must be exactly 6 bytes. Any other length with a 0x00
                  // return code skips the store and falls through to the busy check and then
                  // invalid_response.
                  if (AISGComm.msg_in.payload.Length == 6)
                  {
                    // Only bytes 3, 4 and 5 are kept, in that order as minimum, maximum and
                    // resolution; byte 2 is not stored. Each byte is widened to int, so the stored
                    // values are 0 to 255.
                    Subunits[myArgs.subunitNr - 1].MinGain = AISGComm.msg_in.payload[3];
                    Subunits[myArgs.subunitNr - 1].MaxGain = AISGComm.msg_in.payload[4];
                    Subunits[myArgs.subunitNr - 1].GainRes = AISGComm.msg_in.payload[5];

                    return InvokeProcedure.enumRetVal.no_error;
                  }
                }
                else
                {
                  if (AISGComm.msg_in.payload[1] == 0x0b)
                  {
                    Subunits[myArgs.subunitNr - 1].MinGain = -1;
                    Subunits[myArgs.subunitNr - 1].MaxGain = -1;
                    Subunits[myArgs.subunitNr - 1].GainRes = -1;

                    return InvokeProcedure.enumRetVal.fail_retcode;
                  }
                }
              }
            }
          }
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_BUSY))
          { AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x01)
        {
          if ((Byte)((SeqNo + 0x01) & 0x07) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x0f) { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
      }

      return InvokeProcedure.enumRetVal.invalid_response;
    }

    public InvokeProcedureDelegate InvokeTMAGetSupportedFunctions
    {
      get
      {
        if (_invokeTMAGetSupportedFunctions == null) { _invokeTMAGetSupportedFunctions = new InvokeProcedureDelegate(tmaGetSupportedFunctions); }
        return _invokeTMAGetSupportedFunctions;
      }
    }

    #endregion

    #region tmaGetMode

    private InvokeProcedureDelegate _invokeTMAGetMode = null;

    public class tmaGetModeArgs
    {
      public int subunitNr { get; set; }

      public tmaGetModeArgs(int subunitNr) { this.subunitNr = subunitNr; }
    }

    /// <summary>
    /// Reads a subunit's current mode. The reply must be exactly 3 bytes, with the mode in byte 2,
    /// and a 0x0b return code resets the stored mode to enumUnknown.
    /// </summary>
    private InvokeProcedure.enumRetVal tmaGetMode(List<object> args)
    {
      tmaGetModeArgs myArgs = (tmaGetModeArgs)args[0];

      if (Disconnected) return InvokeProcedure.enumRetVal.disconnected;

      if (!Busy)
      { SeqNo++; SeqNo = (Byte)(SeqNo & 0x07); AISGComm.msg_out.frameType = 0x00; AISGComm.aisgMsgOutAddEp((int)AISGComm.PDU_EP.TMA_GET_MODE, AISGVersion); AISGComm.aisgMsgOutAddOctet((Byte)myArgs.subunitNr, 0x00); }
      else { AISGComm.msg_out.frameType = 0x01; }

      AISGComm.msg_out.address = Address;
      AISGComm.msg_out.seqNo = SeqNo;
      AISGComm.msg_out.ackNo = AckNo;
      AISGComm.msg_out.pf = 1;
      AISGComm.msg_out.parameters = new AISGComm.Identifier();
      AISGComm.SendMsgWithTimeOut(300);

      if ((AISGComm.aisg_no_reply == false) && (AISGComm.messageGarbled == false))
      {
        if (AISGComm.msg_in.frameType == 0x00)
        {
          int decodeMsgInResult = AISGComm.decodeMsgIn(this);
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_SEQ_VALID))
          {
            AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = false; PollStopWatch.Restart();
            if (AISGComm.msg_in.payload.Length > 1)
            {
              if (AISGComm.msg_in.payload[0] == myArgs.subunitNr)
              {
                if (AISGComm.msg_in.payload[1] == 0x00)
                {
                  if (AISGComm.msg_in.payload.Length == 3)
                  {
                    // The byte is cast to enumMode unchecked, so a value other than 0x00 or 0x01
                    // is stored as an enum value that has no named member.
                    Subunits[myArgs.subunitNr - 1].Mode = (TMASubunit.enumMode)AISGComm.msg_in.payload[2];
                    return InvokeProcedure.enumRetVal.no_error;
                  }
                }
                else
                {
                  if (AISGComm.msg_in.payload[1] == 0x0b)
                  {
                    Subunits[myArgs.subunitNr - 1].Mode = TMASubunit.enumMode.enumUnknown;
                    return InvokeProcedure.enumRetVal.fail_retcode;
                  }
                }
              }
            }
          }
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_BUSY))
          { AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x01)
        {
          if ((Byte)((SeqNo + 0x01) & 0x07) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x0f) { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
      }

      return InvokeProcedure.enumRetVal.invalid_response;
    }

    public InvokeProcedureDelegate InvokeTMAGetMode
    {
      get
      {
        if (_invokeTMAGetMode == null) { _invokeTMAGetMode = new InvokeProcedureDelegate(tmaGetMode); }
        return _invokeTMAGetMode;
      }
    }

    #endregion

    #region tmaSetMode

    private InvokeProcedureDelegate _invokeTMASetMode = null;

    public class tmaSetModeArgs
    {
      public int subunitNr { get; set; }
      public TMASubunit.enumMode mode { get; set; }

      public tmaSetModeArgs(int subunitNr, TMASubunit.enumMode mode) { this.subunitNr = subunitNr; this.mode = mode; }
    }

    /// <summary>
    /// Sends a new mode for one subunit. On success it returns without updating the local Mode, so
    /// tmaGetMode has to run to refresh the stored value.
    /// </summary>
    private InvokeProcedure.enumRetVal tmaSetMode(List<object> args)
    {
      tmaSetModeArgs myArgs = (tmaSetModeArgs)args[0];

      if (Disconnected) return InvokeProcedure.enumRetVal.disconnected;
      // enumUnknown (-1) is a local marker, not a mode that can be sent. It is rejected before any
      // frame is built, so SeqNo and Busy stay unchanged.
      if (myArgs.mode == TMASubunit.enumMode.enumUnknown) return InvokeProcedure.enumRetVal.invalid_argument;

      // Two octets follow the procedure code, the subunit number and then the mode value, which is
      // 0x00 or 0x01 once enumUnknown is excluded.
      if (!Busy)
      { SeqNo++; SeqNo = (Byte)(SeqNo & 0x07); AISGComm.msg_out.frameType = 0x00; AISGComm.aisgMsgOutAddEp((int)AISGComm.PDU_EP.TMA_SET_MODE, AISGVersion); AISGComm.aisgMsgOutAddOctet((Byte)myArgs.subunitNr, 0x00); AISGComm.aisgMsgOutAddOctet((Byte)myArgs.mode, 0x00); }
      else { AISGComm.msg_out.frameType = 0x01; }

      AISGComm.msg_out.address = Address;
      AISGComm.msg_out.seqNo = SeqNo;
      AISGComm.msg_out.ackNo = AckNo;
      AISGComm.msg_out.pf = 1;
      AISGComm.msg_out.parameters = new AISGComm.Identifier();
      AISGComm.SendMsgWithTimeOut(300);

      if ((AISGComm.aisg_no_reply == false) && (AISGComm.messageGarbled == false))
      {
        if (AISGComm.msg_in.frameType == 0x00)
        {
          int decodeMsgInResult = AISGComm.decodeMsgIn(this);
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_SEQ_VALID))
          {
            AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = false; PollStopWatch.Restart();
            if (AISGComm.msg_in.payload.Length > 1)
            {
              if (AISGComm.msg_in.payload[0] == myArgs.subunitNr)
              {
                if (AISGComm.msg_in.payload[1] == 0x00) { return InvokeProcedure.enumRetVal.no_error; }
                else
                {
                  if (AISGComm.msg_in.payload[1] == 0x0b) return InvokeProcedure.enumRetVal.fail_retcode;
                }
              }
            }
          }
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_BUSY))
          { AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x01)
        {
          if ((Byte)((SeqNo + 0x01) & 0x07) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x0f) { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
      }

      return InvokeProcedure.enumRetVal.invalid_response;
    }

    public InvokeProcedureDelegate InvokeTMASetMode
    {
      get
      {
        if (_invokeTMASetMode == null) { _invokeTMASetMode = new InvokeProcedureDelegate(tmaSetMode); }
        return _invokeTMASetMode;
      }
    }

    #endregion

    #region tmaGetGain

    private InvokeProcedureDelegate _invokeTMAGetGain = null;

    public class tmaGetGainArgs
    {
      public int subunitNr { get; set; }

      public tmaGetGainArgs(int subunitNr) { this.subunitNr = subunitNr; }
    }

    /// <summary>
    /// Reads a subunit's gain into GainFigure. The reply must be exactly 3 bytes, with the gain in
    /// byte 2.
    /// </summary>
    private InvokeProcedure.enumRetVal tmaGetGain(List<object> args)
    {
      tmaGetGainArgs myArgs = (tmaGetGainArgs)args[0];

      if (Disconnected) return InvokeProcedure.enumRetVal.disconnected;

      if (!Busy)
      { SeqNo++; SeqNo = (Byte)(SeqNo & 0x07); AISGComm.msg_out.frameType = 0x00; AISGComm.aisgMsgOutAddEp((int)AISGComm.PDU_EP.TMA_GET_GAIN, AISGVersion); AISGComm.aisgMsgOutAddOctet((Byte)myArgs.subunitNr, 0x00); }
      else { AISGComm.msg_out.frameType = 0x01; }

      AISGComm.msg_out.address = Address;
      AISGComm.msg_out.seqNo = SeqNo;
      AISGComm.msg_out.ackNo = AckNo;
      AISGComm.msg_out.pf = 1;
      AISGComm.msg_out.parameters = new AISGComm.Identifier();
      AISGComm.SendMsgWithTimeOut(300);

      if ((AISGComm.aisg_no_reply == false) && (AISGComm.messageGarbled == false))
      {
        if (AISGComm.msg_in.frameType == 0x00)
        {
          int decodeMsgInResult = AISGComm.decodeMsgIn(this);
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_SEQ_VALID))
          {
            AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = false; PollStopWatch.Restart();
            if (AISGComm.msg_in.payload.Length > 1)
            {
              if (AISGComm.msg_in.payload[0] == myArgs.subunitNr)
              {
                if (AISGComm.msg_in.payload[1] == 0x00)
                {
                  if (AISGComm.msg_in.payload.Length == 3)
                  {
                    Subunits[myArgs.subunitNr - 1].GainFigure = AISGComm.msg_in.payload[2];
                    return InvokeProcedure.enumRetVal.no_error;
                  }
                }
                else
                {
                  // A 0x0b return code stores -1, which cannot come from a real reading because
                  // successful reads store a byte value of 0 to 255.
                  if (AISGComm.msg_in.payload[1] == 0x0b) { Subunits[myArgs.subunitNr - 1].GainFigure = -1; return InvokeProcedure.enumRetVal.fail_retcode; }
                }
              }
            }
          }
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_BUSY))
          { AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x01)
        {
          if ((Byte)((SeqNo + 0x01) & 0x07) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x0f) { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
      }

      return InvokeProcedure.enumRetVal.invalid_response;
    }

    public InvokeProcedureDelegate InvokeTMAGetGain
    {
      get
      {
        if (_invokeTMAGetGain == null) { _invokeTMAGetGain = new InvokeProcedureDelegate(tmaGetGain); }
        return _invokeTMAGetGain;
      }
    }

    #endregion

    #region tmaSetGain

    private InvokeProcedureDelegate _invokeTMASetGain = null;

    /// <summary>
    /// gainFigure is already a byte and is sent as given. Nothing here checks it against the
    /// MinGain, MaxGain or GainRes values read earlier.
    /// </summary>
    public class tmaSetGainArgs
    {
      public int subunitNr { get; set; }
      public byte gainFigure { get; set; }

      public tmaSetGainArgs(int subunitNr, byte gainFigure) { this.subunitNr = subunitNr; this.gainFigure = gainFigure; }
    }

    /// <summary>
    /// Sends a new gain for one subunit. As with tmaSetMode, success does not touch the local
    /// GainFigure.
    /// </summary>
    private InvokeProcedure.enumRetVal tmaSetGain(List<object> args)
    {
      tmaSetGainArgs myArgs = (tmaSetGainArgs)args[0];

      if (Disconnected) return InvokeProcedure.enumRetVal.disconnected;

      if (!Busy)
      { SeqNo++; SeqNo = (Byte)(SeqNo & 0x07); AISGComm.msg_out.frameType = 0x00; AISGComm.aisgMsgOutAddEp((int)AISGComm.PDU_EP.TMA_SET_GAIN, AISGVersion); AISGComm.aisgMsgOutAddOctet((Byte)myArgs.subunitNr, 0x00); AISGComm.aisgMsgOutAddOctet(myArgs.gainFigure, 0x00); }
      else { AISGComm.msg_out.frameType = 0x01; }

      AISGComm.msg_out.address = Address;
      AISGComm.msg_out.seqNo = SeqNo;
      AISGComm.msg_out.ackNo = AckNo;
      AISGComm.msg_out.pf = 1;
      AISGComm.msg_out.parameters = new AISGComm.Identifier();
      AISGComm.SendMsgWithTimeOut(300);

      if ((AISGComm.aisg_no_reply == false) && (AISGComm.messageGarbled == false))
      {
        if (AISGComm.msg_in.frameType == 0x00)
        {
          int decodeMsgInResult = AISGComm.decodeMsgIn(this);
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_SEQ_VALID))
          {
            AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = false; PollStopWatch.Restart();
            if (AISGComm.msg_in.payload.Length > 1)
            {
              if (AISGComm.msg_in.payload[0] == myArgs.subunitNr)
              {
                if (AISGComm.msg_in.payload[1] == 0x00) { return InvokeProcedure.enumRetVal.no_error; }
                else
                {
                  if (AISGComm.msg_in.payload[1] == 0x0b) return InvokeProcedure.enumRetVal.fail_retcode;
                }
              }
            }
          }
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_BUSY))
          { AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x01)
        {
          if ((Byte)((SeqNo + 0x01) & 0x07) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x0f) { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
      }

      return InvokeProcedure.enumRetVal.invalid_response;
    }

    public InvokeProcedureDelegate InvokeTMASetGain
    {
      get
      {
        if (_invokeTMASetGain == null) { _invokeTMASetGain = new InvokeProcedureDelegate(tmaSetGain); }
        return _invokeTMASetGain;
      }
    }

    #endregion

    #region tmaGetDeviceData

    private InvokeProcedureDelegate _invokeTMAGetDeviceData = null;

    public class tmaGetDeviceDataArgs
    {
      public int subunitNr { get; set; }
      public Fields.enumFieldNo fieldNo { get; set; }

      public tmaGetDeviceDataArgs(int subunitNr, Fields.enumFieldNo fieldNo) { this.subunitNr = subunitNr; this.fieldNo = fieldNo; }
    }

    /// <summary>
    /// Reads one numbered data field of a subunit and stores its raw bytes in that subunit's fields
    /// list. The field is created there on first read.
    /// </summary>
    private InvokeProcedure.enumRetVal tmaGetDeviceData(List<object> args)
    {
      tmaGetDeviceDataArgs myArgs = (tmaGetDeviceDataArgs)args[0];

      if (Disconnected) return InvokeProcedure.enumRetVal.disconnected;

      if (!Busy)
      { SeqNo++; SeqNo = (Byte)(SeqNo & 0x07); AISGComm.msg_out.frameType = 0x00; AISGComm.aisgMsgOutAddEp((int)AISGComm.PDU_EP.TMA_GET_DEVICE_DATA, AISGVersion); AISGComm.aisgMsgOutAddOctet((Byte)myArgs.subunitNr, 0x00); AISGComm.aisgMsgOutAddOctet((Byte)myArgs.fieldNo, 0x00); }
      else { AISGComm.msg_out.frameType = 0x01; }

      AISGComm.msg_out.address = Address;
      AISGComm.msg_out.seqNo = SeqNo;
      AISGComm.msg_out.ackNo = AckNo;
      AISGComm.msg_out.pf = 1;
      AISGComm.msg_out.parameters = new AISGComm.Identifier();
      AISGComm.SendMsgWithTimeOut(500);

      if ((AISGComm.aisg_no_reply == false) && (AISGComm.messageGarbled == false))
      {
        if (AISGComm.msg_in.frameType == 0x00)
        {
          int decodeMsgInResult = AISGComm.decodeMsgIn(this);
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_SEQ_VALID))
          {
            AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = false; PollStopWatch.Restart();
            if (AISGComm.msg_in.payload.Length > 1)
            {
              if (AISGComm.msg_in.payload[0] == myArgs.subunitNr)
              {
                if (AISGComm.msg_in.payload[1] == 0x00)
                {
                  // The expected length is the field's length plus 2 header bytes for the subunit
                  // number and return code. For example, a field length of 4 requires a 6-byte
                  // payload. The length is always looked up for enumAISG20, whatever this device's
                  // AISGVersion is.
                  if (AISGComm.msg_in.payload.Length == (Fields.getFieldLength(myArgs.fieldNo, enumAISGVersion.enumAISG20) + 2))
                  {
                    // getField returns null when the subunit has no entry for this field number
                    // yet; that case is handled by creating and adding one before the copy.
                    Fields currentField = Subunits[myArgs.subunitNr - 1].getField(myArgs.fieldNo);
                    if (currentField == null) { currentField = new Fields(); currentField.FieldNo = myArgs.fieldNo; Subunits[myArgs.subunitNr - 1].fields.Add(currentField); }
                    // Copies the field bytes starting after the 2 header bytes, replacing any
                    // value stored by an earlier read of the same field.
                    currentField.CopyRawValue(AISGComm.msg_in.payload, 2, Fields.getFieldLength(myArgs.fieldNo, enumAISGVersion.enumAISG20));

                    return InvokeProcedure.enumRetVal.no_error;
                  }
                }
                else
                {
                  if (AISGComm.msg_in.payload[1] == 0x0b) return InvokeProcedure.enumRetVal.fail_retcode;
                }
              }
            }
          }
          if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInResult, (int)AISGComm.parseResponseFlags.NN_BUSY))
          { AckNo++; AckNo = (Byte)(AckNo & 0x07); Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x01)
        {
          if ((Byte)((SeqNo + 0x01) & 0x07) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
        }
        else if (AISGComm.msg_in.frameType == 0x0f) { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
      }

      return InvokeProcedure.enumRetVal.invalid_response;
    }

    public InvokeProcedureDelegate InvokeTMAGetDeviceData
    {
      get
      {
        if (_invokeTMAGetDeviceData == null) { _invokeTMAGetDeviceData = new InvokeProcedureDelegate(tmaGetDeviceData); }
        return _invokeTMAGetDeviceData;
      }
    }

    #endregion

    #endregion

    /// <summary>
    /// Per-subunit state filled by the procedures above. A freshly built instance holds 0 in every
    /// int property and enumAmplifier as Mode, because enumAmplifier is the zero value of enumMode.
    /// </summary>
    [Serializable]
    public class TMASubunit : Subunit
    {
      /// <summary>
      /// enumUnknown is -1, so it is never produced by casting a received byte. It is only set
      /// locally after a failed tmaGetMode and is rejected by tmaSetMode.
      /// </summary>
      public enum enumMode { enumUnknown = -1, enumAmplifier = 0x00, enumBypass = 0x01 }

      public TMASubunit(String subunitNr) : base(subunitNr) { }
      /// <summary>
      /// The mode and gain values are copied only when src really is a TMASubunit. A plain Subunit
      /// source leaves them at their defaults, so Mode becomes enumAmplifier.
      /// </summary>
      public TMASubunit(Subunit src) : base(src) { TMASubunit tmaSrc = src as TMASubunit; if (tmaSrc != null) { Mode = tmaSrc.Mode; GainFigure = tmaSrc.GainFigure; MinGain = tmaSrc.MinGain; MaxGain = tmaSrc.MaxGain; GainRes = tmaSrc.GainRes; } }

      public TMASubunit.enumMode Mode { get; set; }

      /// <summary>
      /// Holds the last gain read by tmaGetGain, or -1 after a 0x0b return code.
      /// </summary>
      public int GainFigure { get; set; }

      /// <summary>
      /// The three limits are set together by tmaGetSupportedFunctions, either from payload bytes 3
      /// to 5 or all to -1.
      /// </summary>
      public int MinGain { get; set; }
      public int MaxGain { get; set; }
      public int GainRes { get; set; }
    }

    /// <summary>
    /// Brings the device onto the bus in a fixed order: address assignment, release negotiation,
    /// SNRM, then GetInfo, which sets the AISGVersion tested below. It returns 0x01 at the first
    /// step that fails and 0x00 when every step succeeds.
    /// </summary>
    public override int connectToBus()
    {
      // The assignment inside the condition records each step's failure in NotResponding, so
      // NotResponding always reflects the last step that was tried.
      if (NotResponding = (assignAddress() != 0)) return 0x01;
      Negotiate3GPPRelease(Device.enum3GPPRelease.Release_6);
      SNRM();
      // Any nonzero invokeProcedure result counts as failure. TIMEOUT_MSEC bounds each procedure
      // call.
      if (NotResponding = ((uint)invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC, null)) != 0) return 0x01;

      // The older protocol version has no subunit-count query, so the device is enabled and given
      // exactly one subunit. Newer versions subscribe to alarms and then ask the device for its
      // subunits.
      if (AISGVersion == enumAISGVersion.enumAISG11)
      {
        if (NotResponding = ((uint)invokeProcedure(InvokeEnableDevice, TIMEOUT_MSEC, null)) != 0) return 0x01;
        Subunits = new List<TMASubunit>();
        // The single subunit is named after the last character of UniqueID; for example, a
        // UniqueID ending in "2" gives subunit "2". UniqueID must be non-empty or Substring
        // throws.
        Subunits.Add(new TMASubunit(UniqueID.Substring(UniqueID.Length - 1, 1)));
      }
      else
      {
        if (NotResponding = ((uint)invokeProcedure(InvokeAlarmSubscribe, TIMEOUT_MSEC, null)) != 0) return 0x01;
        // This step replaces Subunits with the count reported by the device, so it has to succeed
        // before any per-subunit call.
        if (NotResponding = ((uint)invokeProcedure(InvokeTMAGetNumberSubunits, TIMEOUT_MSEC, null)) != 0) return 0x01;
      }

      return 0x00;
    }

    /// <summary>
    /// Clears alarms on subunits 1 to Subunits.Count in order and stops at the first failure with
    /// 0x01, leaving later subunits untouched. With no subunits it returns 0x00 without sending
    /// anything.
    /// </summary>
    public int clearAllActiveAlarms()
    {
      for (int i = 0; i < Subunits.Count; i++) { if (NotResponding = ((uint)invokeProcedure(InvokeTMAClearActiveAlarms, TIMEOUT_MSEC, new List<object> { new tmaClearActiveAlarmsArgs(i + 1) })) != 0) return 0x01; }
      return 0x00;
    }

    /// <summary>
    /// Reads alarms the same way, so a failure partway leaves earlier subunits refreshed and later
    /// ones holding older values. For example, with Count 3 and a failure on subunit 2, subunit 1
    /// is updated and subunit 3 is not.
    /// </summary>
    public int getAllActiveAlarms()
    {
      for (int i = 0; i < Subunits.Count; i++) { if (NotResponding = ((uint)invokeProcedure(InvokeTMAGetActiveAlarms, TIMEOUT_MSEC, new List<object> { new tmaGetActiveAlarmsArgs(i + 1) })) != 0) return 0x01; }
      return 0x00;
    }
  }
}
