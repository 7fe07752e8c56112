using System;
using System.Windows.Forms;

namespace SolleNix
{
    /// <summary>
    /// Modeless progress dialog behind CSLog.Progress. The download reports progress from a worker
    /// thread, so every update is marshalled to the UI thread once the window exists.
    /// </summary>
    public partial class ProgressForm : Form
    {
        /// <summary>
        /// True while the form is not on screen: before it is first shown and after it has closed.
        /// CSLog.Progress.createNew waits on this for the previous form, and the first form it
        /// holds is never shown, so it must start out true.
        /// </summary>
        public bool isClosed = true;

        public event EventHandler Button1Click;
        public event EventHandler Button2Click;

        public ProgressForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Appends one line to the details box.
        /// </summary>
        public void UpdateMessage(string message)
        {
            if (IsDisposed) return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(UpdateMessage), message);
                return;
            }
            detailsTextBox.AppendText(message + Environment.NewLine);
        }

        /// <summary>
        /// Sets the bar to a percentage, 0 to 100.
        /// </summary>
        public void UpdateProgress(int progress)
        {
            if (IsDisposed) return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action<int>(UpdateProgress), progress);
                return;
            }
            progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, progress));
        }

        /// <summary>
        /// Sets the window title and the message line above the bar.
        /// </summary>
        public void SetTiltMessage(string title, string message)
        {
            if (IsDisposed) return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string, string>(SetTiltMessage), title, message);
                return;
            }
            Text = title;
            lblMessage.Text = message;
        }

        private void ProgressForm_Load(object sender, EventArgs e)
        {
            // Same rule CSLog.Progress.Show uses for the height: without an enabled button the
            // button row is dropped and the details box takes its place.
            pnlButtons.Visible = button1.Enabled || button2.Enabled;
            isClosed = false;
        }

        private void ProgressForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            isClosed = true;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Button1Click?.Invoke(this, e);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            Button2Click?.Invoke(this, e);
        }
    }
}
