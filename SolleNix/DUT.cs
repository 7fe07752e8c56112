/*
 * Models one device under test as serialisable data: device information, a list of subunits and,
 * for COMMRET products, a list of bands. The data is built from an AISG.Device by the constructor
 * or by Update. Both copy identity and factory fields into Information, then dispatch on
 * DeviceType to a type-specific InitSubunits that clears and refills both lists. The live-state
 * members keep no device reference. They search AISG.DeviceTable.Devices for the entry whose
 * UniqueID equals Information.DeviceID, so DeviceID must have been set from that device.
 */
using SolleNix.AISG;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using static SolleNix.AISG.Fields;

namespace SolleNix
{
    [Serializable]
    public class DUT
    {
        /// <summary>
        /// The collections and info are created with the object, so they are non-null unless a
        /// caller assigns null through the setters. Update and the device constructor re-create
        /// null lists before clearing them.
        /// </summary>
        private IList<Subunit> _Subunits = new List<Subunit>();
        private DeviceInfo _Information = new DeviceInfo();
        private IList<CommRetBand> _Bands = new List<CommRetBand>();


        public IList<Subunit> Subunits { get { return _Subunits; } set { _Subunits = value; } }
        public DeviceInfo Information { get { return _Information; } set { _Information = value; } }
        public IList<CommRetBand> Bands { get { return _Bands; } set { _Bands = value; } }
        #region Constructor

        /// <summary>
        /// Starts as an empty array rather than null and is exposed unchanged through
        /// DeliveryParam.
        /// </summary>
        byte[] _DeliveryParam = new byte[0];

        /// <summary>
        /// Leaves both lists empty and Information at its defaults; Update fills them later.
        /// </summary>
        public DUT()
        {
            if (_Subunits == null)
            {
                _Subunits = new List<Subunit>();
            }

            if (_Bands == null)
            {
                _Bands = new List<CommRetBand>();
            }
            _Subunits.Clear();
            _Bands.Clear();

        }
        /// <summary>
        /// Refreshes this object from dev; a null dev leaves everything unchanged. dev.UniqueID
        /// must have at least two characters, because its first two become Vendor. Otherwise
        /// Substring throws, and the exception is not caught here.
        /// </summary>
        public void Update(AISG.Device dev)
        {
            if (dev == null) return;
            Information.DeviceID = dev.UniqueID;
            Information.Address = dev.Address;
            Information.COMPort = dev.COMPort;
            Information.Vendor = dev.UniqueID.Substring(0, 2);
            Information.UniqueID = dev.UniqueID;
            Information.SerialNumber = dev.SerialNr;
            Information.ThreeGPPRelease = dev.ThreeGPPRelease;
            Information.Type = dev.ConvertDeviceTypeToString();
            Information.ProductType = dev.ProdNr;
            Information.HW = dev.HwVer;
            Information.SW = dev.SwVer;
            Information.ThreeGPPRelease = dev.ThreeGPPRelease;

            Information.AISGMode = dev.ConvertAISG_VersionToString();
            Information.FacotryInfo.AISGPort = dev.AISGPort;
            Information.FacotryInfo.AISGPort1Protocol = dev.AISGPort1Protocol;
            Information.FacotryInfo.AISGPort2Protocol = dev.AISGPort2Protocol;
            Information.FacotryInfo.JamRetriesEnable = dev.JamRetriesEnabled;
            Information.FacotryInfo.SupportedJamRetries = dev.SupportJamRetries;
            if (_Subunits == null)
            {
                _Subunits = new List<Subunit>();
            }

            if (_Bands == null)
            {
                _Bands = new List<CommRetBand>();
            }
            // Both lists are emptied before the dispatch, so a device type outside the six handled
            // below ends with no subunits and no bands instead of the previous device's entries.
            _Subunits.Clear();
            _Bands.Clear();

            // Each cast relies on DeviceType agreeing with the runtime type of dev; the branch
            // selects the InitSubunits overload for that type.
            if (dev.DeviceType == enumDeviceType.enumTMADevice)
            {
                InitSubunits((TMADevice)dev);
            }
            else if (dev.DeviceType == enumDeviceType.enumGLSDevice)
            {
               InitSubunits((GLSDevice)dev);
            }
            else if (dev.DeviceType == enumDeviceType.enumRAEDevice)
            {
                InitSubunits((RAEDevice)dev);
            }
            else if (dev.DeviceType == enumDeviceType.enumASDDevice)
            {
                InitSubunits((ASDDevice)dev);
            }
            else if (dev.DeviceType == enumDeviceType.enumMRETDevice)
            {
                InitSubunits((MRETDevice)dev);

            }
            else if (dev.DeviceType == enumDeviceType.enumSRETDevice)
            {

                InitSubunits((SRETDevice)dev);
            }
        }
        /// <summary>
        /// Builds the same state as Update but needs a non-null dev, since it reads dev.UniqueID
        /// without a check.
        /// </summary>
        public DUT(AISG.Device dev)
        {
            Information.DeviceID = dev.UniqueID;
            Information.Address = dev.Address;
            Information.COMPort = dev.COMPort;
            Information.Vendor = dev.UniqueID.Substring(0, 2);
            Information.UniqueID = dev.UniqueID;
            Information.SerialNumber = dev.SerialNr;
            Information.ThreeGPPRelease = dev.ThreeGPPRelease;
            Information.Type = dev.ConvertDeviceTypeToString();
            Information.ProductType = dev.ProdNr;
            Information.HW = dev.HwVer;
            Information.SW = dev.SwVer;
            Information.ThreeGPPRelease = dev.ThreeGPPRelease;

            Information.AISGMode = dev.ConvertAISG_VersionToString();
            Information.FacotryInfo.AISGPort = dev.AISGPort;
            Information.FacotryInfo.AISGPort1Protocol= dev.AISGPort1Protocol;
            Information.FacotryInfo.AISGPort2Protocol = dev.AISGPort2Protocol;
            Information.FacotryInfo.JamRetriesEnable = dev.JamRetriesEnabled;
            Information.FacotryInfo.SupportedJamRetries = dev.SupportJamRetries;
            if (_Subunits == null)
            {
                _Subunits = new List<Subunit>();
            }

            if (_Bands == null)
            {
                _Bands = new List<CommRetBand>();
            }
            _Subunits.Clear();
            _Bands.Clear();

            if (dev.DeviceType == enumDeviceType.enumTMADevice)
            {
                InitSubunits((TMADevice)dev);
            }
            else if (dev.DeviceType == enumDeviceType.enumGLSDevice)
            {
                InitSubunits((GLSDevice)dev);
            }
            else if (dev.DeviceType == enumDeviceType.enumRAEDevice)
            {
                InitSubunits((RAEDevice)dev);
            }
            else if (dev.DeviceType == enumDeviceType.enumASDDevice)
            {
                InitSubunits((ASDDevice)dev);
            }
            else if (dev.DeviceType == enumDeviceType.enumMRETDevice)
            {
                InitSubunits((MRETDevice)dev);
               
            }
            else if (dev.DeviceType == enumDeviceType.enumSRETDevice)
            {
               
                InitSubunits((SRETDevice)dev);
            }
        }
        /// <summary>
        /// Returns the first drive config whose Array_ID, uppercased, ends DeviceID, or null if
        /// none does. Only Array_ID is uppercased, so the suffix in DeviceID must already be upper
        /// case: Array_ID "a1" matches a DeviceID ending in "A1".
        /// </summary>
        private AntennaDriveConfig GetCommretSubunitMotorNum(SRETDevice dev, string DeviceID)
        {
            foreach (var item in dev.AntDriveConfigs)
            {
                if (DeviceID.EndsWith(item.Array_ID.ToUpper()))
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Picks the index-th drive config on this device's AISG port. The bus-map entry for
        /// dev.AISGPort lists that port's rod IDs; configs whose DriveRodID starts with one of them
        /// are kept in order. With rods "AB" and configs A, C, B the list is [A, B]: index 1 gives
        /// B, index 2 gives null. It also returns null when the port has no entry or no rods. Each
        /// DriveRodID must be non-empty, since its first character is read.
        /// </summary>
        private AntennaDriveConfig GetCommretSubunitMotorNum(MRETDevice dev, int index)
        {
            AntennaConfigData webConfig = dev.AntConfigData;
            IList<AntennaDriveConfig> DriveConfigs = dev.AntDriveConfigs;
            byte AISGPort = dev.AISGPort;

            var wexConfigAISGPort_working = webConfig.AISGBusMap.Where(o => o.AISGPortNum == AISGPort).FirstOrDefault();
            if (wexConfigAISGPort_working == null || wexConfigAISGPort_working.DriveRodID.Count() == 0) return null; ;
            List <AntennaDriveConfig> workingDriveConfigs = dev.AntDriveConfigs.Where(o => wexConfigAISGPort_working.DriveRodID.Contains(o.DriveRodID.ToCharArray()[0])).ToList();
            if (index < workingDriveConfigs.Count())
                return workingDriveConfigs[index];
            return null;

        }
        /// <summary>
        /// Every subunit gets the device ID itself as SubunitID and the bare bus address as
        /// SubAddress, with no subunit suffix. When Global.IsCOMMRET accepts the product number,
        /// each subunit gets the same drive config, found by device ID, so all share one motor
        /// number. One band per drive config is then added. Always returns 0.
        /// </summary>
        private int InitSubunits(SRETDevice dev)
        {
            _Subunits.Clear();
            _Bands.Clear();
            for (int i = 0; i < dev.Subunits.Count; i++)
            {
                Subunit subunit = new Subunit();
                subunit.Information.SubunitID = Information.DeviceID ;
                subunit.Information.SubunitNr = dev.Subunits[i].SubunitNr;
                if (Global.IsCOMMRET(dev.ProdNr))
                {
                    AntennaDriveConfig driveConfig = GetCommretSubunitMotorNum(dev, Information.DeviceID);
                    // A null lookup leaves retInfo at its defaults instead of failing.
                    if (driveConfig != null)
                    {
                        subunit.Information.retInfo.MotorNum = driveConfig.Band_Num;
                        subunit.Information.retInfo.RodId = driveConfig.DriveRodID;
                        subunit.Information.retInfo.ArrayId = driveConfig.Array_ID;
                    }
                }
                subunit.Information.SubAddress = Information.Address.ToString();
                _Subunits.Add(subunit);
            }

            if (Global.IsCOMMRET(dev.ProdNr))
            {
                foreach (var item in dev.AntDriveConfigs)
                {
                    CommRetBand band = new CommRetBand();
                    band.MotoNum = item.Band_Num;
                    // The band gets a new AntennaDriveConfig with copied fields, so later edits to
                    // the band do not change the device's config list.
                    band.DriveConfig = new AntennaDriveConfig()
                    {
                        Band_Num = item.Band_Num,
                        Array_ID = item.Array_ID,
                        DriveRodID = item.DriveRodID
                    };
                    _Bands.Add(band);
                }
            }
            return 0;
        }
        /// <summary>
        /// SubunitID is DeviceID + "." + SubunitNr. SubAddress is the address + "." + SubunitNr
        /// with every 't' removed, so address 5 and SubunitNr "t2" give "5.2". Under COMMRET,
        /// subunit i takes the i-th drive config on the device's AISG port, so the pairing depends
        /// on both lists keeping their order. Subunits beyond that list keep the default retInfo.
        /// Bands are built from all drive configs, not only that port's.
        /// </summary>
        private int InitSubunits(MRETDevice dev)
        {

            _Bands.Clear();
            _Subunits.Clear();
            for (int i = 0; i < dev.Subunits.Count; i++)
            {
                Subunit subunit = new Subunit();
                subunit.Information.SubunitID = Information.DeviceID + "." + dev.Subunits[i].SubunitNr;
                subunit.Information.SubunitNr = dev.Subunits[i].SubunitNr;
                subunit.Information.SubAddress = Information.Address.ToString() + "." + dev.Subunits[i].SubunitNr.Replace("t", "");
                if (Global.IsCOMMRET(dev.ProdNr))
                {
                    AntennaDriveConfig driveConfig = GetCommretSubunitMotorNum(dev, i );
                    if (driveConfig != null)
                    {
                        subunit.Information.retInfo.MotorNum = driveConfig.Band_Num;
                        subunit.Information.retInfo.RodId = driveConfig.DriveRodID;
                        subunit.Information.retInfo.ArrayId = driveConfig.Array_ID;
                    }
                }
                _Subunits.Add(subunit);
            }
            if (Global.IsCOMMRET(dev.ProdNr))
            {
                AntennaConfigData webConfig = dev.AntConfigData;
                foreach (var item in dev.AntDriveConfigs)
                {
                    CommRetBand band = new CommRetBand();
                    band.MotoNum = item.Band_Num ;
                    band.DriveConfig = new AntennaDriveConfig()
                    {
                        Band_Num = item.Band_Num,
                        Array_ID = item.Array_ID,
                        DriveRodID = item.DriveRodID
                    };
                    _Bands.Add(band);
                }
            }
            return 0;
        }

        /// <summary>
        /// Uses the same ID and address scheme as the MRET form, with no drive configs, so Bands
        /// stays empty. Always returns 0.
        /// </summary>
        private int InitSubunits(TMADevice dev)
        {
            _Bands.Clear();
            _Subunits.Clear();
            for (int i = 0; i < dev.Subunits.Count; i++)
            {
                Subunit subunit = new Subunit();
                subunit.Information.SubunitID = Information.DeviceID + "." + dev.Subunits[i].SubunitNr;
                subunit.Information.SubunitNr = dev.Subunits[i].SubunitNr;
                subunit.Information.SubAddress = Information.Address.ToString() + "." + dev.Subunits[i].SubunitNr.Replace("t", "");
                _Subunits.Add(subunit);
            }
            return 0;
        }

        /// <summary>
        /// Identical to the TMA form: suffixed IDs and addresses, no bands, returns 0.
        /// </summary>
        private int InitSubunits(GLSDevice dev)
        {
            _Bands.Clear();
            _Subunits.Clear();
            for (int i = 0; i < dev.Subunits.Count; i++)
            {
                Subunit subunit = new Subunit();
                subunit.Information.SubunitID = Information.DeviceID + "." + dev.Subunits[i].SubunitNr;
                subunit.Information.SubunitNr = dev.Subunits[i].SubunitNr;
                subunit.Information.SubAddress = Information.Address.ToString() + "." + dev.Subunits[i].SubunitNr.Replace("t", "");
                _Subunits.Add(subunit);
            }
            return 0;
        }

        /// <summary>
        /// Identical to the TMA form: suffixed IDs and addresses, no bands, returns 0.
        /// </summary>
        private int InitSubunits(ASDDevice dev)
        {
            _Bands.Clear();
            _Subunits.Clear();
            for (int i = 0; i < dev.Subunits.Count; i++)
            {
                Subunit subunit = new Subunit();
                subunit.Information.SubunitID = Information.DeviceID + "." + dev.Subunits[i].SubunitNr;
                subunit.Information.SubunitNr = dev.Subunits[i].SubunitNr;
                subunit.Information.SubAddress = Information.Address.ToString() + "." + dev.Subunits[i].SubunitNr.Replace("t", "");
                _Subunits.Add(subunit);
            }
            return 0;
        }
        /// <summary>
        /// Identical to the TMA form: suffixed IDs and addresses, no bands, returns 0.
        /// </summary>
        private int InitSubunits(RAEDevice dev)
        {
            _Bands.Clear();
            _Subunits.Clear();
            for (int i = 0; i < dev.Subunits.Count; i++)
            {
                Subunit subunit = new Subunit();
                subunit.Information.SubunitID = Information.DeviceID + "." + dev.Subunits[i].SubunitNr;
                subunit.Information.SubunitNr = dev.Subunits[i].SubunitNr;
                subunit.Information.SubAddress = Information.Address.ToString() + "." + dev.Subunits[i].SubunitNr.Replace("t", "");
                _Subunits.Add(subunit);
            }
            return 0;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Maps the three named modes to display text; any other value returns "Default".
        /// </summary>
        public string ConvertProtocolMode2String(enumProtocolMode mode)
        {
            switch (mode)
            {
                case enumProtocolMode.enumMultiRET:
                    {
                        return "Multi RET";
                        break;
                    }
                case enumProtocolMode.enumSingleRET:
                    {
                        return "Single RET";
                        break;
                    }
                case enumProtocolMode.enumMulti_Single:
                    {
                        return "Multi-Single";
                        break;
                    }
                default:
                    {
                        return "Default";
                        break;
                    }
            }
        }
        /// <summary>
        /// True when no device in the table has this DeviceID, so a DUT whose device has left the
        /// table reads as not responding.
        /// </summary>
        public bool NotResponding
        {
            get
            {
                foreach (var item in AISG.DeviceTable.Devices)
                {
                    if (item.UniqueID == Information.DeviceID)
                    {
                        return item.NotResponding;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Calls reconnectToBusWithUnlock on the first matching device. Returns false when no
        /// device matches or when the call throws; the exception is swallowed.
        /// </summary>
        public bool Reconnect()
        {
            try
            {
                foreach (var item in AISG.DeviceTable.Devices)
                {
                    if (item.UniqueID == Information.DeviceID)
                    {
                        item.reconnectToBusWithUnlock();
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reconnects the matching device with the requested release, then copies back the release
        /// the device reports. If no device matches, Information is unchanged and the result is
        /// false. An exception sets ThreeGPPRelease to Unknow and returns false.
        /// </summary>
        public bool Change3GPPRelease(enum3GPPRelease _3GPP)
        {
            try
            {
                foreach (var item in AISG.DeviceTable.Devices)
                {
                    if (item.UniqueID == Information.DeviceID)
                    {
                        item.connectToBus(_3GPP);
                        Information.ThreeGPPRelease = item.ThreeGPPRelease;
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                Information.ThreeGPPRelease = enum3GPPRelease.Unknow;
                return false;
            }
        }

        /// <summary>
        /// False when no matching device is in the table; otherwise it is the device's own Unlocked
        /// flag.
        /// </summary>
        public bool Unlocked
        {
            get
            {
                foreach (var item in AISG.DeviceTable.Devices)
                {
                    if (item.UniqueID == Information.DeviceID)
                    {
                        return item.Unlocked;
                    }
                }
                return false;
            }
        }
        public byte[] DeliveryParam
        {
            get => _DeliveryParam;
            set => _DeliveryParam = value;
        }
        #endregion Methods
    }
}
