/*
 * Sends vendor commands to devices through the shared AISGComm layer and turns their replies into
 * readable text and stored device data. Each public wrapper takes the RetVendorScriptArgs in
 * args[0] and passes it to SendVendorCommand with one fixed command byte. SendVendorCommand checks
 * prerequisites, then calls SendVendorCommandScript every 250 ms until the device stops being
 * busy, a call fails, or a per-command limit from ActionCompleteTimeOut runs out.
 * SendVendorCommandScript builds the frame in the static AISGComm.msg_out: prefix, command, an
 * optional motor byte chosen by CommandNeedMotorNum, then dut.DeliveryParam. It then sends the
 * frame and decodes AISGComm.msg_in into dut.Information, the motor's CommRetBand and
 * result.results. Device SeqNo, AckNo and Busy carry state between calls, so the first call sends
 * the command and later calls while Busy send poll frames.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using SolleNix.AISG;
using enumFieldNo = SolleNix.AISG.Fields.enumFieldNo;
using static SolleNix.CSLog;
using static SolleNix.CSLog.Output;

namespace SolleNix.Scripts
{
    internal class RetVendorCommandScript
    {
        private const byte ValidationID = 154;

        /// <summary>
        /// Sends 0x40 with no motor byte and the default 2000 ms polling limit. A zero return code
        /// sets device.Unlocked to true and reports "Done"; a 0x0B return code clears
        /// device.Unlocked and logs each following error byte. Like every wrapper here, it throws
        /// InvalidCastException when args[0] is not a RetVendorScriptArgs and
        /// ArgumentOutOfRangeException when the list is empty, before any frame is built.
        /// </summary>
        public static TestResult UnlockFactoryMode(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x40);
        }

        /// <summary>
        /// Sends 0x41 with no motor byte. A zero return code sets device.Unlocked to false and
        /// reports "Done". The default 2000 ms limit applies.
        /// </summary>
        public static TestResult LockFactoryMode(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x41);
        }

        /// <summary>
        /// Sends 0x45 with no motor byte. The value to set is not taken from args: it must already
        /// be in scriptArgs.dut.DeliveryParam, which is appended after the command byte and cleared
        /// once sent. 0x45 has no reply decoder, so success reads "Done".
        /// </summary>
        public static TestResult SetMaximum3GPPReleaseVersion(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x45);
        }

        /// <summary>
        /// Sends 0x46 with no motor byte and reads only the single byte after the return code. For
        /// example, a reply whose bytes 3 and 4 are 00 0F is shown as version 15.
        /// </summary>
        public static TestResult GetMaximum3GPPReleaseVersion(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x46);
        }

        /// <summary>
        /// Sends 0x61 followed by the motor number from scriptArgs.MotorNum, with a 4000 ms polling
        /// limit. The reply layout depends on device.ProdNr. Exactly "COMMRET3" gets times, counts,
        /// speeds and PWM values for the last and the failed move. Other products get counts,
        /// degrees and electrical values, plus up to six optional encoder fields.
        /// </summary>
        public static TestResult GetTemporaryMovementCounters(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x61);
        }

        /// <summary>
        /// Sends 0x60 followed by the motor number and polls for up to 4000 ms. The decoder reads a
        /// four-byte run-minutes value and five two-byte counters. It then reads up to two more
        /// two-byte counters only when the reply is long enough to hold them.
        /// </summary>
        public static TestResult GetLifetimeMovementCounters(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x60);
        }

        /// <summary>
        /// Sends 0x63 with no motor byte. There is no decoder for its reply, so a zero return code
        /// only reports "Done" within the default 2000 ms limit.
        /// </summary>
        public static TestResult InitializeLifetimeMovementCounters(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x63);
        }

        /// <summary>
        /// Sends 0x64 with no motor byte. Like 0x63, success carries no decoded data and reports
        /// "Done"; the default 2000 ms polling limit applies.
        /// </summary>
        public static TestResult InitializeTemporaryMovementCounters(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x64);
        }

        /// <summary>
        /// Sends 0x65 with no motor byte, so the return code sits at reply position 3. The decoder
        /// reads eight consecutive four-byte counters, 32 bytes in total.
        /// </summary>
        public static TestResult GetIndexLifetimeMovementCounters(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x65);
        }

        /// <summary>
        /// Sends 0x66 with no motor byte. The reply is decoded as a one-byte move identifier
        /// followed by fixed-width records for the last move and the last failed move, including
        /// one-byte failure codes shown as hex.
        /// </summary>
        public static TestResult GetIndexTemporaryMovementCounters(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x66);
        }

        /// <summary>
        /// Sends 0x73 with no motor byte; any values must be placed in dut.DeliveryParam
        /// beforehand. The reply has no decoder, so success reports "Done".
        /// </summary>
        public static TestResult DefaultTiltRange(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x73);
        }

        /// <summary>
        /// Sends 0x75 with no motor byte. The decoder reads one active-area byte, then six
        /// four-byte values: CRC, size and download count for area 1, then the same three for area
        /// 2.
        /// </summary>
        public static TestResult GetImageAreaInfo(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x75);
        }

        /// <summary>
        /// Sends 0x90 with no motor byte; the bytes carried with it come only from
        /// dut.DeliveryParam. Success reports "Done" within the default 2000 ms limit.
        /// </summary>
        public static TestResult SetBaudRate(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x90);
        }

        /// <summary>
        /// Sends 0x91 with no motor byte. No reply data is decoded, so success reports "Done".
        /// </summary>
        public static TestResult RequestOOKPowerTest(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x91);
        }

        /// <summary>
        /// Sends 0x92 with no motor byte. The value to store must be in dut.DeliveryParam before
        /// the call, because it is appended as-is after the command byte.
        /// </summary>
        public static TestResult SetOEMSequenceNumber(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x92);
        }

        /// <summary>
        /// Sends 0x93 with no motor byte and the delivery parameters supplied by the caller.
        /// Success reports "Done".
        /// </summary>
        public static TestResult SetOEMFactoryCode(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x93);
        }

        /// <summary>
        /// Sends 0x94 with no motor byte. Its data travels in dut.DeliveryParam, which is cleared
        /// after the first frame, so each call needs it set again.
        /// </summary>
        public static TestResult SetOEMManufactureYear(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x94);
        }

        /// <summary>
        /// Sends 0x95 with no motor byte and the caller's delivery parameters. The reply has no
        /// decoder, so success reports "Done".
        /// </summary>
        public static TestResult SetOEMManufactureWeek(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0x95);
        }

        /// <summary>
        /// Sends 0xA0 with no motor byte. The decoder fills
        /// dut.Information.FacotryInfo.Device_Header with motor and connector counts, power levels
        /// and the 15-byte model name. For some products it also fills the index power level and
        /// optional boost fields.
        /// </summary>
        public static TestResult GetAntennaHeader(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xA0);
        }

        /// <summary>
        /// Sends 0xA1 with no motor byte; the header to write comes from dut.DeliveryParam. Success
        /// reports "Done".
        /// </summary>
        public static TestResult SetAntennaHeader(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xA1);
        }

        /// <summary>
        /// Sends 0xA2 followed by the motor number. The decoder fills band.BandData for that
        /// motor's band: connector, lengths, tilt limits and five frequency-band masks resolved to
        /// frequency ranges. It also reads beamwidths and gains, and for most products an array ID
        /// and drive rod ID.
        /// </summary>
        public static TestResult GetAntennaData(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xA2);
        }

        /// <summary>
        /// Sends 0xA3 followed by the motor number, then dut.DeliveryParam, and polls for up to
        /// 4000 ms. Success reports "Done".
        /// </summary>
        public static TestResult SetAntennaData(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xA3);
        }

        /// <summary>
        /// Sends 0xA4 followed by the motor number. The reply table is read at fixed offsets
        /// starting at byte 5 into band.BandData.TiltTable and SensorTable, four bytes per entry.
        /// </summary>
        public static TestResult GetAntennaTable(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xA4);
        }

        /// <summary>
        /// Sends 0xA5 followed by the motor number and the delivery parameters, with a 4000 ms
        /// polling limit. Success reports "Done".
        /// </summary>
        public static TestResult SetAntennaTable(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xA5);
        }

        /// <summary>
        /// Sends 0xA6 with no motor byte and allows the device 7000 ms to finish before the timeout
        /// error. Success reports "Done".
        /// </summary>
        public static TestResult ResetAllAntennaTablesAndAntennaData(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xA6);
        }

        /// <summary>
        /// Sends 0xA7 with no motor byte. The reply gives a boost temperature in tenths and two
        /// boost power levels, all stored on dut.Information.FacotryInfo.
        /// </summary>
        public static TestResult GetMotorBoost(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xA7);
        }

        /// <summary>
        /// Sends 0xA8 with no motor byte and the caller's delivery parameters. Success reports
        /// "Done".
        /// </summary>
        public static TestResult SetMotorBoost(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xA8);
        }

        /// <summary>
        /// Sends 0xA9 with no motor byte. The reply is a count byte followed by four-byte entries,
        /// each rebuilt into an AntennaDriveConfig in FacotryInfo.AntennaDriveConfigs.
        /// </summary>
        public static TestResult GetAntennaDriveConfig(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xA9);
        }

        /// <summary>
        /// Sends 0xAA with no motor byte. The reply is read as type-tagged records: a model string
        /// and bus maps, which replace FacotryInfo.AntennaConfigData.
        /// </summary>
        public static TestResult GetAntennaConfigData(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xAA);
        }

        /// <summary>
        /// Sends 0xAB with no motor byte; the configuration bytes to write come from
        /// dut.DeliveryParam. Success reports "Done".
        /// </summary>
        public static TestResult SetAntennaConfigData(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xAB);
        }

        /// <summary>
        /// Sends 0xAC with no motor byte and the caller's delivery parameters. No reply data is
        /// decoded.
        /// </summary>
        public static TestResult SetOEMAntennaHeader(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xAC);
        }

        /// <summary>
        /// Sends 0xAD with no motor byte. The decoder clears and refills the OEM header fields from
        /// a two-byte vendor code and a series of length-prefixed strings. The number of strings
        /// differs by product type, and a two-byte configuration mask follows them.
        /// </summary>
        public static TestResult GetOEMAntennaHeader(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xAD);
        }

        /// <summary>
        /// Sends 0xAE followed by the motor number and then dut.DeliveryParam. Success reports
        /// "Done".
        /// </summary>
        public static TestResult SetOEMAntennaData(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xAE);
        }

        /// <summary>
        /// Sends 0xAF followed by the motor number. The reply holds one length-prefixed model
        /// string, stored in the OEM band data.
        /// </summary>
        public static TestResult GetOEMAntennaData(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xAF);
        }

        /// <summary>
        /// Sends 0xB0 with no motor byte. Its 10000 ms polling limit is longer than the 2000 ms
        /// default; success reports "Done".
        /// </summary>
        public static TestResult InitializeAllOperationalData(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xB0);
        }

        /// <summary>
        /// Sends 0xB1 with no motor byte and the caller's delivery parameters. Success reports
        /// "Done".
        /// </summary>
        public static TestResult SetAisgSerialNumber(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xB1);
        }

        /// <summary>
        /// Sends 0xB4 with no motor byte. The reply holds one length-prefixed string stored as
        /// FacotryInfo.PCBSN.
        /// </summary>
        public static TestResult GetPcbSerialNumber(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xB4);
        }

        /// <summary>
        /// Sends 0xB5 with no motor byte; the serial to write must be in dut.DeliveryParam. Success
        /// reports "Done".
        /// </summary>
        public static TestResult SetPcbSerialNumber(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xB5);
        }

        /// <summary>
        /// Sends 0xB6 with no motor byte and the caller's delivery parameters. No reply data is
        /// decoded.
        /// </summary>
        public static TestResult SetHardwareProductionDate(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xB6);
        }

        /// <summary>
        /// Sends 0xB7 with no motor byte. The reply holds two length-prefixed strings stored as
        /// HWBuildDate and SWBuildDate; an empty one is recorded as "Not set".
        /// </summary>
        public static TestResult GetProductionDates(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xB7);
        }

        /// <summary>
        /// Sends 0xB8 with no motor byte and the caller's delivery parameters. Success reports
        /// "Done".
        /// </summary>
        public static TestResult SetProtocolMode(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xB8);
        }

        /// <summary>
        /// Sends 0xB9 with no motor byte. The reply has no decoder, so success reports "Done".
        /// </summary>
        public static TestResult ResetManufacturingData(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xB9);
        }

        /// <summary>
        /// Sends 0xBA with no motor byte. The reply gives the current port and two or three
        /// protocol mode bytes, stored on FacotryInfo.
        /// </summary>
        public static TestResult GetProtocolMode(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xBA);
        }

        /// <summary>
        /// Sends 0xBB with no motor byte. When the command frame is built, the first byte of
        /// dut.DeliveryParam decides the mode: 1 means enable and any other value means disable. A
        /// success or a 0x0B error then updates the jam-retry support and enabled flags on both
        /// device and DUT.
        /// </summary>
        public static TestResult SetJamRetry(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xBB);
        }

        /// <summary>
        /// Sends 0xBC followed by the motor number and the delivery parameters. It may poll for up
        /// to 600000 ms, ten minutes, before the timeout error. Success reports "Done".
        /// </summary>
        public static TestResult FastSetTilt(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xBC);
        }

        /// <summary>
        /// Sends 0xBD with no motor byte and the caller's delivery parameters. Success reports
        /// "Done".
        /// </summary>
        public static TestResult SetAisgVendorCode(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xBD);
        }

        /// <summary>
        /// Sends 0xBE with no motor byte and the caller's delivery parameters. No reply data is
        /// decoded.
        /// </summary>
        public static TestResult SetAisgProductNumber(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xBE);
        }

        /// <summary>
        /// Sends 0xBF with no motor byte under the default 2000 ms limit. The decoded text is
        /// labelled "AISG Vendor Code".
        /// </summary>
        public static TestResult GetAisgIdValues(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            // The 0xBF decoder turns the data after the return code into UTF-8 text.
            return SendVendorCommand(a, 0xBF);
        }

        /// <summary>
        /// Sends 0xC0 with no motor byte; the motor data to write comes from dut.DeliveryParam.
        /// Success reports "Done".
        /// </summary>
        public static TestResult SetMotorInformation(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xC0);
        }

        /// <summary>
        /// Sends 0xC1 with no motor byte. Two bytes after the return code are consumed, and the
        /// first becomes FacotryInfo.GearRatio.
        /// </summary>
        public static TestResult GetMotorInformation(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xC1);
        }

        /// <summary>
        /// Sends 0xC2 with no motor byte and the caller's delivery parameters. Success reports
        /// "Done".
        /// </summary>
        public static TestResult SetOEMAntennaVersion(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xC2);
        }

        /// <summary>
        /// Sends 0xC3 with no motor byte. The reply holds two length-prefixed strings, a hardware
        /// and a software version, stored in the OEM record.
        /// </summary>
        public static TestResult GetOEMAntennaVersion(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xC3);
        }

        /// <summary>
        /// Sends 0xC4 with no motor byte and a 4000 ms polling limit. The mode to set comes from
        /// dut.DeliveryParam.
        /// </summary>
        public static TestResult SetAntennaSharingMode(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xC4);
        }

        /// <summary>
        /// Sends 0xC5 with no motor byte. One byte after the return code is stored as
        /// AntennaSharingMode: 0 is reported as assigned and any other value as flexible.
        /// </summary>
        public static TestResult GetAntennaSharingMode(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xC5);
        }

        /// <summary>
        /// Sends 0xC6 with no motor byte and the caller's delivery parameters. Success reports
        /// "Done".
        /// </summary>
        public static TestResult SetMotorPWM(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xC6);
        }

        /// <summary>
        /// Sends 0xC7 with no motor byte. Three two-byte PWM values are stored in
        /// FacotryInfo.CRETv3_MotorPWM.
        /// </summary>
        public static TestResult GetMotorPWM(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xC7);
        }

        /// <summary>
        /// Sends 0xC8 with no motor byte and the caller's delivery parameters. No reply data is
        /// decoded.
        /// </summary>
        public static TestResult SetMotorStartSpeeds(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xC8);
        }

        /// <summary>
        /// Sends 0xC9 with no motor byte. Four single-byte speeds are stored in
        /// FacotryInfo.CRETv3_MotorStartSpeed.
        /// </summary>
        public static TestResult GetMotorStartSpeeds(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xC9);
        }

        /// <summary>
        /// Sends 0xCA followed by the motor number, with the ten-minute polling limit. Success
        /// reports "Done".
        /// </summary>
        public static TestResult FastCalibration(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xCA);
        }

        /// <summary>
        /// Sends 0xD0 followed by the motor number, with the ten-minute polling limit. Success
        /// reports "Pass" instead of "Done".
        /// </summary>
        public static TestResult DoFactoryCalibration(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xD0);
        }

        /// <summary>
        /// Sends 0xD1 followed by the motor number. The reply table is read at fixed offsets from
        /// byte 5, with position before tilt in each four-byte entry, into the band's SensorTable
        /// and TiltTable.
        /// </summary>
        public static TestResult GetFactoryCalibration(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xD1);
        }

        /// <summary>
        /// Sends 0xD2 followed by the motor number, under the default 2000 ms limit. Success
        /// reports "Done".
        /// </summary>
        public static TestResult ResetFactoryCalibration(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xD2);
        }

        /// <summary>
        /// Sends 0xD3 followed by the motor number, or 0 when band is null. The two-byte position
        /// in the reply is stored as band.CurrentSensorPosition.
        /// </summary>
        public static TestResult GetPhysicalPosition(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xD3);
        }

        /// <summary>
        /// Sends 0xD4 followed by the motor number and the delivery parameters, with the ten-minute
        /// polling limit. Success reports "Done".
        /// </summary>
        public static TestResult SetPhysicalPosition(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xD4);
        }

        /// <summary>
        /// Sends 0xD5 followed by the motor number, with the ten-minute polling limit. The two
        /// range ends in the reply are stored on the band.
        /// </summary>
        public static TestResult FindPhysicalRange(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xD5);
        }

        /// <summary>
        /// Sends 0xD6 followed by the motor number and the delivery parameters. It may poll for ten
        /// minutes; success reports "Done".
        /// </summary>
        public static TestResult RunMotor(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xD6);
        }

        /// <summary>
        /// Sends 0xD7 with no motor byte under the default 2000 ms limit. Success reports "Done".
        /// </summary>
        public static TestResult CalibrateEncoder(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xD7);
        }

        /// <summary>
        /// Sends 0xD8 with no motor byte. One byte after the return code is reported as the current
        /// drive index.
        /// </summary>
        public static TestResult GetDriveIndex(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xD8);
        }

        /// <summary>
        /// Sends 0xD9 with no motor byte, but polls with the ten-minute limit. Success reports
        /// "Done".
        /// </summary>
        public static TestResult SetDriveIndex(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xD9);
        }

        /// <summary>
        /// Sends 0xDA with no motor byte. The reply has no decoder, so success reports "Done".
        /// </summary>
        public static TestResult PingAcceleromter(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xDA);
        }

        /// <summary>
        /// Sends 0xDB with no motor byte and the caller's delivery parameters. Success reports
        /// "Done".
        /// </summary>
        public static TestResult DoAccelerometerCalibration(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xDB);
        }

        /// <summary>
        /// Sends 0xDC with no motor byte. No reply data is decoded.
        /// </summary>
        public static TestResult CompleteAccelerometerCalibration(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xDC);
        }

        /// <summary>
        /// Sends 0xDD with no motor byte and the ten-minute polling limit. Success reports "Done".
        /// </summary>
        public static TestResult AccelerometerCalibrationMount(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xDD);
        }

        /// <summary>
        /// Sends 0xDE with no motor byte. There is no decoder for 0xDE, so success reports only
        /// "Done".
        /// </summary>
        public static TestResult GetAccelerometerCalibration(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xDE);
        }

        /// <summary>
        /// Sends 0xE0 with no motor byte. The decoder stores a temperature, two voltages and a
        /// current in FacotryInfo.Telemetry, then treats the rest of the reply as the protocol mode
        /// text.
        /// </summary>
        public static TestResult GetTelemetryData(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xE0);
        }

        /// <summary>
        /// Sends 0xE1 with no motor byte. The two-byte reply value is stored as
        /// FacotryInfo.Temperature in hundredths of a degree.
        /// </summary>
        public static TestResult GetTemperature(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xE1);
        }

        /// <summary>
        /// Sends 0xE2 with no motor byte. The reply is read as pairs of raw tick counts and scaled
        /// voltages, then a motor amperage and an optional idle amperage.
        /// </summary>
        public static TestResult GetPowerValues(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xE2);
        }

        /// <summary>
        /// Sends 0xE3 followed by the motor number. Six two-byte values and one single byte update
        /// the band's tilt, counts, sensor limits and release ID.
        /// </summary>
        public static TestResult GetMotorStatistics(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xE3);
        }

        /// <summary>
        /// Sends 0xE4 with no motor byte. Five two-byte encoder values are stored in
        /// FacotryInfo.Encoder.
        /// </summary>
        public static TestResult GetEncoderStatistics(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xE4);
        }

        /// <summary>
        /// Sends 0xE5 with no motor byte and the caller's delivery parameters. Success reports
        /// "Done".
        /// </summary>
        public static TestResult SetArrayID(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xE5);
        }

        /// <summary>
        /// Sends 0xE6 with no motor byte and the caller's delivery parameters. No reply data is
        /// decoded.
        /// </summary>
        public static TestResult SetTiltRange(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xE6);
        }

        /// <summary>
        /// Sends 0xE7 with no motor byte. One ID byte and four two-byte range and buffer values are
        /// stored on FacotryInfo.
        /// </summary>
        public static TestResult GetTiltRange(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xE7);
        }

        /// <summary>
        /// Sends 0xE8 with no motor byte. After skipping one byte, six two-byte sensing values are
        /// stored in FacotryInfo.Position_Sensing.
        /// </summary>
        public static TestResult GetPositionSensing(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xE8);
        }

        /// <summary>
        /// Sends 0xE9 followed by the motor number, with the ten-minute polling limit. The expected
        /// and actual positions from the reply are stored on the band.
        /// </summary>
        public static TestResult CheckPositionalInaccuracy(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xE9);
        }

        /// <summary>
        /// Sends 0xEF with no motor byte and the caller's delivery parameters. Success reports
        /// "Done".
        /// </summary>
        public static TestResult CalibrateTemperature(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xEF);
        }

        /// <summary>
        /// Sends 0xF0 with no motor byte. 0xF0 has no decoder, so success reports only "Done".
        /// </summary>
        public static TestResult GetBoardVersion(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xF0);
        }

        /// <summary>
        /// Sends 0xF1 with no motor byte. No reply data is decoded, so success reports "Done".
        /// </summary>
        public static TestResult GetHardwareFeatures(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xF1);
        }

        /// <summary>
        /// Sends 0xF2 with no motor byte. The single byte after the return code is turned into a
        /// name by ConvertBytesToResetCause.
        /// </summary>
        public static TestResult GetResetCause(List<object> args)
        {
            RetVendorScriptArgs a = (RetVendorScriptArgs)args[0];
            return SendVendorCommand(a, 0xF2);
        }

        private static byte[] CommRet1Commands = {0x40,0x41,0x60,0x61,0x63,0x64,0x90,0x91,0xA0,0xA1,0xA2,0xA3,0xA4,0xA5,0xA6,0xAD,0xAE,0xAF,0xB0,0xB1,0xB4,0xB5,
                                                  0xB6,0xB7,0xB8,0xB9,0xBC,0xBD,0xBE,0xBF,0xD0,0xD1,0xD2,0xD3,0xD4,0xD5,0xD6,0xE0,0xE1,0xE2,0xE3,0xE5,0xE6,0xE7 };

        private static byte[] CommRet2Commands = {0x40,0x41,0x45,0x46,0x60,0x61,0x63,0x64,0x73,0x75,0x90,0x91,0xA0,0xA1,0xA2,0xA3,0xA4,0xA5,0xA6,0xA7,0xA8,0xA9,0xAA,
                                                  0xAB,0xAC,0xAD,0xAE,0xAF,0xB0,0xB1,0xB4,0xB5,0xB6,0xB7,0xB8,0xB9,0xBA,0xBB,0xBC,0xBD,0xC2,0xC3,0xC4,0xC5,0xCA,0xD0,0xD1,0xD2,
                                                  0xD3,0xD4,0xD5,0xD6,0xD7,0xD8,0xD9,0xDA,0xDB,0xDC,0xDD,0xDE,0xE0,0xE1,0xE2,0xE3,0xE4,0xE6,0xE7,0xE8,0xEF };
        private static byte[] CommRet2eCommands = {0x40,0x41,0x45,0x61,0x63,0x64,0x73,0x75,0x90,0x91,0xA0,0xA1,0xA2,0xA3,0xA4,0xA5,0xA6,0xA7,0xA8,0xA9,0xAA,
                                                  0xAB,0xAC,0xAD,0xAE,0xAF,0xB0,0xB1,0xB4,0xB5,0xB6,0xB7,0xB8,0xB9,0xBA,0xBB,0xBC,0xBD,0xC2,0xC3,0xC4,0xC5,0xCA,0xD0,0xD1,0xD2,
                                                  0xD3,0xD4,0xD5,0xD6,0xD7,0xD8,0xD9,0xDA,0xDB,0xDC,0xDD,0xDE,0xE0,0xE1,0xE2,0xE3,0xE4,0xE6,0xE7,0xE8,0xE9,0xEF };
        private static byte[] CommRet2sCommands = {0x40,0x41,0x60,0x61,0x63,0x64,0x73,0x75,0x91,0x92,0x93,0x94,0x95,0xA0,0xA1,0xA2,0xA6,0xA9,0xAA,0xAD,0xAF,0xB0,
                                                  0xB1,0xB4,0xB5,0xB6,0xB7,0xB8,0xB9,0xBA,0xBB,0xBC,0xBD,0xC0,0xC1,0xC3,0xCA,0xD0,0xD1,0xD2,0xD3,0xD4,0xD5,0xD6,0xE0,0xE2,0xE3,
                                                  0xF0,0xF1,0xF2 };
        private static byte[] CommRet3Commands = {0x40,0x41,0x60,0x61,0x63,0x64,0x65,0x66,0x75,0x91,0xA0,0xA2,0xA4,0xA6,0xA9,0xAA,0xB0,0xB1,0xB4,0xB5,0xB6,0xB7,0xB8,
                                                  0xB9,0xBA,0xBB,0xBD,0xC4,0xC5,0xC6,0xC7,0xC8,0xC9,0xD0,0xD1,0xD2,0xD3,0xD4,0xD6,0xE0,0xE1,0xE2,0xE3,0xE9 };

        /// <summary>
        /// Carries one request into SendVendorCommand: the device under test, whose Bands,
        /// DeliveryParam and Information the command reads and fills, and the motor number used to
        /// pick a CommRetBand. It also holds a result slot that SendVendorCommand overwrites with
        /// the final outcome.
        /// </summary>
        public class RetVendorScriptArgs
        {
            public DUT dut { get; set; }

            /// <summary>
            /// Matched against CommRetBand.MotoNum. An unmatched value makes GetBandByMotorNum add
            /// a new band, and for commands in CommandNeedMotorNum the band's number is sent as the
            /// motor byte.
            /// </summary>
            public int MotorNum { get; set; }

            /// <summary>
            /// Whatever is passed in is replaced at the end of SendVendorCommand, so a caller
            /// holding only the args object can read the outcome here.
            /// </summary>
            public TestResult Result { get; set; }

            public RetVendorScriptArgs(DUT dut, int MotorNum, TestResult Result)
            {
                this.dut = dut;
                this.MotorNum = MotorNum;
                this.Result = Result;
            }
        }

        private static bool CheckRetVendorCommandApplicability(string prodType, byte command)
        {
            switch (prodType.ToUpper())
            {
                case "COMMRET1":
                    return CommRet1Commands.Contains(command);
                case "COMMRET2":
                    return CommRet2Commands.Contains(command);
                case "COMMRET2S":
                case "COMMRET2S+":
                    return CommRet2sCommands.Contains(command);
                case "476275A.101":
                case "476103A.101":
                case "COMMRET2E":
                    return CommRet2eCommands.Contains(command);
                case "COMMRET3":
                    return CommRet3Commands.Contains(command);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the first band in dut.Bands whose MotoNum equals MotorNum, or adds and returns a
        /// new band with only MotoNum set. The new band stays in dut.Bands, so data decoded into
        /// it, such as tilt tables or positions, is found again by later calls for the same motor.
        /// Example: with bands for motors 1 and 2, asking for 3 appends a third band, while asking
        /// for 2 again returns the existing one.
        /// </summary>
        private static CommRetBand GetBandByMotorNum(DUT dut, int MotorNum)
        {
            // The list is scanned twice, once to count matches and once to take the first. With
            // duplicate MotoNum entries only the earliest is returned.
            if (dut.Bands.Where((CommRetBand o) => o.MotoNum == MotorNum).Count() > 0)
                return dut.Bands.Where((o) => o.MotoNum == MotorNum).FirstOrDefault();
            else
            {
                CommRetBand newBand = new CommRetBand()
                {
                    MotoNum = MotorNum,
                };
                dut.Bands.Add(newBand);
                return newBand;
            }
        }
        /// <summary>
        /// Static, so every call in the process shares one field. SendVendorCommand replaces it
        /// with a fresh instance at the start of each polling run, so elapsed time is measured from
        /// that point.
        /// </summary>
        static PollStopwatchTimer stopwatch = new PollStopwatchTimer();

        /// <summary>
        /// Runs one vendor command to completion. It resolves the band, picks the polling limit,
        /// checks prerequisites and then calls SendVendorCommandScript until the device is no
        /// longer busy. The outcome is stored in scriptArgs.Result and also returned. Band lookup,
        /// the limit and the prerequisite check run outside the try block, so exceptions there
        /// reach the caller instead of becoming an error result.
        /// </summary>
        public static TestResult SendVendorCommand(RetVendorScriptArgs scriptArgs, byte ep)
        {
            var result = new TestResult(TestResult.enumTestStatus.Pass);
            Device device = null;
            DUT dut = scriptArgs.dut;
            long retryTime = 0;

            // The band is resolved for every command, including those that send no motor byte, so
            // any call may add a band to dut.Bands.
            CommRetBand band = GetBandByMotorNum(dut, scriptArgs.MotorNum);
            // Example: 0xD6 gives 600000 ms, ten minutes of polling, while an unlisted command
            // such as 0x45 gets 2000 ms.
            long threshold = ActionCompleteTimeOut(ep);

            // testPrerequisites supplies device through the ref parameter. If the combined status
            // is not Pass, nothing is sent and the prerequisite result is what gets stored and
            // returned.
            result.AddResult(SharedScript.testPrerequisites(ref device, scriptArgs.dut));
            if (result.status == TestResult.enumTestStatus.Pass)
            {
                try
                {

                    // rx is created once per run and passed by reference to every poll, so it
                    // collects the hex text of every reply payload seen during the run.
                    string rx = string.Empty;
                    stopwatch = new PollStopwatchTimer();
                    stopwatch.Start();  //initialize time 
                    retryTime = 0;
                    do
                    {
                        // Each pass replaces result with the latest attempt, so only the last
                        // call's outcome survives. A Fail ends the loop at once; a device no
                        // longer busy ends it with that result; otherwise the loop sleeps 250 ms
                        // and polls again.
                        result = SendVendorCommandScript(device, dut, band, ep, ref rx, false);
                        if (result.status == TestResult.enumTestStatus.Fail)
                            break;
                        // SendVendorCommandScript sets Busy when the device acknowledges without
                        // the final vendor reply and clears it when that reply arrives, so false
                        // here means no more polling is wanted.
                        if (device.Busy == false)
                        {
                            break;
                        }
                        // With the 2000 ms default, the sleeps alone add up to the limit after
                        // eight passes; each pass also spends time in the send itself.
                        Utils.sleep(250);
                        // Elapsed time is read after the sleep, so the loop condition includes the
                        // wait just taken.
                        retryTime = stopwatch.ElapsedMilliseconds;
                    } while (retryTime<threshold);
                    // When the limit has been passed, the latest attempt's result is dropped and
                    // replaced by a timeout error.
                    if (retryTime > threshold)
                    {
                        result = LogTest.Error("Response Timeout");
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions thrown inside the polling loop are merged into the current result
                    // as an error instead of propagating.
                    result.UpdateResult(LogTest.Error(exc.Message));
                }
            }
            // Writing the result back onto the args object is how callers that keep only
            // scriptArgs learn the outcome.
            scriptArgs.Result = result;
            return result;
        }

        /// <summary>
        /// Performs one send-and-receive exchange on the static AISGComm.msg_out and msg_in
        /// buffers. If the device is idle it builds a new command frame with frame type 0; if it is
        /// busy it sends a frame type 1 poll without building a new payload here. The reply either
        /// marks the device busy, delivers the vendor reply for decoding, or adds errors. Device
        /// SeqNo, AckNo, Busy, Disconnected and Unlocked change as side effects, and
        /// dut.DeliveryParam is cleared after every send.
        /// </summary>
        public static TestResult SendVendorCommandScript(Device device, DUT dut, CommRetBand band, byte Command, ref string rx, bool Multi = false)
        {
            var result = new TestResult(TestResult.enumTestStatus.Pass);
            try
            {
                // A device marked disconnected by an earlier 0x0f reply is refused here before
                // anything is sent.
                if (device.Disconnected == true)
                {
                    result.UpdateResult(LogTest.Error("Device Disconnected (DM)."));
                    return result;
                }
                // Used only for 0xBB. It becomes true when the first delivery parameter byte is 1
                // at the moment the command frame is built.
                bool deliveyMode = false;
                // Outgoing frames carry the first prefix, while replies are accepted with either
                // prefix in their first two bytes.
                byte[] VID = Utils.stringToBytes("AN");
                byte[] VID_NEW = Utils.stringToBytes("CP");
                // index is the reply position of the return code. It is 3 after the two prefix
                // bytes and the echoed command, or 4 when a motor byte follows the command.
                int index = 3;

                if (device.Busy == false)
                {
                    // Sequence numbers wrap within three bits, so 7 becomes (8 & 7) = 0. The
                    // number advances only when a new command frame is built, not on polls.
                    device.SeqNo = (byte)((device.SeqNo + 1) & 7);
                    SolleNix.AISG.AISGComm.msg_out.frameType = 0;
                    // 144 is 0x90, the same endpoint value that replies are later compared with to
                    // tell the vendor reply from other data frames.
                    SolleNix.AISG.AISGComm.aisgMsgOutAddEp(144, device.AISGVersion);
                    // The two prefix bytes go first and the command byte after them, matching the
                    // reply layout checked later.
                    for (var i = 0; i < VID.Length; i++)
                        SolleNix.AISG.AISGComm.aisgMsgOutAddOctet(VID[i]);
                    SolleNix.AISG.AISGComm.aisgMsgOutAddOctet(Command);
                    // 187 is 0xBB. The first delivery byte is read here because DeliveryParam is
                    // cleared once the frame has been sent.
                    if (Command == 187) deliveyMode = dut.DeliveryParam[0] == 1;
                    // The motor byte is added, and index moved from 3 to 4, only for commands that
                    // CommandNeedMotorNum lists. This keeps the request layout and the reply
                    // offsets in step.
                    if(CommandNeedMotorNum(Command))
                    {
                        index++;
                        // 211 is 0xD3, which sends motor 0 when band is null. Otherwise
                        // band.MotoNum is cast to a byte, so motor number 257 would go out as 1.
                        if ((Command == 211) && band == null)
                            SolleNix.AISG.AISGComm.aisgMsgOutAddOctet(0);
                        else
                            SolleNix.AISG.AISGComm.aisgMsgOutAddOctet((byte)band.MotoNum);
                    }
                    // Delivery parameters follow the command and motor bytes unchanged; a null or
                    // empty array adds nothing.
                    if(dut.DeliveryParam!=null)
                    {
                        if(dut.DeliveryParam.Length!=0)
                        for(var i = 0; i < dut.DeliveryParam.Length; i++)
                            SolleNix.AISG.AISGComm.aisgMsgOutAddOctet(dut.DeliveryParam[i]);
                    }
                }
                else
                {
                    // A poll carries no motor byte, but index still moves to 4 so a vendor reply
                    // arriving on this poll is read at the right offsets.
                    if (CommandNeedMotorNum(Command))
                        index++;
                    // Frame type 1 with the unchanged SeqNo asks the busy device for its state
                    // without starting a new command.
                    SolleNix.AISG.AISGComm.msg_out.frameType = 1;
                }
                // These header fields are set for both frame kinds: pf is 1 on every frame, and
                // parameters is reset to an empty Identifier before each send.
                SolleNix.AISG.AISGComm.msg_out.address = device.Address;
                SolleNix.AISG.AISGComm.msg_out.seqNo = device.SeqNo;
                SolleNix.AISG.AISGComm.msg_out.ackNo = device.AckNo;
                SolleNix.AISG.AISGComm.msg_out.pf = 1;
                SolleNix.AISG.AISGComm.msg_out.parameters = new SolleNix.AISG.AISGComm.Identifier();
                // The call fills msg_in and the aisg_no_reply and messageGarbled flags read below.
                // Its 2000 argument is separate from the per-command polling limit.
                SolleNix.AISG.AISGComm.SendMsgWithTimeOut(device.COMPort, 2000);
                // DeliveryParam is cleared after every send, polls included, so delivery
                // parameters go out with one frame only and callers must set them again before
                // each command.
                dut.DeliveryParam = null;
                // A reply is examined only when one arrived and was not garbled; otherwise the
                // else branch turns the two flags into errors.
                if (SolleNix.AISG.AISGComm.aisg_no_reply == false && SolleNix.AISG.AISGComm.messageGarbled == false)
                {
                    // Every reply payload, busy acknowledgements included, is appended to rx as
                    // uppercase hex text with a space after each byte.
                    for (var i = 0; i < SolleNix.AISG.AISGComm.msg_in.payload.Length; i++)
                    {
                        string a = Utils.GetHexString(SolleNix.AISG.AISGComm.msg_in.payload[i]);
                        rx += a.ToUpper() + " ";
                    }
                    // Frame type 0 carries data. The else branch deals with frame types 1 and 0x0f
                    // and ignores others.
                    if (SolleNix.AISG.AISGComm.msg_in.frameType == 0)
                    {
                        // decodeMsgIn returns flags tested with CheckErrorInDecodeMsgInResult.
                        // Flag 0x10 logs an alarm, 0x20 admits the vendor reply to decoding, and
                        // 0x01, 0x02 and 0x08 add the ACK, SEQ and EP errors.
                        var Result = SolleNix.AISG.AISGComm.decodeMsgIn(device);
                        // A data frame on any other endpoint is not the vendor reply. It is
                        // acknowledged and the device marked busy, so SendVendorCommand keeps
                        // polling until the 0x90 frame comes.
                        if (SolleNix.AISG.AISGComm.msg_in.ep != 0x90)
                        {
                            if (SolleNix.AISG.AISGComm.CheckErrorInDecodeMsgInResult(Result, 0x10))
                            {
                                CSLog.AISG.WriteLine("Device Alarm Indication");
                            }
                            // AckNo advances modulo 8 for each accepted data frame, both here and
                            // when the vendor reply is accepted.
                            device.AckNo = (byte)((device.AckNo + 1) & 7);
                            device.Busy = true;
                            return result;
                        }
                        else
                        {
                            // Decoding happens only when flag 0x20 is set; without it the code
                            // goes straight to the ACK, SEQ and EP checks.
                            if(SolleNix.AISG.AISGComm.CheckErrorInDecodeMsgInResult(Result, 0x20))
                            {
                                device.AckNo = (byte)((device.AckNo + 1) & 7);
                                // Clearing Busy here is what ends the polling loop in
                                // SendVendorCommand after this reply.
                                device.Busy = false;
                                device.PollStopWatch.Restart();
                                // Four bytes is the least that holds two prefix bytes, the echoed
                                // command and a return code. A shorter reply fails before any of
                                // them is read.
                                if (SolleNix.AISG.AISGComm.msg_in.payload.Length < 4)
                                {
                                    result.UpdateResult(LogTest.Error("Invalid Payload Number of factory commands"));
                                    return result;
                                }
                                // The reply must start with one of the two accepted prefixes and
                                // echo the command sent. On a mismatch nothing is decoded, and the
                                // result stays Pass unless the later flag checks add errors.
                                if ((SolleNix.AISG.AISGComm.msg_in.payload[0] == VID[0] && SolleNix.AISG.AISGComm.msg_in.payload[1] == VID[1]
                                    || SolleNix.AISG.AISGComm.msg_in.payload[0] == VID_NEW[0] && SolleNix.AISG.AISGComm.msg_in.payload[1] == VID_NEW[1])
                                    && SolleNix.AISG.AISGComm.msg_in.payload[2] == Command)
                                {
                                    if (CommandNeedMotorNum(Command)) {
                                        // A reply shorter than six bytes whose byte at position 3
                                        // is 0x0B is treated as an error reply without a motor
                                        // byte. index drops back to 3 so the 0x0B branch reads the
                                        // return code there.
                                        if (SolleNix.AISG.AISGComm.msg_in.payload.Length < 6 && SolleNix.AISG.AISGComm.msg_in.payload[index - 1] == 0x0B) {
                                            index -= 1;
                                        }
                                        else if (SolleNix.AISG.AISGComm.msg_in.payload[index - 1] != (byte)band.MotoNum) {
                                            result.UpdateResult(LogTest.Error("Invalid Motor Num in response."));
                                            return result;
                                        }
                                    }
                                    // Return code 0 selects the decoder, 0x0B selects the error
                                    // branch, and any other value decodes nothing before the flag
                                    // checks.
                                    if (SolleNix.AISG.AISGComm.msg_in.payload[index] == 0)
                                    {
                                        // Scratch values shared by the decoders. Most decoders
                                        // read with ++index, so after each read index names the
                                        // last byte consumed.
                                        byte[] payload = null;
                                        int payloadLength = 0;
                                        
                                        try
                                        {
                                            switch (Command)
                                            {
                                                // Success on 0x40 and 0x41 only sets or clears
                                                // device.Unlocked; no reply data is read.
                                                case 0x40:
                                                    {
                                                        device.Unlocked = true;
                                                        result.results = "Done\r\n";
                                                    }
                                                    break;
                                                case 0x41:
                                                    {
                                                        device.Unlocked = false;
                                                        result.results = "Done\r\n";
                                                    }
                                                    break;
                                                case 0x46:
                                                    {
                                                        // Reads the byte right after the return code; with
                                                        // no motor byte, index goes from 3 to 4.
                                                        result.results = string.Format("Maximum3GPPReleaseVersion: {0}\r\n", SolleNix.AISG.AISGComm.msg_in.payload[++index]);
                                                    }
                                                    break;
                                                case 0x60:
                                                    {
                                                        // With the return code at position 4, bytes 5 to 8
                                                        // are run minutes and six two-byte counters follow
                                                        // at 9 to 20. The four-byte group is converted by
                                                        // Utils.ConvertBytesToUInt in whatever byte order it
                                                        // implements.
                                                        payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results = string.Format("Lifetime Run Minutes: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Lifetime Successful Moves: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Lifetime Failed Moves: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Lifetime Successful Calibrations: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Lifetime Failed Calibrations: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Lifetime Permanent Jams: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        // index names the last byte read, so two more bytes
                                                        // exist only when Length > index + 2. For example,
                                                        // Length 23 with index 20 allows bytes 21 and 22.
                                                        if (SolleNix.AISG.AISGComm.msg_in.payload.Length > index + 2)
                                                        {
                                                            payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            int result_jamRetries= Utils.ConvertBytesToInt(payload);
                                                            result.results += string.Format("Lifetime Motor Jam Retries: {0}\r\n", result_jamRetries);
                                                        }
                                                        // The second optional counter uses the same test
                                                        // after the first has moved index on by two. A reply
                                                        // may therefore carry neither counter, the first
                                                        // only, or both.
                                                        if (SolleNix.AISG.AISGComm.msg_in.payload.Length > index + 2)
                                                        {
                                                            payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            result.results += string.Format("Auto Calibrations: {0}\r\n", Utils.ConvertBytesToInt(payload));
                                                        }
                                                    }
                                                    break;
                                                case 0x61:
                                                    {
                                                        // string.Equals(string) is ordinal and
                                                        // case-sensitive, so only a product number of
                                                        // exactly "COMMRET3" takes the longer layout.
                                                        if (device.ProdNr.Equals("COMMRET3"))
                                                        {
                                                            // Four-byte times go through
                                                            // Utils.ConvertBytesToUInt. Two-byte fields are
                                                            // built inline as low | high << 8: shift binds
                                                            // tighter than |, and C# evaluates the left ++index
                                                            // first. So bytes 0x2C, 0x01 give 0x012C = 300.
                                                            payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            result.results = string.Format("Last Move Start Time: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                            payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            result.results += string.Format("Last Move End Time: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                            result.results += string.Format("Last Move Start Count: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Last Move End Count: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Last Commanded Counts: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            // Degrees are sent in tenths, so 300 becomes 30
                                                            // after the float division.
                                                            result.results += string.Format("Last Move Start Degree: {0}\r\n", (float)(ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8) / 10);
                                                            result.results += string.Format("Last Move End Degree: {0}\r\n", (float)(ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8) / 10);
                                                            result.results += string.Format("Last Commanded Degree: {0}\r\n", (float)(ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8) / 10);
                                                            result.results += string.Format("Last Motor Lowest Speed: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Last Motor Highest Speed: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Last Motor Current Speed: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Last Motor Lowest PWM Output: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Last Motor Highest PWM Output: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Last Motor Current PWM Output: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            result.results += string.Format("Failed Move Start Time: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                            payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            result.results += string.Format("Failed Move End Time: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                            result.results += string.Format("Life Moves Count at Failed Move: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Failed Move Start Count: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            result.results += string.Format("Failed Move Start Degree: {0}\r\n", (float)(ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8) / 10);
                                                            payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            result.results += string.Format("Failed Move Temperature: {0}\r\n", Convert.ToSingle(Utils.ConvertBytesToInt(payload)) / 100f);
                                                            // Voltages and currents are sent in thousandths, so
                                                            // 12500 is shown as 12.5.
                                                            result.results += string.Format("Failed Move Voltage: {0}\r\n", (float)(ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8) / 1000f);
                                                            result.results += string.Format("Failed Idle Current: {0}\r\n", (float)(ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8) / 1000f);
                                                            result.results += string.Format("Failed Motor Current: {0}\r\n", (float)(ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8) / 1000f);
                                                            result.results += string.Format("Failed Motor Lowest Speed: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Failed Motor Highest Speed: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Failed Motor Current Speed: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Failed Motor Lowest PWM Output: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Failed Motor Highest PWM Output: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Failed Motor Current PWM Output: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                        }
                                                        else
                                                        {
                                                            // The non-COMMRET3 layout starts straight away with
                                                            // two-byte counts and degrees and carries no time or
                                                            // speed fields.
                                                            result.results = string.Format("Last Move Start Count: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Last Move End Count: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Last Move Start Degree: {0}\r\n", (float)(ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8) / 10);
                                                            result.results += string.Format("Last Move End Degree: {0}\r\n", (float)(ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8) / 10);
                                                            result.results += string.Format("Last Commanded Counts: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Last Commanded Degree: {0}\r\n", (float)(ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8) / 10);
                                                            result.results += string.Format("Life Moves Count at Failed Move: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Failed Move Start Count: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            result.results += string.Format("Failed Move Start Degree: {0}\r\n", (float)(ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8) / 10);
                                                            payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            // Temperature is converted through
                                                            // Utils.ConvertBytesToInt and shown in hundredths,
                                                            // so 2534 becomes 25.34.
                                                            result.results += string.Format("Failed Move Temperature: {0}\r\n", Convert.ToSingle(Utils.ConvertBytesToInt(payload)) / 100f);
                                                            result.results += string.Format("Failed Move Voltage: {0}\r\n", (float)(ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8) / 1000f);
                                                            result.results += string.Format("Failed Idle Current: {0}\r\n", (float)(ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8) / 1000f);

                                                            // The remaining six fields are optional. Each is
                                                            // read only when two more bytes remain, so a shorter
                                                            // reply just leaves out the trailing lines.
                                                            if (SolleNix.AISG.AISGComm.msg_in.payload.Length > index + 2)
                                                                result.results += string.Format("Failed Motor Current: {0}\r\n", (float)(ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8) / 1000f);
                                                            if (SolleNix.AISG.AISGComm.msg_in.payload.Length > index + 2)
                                                                result.results += string.Format("Failed Encoder Relative Position: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            if (SolleNix.AISG.AISGComm.msg_in.payload.Length > index + 2)
                                                                result.results += string.Format("Failed Encoder Absolute Position: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            if (SolleNix.AISG.AISGComm.msg_in.payload.Length > index + 2)
                                                                result.results += string.Format("Failed Encoder Zero Position: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            if (SolleNix.AISG.AISGComm.msg_in.payload.Length > index + 2)
                                                                result.results += string.Format("Failed Encoder Direction Setting: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            if (SolleNix.AISG.AISGComm.msg_in.payload.Length > index + 2)
                                                                result.results += string.Format("Failed Encoder Align Percentage Error: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                            if (SolleNix.AISG.AISGComm.msg_in.payload.Length > index + 2)
                                                                result.results += string.Format("Failed Encoder Status: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                        }
                                                       
                                                    }
                                                    break;
                                                case 0x65:
                                                    {
                                                        // Eight four-byte counters are read in sequence, so
                                                        // a full reply holds 32 bytes after the return code
                                                        // at position 3.
                                                        payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results = string.Format("Lifetime Run Minutes: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Lifetime Index Successful Moves: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Lifetime Index Failed Moves: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Lifetime Index Successful Calibrations: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Lifetime Sled Successful Retract Moves: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Lifetime Sled Fail Retract Moves: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Lifetime Sled Successful Extend Moves: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Lifetime Sled Fail Extend Moves: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                    }
                                                    break;
                                                case 0x66:
                                                    {
                                                        // The first byte after the return code is shown raw.
                                                        // Everything after it has a fixed size, so a short
                                                        // reply throws into the decoder catch and fails the
                                                        // command.
                                                        result.results = string.Format("Indexing sub-assembly Move: {0}\r\n", SolleNix.AISG.AISGComm.msg_in.payload[++index]);
                                                        payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Last Move Start Time: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Last Move End Time: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        // Temperature is shown in hundredths and voltage in
                                                        // thousandths, both converted through
                                                        // Utils.ConvertBytesToInt.
                                                        result.results += string.Format("Last Move Temperature: {0}\r\n", Convert.ToSingle(Utils.ConvertBytesToInt(payload)) / 100f);
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Last Move Voltage: {0}\r\n", Convert.ToSingle(Utils.ConvertBytesToInt(payload)) / 1000f);
                                                        payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Last Known Index-Rod Position Counts: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        result.results += string.Format("Last Motor Lowest Speed: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                        result.results += string.Format("Last Motor Highest Speed: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                        result.results += string.Format("Last Motor Current Speed: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                        result.results += string.Format("Last Motor Lowest PWM Output: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                        result.results += string.Format("Last Motor Highest PWM Output: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                        result.results += string.Format("Last Motor Current PWM Output: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                        // The failure code is one byte shown as hex through
                                                        // ConvertBytesToHexString; the next raw byte is the
                                                        // jam retry count.
                                                        result.results += "Last Move Failure Code: " + Utils.ConvertBytesToHexString(new byte[1] { SolleNix.AISG.AISGComm.msg_in.payload[++index] }) + "\r\n";
                                                        result.results += string.Format("Last Move Jam Retries Count: {0}\r\n", SolleNix.AISG.AISGComm.msg_in.payload[++index]);

                                                        payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Last Failed Move Start Time: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Last Failed Move End Time: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Last Failed Move Temperature: {0}\r\n", Convert.ToSingle(Utils.ConvertBytesToInt(payload)) / 100f);
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Last Failed Move Voltage: {0}\r\n", Convert.ToSingle(Utils.ConvertBytesToInt(payload)) / 1000f);

                                                        payload = new byte[4] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Last Failed Known Index-Rod Position Counts: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        result.results += string.Format("Last Failed Motor Lowest Speed: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                        result.results += string.Format("Last Failed Motor Highest Speed: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                        result.results += string.Format("Last Failed Motor Current Speed: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                        result.results += string.Format("Last Failed Motor Lowest PWM Output: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                        result.results += string.Format("Last Failed Motor Highest PWM Output: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));
                                                        result.results += string.Format("Last Failed Motor Current PWM Output: {0}\r\n", (ushort)(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8));

                                                        result.results += "Last Failed Move Failure Code: " + Utils.ConvertBytesToHexString(new byte[1] { SolleNix.AISG.AISGComm.msg_in.payload[++index] }) + "\r\n";
                                                        result.results += string.Format("Last Failed Move Jam Retries Count: {0}\r\n", SolleNix.AISG.AISGComm.msg_in.payload[++index]);
                                                    }
                                                    break;
                                                case 0x75:
                                                    {
                                                        // 0x75 replies with one area byte and then six
                                                        // four-byte values: CRC, size and download count for
                                                        // area 1, then for area 2.
                                                        result.results = string.Format("Active Image Area: {0}\r\n", SolleNix.AISG.AISGComm.msg_in.payload[++index]);
                                                        // The four bytes are copied in reply order and
                                                        // passed to BitConverter.ToUInt32, which uses the
                                                        // machine's byte order. On a little-endian host, 01
                                                        // 00 00 00 reads as 1.
                                                        byte[] reversedBytes = new byte[4];
                                                        reversedBytes[0] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[1] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[2] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[3] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        payload = reversedBytes;

                                                        result.results += string.Format("Area 1 Image CRC: {0}\r\n", BitConverter.ToUInt32(payload, 0));
                                                        reversedBytes = new byte[4];
                                                        reversedBytes[0] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[1] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[2] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[3] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        payload = reversedBytes;
                                                        result.results += string.Format("Area 1 Image Size: {0}\r\n", BitConverter.ToUInt32(payload, 0));
                                                        reversedBytes = new byte[4];
                                                        reversedBytes[0] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[1] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[2] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[3] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        payload = reversedBytes;
                                                        result.results += string.Format("Area 1 Download Count: {0}\r\n", BitConverter.ToUInt32(payload, 0));
                                                        reversedBytes = new byte[4];
                                                        reversedBytes[0] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[1] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[2] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[3] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        payload = reversedBytes;
                                                        result.results += string.Format("Area 2 Image CRC: {0}\r\n", BitConverter.ToUInt32(payload, 0));
                                                        reversedBytes = new byte[4];
                                                        reversedBytes[0] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[1] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[2] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[3] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        payload = reversedBytes;
                                                        result.results += string.Format("Area 2 Image Size: {0}\r\n", BitConverter.ToUInt32(payload, 0));
                                                        reversedBytes = new byte[4];
                                                        reversedBytes[0] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[1] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[2] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        reversedBytes[3] = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        payload = reversedBytes;
                                                        result.results += string.Format("Area 2 Download Count: {0}\r\n", BitConverter.ToUInt32(payload, 0));
                                                    }
                                                    break;
                                                case 0xA0:
                                                    {
                                                        // Each 0xA0 field is written into
                                                        // FacotryInfo.Device_Header as well as into the
                                                        // text, so later code can read the header without
                                                        // sending the command again.
                                                        dut.Information.FacotryInfo.Device_Header.MotoNum = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        result.results = "Number of Motors: " + dut.Information.FacotryInfo.Device_Header.MotoNum.ToString() + "\r\n";
                                                        dut.Information.FacotryInfo.Device_Header.AISG_Connector_Num = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        result.results += "Number of AISG Connectors: " + dut.Information.FacotryInfo.Device_Header.AISG_Connector_Num.ToString() + "\r\n";
                                                        // Two-byte values are low byte first: 0x34 then 0x12
                                                        // gives 0x1234 = 4660.
                                                        dut.Information.FacotryInfo.Device_Header.Drive_Moto_Power_Level = SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8;
                                                        result.results += "Motor Power Level: " + dut.Information.FacotryInfo.Device_Header.Drive_Moto_Power_Level.ToString() + "\r\n";
                                                        // index += 1 inside the call moves index to the
                                                        // first model byte and passes that position. Fifteen
                                                        // bytes are read and NUL characters removed.
                                                        dut.Information.FacotryInfo.Device_Header.Antenna_Model = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, index += 1, 15).Replace("\0", "");
                                                        result.results += "Antenna Model Name: " + dut.Information.FacotryInfo.Device_Header.Antenna_Model + "\r\n";
                                                        // Extended products stop after the model and mark
                                                        // boost unsupported. Products for which IsCOMMRET
                                                        // fails on device.ProdNr stop as well, leaving
                                                        // SupportedBoost as it was.
                                                        if (Global.IsExtCOMMRET(dut.Information.ProductType))
                                                        {
                                                            dut.Information.FacotryInfo.SupportedBoost = false;
                                                            break;
                                                        }
                                                        if (!Global.IsCOMMRET(device.ProdNr)) break;
                                                        // index sits on the first model byte, so adding 14
                                                        // lands on the fifteenth, and the next ++index reads
                                                        // the byte after the model.
                                                        index += 14;
                                                        {
                                                            dut.Information.FacotryInfo.Device_Header.Index_Moto_Power_Level = SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8;
                                                            result.results += "Index Moto Power Level: " + dut.Information.FacotryInfo.Device_Header.Index_Moto_Power_Level.ToString() + "\r\n";
                                                            // The boost fields are decoded only when a byte
                                                            // exists past the index motor power level; otherwise
                                                            // SupportedBoost is set to false.
                                                            if (index + 1 < SolleNix.AISG.AISGComm.msg_in.payload.Length)
                                                            {
                                                                payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                                // Boost temperature is in tenths and stored as a
                                                                // decimal, so 250 becomes 25.
                                                                dut.Information.FacotryInfo.Device_Header.Boost_Temperature = Convert.ToDecimal(Utils.ConvertBytesToInt(payload)) / 10;
                                                                result.results += "Boost Temperature: " + dut.Information.FacotryInfo.Device_Header.Boost_Temperature.ToString() + "; \r\n";

                                                                dut.Information.FacotryInfo.Device_Header.Drive_Moto_Boost_Power_Level = SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8;
                                                                result.results += "Drive Motor Boost Power Level: " + dut.Information.FacotryInfo.Device_Header.Drive_Moto_Boost_Power_Level.ToString() + "\r\n";
                                                                dut.Information.FacotryInfo.Device_Header.Index_Moto_Boost_Power_Level = SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8;
                                                                result.results += "Index Motor Boost Power Level: " + dut.Information.FacotryInfo.Device_Header.Index_Moto_Boost_Power_Level.ToString() + "\r\n";
                                                                // Position sensing and drive rod count are optional
                                                                // single bytes, each read when at least one byte
                                                                // remains after index.
                                                                if (SolleNix.AISG.AISGComm.msg_in.payload.Length - index > 1)
                                                                {
                                                                    dut.Information.FacotryInfo.Device_Header.PositionSensing = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                                    result.results += "Position Sensing: " + dut.Information.FacotryInfo.Device_Header.PositionSensing.ToString() + "\r\n";
                                                                }
                                                                if (SolleNix.AISG.AISGComm.msg_in.payload.Length - index > 1)
                                                                {
                                                                    dut.Information.FacotryInfo.Device_Header.DriveRodCount = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                                    result.results += "Drive Rod Count: " + dut.Information.FacotryInfo.Device_Header.DriveRodCount.ToString() + "\r\n";
                                                                }
                                                                dut.Information.FacotryInfo.SupportedBoost = true;
                                                            }
                                                            else
                                                            {
                                                                dut.Information.FacotryInfo.SupportedBoost = false;
                                                            }
                                                        }
                                                    }
                                                    break;
                                                case 0xC7:
                                                    {
                                                        // Three two-byte PWM values are converted by
                                                        // Utils.ConvertBytesToUInt and stored in
                                                        // CRETv3_MotorPWM before the text is built from the
                                                        // stored values.
                                                        dut.Information.FacotryInfo.CRETv3_MotorPWM.Index_PWM = Utils.ConvertBytesToUInt(new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] });
                                                        dut.Information.FacotryInfo.CRETv3_MotorPWM.Drive_PWM = Utils.ConvertBytesToUInt(new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] });
                                                        dut.Information.FacotryInfo.CRETv3_MotorPWM.Push_PWM = Utils.ConvertBytesToUInt(new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] });
                                                        result.results = $"Index PWM: {dut.Information.FacotryInfo.CRETv3_MotorPWM.Index_PWM} \r\n"
                                                                + $"Drive PWM: {dut.Information.FacotryInfo.CRETv3_MotorPWM.Drive_PWM} \r\n"
                                                                + $"Push PWM: {dut.Information.FacotryInfo.CRETv3_MotorPWM.Push_PWM} \r\n";
                                                    }
                                                    break;
                                                case 0xC9:
                                                    {
                                                        // Four single bytes are stored in reply order: index
                                                        // room, index cold, drive room, then drive cold
                                                        // temperature speed.
                                                        dut.Information.FacotryInfo.CRETv3_MotorStartSpeed.IndexSpeedRoomTemperature = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        dut.Information.FacotryInfo.CRETv3_MotorStartSpeed.IndexSpeedColdTemperature = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        dut.Information.FacotryInfo.CRETv3_MotorStartSpeed.DriveSpeedRoomTemperature = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        dut.Information.FacotryInfo.CRETv3_MotorStartSpeed.DriveSpeedColdTemperature = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        result.results = $"Index Speed Room Temperature: {dut.Information.FacotryInfo.CRETv3_MotorStartSpeed.IndexSpeedRoomTemperature} \r\n"
                                                                + $"Index Speed Cold Temperature: {dut.Information.FacotryInfo.CRETv3_MotorStartSpeed.IndexSpeedColdTemperature} \r\n"
                                                                + $"Drive Speed Room Temperature: {dut.Information.FacotryInfo.CRETv3_MotorStartSpeed.DriveSpeedRoomTemperature} \r\n"
                                                                + $"Drive Speed Cold Temperature: {dut.Information.FacotryInfo.CRETv3_MotorStartSpeed.DriveSpeedColdTemperature}";
                                                    }
                                                    break;
                                                case 0xAD:
                                                    {
                                                        // Clearing first means fields absent from a short
                                                        // reply keep their cleared state rather than values
                                                        // from an earlier read.
                                                        dut.Information.FacotryInfo.OEM.ClearOEMAntennaHeaderData();
                                                        // A two-byte vendor code comes first, followed by
                                                        // length-prefixed strings.
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_VENDOR_CODE = Utils.bytesToString(payload);
                                                        result.results += "OEM Vendor Code: " + dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_VENDOR_CODE + "\r\n";

                                                        // Pattern for length-prefixed strings: read the
                                                        // length byte, start the string at the next byte,
                                                        // then add length − 1 so index rests on the string's
                                                        // last byte. With index 6 and a length of 3 at byte
                                                        // 7, the string is bytes 8 to 10 and index ends at
                                                        // 10. A zero length reads no string and leaves index
                                                        // on the length byte.
                                                        payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        if (payloadLength > 0)
                                                        {
                                                            dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_SN_PREFIX = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                            result.results += "OEM serial number prefix: " + dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_SN_PREFIX + "\r\n";
                                                            index += (payloadLength - 1);
                                                        }
                                                        // COMMRET1 and extended products carry six more
                                                        // length-prefixed strings at this point, and other
                                                        // products carry two.
                                                        if (Global.IsCOMMRET1(dut.Information.ProductType) || Global.IsExtCOMMRET(dut.Information.ProductType))
                                                        {
                                                            // Length − index < 2 means no byte follows index, so
                                                            // decoding stops and the remaining OEM fields keep
                                                            // their cleared values. For example, Length 20 with
                                                            // index 19 stops here.
                                                            if ((SolleNix.AISG.AISGComm.msg_in.payload.Length - index) < 2) break;
                                                            payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                            if (payloadLength > 0)
                                                            {
                                                                dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_FACTORY_CODE = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                                result.results += "OEM serial number factory code: " + dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_FACTORY_CODE + "\r\n";
                                                                index += (payloadLength - 1);
                                                            }
                                                            if ((SolleNix.AISG.AISGComm.msg_in.payload.Length - index) < 2) break;
                                                            payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                            if (payloadLength > 0)
                                                            {
                                                                dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_MANUF_YEAR = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                                result.results += "OEM serial number manufacturing year: " + dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_MANUF_YEAR + "\r\n";
                                                                index += (payloadLength - 1);
                                                            }
                                                            if ((SolleNix.AISG.AISGComm.msg_in.payload.Length - index) < 2) break;
                                                            payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                            if (payloadLength > 0)
                                                            {
                                                                dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_MANUF_WEEK = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                                result.results += "OEM serial number manufacturing week: " + dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_MANUF_WEEK + "\r\n";
                                                                index += (payloadLength - 1);
                                                            }
                                                            if ((SolleNix.AISG.AISGComm.msg_in.payload.Length - index) < 2) break;
                                                            payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                            if (payloadLength > 0)
                                                            {
                                                                dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_SEQUENCE_NUMBER = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                                result.results += "OEM serial number running sequence number: " + dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_SEQUENCE_NUMBER + "\r\n";
                                                                index += (payloadLength - 1);
                                                            }
                                                            if ((SolleNix.AISG.AISGComm.msg_in.payload.Length - index) < 2) break;
                                                            payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                            if (payloadLength > 0)
                                                            {
                                                                dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_SN_SUFFFIX = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                                result.results += "OEM serial number suffix: " + dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_SN_SUFFFIX + "\r\n";
                                                                index += (payloadLength - 1);
                                                            }
                                                            if ((SolleNix.AISG.AISGComm.msg_in.payload.Length - index) < 2) break;
                                                            payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                            if (payloadLength > 0)
                                                            {
                                                                dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_ANTENNA_MODEL = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                                result.results += "OEM antenna model number: " + dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_ANTENNA_MODEL + "\r\n";
                                                                index += (payloadLength - 1);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if ((SolleNix.AISG.AISGComm.msg_in.payload.Length - index) < 2) break;
                                                            payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                            if (payloadLength > 0)
                                                            {
                                                                dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_SEQUENCE_NUMBER = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                                result.results += "OEM serial number running serial number: " + dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_SEQUENCE_NUMBER + "\r\n";
                                                                index += (payloadLength - 1);
                                                            }
                                                            if ((SolleNix.AISG.AISGComm.msg_in.payload.Length - index) < 2) break;
                                                            payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                            if (payloadLength > 0)
                                                            {
                                                                dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_SN_SUFFFIX = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                                result.results += "OEM serial number suffix: " + dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_SN_SUFFFIX + "\r\n";
                                                                index += (payloadLength - 1);
                                                            }
                                                        }
                                                        // For every product type the header ends with a
                                                        // product number string and a two-byte configuration
                                                        // mask, each read only when bytes remain.
                                                        if ((SolleNix.AISG.AISGComm.msg_in.payload.Length - index) < 2) break;
                                                        payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        if (payloadLength > 0)
                                                        {
                                                            dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_PRODUCT_NUMBER = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                            result.results += "OEM product number: " + dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_PRODUCT_NUMBER + "\r\n";
                                                            index += (payloadLength - 1);
                                                        }
                                                        if ((SolleNix.AISG.AISGComm.msg_in.payload.Length - index) < 2) break;
                                                        dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_CONFIGURATION_MASK = Utils.ConvertBytesToUInt(new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] });
                                                        result.results += string.Format("Configuration Mask: {0}\r\n", dut.Information.FacotryInfo.OEM.OEM_ANTENNA_HEADER_CONFIGURATION_MASK);

                                                    }
                                                    break;
                                                case 0xAF:
                                                    {
                                                        // 0xAF reads a single length-prefixed model string.
                                                        // With length 0 the model keeps its cleared value,
                                                        // but the line is still added to the text.
                                                        dut.Information.FacotryInfo.OEM.ClearOEMAntennaBandData();
                                                        payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        if (payloadLength > 0)
                                                        {
                                                            dut.Information.FacotryInfo.OEM.OEM_ANTENNA_BAND_DATA_ANTENNA_MODEL = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                        }
                                                        result.results += "OEM Antenna Model Name: " + dut.Information.FacotryInfo.OEM.OEM_ANTENNA_BAND_DATA_ANTENNA_MODEL + "\r\n";
                                                    }
                                                    break;
                                                case 0xC3:
                                                    {
                                                        // Two length-prefixed strings follow, hardware
                                                        // version then software version; the second is read
                                                        // only when a byte remains after the first.
                                                        dut.Information.FacotryInfo.OEM.ClearOEMVersion();
                                                        payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        if (payloadLength > 0)
                                                        {
                                                            dut.Information.FacotryInfo.OEM.OEM_HW_VER = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                            index += (payloadLength - 1);
                                                        }
                                                        if ((SolleNix.AISG.AISGComm.msg_in.payload.Length - index) < 2) break;
                                                        payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        if (payloadLength > 0)
                                                        {
                                                            dut.Information.FacotryInfo.OEM.OEM_SW_VER = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                            index += (payloadLength - 1);
                                                        }
                                                        // This assignment replaces any text built earlier in
                                                        // the exchange, and the software version line has no
                                                        // trailing line break.
                                                        result.results = "OEM HW Version:" + dut.Information.FacotryInfo.OEM.OEM_HW_VER + "\r\n" + "OEM SW Version:" + dut.Information.FacotryInfo.OEM.OEM_SW_VER;
                                                    }
                                                    break;
                                                case 0xC1:
                                                    {
                                                        // Two bytes after the return code are consumed, but
                                                        // only the first becomes GearRatio; the text is
                                                        // prefixed with dut.Information.DeviceID.
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.GearRatio = payload[0];
                                                        result.results = dut.Information.DeviceID + " Gear Ratio: " + dut.Information.FacotryInfo.GearRatio.ToString() + "\r\n";
                                                    }
                                                    break;
                                                case 0xE8:
                                                    {
                                                        // A local catch handles a short reply here, so
                                                        // fields stored and text added before the exception
                                                        // are kept and the error is added to the result.
                                                        try
                                                        {
                                                            // One byte after the return code is skipped before
                                                            // the six two-byte fields are read.
                                                            index++;

                                                            result.results = "";

                                                            payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            // Tilt, roll and azimuth are sent in tenths, so 153
                                                            // becomes 15.3; the X, Y and Z sense values that
                                                            // follow are stored unscaled.
                                                            dut.Information.FacotryInfo.Position_Sensing.Tilt = Convert.ToSingle(Utils.ConvertBytesToInt(payload)) / 10;
                                                            result.results += "Position_Sensing_Tilt: " + dut.Information.FacotryInfo.Position_Sensing.Tilt.ToString() + "\r\n";

                                                            payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            dut.Information.FacotryInfo.Position_Sensing.Roll = Convert.ToSingle(Utils.ConvertBytesToInt(payload)) / 10;
                                                            result.results += "Position_Sensing_Roll: " + dut.Information.FacotryInfo.Position_Sensing.Roll.ToString() + "\r\n";

                                                            payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            dut.Information.FacotryInfo.Position_Sensing.Azimuth = Convert.ToSingle(Utils.ConvertBytesToInt(payload)) / 10;
                                                            result.results += "Position_Sensing_Azimuth: " + dut.Information.FacotryInfo.Position_Sensing.Azimuth.ToString() + "\r\n";

                                                            payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            dut.Information.FacotryInfo.Position_Sensing.XSense = Utils.ConvertBytesToInt(payload);
                                                            result.results += "Position_Sensing_XSense: " + dut.Information.FacotryInfo.Position_Sensing.XSense.ToString() + "\r\n";

                                                            payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            dut.Information.FacotryInfo.Position_Sensing.YSense = Utils.ConvertBytesToInt(payload);
                                                            result.results += "Position_Sensing_YSense: " + dut.Information.FacotryInfo.Position_Sensing.YSense.ToString() + "\r\n";

                                                            payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            dut.Information.FacotryInfo.Position_Sensing.ZSense = Utils.ConvertBytesToInt(payload);
                                                            result.results += "Position_Sensing_ZSense: " + dut.Information.FacotryInfo.Position_Sensing.ZSense.ToString() + "\r\n";
                                                        }
                                                        catch (Exception exc)
                                                        {
                                                            result.UpdateResult(LogTest.Error(exc.Message + "\r\n"));
                                                        }

                                                    }
                                                    break;
                                                case 0xBF:
                                                    {
                                                        // The byte count is Length − index − 1, covering
                                                        // everything after the return code. For example,
                                                        // Length 9 with index 3 decodes five bytes.
                                                        try
                                                        {
                                                            // The data after the return code is decoded as UTF-8.
                                                            result.results = "AISG Vendor Code: " + Encoding.UTF8.GetString(SolleNix.AISG.AISGComm.msg_in.payload, index + 1, SolleNix.AISG.AISGComm.msg_in.payload.Length - index - 1) + " \r\n";
                                                        }
                                                        catch (Exception exc)
                                                        {
                                                            result.UpdateResult(LogTest.Error(exc.Message + "\r\n"));
                                                        }

                                                    }

                                                    break;
                                                case 0xE9:
                                                    {
                                                        try
                                                        {

                                                            // The expected and actual positions are stored on
                                                            // the motor's band, so later code can compare them
                                                            // without another exchange.
                                                            payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            band.E9_ExpectedPosition = Utils.ConvertBytesToUInt(payload);
                                                            result.results = "Expected_Position: " + band.E9_ExpectedPosition.ToString() + "\r\n";

                                                            payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            band.E9_ActualPosition = Utils.ConvertBytesToUInt(payload);
                                                            result.results += "Actual_Position: " + band.E9_ActualPosition.ToString() + "\r\n";
                                                        }
                                                        catch (Exception exc)
                                                        {
                                                            result.UpdateResult(LogTest.Error(exc.Message + "\r\n"));
                                                        }

                                                    }

                                                    break;
                                                case 0xA4:
                                                    {
                                                        // The table starts at fixed offset 5, after the
                                                        // prefix, command, motor byte and return code, and
                                                        // holds four bytes per entry. Length 13 gives (13 −
                                                        // 5) / 4 = 2 entries, while Length 12 leaves
                                                        // remainder 3 and is rejected with the tables
                                                        // untouched.
                                                        if ((SolleNix.AISG.AISGComm.msg_in.payload.Length - 5) % 4 != 0)
                                                        {
                                                            result.UpdateResult(LogTest.Error("Invalid Tilt_Values or Sensor_Values length.\r\n"));
                                                        }
                                                        else
                                                        {
                                                            // Both lists are cleared and filled together, so
                                                            // TiltTable[i] and SensorTable[i] stay paired entry
                                                            // by entry.
                                                            band.BandData.TiltTable.Clear();
                                                            band.BandData.SensorTable.Clear();
                                                            result.results = "Tilt\t Position\t\r\n";
                                                            for (var i = 0; i < (SolleNix.AISG.AISGComm.msg_in.payload.Length - 5) / 4; i++)
                                                            {

                                                                // Entry i holds tilt at 5 + 4i and position at 5 +
                                                                // 4i + 2, each low byte first; for i = 1 that is
                                                                // bytes 9–10 and 11–12.
                                                                int tilt = SolleNix.AISG.AISGComm.msg_in.payload[5 + i * 4] | SolleNix.AISG.AISGComm.msg_in.payload[5 + i * 4 + 1] << 8;
                                                                band.BandData.TiltTable.Add(tilt);

                                                                int position = SolleNix.AISG.AISGComm.msg_in.payload[5 + i * 4 + 2] | SolleNix.AISG.AISGComm.msg_in.payload[5 + i * 4 + 3] << 8;
                                                                band.BandData.SensorTable.Add(position);

                                                                // Tilt is printed in tenths, so a stored 45 prints
                                                                // as 4.5 while the table keeps 45.
                                                                result.results += Convert.ToSingle(tilt) / 10 + "\t " + position + "\t\r\n";
                                                            }
                                                        }
                                                    }
                                                    break;

                                                case 0xE1:
                                                    {
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        // Temperature is in hundredths and stored as a
                                                        // decimal, so 2150 becomes 21.5.
                                                        dut.Information.FacotryInfo.Temperature = Convert.ToDecimal(Utils.ConvertBytesToInt(payload)) / 100;
                                                        result.results = "Temp: " + dut.Information.FacotryInfo.Temperature.ToString() + "; \r\n";
                                                    }
                                                    break;

                                                case 0xA9:
                                                    {
                                                        // A count byte follows the return code, and each
                                                        // entry takes four bytes: band number, a
                                                        // one-character drive rod ID and a two-character
                                                        // array ID. A count of 2 therefore needs eight bytes
                                                        // after the count.
                                                        dut.Information.FacotryInfo.AntennaDriveConfigs.Clear();
                                                        payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        result.results = "";
                                                        for (var i = 0; i < payloadLength; i++)
                                                        {
                                                            AntennaDriveConfig antennaDriveConfig = new AntennaDriveConfig();
                                                            antennaDriveConfig.Band_Num = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                            result.results += "[Band" + antennaDriveConfig.Band_Num.ToString() + "] \r\n";
                                                            payload = new byte[1] { SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            antennaDriveConfig.DriveRodID = Utils.bytesToString(payload);
                                                            result.results += "Drive Rod ID: " + antennaDriveConfig.DriveRodID + " \r\n";
                                                            payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            antennaDriveConfig.Array_ID = Utils.bytesToString(payload);
                                                            result.results += "Array ID: " + antennaDriveConfig.Array_ID + " \r\n";
                                                            dut.Information.FacotryInfo.AntennaDriveConfigs.Add(antennaDriveConfig);
                                                            result.results += " \r\n";
                                                        }
                                                    }
                                                    break;

                                                case 0xA2:
                                                    {
                                                        // The band's motor number is copied into BandData so
                                                        // the stored data carries it.
                                                        band.BandData.MotoNum = band.MotoNum;
                                                        band.BandData.Connector_Num = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        result.results = "Connector_Num: " + band.BandData.Connector_Num.ToString() + "; \r\n";

                                                        band.BandData.Sensor_Length = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        result.results += "Sensor_Length: " + band.BandData.Sensor_Length.ToString() + "; \r\n";
                                                        // The layout varies by product. Travel_Range is
                                                        // absent for COMMRET2, Screw_Pitch is present only
                                                        // for extended products, and Overshoot_Amount takes
                                                        // two bytes for extended products and one otherwise;
                                                        // each choice shifts all later offsets.
                                                        if(!Global.IsCOMMRET2(dut.Information.ProductType))
                                                        {
                                                            band.BandData.Travel_Range = SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8;
                                                            result.results += "Travel_Range: " + band.BandData.Travel_Range.ToString() + "; \r\n";
                                                        }
                                                        if (Global.IsExtCOMMRET(dut.Information.ProductType))
                                                        {
                                                            band.BandData.Screw_Pitch = SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8;
                                                            // Screw_Pitch is stored as received; only the text
                                                            // shows it multiplied by 10000.
                                                            result.results += "Screw_Pitch: " + (band.BandData.Screw_Pitch * 10000).ToString() + "; \r\n";
                                                        }
                                                        band.BandData.Data_Pairs_Num = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        result.results += "Number_Of_Points: " + band.BandData.Data_Pairs_Num.ToString() + "; \r\n";
                                                        band.BandData.Overshoot_Direction = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        result.results += "Overshoot_Direction: " + band.BandData.Overshoot_Direction.ToString() + "; \r\n";
                                                        if (Global.IsExtCOMMRET(dut.Information.ProductType))
                                                        {
                                                            band.BandData.Overshoot_Amount = SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8;
                                                            result.results += "Overshoot_Amount: " + band.BandData.Overshoot_Amount.ToString() + "; \r\n";
                                                        }
                                                        else
                                                        {
                                                            band.BandData.Overshoot_Amount = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                            result.results += "Overshoot_Amount: " + band.BandData.Overshoot_Amount.ToString() + "; \r\n";
                                                        }
                                                        band.BandData.Min_Tilt = SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8;
                                                        // Tilt limits are in tenths, so 900 is reported as
                                                        // 90.
                                                        result.results += "Min_Tilt: " + (band.BandData.Min_Tilt / 10.0).ToString() + "; \r\n";
                                                        band.BandData.Max_Tilt = SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8;
                                                        result.results += "Max_Tilt: " + (band.BandData.Max_Tilt / 10.0).ToString() + "; \r\n";

                                                        // These are the start values for a running minimum
                                                        // and maximum over the five band masks. If no mask
                                                        // matches any operating band, they are stored
                                                        // unchanged.
                                                        double LowFreq = (double)999999999;
                                                        double HighFreq = (double)0;

                                                        // Each band mask is a two-byte value formatted as
                                                        // four uppercase hex digits, such as 0x0105 as
                                                        // "0105", and looked up for its field. Matching
                                                        // bands lower LowFreq to their smallest Freq_Min and
                                                        // raise HighFreq to their largest Freq_Max.
                                                        band.BandData.Operation_Band0x03 = Convert.ToUInt16(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8);
                                                        result.results += "Operation_Band0x03: " + band.BandData.Operation_Band0x03.ToString("X4") + "; \r\n";
                                                        List<OperatingBand> operatingBandList = ThreeGPP_Release_Operation_Bands.GetOperatingBand(enumFieldNo.enumAntennaFreqBands0x03, band.BandData.Operation_Band0x03.ToString("X4"));
                                                        if (operatingBandList.Count() > 0)
                                                        {
                                                            LowFreq = Math.Min(LowFreq, operatingBandList.Min(o => o.Freq_Min));
                                                            HighFreq = Math.Max(HighFreq, operatingBandList.Max(o => o.Freq_Max));
                                                        }
                                                        string bandFreqRanges = string.Join("; ", operatingBandList.Select(o => o.Freq_Range));
                                                        result.results += "Operation_Band0x03 Frequency: " + bandFreqRanges + "; \r\n";


                                                        band.BandData.Operation_Band0x08 = Convert.ToUInt16(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8);
                                                        result.results += "Operation_Band0x08: " + band.BandData.Operation_Band0x08.ToString("X4") + "; \r\n";
                                                        operatingBandList = ThreeGPP_Release_Operation_Bands.GetOperatingBand(enumFieldNo.enumAntennaFreqBands0x08, band.BandData.Operation_Band0x08.ToString("X4"));
                                                        if (operatingBandList.Count() > 0)
                                                        {
                                                            LowFreq = Math.Min(LowFreq, operatingBandList.Min(o => o.Freq_Min));
                                                            HighFreq = Math.Max(HighFreq, operatingBandList.Max(o => o.Freq_Max));
                                                        }
                                                        bandFreqRanges = string.Join("; ", operatingBandList.Select(o => o.Freq_Range));
                                                        result.results += "Operation_Band0x08 Frequency: " + bandFreqRanges + "; \r\n";

                                                        band.BandData.Operation_Band0x09 = Convert.ToUInt16(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8);
                                                        result.results += "Operation_Band0x09: " + band.BandData.Operation_Band0x09.ToString("X4") + "; \r\n";
                                                        operatingBandList = ThreeGPP_Release_Operation_Bands.GetOperatingBand(enumFieldNo.enumAntennaFreqBands0x09, band.BandData.Operation_Band0x09.ToString("X4"));
                                                        if (operatingBandList.Count() > 0)
                                                        {
                                                            LowFreq = Math.Min(LowFreq, operatingBandList.Min(o => o.Freq_Min));
                                                            HighFreq = Math.Max(HighFreq, operatingBandList.Max(o => o.Freq_Max));
                                                        }
                                                        bandFreqRanges = string.Join("; ", operatingBandList.Select(o => o.Freq_Range));
                                                        result.results += "Operation_Band0x09 Frequency: " + bandFreqRanges + "; \r\n";

                                                        band.BandData.Operation_Band0x0A = Convert.ToUInt16(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8);
                                                        result.results += "Operation_Band0x0A: " + band.BandData.Operation_Band0x0A.ToString("X4") + "; \r\n";
                                                        operatingBandList = ThreeGPP_Release_Operation_Bands.GetOperatingBand(enumFieldNo.enumAntennaFreqBands0x0A, band.BandData.Operation_Band0x0A.ToString("X4"));
                                                        if (operatingBandList.Count() > 0)
                                                        {
                                                            LowFreq = Math.Min(LowFreq, operatingBandList.Min(o => o.Freq_Min));
                                                            HighFreq = Math.Max(HighFreq, operatingBandList.Max(o => o.Freq_Max));
                                                        }
                                                        bandFreqRanges = string.Join("; ", operatingBandList.Select(o => o.Freq_Range));
                                                        result.results += "Operation_Band0x0A Frequency: " + bandFreqRanges + "; \r\n";

                                                        band.BandData.Operation_Band0x0B = Convert.ToUInt16(SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8);
                                                        result.results += "Operation_Band0x0B: " + band.BandData.Operation_Band0x0B.ToString("X4") + "; \r\n";
                                                        operatingBandList = ThreeGPP_Release_Operation_Bands.GetOperatingBand(enumFieldNo.enumAntennaFreqBands0x0B, band.BandData.Operation_Band0x0B.ToString("X4"));
                                                        if (operatingBandList.Count() > 0)
                                                        {
                                                            LowFreq = Math.Min(LowFreq, operatingBandList.Min(o => o.Freq_Min));
                                                            HighFreq = Math.Max(HighFreq, operatingBandList.Max(o => o.Freq_Max));
                                                        }
                                                        bandFreqRanges = string.Join("; ", operatingBandList.Select(o => o.Freq_Range));
                                                        result.results += "Operation_Band0x0B Frequency: " + bandFreqRanges + "; \r\n";

                                                        band.BandData.LowFreq = LowFreq;
                                                        band.BandData.HighFreq = HighFreq;
                                                        result.results += $"Low Frequency: {LowFreq} MHz, High Frequency {HighFreq} MHz;\r\n";

                                                        band.BandData.Beamwidth_Value1 = SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8;
                                                        result.results += "Beamwidth_Value1: " + band.BandData.Beamwidth_Value1.ToString() + "; \r\n";
                                                        band.BandData.Beamwidth_Value2 = SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8;
                                                        result.results += "Beamwidth_Value2: " + band.BandData.Beamwidth_Value2.ToString() + "; \r\n";
                                                        band.BandData.Beamwidth_Value3 = SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8;
                                                        result.results += "Beamwidth_Value3: " + band.BandData.Beamwidth_Value3.ToString() + "; \r\n";
                                                        band.BandData.Beamwidth_Value4 = SolleNix.AISG.AISGComm.msg_in.payload[++index] | SolleNix.AISG.AISGComm.msg_in.payload[++index] << 8;
                                                        result.results += "Beamwidth_Value4: " + band.BandData.Beamwidth_Value4.ToString() + "; \r\n";
                                                        // Gains are single bytes in tenths, so 165 is
                                                        // reported as 16.5.
                                                        band.BandData.Gain_Value1 = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        result.results += "Gain_Value1: " + (band.BandData.Gain_Value1 / 10.0).ToString() + "; \r\n";
                                                        band.BandData.Gain_Value2 = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        result.results += "Gain_Value2: " + (band.BandData.Gain_Value2 / 10.0).ToString() + "; \r\n";
                                                        band.BandData.Gain_Value3 = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        result.results += "Gain_Value3: " + (band.BandData.Gain_Value3 / 10.0).ToString() + "; \r\n";
                                                        band.BandData.Gain_Value4 = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        result.results += "Gain_Value4: " + (band.BandData.Gain_Value4 / 10.0).ToString() + "; \r\n";
                                                        // A product type of exactly "COMMRET1" ends the
                                                        // record here. Others carry a two-character array ID
                                                        // and a one-character drive rod ID after the gains.
                                                        if (dut.Information.ProductType.Equals("COMMRET1")) break;
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        band.BandData.Array_ID = Utils.bytesToString(payload);
                                                        result.results += "Array ID: " + band.BandData.Array_ID + "; \r\n";
                                                        payload = new byte[1] { SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        band.BandData.Drive_Rod_ID = Utils.bytesToString(payload);
                                                        result.results += "Drive Rod ID: " + band.BandData.Drive_Rod_ID + "; \r\n";
                                                    }
                                                    break;

                                                case 0xE0:
                                                    {
                                                        // Telemetry scales: temperature is in hundredths of
                                                        // a degree, both voltages in thousandths of a volt,
                                                        // and current in ten-thousandths of an ampere, so
                                                        // 5000 shows as 0.5A.
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.Telemetry.Temp = Utils.ConvertBytesToInt(payload);
                                                        result.results = "TEMP: " + (Convert.ToSingle(dut.Information.FacotryInfo.Telemetry.Temp) / 100).ToString() + "C\r\n";
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.Telemetry.OrdVolt = Utils.ConvertBytesToInt(payload);
                                                        result.results += "OrdVolt: " + (Convert.ToSingle(dut.Information.FacotryInfo.Telemetry.OrdVolt) / 1000).ToString() + "V\r\n";
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.Telemetry.AISG1Volt = Utils.ConvertBytesToInt(payload);
                                                        result.results += "AISG1Volt: " + (Convert.ToSingle(dut.Information.FacotryInfo.Telemetry.AISG1Volt) / 1000).ToString() + "V\r\n";
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.Telemetry.Current = Utils.ConvertBytesToInt(payload);
                                                        result.results += "Current: " + (Convert.ToSingle(dut.Information.FacotryInfo.Telemetry.Current) / 10000).ToString() + "A\r\n";
                                                        // ++index is evaluated before Length − index, so the
                                                        // count covers exactly the bytes from the new index
                                                        // to the end. For example, Length 14 with index 12
                                                        // reads the single byte at 13.
                                                        dut.Information.FacotryInfo.Telemetry.ProtocolMode = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index,
                                                            SolleNix.AISG.AISGComm.msg_in.payload.Length - index);
                                                        result.results += "ProtocolMode: " + dut.Information.FacotryInfo.Telemetry.ProtocolMode.ToString() + "\r\n";
                                                    }
                                                    break;

                                                case 0xf2:
                                                    {
                                                        // One byte after the return code is turned into a
                                                        // name by ConvertBytesToResetCause.
                                                        var reset_cause = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        string res = ConvertBytesToResetCause(reset_cause);
                                                        result.results = "Reset Cause: " + res + "\r\n";      
                                                    }
                                                    break;

                                                case 0xD1:
                                                    {
                                                        // This is the same fixed-offset table as 0xA4,
                                                        // except that each entry holds position first and
                                                        // tilt second.
                                                        if ((SolleNix.AISG.AISGComm.msg_in.payload.Length - 5) % 4 != 0)
                                                        {
                                                            result.UpdateResult(LogTest.Error("Invalid Tilt_Values or Sensor_Values length."));
                                                        }
                                                        else
                                                        {
                                                            band.BandData.TiltTable.Clear();
                                                            band.BandData.SensorTable.Clear();
                                                            result.results = "Tilt\t Position\t\r\n";
                                                            for (var i = 0; i < (SolleNix.AISG.AISGComm.msg_in.payload.Length - 5) / 4; i++)
                                                            {
                                                                band.BandData.MotoNum = band.MotoNum;
                                                                int position = SolleNix.AISG.AISGComm.msg_in.payload[5 + i * 4] | SolleNix.AISG.AISGComm.msg_in.payload[5 + i * 4 + 1] << 8;
                                                                band.BandData.SensorTable.Add(position);

                                                                int tilt = SolleNix.AISG.AISGComm.msg_in.payload[5 + i * 4 + 2] | SolleNix.AISG.AISGComm.msg_in.payload[5 + i * 4 + 3] << 8;
                                                                band.BandData.TiltTable.Add(tilt);

                                                                result.results += Convert.ToSingle(tilt) / 10 + "\t " + position + "\t\r\n";
                                                            }
                                                        }
                                                    }
                                                    break;

                                                case 0xD3:
                                                    {
                                                        // The position is stored on the band only when one
                                                        // exists; the text is produced either way.
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        UInt32 position = Utils.ConvertBytesToUInt(payload);
                                                        if (band != null)
                                                            band.CurrentSensorPosition = position;
                                                        result.results = "Current Position: " + position.ToString() + "\r\n";
                                                    }
                                                    break;

                                                case 0xE4:
                                                    {
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.Encoder.AbsolutePosition = Utils.ConvertBytesToUInt(payload);
                                                        result.results = "AbsolutePosition:" + dut.Information.FacotryInfo.Encoder.AbsolutePosition.ToString() + "\r\n";
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.Encoder.RelativePosition = Utils.ConvertBytesToUInt(payload);
                                                        result.results += "RelativePosition:" + dut.Information.FacotryInfo.Encoder.RelativePosition.ToString() + "\r\n";
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.Encoder.ZeroPositionReading = Utils.ConvertBytesToUInt(payload);
                                                        result.results += "ZeroPositionReading:" + dut.Information.FacotryInfo.Encoder.ZeroPositionReading.ToString() + "\r\n";
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.Encoder.DirectionSetting = Utils.ConvertBytesToUInt(payload);
                                                        result.results += "DirectionSetting:" + dut.Information.FacotryInfo.Encoder.DirectionSetting.ToString() + "\r\n";
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.Encoder.Status = Utils.ConvertBytesToUInt(payload);
                                                        result.results += "Status:" + dut.Information.FacotryInfo.Encoder.Status.ToString() + "\r\n";
                                                    }
                                                    break;

                                                case 0xE3:
                                                    {
                                                        // Tilt and sensor counts are also copied into
                                                        // CurrentTilt and CurrentSensorPosition, so the
                                                        // band's current state follows this reply. The final
                                                        // field is a single byte.
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        band.ActualTilt = Utils.ConvertBytesToUInt(payload);
                                                        band.CurrentTilt = band.ActualTilt;
                                                        result.results = "ActualTilt: " + band.ActualTilt.ToString() + "\r\n";
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        band.StoredTilt = Utils.ConvertBytesToUInt(payload);
                                                        result.results += "StoredTilt: " + band.StoredTilt.ToString() + "\r\n";
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        band.ActualCounts = Utils.ConvertBytesToUInt(payload);
                                                        band.CurrentSensorPosition = band.ActualCounts;
                                                        result.results += "ActualCounts: " + band.ActualCounts.ToString() + "\r\n";
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        band.MaxRetractedSensorPosition = Utils.ConvertBytesToUInt(payload);
                                                        result.results += "MaxRetractedSensorPosition: " + band.MaxRetractedSensorPosition.ToString() + "\r\n";
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        band.MaxExtendedSensorPosition = Utils.ConvertBytesToUInt(payload);
                                                        result.results += "MaxExtendedSensorPosition: " + band.MaxExtendedSensorPosition.ToString() + "\r\n";
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        band.OverallSensorRange = Utils.ConvertBytesToUInt(payload);
                                                        result.results += "OverallSensorRange: " + band.OverallSensorRange.ToString() + "\r\n";
                                                        payload = new byte[1] { SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        band.ThreeGPPReleaseID = Utils.ConvertBytesToUInt(payload);
                                                        result.results += "3GPPReleaseID: " + band.ThreeGPPReleaseID.ToString() + "\r\n";
                                                    }
                                                    break;

                                                case 0xB7:
                                                    {
                                                        // Two length-prefixed dates follow. With the return
                                                        // code at 3 and a length of 8 at byte 4, bytes 5–12
                                                        // are read, and index (left at 5 by the read) plus 8
                                                        // gives 13, the second length byte. With length 0,
                                                        // index is moved to 5 by hand so the same addition
                                                        // also lands on 5.
                                                        payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        dut.Information.FacotryInfo.SWBuildDate = string.Empty;
                                                        dut.Information.FacotryInfo.HWBuildDate = string.Empty;
                                                        result.results = "";
                                                        if (payloadLength > 0)
                                                        {
                                                            dut.Information.FacotryInfo.HWBuildDate = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                            result.results = "Production Date: " + dut.Information.FacotryInfo.HWBuildDate + "\r\n";
                                                        }
                                                        else
                                                        {
                                                            dut.Information.FacotryInfo.HWBuildDate = "Not set";
                                                            result.results = "Production Date: Not set";
                                                            index++;
                                                        }
                                                        index += payloadLength;
                                                        // Unlike the other length reads, this one does not
                                                        // pre-increment, because index already names the
                                                        // second length byte.
                                                        payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[index];
                                                        if (payloadLength > 0)
                                                        {
                                                            dut.Information.FacotryInfo.SWBuildDate = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                            result.results += "SW Build Date: " + dut.Information.FacotryInfo.SWBuildDate + "\r\n";
                                                        }
                                                        else
                                                        {
                                                            dut.Information.FacotryInfo.SWBuildDate = "Not set";
                                                            result.results += "SW Build Date: Not set\r\n";
                                                        }
                                                    }
                                                    break;
                                                case 0xB4:
                                                    {
                                                        // A zero-length serial leaves PCBSN and the text as
                                                        // they were.
                                                        payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        if (payloadLength > 0)
                                                        {
                                                            dut.Information.FacotryInfo.PCBSN = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                            result.results = "PCB Serial: " + dut.Information.FacotryInfo.PCBSN + "\r\n";
                                                        }

                                                    }
                                                    break;
                                                case 0xD5:
                                                    {
                                                        // 0xD5 stores both range ends on the band: the
                                                        // retracted end first, then the extended end.
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        band.MaxRetractedSensorPosition = Utils.ConvertBytesToUInt(payload);
                                                        result.results = "MaxRetractedPosition: " + band.MaxRetractedSensorPosition.ToString() + "\r\n";
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        band.MaxExtendedSensorPosition = Utils.ConvertBytesToUInt(payload);
                                                        result.results += "MaxExtendedSensorPosition: " + band.MaxExtendedSensorPosition.ToString() + "\r\n";
                                                    }
                                                    break;
                                                case 0xAA:
                                                    {
                                                        // The reply is a run of type-tagged records, read
                                                        // until an unknown type byte appears or no byte
                                                        // remains past index. Type 1 is a length-prefixed
                                                        // model string. Type 2 is a length byte, a port
                                                        // byte, a protocol mode byte and length − 2 drive
                                                        // rod characters.
                                                        dut.Information.FacotryInfo.AntennaConfigData.AntModel = string.Empty;
                                                        dut.Information.FacotryInfo.AntennaConfigData.AISGBusMap.Clear();
                                                        result.results = "";
                                                        // Bus maps are numbered from 1 in reply order, and
                                                        // empty ones are counted too.
                                                        int BusMapId = 1;
                                                        do
                                                        {
                                                            int sepType = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                            if (sepType == 1)
                                                            {
                                                                payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                                if (payloadLength == 0)
                                                                {
                                                                    dut.Information.FacotryInfo.AntennaConfigData.AntModel = string.Empty;
                                                                    result.results = "Antenna Model: NULL\r\n";
                                                                }
                                                                else
                                                                {
                                                                    dut.Information.FacotryInfo.AntennaConfigData.AntModel = Utils.bytesToString(SolleNix.AISG.AISGComm.msg_in.payload, ++index, payloadLength);
                                                                    result.results = "Antenna Model: " + dut.Information.FacotryInfo.AntennaConfigData.AntModel + "\r\n";
                                                                    index += (payloadLength - 1);
                                                                }
                                                            }
                                                            else if (sepType == 2)
                                                            {
                                                                BusMap busMap = new BusMap();
                                                                payloadLength = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                                if (payloadLength == 0)
                                                                {
                                                                    result.results += string.Format("Bus Map {0}: NULL\r\n", BusMapId++);
                                                                }
                                                                else
                                                                {
                                                                    busMap.AISGPortNum = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                                    result.results += string.Format("Bus Map {0}:\r\nAISG Port Num: ", BusMapId++) + busMap.AISGPortNum.ToString() + "\r\n";
                                                                    busMap.ProtocolMode = (enumProtocolMode)(SolleNix.AISG.AISGComm.msg_in.payload[++index]);
                                                                    result.results += "AISG Port" + busMap.AISGPortNum.ToString() + " Protocol Mode: " + dut.ConvertProtocolMode2String(busMap.ProtocolMode) + "\r\n";
                                                                    // Example: a length of 4 gives the port, the mode
                                                                    // and two rod characters, each added to
                                                                    // busMap.DriveRodID.
                                                                    if (payloadLength > 2)
                                                                    {
                                                                        result.results += "Assigned Rod ID: ";
                                                                        for (var i = 0; i < payloadLength - 2; i++)
                                                                        {
                                                                            char c = Convert.ToChar(SolleNix.AISG.AISGComm.msg_in.payload[++index]);
                                                                            busMap.DriveRodID.Add(c);
                                                                            result.results += c.ToString() + ",";
                                                                        }
                                                                        result.results += "\r\n";
                                                                    }
                                                                    dut.Information.FacotryInfo.AntennaConfigData.AISGBusMap.Add(busMap);
                                                                }
                                                            }
                                                            else
                                                                break;
                                                        } while (index < SolleNix.AISG.AISGComm.msg_in.payload.Length - 1);
                                                    }
                                                    break;
                                                case 0xE2:
                                                    {
                                                        // 0xE2 pairs a raw tick count with a value shown in
                                                        // thousandths, so 12000 shows as 12. The trailing
                                                        // idle amperage is optional and shown unscaled.
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results = string.Format("Ticks Or’d Voltage: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Or’d Voltag: {0}\r\n", Convert.ToDecimal(Utils.ConvertBytesToUInt(payload)) / 1000);
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Ticks AISG 1 Voltage: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("AISG 1 Voltag: {0}\r\n", Convert.ToDecimal(Utils.ConvertBytesToUInt(payload)) / 1000);
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Ticks AISG 2 Voltage: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("AISG 2 Voltag: {0}\r\n", Convert.ToDecimal(Utils.ConvertBytesToUInt(payload)) / 1000);
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Ticks AISG 3 Voltage: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("AISG 3 Voltag: {0}\r\n", Convert.ToDecimal(Utils.ConvertBytesToUInt(payload)) / 1000);
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Ticks AISG 4 Voltage: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("AISG 4 Voltage: {0}\r\n", Convert.ToDecimal(Utils.ConvertBytesToUInt(payload)) / 1000);
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        result.results += string.Format("Motor Amperage: {0}\r\n", Convert.ToDecimal(Utils.ConvertBytesToUInt(payload)) / 1000);
                                                        if (SolleNix.AISG.AISGComm.msg_in.payload.Length - index > 1)
                                                        {
                                                            payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                            result.results += string.Format("Idle Amperage: {0}\r\n", Utils.ConvertBytesToUInt(payload));
                                                        }
                                                    }
                                                    break;
                                                case 0xE7:
                                                    {
                                                        // One ID byte is followed by four two-byte values,
                                                        // all stored on FacotryInfo as well as shown.
                                                        dut.Information.FacotryInfo.TiltRangeID = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        result.results = string.Format("Tilt Range ID: {0}\r\n", dut.Information.FacotryInfo.TiltRangeID);
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.MinimumTiltRangeValue = Utils.ConvertBytesToUInt(payload);
                                                        result.results += string.Format("Minimum Tilt Range Value: {0}\r\n", dut.Information.FacotryInfo.MinimumTiltRangeValue);
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.MaximumTiltRangeValue = Utils.ConvertBytesToUInt(payload);
                                                        result.results += string.Format("Maximum Tilt Range Value: {0}\r\n", dut.Information.FacotryInfo.MaximumTiltRangeValue);
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.MinEndFreeBufferSize = Utils.ConvertBytesToUInt(payload);
                                                        result.results += string.Format("Min End Free Buffer Size: {0}\r\n", dut.Information.FacotryInfo.MinEndFreeBufferSize);
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.MaxEndFreeBufferSize = Utils.ConvertBytesToUInt(payload);
                                                        result.results += string.Format("Max End Free Buffer Size: {0}\r\n", dut.Information.FacotryInfo.MaxEndFreeBufferSize);
                                                    }
                                                    break;
                                                case 0xC5:
                                                    {
                                                        dut.Information.FacotryInfo.AntennaSharingMode = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        // Only 0 maps to assigned sharing; every other byte
                                                        // value is reported as flexible.
                                                        string workMode = (dut.Information.FacotryInfo.AntennaSharingMode == 0) ? "0 – assigned antenna sharing" : "1 – flexible antenna sharing";
                                                        result.results = "Antenna sharing mode: " + workMode + "\r\n";
                                                    }
                                                    break;
                                                case 0xD8:
                                                    {
                                                        result.results = "Current Drive Index: " + SolleNix.AISG.AISGComm.msg_in.payload[++index].ToString() + "\r\n";
                                                    }
                                                    break;
                                                case 0xA7:
                                                    {
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        // Boost temperature is in tenths and stored as a
                                                        // decimal; the two power levels that follow are
                                                        // stored unscaled.
                                                        dut.Information.FacotryInfo.BoostTemperature = Convert.ToDecimal(Utils.ConvertBytesToInt(payload)) / 10;
                                                        result.results = string.Format("Boost Temperature: {0}\r\n", dut.Information.FacotryInfo.BoostTemperature);
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.DriveMotorBoostPowerLevel = Utils.ConvertBytesToUInt(payload);
                                                        result.results += string.Format("Drive Motor Boost Power Level: {0}\r\n", dut.Information.FacotryInfo.DriveMotorBoostPowerLevel);
                                                        payload = new byte[2] { SolleNix.AISG.AISGComm.msg_in.payload[++index], SolleNix.AISG.AISGComm.msg_in.payload[++index] };
                                                        dut.Information.FacotryInfo.IndexMotorBoostPowerLevel = Utils.ConvertBytesToUInt(payload);
                                                        result.results += string.Format("Index Motor Boost Power Level: {0}\r\n", dut.Information.FacotryInfo.IndexMotorBoostPowerLevel);
                                                    }
                                                    break;
                                                case 0xBA:
                                                    {
                                                        // A port byte and two protocol mode bytes are
                                                        // required, and a third mode byte is read when at
                                                        // least one byte remains. The label of the second
                                                        // mode depends on whether the product is extended.
                                                        dut.Information.FacotryInfo.AISGPort = SolleNix.AISG.AISGComm.msg_in.payload[++index];
                                                        result.results = "Current AISG Port: " + dut.Information.FacotryInfo.AISGPort.ToString() + "\r\n";
                                                        dut.Information.FacotryInfo.AISGPort1Protocol = (enumProtocolMode)(SolleNix.AISG.AISGComm.msg_in.payload[++index]);
                                                        result.results += "AISG Port1 Protocol Mode: " + dut.ConvertProtocolMode2String(dut.Information.FacotryInfo.AISGPort1Protocol) + "\r\n";
                                                        dut.Information.FacotryInfo.AISGPort2Protocol = (enumProtocolMode)(SolleNix.AISG.AISGComm.msg_in.payload[++index]);
                                                        if(Global.IsExtCOMMRET(dut.Information.ProductType))
                                                            result.results += "SBT1 Port Protocol Mode: " + dut.ConvertProtocolMode2String(dut.Information.FacotryInfo.AISGPort2Protocol) + "\r\n";
                                                        else
                                                            result.results += "AISG Port2 Protocol Mode: " + dut.ConvertProtocolMode2String(dut.Information.FacotryInfo.AISGPort2Protocol) + "\r\n";
                                                        if (SolleNix.AISG.AISGComm.msg_in.payload.Length - index > 1)
                                                        {
                                                            dut.Information.FacotryInfo.AISGPort3Protocol = (enumProtocolMode)(SolleNix.AISG.AISGComm.msg_in.payload[++index]);
                                                            result.results += "SBT2 Port Protocol Mode: " + dut.ConvertProtocolMode2String(dut.Information.FacotryInfo.AISGPort3Protocol) + "\r\n";
                                                        }
                                                    }
                                                    break;
                                                case 0xD0:
                                                    {
                                                        // 0xD0 returns no data; success is reported as
                                                        // "Pass" rather than "Done".
                                                        result.results = "Pass\r\n";
                                                    }
                                                    break;
                                                case 0xbb:
                                                    {
                                                        // A successful 0xBB marks jam retries as supported.
                                                        // The enabled flags copy the mode captured when the
                                                        // command frame was built.
                                                        device.SupportJamRetries = true;
                                                        dut.Information.FacotryInfo.SupportedJamRetries = true;
                                                        device.JamRetriesEnabled = deliveyMode;
                                                        dut.Information.FacotryInfo.JamRetriesEnable = deliveyMode;
                                                        if (deliveyMode)
                                                        {
                                                            result.results = "Jam Retries Enabled\r\n";
                                                        }
                                                        else
                                                        {
                                                            result.results = "Jam Retries Disabled\r\n";
                                                        }
                                                    }
                                                    break;
                                                default:
                                                    // Commands without a decoder, such as 0x45 or 0xB0,
                                                    // report "Done" on a zero return code.
                                                    result.results = "Done\r\n";
                                                    break;
                                            }

                                        }
                                        catch (Exception exc)
                                        {
                                            // An exception from a decoder, most often an index
                                            // past the end of a reply shorter than its layout,
                                            // becomes a Fail result carrying the exception text.
                                            result.UpdateResult(new TestResult(TestResult.enumTestStatus.Fail, "Error: " + exc.Message));
                                        }
                                    }
                                    else if (SolleNix.AISG.AISGComm.msg_in.payload[index] == 0x0B)
                                    {
                                        // A rejected unlock leaves the device marked locked.
                                        if (Command == 0x40)
                                        {
                                            device.Unlocked = false;
                                        }
                                        // Each byte after the 0x0B return code is turned into text
                                        // by RETCODE.ConvertToString for the product and added as
                                        // a separate error.
                                        for (var i = index + 1; i < SolleNix.AISG.AISGComm.msg_in.payload.Length; i++)
                                            result.UpdateResult(LogTest.Error(SolleNix.AISG.AISGComm.RETCODE.ConvertToString(SolleNix.AISG.AISGComm.msg_in.payload[i], device.ProdNr)));
                                        // A rejected 0xBB marks jam retries unsupported and
                                        // disabled on both the device and the DUT record.
                                        if (Command == 187)
                                        {
                                            device.SupportJamRetries = false;
                                            dut.Information.FacotryInfo.SupportedJamRetries = false;
                                            device.JamRetriesEnabled = false;
                                            dut.Information.FacotryInfo.JamRetriesEnable = false;
                                            LogTest.Error("Jam Retries is not supported!");
                                        }
                                        // Error replies return here, before the ACK, SEQ and EP
                                        // flag checks.
                                        return result;
                                    }
                                }
                            }
                            // This point is reached after a decoded reply, an unknown return code,
                            // a prefix or command mismatch, or a 0x90 frame without flag 0x20.
                            // Each flagged protocol error is added to the result.
                            if (SolleNix.AISG.AISGComm.CheckErrorInDecodeMsgInResult(Result, 0x01))
                            {
                                result.UpdateResult(LogTest.Error("Invalid ACK Number."));
                            }
                            if (SolleNix.AISG.AISGComm.CheckErrorInDecodeMsgInResult(Result, 0x02))
                            {
                                result.UpdateResult(LogTest.Error("Invalid SEQ Number."));
                            }
                            if (SolleNix.AISG.AISGComm.CheckErrorInDecodeMsgInResult(Result, 0x08))
                            {
                                result.UpdateResult(LogTest.Error("Invalid EP."));
                            }
                            return result;
                        }
                    }
                    else
                    {
                        // A type 1 frame whose ackNo equals SeqNo + 1 modulo 8 acknowledges the
                        // last frame sent. The device is marked busy and the caller polls again;
                        // for example, SeqNo 7 expects ackNo 0.
                        if (SolleNix.AISG.AISGComm.msg_in.frameType == 0x01 && ((device.SeqNo + 1) & 7) == SolleNix.AISG.AISGComm.msg_in.ackNo)
                        {
                            device.Busy = true;
                            return result;
                        }
                        // Frame type 0x0f marks the device disconnected, which makes later calls
                        // fail at the disconnected check until the flag is cleared elsewhere.
                        if (SolleNix.AISG.AISGComm.msg_in.frameType == 0x0f)
                        {
                            device.Disconnected = true;
                            result.UpdateResult(LogTest.Error("Device disconnected."));
                            return result;
                        }
                    }
                }
                else
                {
                    // No reply and a garbled reply are separate flags, and each adds its own
                    // error.
                    if (SolleNix.AISG.AISGComm.aisg_no_reply == true)
                    {
                        result.UpdateResult(LogTest.Error("Device No Reply."));
                    }
                    if (SolleNix.AISG.AISGComm.messageGarbled == true)
                    {
                        result.UpdateResult(LogTest.Error("Device Message Garbled."));
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions raised while building, sending or checking the frame become an error
                // result instead of propagating.
                result.UpdateResult(LogTest.Error(exc.Message));
            }
            return result;
        }

        /// <summary>
        /// Maps byte values 0 to 8 to fixed names. Any other value is reported with its number, so
        /// 9 becomes "Unknow Response 9".
        /// </summary>
        private static string ConvertBytesToResetCause(byte response)
        {
            switch (response)
            {
                case 0: return "RESET_CAUSE_UNKNOWN";
                case 1: return "RESET_CAUSE_LOW_POWER_RESET";
                case 2: return "RESET_CAUSE_WINDOW_WATCHDOG_RESET";
                case 3: return "RESET_CAUSE_INDEPENDENT_WATCHDOG_RESET";
                case 4: return "RESET_CAUSE_SOFTWARE_RESET";
                case 5: return "RESET_CAUSE_EXTERNAL_RESET_PIN_RESET";
                case 6: return "RESET_CAUSE_BROWNOUT_RESET";
                case 7: return "RESET_CAUSE_OPTION_BYTE_LOADER_RESET";
                case 8: return "RESET_CAUSE_FIREWALL_RESET";
                default: return string.Format("Unknow Response {0}", response);
            }
        }
        /// <summary>
        /// Sets how long SendVendorCommand keeps polling a busy device, in milliseconds as measured
        /// by its stopwatch. The listed long-running commands get 600000 (ten minutes), 0xB0 gets
        /// 10000, 0xA6 gets 7000, the counter and set-table group gets 4000, and every other
        /// command gets 2000.
        /// </summary>
        private static long ActionCompleteTimeOut(byte ep)
        {
            switch (ep)
            {
                case 0xBC: //fast set tilt
                case 0xCA: //Fast Fix Calibration
                case 0xD0: //START DO FACTORY CALIBRATION
                case 0xD4: //Set Physical Position
                case 0xD5: //Find Physical Range
                case 0xD6: //Run Motor
                case 0xD9: //Set Drive Index
                case 0xDD: //Accelerometer Calibration Mount
                case 0xE9: //Check Positional Inaccuracy
                    {
                        return 600000;
                    }

                case 0xA6: //INTIALIZE ALL ANTENNA TABLES AND ANTENNA DATA
                    {
                        return 7000;
                    }

                case 0x60: //GET LIFETIME MOVE COUNTERS
                case 0x61: //GET TEMPORARY MOVE COUNTERS
                case 0xA3: //SET ANTENNA DATA
                case 0xA5: //SET ANTENNA TABLE
                case 0xC4: //SET ANTENNA SHARING MODE
                    {
                        return 4000;
                    }

                case 0xB0: // Initialize All Operational Data
                    {
                        return 10000;
                    }

                default:
                    {
                        return 2000;
                    }
            }
        }

        /// <summary>
        /// Lists the commands whose request carries a motor number after the command byte and whose
        /// reply echoes it. SendVendorCommandScript uses this both to add the byte and to move the
        /// return-code index from 3 to 4, so changing the list shifts every decoder offset for that
        /// command.
        /// </summary>
        private static bool CommandNeedMotorNum(byte ep)
        {
            switch (ep)
            {
                case 0x60: // lifecounter
                case 0x61://tmpcounter
                case 0xA2://get antennadata
                case 0xA3://set antennadata
                case 0xA4://get antennatable
                case 0xA5://set antennatable
                case 0xAE://set oem antenna band data
                case 0xAF://get oem antenna band data
                case 0xBC://fast set tilt
                case 0xCA://fast calibration
                case 0xD0://factory cal
                case 0xD1://factory cal
                case 0xD2://factory cal
                case 0xD3://get ccurent position
                case 0xD4://set ccurent position
                case 0xD5://find physical range
                case 0xD6://move motor
                case 0xE3://get motor stastic
                case 0xE9://check inaccuracy
                    return true;
                default:
                    return false;
            }
        }
    }
}
