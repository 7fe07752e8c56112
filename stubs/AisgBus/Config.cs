// AisgBus: a stand-in simulating AISG devices for tests and manual runs (not part of the program).
// Every value the program has to agree on is kept here: alarm codes, procedure codes, the devices.
using System.Collections.Generic;

namespace AisgBus
{
    static class Config
    {
        // ---- Alarm codes given to the devices at start (the one place to align with AISGComm) ----
        // The device classes only accept alarm codes of their own set: TMADevice enumRemoteUnitAlarm
        // {CommunicationFailure 0x11, MotorSystemFailure 0x1A, TMAFailure 0x1B}, ASDDevice AOCode
        // {0x02, 0x0E, 0x0F, 0x11, 0x27}, RAEDevice alarmId {0x02, 0x03, 0x0E, 0x11, 0x27}, GLSDevice
        // the literals {0x0E, 0x0F, 0x1A, 0x1B, 0x1F}; SRET/MRET take any code. All are AISG return
        // codes (Alarm.CODE), so RETCODE.ConvertToString names them.
        public const byte RetAlarm = 0x0E;        // NotCalibrated
        public const byte RetAlarm2 = 0x02;       // MotorJam (MRET antenna 2)
        public const byte TmaAlarm1 = 0x1A;       // MinorTMAFault = enumRemoteUnitAlarm.enumMotorSystemFailure
        public const byte TmaAlarm2 = 0x1B;       // MajorTMAFault = enumRemoteUnitAlarm.enumTMAFailure
        public const byte AsdAlarm = 0x0E;        // AOCode.enumTemperatureCompenstationError
        public const byte GlsAlarm = 0x0F;        // NotConfigured (a GLSDevice literal)
        public const byte RaeAlarm = 0x11;        // alarmId.failVSWR (HardwareError)

        // ---- Return codes (AISG) ----
        public const byte Ok = 0x00, Fail = 0x0B, OutOfRange = 0x13, UnknownProcedure = 0x19,
            UnknownParameter = 0x1E, FormatError = 0x24;

        // ---- Device types (SolleNix enumDeviceType) ----
        public const byte SRET = 0x01, TMA = 0x02, MRET = 0x11, ASD = 0x23, GLS = 0x25, RAE = 0x31;

        // ---- ASD procedure codes (as in AISGComm EP_ASD_*; ASDDevice uses 0x82/0x91/0x93/0x95/0x96/...) ----
        public const byte AsdCalibrate = 0x80, AsdSetTargetTilt = 0x81, AsdGetTargetTilt = 0x82,
            AsdGetTilt = 0x91, AsdGetTiltThresholds = 0x93,
            AsdSetTargetRoll = 0x94, AsdGetTargetRoll = 0x95, AsdGetRoll = 0x96, AsdGetRollThresholds = 0x98,
            AsdSetTargetAzimuth = 0x99, AsdGetTargetAzimuth = 0x9A, AsdGetAzimuth = 0x9B, AsdGetAzimuthThresholds = 0x9D,
            AsdAutoSetTilt = 0xA0, AsdAutoSetRoll = 0xA1, AsdAutoSetAzimuth = 0xA2;

        // ---- GLS procedure codes (SolleNix Scripts/Function.cs; GLSDevice reads 0xAB/0xAD) ----
        public const byte GlsSetCoordinate = 0xAA, GlsGetCoordinate = 0xAB, GlsSetAltitude = 0xAC,
            GlsGetAltitude = 0xAD, GlsUnsolicited = 0xAE;

        /// <summary>SolleNix Global.COMMRETTypeList: these products get the vendor reads in connectToBus.</summary>
        public static readonly string[] CommRetTypes = { "476275A.101", "476103A.101", "COMMRET1", "COMMRET2",
            "COMMRET2E", "COMMRET2E+", "COMMRET3", "COMMRET2S", "COMMRET2S+", "ACU-A20-N" };
        public static readonly string[] ExtCommRetTypes = { "COMMRET2S", "COMMRET2S+", "ACU-A20-N" };

        /// <summary>The default bus: type, unique ID (first 2 chars = vendor code), ProdNr, subunits, alarms.</summary>
        public static List<SimDevice> DefaultDevices()
        {
            return new List<SimDevice>
            {
                new SimDevice(SRET, "SN00001", "SIM-SRET", 1, new[] { RetAlarm }),
                new SimDevice(MRET, "SN00002", "SIM-MRET2", 2, new[] { RetAlarm }, new[] { RetAlarm2 }),
                new SimDevice(TMA,  "SN00003", "SIM-TMA2", 2, new[] { TmaAlarm1 }, new[] { TmaAlarm2 }),
                new SimDevice(ASD,  "SN00004", "SIM-ASD", 1, new[] { AsdAlarm }),
                new SimDevice(GLS,  "SN00005", "SIM-GLS", 1, new[] { GlsAlarm }),
                new SimDevice(RAE,  "SN00006", "SIM-RAE", 1, new[] { RaeAlarm }),
                new SimDevice(SRET, "AN00007", "BEAM_MASTER", 1, new[] { RetAlarm }),
                new SimDevice(MRET, "AN00008", "COMMRET2", 2, new[] { RetAlarm }, new byte[0]),
            };
        }

        /// <summary>
        /// Length of a device-data field in AISG 2.0 (SolleNix Fields.getFieldLength), 0 when unknown.
        /// </summary>
        public static int FieldLength(byte field)
        {
            switch (field)
            {
                case 1: return 15;
                case 2: return 17;
                case 3: case 6: case 7: case 8: case 9: case 10: case 11: case 37: case 38: return 2;
                case 4: return 8;
                case 5: return 4;
                case 16: return 4;
                case 17: return 8;
                case 19: case 22: case 23: case 24: return 1;
                case 20: case 21: return 4;
                case 33: return 6;
                case 34: return 5;
                case 35: case 36: return 32;
                default: return 0;
            }
        }

        /// <summary>The value a device-data field has until it is set (little-endian numbers).</summary>
        public static byte[] DefaultField(byte field, SimDevice d, int sub)
        {
            switch (field)
            {
                case 1: return Bytes.Text("SIMANT-" + d.Uid.Substring(5), 15);   // antenna model
                case 2: return Bytes.Text("ANT" + d.Uid + "-" + sub, 17);        // antenna serial
                case 3: return Bytes.U16(0x0011);                               // 3GPP band bit masks
                case 8: case 9: case 10: case 11: return Bytes.U16(0x0001);
                case 4: return Bytes.Concat(Bytes.U16(65), Bytes.U16(65), Bytes.U16(65), Bytes.U16(65)); // beamwidths
                case 5: return new byte[] { 170, 170, 170, 170 };               // gains, 0.1 dBi
                case 6: return Bytes.U16(120);                                   // max tilt 12.0
                case 7: return Bytes.U16(0);                                     // min tilt 0.0
                case 16: return Bytes.I32(1234);                                 // RAE altitude 123.4 m
                case 17: return Bytes.Concat(Bytes.I32(-120000), Bytes.I32(51500000)); // RAE longitude, latitude
                case 19: return new byte[] { 0x01 };                             // TMA subunit type
                case 20: return Bytes.Concat(Bytes.U16(17100), Bytes.U16(17850)); // RX band 0.1 MHz
                case 21: return Bytes.Concat(Bytes.U16(18050), Bytes.U16(18800)); // TX band 0.1 MHz
                case 22: return new byte[] { d.Subs[sub - 1].MaxGain };
                case 23: return new byte[] { d.Subs[sub - 1].MinGain };
                case 24: return new byte[] { SimDevice.TmaGainRes };
                case 33: return Bytes.Text("240115", 6);                         // install date
                case 34: return Bytes.Text("INST1", 5);
                case 35: return Bytes.Text("BS-SIM-0001", 32);
                case 36: return Bytes.Text("SECTOR-" + sub, 32);
                case 37: return Bytes.U16(1200);                                 // bearing 120.0
                case 38: return Bytes.U16(20);                                   // mechanical tilt 2.0
                default: return null;
            }
        }
    }

    /// <summary>Little helpers to build payloads.</summary>
    static class Bytes
    {
        public static byte[] U16(int v) => new[] { (byte)v, (byte)(v >> 8) };
        public static byte[] I32(int v) => new[] { (byte)v, (byte)(v >> 8), (byte)(v >> 16), (byte)(v >> 24) };
        public static int S16(byte[] p, int i) => (short)(p[i] | p[i + 1] << 8);
        public static int S32(byte[] p, int i) => p[i] | p[i + 1] << 8 | p[i + 2] << 16 | p[i + 3] << 24;

        /// <summary>ASCII text, cut or padded with 0x00 to the length (no padding when length is 0).</summary>
        public static byte[] Text(string s, int length = 0)
        {
            byte[] text = System.Text.Encoding.ASCII.GetBytes(s);
            if (length == 0) return text;
            var fixedLength = new byte[length];
            System.Array.Copy(text, fixedLength, System.Math.Min(length, text.Length));
            return fixedLength;
        }

        /// <summary>A length octet followed by the ASCII text.</summary>
        public static byte[] Counted(string s) => Concat(new[] { (byte)s.Length }, Text(s));

        public static byte[] Concat(params byte[][] parts)
        {
            var all = new List<byte>();
            foreach (byte[] part in parts) all.AddRange(part);
            return all.ToArray();
        }
    }
}
