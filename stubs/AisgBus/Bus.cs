// AisgBus: a stand-in simulating AISG devices for tests and manual runs (not part of the program).
// The secondary-station link layer of all simulated devices: XID scan/assign/release/reset,
// SNRM/DISC, DM when not connected, RR polls and numbered I frames.
using System;
using System.Collections.Generic;
using System.Linq;
using static AisgBus.Hdlc;

namespace AisgBus
{
    class Bus
    {
        public readonly List<SimDevice> Devices;
        /// <summary>Polls to answer with RR before the reply of a long procedure (0 = answer at once).</summary>
        public int BusyPolls;
        static readonly byte[] LongProcedures = { 0x0A, 0x31, 0x33, 0x80, 0x81 };

        public Bus(List<SimDevice> devices) { Devices = devices; }

        IEnumerable<SimDevice> Awake => Devices.Where(d => !d.Silenced);

        /// <summary>
        /// Handles one received frame body (address .. FCS, FCS already checked) and returns the wire
        /// bytes to send back, or null for no answer.
        /// </summary>
        public byte[] Handle(byte[] body)
        {
            byte address = body[0], control = body[1];
            byte[] info = body.Skip(2).Take(body.Length - 4).ToArray();
            if ((control & 0xEF) == 0xAF)                           // XID, P/F either way
                return Xid(address, info);
            if (address == Broadcast || address == 0)
                return null;
            SimDevice d = Awake.FirstOrDefault(x => x.Address == address);
            if (d == null)
                return null;
            switch (control & 0xEF)
            {
                case 0x83:                                          // SNRM
                    d.Connected = true;
                    d.VS = d.VR = 0;
                    d.Pending = null;
                    return Frame(address, UA, null);
                case 0x43:                                          // DISC
                    d.Connected = false;
                    d.Pending = null;
                    return Frame(address, UA, null);
            }
            if (!d.Connected && ((control & 0x01) == 0 || (control & 0x03) == 0x01))
                return Frame(address, DM, null);                    // I or S frame before SNRM
            if ((control & 0x01) == 0)
                return IFrame(d, control, info);
            if ((control & 0x0F) == 0x01 || (control & 0x0F) == 0x05) // RR or RNR poll
            {
                if (d.Pending != null && d.BusyPolls-- <= 0)
                {
                    byte[] reply = d.Pending;
                    d.Pending = null;
                    return Information(d, reply);
                }
                return Frame(address, (byte)(d.VR << 5 | 0x11), null);
            }
            return null;                                            // other U frames: no answer
        }

        /// <summary>An I frame: N(S) is taken as the next one expected (V(R) = N(S) + 1), the EP is run.</summary>
        byte[] IFrame(SimDevice d, byte control, byte[] info)
        {
            d.VR = ((control >> 1) + 1) & 7;
            if (info.Length < 3)
                return Frame(d.Address, (byte)(d.VR << 5 | 0x11), null);
            byte ep = info[0];
            int length = Math.Min(info[1] | info[2] << 8, info.Length - 3);
            byte[] parameters = info.Skip(3).Take(length).ToArray();
            byte[] payload = d.Procedure(ep, parameters);
            byte[] reply = Bytes.Concat(new[] { ep }, Bytes.U16(payload.Length), payload);
            if (BusyPolls > 0 && LongProcedures.Contains(ep))
            {
                d.Pending = reply;                                  // play busy: RR until enough polls came
                d.BusyPolls = BusyPolls - 1;
                return Frame(d.Address, (byte)(d.VR << 5 | 0x11), null);
            }
            return Information(d, reply);
        }

        static byte[] Information(SimDevice d, byte[] info)
        {
            byte control = (byte)(d.VR << 5 | 0x10 | d.VS << 1);
            d.VS = (d.VS + 1) & 7;
            return Frame(d.Address, control, info);
        }

        static byte[] Identity(SimDevice d) => BuildXid(P(PiUniqueId, Bytes.Text(d.Uid)), P(PiType, d.Type), P(PiVendor, Bytes.Text(d.VendorCode)));

        /// <summary>
        /// XID to the broadcast address or to a device address. PI3 (or PI1 alone) is a scan, PI1+PI2 an
        /// address assignment; PI5/PI7/PI9/PI21 are per device settings.
        /// </summary>
        byte[] Xid(byte address, byte[] info)
        {
            Dictionary<byte, byte[]> pi = ParseXid(info);
            if (pi == null)
                return null;
            bool broadcast = address == Broadcast;
            List<SimDevice> targets = Awake.Where(d => broadcast || (address != 0 && d.Address == address)).ToList();
            byte[] uid, mask, vendor;
            pi.TryGetValue(PiUniqueId, out uid);
            pi.TryGetValue(PiMask, out mask);
            pi.TryGetValue(PiVendor, out vendor);

            if (mask != null || (uid != null && !pi.ContainsKey(PiAddress)))
            {
                List<SimDevice> found = targets.Where(d => ScanMatches(d, uid ?? new byte[0], mask)
                    && (vendor == null || vendor.SequenceEqual(Bytes.Text(d.VendorCode)))).ToList();
                if (found.Count == 0)
                    return null;
                if (found.Count == 1)
                    return Frame(found[0].Address, 0xBF, Identity(found[0]));
                return Collision(found.Select(d => Body(d.Address, 0xBF, Identity(d))).ToList());
            }
            if (uid != null)                                        // address assignment (PI1 + PI2)
            {
                byte newAddress = pi[PiAddress].Length > 0 ? pi[PiAddress][0] : (byte)0;
                byte[] reply = null;
                foreach (SimDevice d in targets)
                {
                    if (uid.SequenceEqual(Bytes.Text(d.Uid)))
                    {
                        d.ResetLink();
                        d.Address = newAddress;
                        reply = Frame(newAddress, 0xBF, BuildXid(P(PiUniqueId, uid), P(PiAddress, newAddress), P(PiType, d.Type),
                            P(PiVendor, Bytes.Text(d.VendorCode))));
                    }
                    else if (d.Address != 0 && d.Address == newAddress)
                    {
                        d.ResetLink();                              // another device takes the address ("ZZ0" release)
                    }
                }
                return reply;
            }
            if (targets.Count == 0)
                return null;
            var answer = new List<KeyValuePair<byte, byte[]>>();
            SimDevice one = targets[0];
            byte[] value;
            if (pi.TryGetValue(PiRelease, out value) && value.Length > 0)
                answer.Add(P(PiRelease, Math.Min(value[0], one.Release)));
            if (pi.ContainsKey(PiAisgVersion))
                answer.Add(P(PiAisgVersion, 2));                    // stays on AISG 2.0
            if (pi.ContainsKey(PiSubstance))
                answer.Add(P(PiSubstance, one.Type, 0));
            if (pi.ContainsKey(PiReset))
            {
                byte old = one.Address;
                targets.ForEach(d => d.ResetLink());
                return broadcast ? null : Frame(old, UA, null);    // the addressed device confirms, then resets
            }
            return broadcast || answer.Count == 0 ? null : Frame(one.Address, 0xBF, BuildXid(answer.ToArray()));
        }

        /// <summary>
        /// Scan rule: the unique ID and the pattern are compared right-aligned, byte by byte, under the
        /// mask (missing leading octets count as 0x00), so an empty or all-zero mask matches every device,
        /// with or without an address. PI1 without a mask compares the whole pattern.
        /// </summary>
        public static bool ScanMatches(SimDevice d, byte[] pattern, byte[] mask)
        {
            if (mask == null)
                mask = pattern.Select(b => (byte)0xFF).ToArray();
            byte[] id = Bytes.Text(d.Uid);
            for (int i = 1; i <= mask.Length; i++)
            {
                int u = id.Length - i >= 0 ? id[id.Length - i] : 0;
                int p = pattern.Length - i >= 0 ? pattern[pattern.Length - i] : 0;
                int m = mask[mask.Length - i];
                if ((u & m) != (p & m))
                    return false;
            }
            return true;
        }
    }
}
