using SolleNix.UserControls;
using System;
using System.Windows.Forms;

namespace SolleNix.Tools
{
    /// <summary>
    /// Per-device tool window, opened from uDevicePanel. It shows one tab per subunit of the DUT
    /// with the tool control for the device type. The controls disable this form (matched by exact
    /// type) while a command runs, so they must stay inside it: form > tabSubunit > TabPage > control.
    /// </summary>
    public partial class frmTool : Form
    {
        private DUT _dut = null;

        public frmTool(DUT dut)
        {
            InitializeComponent();
            _dut = dut;
            // The vendor command and NGCR configuration starts are for COMMRET-family RETs only.
            tsbVendorCommands.Visible = tsbConfigRET.Visible = Global.IsCOMMRET(_dut.Information.ProductType);
        }

        private void frmTool_Load(object sender, EventArgs e)
        {
            this.Text = "Tool - " + _dut.Information.ProductType + " (" + _dut.Information.DeviceID + ")";

            foreach (var subunit in _dut.Subunits)
            {
                string subunitNr = subunit.Information.SubunitNr;
                Control tool = CreateSubunitControl(subunitNr);
                if (tool == null)
                    continue;

                // Same tab naming as uDevicePanel: subunit 2 gives tabSubunit2, caption #2.
                TabPage page = new TabPage();
                page.Name = "tabSubunit" + subunitNr;
                page.Text = "#" + subunitNr;
                tool.Dock = DockStyle.Fill;
                page.Controls.Add(tool);
                tabSubunit.TabPages.Add(page);
            }
        }

        /// <summary>
        /// A BEAM_MASTER product gets uSubunitBM whatever mode it is in; otherwise the device type
        /// (DeviceInfo.Type, from Device.ConvertDeviceTypeToString) picks the control. ASD and RAE
        /// have no tool control, so they get no tab.
        /// </summary>
        private Control CreateSubunitControl(string subunitNr)
        {
            string productType = _dut.Information.ProductType;
            if (!String.IsNullOrEmpty(productType) && productType.Equals("BEAM_MASTER", StringComparison.OrdinalIgnoreCase))
                return new uSubunitBM(_dut, subunitNr);

            switch (_dut.Information.Type)
            {
                case "MRET":
                    return new uSubunitMRET(_dut, subunitNr);
                case "SRET":
                    return new uSubunitSRET(_dut, subunitNr);
                case "TMA":
                    return new uSubunitTMA(_dut, subunitNr);
                case "GLS":
                    return new uSubunitGLS(_dut, subunitNr);
                default:
                    return null;
            }
        }

        private void tsbVendorCommands_Click(object sender, EventArgs e)
        {
            new frmRetVendorCommand(_dut).Show(this);
        }

        /// <summary>
        /// On OK the form has parsed the NGCR file; what it parsed is written to the RET with the
        /// Set vendor commands and the outcome shown in a message box.
        /// </summary>
        private void tsbConfigRET_Click(object sender, EventArgs e)
        {
            using (frmConfigRET frmConfig = new frmConfigRET(_dut))
            {
                if (frmConfig.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    this.Enabled = false;
                    TestResult result = RetConfiguration.Write(_dut, frmConfig.antennaHeader, frmConfig.antBands, frmConfig.antennaConfigData);
                    Utils.ValidateResult(result);
                    MessageBox.Show(result.results, "Configure RET");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    this.Enabled = true;
                }
            }
        }
    }
}
