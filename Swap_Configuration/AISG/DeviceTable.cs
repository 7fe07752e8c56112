/*
 * Keeps the active device list and, per AISG bus mode, a stored device table, and moves whole
 * lists between them by a BinaryFormatter serialize and deserialize round trip. The round trip
 * builds new Device objects, so the active list and the stored tables never share instances.
 * Addresses for new devices are picked by scanning the active list. Seed and Seeds hold char
 * buffers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Swap_Configuration.AISG
{
    public static class DeviceTable
    {
        public static object Mutex = new object();
        public static IList<Device> Devices = new List<Device>();
        
        /// <summary>
        /// Holds one separate copy of a device list for each bus mode, written by
        /// BusModeDeviceTablesAdd and read back by the two getters below.
        /// </summary>
        public static Dictionary<enumAISGVersion, IList<Device>> BusModeDeviceTables = new Dictionary<enumAISGVersion, IList<Device>>();

        /// <summary>
        /// Set only when a stored table is loaded into Devices; clearing Devices leaves it
        /// unchanged.
        /// </summary>
        public static enumAISGVersion DevicesBusMode;

        public static Device getDevice(string deviceID)
        {
            foreach (Device device in Devices)
            {
                if (deviceID == device.UniqueID)
                {
                    return device;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns 0 when deviceID is already in Devices. Otherwise it returns the lowest address
        /// from 1 up that no device uses. For used addresses {1, 2, 4} it tries 1, then 2, and
        /// returns 3.
        /// </summary>
        public static byte getNextAvailableAddress(string deviceID)
        {
            byte address = 1;
            bool foundAvailableAddress;

            Device foundDevice = getDevice(deviceID);
            if (foundDevice != null) return 0;

            // Devices is not kept sorted, so each increment starts a fresh scan of the whole list.
            do
            {
                foundAvailableAddress = true;
                foreach (Device device in Devices)
                {
                    if (device.Address == address)
                    {
                        address++;
                        foundAvailableAddress = false;
                        break;
                    }
                }
            }
            while (!foundAvailableAddress);

            return address;
        }

        public static void getDevicesFromBusModeDeviceTables(enumAISGVersion busMode)
        {
            if (BusModeDeviceTables == null || BusModeDeviceTables.Count == 0
                || !BusModeDeviceTables.ContainsKey(busMode))
            {
                //不存在有效的数据源
                Devices.Clear();
                return;
            }
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // The serialize and deserialize pair gives a copy, so edits to Devices do not
                // reach the stored table. Every Device in the list must be serializable, or
                // Serialize throws.
                formatter.Serialize(stream, BusModeDeviceTables[busMode]);
                stream.Position = 0;
                Devices = formatter.Deserialize(stream) as List<Device>;
                DevicesBusMode = busMode;
            }
        }
        /// <summary>
        /// 返回一个新的列表
        /// </summary>
        /// <returns>返回null或者一个新的列表</returns>
        public static IList<Device> getListFromBusModeDeviceTablesDict(enumAISGVersion busMode)
        {
            if (BusModeDeviceTables == null || BusModeDeviceTables.Count == 0
                || !BusModeDeviceTables.ContainsKey(busMode))
            {
                //不存在有效的数据源
                return null;
            }
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, BusModeDeviceTables[busMode]);
                stream.Position = 0;
                // The cast yields null if the stored object is not a List<Device>.
                return formatter.Deserialize(stream) as List<Device>;
            }
        }

        /// <summary>
        /// Replaces any table already stored for busMode. Later changes to the caller's list do not
        /// affect the stored copy.
        /// </summary>
        public static void BusModeDeviceTablesAdd(enumAISGVersion busMode, IList<Device> deviceTable)
        {
            if (BusModeDeviceTables.ContainsKey(busMode))
            {
                BusModeDeviceTables.Remove(busMode);
            }

            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, deviceTable);
                stream.Position = 0;
                BusModeDeviceTables.Add(busMode, formatter.Deserialize(stream) as List<Device>);
            }
        }
    }
    public class Seed
    {
        private char[] _seed;
        public char[] seed { get { return _seed; } set { _seed = value; } }
        public Seed(int size)
        {
            _seed = new char[size];
        }
    }

    internal class Seeds
    {
        public IList<Seed> seeds = new List<Seed>();

        /// <summary>
        /// The copy is shallow: dst ends up holding the same Seed objects as src. The ref parameter
        /// lets a null dst be replaced by a new instance.
        /// </summary>
        public static void Copy(Seeds src, ref Seeds dst)
        {
            if (dst == null)
            {
                dst = new Seeds();
            }
            dst.seeds.Clear();

            foreach (Seed seed in src.seeds)
            {
                dst.seeds.Add(seed);
            }
        }
        public Seed AddItem(int size)
        {
            Seed newSeed = new Seed(size);
            seeds.Add(newSeed);
            return newSeed;
        }
        public void AddItem(byte[] new_seed)
        {
            Seed newSeed = new Seed(new_seed.Length);
            // Each byte is widened to the char that has the same numeric value.
            Array.Copy(new_seed, newSeed.seed, new_seed.Length);
            seeds.Add(newSeed);
        }
    }
}
