/*
 * Defines the possible outcomes of a procedure call and maps each outcome to a short text label.
 */
namespace SolleNix.AISG
{
    public static class InvokeProcedure
    {
        /// <summary>
        /// Values are numbered from 0 in declaration order. So no_error is 0, and an uninitialised
        /// enumRetVal reads as no_error.
        /// </summary>
        public enum enumRetVal { no_error, no_reply, busy, disconnected, fail_retcode, invalid_response, invalid_argument, response_timeout }

        /// <summary>
        /// Each of the eight named values has its own label. An integer cast to the enum outside 0
        /// to 7, such as (enumRetVal)8, falls to default and returns an empty string.
        /// </summary>
        public static string ConvertRetValToString(enumRetVal retval)
        {
            switch (retval)
            {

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


                default:
                    return "";


            }

        }

    }
}
