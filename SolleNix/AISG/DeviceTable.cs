/*
 * Holds the global device list, plus one saved list per AISG bus mode, as static state. Lists move
 * between Devices and BusModeDeviceTables only as deep copies made by a BinaryFormatter
 * serialize-and-deserialize round trip, so editing the active list never changes a saved one, and
 * the reverse. A device is identified by the pair of its UniqueID and COM port.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace SolleNix.AISG
{
	public enum enumAISGVersion : int
	{
		enumAISG11 = 0x1,
		enumAISG20 = 0x2
	}

	public static class DeviceTable
	{
		public static object Mutex = new object();
		public static IList<Device> Devices = new List<Device>();
		public static Dictionary<enumAISGVersion, IList<Device>> BusModeDeviceTables = new Dictionary<enumAISGVersion, IList<Device>>();
		public static enumAISGVersion DevicesBusMode;

		public static Device getDevice(string COMPort, string deviceID)
		{
			foreach (Device device in Devices) {
				if (deviceID == device.UniqueID && COMPort == device.COMPort) {
					return device;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns 0 when the ID is already on the port. Otherwise it returns the lowest address,
		/// counting up from 1, not used on that port, rescanning from the start after each bump:
		/// with 1 and 3 taken it tries 1, then 2, and returns 2.
		/// </summary>
		public static byte getNextAvailableAddress(string port, string deviceID)
		{
			bool found;
			byte nextAddress = 1;

			//a sanity check for duplicated IDs
			Device temp = getDevice(port, deviceID);
			if (temp != null) {
				return 0;
			}
			do {
				found = true;
				for (int i = 0; i < Devices.Count; i++) {
					if ((Devices[i].Address == nextAddress) && (Devices[i].COMPort == port)) {
						nextAddress++;
						found = false;
						break;
					}
				}
			} while (!found);
			return nextAddress;
		}

		public static void getDevicesFromBusModeDeviceTables (enumAISGVersion busMode)
		{
			// With no saved table for the mode, the active list is emptied and DevicesBusMode
			// keeps its old value.
			if (BusModeDeviceTables == null || 
				BusModeDeviceTables.Count == 0 || 
				!BusModeDeviceTables.ContainsKey(busMode)) {
				Devices.Clear();
				return;
			}
			using (MemoryStream stream = new MemoryStream()) {
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(stream, BusModeDeviceTables[busMode]);
				//Seek to the beginning of the stream to prepare for deserialization
				stream.Position = 0;
				// The Devices reference itself is replaced, so earlier references still point at
				// the previous list.
				Devices = bf.Deserialize(stream) as List<Device>;
				DevicesBusMode = busMode;
			}
		}

		public static IList<Device> getListFromBusModeDeviceTablesDict(enumAISGVersion busMode)
		{
			// Returns null, not an empty list, when nothing is saved for the mode; otherwise it
			// returns a fresh copy.
			if (BusModeDeviceTables == null ||
				BusModeDeviceTables.Count == 0 ||
				!BusModeDeviceTables.ContainsKey(busMode))
				return null;

			using (MemoryStream stream = new MemoryStream()) {
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(stream, BusModeDeviceTables[busMode]);
				//Seek to the beginning of the stream to prepare for deserialization
				stream.Position = 0;
				return bf.Deserialize(stream) as List<Device>;
			}
		}

		public static void BusModeDeviceTablesAdd(enumAISGVersion busMode, IList<Device> deviceTable)
		{
			// Stores a copy and replaces any earlier entry for the mode, so the caller's list
			// stays independent.
			if (BusModeDeviceTables.ContainsKey(busMode)) {
				BusModeDeviceTables.Remove(busMode);
			}
			using (MemoryStream stream = new MemoryStream()) {
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(stream, deviceTable);
				//Seek to the beginning of the stream to prepare for deserialization
				stream.Position = 0;
				BusModeDeviceTables.Add(busMode, bf.Deserialize(stream) as List<Device>);
			}
		}

	}
}
