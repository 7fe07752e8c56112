using SolleNix.Scripts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace SolleNix.Tools
{
    /// <summary>
    /// Runs one vendor command of a COMMRET-family RET, opened from frmTool. The commands are the
    /// public entry points of RetVendorCommandScript; the motor number goes to the script args and
    /// the parameter bytes (hex, separated by spaces or commas) to dut.DeliveryParam.
    /// </summary>
    public partial class frmRetVendorCommand : Form
    {
        private DUT _dut = null;

        public frmRetVendorCommand(DUT dut)
        {
            InitializeComponent();
            _dut = dut;
            this.Text = "Vendor Commands - " + _dut.Information.DeviceID;
            cboCommand.Items.AddRange(typeof(RetVendorCommandScript).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.ReturnType == typeof(TestResult) && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(List<object>) }))
                .Select(m => m.Name).OrderBy(n => n).ToArray());
            cboCommand.SelectedIndex = 0;
        }

        /// <summary>
        /// The result text is shown whatever the outcome; a failed command also shows it in a
        /// message box, as the tool panels do.
        /// </summary>
        private void btnRun_Click(object sender, EventArgs e)
        {
            try
            {
                this.Enabled = false;
                txtResult.Clear();
                _dut.DeliveryParam = txtParam.Text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToByte(s, 16)).ToArray();
                TestResult result = AisgTaskScript.Run(typeof(RetVendorCommandScript), cboCommand.Text, _dut, (int)numMotor.Value);
                txtResult.Text = result.results;
                Utils.ValidateResult(result);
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
