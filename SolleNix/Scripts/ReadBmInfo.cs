/*
 * Runs each of the nine GET commands of BmVendorCommandScript for one subunit in a fixed order
 * through AisgTaskScript.Run, merging their results into one before passing it to
 * Utils.ValidateResult.
 */
using SolleNix.Scripts;
using static SolleNix.CSLog;
using System;
using System.Windows.Forms;

namespace SolleNix.Scripts
{
    public class ReadBmInfo
    {
        DUT _dut = null;
        Subunit _subunit = null;       
        public ReadBmInfo(DUT _dut , Subunit _subunit)
        {
            this._dut = _dut;
            this._subunit = _subunit;
        }
        /// <summary>
        /// Returns an empty string when every run and the validation complete without throwing;
        /// otherwise it returns the first exception's message, and the remaining commands are not
        /// run.
        /// </summary>
        public string ReadBmInformation()
        {
            string errMsg = string.Empty;
            try
            {
                string[] CmdStrList = { 
                    "GET_GPS_ADC_DATA", "GET_GPS_DATA", "GET_INSTANTANEOUS_ANGLES", "GET_RX0_GNSS_CN0_SATS",  "GET_RX1_GNSS_CN0_SATS", "GET_RX0_GNSS_AZ_SATS","GET_RX1_GNSS_AZ_SATS", "GET_RX0_GNSS_ELEV_SATS", "GET_RX1_GNSS_ELEV_SATS"
                };
                TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
                foreach (string CmdStr in CmdStrList)
                {
                    TestResult result2 = AisgTaskScript.Run(typeof(BmVendorCommandScript), CmdStr, _dut, _subunit.Information.SubunitNr);
                    result.UpdateResult(result2);
                }
                Utils.ValidateResult(result);
            }
            catch (Exception exc)
            {
                errMsg = exc.Message;
            }
            return errMsg;
        }
    }
}
