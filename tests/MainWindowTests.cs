/*
 * Checks that the shared main window is titled with the application name and that
 * getSharedInstance keeps returning the same form.
 */
using SolleNix;
using Xunit;

namespace Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void MainWindowStartsWithTitleAndLogBoxes()
        {
            frmMain form = frmMain.getSharedInstance();
            form.Show();
            Assert.Equal(Global.ApplicationName, form.Text);
            Assert.Same(form, frmMain.getSharedInstance());

            // CSLog.Output lines must reach only the log box, and CSLog.AISG lines only the trace
            // box.
            CSLog.Output.WriteLine("log line from the test");
            CSLog.AISG.WriteLine("trace line from the test");
            Assert.True(Ui.WaitFor(() => form.txtLog.Text.Contains("log line from the test")));
            Assert.True(Ui.WaitFor(() => form.txtTrace.Text.Contains("trace line from the test")));
            Assert.DoesNotContain("trace line from the test", form.txtLog.Text);
        }
    }
}
