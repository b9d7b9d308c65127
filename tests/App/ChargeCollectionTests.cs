using System.Linq;
using App;
using Xunit;

namespace Tests.App
{
    /// <summary>The charge lines that the damage cost summary is worked out from, one line per item code.</summary>
    public class ChargeCollectionTests
    {
        [Fact]
        public void Charges_gather_on_one_line_per_code_with_the_capped_lines_first()
        {
            ChargeCollection charges = new ChargeCollection(25000, 15000, 5000, 7);
            charges.AddDetail(ItemCodes.ItemCodeOne, "Bumper", 12000, 20m);
            charges.AddDetail(ItemCodes.ItemCodeFive, "Fuel", 1254, 20m);
            charges.AddDetail(ItemCodes.ItemCodeOne, "Door", 9000, 20m);
            charges.AddExemption(ItemCodes.ItemCodeTwo, "Windscreen");
            charges.AddFixedAmount(ItemCodes.ItemCodeFour, "Valet", 4000m);

            Assert.Equal(new[] { ItemCodes.ItemCodeOne, ItemCodes.ItemCodeTwo, ItemCodes.ItemCodeFour, ItemCodes.ItemCodeFive }, charges.Select(line => line.Id));
            ChargeLine body = charges[0];
            Assert.Equal(21000, body.Total);
            Assert.Equal(25000, body.Cap);
            Assert.Equal(new[] { 2400, 1800 }, body.Details.Select(detail => detail.ComputeShare()));
            Assert.True(charges[1].IsExempt);
            Assert.Equal(0, charges[1].Total);
            // A fixed amount carries its line's cap.
            Assert.True(charges[2].HasFixedAmount);
            Assert.Equal(5000, charges[2].Details.Single().Percent);
            ChargeLine fuel = charges[3];
            Assert.Equal(-1, fuel.Cap);
            Assert.Equal(1254, fuel.Total);
            // 20% of 1254 is 250.8: the share drops the fraction.
            Assert.Equal(250, fuel.Details.Single().ComputeShare());
        }
    }
}
