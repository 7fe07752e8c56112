/*
 * Checks that downloading a missing file reports Fail, and that a following CleanAisgBus run
 * through SharedScript still passes.
 */
using SolleNix;
using SolleNix.Scripts;
using Xunit;

namespace Tests
{
    public class WorkerPoolTests
    {
        [Fact]
        public void AFailingDownloadTaskReportsItsFailureAndTheWorkerGoesOn()
        {
            TestResult download = AisgTaskScript.RunDownload("missing.bin", null);
            Assert.Equal(TestResult.enumTestStatus.Fail, download.status);
            Assert.Equal(TestResult.enumTestStatus.Pass, AisgTaskScript.Run(typeof(SharedScript), "CleanAisgBus", null, "").status);
        }
    }
}
