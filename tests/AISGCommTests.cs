/*
 * Checks the program's AISG link-layer codec against hand-built frames: the control octet, length
 * and FCS that encodeFrame writes, stuffing of flag and escape octets, decodeFrame round trips for
 * an I-frame and an XID frame, the garbled and bad-checksum flags on damaged input, and the result
 * bits of decodeMsgIn. Messages are built with the poll/final bit set and an empty payload.
 * decodeMsgIn is driven through the static msg_in and msg_out messages.
 */
using SolleNix.AISG;
using Xunit;

namespace Tests
{
    public class AISGCommTests
    {
        /// <summary>
        /// Sets pf and an empty payload, so each test only sets the fields it checks.
        /// </summary>
        private static AISGComm.aisg_msg_struct Message(byte address, byte frameType, byte seqNo, byte ackNo)
        {
            AISGComm.aisg_msg_struct msg = new AISGComm.aisg_msg_struct();
            msg.address = address;
            msg.frameType = frameType;
            msg.seqNo = seqNo;
            msg.ackNo = ackNo;
            msg.pf = 1;
            msg.payload = new byte[0];
            return msg;
        }

        [Fact]
        public void FramesCarryControlOctetLengthAndFcs()
        {
            AISGComm.aisg_msg_struct getInfo = Message(1, 0x00, 0, 0);
            getInfo.ep = 0x05;
            Assert.Equal(new byte[] { 0x7E, 0x01, 0x10, 0x05, 0x00, 0x00, 0x2F, 0x3E, 0x7E }, AISGComm.encodeFrame(getInfo, enumAISGVersion.enumAISG20));
            Assert.Equal(new byte[] { 0x7E, 0x01, 0x93, 0x8D, 0xB0, 0x7E }, AISGComm.encodeFrame(Message(1, 0x83, 0, 0), enumAISGVersion.enumAISG20));

            // The expected octets follow the HDLC control layout ack<<5 | pf<<4 | seq<<1. For this
            // I-frame, seq 3 and ack 6 give 0xC0|0x10|0x06 = 0xD6. The type 0x01 with ack 5 gives
            // 0xA0|0x10|0x01 = 0xB1, and 0x83 with pf gives 0x93.
            AISGComm.aisg_msg_struct rr = Message(1, 0x01, 0, 5);
            Assert.Equal(0xB1, AISGComm.encodeFrame(rr, enumAISGVersion.enumAISG20)[2]);
            AISGComm.aisg_msg_struct info = Message(1, 0x00, 3, 6);
            Assert.Equal(0xD6, AISGComm.encodeFrame(info, enumAISGVersion.enumAISG20)[2]);
        }

        [Fact]
        public void StuffingEscapesFlagAndEscapeOctets()
        {
            byte[] frame = { 0x7E, 0x01, 0x7E, 0x7D, 0x02, 0x7E };
            // Each 0x7D or 0x7E inside the frame becomes 0x7D followed by the octet XOR 0x20; the
            // opening and closing flags stay as they are.
            Assert.Equal(new byte[] { 0x7E, 0x01, 0x7D, 0x5E, 0x7D, 0x5D, 0x02, 0x7E }, AISGComm.stuff(frame));
        }

        [Fact]
        public void DecodeReadsIFrameAndXidAndFlagsGarbledFrames()
        {
            AISGComm.aisg_msg_struct reply = Message(2, 0x00, 4, 1);
            reply.ep = 0x34;
            // The 0x7E in the payload forces stuffing on encode, so the round trip also checks
            // unstuffing.
            reply.payload = new byte[] { 0x00, 0x7E, 0x01 };
            bool garbled, checksumBad;
            AISGComm.aisg_msg_struct decoded = AISGComm.decodeFrame(AISGComm.encodeFrame(reply, enumAISGVersion.enumAISG20), out garbled, out checksumBad);
            Assert.False(garbled);
            Assert.Equal(new byte[] { 2, 0x00, 4, 1, 0x34 }, new[] { decoded.address, decoded.frameType, decoded.seqNo, decoded.ackNo, decoded.ep });
            Assert.Equal(reply.payload, decoded.payload);

            AISGComm.aisg_msg_struct xid = Message(0xFF, 0xAF, 0, 0);
            xid.parameters = new AISGComm.Identifier();
            xid.parameters.user = new AISGComm.Identifier.USER_GROUP();
            xid.parameters.user.unique_id = new byte[] { (byte)'S', (byte)'N', (byte)'1' };
            xid.parameters.user.device_type = 0x11;
            xid.parameters.user.release_id = 19;
            decoded = AISGComm.decodeFrame(AISGComm.encodeFrame(xid, enumAISGVersion.enumAISG20), out garbled, out checksumBad);
            Assert.False(garbled);
            Assert.Equal(0xAF, decoded.frameType);
            Assert.Equal(xid.parameters.user.unique_id, decoded.parameters.user.unique_id);
            Assert.Equal(0x11, decoded.parameters.user.device_type);
            Assert.Equal(19, decoded.parameters.user.release_id);

            byte[] corrupted = AISGComm.encodeFrame(reply, enumAISGVersion.enumAISG20);
            // Flipping one bit after encoding leaves the FCS stale, so both static flags of
            // decodeMsgWithRxBuff must be set.
            corrupted[4] ^= 0x01;
            AISGComm.decodeMsgWithRxBuff(corrupted);
            Assert.True(AISGComm.messageGarbled);
            Assert.True(AISGComm.badChecksum);

            // The body declares a nonzero length after the procedure octet but carries no data.
            // Reframe gives it a correct FCS, so only the garbled flag may be raised.
            byte[] body = { 0x01, 0x10, 0x05, 0x09, 0x00 };
            decoded = AISGComm.decodeFrame(Reframe(body), out garbled, out checksumBad);
            Assert.True(garbled);
            Assert.False(checksumBad);
        }

        /// <summary>
        /// Puts flags and a correct FCS around the address..information octets.
        /// </summary>
        private static byte[] Reframe(byte[] body)
        {
            // This is the HDLC CRC-16: reflected polynomial 0x8408, start value 0xFFFF,
            // complemented at the end and appended low octet first.
            int crc = 0xFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1;
            }
            crc = ~crc & 0xFFFF;
            byte[] frame = new byte[body.Length + 4];
            frame[0] = 0x7E;
            body.CopyTo(frame, 1);
            frame[body.Length + 1] = (byte)crc;
            frame[body.Length + 2] = (byte)(crc >> 8);
            frame[body.Length + 3] = 0x7E;
            return frame;
        }

        [Fact]
        public void DecodeMsgInSetsOneResultBitAndCounterBits()
        {
            // Each case sets msg_in's ep and counters itself. In the first, seqNo 5 equals the
            // device's AckNo, ackNo 3 is one past SeqNo 2, and ep matches msg_out, giving the
            // single bit 0x20. A different ep gives 0x10. ep 0x33 with both counters one lower
            // gives 0x08 plus 0x02 and 0x01.
            SRETDevice device = new SRETDevice("SN0001", 1);
            device.SeqNo = 2;
            device.AckNo = 5;
            AISGComm.msg_out.ep = 0x34;
            AISGComm.msg_in.ep = 0x34;
            AISGComm.msg_in.seqNo = 5;
            AISGComm.msg_in.ackNo = 3;
            Assert.Equal(0x20, AISGComm.decodeMsgIn(device));
            AISGComm.msg_in.ep = 0x07;
            Assert.Equal(0x10, AISGComm.decodeMsgIn(device));
            AISGComm.msg_in.ep = 0x33;
            AISGComm.msg_in.seqNo = 4;
            AISGComm.msg_in.ackNo = 2;
            Assert.Equal(0x08 | 0x02 | 0x01, AISGComm.decodeMsgIn(device));
        }
    }
}
