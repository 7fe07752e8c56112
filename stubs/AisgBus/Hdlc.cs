// AisgBus: a stand-in simulating AISG devices for tests and manual runs (not part of the program).
// HDLC framing as the AISG bus uses it: flags, 0x7D stuffing, CRC-16/X.25 FCS, XID parameters.
using System.Collections.Generic;
using System.Linq;

namespace AisgBus
{
    static class Hdlc
    {
        public const byte Flag = 0x7E, Escape = 0x7D, Broadcast = 0xFF;
        // Control octets as sent by the devices (P/F set).
        public const byte UA = 0x73, DM = 0x1F;
        // XID user parameter ids (PI).
        public const byte PiUniqueId = 1, PiAddress = 2, PiMask = 3, PiType = 4, PiRelease = 5, PiVendor = 6,
            PiReset = 7, PiAisgVersion = 9, PiSubstance = 0x15;

        /// <summary>CRC-16/X.25 without the final inversion (init 0xFFFF, reflected poly 0x8408).</summary>
        static int Crc(IEnumerable<byte> bytes)
        {
            int crc = 0xFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1;
            }
            return crc;
        }

        /// <summary>True when the body (address .. FCS) leaves the receiver residue 0xF0B8.</summary>
        public static bool FcsOk(byte[] body) => body.Length >= 4 && Crc(body) == 0xF0B8;

        /// <summary>Address, control, information and FCS (low byte first), without flags.</summary>
        public static byte[] Body(byte address, byte control, byte[] info)
        {
            var body = new List<byte> { address, control };
            body.AddRange(info ?? new byte[0]);
            int fcs = ~Crc(body) & 0xFFFF;
            body.Add((byte)fcs);
            body.Add((byte)(fcs >> 8));
            return body.ToArray();
        }

        /// <summary>The body between two flags, with 0x7E and 0x7D escaped as 0x7D, b ^ 0x20.</summary>
        public static byte[] Wire(byte[] body)
        {
            var wire = new List<byte> { Flag };
            foreach (byte b in body)
            {
                if (b == Flag || b == Escape) { wire.Add(Escape); wire.Add((byte)(b ^ 0x20)); }
                else wire.Add(b);
            }
            wire.Add(Flag);
            return wire.ToArray();
        }

        public static byte[] Frame(byte address, byte control, byte[] info) => Wire(Body(address, control, info));

        /// <summary>
        /// Several devices answering at once: their frames overlap on the wire, modelled as the
        /// byte-wise OR of the bodies. The FCS of the result is made sure to be wrong.
        /// </summary>
        public static byte[] Collision(List<byte[]> bodies)
        {
            var merged = new byte[bodies.Max(b => b.Length)];
            foreach (byte[] body in bodies)
                for (int i = 0; i < body.Length; i++)
                    merged[i] |= body[i];
            if (FcsOk(merged))
                merged[merged.Length - 1] ^= 0x55;
            return Wire(merged);
        }

        /// <summary>The user group (GI 0xF0) parameters of an XID information field, or null.</summary>
        public static Dictionary<byte, byte[]> ParseXid(byte[] info)
        {
            if (info.Length < 3 || info[0] != 0x81)
                return null;
            var result = new Dictionary<byte, byte[]>();
            int pos = 1;
            while (pos + 2 <= info.Length)
            {
                byte gi = info[pos];
                int end = System.Math.Min(info.Length, pos + 2 + info[pos + 1]);
                pos += 2;
                while (pos + 2 <= end)
                {
                    byte pi = info[pos];
                    int pl = System.Math.Min(info[pos + 1], end - pos - 2);
                    if (gi == 0xF0)
                        result[pi] = info.Skip(pos + 2).Take(pl).ToArray();
                    pos += 2 + pl;
                }
                pos = end;
            }
            return result;
        }

        /// <summary>An XID information field: FI 0x81, GI 0xF0, GL, then {PI, PL, PV} in order.</summary>
        public static byte[] BuildXid(params KeyValuePair<byte, byte[]>[] parameters)
        {
            var group = new List<byte>();
            foreach (var p in parameters)
            {
                group.Add(p.Key);
                group.Add((byte)p.Value.Length);
                group.AddRange(p.Value);
            }
            group.InsertRange(0, new byte[] { 0x81, 0xF0, (byte)group.Count });
            return group.ToArray();
        }

        public static KeyValuePair<byte, byte[]> P(byte pi, params byte[] value) => new KeyValuePair<byte, byte[]>(pi, value);

        public static string Hex(byte[] bytes) => string.Join(" ", bytes.Select(b => b.ToString("x2")));
    }
}
