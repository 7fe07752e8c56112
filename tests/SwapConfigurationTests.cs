/*
 * Checks how RETSystem.SetupParameter splits a total number of movements, first across the
 * system's DUTs and then across each DUT's subunits. It also checks that the cool-down time is
 * copied to every DUT and how EffectiveTestedMovements adds up the subunits' tested movements.
 */
using System.Linq;
using Swap_Configuration;
using Xunit;

namespace Tests
{
    public class SwapConfigurationTests
    {
        /// <summary>
        /// Builds a DUT with the given number of default subunits, so each test sets only the shape
        /// of the system.
        /// </summary>
        private static DUT Dut(int subunits)
        {
            DUT dut = new DUT();
            for (int i = 0; i < subunits; i++)
                dut.Subunits.Add(new Subunit());
            return dut;
        }

        [Fact]
        public void RetSystemSplitsTotalMovementsOverDutsAndSubunits()
        {
            RETSystem system = new RETSystem();
            system.DUTs.Add(Dut(3));
            system.DUTs.Add(Dut(1));
            system.DUTs.Add(Dut(2));
            system.SetupParameter(new Global.GlobalSettings.TestParameters { TotalMovements = 10, CoolDownSec = 5 });

            // Splitting 10 over three DUTs gives 3 each, with the remainder of 1 going to the
            // first DUT: 4, 3, 3. DUT 0 splits its 4 over three subunits as 2, 1, 1; DUT 2 splits
            // its 3 over two subunits as 2, 1.
            Assert.Equal(new[] { 4, 3, 3 }, system.DUTs.Select(d => d.TotalMovements));
            Assert.Equal(new[] { 2, 1, 1 }, system.DUTs[0].Subunits.Select(s => s.TestParam.TotalMovements));
            Assert.Equal(new[] { 2, 1 }, system.DUTs[2].Subunits.Select(s => s.TestParam.TotalMovements));
            Assert.All(system.DUTs, d => Assert.Equal(5, d.CoolDownSec));

            // Each device's tested movements count once, whatever its number of subunits.
            foreach (Subunit subunit in system.DUTs.SelectMany(d => d.Subunits))
            {
                subunit.Selected = true;
                subunit.TestedMovements = subunit.TestParam.TotalMovements;
            }
            // Each subunit tested its full share, so the sum is 2+1+1 + 3 + 2+1 = 10, the total
            // passed to SetupParameter.
            Assert.Equal(10, system.EffectiveTestedMovements);
        }
    }
}
