namespace Swap_Configuration.AISG {
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Defines the single class Fields, whose <br/>
	/// object represents one field of a subunit of a tower-<br/>
	/// mounted device. <br/>
	/// </summary>
	[Serializable]
	public class Fields {
		/// <summary>
		/// Enumeration of valid Fields with values
		/// defined as the hex values of the field
		/// numbers.
		/// </summary>
		public enum enumFieldNo  {
			/// <summary>
			/// Model number of the antenna
			/// </summary>
			enumAntennaModel = 0x01,
			/// <summary>
			/// Serial number of the antenna
			/// </summary>
			enumAntennaSerial = 0x02,
			/// <summary>
			/// Bands of Operations Supported
			/// </summary>
			enumAntennaFreqBands3 = 0x03,
			/// <summary>
			/// Bands of Operations Supported
			/// </summary>
			enumAntennaFreqBands8 = 0x08,
			/// <summary>
			/// Bands of Operations Supported
			/// </summary>
			enumAntennaFreqBands9 = 0x09,
			/// <summary>
			/// List of beamwidths
			/// </summary>
			enumAntennaBeamWidth = 0x04, 
			/// <summary>
			/// List of gains for given election direction:
			/// 0 - Primary    (minimum Elevation Beam Width)
			/// 1 - Secondery  (increment Half power Elevation Beam Width)
			/// 2 - Secondery  (large half power increment Eelevation Beam Width)
			/// 3 – Omnidirectional ( no beamwidth)
			/// </summary>
			enumAntennaGain = 0x05,
			/// <summary>
			/// Maximum Supported Tilt
			/// </summary>
			enumMaxSupportedTilt = 0x06,
			/// <summary>
			/// Minimum Supported Tilt
			/// </summary>
			enumMinSupportedTilt = 0x07,
			/// <summary>
			/// Date of installation
			/// </summary>
			enumInstallDate = 0x21,
			/// <summary>
			/// ID of installer
			/// </summary>
			enumInstallerID = 0x22,
			/// <summary>
			/// ID of the base station
			/// </summary>
			enumBaseStationID = 0x23,
			/// <summary>
			/// ID of the sector
			/// </summary>
			enumSectorID = 0x24,
			enumAntennaBearing = 0x25,
			enumMechTilt = 0x26,
			enumTMASubunitType = 0x13,
			enumTMASubunitRXBand = 0x14,
			enumTMASubunitTXBand = 0x15,
			enumTMASubunitMaxGain = 0x16,
			enumTMASubunitMinGain = 0x17,
			enumTMASubunitGainRes = 0x18

        }

		#region Consructors
		/// <summary>
		/// Default Constructor
		/// </summary>
		public Fields() 
		{
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="src_field">object being cloned</param>
		public Fields(Fields src_field) 
		{
			// The copy gets its own RawValue array, so changing bytes in the clone leaves the
			// source untouched; a null RawValue in the source throws here.
			FieldNo     = src_field.FieldNo;
			RawValue    = new byte[src_field.RawValue.Length];
			Array.Copy(src_field.RawValue, RawValue, src_field.RawValue.Length);
		}

		#endregion Construtors

		#region Static Methods
		/// <summary>
		/// Returns the appropriate field length based on
		/// the field number and AISG revision passed in
		/// </summary>
		/// <param name="fieldNo">enumerated field number to return information for</param>
		/// <param name="aisgVer">AISG version to determine ofr return information for</param>
		/// <returns>stes the max field length according to field type as defined in AISG standard</returns>
		public static int getFieldLength(enumFieldNo fieldNo, enumAISGVersion aisgVer = enumAISGVersion.enumAISG20)
		{
            switch (fieldNo)
            {
				// the single and multi byte ASCII field types
                case enumFieldNo.enumAntennaModel: return 15;
                case enumFieldNo.enumAntennaSerial: return 17;
				// Mechanical tilt is one byte under AISG 1.1 and two bytes under every other
				// version.
				case enumFieldNo.enumMechTilt: return (aisgVer == enumAISGVersion.enumAISG11) ? 1 : 2;
				// 2 byte unsigned field
				case enumFieldNo.enumAntennaFreqBands3:
				case enumFieldNo.enumMaxSupportedTilt:
				case enumFieldNo.enumMinSupportedTilt:
				case enumFieldNo.enumAntennaFreqBands8:
				case enumFieldNo.enumAntennaFreqBands9:
				case enumFieldNo.enumAntennaBearing:
					return 2;
				case enumFieldNo.enumAntennaBeamWidth: return (aisgVer == enumAISGVersion.enumAISG11) ? 3 : 8;
                case enumFieldNo.enumInstallDate: return 6;
                case enumFieldNo.enumInstallerID: return 5;
				case enumFieldNo.enumBaseStationID: return (aisgVer == enumAISGVersion.enumAISG11) ? 12 : 32;
                case enumFieldNo.enumSectorID: return (aisgVer == enumAISGVersion.enumAISG11) ? 4 : 32;
                case enumFieldNo.enumTMASubunitType:
				case enumFieldNo.enumTMASubunitMaxGain:
				case enumFieldNo.enumTMASubunitMinGain:
				case enumFieldNo.enumTMASubunitGainRes:
					return 1;
				case enumFieldNo.enumAntennaGain: return (aisgVer == enumAISGVersion.enumAISG11) ? 3 : 4;
				case enumFieldNo.enumTMASubunitRXBand:
				case enumFieldNo.enumTMASubunitTXBand:
					return 4;
			}
            // Unlisted field numbers give 0, so callers that size buffers from this get an empty
            // field.
            return 0;
		}

		/// <summary>
		/// Provides a field by field approach to determining if two field
		/// lists are the same or not
		/// </summary>
		/// <param name="src1">list of Fields which forms the 1st set</param>
		/// <param name="src2">list of Fields which forms the 2nd set</param>
		/// <returns>indication that Fields are the same or not</returns>
		public static bool CompareFields(IList<Fields> src1, IList<Fields> src2) 
		{
			// Two null lists, or one null list, compare as different rather than equal.
			if (src1 != null && src2 != null)
			{
				if (src1.Count != src2.Count)
					return false;

				// Each field in src1 must have a match in src2 with the same number and bytes.
				// Duplicates are not counted, so lists of equal size with different repeat counts
				// can still compare equal.
				foreach (Fields f1 in src1)
				{
					Fields result = null;
					foreach (Fields f2 in src2)
						if (f2.FieldNo == f1.FieldNo && f2.RawValue.SequenceEqual(f1.RawValue))
							result = f2;

					// No field in src2 matched this one, so the lists differ.
					if (result == null)
						return false;
				}
				return true;
            }
			return false;
		}


		/// <summary>
		/// Method that returns a boolean indicating whether the 
		/// field passed in is a TMA or not. This is important
		/// to know because any modifications of the antenna
		/// only occur if the fields are not TMA.
		/// </summary>
		/// <param name="fieldNo">field number in question</param>
		/// <returns>determines whether the field number is a TMA or not</returns>
		public static bool IsTMAField(enumFieldNo fieldNo) 
		{
			switch (fieldNo) 
			{
				// Antenna gain and bands 0x08 and 0x09 count as TMA fields here along with the
				// TMASubunit fields.
				case enumFieldNo.enumAntennaGain:
				case enumFieldNo.enumAntennaFreqBands8:
				case enumFieldNo.enumAntennaFreqBands9:
				case enumFieldNo.enumTMASubunitType:
				case enumFieldNo.enumTMASubunitMaxGain:
				case enumFieldNo.enumTMASubunitMinGain:
				case enumFieldNo.enumTMASubunitGainRes:
				case enumFieldNo.enumTMASubunitRXBand:
				case enumFieldNo.enumTMASubunitTXBand:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Method that returns a boolean indicating whether the field passed 
		/// in is supported by the 3GPP release version passed in.
		/// </summary>
		/// <param name="fieldNo">field number in question</param>
		/// <param name="releaseNum">release version in question</param>
		/// <returns>determines whether the field number is supported under the release</returns>
		public static bool FieldIsSupportedUnder3GPPRelease(enumFieldNo fieldNo, enum3GPPRelease releaseNum) 
		{
			switch (releaseNum) 
			{
				// Only Release 6 restricts fields. Every other release, and every field not
				// listed, is reported as supported.
				case enum3GPPRelease.Release_6:
					switch (fieldNo) 
					{
						case enumFieldNo.enumAntennaFreqBands8:
						case enumFieldNo.enumAntennaFreqBands9:
							return false;
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// Converts a fieldNo from an enum to a string with particular 
		/// string convention.
		/// </summary>
		/// <param name="fieldNo">fieldNo enum to be converted to a string</param>
		/// <returns>string corresponding to the fieldNo</returns>
		public static string ConvertFieldNoToString(enumFieldNo fieldNo) 
		{
            switch (fieldNo) 
			{
				case enumFieldNo.enumAntennaModel: return "AntennaModel";
				case enumFieldNo.enumAntennaSerial: return "AntennaSerial";
				case enumFieldNo.enumAntennaFreqBands3: return "AntennaFreqBands 0x03";
				case enumFieldNo.enumAntennaFreqBands8: return "AntennaFreqBands 0x08";
				case enumFieldNo.enumAntennaFreqBands9: return "AntennaFreqBands 0x09";
				case enumFieldNo.enumAntennaBearing: return "AntennaBearing";
				case enumFieldNo.enumMechTilt: return "MechTilt";
				case enumFieldNo.enumMaxSupportedTilt: return "MaxSupportedTilt";
				case enumFieldNo.enumMinSupportedTilt: return "MinSupportedTilt";
				case enumFieldNo.enumAntennaBeamWidth: return "AntennaBeamWidth";
				case enumFieldNo.enumInstallDate: return "InstallDate";
				case enumFieldNo.enumInstallerID: return "InstallerID";
				case enumFieldNo.enumBaseStationID: return "BaseStationID";
				case enumFieldNo.enumSectorID: return "SectorID";
                case enumFieldNo.enumTMASubunitType: return "TMASubunitType";
                case enumFieldNo.enumTMASubunitMaxGain: return "TMAMaxGain";
                case enumFieldNo.enumTMASubunitMinGain: return "TMAMinGain";
                case enumFieldNo.enumTMASubunitGainRes: return "TMAGainRes";
                case enumFieldNo.enumAntennaGain: return "AntennaGain";
                case enumFieldNo.enumTMASubunitRXBand: return "TMARxBand";
                case enumFieldNo.enumTMASubunitTXBand: return "TMATxBand";
			}
			// Unknown field numbers map to an empty string, which ConvertStringToFieldNo turns
			// into AntennaModel.
			return "";
		}

		/// <summary>
		/// Converts a string to a fieldNo enumator.
		/// </summary>
		/// <param name="fieldNo">string to be converted to a fieldNo enum</param>
		/// <returns>fieldNo enum corresponding to the string</returns>
		public static enumFieldNo ConvertStringToFieldNo(string fieldNo) 
		{
			// The strings must match ConvertFieldNoToString exactly, case included, for a round
			// trip to work.
			switch (fieldNo) 
			{
				case "AntennaModel": return enumFieldNo.enumAntennaModel;
				case "AntennaSerial": return enumFieldNo.enumAntennaSerial;
				case "AntennaFreqBands 0x03": return enumFieldNo.enumAntennaFreqBands3;
				case "AntennaFreqBands 0x08": return enumFieldNo.enumAntennaFreqBands8;
				case "AntennaFreqBands 0x09": return enumFieldNo.enumAntennaFreqBands9;
				case "AntennaBearing": return enumFieldNo.enumAntennaBearing;
				case "MechTilt": return enumFieldNo.enumMechTilt;
				case "MaxSupportedTilt": return enumFieldNo.enumMaxSupportedTilt;
				case "MinSupportedTilt": return enumFieldNo.enumMinSupportedTilt;
				case "AntennaBeamWidth": return enumFieldNo.enumAntennaBeamWidth;
				case "InstallDate": return enumFieldNo.enumInstallDate;
				case "InstallerID": return enumFieldNo.enumInstallerID;
				case "BaseStationID": return enumFieldNo.enumBaseStationID;
				case "SectorID": return enumFieldNo.enumSectorID;
				case "TMASubunitType": return enumFieldNo.enumTMASubunitType;
                case "TMAMaxGain": return enumFieldNo.enumTMASubunitMaxGain;
                case "TMAMinGain": return enumFieldNo.enumTMASubunitMinGain;
                case "TMAGainRes": return enumFieldNo.enumTMASubunitGainRes;
                case "AntennaGain": return enumFieldNo.enumAntennaGain;
                case "TMARxBand": return enumFieldNo.enumTMASubunitRXBand;
                case "TMATxBand": return enumFieldNo.enumTMASubunitTXBand;
                // Unknown or null strings fall back to AntennaModel rather than failing, so a typo
                // silently selects that field.
                default: return enumFieldNo.enumAntennaModel;
			}
		}
		#endregion Static Methods

		#region Properties
		/// <summary>
		/// Gets/Sets the field number
		/// </summary>
		public enumFieldNo FieldNo 
		{
            get { return _fieldNo; }
            set { _fieldNo = value; }
        }

		/// <summary>
		/// Gets/Sets the raw value
		/// </summary>
		public byte[] RawValue 
		{
			get { return _rawValue; }
			set { _rawValue = value; }
		}
		#endregion Properties

		#region Public Methods

		/// <summary>
		/// Copies the contents of the payload to the _rawValue
		/// field
		/// </summary>
		/// <param name="payload">data being copied</param>
		/// <param name="start_idx">offset from the beginning array where data should be placed</param>
		/// <param name="length">length of the data being copied</param>
		public void CopyRawValue(byte[] payload, int start_idx, int length)
		{
			// Throws if start_idx + length runs past the end of payload.
			_rawValue = new byte[length];
			Array.Copy(payload, start_idx, _rawValue, 0, length);
		}

		/// <summary>
        /// Method that returns a boolean indicating whether the 
        /// field is readonly.
        /// </summary>
        /// <returns>boolean indicating if the field is readonly</returns>
        public bool IsReadOnly() 
		{
			// The tilt limits and all TMA subunit fields are read-only. Everything else may be
			// written.
			switch (FieldNo) 
			{
				case enumFieldNo.enumMaxSupportedTilt:
				case enumFieldNo.enumMinSupportedTilt:
                case enumFieldNo.enumTMASubunitType:
				case enumFieldNo.enumTMASubunitRXBand:
				case enumFieldNo.enumTMASubunitTXBand:
				case enumFieldNo.enumTMASubunitMaxGain:
				case enumFieldNo.enumTMASubunitMinGain:
				case enumFieldNo.enumTMASubunitGainRes:
                    return true;
			}
			return false;
        }

		/// <summary>
        /// Method that returns a boolean indicating whether the raw value stored
		/// in the field is in ASCII text format or not.
        /// </summary>
        /// <returns>boolean indicating if the field is in ASCII text</returns>
        public bool IsASCIIField() 
		{
			switch (FieldNo) 
			{
				case enumFieldNo.enumAntennaModel:
				case enumFieldNo.enumAntennaSerial:
				case enumFieldNo.enumInstallDate:
				case enumFieldNo.enumInstallerID:
				case enumFieldNo.enumBaseStationID:
				case enumFieldNo.enumSectorID:
                    return true;
			}
			return false;
        }

		/// <summary>
        /// Method that does a quick check to see whether this field is
		/// supported under the 3GPP release number passed in.
        /// </summary>
		/// <param name="releaseNum">release version being checked</param>
		/// <returns>boolean indicating if the field is supported under the 
		/// 3GPP release version passed in</returns>
		public bool IsSupportedUnder3GPPRelease(enum3GPPRelease releaseNum) 
		{
			return FieldIsSupportedUnder3GPPRelease(FieldNo, releaseNum);
		}


		/// <summary>
		/// Overload of the IsReadOnly method above, because one RET product doesn't use
		/// the typical fields supported in an AISG device to represent that it's a ret.
		/// For that product the antenna data fields are readonly and all other fields
		/// can be written.
		/// </summary>
		public bool IsReadOnly(string prodNr) {
			// Throws on a null prodNr. For this product the read-only set is the antenna data
			// fields and the default rules below are not used.
			if (prodNr.ToUpper() == "COMMRET1")
				switch (FieldNo)
				{
					case enumFieldNo.enumAntennaModel:
					case enumFieldNo.enumAntennaSerial:
					case enumFieldNo.enumAntennaFreqBands3:
					case enumFieldNo.enumAntennaFreqBands8:
					case enumFieldNo.enumAntennaFreqBands9:
					case enumFieldNo.enumAntennaBeamWidth:
					case enumFieldNo.enumAntennaGain:
					case enumFieldNo.enumMaxSupportedTilt:
					case enumFieldNo.enumMinSupportedTilt:
						return true;
					default:
						return false;
				}

			return IsReadOnly();
		}

		/// <summary>
		/// Field is not supported by the device and this is signified by the fact that the
		/// field is all zeros. This is used during device init.
		/// </summary>
		/// <returns>denotes whether field value is equal to zeros</returns>
		public bool IsFieldValueNull()
		{
			// An empty RawValue also counts as null here. A null RawValue throws.
			for (int i=0; i<_rawValue.Length; i++)
			{
				if (_rawValue[i] != 0)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Method that parses the raw value field based on the type
		/// being used.
		/// </summary>
		/// <returns>string representation of the raw value</returns>
        public string Parse() 
		{
			string returnString = string.Empty;

            switch (_fieldNo) 
			{
				case enumFieldNo.enumAntennaModel:
				case enumFieldNo.enumAntennaSerial:
					return Utils.bytesToString(_rawValue); 

				case enumFieldNo.enumTMASubunitType:
					// Bit 0 set means BYPASS. VSWR needs both bits 0 and 1, so 0x03 gives
					// "BYPASS,VSWR" and 0x02 gives an empty string.
					if ((_rawValue[0] & 0x01) == 0x01) returnString += "BYPASS";
					if ((_rawValue[0] & 0x03) == 0x03) 
					{
						if (returnString.Length > 0) returnString += ",";
						returnString += "VSWR";
					}
					return returnString;

                case enumFieldNo.enumTMASubunitRXBand:
                case enumFieldNo.enumTMASubunitTXBand:
					// The band field holds two 2-byte frequencies at offsets 0 and 2, written
					// comma-separated.
					returnString = Utils.getFreqString(_rawValue, 0) + ",";
					returnString += Utils.getFreqString(_rawValue, 2);
					return returnString;
                case enumFieldNo.enumTMASubunitMaxGain:
                case enumFieldNo.enumTMASubunitMinGain:
                case enumFieldNo.enumTMASubunitGainRes:
					return _rawValue[0].ToString();
                default:
					// Other fields give an empty string, including the ASCII ID fields that
					// ConvertRawValueTostring handles.
					return string.Empty;
			}
        }

		/// <summary>
		/// Converts raw value to an int taking into account the endianness as well.
		/// </summary>
		/// <returns>int representation of Raw Value byte array</returns>
		public int ConvertRawValueToInt()
		{
			int sum = 0;
			for (int i=0; i<_rawValue.Length; i++)
			{
				// Little-endian: byte i is weighted 256^i, so {0x0A, 0x00} gives 10. Only up to 4
				// bytes fit in an int.
				sum += (_rawValue[i] << (8*i));
			}
			return sum;
		}
		
		/// <summary>
		/// Converts raw value to a Uint taking into account the endianness as well.
		/// </summary>
		/// <returns>int representation of Raw Value byte array</returns>
		public uint ConvertRawValueToUInt()
		{
			uint sum = 0;
			for (int i=0; i<_rawValue.Length; i++)
			{
				sum += ((uint)_rawValue[i] << (8*i));
			}
			// The sum is built in a uint, so a 4-byte value with the top bit set keeps its
			// unsigned value.
			return sum;
		}

		/// <summary>
		/// Converts the raw value array of beamwidths to a comma delimeted 
		/// string.
		/// </summary>
		/// <returns>string representation of beamwidth array</returns>
		public string ConverBeamWidthToString()
		{
			string returnString = String.Empty;
			if (FieldNo == enumFieldNo.enumAntennaBeamWidth)
			{
				// Bytes are read as little-endian 16-bit pairs: {0x02, 0x03, 0x04, 0x05} gives
				// "770,1284". An odd trailing byte is ignored.
				for(int idx=0; idx < (_rawValue.Length - 1); idx += 2)
				{
					Int64 value = (_rawValue[idx] + (_rawValue[idx+1] << 8));
					returnString += value.ToString();
					// A comma goes after every pair except the last one.
					if (idx < (_rawValue.Length - 2))
						returnString += ",";
				}
			}
			return returnString;
		}

		/// <summary>
		/// Converts the raw value array of ASCII bytes to a string.
		/// </summary>
		/// <returns>string representation of raw value</returns>
		public string ConvertRawValueTostring()
		{
			string returnString = String.Empty;
			if (RawValue != null)
			{
				if (IsASCIIField())
				{
					for (int i = 0; i < RawValue.Length; i++) 
					{
						// Zero and 0xFF bytes are dropped, so padding and blank bytes do not show
						// up in the text.
						if (RawValue[i] != Convert.ToByte(0) &&
							RawValue[i] != Convert.ToByte(0xFF))
							returnString += Convert.ToChar(RawValue[i]).ToString();
					}
				}
			}
			return returnString;
		}

		/// <summary>
		/// Gives a test value for the field. If RawValue already equals the first pattern, the
		/// second one is returned, so each call toggles the device value. Fields with no match in
		/// the switch get an empty array.
		/// </summary>
		public byte[] getNewRawValue()
		{
			byte[] bufIn = new byte[0];
			switch (FieldNo)
			{
				// string values
				case enumFieldNo.enumAntennaModel:
					// The string is padded with spaces up to the AISG 2.0 length: 15 - 15 gives 0
					// pad bytes here, 17 - 17 for the serial.
					bufIn = Utils.stringToBytes("AntennaModelNum", 
						getFieldLength(FieldNo, enumAISGVersion.enumAISG20) - "AntennaModelNum".Length, ' ');
					// A null RawValue throws in SequenceEqual for every toggling case.
					return RawValue.SequenceEqual(bufIn) ? 
						Utils.stringToBytes("NumModelAntenna", 
						getFieldLength(FieldNo, enumAISGVersion.enumAISG20) - "NumModelAntenna".Length, ' ') : bufIn;

				case enumFieldNo.enumAntennaSerial:
					bufIn = Utils.stringToBytes("AAntennaSerialNum",
						getFieldLength(FieldNo, enumAISGVersion.enumAISG20) - "AAntennaSerialNum".Length, ' ');
					return RawValue.SequenceEqual(bufIn) ?
						Utils.stringToBytes("NumSerialAntennaA",
						getFieldLength(FieldNo, enumAISGVersion.enumAISG20) - "NumSerialAntennaA".Length, ' ') : bufIn;

				case enumFieldNo.enumAntennaFreqBands3:
				case enumFieldNo.enumAntennaFreqBands8:
				case enumFieldNo.enumAntennaFreqBands9:
					bufIn = new byte[] {0x02, 0x03};
					return RawValue.SequenceEqual(bufIn) ?
						new byte[] {0x03, 0x02} : bufIn;

				case enumFieldNo.enumAntennaBearing:
					bufIn = new byte[] {0xFC, 0x0D};
					return RawValue.SequenceEqual(bufIn) ?
						new byte[] {0x0A, 0x00} : bufIn;

				case enumFieldNo.enumMechTilt:
					bufIn = new byte[] {0x08, 0x07};
					return RawValue.SequenceEqual(bufIn) ?
						new byte[] {0xF8, 0xF8} : bufIn;

				case enumFieldNo.enumAntennaBeamWidth:
					bufIn = new byte[] {0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09};
					return RawValue.SequenceEqual(bufIn) ?
						new byte[] {0x09, 0x08, 0x07, 0x06, 0x05, 0x04, 0x03, 0x02} : bufIn;
				
				case enumFieldNo.enumInstallDate:
					bufIn = Utils.stringToBytes("101214");
					return RawValue.SequenceEqual(bufIn) ? 
						Utils.stringToBytes("093073") : bufIn;

				case enumFieldNo.enumInstallerID:
					bufIn = Utils.stringToBytes("art14");
					return RawValue.SequenceEqual(bufIn) ?
						Utils.stringToBytes("asz13") : bufIn;

				case enumFieldNo.enumBaseStationID:
					bufIn = Utils.stringToBytes("LongIdentificationForBaseStation",
						getFieldLength(FieldNo, enumAISGVersion.enumAISG20) - "LongIdentificationForBaseStation".Length, ' ');
					return RawValue.SequenceEqual(bufIn) ?
						Utils.stringToBytes("StationBaseForIdentificationLong",
						getFieldLength(FieldNo, enumAISGVersion.enumAISG20) - "StationBaseForIdentificationLong".Length, ' ') : bufIn;

				case enumFieldNo.enumSectorID:
					bufIn = Utils.stringToBytes("LongIdentificationForAlphaSector",
						getFieldLength(FieldNo, enumAISGVersion.enumAISG20) - "LongIdentificationForAlphaSector".Length, ' ');
					return RawValue.SequenceEqual(bufIn) ?
						Utils.stringToBytes("SectorAlphaForIdentificationLong",
						getFieldLength(FieldNo, enumAISGVersion.enumAISG20) - "SectorAlphaForIdentificationLong".Length, ' ') : bufIn;

				// The TMA values are fixed and do not toggle. Type 0x07 sets both the BYPASS and
				// VSWR bits.
				case enumFieldNo.enumTMASubunitType:
					return new byte[] {0x07};

				case enumFieldNo.enumTMASubunitMaxGain:
                    return new byte[] {0x00};

				case enumFieldNo.enumTMASubunitMinGain:
					return new byte[] {0x38};

				case enumFieldNo.enumTMASubunitGainRes:
                    return new byte[] { 0x38 };

				case enumFieldNo.enumAntennaGain:
					bufIn = new byte[] {0x02, 0x03, 0x04, 0x05};
					return RawValue.SequenceEqual(bufIn) ?
						new byte[] {0x09, 0x08, 0x07, 0x06} : bufIn;

				case enumFieldNo.enumTMASubunitRXBand:
				case enumFieldNo.enumTMASubunitTXBand:
					bufIn = new byte[] {0x02, 0x03, 0x04, 0x05};
					return RawValue.SequenceEqual(bufIn) ?
						new byte[] {0x09, 0x08, 0x07, 0x06} : bufIn;
				
				// The tilt limits are read-only, so these values are returned as-is without the
				// toggle comparison.
				case enumFieldNo.enumMaxSupportedTilt:
					bufIn = new byte[] {0x00, 0x00};
					return bufIn;

				case enumFieldNo.enumMinSupportedTilt:
					bufIn = new byte[] {0x10, 0x10};
					return bufIn;
				
				default: 
					return bufIn;
			}
		}
		#endregion Public Methods

		#region Private Members

		/// <summary>
		/// Field Number as defined by AISG protocol
		/// </summary>
		private enumFieldNo _fieldNo;

		/// <summary>
		/// Raw value of the field in byte format
		/// </summary>
		private byte[] _rawValue;
		#endregion Private Members
	}
}
