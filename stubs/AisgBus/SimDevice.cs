// AisgBus: a stand-in simulating AISG devices for tests and manual runs (not part of the program).
// One simulated device: its identity, link state and the procedures (I-frame EPs) it answers.
using System;
using System.Collections.Generic;
using System.Linq;
using static AisgBus.Config;

namespace AisgBus
{
    /// <summary>A subunit (antenna, TMA branch, sensor): everything a Set stores for the Get.</summary>
    class Sub
    {
        public int Tilt;                                   // RET tilt, 0.1 degree
        public List<byte> Alarms = new List<byte>();
        public byte Gain = 40, Mode;                       // TMA gain in 0.25 dB, mode 0 amplifier / 1 bypass
        public byte MinGain = SimDevice.TmaMinGain, MaxGain = SimDevice.TmaMaxGain; // equal limits: a fixed-gain TMA
        public Dictionary<byte, byte[]> Fields = new Dictionary<byte, byte[]>(); // device data by field number
        public int MechTilt = 25, MechRoll = -3, MechAzimuth = 1200;             // ASD readings, 0.1 degree
        public int TargetTilt = 25, TargetRoll = -3, TargetAzimuth = 1200;
        public int Latitude = 51500000, Longitude = -120000, Altitude = 350;     // GLS: 1e-6 degree, 0.1 m
    }

    class SimDevice
    {
        public const byte TmaMinGain = 16, TmaMaxGain = 48, TmaGainRes = 1;     // 4..12 dB in 0.25 dB steps

        public byte Type;
        public readonly string Uid, ProdNr, HwVer = "HW1.0", SwVer = "SW2.3.1";
        public string Serial;                                  // GetInfo serial; a BEAM_MASTER sets it (0xE5)
        public readonly byte Release = 19;
        public readonly List<Sub> Subs = new List<Sub>();
        public readonly Dictionary<int, byte> UserData = new Dictionary<int, byte>();
        public readonly Dictionary<string, byte[]> VendorData = new Dictionary<string, byte[]>();

        // Link state.
        public byte Address;
        public bool Connected, Silenced;
        public int VS, VR;
        public byte[] Pending;          // a reply held back while the device plays busy
        public int BusyPolls;

        public SimDevice(byte type, string uid, string prodNr, int subunits, params byte[][] alarms)
        {
            Type = type;
            Uid = uid;
            ProdNr = prodNr;
            Serial = "SIM" + uid.Substring(2);
            for (int i = 0; i < subunits; i++)
            {
                var sub = new Sub();
                if (i < alarms.Length) sub.Alarms.AddRange(alarms[i]);
                Subs.Add(sub);
            }
        }

        public string VendorCode => Uid.Substring(0, 2);
        public bool IsCommRet => CommRetTypes.Contains(ProdNr.ToUpper());
        public bool IsBeamMaster => ProdNr == "BEAM_MASTER";
        public bool HasSubunitOctet => Type != SRET;

        public void ResetLink()
        {
            Address = 0;
            Connected = false;
            VS = VR = 0;
            Pending = null;
        }

        public override string ToString() =>
            $"{Uid} type 0x{Type:x2} {ProdNr} subunits {Subs.Count} address {Address}{(Connected ? " connected" : "")}{(Silenced ? " silenced" : "")}";

        static readonly byte[] Ok = { Config.Ok };
        static byte[] Err(byte code) => new[] { Fail, code };
        static byte[] OkWith(params byte[][] data) => Bytes.Concat(new[] { Ok }.Concat(data).ToArray());

        /// <summary>The reply payload to procedure ep with the request parameters p.</summary>
        public byte[] Procedure(byte ep, byte[] p)
        {
            switch (ep)
            {
                // Unlike a real device, which restarts on ResetSoftware and runs real tests on
                // SelfTest, these four only answer OK. Link state and stored data stay as they
                // were.
                case 0x03: case 0x08: case 0x0A: case 0x12: return Ok;   // reset SW, enable, self test, alarm subscribe
                case 0x05: return OkWith(Bytes.Counted(ProdNr), Bytes.Counted(Serial), Bytes.Counted(HwVer), Bytes.Counted(SwVer));
                case 0x10: return ReadUserData(p);
                case 0x11: return WriteUserData(p);
                // A real device stores and checks the software it is sent. Here every download
                // step answers OK and the segment data is thrown away.
                case 0x40: case 0x41: case 0x42: return Ok;              // download start, segment, end
                case 0x90: return Vendor.Handle(this, p);
            }
            byte[] reply;
            switch (Type)
            {
                case SRET: reply = Sret(ep, p); break;
                case MRET: reply = Mret(ep, p); break;
                case TMA: reply = Tma(ep, p); break;
                case ASD: reply = Asd(ep, p); break;
                case GLS: reply = Gls(ep, p); break;
                case RAE: reply = Rae(ep, p); break;
                default: reply = null; break;
            }
            if (reply != null) return reply;
            // Unknown procedure: FAIL UnknownProcedure, behind the subunit octet on multi-subunit devices.
            return HasSubunitOctet && p.Length > 0 ? new[] { p[0], Fail, UnknownProcedure } : Err(UnknownProcedure);
        }

        byte[] Sret(byte ep, byte[] p)
        {
            Sub s = Subs[0];
            switch (ep)
            {
                case 0x04: return OkWith(s.Alarms.ToArray());
                case 0x06: s.Alarms.Clear(); return Ok;
                case 0x0E: return SetField(s, p, 0);
                case 0x0F: return GetField(s, p, 0);
                // A real RET drives its actuator through its range when it calibrates and keeps
                // the configuration data it is sent. Here both only answer OK, and Tilt keeps its
                // value.
                case 0x31: case 0x32: return Ok;                         // calibrate, send configuration data
                case 0x33: return SetTilt(s, p, 0);
                case 0x34: return OkWith(Bytes.U16(s.Tilt));
                default: return null;
            }
        }

        byte[] Mret(byte ep, byte[] p)
        {
            switch (ep)
            {
                // As with the SRET, calibrating moves nothing and leaves the subunit's Tilt
                // unchanged.
                case 0x80: return WithSub(p, s => Ok);                   // calibrate
                case 0x81: return WithSub(p, s => SetTilt(s, p, 1));
                case 0x82: return WithSub(p, s => OkWith(Bytes.U16(s.Tilt)));
                case 0x83: return WithSub(p, s => SetField(s, p, 1));
                case 0x84: return WithSub(p, s => GetField(s, p, 1));
                case 0x86: return WithSub(p, s => { s.Alarms.Clear(); return Ok; });
                case 0x87: return WithSub(p, s => OkWith(s.Alarms.ToArray()));
                case 0x88: return new[] { Config.Ok, (byte)Subs.Count };
                case 0x89: return Ok;                                    // send configuration data
                default: return null;
            }
        }

        byte[] Tma(byte ep, byte[] p)
        {
            switch (ep)
            {
                case 0x70: return WithSub(p, s => Param(p, 1, 1, () => p[1] > 1 ? Err(OutOfRange) : Store(() => s.Mode = p[1])));
                case 0x71: return WithSub(p, s => OkWith(new[] { s.Mode }));
                case 0x72:
                    return WithSub(p, s => Param(p, 1, 1, () =>
                        p[1] < s.MinGain || p[1] > s.MaxGain ? Err(OutOfRange) : Store(() => s.Gain = p[1])));
                case 0x73: return WithSub(p, s => OkWith(new[] { s.Gain }));
                case 0x76: return WithSub(p, s => Ok);                   // create test
                case 0x7A: return WithSub(p, s => OkWith(new byte[] { 0x03, s.MinGain, s.MaxGain, TmaGainRes }));
                default: return Common7x(ep, p);
            }
        }

        byte[] Asd(byte ep, byte[] p)
        {
            switch (ep)
            {
                case AsdCalibrate: return WithSub(p, s => Ok);
                case AsdSetTargetTilt: return WithSub(p, s => Param(p, 1, 2, () => Store(() => s.TargetTilt = Bytes.S16(p, 1))));
                case AsdGetTargetTilt: return WithSub(p, s => OkWith(Bytes.U16(s.TargetTilt)));
                case AsdGetTilt: return WithSub(p, s => Reading(s.MechTilt, 50));
                // Fixed thresholds, the same for every device and subunit. A real sensor reports
                // its own thresholds.
                case AsdGetTiltThresholds: return WithSub(p, s => OkWith(Bytes.U16(150), Bytes.U16(-150)));
                case AsdSetTargetRoll: return WithSub(p, s => Param(p, 1, 2, () => Store(() => s.TargetRoll = Bytes.S16(p, 1))));
                case AsdGetTargetRoll: return WithSub(p, s => OkWith(Bytes.U16(s.TargetRoll)));
                case AsdGetRoll: return WithSub(p, s => Reading(s.MechRoll, 50));
                case AsdGetRollThresholds: return WithSub(p, s => OkWith(Bytes.U16(100), Bytes.U16(-100)));
                case AsdSetTargetAzimuth: return WithSub(p, s => Param(p, 1, 2, () => Store(() => s.TargetAzimuth = p[1] | p[2] << 8)));
                case AsdGetTargetAzimuth: return WithSub(p, s => OkWith(Bytes.U16(s.TargetAzimuth)));
                case AsdGetAzimuth: return WithSub(p, s => Reading(s.MechAzimuth, 200));
                case AsdGetAzimuthThresholds: return WithSub(p, s => OkWith(Bytes.U16(3590), Bytes.U16(0)));
                // The auto-set procedures copy the fixed Mech readings into the targets, because
                // nothing is measured.
                case AsdAutoSetTilt: return WithSub(p, s => Store(() => s.TargetTilt = s.MechTilt));
                case AsdAutoSetRoll: return WithSub(p, s => Store(() => s.TargetRoll = s.MechRoll));
                case AsdAutoSetAzimuth: return WithSub(p, s => Store(() => s.TargetAzimuth = s.MechAzimuth));
                case 0x7A: return WithSub(p, s => OkWith(new byte[] { 0x3F }));
                default: return Common7x(ep, p);
            }
        }

        byte[] Gls(byte ep, byte[] p)
        {
            switch (ep)
            {
                case GlsSetCoordinate:
                    return WithSub(p, s => Param(p, 1, 8, () => Store(() => { s.Latitude = Bytes.S32(p, 1); s.Longitude = Bytes.S32(p, 5); })));
                case GlsGetCoordinate:
                    // The accuracy values (150 for both coordinates here, 250 for altitude below)
                    // are constants, not figures from a real fix.
                    return WithSub(p, s => OkWith(Bytes.I32(s.Latitude), Bytes.I32(150), Bytes.I32(s.Longitude), Bytes.I32(150)));
                case GlsSetAltitude:   // 2 octets (uSubunitGLS sends an int16) or 4
                    return WithSub(p, s => Param(p, 1, 2, () => Store(() => s.Altitude = p.Length >= 5 ? Bytes.S32(p, 1) : Bytes.S16(p, 1))));
                case GlsGetAltitude: return WithSub(p, s => OkWith(Bytes.I32(s.Altitude), Bytes.I32(250)));
                case GlsUnsolicited: return WithSub(p, s => Ok);
                case 0x7A: return WithSub(p, s => OkWith(new byte[] { 0x0F }));
                default: return Common7x(ep, p);
            }
        }

        byte[] Rae(byte ep, byte[] p)
        {
            switch (ep)
            {
                case 0x73: return WithSub(p, s => Param(p, 1, 1, () => WeightingFactor(p[1])));
                case 0x7A: return WithSub(p, s => OkWith(new byte[] { 0x07 }));
                default: return Common7x(ep, p);
            }
        }

        /// <summary>The procedures TMA, ASD, GLS and RAE share (TS 25.466 numbering).</summary>
        byte[] Common7x(byte ep, byte[] p)
        {
            switch (ep)
            {
                case 0x74: return WithSub(p, s => SetField(s, p, 1));
                case 0x75: return WithSub(p, s => GetField(s, p, 1));
                case 0x77: return WithSub(p, s => { s.Alarms.Clear(); return Ok; });
                case 0x78: return WithSub(p, s => OkWith(s.Alarms.ToArray()));
                case 0x79: return new[] { Config.Ok, (byte)Subs.Count };
                default: return null;
            }
        }

        /// <summary>Runs f on the subunit named by p[0] and puts that number in front of the reply.</summary>
        byte[] WithSub(byte[] p, Func<Sub, byte[]> f)
        {
            if (p.Length < 1) return Err(FormatError);
            byte n = p[0];
            if (n < 1 || n > Subs.Count) return new[] { n, Fail, FormatError };
            return Bytes.Concat(new[] { n }, f(Subs[n - 1]));
        }

        static byte[] Param(byte[] p, int offset, int count, Func<byte[]> f) => p.Length < offset + count ? Err(FormatError) : f();
        static byte[] Store(Action set) { set(); return Ok; }
        /// <summary>
        /// A real sensor reports measured values. Here the value is the stored Sub field, the
        /// precision is a constant, and the minimum and maximum are always 5 below and 5 above it,
        /// so a MechTilt of 25 reports 20 and 30.
        /// </summary>
        static byte[] Reading(int value, int precision) =>
            OkWith(Bytes.U16(value), Bytes.U16(precision), Bytes.U16(value - 5), Bytes.U16(value + 5));

        byte[] SetTilt(Sub s, byte[] p, int offset)
        {
            if (p.Length < offset + 2) return Err(FormatError);
            int tilt = Bytes.S16(p, offset);
            int max = Bytes.S16(FieldValue(s, 6), 0), min = Bytes.S16(FieldValue(s, 7), 0);
            if (tilt < min || tilt > max) return Err(OutOfRange);
            s.Tilt = tilt;
            return Ok;
        }

        byte[] FieldValue(Sub s, byte field)
        {
            byte[] value;
            return s.Fields.TryGetValue(field, out value) ? value : DefaultField(field, this, Subs.IndexOf(s) + 1);
        }

        /// <summary>[field][value]: stored cut or zero-padded to the field length, so a Get has the right size.</summary>
        byte[] SetField(Sub s, byte[] p, int offset)
        {
            if (p.Length < offset + 2) return Err(FormatError);
            int length = FieldLength(p[offset]);
            if (length == 0) return Err(UnknownParameter);
            var value = new byte[length];
            Array.Copy(p, offset + 1, value, 0, Math.Min(length, p.Length - offset - 1));
            s.Fields[p[offset]] = value;
            return Ok;
        }

        byte[] GetField(Sub s, byte[] p, int offset)
        {
            if (p.Length < offset + 1) return Err(FormatError);
            if (FieldLength(p[offset]) == 0) return Err(UnknownParameter);
            return OkWith(FieldValue(s, p[offset]));
        }

        /// <summary>[offset lo][offset hi][count] -> [00][count octets]; unwritten octets read 0x00.</summary>
        byte[] ReadUserData(byte[] p)
        {
            if (p.Length < 3) return Err(FormatError);
            int offset = p[0] | p[1] << 8;
            var data = new byte[p[2]];
            for (int i = 0; i < data.Length; i++)
                UserData.TryGetValue(offset + i, out data[i]);
            return OkWith(data);
        }

        /// <summary>[offset lo][offset hi][count][octets] -> [00].</summary>
        byte[] WriteUserData(byte[] p)
        {
            if (p.Length < 3) return Err(FormatError);
            int offset = p[0] | p[1] << 8;
            for (int i = 0; i < p[2] && 3 + i < p.Length; i++)
                UserData[offset + i] = p[3 + i];
            return Ok;
        }

        /// <summary>RAE weighting factor data by its field number (SolleNix Fields.enumWeightingFactorFieldNo).</summary>
        static byte[] WeightingFactor(byte field)
        {
            switch (field)
            {
                case 1: return OkWith(Bytes.Text("SIM weighting factors"));
                case 2: return OkWith(Bytes.Text("1.0"));
                case 3: return OkWith(new byte[] { 3 });
                case 4: return OkWith(Bytes.U16(0), Bytes.U16(60), Bytes.U16(120));          // tilt sample points
                case 5: return OkWith(new byte[] { 2 });
                case 6: return OkWith(Bytes.U16(65), Bytes.U16(90));                          // beamwidths
                case 7: return OkWith(new byte[] { 2 });
                case 8: return OkWith(Bytes.U16(6980), Bytes.U16(8030), Bytes.U16(17100), Bytes.U16(21700)); // bands, 0.1 MHz
                case 9: return OkWith(new byte[] { 4 });
                case 10: return OkWith(Bytes.U16(0));
                case 11: return OkWith(new byte[] { 100 }, Bytes.U16(0), new byte[] { 100 }, Bytes.U16(900),
                                       new byte[] { 100 }, Bytes.U16(1800), new byte[] { 100 }, Bytes.U16(2700));
                default: return Err(UnknownParameter);
            }
        }
    }
}
