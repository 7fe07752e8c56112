using System.Windows.Forms;

namespace SolleNix
{
    /// <summary>
    /// Asks for the offset and length of a READ_USER_DATA request. The callers send the offset as
    /// two bytes and the length as one.
    /// </summary>
    public partial class frmReadUserData : Form
    {
        public frmReadUserData()
        {
            InitializeComponent();
        }

        public uint Offset
        {
            get { return (uint)nudOffset.Value; }
        }

        public uint DataLength
        {
            get { return (uint)nudLength.Value; }
        }
    }
}
