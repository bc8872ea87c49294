using System.Windows.Forms;
using Belnelia.SupplyChain.PIMS.PimsSET;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void LaunchShowsTheEditorAndReportsToTheHost()
    {
        FormScenarioGraph tool = TestHost.NewTool();
        string title = null, status = null;
        int menus = 0, buttons = 0;
        int steps = TestHost.WithDialogs(() => ((IScenario)tool).Launch(""), f =>
        {
            title = f.Text;
            menus = ((MenuStrip)TestHost.Get(f, "mainMenu1")).Items.Count;
            buttons = ((ToolBar)TestHost.Get(f, "toolBar1")).Buttons.Count;
            status = ((StatusBar)TestHost.Get(f, "statusBar1")).Panels[1].Text;
            f.Close();
            return true;
        });
        Assert.Equal(1, steps);
        Assert.Equal("Scenario Evaluation Tool", title);
        Assert.Equal(5, menus);
        Assert.Equal(15, buttons);
        Assert.Equal("Cases Total: 0", status);
        Assert.False(((IScenario)tool).RunPims());
        Assert.False(((IScenario)tool).NeedMultipleExecutions);
    }
}
