using System.Windows.Forms;

namespace SolleNix
{
    /// <summary>
    /// Single-value input dialog: a title, an explanatory message and a text box that starts with
    /// the default value.
    /// </summary>
    public partial class frmSetDeviceData : Form
    {
        public frmSetDeviceData(string title, string message, string defaultValue)
        {
            InitializeComponent();
            this.Text = title;
            lblMessage.Text = message;
            txtData.Text = defaultValue;
        }

        public string ReturnData
        {
            get { return txtData.Text; }
        }
    }
}
