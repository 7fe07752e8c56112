/*
 * Holds one alarm byte and turns it into a text label. The nested CODE class names the known byte
 * values. ToString switches on the stored byte at the moment it is called, and returns either an
 * upper-case constant name or a spaced phrase. A byte with no matching case yields an empty
 * string, so callers can test for empty to spot an unlisted code.
 */
using System;

namespace SolleNix.AISG
{
    /// <summary>
    /// Marked serializable, and the single byte field is all of its state.
    /// </summary>
    [Serializable]
    public class Alarm
    {
        /// <summary>
        /// Accepts any value from 0 to 255; neither the constructor nor the setter checks it
        /// against CODE.
        /// </summary>
        private byte _alarmCode;

        /// <summary>
        ///  Indicates alarm type.(Flag not type)
        /// </summary>
        public static class CODE
        {
            /// <summary>
            /// These are compile-time constants, so ToString can use them as case labels. Every
            /// value is distinct, which the switch requires.
            /// </summary>
            public const Byte MOTOR_JAM = 0x02;
            public const Byte ACTUATOR_JAM = 0x03;
            public const Byte BUSY = 0x05;
            public const Byte CHECKSUM_ERROR = 0x06;
            public const Byte NOT_CALIBRATED = 0x0E;
            public const Byte NOT_CONFIGURED = 0x0F;
            public const Byte HARDWARE_ERROR = 0x11;
            public const Byte OUT_OF_RANGE = 0x13;
            public const Byte UNKNOWN_PROCEDURE = 0x19;
            public const Byte UNSUPPORTED_VALUE = 0x1C;
            public const Byte READ_ONLY = 0x1D;
            public const Byte UNKNOWN_PARAMETER = 0x1E;
            public const Byte WORKING_SW_MISSING = 0x21;
            public const Byte INVALID_FILE_CONTENT = 0x22;
            public const Byte FORMAT_ERROR = 0x24;
            public const Byte UNSUPPORTED_PROCEDURE = 0x25;
            public const Byte INVALID_PROCEDURE_SEQUENCE = 0x26;
            public const Byte ACTUATOR_INTERFERENCE = 0x27;
            /// <summary>
            /// Listed out of numeric order; their values fall between UNKNOWN_PROCEDURE and
            /// UNSUPPORTED_VALUE.
            /// </summary>
            public const Byte MINOR_TMA_FAULT = 0x1A;
            public const Byte MAJOR_TMA_FAULT = 0x1B;
            public const Byte BYPASS_MODE = 0x1F;
        }

        /// <summary>
        /// The setter lets one instance be reused, and ToString then reports the new code.
        /// </summary>
        public byte AlarmCode
        {
            get { return _alarmCode; }
            set { _alarmCode = value; }
        }

        /// <summary>
        /// No parameterless constructor exists, so every instance starts with an explicit code.
        /// </summary>
        public Alarm(byte alarmCode)
        {
            _alarmCode = alarmCode;
        }

        /// <summary>
        /// Callers comparing the returned text must match it exactly, because the spelling varies.
        /// The cases above the blank lines return the constant name, while most cases below return
        /// a phrase.
        /// </summary>
        public override string ToString()
        {
            // Every branch, default included, overwrites this value before it is returned.
            string description = "";

            switch (_alarmCode)
            {
                case CODE.BUSY:
                    description = "BUSY";
                    break;
                case CODE.HARDWARE_ERROR:
                    description = "HARDWARE_ERROR";
                    break;
                case CODE.NOT_CALIBRATED:
                    description = "NOT_CALIBRATED";
                    break;
                case CODE.NOT_CONFIGURED:
                    description = "NOT_CONFIGURED";
                    break;
                case CODE.UNKNOWN_PROCEDURE:
                    description = "UNKNOWN_PROCEDURE";
                    break;
                case CODE.UNSUPPORTED_VALUE:
                    description = "UNSUPPORTED_VALUE";
                    break;
                case CODE.WORKING_SW_MISSING:
                    description = "WORKING_SW_MISSING";
                    break;
                case CODE.FORMAT_ERROR:
                    description = "FORMAT_ERROR";
                    break;
                case CODE.UNSUPPORTED_PROCEDURE:
                    description = "UNSUPPORTED_PROCEDURE";
                    break;
                case CODE.INVALID_PROCEDURE_SEQUENCE:
                    description = "INVALID_PROCEDURE_SEQUENCE";
                    break;
                case CODE.READ_ONLY:
                    description = "READ_ONLY";
                    break;


                // For example, 0x02 returns "Motor Jam" rather than the constant name.
                case CODE.MOTOR_JAM:
                    description = "Motor Jam";
                    break;
                case CODE.ACTUATOR_JAM:
                    description = "Actuator Jam";
                    break;
                case CODE.CHECKSUM_ERROR:
                    description = "CheckSum error";
                    break;
                case CODE.OUT_OF_RANGE:
                    description = "Out of Range";
                    break;
                case CODE.INVALID_FILE_CONTENT:
                    description = "Invalid File Content";
                    break;
                // This case returns the constant name, unlike its neighbours.
                case CODE.ACTUATOR_INTERFERENCE:
                    description = "ACTUATOR_INTERFERENCE";
                    break;

                case CODE.MINOR_TMA_FAULT:
                    description = "Minor TMA Fault";
                    break;

                case CODE.MAJOR_TMA_FAULT:
                    description = "Major TMA Fault";
                    break;

                case CODE.BYPASS_MODE:
                    description = "Bypass Mode";
                    break;

                // Any byte without a case gets an empty string, for example 0x00, 0xFF or
                // UNKNOWN_PARAMETER's 0x1E.
                default:
                    description = "";
                    break;
            }


            return description;

        }
    }
}
