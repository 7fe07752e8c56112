/*
 * Defines the return codes used by AISG procedures, such as the int values pollDevice returns, and
 * turns them into short log text.
 */
namespace Swap_Configuration.AISG {
    public static class InvokeProcedure {
        /// <summary>
        /// The numbers matter because callers cast them to and from int; pollDevice returns 0 for
        /// no_error and 1 for no_reply.
        /// </summary>
        public enum enumRetVal {
            no_error = 0,
            no_reply = 1,
            busy = 2,
            disconnected = 3,
            fail_retcode = 4,
            invalid_response = 5,
            invalid_argument = 6,
            response_timeout = 7
        }

        public static string ConvertRetValToString(enumRetVal retval) {
            switch (retval) {
                case enumRetVal.no_error:
                    return "no error";
                case enumRetVal.no_reply:
                    return "no reply";
                case enumRetVal.busy:
                    return "busy";
                case enumRetVal.disconnected:
                    return "disconnected";
                case enumRetVal.fail_retcode:
                    return "FAIL retcode";
                case enumRetVal.invalid_response:
                    return "invalid response";
                case enumRetVal.invalid_argument:
                    return "invalid argument";
                case enumRetVal.response_timeout:
                    return "response timeout";
                // An int cast to the enum outside 0 to 7, for example 9, lands here and yields an
                // empty string.
                default:
                    return "";
            }
        }
    }
}
