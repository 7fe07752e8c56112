/*
 * Models one AISG device field as a field number plus its raw byte payload, and holds static
 * tables that describe field numbers: byte lengths per AISG version, read-only and ASCII sets,
 * 3GPP release support, and name/string mappings for three field-number enums. Callers fill an
 * instance through CopyRawValue or RawValue, then read it back through decoders such as Parse, the
 * ConvertRawValueTo methods and the beam width and gain formatters. Each decoder picks its byte
 * layout from FieldNo, and the numeric decoders read multi-byte values little-endian.
 * getNewRawValue produces a different value for the current field, switching between two fixed
 * patterns on repeated calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolleNix.AISG {
    [Serializable]
    public class Fields {
        /// <summary>
        /// Field numbers have explicit gaps: 1 to 11 run consecutively, then 16, 17, 19 to 24 and
        /// 33 to 38. The FreqBands members carry their number in their name, so
        /// enumAntennaFreqBands0x0A is 10.
        /// </summary>
        public enum enumFieldNo {
            enumAntennaModel = 1,
            enumAntennaSerial,
            enumAntennaFreqBands0x03,
            enumAntennaBeamWidth,
            enumAntennaGain,
            enumMaxSupportedTilt,
            enumMinSupportedTilt,
            enumAntennaFreqBands0x08,
            enumAntennaFreqBands0x09,
            enumAntennaFreqBands0x0A,
            enumAntennaFreqBands0x0B,
            enumRAEAltitude = 16,
            enumRAELongAltitude = 17,
            enumTMASubunitType = 19,
            enumTMASubunitRXBand = 20,
            enumTMASubunitTXBand = 21,
            enumTMASubunitMaxGain = 22,
            enumTMASubunitMinGain = 23,
            enumTMASubunitGainRes = 24,

            /// <summary>
            /// Implicit numbering resumes from 33, so enumMechTilt is 38. Inserting a member in
            /// this run shifts every later value.
            /// </summary>
            enumInstallDate = 33,
            enumInstallerID,
            enumBaseStationID,
            enumSectorID,
            enumAntennaBearing,
            enumMechTilt,
        }
        #region Format 1 - Weighting Factor
        /// <summary>
        /// Field numbers 1 to 11 for the first weighting factor format. The Format1 region converts
        /// them to and from names.
        /// </summary>
        public enum enumWeightingFactorFieldNo {
            enumWeightingFactorInfo = 1,
            enumWeightingFactorVer,
            enumEleTiltSmaplePointsNum,
            enumEleTiltDeg,
            enumBroadcaseBeamwidthNum,
            enumBroadcaseBeamwidthDeg,
            enumFreqBandNum,
            enumFreqBands,
            enumRFPortNum,
            enumAdvancedParams,
            enumAmplitudePgase
        }
        #endregion

        # region Format 2 - Weighting Factor
        /// <summary>
        /// Field numbers 1 to 11 for the second weighting factor format. The Format2 region
        /// converts them to and from names.
        /// </summary>
        public enum enum2DWeightingFactorFieldNo {
            enumFormatCode=1,
            enumFileName ,
            enumFileVersion,
            enumFileInformation,
            enumAdvancedParameter,
            enumTotalBandsNum,
            enumTotalVerticalBeamWidths,
            enumStepOfTiltValues,
            enumWeightingFactorsGroupNum,
            enumTotalAntennaPortNum,
            enumGroupOfWeights
        }
        #endregion

        private enumFieldNo _fieldNo;
        /// <summary>
        /// Payload bytes of the field. Most members dereference this array without a null check, so
        /// it must be set before decoding or comparing.
        /// </summary>
        private byte[] _rawValue;

        public Fields () { }
        /// <summary>
        /// Deep copy: the byte array is cloned, so later edits to either instance's bytes stay
        /// separate. src_field.RawValue must not be null.
        /// </summary>
        public Fields(Fields src_field) {
            FieldNo = src_field.FieldNo;
            RawValue = new byte[src_field.RawValue.Length];
            Array.Copy(src_field.RawValue, RawValue, src_field.RawValue.Length);
        }

        #region Public APIs

        /// <summary>
        /// Returns the fixed byte length of a field's value. Five fields differ by version: under
        /// AISG11, MechTilt is 1, BeamWidth 3, BaseStationID 12, SectorID 4 and AntennaGain 3. Any
        /// other version, including the default enumAISG20, gives 2, 8, 32, 32 and 4.
        /// </summary>
        public static int getFieldLength(Fields.enumFieldNo fieldNo, enumAISGVersion aisgVer = enumAISGVersion.enumAISG20) {
            switch (fieldNo) {
                case Fields.enumFieldNo.enumAntennaModel:
                    return 15;
                case Fields.enumFieldNo.enumAntennaSerial:
                    return 17;
                case Fields.enumFieldNo.enumMechTilt:
                    return aisgVer == enumAISGVersion.enumAISG11 ? 1 : 2;
                case Fields.enumFieldNo.enumAntennaFreqBands0x03:
                case Fields.enumFieldNo.enumMaxSupportedTilt:
                case Fields.enumFieldNo.enumMinSupportedTilt:
                case Fields.enumFieldNo.enumAntennaFreqBands0x08:
                case Fields.enumFieldNo.enumAntennaFreqBands0x09:
                case Fields.enumFieldNo.enumAntennaFreqBands0x0A:
                case Fields.enumFieldNo.enumAntennaFreqBands0x0B:
                case Fields.enumFieldNo.enumAntennaBearing:
                    // All FreqBands fields, both supported-tilt limits and the bearing take two
                    // bytes.
                    return 2;
                case Fields.enumFieldNo.enumAntennaBeamWidth:
                    return aisgVer == enumAISGVersion.enumAISG11 ? 3 : 8;
                case Fields.enumFieldNo.enumInstallDate:
                    return 6;
                case Fields.enumFieldNo.enumInstallerID:
                    return 5;
                case Fields.enumFieldNo.enumBaseStationID:
                    return aisgVer == enumAISGVersion.enumAISG11 ? 12 : 32;
                case Fields.enumFieldNo.enumSectorID:
                    return aisgVer == enumAISGVersion.enumAISG11 ? 4 : 32;
                case Fields.enumFieldNo.enumTMASubunitType:
                case Fields.enumFieldNo.enumTMASubunitMaxGain:
                case Fields.enumFieldNo.enumTMASubunitMinGain:
                case Fields.enumFieldNo.enumTMASubunitGainRes:
                    // The TMA type and gain fields are single bytes, and Parse reads only byte 0
                    // of them.
                    return 1;
                case Fields.enumFieldNo.enumAntennaGain:
                    return aisgVer == enumAISGVersion.enumAISG11 ? 3 : 4;
                case Fields.enumFieldNo.enumTMASubunitRXBand:
                case Fields.enumFieldNo.enumTMASubunitTXBand:
                    // RX and TX bands are 4 bytes, which Parse reads as two halves starting at
                    // offsets 0 and 2.
                    return 4;
                case Fields.enumFieldNo.enumRAEAltitude:
                    return 4;
                case Fields.enumFieldNo.enumRAELongAltitude:
                    return 8;
                // Every enumFieldNo member has a case above, so only an out-of-range value cast to
                // the enum reaches here and gets length 0.
                default:
                    break;  
            }
            return 0;
        }

        /// <summary>
        /// Compares two field lists without regard to order. The result is true only when both
        /// lists are non-null, their counts match and every entry of src1 has an entry in src2 with
        /// the same number and identical bytes. Matching is not one-to-one, so src1 {A, A} and src2
        /// {A, B} compare equal. Two null lists give false.
        /// </summary>
        public static Boolean CompareFields(IList<Fields> src1, IList<Fields> src2) {
            if(src1 != null && src2 != null) {
                if(src1.Count == src2.Count) {
                    foreach (Fields f1 in src1) {
                        Fields f2 = null;
                        // The inner loop keeps scanning after a hit, because it only matters
                        // whether some match exists.
                        foreach (Fields f in src2) {
                            if(f.FieldNo == f1.FieldNo && f.RawValue.SequenceEqual(f1.RawValue)) {
                                f2 = f;
                            }
                        }
                        // One unmatched field in src1 is enough to decide inequality.
                        if (f2 == null)
                            return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true for the six TMA subunit fields, numbers 19 to 24, and false for everything
        /// else.
        /// </summary>
        public static Boolean IsTMAField(Fields.enumFieldNo fieldNo) {
            switch(fieldNo) {
                case Fields.enumFieldNo.enumTMASubunitType:
                case Fields.enumFieldNo.enumTMASubunitRXBand:
                case Fields.enumFieldNo.enumTMASubunitTXBand:
                case Fields.enumFieldNo.enumTMASubunitMaxGain:
                case Fields.enumFieldNo.enumTMASubunitMinGain:
                case Fields.enumFieldNo.enumTMASubunitGainRes:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false only for the newer FreqBands fields that a release lacks. Releases 6 to 8
        /// drop 0x08 to 0x0B, releases 9 to 11 drop 0x0A and 0x0B, and releases 12 to 14 drop 0x0B.
        /// For example, enumAntennaFreqBands0x09 is supported under Release_10 but not under
        /// Release_7. Any release not listed here, and any other field, yields true.
        /// </summary>
        public static Boolean FieldIsSupportedUnder3GPPRelease(Fields.enumFieldNo fieldNo, enum3GPPRelease releaseNum) {
            switch(releaseNum) {
                case enum3GPPRelease.Release_6:
                case enum3GPPRelease.Release_7:
                case enum3GPPRelease.Release_8:
                    switch(fieldNo) {
                        case enumFieldNo.enumAntennaFreqBands0x08:
                        case enumFieldNo.enumAntennaFreqBands0x09:
                        case enumFieldNo.enumAntennaFreqBands0x0A:
                        case enumFieldNo.enumAntennaFreqBands0x0B:
                            return false;
                    }
                    break;
                case enum3GPPRelease.Release_9:
                case enum3GPPRelease.Release_10:
                case enum3GPPRelease.Release_11:
                    switch(fieldNo) {
                        case enumFieldNo.enumAntennaFreqBands0x0A:
                        case enumFieldNo.enumAntennaFreqBands0x0B:
                            return false;
                    }
                    break;
                case enum3GPPRelease.Release_12:
                case enum3GPPRelease.Release_13:
                case enum3GPPRelease.Release_14:
                    switch(fieldNo) {
                        case enumFieldNo.enumAntennaFreqBands0x0B:
                            return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Returns the display name of a field. The names must stay in step with
        /// ConvertStringToFieldNo, or a name written out will not read back to the same number.
        /// </summary>
        public static string ConvertFieldNoToString(Fields.enumFieldNo fieldNo) {
            switch (fieldNo) {
                case enumFieldNo.enumAntennaModel:
                    return "AntennaModel";
                case enumFieldNo.enumAntennaSerial:
                    return "AntennaSerial";
                case enumFieldNo.enumAntennaFreqBands0x03:
                    return "AntennaFreqBands 0x03";
                case enumFieldNo.enumAntennaFreqBands0x08:
                    return "AntennaFreqBands 0x08";
                case enumFieldNo.enumAntennaFreqBands0x09:
                    return "AntennaFreqBands 0x09";
                case enumFieldNo.enumAntennaFreqBands0x0A:
                    return "AntennaFreqBands 0x0A";
                case enumFieldNo.enumAntennaFreqBands0x0B:
                    return "AntennaFreqBands 0x0B";
                case enumFieldNo.enumAntennaBearing:
                    return "AntennaBearing/RAE_Azimuth";
                case enumFieldNo.enumMechTilt:
                    return "MechTilt";
                case enumFieldNo.enumMaxSupportedTilt:
                    return "MaxSupportedTilt";
                case enumFieldNo.enumMinSupportedTilt:
                    return "MinSupportedTilt";
                case enumFieldNo.enumAntennaBeamWidth:
                    return "AntennaBeamWidth";
                case enumFieldNo.enumInstallDate:
                    return "InstallDate";
                case enumFieldNo.enumInstallerID:
                    return "InstallerID";
                case enumFieldNo.enumBaseStationID:
                    return "BaseStationID";
                case enumFieldNo.enumSectorID:
                    return "SectorID";
                case enumFieldNo.enumTMASubunitType:
                    return "TMASubunitType";
                case enumFieldNo.enumTMASubunitMaxGain:
                    return "TMAMaxGain";
                case enumFieldNo.enumTMASubunitMinGain:
                    return "TMAMinGain";
                case enumFieldNo.enumTMASubunitGainRes:
                    return "TMAGainRes";
                case enumFieldNo.enumAntennaGain:
                    return "AntennaGain";
                case enumFieldNo.enumTMASubunitRXBand:
                    return "TMARxBand";
                case enumFieldNo.enumTMASubunitTXBand:
                    return "TMATxBand";
                case enumFieldNo.enumRAEAltitude:
                    return "RAEAltitude";
                case enumFieldNo.enumRAELongAltitude:
                    return "RAELongAltitude";
                // Only out-of-range values get here, since every member has a case, and they map
                // to an empty string.
                default:
                    break;
            }
            return "";
        }

        /// <summary>
        /// Inverse of ConvertFieldNoToString; matching is exact and case-sensitive. Unknown
        /// strings, and null (which a string switch sends to default), come back as
        /// enumAntennaModel. A caller therefore cannot tell an unrecognised name from
        /// "AntennaModel" by the result alone.
        /// </summary>
        public static Fields.enumFieldNo ConvertStringToFieldNo(string fieldNo) {
            switch (fieldNo) {
                case "AntennaModel":
                    return Fields.enumFieldNo.enumAntennaModel;
                case "AntennaSerial":
                    return Fields.enumFieldNo.enumAntennaSerial;
                case "AntennaFreqBands 0x03":
                    return Fields.enumFieldNo.enumAntennaFreqBands0x03;
                case "AntennaFreqBands 0x08":
                    return Fields.enumFieldNo.enumAntennaFreqBands0x08;
                case "AntennaFreqBands 0x09":
                    return Fields.enumFieldNo.enumAntennaFreqBands0x09;
                case "AntennaFreqBands 0x0A":
                    return Fields.enumFieldNo.enumAntennaFreqBands0x0A;
                case "AntennaFreqBands 0x0B":
                    return Fields.enumFieldNo.enumAntennaFreqBands0x0B;
                case "AntennaBearing/RAE_Azimuth":
                    return Fields.enumFieldNo.enumAntennaBearing;
                case "MechTilt":
                    return Fields.enumFieldNo.enumMechTilt;
                case "MaxSupportedTilt":
                    return Fields.enumFieldNo.enumMaxSupportedTilt;
                case "MinSupportedTilt":
                    return Fields.enumFieldNo.enumMinSupportedTilt;
                case "AntennaBeamWidth":
                    return Fields.enumFieldNo.enumAntennaBeamWidth;
                case "InstallDate":
                    return Fields.enumFieldNo.enumInstallDate;
                case "InstallerID":
                    return Fields.enumFieldNo.enumInstallerID;
                case "BaseStationID":
                    return Fields.enumFieldNo.enumBaseStationID;
                case "SectorID":
                    return Fields.enumFieldNo.enumSectorID;
                case "TMASubunitType":
                    return Fields.enumFieldNo.enumTMASubunitType;
                case "TMAMaxGain":
                    return Fields.enumFieldNo.enumTMASubunitMaxGain;
                case "TMAMinGain":
                    return Fields.enumFieldNo.enumTMASubunitMinGain;
                case "TMAGainRes":
                    return Fields.enumFieldNo.enumTMASubunitGainRes;
                case "AntennaGain":
                    return Fields.enumFieldNo.enumAntennaGain;
                case "TMARxBand":
                    return Fields.enumFieldNo.enumTMASubunitRXBand;
                case "TMATxBand":
                    return Fields.enumFieldNo.enumTMASubunitTXBand;
                case "RAEAltitude":
                    return Fields.enumFieldNo.enumRAEAltitude;
                case "RAELongAltitude":
                    return Fields.enumFieldNo.enumRAELongAltitude;
                default:
                    break;
            }
            return Fields.enumFieldNo.enumAntennaModel;
        }

        #region Format1 - Specific API
        /// <summary>
        /// Maps each format 1 weighting factor field number to its name. Each name is the member
        /// name without the enum prefix, spelled exactly as in the enum, and must stay in step with
        /// ConvertStringToWeightingFactorFieldNo.
        /// </summary>
        public static string ConvertWeightingFactorFieldNoToString(Fields.enumWeightingFactorFieldNo fieldNo) {
            switch (fieldNo) {
                case enumWeightingFactorFieldNo.enumWeightingFactorInfo:
                    return "WeightingFactorInfo";
                case enumWeightingFactorFieldNo.enumWeightingFactorVer:
                    return "WeightingFactorVer";
                case enumWeightingFactorFieldNo.enumEleTiltSmaplePointsNum:
                    return "EleTiltSmaplePointsNum";
                case enumWeightingFactorFieldNo.enumEleTiltDeg:
                    return "EleTiltDeg";
                case enumWeightingFactorFieldNo.enumBroadcaseBeamwidthNum:
                    return "BroadcaseBeamwidthNum";
                case enumWeightingFactorFieldNo.enumBroadcaseBeamwidthDeg:
                    return "BroadcaseBeamwidthDeg";
                case enumWeightingFactorFieldNo.enumFreqBandNum:
                    return "FreqBandNum";
                case enumWeightingFactorFieldNo.enumFreqBands:
                    return "FreqBands";
                case enumWeightingFactorFieldNo.enumRFPortNum:
                    return "RFPortNum";

                case enumWeightingFactorFieldNo.enumAdvancedParams:
                    return "AdvancedParams";
                case enumWeightingFactorFieldNo.enumAmplitudePgase:
                    return "AmplitudePgase";

            }
            // Only values outside the enum reach this line.
            return "";
        }

        /// <summary>
        /// Inverse mapping with exact, case-sensitive matching. Unknown or null input returns
        /// enumWeightingFactorInfo, the member numbered 1.
        /// </summary>
        public static Fields.enumWeightingFactorFieldNo ConvertStringToWeightingFactorFieldNo(string fieldNo) {
            switch (fieldNo) {

                case "WeightingFactorInfo":
                    return Fields.enumWeightingFactorFieldNo.enumWeightingFactorInfo;
                case "WeightingFactorVer":
                    return Fields.enumWeightingFactorFieldNo.enumWeightingFactorVer;
                case "EleTiltSmaplePointsNum":
                    return Fields.enumWeightingFactorFieldNo.enumEleTiltSmaplePointsNum;
                case "EleTiltDeg":
                    return Fields.enumWeightingFactorFieldNo.enumEleTiltDeg;
                case "BroadcaseBeamwidthNum":
                    return Fields.enumWeightingFactorFieldNo.enumBroadcaseBeamwidthNum;
                case "BroadcaseBeamwidthDeg":
                    return Fields.enumWeightingFactorFieldNo.enumBroadcaseBeamwidthDeg;
                case "FreqBandNum":
                    return Fields.enumWeightingFactorFieldNo.enumFreqBandNum;
                case "FreqBands":
                    return Fields.enumWeightingFactorFieldNo.enumFreqBands;
                case "RFPortNum":
                    return Fields.enumWeightingFactorFieldNo.enumRFPortNum;

                case "AdvancedParams":
                    return Fields.enumWeightingFactorFieldNo.enumAdvancedParams;
                case "AmplitudePgase":
                    return Fields.enumWeightingFactorFieldNo.enumAmplitudePgase;

            }
            return Fields.enumWeightingFactorFieldNo.enumWeightingFactorInfo;
        }
        #endregion

        #region Format2 - Specific API
        /// <summary>
        /// Maps each format 2 field number to its name, the member name without the enum prefix.
        /// The names must match ConvertStringTo2DWeightingFactorFieldNo.
        /// </summary>
        public static string Convert2DWeightingFactorFieldNoToString(Fields.enum2DWeightingFactorFieldNo fieldNo) {
            switch (fieldNo) {
                case enum2DWeightingFactorFieldNo.enumFormatCode:
                    return "FormatCode";
                case enum2DWeightingFactorFieldNo.enumFileName:
                    return "FileName";
                case enum2DWeightingFactorFieldNo.enumFileVersion:
                    return "FileVersion";
                case enum2DWeightingFactorFieldNo.enumFileInformation:
                    return "FileInformation";
                case enum2DWeightingFactorFieldNo.enumAdvancedParameter:
                    return "AdvancedParameter";

                case enum2DWeightingFactorFieldNo.enumTotalBandsNum:
                    return "TotalBandsNum";
                case enum2DWeightingFactorFieldNo.enumTotalVerticalBeamWidths:
                    return "TotalVerticalBeamWidths";
                case enum2DWeightingFactorFieldNo.enumStepOfTiltValues:
                    return "StepOfTiltValues";
                case enum2DWeightingFactorFieldNo.enumWeightingFactorsGroupNum:
                    return "WeightingFactorsGroupNum";
                case enum2DWeightingFactorFieldNo.enumTotalAntennaPortNum:
                    return "TotalAntennaPortNum";
                case enum2DWeightingFactorFieldNo.enumGroupOfWeights:
                    return "GroupOfWeights";
            }
            // Only values outside the enum reach this line.
            return "";
        }

        /// <summary>
        /// Inverse mapping with exact, case-sensitive matching. Unknown or null input returns
        /// enumFormatCode, the member numbered 1.
        /// </summary>
        public static Fields.enum2DWeightingFactorFieldNo ConvertStringTo2DWeightingFactorFieldNo(string fieldNo) {
            switch (fieldNo) {
                case "FormatCode":
                    return Fields.enum2DWeightingFactorFieldNo.enumFormatCode;
                case "FileName":
                    return Fields.enum2DWeightingFactorFieldNo.enumFileName;
                case "FileVersion":
                    return Fields.enum2DWeightingFactorFieldNo.enumFileVersion;
                case "FileInformation":
                    return Fields.enum2DWeightingFactorFieldNo.enumFileInformation;
                case "AdvancedParameter":
                    return Fields.enum2DWeightingFactorFieldNo.enumAdvancedParameter;

                    case "TotalBandsNum":
                    return Fields.enum2DWeightingFactorFieldNo.enumTotalBandsNum;
                case "TotalVerticalBeamWidths":
                    return Fields.enum2DWeightingFactorFieldNo.enumTotalVerticalBeamWidths;
                case "StepOfTiltValues":
                    return Fields.enum2DWeightingFactorFieldNo.enumStepOfTiltValues;
                case "WeightingFactorsGroupNum":
                    return Fields.enum2DWeightingFactorFieldNo.enumWeightingFactorsGroupNum;
                case "TotalAntennaPortNum":
                    return Fields.enum2DWeightingFactorFieldNo.enumTotalAntennaPortNum;
                case "GroupOfWeights":
                    return Fields.enum2DWeightingFactorFieldNo.enumGroupOfWeights;
            }
            return Fields.enum2DWeightingFactorFieldNo.enumFormatCode;
        }
        #endregion

            /// <summary>
            /// Selects which layout every decoder and table lookup applies to RawValue.
            /// </summary>
            public enumFieldNo FieldNo {
            get {
                return _fieldNo;
            }
            set {
                _fieldNo = value;
            }
        }

        /// <summary>
        /// The setter stores the caller's array itself rather than a copy, so changes the caller
        /// makes afterwards show through. CopyRawValue and the copy constructor allocate fresh
        /// arrays instead.
        /// </summary>
        public byte[] RawValue {
            get {
                return _rawValue;
            }
            set {
                _rawValue = value;
            }
        }

        /// <summary>
        /// Takes length bytes of payload, starting at start_idx, into a new array. The array is
        /// assigned before Array.Copy runs. If start_idx plus length runs past the payload, the
        /// copy throws and _rawValue is left as a zeroed array of that length.
        /// </summary>
        public void CopyRawValue(byte[] payload, int start_idx, int length) {
            _rawValue = new byte[length];
            Array.Copy(payload, start_idx, _rawValue, 0, length);
        }

        /// <summary>
        /// Returns true for the supported-tilt limits and every TMA field; all other fields count
        /// as writable here.
        /// </summary>
        public Boolean IsReadOnly() {
            switch (FieldNo) {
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

        public Boolean IsASCIIField() {
            switch (FieldNo) {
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

        public Boolean IsSupportedUnder3GPPRelease(enum3GPPRelease releaseNum) {
            return Fields.FieldIsSupportedUnder3GPPRelease(this.FieldNo, releaseNum);
        }
        /// <summary>
        /// Product-dependent variant. When Global.IsCOMMRET1 accepts prodNr, fields 1 to 11 (model
        /// through FreqBands 0x0B) are read-only and everything else, TMA fields included, is
        /// writable. Otherwise the parameterless rule above applies.
        /// </summary>
        public Boolean IsReadOnly(string prodNr) {
            if(Global.IsCOMMRET1(prodNr)) {
                switch(FieldNo) {
                    case enumFieldNo.enumAntennaModel:
                    case enumFieldNo.enumAntennaSerial:
                    case enumFieldNo.enumAntennaFreqBands0x03:
                    case enumFieldNo.enumAntennaBeamWidth:
                    case enumFieldNo.enumAntennaGain:
                    case enumFieldNo.enumMaxSupportedTilt:
                    case enumFieldNo.enumMinSupportedTilt:
                    case enumFieldNo.enumAntennaFreqBands0x08:
                    case enumFieldNo.enumAntennaFreqBands0x09:
                    case enumFieldNo.enumAntennaFreqBands0x0A:
                    case enumFieldNo.enumAntennaFreqBands0x0B:
                        return true;
                }
            } else {
                return this.IsReadOnly();
            }
            return false;
        }
        /// <summary>
        /// Returns true when every byte is zero, and also for an empty array. RawValue must not be
        /// null.
        /// </summary>
        public Boolean IsFieldValueNull() {
            for (int i = 0; i < _rawValue.Length; i++) {
                if (_rawValue[i] != 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Produces text for the model, serial and TMA fields. Every other field number yields an
        /// empty string.
        /// </summary>
        public string Parse() {
            string str = string.Empty;
            switch (_fieldNo) {
                case enumFieldNo.enumAntennaModel:
                case enumFieldNo.enumAntennaSerial:
                    return Utils.bytesToString(_rawValue);
                case enumFieldNo.enumTMASubunitType:
                    // Bit 0 adds BYPASS. VSWR needs bits 0 and 1 both set, so it only ever follows
                    // BYPASS. For example, 0x01 gives "BYPASS", 0x03 gives "BYPASS,VSWR" and 0x02
                    // gives an empty string.
                    if ((_rawValue[0] & 1) == 1) {
                        str += "BYPASS";
                    }
                    if ((_rawValue[0] & 3) == 3) {
                        if (str.Length > 0) str += ",";
                        str += "VSWR";
                    }
                    return str;
                case enumFieldNo.enumTMASubunitRXBand:
                case enumFieldNo.enumTMASubunitTXBand:
                    // The band value is read as two frequencies starting at offsets 0 and 2,
                    // joined by a comma. This expects at least the 4 bytes getFieldLength gives
                    // these fields.
                    str = Utils.getFreqString(_rawValue, 0) + ",";
                    str += Utils.getFreqString(_rawValue, 2);
                    return str;
                case enumFieldNo.enumTMASubunitMaxGain:
                case enumFieldNo.enumTMASubunitMinGain:
                case enumFieldNo.enumTMASubunitGainRes:
                    // Prints the single byte as an unsigned decimal, 0 to 255.
                    return _rawValue[0].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a little-endian sum: byte i is shifted left by 8*i bits, so {0x34, 0x12} gives
        /// 0x1234 = 4660. A 4-byte value with its top bit set comes out negative.
        /// </summary>
        public int ConvertRawValueToInt() {
            int val = 0;
            for (int i = 0; i < _rawValue.Length; i++) {
                val = val + (_rawValue[i] << 8 * (i));
            }
            return val;
        }
        /// <summary>
        /// Builds the same little-endian sum, then reads it as a signed 16-bit value by subtracting
        /// 0x10000 from anything above 0x7FFF. For example, {0xF8, 0xF8} is 0xF8F8 = 63736, giving
        /// -1800, while {8, 7} is 0x0708 = 1800. A 1-byte AISG11 value never exceeds 255, so it
        /// never turns negative.
        /// </summary>
        public int ConvertRawValueToMechTilt() {
            int val = 0;
            for (int i = 0; i < _rawValue.Length; i++) {
                val = val + (_rawValue[i] << 8 * (i));
            }
            if(val>0x7FFF) {
                val -= 0x10000;
            }
            return val;
        }
        /// <summary>
        /// The sum is built in a uint, so a 4 byte value with the top bit set keeps its unsigned
        /// value.
        /// </summary>
        public uint ConvertRawValueToUInt() {
            uint val = 0;
            for (int i = 0; i < _rawValue.Length; i++) {
                // For example, {0xFF, 0xFF, 0xFF, 0xFF} yields 4294967295 here, where
                // ConvertRawValueToInt gives -1.
                val = val + ((uint)_rawValue[i] << 8 * i);
            }
            return val;
        }

        /// <summary>
        /// Applies only to enumAntennaBeamWidth; other fields give an empty string. Bytes are read
        /// as little-endian 16-bit pairs joined by commas, so {2, 3, 4, 5, 6, 7, 8, 9} gives
        /// "770,1284,1798,2312".
        /// </summary>
        public string ConverBeamWidthToString() {
            string str= string.Empty;
            if (FieldNo == enumFieldNo.enumAntennaBeamWidth) {
                // The bound i < Length - 1 keeps i + 1 in range, so an unpaired last byte is never
                // read as a value.
                for(int i=0; i<_rawValue.Length - 1;i+=2) {
                    Int64 val = _rawValue[i] + (_rawValue[i + 1] << 8);
                    str += val.ToString();
                    if(i<_rawValue.Length-2) {
                        str += ",";
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// Applies only to enumAntennaGain. Each byte is one value in tenths, printed as a decimal,
        /// so {2, 3, 4, 5} gives "0.2,0.3,0.4,0.5". ToString is called without a format provider,
        /// so the decimal separator follows the current culture.
        /// </summary>
        public string ConverAntennaGainToString() {
            string str = string.Empty;
            if(FieldNo == enumFieldNo.enumAntennaGain) {
                for (int i = 0; i < _rawValue.Length; i++) {
                    Int64 val = _rawValue[i];
                    str += (Convert.ToDecimal(val) / 10).ToString();
                    if(i<_rawValue.Length-1) {
                        str += ",";
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// Produces text only for the fields IsASCIIField accepts. Other fields, and a null
        /// RawValue, give an empty string.
        /// </summary>
        public string ConvertRawValueTostring() {
            string str = string.Empty;
            if(_rawValue != null) {
                if (IsASCIIField()) {
                    for (int i = 0; i < _rawValue.Length; i++) {
                        // Bytes 0 and 255 are dropped rather than shown, so zero or 0xFF padding
                        // anywhere in the value disappears. Every other byte becomes the char with
                        // that code.
                        if (_rawValue[i] != Convert.ToByte(0) && _rawValue[i] != Convert.ToByte(255)) {
                            str += Convert.ToChar(_rawValue[i]).ToString();
                        }
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// Builds a replacement value that differs from the present one. Most fields have a fixed
        /// pattern A and return a second pattern B only when RawValue already equals A, so writing
        /// the result back each time switches between A and B. Any other current content also gets
        /// A. RawValue must be non-null for the cases that compare.
        /// </summary>
        public byte[] getNewRawValue() {
            byte[] new_val = new byte[0];
            switch (FieldNo) {
                case enumFieldNo.enumAntennaModel:
                    // Each text is exactly as long as the field under the default AISG20 lengths
                    // (15, 17 and 32 characters), so the padding count passed to
                    // Utils.stringToBytes is zero.
                    new_val = Utils.stringToBytes("AntennaModelNum", getFieldLength(FieldNo) - "AntennaModelNum".Length, ' ');
                    if (_rawValue.SequenceEqual(new_val))
                        return Utils.stringToBytes("NumModelAntenna", getFieldLength(FieldNo) - "NumModelAntenna".Length, ' ');
                    break;
                case enumFieldNo.enumAntennaSerial:
                    new_val = Utils.stringToBytes("AAntennaSerialNum", getFieldLength(FieldNo) - "AAntennaSerialNum".Length, ' ');
                    if (_rawValue.SequenceEqual(new_val))
                        return Utils.stringToBytes("NumSerialAntennaA", getFieldLength(FieldNo) - "NumSerialAntennaA".Length, ' ');
                    break;
                case enumFieldNo.enumAntennaFreqBands0x03:
                case enumFieldNo.enumAntennaFreqBands0x08:
                case enumFieldNo.enumAntennaFreqBands0x09:
                case enumFieldNo.enumAntennaFreqBands0x0A:
                case enumFieldNo.enumAntennaFreqBands0x0B:
                    // All five FreqBands fields share the same two-byte pair.
                    new_val = new byte[] { 2, 3 };
                    if (_rawValue.SequenceEqual(new_val))
                        return new byte[] { 3, 2 };
                    break;
                case enumFieldNo.enumAntennaBearing:
                    new_val = new byte[] { 0xFC, 0xD }; //3580;
                    // Read little-endian, the alternate {0x0A, 0x00} is 10.
                    if (_rawValue.SequenceEqual(new_val))
                        return new byte[] { 0xA, 0x0 };
                    break;
                case enumFieldNo.enumMechTilt:
                    // Through ConvertRawValueToMechTilt, {8, 7} reads as 1800 and the alternate
                    // {0xF8, 0xF8} as -1800, so the tilt flips sign on each call.
                    new_val = new byte[] { 8, 7 };
                    if (_rawValue.SequenceEqual(new_val))
                        return new byte[] { 0xF8, 0xF8 };
                    break;
                case enumFieldNo.enumAntennaBeamWidth:
                    // Eight bytes match the AISG20 beam width length. A 3-byte AISG11 value never
                    // equals this pattern, so it always gets this pattern back.
                    new_val = new byte[] { 2, 3, 4, 5, 6, 7, 8, 9 };
                    if (_rawValue.SequenceEqual(new_val))
                        return new byte[] { 9, 8, 7, 6, 5, 4, 3, 2 };
                    break;
                case enumFieldNo.enumInstallDate:
                    // The six characters match the six-byte install date length; the installer ID
                    // below likewise has five.
                    new_val = Utils.stringToBytes("101214");
                    if (_rawValue.SequenceEqual(new_val))
                        return Utils.stringToBytes("093073");
                    break;
                case enumFieldNo.enumInstallerID:
                    new_val = Utils.stringToBytes("art14");
                    if (_rawValue.SequenceEqual(new_val))
                        return Utils.stringToBytes("asz13");
                    break;
                case enumFieldNo.enumBaseStationID:
                    new_val = Utils.stringToBytes("LongIdentificationForBaseStation", getFieldLength(FieldNo) - "LongIdentificationForBaseStation".Length, ' ');
                    if (_rawValue.SequenceEqual(new_val))
                        return Utils.stringToBytes("StationBaseForIdentificationLong", getFieldLength(FieldNo) - "StationBaseForIdentificationLong".Length, ' ');
                    break;
                case enumFieldNo.enumSectorID:
                    new_val = Utils.stringToBytes("LongIdentificationForAlphaSector", getFieldLength(FieldNo) - "LongIdentificationForAlphaSector".Length, ' ');
                    if (_rawValue.SequenceEqual(new_val))
                        return Utils.stringToBytes("SectorAlphaForIdentificationLong", getFieldLength(FieldNo) - "SectorAlphaForIdentificationLong".Length, ' ');
                    break;
                // The TMA type and gain fields return a fixed byte without comparing, so repeated
                // calls give the same value.
                case enumFieldNo.enumTMASubunitType:
                    return new byte[] { 7 };
                case enumFieldNo.enumTMASubunitMaxGain:
                    return new byte[] { 0 };
                case enumFieldNo.enumTMASubunitMinGain:
                    return new byte[] { 56 };
                case enumFieldNo.enumTMASubunitGainRes:
                    return new byte[] { 56 };
                case enumFieldNo.enumAntennaGain:
                    // Four bytes match the AISG20 gain length. A 3-byte AISG11 gain never matches,
                    // so it always gets this pattern.
                    new_val = new byte[] { 2, 3, 4, 5 };
                    if (_rawValue.SequenceEqual(new_val))
                        return new byte[] { 9, 8, 7, 6 };
                    break;
                case enumFieldNo.enumTMASubunitRXBand:
                case enumFieldNo.enumTMASubunitTXBand:
                    new_val = new byte[] { 2, 3, 4, 5 };
                    if (_rawValue.SequenceEqual(new_val))
                        return new byte[] { 9, 8, 7, 6 };
                    break;
                // The tilt limits skip the comparison and always return their own pattern.
                case enumFieldNo.enumMaxSupportedTilt:
                    new_val = new byte[] { 0, 0 };
                    break;
                case enumFieldNo.enumMinSupportedTilt:
                    new_val = new byte[] { 0x10, 0x10 };
                    break;
            }
            // Only the RAE altitude fields have no case, so they return the empty array set at the
            // start.
            return new_val;
        }
        #endregion
    }
}
