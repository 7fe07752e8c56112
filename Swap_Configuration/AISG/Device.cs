/*
 * Holds the state of one AISG device on the bus. That state is the identity strings read from the
 * device, its HDLC address, two 3-bit counters (SeqNo and AckNo), and the Busy, NotResponding and
 * Disconnected flags that the procedure methods in DeviceMethods.cs update. invokeProcedure drives
 * those procedures: it calls a procedure delegate again and again until the procedure finishes,
 * fails, or runs out of time. The Convert* helpers turn the stored enums into display text or a
 * bus-mode value. SupportedEncoder decides from the product number and software version whether
 * the encoder feature applies.
 */
using System;
using System.Collections.Generic;

namespace Swap_Configuration.AISG
{
    [Serializable]
    public partial class Device
    {
        public const long TIMEOUT_MSEC = 1000; // (1) seconds

        /// <summary>
        /// Only the ID and address are set here. Every other field keeps its default until a
        /// GetInfo reply or a setter fills it, so the string properties start as null.
        /// </summary>
        public Device(string deviceID, byte address)
        {
            _uniqueID = deviceID;
            _address = address;
        }

        /// <summary>
        /// _getInfo, _alarmSubscribe, _unlockFactoryMode and _enableDevice all share this
        /// signature, so invokeProcedure can drive any of them.
        /// </summary>
        public delegate InvokeProcedure.enumRetVal InvokeProcedureDelegate(List<object> args);
        /// <summary>
        /// Calls proc, sleeps 100 ms, and repeats while the budget lasts. Elapsed time is read
        /// after each call, so a 1000 ms budget allows about ten calls.
        /// </summary>
        public InvokeProcedure.enumRetVal invokeProcedure(InvokeProcedureDelegate proc, long timeout_msec, List<object> args)
        {
            PollStopwatchTimer myStopwatch = new PollStopwatchTimer();
            myStopwatch.Start();
            InvokeProcedure.enumRetVal res;
            long cur_msec = 0;
            do
            {
                res = proc(args);
                // no_error with Busy false breaks out. no_error with Busy true, or a busy result,
                // keeps polling. Any other result (disconnected, fail_retcode, invalid_response
                // and so on) breaks out at once.
                if (res != InvokeProcedure.enumRetVal.no_error || !Busy)
                {
                    if (res != InvokeProcedure.enumRetVal.busy)
                        break;
                }
                cur_msec = myStopwatch.ElapsedMilliseconds;
                Utils.sleep(100);
            } while (cur_msec < timeout_msec);
            // After a break, cur_msec holds the previous reading, which was below the budget, so
            // proc's own result is kept. Only a loop that ran past the budget reports
            // response_timeout.
            if (cur_msec > timeout_msec)
                res = InvokeProcedure.enumRetVal.response_timeout;
            // Every result other than no_error, busy included, marks the device as not responding.
            NotResponding = (res != InvokeProcedure.enumRetVal.no_error);
            return res;
        }

        IList<AntDriveConfig> _driveConfig = new List<AntDriveConfig>();
        public IList<AntDriveConfig> AntDriveConfigs
        {
            get { return _driveConfig; }
            set { _driveConfig = value; }
        }

        /// <summary>
        /// Send counter, kept in 0..7 by the procedures' % 8 increments. SNRM sets it to 7, so the
        /// first request after SNRM carries 0.
        /// </summary>
        byte _seqNo;
        public byte SeqNo
        {
            get { return _seqNo; }
            set { _seqNo = value; }
        }

        /// <summary>
        /// Receive counter, advanced mod 8 each time a normal_op reply decodes as no_error or busy.
        /// </summary>
        byte _ackNo;
        public byte AckNo
        {
            get { return _ackNo; }
            set { _ackNo = value; }
        }

        string _uniqueID;
        public string UniqueID
        {
            get { return _uniqueID; }
            set { _uniqueID = value; }
        }

        string _pcbSn;
        public string PcbSn
        {
            get { return _pcbSn; }
            set { _pcbSn = value; }
        }

        enumDeviceType _deviceType;
        public enumDeviceType DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }

        public string ConvertDeviceTypeToString()
        {
            switch (_deviceType)
            {
                case enumDeviceType.enumMRETDevice:
                    return "MRET";
                case enumDeviceType.enumSRETDevice:
                    return "SRET";
                case enumDeviceType.enumTMADevice:
                    return "TMA";
                default:
                    return string.Empty;
            }
        }

        enumAISGVersion _aisgVersion;
        public enumAISGVersion AISGVersion
        {
            get { return _aisgVersion; }
            set { _aisgVersion = value; }
        }

        public string ConvertAISG_VersionToString()
        {
            switch (_aisgVersion)
            {
                case enumAISGVersion.enumAISG11:
                    return ("1.1");
                case enumAISGVersion.enumAISG20:
                    return ("2.0");
                default:
                    return "Unsupported AISG version";
            }

        }

        /// <summary>
        /// Returns true only when the upper-cased ProdNr contains one of the two accepted product
        /// strings but not the excluded one, and SwVer is above 0.44. For example, 1.0 and 0.45
        /// pass, but 0.44 fails. ProdNr must not be null, because it is upper-cased before the try
        /// block.
        /// </summary>
        public bool SupportedEncoder()
        {
            if (_prodNr.ToUpper().Contains("COMMRET2S"))
            {
                return false;
            }
            if (_prodNr.ToUpper().Contains("COMMRET2") || _prodNr.ToUpper().Contains("COMMRET3"))
            {
                try
                {
                    // Any of these ends in the catch and returns false: a null SwVer, a part that
                    // is not numeric, or a major of 0 with no minor part.
                    string[] versionNumber = _swVer.Split('.');
                    if (Convert.ToInt32(versionNumber[0]) > 0)
                    {
                        return true;
                    }
                    if (Convert.ToInt32(versionNumber[1]) > 44)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }

        enum3GPPRelease _3gppRelease;
        public enum3GPPRelease ThreeGPPRelease
        {
            get { return _3gppRelease; }
            set { _3gppRelease = value; }
        }

        public string Convert3GPP_ReleaseToString()
        {
            switch (_3gppRelease)
            {
                case enum3GPPRelease.Release_6:
                    return "6";
                case enum3GPPRelease.Release_7:
                    return "7";
                case enum3GPPRelease.Release_8:
                    return "8";
                case enum3GPPRelease.Release_9:
                    return "9";
                case enum3GPPRelease.Release_10:
                    return "10";
                default:
                    return "Unsupported 3GPP release";
            }
        }

        public DeviceInfo.enumBusModeSupport ConvertAISGVersionToBusModeSupport()
        {
            switch (_aisgVersion)
            {
                case enumAISGVersion.enumAISG11:
                    return DeviceInfo.enumBusModeSupport.enumAISG11;
                case enumAISGVersion.enumAISG20:
                    return DeviceInfo.enumBusModeSupport.enumAISG20;
                default:
                    // Every version other than 1.1, including an unset one, falls back to the AISG
                    // 2.0 bus mode. ConvertAISG_VersionToString reports the same values as
                    // unsupported.
                    return DeviceInfo.enumBusModeSupport.enumAISG20;
            }
        }

        string _prodNr;
        public string ProdNr
        {
            get { return _prodNr; }
            set { _prodNr = value; }
        }

        string _serialNr;
        public string SerialNr
        {
            get { return _serialNr; }
            set { _serialNr = value; }
        }

        string _antSerial;
        public string AntSerial
        {
            get { return _antSerial; }
            set { _antSerial = value; }
        }

        string _antModel;
        public string AntModel
        {
            get { return _antModel; }
            set { _antModel = value; }
        }

        string _hwVer;
        public string HwVer
        {
            get { return _hwVer; }
            set { _hwVer = value; }
        }

        string _swVer;
        public string SwVer
        {
            get { return _swVer; }
            set { _swVer = value; }
        }

        byte _address;
        public byte Address
        {
            get { return _address; }
            set { _address = value; }
        }

        /// <summary>
        /// While this is set, the procedures send rr_frame polls instead of a new request and do
        /// not advance SeqNo.
        /// </summary>
        bool _busy;
        public bool Busy
        {
            get { return _busy; }
            set { _busy = value; }
        }

        bool _notResponding = false;
        public bool NotResponding
        {
            get { return _notResponding; }
            set { _notResponding = value; }
        }

        /// <summary>
        /// Set by disconnectFromBus or by a disc_frame reply, and cleared in this code only by
        /// SNRM. While it is set, every procedure returns disconnected without touching the bus.
        /// </summary>
        bool _disconnected = false;
        public bool Disconnected
        {
            get { return _disconnected; }
            set { _disconnected = value; }
        }

        bool _supportJamRetries = false;
        public bool SupportJamRetries
        {
            get { return _supportJamRetries; }
            set { _supportJamRetries = value; }
        }

        bool _jamRetriesEnabled = false;
        public bool JamRetriesEnabled
        {
            get { return _jamRetriesEnabled; }
            set { _jamRetriesEnabled = value; }
        }

        /// <summary>
        /// Returns 0 when ackNo already equals (SeqNo + 1) % 8. Otherwise it sets SeqNo to ackNo -
        /// 1, so the next increment lands on ackNo, and returns 1. Example: SeqNo 3 with ackNo 6
        /// becomes SeqNo 5; ackNo 0 gives SeqNo 7, since 7 + 1 wraps to 0.
        /// </summary>
        public int syncSeqNo(byte ackNo)
        {
            if ((SeqNo + 1) % 8 != ackNo)
            {
                SeqNo = 7;
                if (ackNo > 0)
                {
                    SeqNo = (byte)(ackNo - 1);
                }

                return 1;    // re-sync done
            }
            return 0;
        }

        /// <summary>
        /// This base version sends nothing and returns -1; a derived type may override it.
        /// </summary>
        virtual public int connectToBus()
        {
            return (-1);
        }
    }
}
