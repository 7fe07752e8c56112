/*
 * Drives a multi-antenna RET device over the AISG link. Each procedure method builds a request in
 * the shared AISGComm.msg_out buffer, sends it with a timeout argument of 500, then decodes
 * AISGComm.msg_in and updates this device's Subunits or flags. Every procedure runs the same frame
 * cycle: when not Busy it advances SeqNo modulo 8 and writes a new request, and when Busy it sends
 * a type 0x01 frame with no procedure data; a good reply advances AckNo and clears Busy. Callers
 * reach the procedures through cached InvokeProcedureDelegate properties, which connectToBus
 * passes to invokeProcedure. The antenna-count procedure must fill Subunits before any per-subunit
 * procedure indexes it by subunitNr - 1.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using InvokeProcedureDelegate = Swap_Configuration.AISG.Device.InvokeProcedureDelegate;

namespace Swap_Configuration.AISG
{
    /// <summary>
    /// Serializable device that keeps one MRETSubunit per antenna and exposes its AISG procedures
    /// as delegates. The standard procedures use the negotiated AISGVersion with endpoints 0x88,
    /// 0x84, 0x82 and 0x81. The vendor procedures always use endpoint 0x90 with AISG 2.0, and their
    /// requests start with the "AN" identifier bytes.
    /// </summary>
    [Serializable()]
    public class MRETDevice : Device
    {
        /// <summary>
        /// A list of subunits. Some devices may not have any subunits.
        /// </summary>
        private IList<MRETSubunit> _subunits;
        /// <summary>
        /// Per-antenna state. The per-subunit procedures read and write entry subunitNr - 1. If
        /// getNumberAntennas has not run, or the number is too large, the List indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public IList<MRETSubunit> Subunits
        {
            get { return _subunits; }
            set { _subunits = value; }
        }

        #region Device Procedures
        /// <summary>
        /// Cache for the delegate wrapping each private procedure. Each is created on the first
        /// read of its matching Invoke property and reused afterwards, so every read returns the
        /// same delegate instance.
        /// </summary>
        private InvokeProcedureDelegate _invokeGetcRETDeviceConfig = null;
        private InvokeProcedureDelegate _invokeEnableJamRetries = null;
        private InvokeProcedureDelegate _invokeGetNumberAntennas = null;
        private InvokeProcedureDelegate _invokeAntennaGetDeviceData = null;
        private InvokeProcedureDelegate _invokeAntennaGetTilt = null;
        private InvokeProcedureDelegate _invokeAntennaSetTilt = null;
        private InvokeProcedureDelegate _invokeAntennaFindPhysicalRange = null;
        private InvokeProcedureDelegate _invokeAntennaUnlockFactoryMode = null;
        private InvokeProcedureDelegate _invokeAntennaGetPhysicalPosition = null;
        private InvokeProcedureDelegate _invokeAntennaSetPhysicalPosition = null;
        #endregion

        /// <summary>
        /// Construct a RET device.
        /// </summary>
        public MRETDevice(string deviceID, byte address)
            : base(deviceID, address)
        {
            // The base constructor also receives deviceID and address; they are assigned again
            // here together with the device type.
            UniqueID = deviceID;
            Address = address;
            // Marks this object as the multi-RET kind. The copy constructor below does not set
            // this, so a copy keeps whatever the base constructor leaves.
            DeviceType = enumDeviceType.enumMRETDevice;
            // Starts with no subunits. The list stays empty until getNumberAntennas fills it
            // during connectToBus.
            Subunits = new List<MRETSubunit>();

            Subunits.Clear();
        }

        /// <summary>
        /// Copy constructor. It passes the source's ID and address to the base and deep-copies each
        /// subunit; it assigns nothing else itself.
        /// </summary>
        public MRETDevice(MRETDevice src_device)
            : base(src_device.UniqueID, src_device.Address)
        {
            Subunits = new List<MRETSubunit>();
            Subunits.Clear();
            foreach (MRETSubunit s in src_device.Subunits)
            {
                // MRETSubunit(Subunit) copies tilt and sensor positions, so the copy does not
                // share subunit objects with the source.
                Subunits.Add(new MRETSubunit(s));
            }
        }

        /// <summary>
        /// Return the cRET device configuration.
        /// </summary>
        private InvokeProcedure.enumRetVal _getcRETDeviceConfig(List<Object> args)
        {
            // "AN" is the identifier written into requests. Replies are accepted with either "AN"
            // or "CP" in their first two bytes.
            byte[] ANOther_identifier = Utils.stringToBytes("AN");
            byte[] CPOther_identifier = Utils.stringToBytes("CP");

            // A device marked Disconnected by an earlier type 15 frame gets fail_retcode at once,
            // and nothing is sent.
            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }
            if (!Busy)
            {
                // Sequence numbers are 3 bits wide: SeqNo 6 becomes 7, and 7 wraps to 0. The busy
                // check further down expects the device's ackNo to equal this value plus one,
                // modulo 8.
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = 0x00;
                // Vendor endpoint 0x90 at AISG 2.0, whatever AISGVersion was negotiated, followed
                // by the two "AN" octets and procedure code 0xA9. This request carries no further
                // parameters.
                AISGComm.aisgMsgOutAddEp(0x90, enumAISGVersion.enumAISG20);
                for (int i = 0; i < ANOther_identifier.Length; i++)
                {
                    AISGComm.aisgMsgOutAddOctet(ANOther_identifier[i], 0);
                }
                AISGComm.aisgMsgOutAddOctet(0xA9, 0);
            }
            else
            {
                // While Busy, no endpoint or octets are added and SeqNo is not advanced. The frame
                // goes out as type 0x01 with the same sequence number as the pending request.
                AISGComm.msg_out.frameType = 0x01;
            }

            // These header fields are filled for both the new request and the busy frame, so both
            // carry the current address, SeqNo and AckNo with pf set to 1.
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            // After the call returns, aisg_no_reply, messageGarbled and msg_in describe the
            // outcome. A missing or garbled reply skips all decoding and ends in invalid_response.
            AISGComm.SendMsgWithTimeOut(500);
            // Index of the return-code byte in the reply: bytes 0 and 1 hold the identifier and
            // byte 2 echoes the procedure code.
            int n = 3;
            if (!AISGComm.aisg_no_reply && !(AISGComm.messageGarbled))
            {

                if (AISGComm.msg_in.frameType == 0x00)
                {
                    // decodeMsgIn parses msg_in against this device. Its result goes through two
                    // checks: with 32 for a normal reply, and further down with 16 for the path
                    // that is logged as an alarm indication.
                    int index = AISGComm.decodeMsgIn(this);
                    if ((AISGComm.CheckErrorInDecodeMsgInResult(index, 32)))
                    {
                        // Accepting the reply advances AckNo modulo 8, clears Busy and restarts
                        // the poll stopwatch. This happens before the payload is validated, so a
                        // reply that is rejected later has still been acknowledged.
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        // More than four bytes guarantees that the return code at [3] and the band
                        // count at [4] can be read. A shorter payload, or one from another
                        // endpoint, returns invalid_response at once.
                        if ((AISGComm.msg_in.payload.Length > 4) && (AISGComm.msg_in.ep == 0x90))
                        {
                            // The reply must begin with "AN" or "CP" and echo 0xA9 at [2]. If it
                            // does not, control drops to the alarm check and then to
                            // invalid_response.
                            if ((((AISGComm.msg_in.payload[0] == ANOther_identifier[0]) &&
                                (AISGComm.msg_in.payload[1] == ANOther_identifier[1])) ||
                                ((AISGComm.msg_in.payload[0] == CPOther_identifier[0]) &&
                                (AISGComm.msg_in.payload[1] == CPOther_identifier[1]))) &&
                                (AISGComm.msg_in.payload[2] == ((byte)(0xA9))))
                                {
                                    if (AISGComm.msg_in.payload[n] == 0x00) // return value = 0
                                    {
                                        // The previous band list is discarded before parsing. A
                                        // reply that fails the length check right after this
                                        // leaves AntDriveConfigs empty.
                                        AntDriveConfigs.Clear();
                                        // Pre-increment moves n from 3 to 4, so the band count
                                        // comes from payload[4]. The records start at payload[5].
                                        int number_bands = AISGComm.msg_in.payload[++n];
                                        // Each band record takes 4 bytes: band number, one-byte
                                        // drive rod ID and two-byte array ID. For 2 bands the
                                        // payload needs at least 4 + 1 + 8 = 13 bytes, and the
                                        // loop reads up to payload[12].
                                        if (AISGComm.msg_in.payload.Length < n + 1 + number_bands * 4)
                                        {
                                            return InvokeProcedure.enumRetVal.invalid_response;
                                        }
                                        for (int i = 0; i < number_bands; i++)
                                        {
                                            AntDriveConfig antDriveConfig = new AntDriveConfig();
                                            // Every read pre-increments n, so the four reads of
                                            // one record use n+1 to n+4. For the first band these
                                            // are payload[5] to payload[8].
                                            antDriveConfig.Band_Num = AISGComm.msg_in.payload[++n];
                                            CSLog.Output.WriteLine("Band = " + antDriveConfig.Band_Num.ToString() + "\r\n");

                                            // The one-byte rod ID and the two-byte array ID are
                                            // turned into strings with Utils.bytesToString. The
                                            // bytes are not stored as numbers.
                                            byte[] id_bytes = new byte[1] { AISGComm.msg_in.payload[++n] };
                                            antDriveConfig.DriveRodID = Utils.bytesToString(id_bytes);
                                            CSLog.Output.WriteLine("Drive Rod ID = " + antDriveConfig.DriveRodID + "\r\n");

                                            id_bytes = new byte[2] { AISGComm.msg_in.payload[++n], AISGComm.msg_in.payload[++n] };
                                            antDriveConfig.Array_ID = Utils.bytesToString(id_bytes);
                                            CSLog.Output.WriteLine("Arrary ID = " + antDriveConfig.Array_ID + "\r\n");
                                           
                                            CSLog.Output.WriteLine(" \r\n");

                                            AntDriveConfigs.Add(antDriveConfig);
                                        }
                                        // Success means AntDriveConfigs holds exactly number_bands
                                        // entries, in the order they appear in the reply.
                                        return InvokeProcedure.enumRetVal.no_error;
                                    }
                                    else if (AISGComm.msg_in.payload[n] == 0x0B) // return index 11 - procedure error
                                    {
                                        // Return code 0x0B maps to fail_retcode. Any other nonzero
                                        // code falls through to the alarm check and then to
                                        // invalid_response.
                                        return InvokeProcedure.enumRetVal.fail_retcode;
                                    }
                                }
                        }
                        // not an anticipated response
                        else
                            return InvokeProcedure.enumRetVal.invalid_response;

                    }
                    // Reached when the normal-reply check fails or an accepted reply is not
                    // handled above. Busy is set, so the next call sends a type 0x01 frame instead
                    // of a new request.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(index, 16))
                    {
                        CSLog.Output.LogTest.Warning("device alarm indication");
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 0x01)
                {
                    // busy
                    if (((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo)
                    {
                        // A busy frame is accepted only if the device's ackNo equals SeqNo + 1
                        // modulo 8. With SeqNo 7 the device must report 0; any other value gives
                        // invalid_response.
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 15)
                {
                    // Disconnect 
                    Disconnected = true;
                    // Once Disconnected is set, this and the other vendor procedures return
                    // fail_retcode on later calls without sending anything.
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            // invalid response (no response is considered invalid)
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Lazily wraps _getcRETDeviceConfig in a delegate for invokeProcedure. The args list is
        /// not read by this procedure, so callers may pass null.
        /// </summary>
        public InvokeProcedureDelegate InvokeGetcRETDeviceConfig
        {
            get
            {
                if (_invokeGetcRETDeviceConfig == null)
                {
                    _invokeGetcRETDeviceConfig = new InvokeProcedureDelegate(_getcRETDeviceConfig);
                }
                return _invokeGetcRETDeviceConfig;
            }
        }

        /// <summary>
        /// Enable Jam retires args
        /// </summary>
        public class EnableJamRetriesArgs
        {
            /// <summary>
            /// Requested state. It is sent as octet 0x01 for true and 0x00 for false.
            /// </summary>
            public bool Enabled { get; set; }
            public EnableJamRetriesArgs(bool Enabled)
            {
                this.Enabled = Enabled;
            }
        }
        private InvokeProcedure.enumRetVal _enableJamRetries(List<Object> args)
        {
            // Expects the args object at index 0. A null or empty list, or an object of another
            // type, throws before anything is sent.
            EnableJamRetriesArgs enable_jam_retries_args = (EnableJamRetriesArgs)args[0];
            byte[] ANOther_identifier = Utils.stringToBytes("AN");
            byte[] CPOther_identifier = Utils.stringToBytes("CP");

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = 0x00;
                AISGComm.aisgMsgOutAddEp(0x90, enumAISGVersion.enumAISG20);
                for (int i = 0; i < ANOther_identifier.Length; i++)
                {
                    AISGComm.aisgMsgOutAddOctet(ANOther_identifier[i], 0);
                }
                // Procedure code 0xBB is followed by one state octet, so the request payload after
                // the endpoint is "AN", 0xBB and 0x01 or 0x00.
                AISGComm.aisgMsgOutAddOctet(0xBB, 0);
                if (enable_jam_retries_args.Enabled)
                {
                    AISGComm.aisgMsgOutAddOctet(0x01, 0);
                }
                else
                {
                    AISGComm.aisgMsgOutAddOctet(0x00, 0);
                }
            }
            else
            {
                AISGComm.msg_out.frameType = 0x01;
            }

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            AISGComm.SendMsgWithTimeOut(500);
            int n = 3;
            if (!AISGComm.aisg_no_reply && !(AISGComm.messageGarbled))
            {

                if (AISGComm.msg_in.frameType == 0x00)
                {
                    int index = AISGComm.decodeMsgIn(this);
                    if ((AISGComm.CheckErrorInDecodeMsgInResult(index, 32)))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        // Four bytes are enough here because only the identifier, the echoed code
                        // at [2] and the return code at [3] are read.
                        if ((AISGComm.msg_in.payload.Length > 3) && (AISGComm.msg_in.ep == 0x90))
                        {
                            if ((((AISGComm.msg_in.payload[0] == ANOther_identifier[0]) &&
                                (AISGComm.msg_in.payload[1] == ANOther_identifier[1])) ||
                                ((AISGComm.msg_in.payload[0] == CPOther_identifier[0]) &&
                                (AISGComm.msg_in.payload[1] == CPOther_identifier[1]))) &&
                                (AISGComm.msg_in.payload[2] == ((byte)(0xBB))))
                            {
                                if (AISGComm.msg_in.payload[n] == 0x00) // return value = 0
                                {
                                    // On success the device is marked as supporting the feature,
                                    // and JamRetriesEnabled takes the requested value, not a value
                                    // read back from the device.
                                    SupportJamRetries = true;
                                    JamRetriesEnabled = enable_jam_retries_args.Enabled;
                                    if (JamRetriesEnabled)
                                    {
                                        CSLog.Output.WriteLine("Jam Retires Enabled on device " + UniqueID);
                                    }
                                    else
                                    {
                                        CSLog.Output.WriteLine("Jam Retires Disabled on device " + UniqueID);
                                    }
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[n] == 0x0B) // return index 11 - procedure error
                                {
                                    // doesn't support this device
                                    SupportJamRetries = false;
                                    // Return code 0x0B is still reported as no_error, but it
                                    // records that the feature is unsupported. Callers must read
                                    // SupportJamRetries to tell the two outcomes apart.
                                    JamRetriesEnabled = false;
                                    CSLog.Output.WriteLine("Jam Retires is not supported on device " + UniqueID);
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                            }
                        }
                        // not an anticipated response
                        else
                            return InvokeProcedure.enumRetVal.invalid_response;

                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(index, 16))
                    {
                        CSLog.Output.LogTest.Warning("device alarm indication");
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 0x01)
                {
                    // busy
                    if (((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 15)
                {
                    // Disconnect 
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            // invalid response (no response is considered invalid)
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        public InvokeProcedureDelegate InvokeEnableJamRetries
        {
            get
            {
                if (_invokeEnableJamRetries == null)
                {
                    _invokeEnableJamRetries = new InvokeProcedureDelegate(_enableJamRetries);
                }
                return _invokeEnableJamRetries;
            }
        }

        /// <summary>
        /// Retrieve the number of antennas.
        /// </summary>
        private InvokeProcedure.enumRetVal getNumberAntennas(List<Object> args)
        {
            // Unlike the vendor procedures, this one reports disconnected, not fail_retcode, when
            // the device is already marked Disconnected.
            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.disconnected;
            }

            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = 0x00;
                // Standard endpoint 0x88 uses the negotiated AISGVersion and carries no
                // parameters.
                AISGComm.aisgMsgOutAddEp(0x88, AISGVersion);
            }
            else
            {
                AISGComm.msg_out.frameType = 0x01;
            }

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            AISGComm.SendMsgWithTimeOut(500);

            if (!AISGComm.aisg_no_reply && !(AISGComm.messageGarbled))
            {

                if (AISGComm.msg_in.frameType == 0x00)
                {
                    int index = AISGComm.decodeMsgIn(this);
                    if ((AISGComm.CheckErrorInDecodeMsgInResult(index, 32)))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        // In this reply the return code is payload[0] and the antenna count is
                        // payload[1]; there is no identifier prefix.
                        if (AISGComm.msg_in.payload.Length > 0)
                            if (AISGComm.msg_in.payload[0] == 0x00)
                            {
                                // A success code without the count byte is rejected before
                                // Subunits is touched, so the existing list survives.
                                if (AISGComm.msg_in.payload.Length < 2)
                                {
                                    return InvokeProcedure.enumRetVal.invalid_response;
                                }
                                // The list is rebuilt from scratch and names its entries "t1" to
                                // "tN". A count of 3 yields t1, t2 and t3, which match subunitNr 1
                                // to 3 and indexes 0 to 2.
                                Subunits.Clear();
                                if (AISGComm.msg_in.payload[1] == 0x00)
                                {
                                    // No ret
                                    Subunits.Add(new MRETSubunit("t1"));
                                }
                                else
                                {
                                    // The count is a single byte, so at most 255 subunits are
                                    // created. A reported count of zero is handled above and still
                                    // creates t1, so subunit 1 always exists after success.
                                    for (int ret = 0; ret < AISGComm.msg_in.payload[1]; ret++)
                                    {
                                        Subunits.Add(new MRETSubunit("t" + (ret + 1).ToString()));
                                    }
                                }
                                return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload[0] == 11)
                            {
                                // 11 here is the same 0x0B procedure-error code that the other
                                // procedures test.
                                return InvokeProcedure.enumRetVal.fail_retcode;
                            }
                    }
                    // This path sets Busy without logging a warning. The procedure has no frame
                    // type 15 branch, so a disconnect frame here ends as invalid_response and
                    // leaves Disconnected unchanged.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(index, 16))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 0x01)
                {
                    // busy
                    if (((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
            }
            // invalid response (no response is considered invalid)
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Lazily cached delegate. connectToBus invokes it with null args, which is accepted
        /// because this procedure never reads args.
        /// </summary>
        public InvokeProcedureDelegate InvokeGetNumberAntennas
        {
            get
            {
                if (_invokeGetNumberAntennas == null)
                {
                    _invokeGetNumberAntennas = new InvokeProcedureDelegate(getNumberAntennas);
                }
                return _invokeGetNumberAntennas;
            }
        }

        /// <summary>
        /// Get value fields.
        /// </summary>
        public class antennaGetDeviceDataArgs
        {
            /// <summary>
            /// One-based antenna number. It is sent as a byte, compared with the reply's first
            /// byte, and used as index subunitNr - 1 into Subunits.
            /// </summary>
            public int subunitNr { get; set; }
            /// <summary>
            /// Field to read. It is sent as a byte and also selects the expected value length for
            /// validation.
            /// </summary>
            public Fields.enumFieldNo fieldNo { get; set; }

            public antennaGetDeviceDataArgs(int subunitNr, Fields.enumFieldNo fieldNo)
            {
                this.subunitNr = subunitNr;
                this.fieldNo = fieldNo;
            }
        }
        private InvokeProcedure.enumRetVal antennaGetDeviceData(List<Object> args)
        {
            antennaGetDeviceDataArgs antennaGetDeviceData_args = (antennaGetDeviceDataArgs)args[0];

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.disconnected;
            }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = 0x00;
                // Endpoint 0x84 carries two octets: subunit number and field number. The byte
                // casts keep only the low 8 bits, so 257 would go out as 1.
                AISGComm.aisgMsgOutAddEp(0x84, AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)antennaGetDeviceData_args.subunitNr, 0);
                AISGComm.aisgMsgOutAddOctet((byte)antennaGetDeviceData_args.fieldNo, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 0x01;
            }

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            AISGComm.SendMsgWithTimeOut(500);

            if (!AISGComm.aisg_no_reply && !(AISGComm.messageGarbled))
            {
                if (AISGComm.msg_in.frameType == 0x00)
                {
                    int index = AISGComm.decodeMsgIn(this);
                    if ((AISGComm.CheckErrorInDecodeMsgInResult(index, 32)))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        // The reply must echo the requested subunit at [0] and hold a return code
                        // at [1]; the field value starts at [2].
                        if (AISGComm.msg_in.payload.Length > 1)
                            if (AISGComm.msg_in.payload[0] == antennaGetDeviceData_args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0x00)
                                {
                                    if (AISGComm.msg_in.payload.Length > 2)
                                    {
                                        // subunitNr 1 maps to Subunits[0]. If that subunit has no
                                        // Fields entry for this field number yet, one is created
                                        // and appended so that the value has somewhere to go.
                                        Fields fld = Subunits[antennaGetDeviceData_args.subunitNr - 1].getField((Fields.enumFieldNo)antennaGetDeviceData_args.fieldNo);
                                        if(fld == null)
                                        {
                                            fld = new Fields();
                                            fld.FieldNo = antennaGetDeviceData_args.fieldNo;
                                            Subunits[antennaGetDeviceData_args.subunitNr - 1].fields.Add(fld);
                                        }
                                        // The raw value, which is every byte from index 2 on, is
                                        // copied before its length is checked. A reply of the
                                        // wrong length still leaves its bytes in the field while
                                        // the procedure falls through to invalid_response.
                                        fld.CopyRawValue(AISGComm.msg_in.payload, 2, AISGComm.msg_in.payload.Length - 2);
                                        // Special case: an ASCII field that reads as null and
                                        // arrives as a single value byte is accepted when
                                        // ThreeGPPRelease is between Release_6 and Release_10
                                        // inclusive.
                                        if ((fld.IsFieldValueNull()) && (fld.IsASCIIField()) && ((int)ThreeGPPRelease >= (int)enum3GPPRelease.Release_6) && ((int)ThreeGPPRelease <= (int)enum3GPPRelease.Release_10) && ((AISGComm.msg_in.payload.Length == 3)))
                                        {
                                            return InvokeProcedure.enumRetVal.no_error;
                                        }
                                        else if (AISGComm.msg_in.payload.Length == (Fields.getFieldLength(antennaGetDeviceData_args.fieldNo, enumAISGVersion.enumAISG20) + 2))
                                        {
                                            // Otherwise the payload must be exactly the field's
                                            // AISG 2.0 length plus 2 header bytes. A 2-byte field
                                            // needs a 4-byte payload.
                                            return InvokeProcedure.enumRetVal.no_error;
                                        }
                                    }
                                }
                                else if (AISGComm.msg_in.payload[1] == 0x0B) // procedure error
                                {
                                    // A 0x0B return code fails the call. Any other nonzero code
                                    // falls through to the alarm check and then to
                                    // invalid_response.
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(index, 16))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 0x01)
                {
                    // busy
                    if (((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 15)
                {
                    // Disconnect 
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }

            }
            // invalid response (no response is considered invalid)
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Lazily cached delegate. Callers pass an antennaGetDeviceDataArgs as the first element of
        /// args.
        /// </summary>
        public InvokeProcedureDelegate InvokeAntennaGetDeviceData
        {
            get
            {
                if (_invokeAntennaGetDeviceData == null)
                {
                    _invokeAntennaGetDeviceData = new InvokeProcedureDelegate(antennaGetDeviceData);
                }
                return _invokeAntennaGetDeviceData;
            }
        }

        /// <summary>
        /// Get the current tilt setting.
        /// </summary>
        private InvokeProcedure.enumRetVal antennaGetTilt(List<Object> args)
        {
            // antennaGetTiltArgs is declared after this method and supplies only the subunit
            // number.
            antennaGetTiltArgs antennaGetTilt_args = (antennaGetTiltArgs)args[0];

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = 0x00;
                // Endpoint 0x82 carries one octet, the subunit number, truncated to its low 8
                // bits.
                AISGComm.aisgMsgOutAddEp(0x82, AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)antennaGetTilt_args.subunitNr, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 0x01;
            }

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(500);

            if (!AISGComm.aisg_no_reply && !(AISGComm.messageGarbled))
            {
                if (AISGComm.msg_in.frameType == 0x00)
                {
                    int index = AISGComm.decodeMsgIn(this);
                    if ((AISGComm.CheckErrorInDecodeMsgInResult(index, 32)))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        if (AISGComm.msg_in.payload.Length > 1)
                            if (AISGComm.msg_in.payload[0] == antennaGetTilt_args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0x00)
                                {
                                    // Worked example: bytes 0x2C and 0x01 give 0x2C | (0x01 << 8)
                                    // = 300. The value is signed 16-bit, so bytes 0xF6 and 0xFF
                                    // give -10.
                                    if (AISGComm.msg_in.payload.Length == 4)
                                    {
                                        // The tilt is stored on subunit subunitNr - 1. A payload
                                        // of any length other than 4 skips the store and drops to
                                        // the alarm check and then to invalid_response.
                                        Subunits[antennaGetTilt_args.subunitNr - 1].TiltValue =
                                            (short)(AISGComm.msg_in.payload[2] | (AISGComm.msg_in.payload[3] << 8));
                                        return InvokeProcedure.enumRetVal.no_error;
                                    }
                                }
                                else if (AISGComm.msg_in.payload[1] == 0x0B) // return index 11 - procedure error
                                {
                                    // A 0x0B code fails without touching TiltValue, so the subunit
                                    // keeps its previous reading.
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(index, 16))
                    {
                        CSLog.Output.LogTest.Warning("device alarm indication");
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 0x01)
                {
                    // busy
                    if (((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 15)
                {
                    // Disconnect 
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            // invalid response (no response is considered invalid)
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Argument holder for antennaGetTilt, passed as args[0].
        /// </summary>
        public class antennaGetTiltArgs
        {
            public int subunitNr { get; set; }

            public antennaGetTiltArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }
        /// <summary>
        /// Lazily cached delegate for reading the tilt into MRETSubunit.TiltValue.
        /// </summary>
        public InvokeProcedureDelegate InvokeAntennaGetTilt
        {
            get
            {
                if (_invokeAntennaGetTilt == null)
                {
                    _invokeAntennaGetTilt = new InvokeProcedureDelegate(antennaGetTilt);
                }
                return _invokeAntennaGetTilt;
            }
        }

        /// <summary>
        /// Set the current tilt setting.
        /// </summary>
        private InvokeProcedure.enumRetVal antennaSetTilt(List<Object> args)
        {
            // Expects an antennaSetTiltArgs at args[0]. Its NewTilt is an int, but only its low 16
            // bits are sent.
            antennaSetTiltArgs antennaSetTilt_args = (antennaSetTiltArgs)args[0];

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = 0x00;
                // Endpoint 0x81 carries the subunit byte and then the tilt low byte first. A tilt
                // of -25 (0xFFE7 in 16 bits) goes out as 0xE7 then 0xFF.
                AISGComm.aisgMsgOutAddEp(0x81, AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)antennaSetTilt_args.subunitNr, 0);
                AISGComm.aisgMsgOutAddOctet((byte)(antennaSetTilt_args.NewTilt & 0xFF), 0);
                AISGComm.aisgMsgOutAddOctet((byte)((antennaSetTilt_args.NewTilt >> 8) & 0xFF), 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 0x01;
            }

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(500);

            if (!AISGComm.aisg_no_reply && !(AISGComm.messageGarbled))
            {
                if (AISGComm.msg_in.frameType == 0x00)
                {
                    int index = AISGComm.decodeMsgIn(this);
                    if ((AISGComm.CheckErrorInDecodeMsgInResult(index, 32)))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        if (AISGComm.msg_in.payload.Length > 1)
                            if (AISGComm.msg_in.payload[0] == antennaSetTilt_args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0x00)
                                {
                                    // Success only confirms that the device accepted the command.
                                    // TiltValue is not updated here, so antennaGetTilt must run
                                    // again to refresh it.
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[1] == 0x0B) // return index 11 - procedure error
                                {
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(index, 16))
                    {
                        CSLog.Output.LogTest.Warning("device alarm indication");
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 0x01)
                {
                    // busy
                    if (((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 15)
                {
                    // Disconnect 
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            // invalid response (no response is considered invalid)
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Argument holder for antennaSetTilt, passed as args[0].
        /// </summary>
        public class antennaSetTiltArgs
        {
            public int subunitNr { get; set; }
            /// <summary>
            /// Signed tilt value. Anything outside the 16-bit range loses its upper bits when it is
            /// split into two octets.
            /// </summary>
            public int NewTilt { get; set; }

            public antennaSetTiltArgs(int subunitNr, int NewTilt)
            {
                this.subunitNr = subunitNr;
                this.NewTilt = NewTilt;
            }
        }
        /// <summary>
        /// Lazily cached delegate for the set-tilt procedure.
        /// </summary>
        public InvokeProcedureDelegate InvokeAntennaSetTilt
        {
            get
            {
                if (_invokeAntennaSetTilt == null)
                {
                    _invokeAntennaSetTilt = new InvokeProcedureDelegate(antennaSetTilt);
                }
                return _invokeAntennaSetTilt;
            }
        }
        /// <summary>
        /// Little-endian assembly of a byte array: byte i is shifted left by 8*i and added. The
        /// bytes 0xE8 and 0x03 give 232 + 768 = 1000. Any exception is logged and the partial sum
        /// is returned; a null array therefore yields 0.
        /// </summary>
        private Int64 ConvertBytesToInt(Byte[] byteArr)
        {
            Int64 temp = 0;
            // little endian
            try
            {
                for (int i = 0; i < byteArr.Length; ++i)
                {
                    temp += (Int64)(byteArr[i] << (i * 8));
                }
            }
            catch (Exception e)
            {
                CSLog.Output.WriteLine(e.Message);
                
            }
            return temp;
        }

        /// <summary>
        /// Arguments for antennaFindPhysicalRange, passed as args[0]. Retry counts replies that
        /// never arrived across repeated invocations with the same object.
        /// </summary>
        public class antennaFindPhysicalRangeArgs
        {
            public int subunitNr { get; set; }
            public int MotoNum { get; set; }
            public int Retry { get; set; }
            /// <summary>
            /// Retry is taken by ref but only read, so the constructor copies its value. Later
            /// increments change this object's property, not the caller's variable.
            /// </summary>
            public antennaFindPhysicalRangeArgs(int subunitNr, int MotoNum, ref int Retry)
            {
                this.subunitNr = subunitNr;
                this.MotoNum = MotoNum;
                this.Retry = Retry;
            }
        }

        private InvokeProcedure.enumRetVal antennaFindPhysicalRange(List<Object> args)
        {
            // The Retry counter lives in this args object. Reusing the same object carries the
            // count from one call to the next.
            antennaFindPhysicalRangeArgs findPhysicalRange = (antennaFindPhysicalRangeArgs)args[0];
            byte[] ANOther_identifier = Utils.stringToBytes("AN");
            byte[] CPOther_identifier = Utils.stringToBytes("CP");

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = 0x00;
                // Vendor request with code 0xD5 followed by the motor number byte. The subunit
                // number is not sent; it only chooses where the result is stored.
                AISGComm.aisgMsgOutAddEp(0x90, enumAISGVersion.enumAISG20);
                for (int i = 0; i < ANOther_identifier.Length; i++)
                {
                    AISGComm.aisgMsgOutAddOctet(ANOther_identifier[i], 0);
                }
                AISGComm.aisgMsgOutAddOctet(0xD5, 0);
                AISGComm.aisgMsgOutAddOctet((byte)findPhysicalRange.MotoNum, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 0x01;
            }

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            AISGComm.SendMsgWithTimeOut(500);
            if (!AISGComm.aisg_no_reply && !(AISGComm.messageGarbled))
            {
                if (AISGComm.msg_in.frameType == 0x00)
                {
                    int index = AISGComm.decodeMsgIn(this);
                    if ((AISGComm.CheckErrorInDecodeMsgInResult(index, 32)))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        // This reply places its return code at [4], one byte later than the
                        // cRET-config and jam-retries replies, so more than four bytes are
                        // required.
                        if ((AISGComm.msg_in.payload.Length > 4) && (AISGComm.msg_in.ep == 0x90))
                        {
                            if ((((AISGComm.msg_in.payload[0] == ANOther_identifier[0]) &&
                                (AISGComm.msg_in.payload[1] == ANOther_identifier[1])) ||
                                ((AISGComm.msg_in.payload[0] == CPOther_identifier[0]) &&
                                (AISGComm.msg_in.payload[1] == CPOther_identifier[1]))) &&
                                (AISGComm.msg_in.payload[2] == ((byte)(0xD5))))
                            {
                                if (AISGComm.msg_in.payload[4] == 0x00) // return value = 0
                                {
                                    // Success needs 9 bytes: return code at [4], retracted limit
                                    // at [5..6] and extended limit at [7..8], each little-endian.
                                    if (AISGComm.msg_in.payload.Length < 9)
                                    {
                                        return InvokeProcedure.enumRetVal.invalid_response;
                                    }
                                    byte[] id_bytes = new byte[2] { AISGComm.msg_in.payload[5], AISGComm.msg_in.payload[6] };
                                    // Bytes 0x10 and 0x00 at [5..6] store 16 as the retracted
                                    // limit of subunit subunitNr - 1.
                                    Subunits[findPhysicalRange.subunitNr-1].MaxRetractedSensorPosition = Convert.ToInt32(ConvertBytesToInt(id_bytes));

                                    id_bytes = new byte[2] { AISGComm.msg_in.payload[7], AISGComm.msg_in.payload[8] };
                                    Subunits[findPhysicalRange.subunitNr - 1].MaxExtendedSensorPosition = Convert.ToInt32(ConvertBytesToInt(id_bytes));
                                    // Both limits are written before returning, so a successful
                                    // call always updates the pair together.
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[4] == 0x0B) // procedure error
                                {
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                        // not an anticipated response
                        else
                            return InvokeProcedure.enumRetVal.invalid_response;
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(index, 16))
                    {
                        CSLog.Output.LogTest.Warning("device alarm indication");
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 0x01)
                {
                    // busy
                    if (((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 15)
                {
                    // Disconnect 
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            // When nothing was received, the first three such outcomes are turned into busy with
            // Busy set, so the next invocation sends a type 0x01 frame instead of a new request.
            // Retry goes 0→1→2→3; the fourth missing reply returns invalid_response.
            if (AISGComm.aisg_no_reply)
            {
                if (findPhysicalRange.Retry < 3)
                {
                    findPhysicalRange.Retry++;
                    Busy = true;
                    return InvokeProcedure.enumRetVal.busy;
                }
            }
            // invalid response (no response is considered invalid)
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Lazily cached delegate. Its result depends on the Retry counter kept in the args object
        /// passed in.
        /// </summary>
        public InvokeProcedureDelegate InvokeAntennaFindPhysicalRange
        {
            get
            {
                if (_invokeAntennaFindPhysicalRange == null)
                {
                    _invokeAntennaFindPhysicalRange = new InvokeProcedureDelegate(antennaFindPhysicalRange);
                }
                return _invokeAntennaFindPhysicalRange;
            }
        }

        /// <summary>
        /// Vendor procedure 0xD5's neighbour in form but with code 0x40 and no parameters; it
        /// ignores args.
        /// </summary>
        private InvokeProcedure.enumRetVal antennaUnlockFactoryMode(List<Object> args)
        {
             byte[] ANOther_identifier = Utils.stringToBytes("AN");
             byte[] CPOther_identifier = Utils.stringToBytes("CP");

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = 0x00;
                AISGComm.aisgMsgOutAddEp(0x90, enumAISGVersion.enumAISG20);
                for (int i = 0; i < ANOther_identifier.Length; i++)
                {
                    AISGComm.aisgMsgOutAddOctet(ANOther_identifier[i], 0);
                }
                // The request is only "AN" and code 0x40, with no subunit or motor byte.
                AISGComm.aisgMsgOutAddOctet(0x40, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 0x01;
            }

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            AISGComm.SendMsgWithTimeOut(500);

            if (!AISGComm.aisg_no_reply && !(AISGComm.messageGarbled))
            {
                if (AISGComm.msg_in.frameType == 0x00)
                {
                    int index = AISGComm.decodeMsgIn(this);
                    if ((AISGComm.CheckErrorInDecodeMsgInResult(index, 32)))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        // This check does not test the endpoint, and reads the return code at [3].
                        // More than three bytes with a matching identifier and echoed 0x40 are
                        // required.
                        if ((AISGComm.msg_in.payload.Length > 3) &&
                            (((AISGComm.msg_in.payload[0] == ANOther_identifier[0]) &&
                            (AISGComm.msg_in.payload[1] == ANOther_identifier[1])) ||
                            ((AISGComm.msg_in.payload[0] == CPOther_identifier[0]) &&
                            (AISGComm.msg_in.payload[1] == CPOther_identifier[1]))) &&
                            (AISGComm.msg_in.payload[2] == ((byte)(0x40))))
                        {
                            if (AISGComm.msg_in.payload[3] == 0x00) // return value = 0
                            {
                                // Success changes no state in this object; the device alone holds
                                // the effect.
                                return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload[3] == 0x0B) // procedure error
                            {
                                return InvokeProcedure.enumRetVal.fail_retcode;
                            }
                        }
                        // not an anticipated response
                        else
                            return InvokeProcedure.enumRetVal.invalid_response;
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(index, 16))
                    {
                        CSLog.Output.LogTest.Warning("device alarm indication");
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 0x01)
                {
                    // busy
                    if (((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 15)
                {
                    // Disconnect 
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            // invalid response (no response is considered invalid)
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Lazily cached delegate for the 0x40 vendor procedure. connectToBus invokes
        /// InvokeUnlockFactoryMode, not this property.
        /// </summary>
        public InvokeProcedureDelegate InvokeAntennaUnlockFactoryMode
        {
            get
            {
                if (_invokeAntennaUnlockFactoryMode == null)
                {
                    _invokeAntennaUnlockFactoryMode = new InvokeProcedureDelegate(antennaUnlockFactoryMode);
                }
                return _invokeAntennaUnlockFactoryMode;
            }
        }

        /// <summary>
        /// Arguments for antennaGetPhysicalPosition, passed as args[0]. The motor number is sent
        /// and the subunit number chooses where the reading is stored.
        /// </summary>
        public class antennaGetPhysicalPositionArgs
        {
            public int subunitNr { get; set; }
            public int MotoNum { get; set; }
            public antennaGetPhysicalPositionArgs(int subunitNr, int MotoNum)
            {
                this.subunitNr = subunitNr;
                this.MotoNum = MotoNum;
            }
        }

        private InvokeProcedure.enumRetVal antennaGetPhysicalPosition(List<Object> args)
        {
            antennaGetPhysicalPositionArgs getPhysicalPosition = (antennaGetPhysicalPositionArgs)args[0];
            byte[] ANOther_identifier = Utils.stringToBytes("AN");
            byte[] CPOther_identifier = Utils.stringToBytes("CP");

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = 0x00;
                AISGComm.aisgMsgOutAddEp(0x90, enumAISGVersion.enumAISG20);
                for (int i = 0; i < ANOther_identifier.Length; i++)
                {
                    AISGComm.aisgMsgOutAddOctet(ANOther_identifier[i], 0);
                }
                // Code 0xD3 followed by the motor number byte, truncated to 8 bits.
                AISGComm.aisgMsgOutAddOctet(0xD3, 0);
                AISGComm.aisgMsgOutAddOctet((byte)getPhysicalPosition.MotoNum, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 0x01;
            }

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            AISGComm.SendMsgWithTimeOut(500);
            if (!AISGComm.aisg_no_reply && !(AISGComm.messageGarbled))
            {
                if (AISGComm.msg_in.frameType == 0x00)
                {
                    int index = AISGComm.decodeMsgIn(this);
                    if ((AISGComm.CheckErrorInDecodeMsgInResult(index, 32)))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        if ((AISGComm.msg_in.payload.Length > 4) && (AISGComm.msg_in.ep == 0x90))
                        {
                            if ((((AISGComm.msg_in.payload[0] == ANOther_identifier[0]) &&
                                (AISGComm.msg_in.payload[1] == ANOther_identifier[1])) ||
                                ((AISGComm.msg_in.payload[0] == CPOther_identifier[0]) &&
                                (AISGComm.msg_in.payload[1] == CPOther_identifier[1]))) &&
                                (AISGComm.msg_in.payload[2] == ((byte)(0xD3))))
                            {
                            if (AISGComm.msg_in.payload[4] == 0x00) // return value = 0
                            {
                                // Success needs 7 bytes: return code at [4] and the position
                                // little-endian at [5..6]. The bytes 0x34 and 0x12 store 4660.
                                if (AISGComm.msg_in.payload.Length < 7)
                                {
                                    return InvokeProcedure.enumRetVal.invalid_response;
                                }
                                byte[] id_bytes = new byte[2] { AISGComm.msg_in.payload[5], AISGComm.msg_in.payload[6] };
                                // The reading goes to subunit subunitNr - 1. Both bytes are
                                // unsigned, so the stored value lies between 0 and 65535.
                                Subunits[getPhysicalPosition.subunitNr - 1].CurrentSensorPosition = Convert.ToInt32(ConvertBytesToInt(id_bytes));
                                return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload[4] == 0x0B) // procedure error
                                {
                                // A 0x0B code fails and leaves CurrentSensorPosition unchanged.
                                return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                        // not an anticipated response
                        else
                            return InvokeProcedure.enumRetVal.invalid_response;
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(index, 16))
                    {
                        CSLog.Output.LogTest.Warning("device alarm indication");
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 0x01)
                {
                    // busy
                    if (((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 15)
                {
                    // Disconnect 
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            // invalid response (no response is considered invalid)
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Lazily cached delegate for reading the sensor position.
        /// </summary>
        public InvokeProcedureDelegate InvokeAntennaGetPhysicalPosition
        {
            get
            {
                if (_invokeAntennaGetPhysicalPosition == null)
                {
                    _invokeAntennaGetPhysicalPosition = new InvokeProcedureDelegate(antennaGetPhysicalPosition);
                }
                return _invokeAntennaGetPhysicalPosition;
            }
        }

        /// <summary>
        /// Arguments for antennaSetPhysicalPosition, passed as args[0]. The subunit number is not
        /// sent and is not used by that procedure.
        /// </summary>
        public class antennaSetPhysicalPositionArgs
        {
            public int subunitNr { get; set; }
            public int MotoNum { get; set; }
            /// <summary>
            /// Target position. Only its low 16 bits are sent.
            /// </summary>
            public int NewPosition { get; set; }
            public antennaSetPhysicalPositionArgs(int subunitNr, int MotoNum, int NewPosition)
            {
                this.subunitNr = subunitNr;
                this.MotoNum = MotoNum;
                this.NewPosition = NewPosition;
            }
        }

        private InvokeProcedure.enumRetVal antennaSetPhysicalPosition(List<Object> args)
        {
            antennaSetPhysicalPositionArgs setPhysicalPosition = (antennaSetPhysicalPositionArgs)args[0];
            byte[] ANOther_identifier = Utils.stringToBytes("AN");
            byte[] CPOther_identifier = Utils.stringToBytes("CP");

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = 0x00;
                AISGComm.aisgMsgOutAddEp(0x90, enumAISGVersion.enumAISG20);
                for (int i = 0; i < ANOther_identifier.Length; i++)
                {
                    AISGComm.aisgMsgOutAddOctet(ANOther_identifier[i], 0);
                }
                // Code 0xD4, then the motor byte, then the position low byte first. A position of
                // 4660 (0x1234) goes out as 0x34 and 0x12.
                AISGComm.aisgMsgOutAddOctet(0xD4, 0);
                AISGComm.aisgMsgOutAddOctet((byte)setPhysicalPosition.MotoNum, 0);
                AISGComm.aisgMsgOutAddOctet((byte)((setPhysicalPosition.NewPosition) & 0xFF), 0);
                AISGComm.aisgMsgOutAddOctet((byte)(((setPhysicalPosition.NewPosition) >> 8) & 0xFF), 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 0x01;
            }

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            AISGComm.SendMsgWithTimeOut(500);
            if (!AISGComm.aisg_no_reply && !(AISGComm.messageGarbled))
            {
                if (AISGComm.msg_in.frameType == 0x00)
                {
                    int index = AISGComm.decodeMsgIn(this);
                    if ((AISGComm.CheckErrorInDecodeMsgInResult(index, 32)))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        if ((AISGComm.msg_in.payload.Length > 4) && (AISGComm.msg_in.ep == 0x90))
                        {
                            if ((((AISGComm.msg_in.payload[0] == ANOther_identifier[0]) &&
                                (AISGComm.msg_in.payload[1] == ANOther_identifier[1])) ||
                                ((AISGComm.msg_in.payload[0] == CPOther_identifier[0]) &&
                                (AISGComm.msg_in.payload[1] == CPOther_identifier[1]))) &&
                                (AISGComm.msg_in.payload[2] == ((byte)(0xD4))))
                            {
                                // As with the other 0xD3 to 0xD5 replies, the return code is at
                                // [4]. Success does not update CurrentSensorPosition;
                                // antennaGetPhysicalPosition must run again to read it back.
                                if (AISGComm.msg_in.payload[4] == 0x00) // return value = 0
                                {
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[4] == 0x0B) // procedure error
                                {
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                        // not an anticipated response
                        else
                            return InvokeProcedure.enumRetVal.invalid_response;
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(index, 16))
                    {
                        CSLog.Output.LogTest.Warning("device alarm indication");
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 0x01)
                {
                    // busy
                    if (((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 15)
                {
                    // Disconnect 
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            // invalid response (no response is considered invalid)
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Lazily cached delegate for the set-position procedure.
        /// </summary>
        public InvokeProcedureDelegate InvokeAntennaSetPhysicalPosition
        {
            get
            {
                if (_invokeAntennaSetPhysicalPosition == null)
                {
                    _invokeAntennaSetPhysicalPosition = new InvokeProcedureDelegate(antennaSetPhysicalPosition);
                }
                return _invokeAntennaSetPhysicalPosition;
            }
        }

        /// <summary>
        /// Brings the device onto the bus in a fixed order: address assignment, 3GPP release
        /// negotiation, SNRM, then the capabilities query. Each mandatory step that fails sets
        /// NotResponding and returns 1 at once; 0 means every mandatory step passed.
        /// </summary>
        public override int connectToBus()
        {
            // assign address
            NotResponding = (assignAddress() != 0) ? true : false;
            // A nonzero assignAddress result stops the sequence before any procedure is invoked.
            if (NotResponding) return 1;

            // Release_6 is offered here and the result is not checked. The negotiated
            // ThreeGPPRelease later affects how antennaGetDeviceData validates null ASCII fields.
            Negotiate3GPPRelease(enum3GPPRelease.Release_6);

            // SNRM
            SNRM();

            // DeviceCapabilities_1
            NotResponding = ((uint)invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC, null) != 0) ? true : false;
            // Any nonzero result from invokeProcedure, including busy or invalid_response, counts
            // as not responding.
            if (NotResponding) return 1;

            // The alarm subscription and antenna count run only for AISG 2.0. With any other
            // version Subunits stays as it was, which is empty for a device built with the ID and
            // address constructor.
            if (AISGVersion == enumAISGVersion.enumAISG20)
            {
                // Alarm subscribe
                NotResponding = ((uint)invokeProcedure(InvokeAlarmSubscribe, TIMEOUT_MSEC, null) != 0) ? true : false;
                if (NotResponding) return 1;

                // This step fills Subunits with t1 to tN. It must succeed before the tilt, field
                // and sensor procedures can index subunits.
                NotResponding = ((uint)invokeProcedure(InvokeGetNumberAntennas, TIMEOUT_MSEC, null) != 0) ? true : false;
                if (NotResponding) return 1;

                // The product number is upper-cased before the search, so any casing of "COMMRET"
                // matches. The unlock result is ignored, so a failed unlock still lets the method
                // return 0.
                if (ProdNr.ToUpper().Contains("COMMRET"))// Supporting factory mode
                    invokeProcedure(InvokeUnlockFactoryMode, TIMEOUT_MSEC, null);
            }
            return 0;
        }

        /// <summary>
        /// Per-antenna state for this device. It adds the tilt and the three sensor positions to
        /// the base Subunit.
        /// </summary>
        [Serializable()]
        public class MRETSubunit : Subunit
        {
            /// <summary>
            /// The name is the base Subunit's identifier; getNumberAntennas passes "t1", "t2" and
            /// so on.
            /// </summary>
            public MRETSubunit(string subunitNr)
                : base(subunitNr)
            {
            }

            /// <summary>
            /// Copies the base data through base(src), and the four values below only when src is
            /// itself an MRETSubunit. A plain Subunit leaves them at zero.
            /// </summary>
            public MRETSubunit(Subunit src)
                : base(src)
            {
                MRETSubunit m = src as MRETSubunit;
                if (m != null)
                {
                    TiltValue = m.TiltValue;
                    MaxRetractedSensorPosition = m.MaxRetractedSensorPosition;
                    MaxExtendedSensorPosition = m.MaxExtendedSensorPosition;
                    CurrentSensorPosition = m.CurrentSensorPosition;
                }
            }

            /// <summary>
            /// Last tilt read by antennaGetTilt: the signed 16-bit value from the device, widened
            /// to int.
            /// </summary>
            public int TiltValue { get; set; }
            /// <summary>
            /// Retracted limit from antennaFindPhysicalRange, built from two unsigned bytes, so it
            /// stays within 0 to 65535.
            /// </summary>
            public long MaxRetractedSensorPosition { get; set; }
            /// <summary>
            /// Extended limit from antennaFindPhysicalRange. Both limits are always written
            /// together by the same successful reply.
            /// </summary>
            public long MaxExtendedSensorPosition { get; set; }
            /// <summary>
            /// Last position read by antennaGetPhysicalPosition. A successful set does not change
            /// it.
            /// </summary>
            public long CurrentSensorPosition { get; set; }
        }
    }
}
