// AisgBus: a stand-in simulating AISG devices for tests and manual runs (not part of the program).
// The vendor procedure 0x90: request "AN" + command [+ motor] + parameters, reply
// "AN" + command [+ motor] + return code + data, in the shapes RetVendorCommandScript,
// BmVendorCommandScript and Device.cs decode.
using System.Collections.Generic;
using System.Linq;
using static AisgBus.Config;

namespace AisgBus
{
    static class Vendor
    {
        /// <summary>Commands that carry a motor (band) number after the command octet (RetVendorCommandScript).</summary>
        static readonly byte[] MotorCommands = { 0x60, 0x61, 0xA2, 0xA3, 0xA4, 0xA5, 0xAE, 0xAF, 0xBC, 0xCA,
            0xD0, 0xD1, 0xD2, 0xD3, 0xD4, 0xD5, 0xD6, 0xE3, 0xE9 };

        /// <summary>Set command -> the Get command that returns what the Set stored.</summary>
        static readonly Dictionary<byte, byte> SetToGet = new Dictionary<byte, byte>
        {
            { 0x45, 0x46 }, { 0xA1, 0xA0 }, { 0xA3, 0xA2 }, { 0xA5, 0xA4 }, { 0xA8, 0xA7 }, { 0xAB, 0xAA },
            { 0xAC, 0xAD }, { 0xAE, 0xAF }, { 0xB5, 0xB4 }, { 0xB6, 0xB7 }, { 0xB8, 0xBA }, { 0xC0, 0xC1 },
            { 0xC2, 0xC3 }, { 0xC4, 0xC5 }, { 0xC6, 0xC7 }, { 0xC8, 0xC9 }, { 0xD4, 0xD3 }, { 0xD9, 0xD8 },
            { 0xE6, 0xE7 }, { 0xBD, 0xBF }, { 0xBE, 0xBF }, { 0xB1, 0xBF },
        };

        public static byte[] Handle(SimDevice d, byte[] p)
        {
            if (p.Length < 3) return new[] { Fail, FormatError };
            byte cmd = p[2];
            var head = new List<byte> { p[0], p[1], cmd };           // the reply echoes the vendor id ("AN" or "CP")
            if (!(p[0] == 'A' && p[1] == 'N' || p[0] == 'C' && p[1] == 'P'))
                return Reply(head, Fail, new[] { UnknownProcedure });
            if (d.IsBeamMaster)
            {
                byte[] bm = BeamMaster(d, cmd, p.Skip(3).ToArray());
                if (bm != null) return Reply(head, Ok, bm);
            }
            int motor = 0, at = 3;
            if (MotorCommands.Contains(cmd))
            {
                if (p.Length < 4) return Reply(head, Fail, new[] { FormatError });
                motor = p[3];
                head.Add(p[3]);
                at = 4;
            }
            byte[] param = p.Skip(at).ToArray();
            byte get;
            if (SetToGet.TryGetValue(cmd, out get))
            {
                string key = cmd == 0xBD || cmd == 0xBE || cmd == 0xB1 ? "BF" + cmd.ToString("X2") : get.ToString("X2") + ":" + motor;
                d.VendorData[key] = param;
                return Reply(head, Ok, new byte[0]);
            }
            switch (cmd)
            {
                case 0xA6: Forget(d, "A2:", "A4:"); break;                          // reset antenna tables and data
                case 0xB9: Forget(d, "B4:", "B7:", "BF"); break;                    // reset manufacturing data
                case 0xBC:                                                          // fast set tilt [motor][tilt lo hi]
                    if (param.Length >= 2 && motor >= 1 && motor <= d.Subs.Count) d.Subs[motor - 1].Tilt = Bytes.S16(param, 0);
                    break;
            }
            return Reply(head, Ok, Get(d, cmd, motor) ?? new byte[0]);
        }

        static byte[] Reply(List<byte> head, byte code, byte[] data) => head.Concat(new[] { code }).Concat(data).ToArray();

        static void Forget(SimDevice d, params string[] prefixes)
        {
            foreach (string key in d.VendorData.Keys.Where(k => prefixes.Any(k.StartsWith)).ToList())
                d.VendorData.Remove(key);
        }

        static byte[] Stored(SimDevice d, byte get, int motor)
        {
            byte[] value;
            return d.VendorData.TryGetValue(get.ToString("X2") + ":" + motor, out value) ? value : null;
        }

        /// <summary>A string parameter as [length][text]: kept when it already has its length octet.</summary>
        static byte[] Counted(byte[] value) =>
            value.Length > 0 && value[0] == value.Length - 1 ? value : Bytes.Concat(new[] { (byte)value.Length }, value);

        /// <summary>
        /// The data of a Get: what the matching Set stored (padded with the default's tail when shorter,
        /// except the table of 0xA4 and the records of 0xAA, whose length is their count), else a
        /// default of the length the decoder reads. Null for commands without data.
        /// </summary>
        static byte[] Get(SimDevice d, byte cmd, int motor)
        {
            byte[] stored = Stored(d, cmd, motor);
            byte[] fallback = Default(d, cmd, motor);
            switch (cmd)
            {
                case 0xB4: case 0xAF: return stored != null ? Counted(stored) : fallback;
                case 0xB7: return Bytes.Concat(stored != null ? Counted(stored) : Bytes.Counted("20240115"), Bytes.Counted("20240301"));
                case 0xBF:
                    return Bytes.Text(string.Join(" ", new[] { "BD", "BE", "B1" }.Select(k =>
                    {
                        byte[] v;
                        return d.VendorData.TryGetValue("BF" + k, out v) ? System.Text.Encoding.ASCII.GetString(v)
                            : k == "BD" ? d.VendorCode : k == "BE" ? d.ProdNr : d.Uid;
                    })));
            }
            if (stored == null) return fallback;
            if (fallback != null && stored.Length < fallback.Length && cmd != 0xA4 && cmd != 0xAA)
                return stored.Concat(fallback.Skip(stored.Length)).ToArray();
            return stored;
        }

        static byte[] Default(SimDevice d, byte cmd, int motor)
        {
            bool ext = ExtCommRetTypes.Contains(d.ProdNr.ToUpper());
            Sub sub = motor >= 1 && motor <= d.Subs.Count ? d.Subs[motor - 1] : d.Subs[0];
            string model = "SIMANT-" + d.Uid.Substring(5);
            switch (cmd)
            {
                case 0x46: return new byte[] { d.Release };                             // max 3GPP release
                case 0x60: return Bytes.Concat(Bytes.I32(1234), Bytes.U16(100), Bytes.U16(0), Bytes.U16(5), Bytes.U16(0),
                                               Bytes.U16(0), Bytes.U16(0), Bytes.U16(1));      // lifetime counters
                case 0x61: return new byte[d.ProdNr.ToUpper() == "COMMRET3" ? 68 : 24];  // temporary counters
                case 0x65: return new byte[32];
                case 0x66: return new byte[61];
                case 0x75: return new byte[25];                                         // image areas
                case 0xA0:                                                              // antenna header
                    return Bytes.Concat(new byte[] { (byte)d.Subs.Count, 1 }, Bytes.U16(100), Bytes.Text(model, 15),
                                        Bytes.U16(100), Bytes.U16(-100), Bytes.U16(120), Bytes.U16(120), new byte[] { 0, (byte)d.Subs.Count });
                case 0xA2:                                                              // antenna data of a motor
                    return new byte[d.ProdNr.ToUpper() == "COMMRET2" ? 34 : ext ? 39 : 36];
                case 0xA4: case 0xD1:                                                   // tilt/sensor table, 4 octets a row
                    return Bytes.Concat(Bytes.U16(0), Bytes.U16(100), Bytes.U16(60), Bytes.U16(600), Bytes.U16(120), Bytes.U16(1100));
                case 0xA7: return Bytes.Concat(Bytes.U16(-100), Bytes.U16(120), Bytes.U16(120)); // boost
                case 0xA9:                                                              // drive config: bands x (band, rod, array id)
                    return Bytes.Concat(new[] { (byte)d.Subs.Count }, Bytes.Concat(Enumerable.Range(1, d.Subs.Count)
                        .Select(i => Bytes.Concat(new[] { (byte)i, (byte)('A' + i - 1) }, Bytes.Text(i.ToString("00")))).ToArray()));
                case 0xAA:                                                              // config data: model record, bus map record
                    return Bytes.Concat(new byte[] { 1 }, Bytes.Counted(model), new byte[] { 2, 4, 1, 0x11, (byte)'A', (byte)'B' });
                case 0xAD: return Bytes.Concat(Bytes.Text(d.VendorCode), Bytes.Counted("SIM"), new byte[8]); // OEM header
                case 0xAF: return Bytes.Counted(model);
                case 0xB4: return Bytes.Counted("PCB" + d.Uid.Substring(2));
                case 0xBA: return ext ? new byte[] { 1, 0x11, 0x11, 0x00 } : new byte[] { 1, 0x11, 0x11 }; // port, protocol modes
                case 0xC1: return new byte[] { 50, 0 };
                case 0xC3: return Bytes.Concat(Bytes.Counted("1.0"), Bytes.Counted("1.0"));
                case 0xC5: case 0xD8: return new byte[] { 0 };
                case 0xC7: return Bytes.Concat(Bytes.U16(60), Bytes.U16(70), Bytes.U16(80));
                case 0xC9: return new byte[] { 20, 30, 20, 30 };
                case 0xD3: return Bytes.U16(500);                                       // sensor position
                case 0xD5: return Bytes.Concat(Bytes.U16(100), Bytes.U16(1100));
                case 0xE0: return Bytes.Concat(Bytes.U16(2350), Bytes.U16(12000), Bytes.U16(12000), Bytes.U16(80), Bytes.Text("MRET"));
                case 0xE1: return Bytes.U16(2350);                                      // temperature 23.50
                case 0xE2: return new byte[24];                                         // power values
                case 0xE3:                                                              // motor statistics of a motor
                    return Bytes.Concat(Bytes.U16(sub.Tilt), Bytes.U16(sub.Tilt), Bytes.U16(500), Bytes.U16(100), Bytes.U16(1100),
                                        Bytes.U16(1000), new[] { d.Release });
                case 0xE4: return new byte[10];                                         // encoder statistics
                case 0xE7: return Bytes.Concat(new byte[] { 1 }, Bytes.U16(0), Bytes.U16(120), Bytes.U16(5), Bytes.U16(5));
                case 0xE8: return Bytes.Concat(new byte[] { 0 }, Bytes.U16(sub.Tilt), Bytes.U16(0), Bytes.U16(1200), new byte[6]);
                case 0xE9: return Bytes.Concat(Bytes.U16(500), Bytes.U16(500));
                case 0xF2: return new byte[] { 4 };                                     // reset cause: software reset
                default: return null;
            }
        }

        /// <summary>BEAM_MASTER commands (BmVendorCommandScript); null for the ones it shares with the RET set.</summary>
        static byte[] BeamMaster(SimDevice d, byte cmd, byte[] param)
        {
            Sub s = d.Subs[0];
            switch (cmd)
            {
                case 0x43: case 0x44: return new byte[0];                               // manufacturing mode on/off
                case 0xE5: d.VendorData["BFB1"] = param; d.Serial = System.Text.Encoding.ASCII.GetString(param); return new byte[0]; // AISG serial number, also in GetInfo
                case 0xE6: d.Type = SRET; return new byte[0];                          // set to RET, ASD, ASD+GLS, RAE:
                case 0xEB: case 0xEC: d.Type = ASD; return new byte[0];                // the next scan sees the new type
                case 0xED: d.Type = RAE; return new byte[0];
                case 0xEA: return Bytes.Concat(Bytes.U16(2500), Bytes.U16(28000), Bytes.U16(120), Bytes.U16(3100)); // temp, V, I, SoC temp
                case 0xFC:                                                              // GPS data
                    return Bytes.Concat(new byte[] { 0 }, Bytes.I32(s.Latitude), Bytes.I32(s.Longitude), Bytes.I32(s.Altitude),
                        Bytes.I32(15), Bytes.I32(15), Bytes.I32(25), Bytes.U16(2024), new byte[] { 1, 15, 12, 30, 0, 0 },
                        Bytes.U16(9), Bytes.U16(2350), Bytes.U16(12000), Bytes.U16(80));
                case 0x4B: return Bytes.Concat(Bytes.U16(s.MechAzimuth), Bytes.U16(s.MechRoll), Bytes.U16(s.MechTilt)); // angles
                case 0x45: case 0x46: case 0x47: case 0x48: case 0x49: case 0x4A:     // 20 satellites x (SVID, value)
                    return Bytes.Concat(Enumerable.Range(1, 20).Select(i => Bytes.Concat(new[] { (byte)i }, Bytes.U16(300 + 10 * i))).ToArray());
                default: return null;
            }
        }
    }
}
