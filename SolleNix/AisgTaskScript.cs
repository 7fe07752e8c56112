/*
 * Runs a script method on the shared AISG thread pool and blocks the calling UI thread until it
 * finishes, then returns a TestResult. Each entry point builds an AISGTask that names a class and
 * a method. It packs the DUT and a Pass-initialised TestResult into one argument object,
 * subscribes the completion handler and clears the static taskCompleted flag. It then enqueues the
 * task and pumps Windows messages until the handler sets the flag again. The result is read back
 * from the task's first argument, and any exception becomes a logged Fail result.
 */
using SolleNix.AISG;
using SolleNix.Scripts;
using static SolleNix.Scripts.RetVendorCommandScript;
using static SolleNix.Scripts.SharedScript;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SolleNix
{
    public class TestResult
    {
        /// <summary>
        /// Pass is 1, so the enum's default value 0 has no name; ConvertStatusToString reports it
        /// as "Not_Test", the same as Not_Test itself.
        /// </summary>
        public enum enumTestStatus
        {
            Pass = 1,
            Fail,
            Stop,
            Error,
            Not_Test,
            Testing,

            Skip,
            Complete
        }
        public enumTestStatus status { get; set; }
        public string results { get; set; }

        public TestResult(enumTestStatus status)
        {
            this.status = status;
            results = string.Empty;
        }
        public TestResult(enumTestStatus status, string result)
        {
            this.status = status;
            results = result;
        }

        public TestResult()
        {
            status = enumTestStatus.Not_Test;
            results = string.Empty;
        }

        /// <summary>
        /// Only an incoming Fail replaces the current status; any other incoming status is ignored.
        /// Texts are joined with CRLF, with no separator before the first, so "A" followed by "B"
        /// gives "A" CRLF "B".
        /// </summary>
        public void UpdateResult(TestResult result)
        {
            if (result.status == enumTestStatus.Fail)
            {
                status = result.status;
            }
            if (results != string.Empty)
            {
                results += "\r\n";
            }
            results += result.results;
        }

        /// <summary>
        /// The incoming status is adopted only while the current one is Pass, so the first non-Pass
        /// status sticks. On switching to Fail, earlier text is dropped, and texts are joined with
        /// a space. Example: Pass "A" plus Fail "B" gives Fail "B"; adding Pass "C" then gives Fail
        /// "B C".
        /// </summary>
        public void AddResult(TestResult result)
        {
            if (status == enumTestStatus.Pass)
            {
                status = result.status;
                if (result.status == enumTestStatus.Fail)
                {
                    results = string.Empty;
                }
            }

            if (results != string.Empty)
            {
                results += " ";
            }
            results += result.results;
        }
        /// <summary>
        /// Maps each named status to its name; Not_Test and any unnamed value fall to the default
        /// branch.
        /// </summary>
        public string ConvertStatusToString()
        {
            switch (status)
            {
                case enumTestStatus.Fail:
                    {
                        return "Fail";
                        break;
                    }
                case enumTestStatus.Pass:
                    {
                        return "Pass";
                        break;
                    }
                case enumTestStatus.Error:
                    {
                        return "Error";
                        break;
                    }
                case enumTestStatus.Testing:
                    {
                        return "Testing";
                        break;
                    }
                case enumTestStatus.Stop:
                    { 
                        return "Stop";
                        break;
                    }
                case enumTestStatus.Skip:
                    {
                        return "Skip";
                        break;
                    }
                case enumTestStatus.Complete:
                    {
                        return "Complete";
                        break;
                    }
                default:
                    {
                        return "Not_Test";
                        break;
                    }
            }
        }
    }
    public static class AisgTaskScript
    {
        /// <summary>
        /// Shared by all three run methods and the completion handler. It is false while a task is
        /// outstanding and true otherwise. Because it is one static flag, these methods wait on one
        /// task at a time.
        /// </summary>
        private static bool taskCompleted = true;
        #region methods

        /// <summary>
        /// Raised when the pool finishes the task; setting the flag ends the DoEvents loop in the
        /// waiting method.
        /// </summary>
        private static void ScriptTask_Completed(AISGTask sender, AISGTask.ScriptTaskEventArgs e)
        {
            taskCompleted = true;
        }

        /// <summary>
        /// Subunit-addressed overload. subunitNr has no default, so a three-argument call binds to
        /// the motor-number overload instead. For device AB12, subunit "1" and method Calibrate,
        /// the log line reads "AB12.1 Calibrate". A null dut contributes an empty ID.
        /// </summary>
        public static TestResult Run(Type ClassName, string MethodName, DUT dut, string subunitNr)
        {
            try
            {
                CSLog.Output.WriteLine(dut?.Information.DeviceID + (string.IsNullOrEmpty(subunitNr) ? "" : "." + subunitNr + " ") + MethodName);
                TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
                AISGTask task = new AISGTask();
                task.ClassName = ClassName;
                task.MethodName = MethodName;
                task.Args = new List<object>();
                task.Args.Add(new ShareScriptArgs(dut, subunitNr, result));
                // The handler is subscribed and the flag cleared before enqueueing, so a task that
                // completes at once still releases the wait below.
                task.OnTaskComplete += new AISGTask.OnTaskCompleteDelegate(ScriptTask_Completed);
                taskCompleted = false;
                AISGThreadPool.getSharedAISGThreadPool().EnqueueTask(task);
                while (taskCompleted == false)
                {
                    // Processes pending UI messages while waiting; the loop ends only when
                    // ScriptTask_Completed sets the flag.
                    Application.DoEvents();
                }
                // The returned TestResult is whatever the argument object carries once the script
                // has run.
                ShareScriptArgs _result = (ShareScriptArgs)task.Args[0];
                if(!String.IsNullOrEmpty(_result?.Result?.results))
                    CSLog.Output.WriteLine(_result.Result.results + "\r\n");
                return _result.Result;
            }
            catch (Exception ex)
            {
                CSLog.Output.WriteLine(ex.Message + "\r\n");
                // Leaves the flag in the completed state after a failure. The caller gets a Fail
                // result carrying the exception message instead of the exception.
                if (taskCompleted == false)
                    taskCompleted = true;
                return new TestResult(TestResult.enumTestStatus.Fail) { results = ex.Message };
            }
        }

        /// <summary>
        /// Motor-addressed overload for RET vendor scripts. MotorNum 0 means no band; any other
        /// value is named in the log, so MotorNum 2 gives "Band2".
        /// </summary>
        public static TestResult Run(Type ClassName, string MethodName, DUT dut, int MotorNum = 0)
        {
            try
            {
                CSLog.Output.WriteLine(dut?.Information.DeviceID + " " + (MotorNum == 0 ? "" : string.Format("Band{0}", MotorNum)) + " " + MethodName);
                TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
                AISGTask task = new AISGTask();
                task.ClassName = ClassName;
                task.MethodName = MethodName;
                task.Args = new List<object>();
                task.Args.Add(new RetVendorScriptArgs(dut, MotorNum, result));
                task.OnTaskComplete += new AISGTask.OnTaskCompleteDelegate(ScriptTask_Completed);
                taskCompleted = false;
                AISGThreadPool.getSharedAISGThreadPool().EnqueueTask(task);
                while (taskCompleted == false)
                {
                    Application.DoEvents();
                }
                RetVendorScriptArgs _result = (RetVendorScriptArgs)task.Args[0];
                if(!string.IsNullOrEmpty(_result?.Result?.results))
                    CSLog.Output.WriteLine(_result.Result.results + "\r\n");
                return _result.Result;
            }
            catch (Exception ex)
            {
                CSLog.Output.WriteLine(ex.Message + "\r\n");
                if (taskCompleted == false)
                    taskCompleted = true;
                return new TestResult(TestResult.enumTestStatus.Fail) { results = ex.Message };
            }
        }

        #endregion
        /// <summary>
        /// Same wait pattern with a fixed target, SharedScript.aisg20Download, and the firmware
        /// argument fw. The result object is passed by ref into AISG20DownloadArgs. On an exception
        /// only the message is logged, but the returned Fail result carries the full exception
        /// text, including the stack trace.
        /// </summary>
        public static TestResult RunDownload(string fw, DUT dut)
        {
            try
            {
                CSLog.Output.WriteLine(dut?.Information.DeviceID + " aisg20Download");
                TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
                AISGTask task = new AISGTask();
                task.ClassName = typeof(SharedScript);
                task.MethodName = "aisg20Download";
                task.Args = new List<object>();
                task.Args.Add(new AISG20DownloadArgs(dut,fw, ref result));
                task.OnTaskComplete += new AISGTask.OnTaskCompleteDelegate(ScriptTask_Completed);
                taskCompleted = false;
                AISGThreadPool.getSharedAISGThreadPool().EnqueueTask(task);
                while (taskCompleted == false)
                {
                    Application.DoEvents();
                }
                AISG20DownloadArgs _result = (AISG20DownloadArgs)task.Args[0];
                if(!string.IsNullOrEmpty(_result?.Result?.results))
                    CSLog.Output.WriteLine(_result.Result.results??"");
                return _result.Result;
            }
            catch (Exception ex)
            {
                CSLog.Output.WriteLine(ex.Message??"");
                if (taskCompleted == false)
                    taskCompleted = true;
                return new TestResult(TestResult.enumTestStatus.Fail) { results = ex.ToString() };
            }
        }
    }
}
