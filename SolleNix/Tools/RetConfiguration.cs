using SolleNix.Scripts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolleNix.Tools
{
    /// <summary>
    /// Writes what frmConfigRET parsed from an NGCR file to a COMMRET-family RET with the Set
    /// vendor commands. Each payload has the layout RetVendorCommandScript decodes from the reply
    /// of the matching Get (0xA0, 0xA2, 0xA4, 0xAA), so the Gets read the file's values back.
    /// </summary>
    internal static class RetConfiguration
    {
        /// <summary>
        /// Header, then data and table of each band, then the config data (model and bus map).
        /// Stops at the first command that fails; the result holds one line per command.
        /// </summary>
        public static TestResult Write(DUT dut, AntennaHeader header, List<AntennaBandData> bands, AntennaConfigData configData)
        {
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
            var steps = new List<Tuple<string, int, byte[]>>();
            steps.Add(Tuple.Create("SetAntennaHeader", 0, HeaderBytes(dut.Information.ProductType, header)));
            foreach (AntennaBandData band in bands)
            {
                steps.Add(Tuple.Create("SetAntennaData", band.MotoNum, BandDataBytes(dut.Information.ProductType, band)));
                steps.Add(Tuple.Create("SetAntennaTable", band.MotoNum, TableBytes(band)));
            }
            steps.Add(Tuple.Create("SetAntennaConfigData", 0, ConfigDataBytes(configData)));

            foreach (var step in steps)
            {
                dut.DeliveryParam = step.Item3;
                TestResult stepResult = AisgTaskScript.Run(typeof(RetVendorCommandScript), step.Item1, dut, step.Item2);
                result.UpdateResult(new TestResult(stepResult.status, step.Item1 + (step.Item2 == 0 ? "" : " Band" + step.Item2) + ": " + stepResult.results.Trim()));
                if (stepResult.status == TestResult.enumTestStatus.Fail)
                    break;
            }
            return result;
        }

        private static byte[] U16(int value)
        {
            return new byte[] { (byte)(value & 0xFF), (byte)((value >> 8) & 0xFF) };
        }

        /// <summary>
        /// Motors, connectors, drive power, the model in 15 NUL-padded octets; the index power,
        /// boost block, position sensing and drive rod count only where ReadNGCR reads them
        /// (COMMRET but not extended COMMRET).
        /// </summary>
        private static byte[] HeaderBytes(string productType, AntennaHeader header)
        {
            List<byte> bytes = new List<byte> { (byte)header.MotoNum, (byte)header.AISG_Connector_Num };
            bytes.AddRange(U16(header.Drive_Moto_Power_Level));
            bytes.AddRange(Utils.stringToBytes(header.Antenna_Model, 15 - header.Antenna_Model.Length, '\0'));
            if (Global.IsCOMMRET(productType) && !Global.IsExtCOMMRET(productType))
            {
                bytes.AddRange(U16(header.Index_Moto_Power_Level));
                bytes.AddRange(U16((int)(header.Boost_Temperature * 10)));
                bytes.AddRange(U16(header.Drive_Moto_Boost_Power_Level));
                bytes.AddRange(U16(header.Index_Moto_Boost_Power_Level));
                bytes.Add((byte)header.PositionSensing);
                bytes.Add((byte)header.DriveRodCount);
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// The fields of the 0xA2 reply: travel range except on COMMRET2, screw pitch and a 2-octet
        /// overshoot amount on extended COMMRET, array and drive rod id except on COMMRET1.
        /// </summary>
        private static byte[] BandDataBytes(string productType, AntennaBandData band)
        {
            bool ext = Global.IsExtCOMMRET(productType);
            List<byte> bytes = new List<byte> { (byte)band.Connector_Num, (byte)band.Sensor_Length };
            if (!Global.IsCOMMRET2(productType))
                bytes.AddRange(U16(band.Travel_Range));
            if (ext)
                bytes.AddRange(U16(band.Screw_Pitch));
            bytes.Add((byte)band.Data_Pairs_Num);
            bytes.Add((byte)band.Overshoot_Direction);
            if (ext)
                bytes.AddRange(U16(band.Overshoot_Amount));
            else
                bytes.Add((byte)band.Overshoot_Amount);
            foreach (int value in new int[] { band.Min_Tilt, band.Max_Tilt, band.Operation_Band0x03, band.Operation_Band0x08, band.Operation_Band0x09,
                band.Operation_Band0x0A, band.Operation_Band0x0B, band.Beamwidth_Value1, band.Beamwidth_Value2, band.Beamwidth_Value3, band.Beamwidth_Value4 })
                bytes.AddRange(U16(value));
            bytes.AddRange(new byte[] { (byte)band.Gain_Value1, (byte)band.Gain_Value2, (byte)band.Gain_Value3, (byte)band.Gain_Value4 });
            if (!productType.Equals("COMMRET1"))
            {
                bytes.AddRange(Utils.stringToBytes(band.Array_ID.PadRight(2, '\0').Substring(0, 2)));
                bytes.AddRange(Utils.stringToBytes(band.Drive_Rod_ID.PadRight(1, '\0').Substring(0, 1)));
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// One 4-octet entry per point: tilt in tenths, then the sensor position.
        /// </summary>
        private static byte[] TableBytes(AntennaBandData band)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < band.SensorTable.Count; i++)
            {
                bytes.AddRange(U16(band.TiltTable[i]));
                bytes.AddRange(U16(band.SensorTable[i]));
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// Record 1 holds the model, each record 2 a bus map: port, protocol mode, drive rod ids.
        /// </summary>
        private static byte[] ConfigDataBytes(AntennaConfigData configData)
        {
            List<byte> bytes = new List<byte> { 1, (byte)configData.AntModel.Length };
            bytes.AddRange(Utils.stringToBytes(configData.AntModel));
            foreach (BusMap busMap in configData.AISGBusMap)
            {
                bytes.AddRange(new byte[] { 2, (byte)(busMap.DriveRodID.Count + 2), busMap.AISGPortNum, (byte)busMap.ProtocolMode });
                bytes.AddRange(busMap.DriveRodID.Select(c => (byte)c));
            }
            return bytes.ToArray();
        }
    }
}
