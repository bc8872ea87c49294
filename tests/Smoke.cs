using Xunit;
using Belnelia.SupplyChain.PIMS.PimsSET;
public class Smoke { [Fact] public void Builds() { var f = new FormScenarioGraph(); Assert.False(f.RunPims()); } }
