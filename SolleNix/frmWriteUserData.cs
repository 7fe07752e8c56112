using System.Windows.Forms;

namespace SolleNix
{
    /// <summary>
    /// Asks for the offset and the text of a WRITE_USER_DATA request.
    /// </summary>
    public partial class frmWriteUserData : Form
    {
        public frmWriteUserData()
        {
            InitializeComponent();
        }

        public uint Offset
        {
            get { return (uint)nudOffset.Value; }
        }

        public string DataContent
        {
            get { return txtData.Text; }
        }
    }
}
