/*
 * Exercises the main window as a user would: menu items and toolbar buttons are clicked by control
 * name, and TestHost.WithDialogs hands each modal window or message box to a handler that
 * inspects, fills or closes it. The tests check the window's text, size and visibility, the saved
 * .set XML, the graph's nodes and the messages sent to the host. Steps inside a test depend on
 * each other, since later ones reuse the file saved or the graph opened earlier. Open and New
 * replace the graph object, so references to it are fetched again afterwards.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Belnelia.SupplyChain.PIMS.PimsSET;
using Xunit;

/// <summary>
/// The main window's jobs: launch, files, base case, generate, run and help.
/// </summary>
public class ToolTests
{
    [Fact]
    public void LaunchShowsTheEditorAndReportsToTheHost()
    {
        FormScenarioGraph tool = TestHost.NewTool();
        string title = null, status = null;
        int menus = 0, buttons = 0;
        // Launch shows the window modally, so everything is read inside the one handler, which
        // must close the window for Launch to return.
        int steps = TestHost.WithDialogs(() => ((IScenario)tool).Launch(""), f =>
        {
            title = f.Text;
            menus = ((MenuStrip)TestHost.Get(f, "mainMenu1")).Items.Count;
            buttons = ((ToolBar)TestHost.Get(f, "toolBar1")).Buttons.Count;
            // The status bar is filled when the graph paints.
            f.Refresh();
            // Panels[1] shows the case count, zero for a fresh launch.
            status = ((StatusBar)TestHost.Get(f, "statusBar1")).Panels[1].Text;
            f.Close();
        });
        Assert.Equal(1, steps);
        Assert.Equal("Scenario Evaluation Tool", title);
        Assert.Equal(5, menus);
        Assert.Equal(15, buttons);
        Assert.Equal("Cases Total: 0", status);
        // Closing without Run leaves both host flags false.
        Assert.False(((IScenario)tool).RunPims());
        Assert.False(((IScenario)tool).NeedMultipleExecutions);
    }

    [Fact]
    public void FileCommandsSaveOpenAndCloseTheGraphWithPrompts()
    {
        FormScenarioGraph tool = TestHost.NewTool();
        tool.Show();
        // This size is written by Save As and must come back on Open, even though the window is
        // set to 600 by 400 in between.
        tool.Size = new System.Drawing.Size(700, 520);
        ScenarioGraph graph = TestHost.Graph(tool);
        ScenarioNodeSelection selection = TestHost.Add(graph, new ScenarioNodeSelection(40, 100, 0, graph), TestHost.BaseCase(graph, 3));
        string file = TestHost.TempFile(".set");

        // The file dialog is answered with the temp path, and the title then ends with that file's
        // name.
        Assert.Equal(1, TestHost.WithDialogs(() => TestHost.ClickMenu(tool, "menuItemFileSaveAs"), TestHost.ChooseFile(file, "Save")));
        Assert.True(File.Exists(file));
        Assert.EndsWith(Path.GetFileName(file), tool.Text);

        // New asks to save first; No leaves an empty graph and no file name.
        Assert.Equal(1, TestHost.WithDialogs(() => TestHost.ClickMenu(tool, "menuItemFileNew"), TestHost.Answer("No")));
        Assert.Equal(0, TestHost.Graph(tool).ScenarioNodes.Count);
        // The graph that New puts in place must still have CheckFormulaCall set.
        Assert.NotNull(TestHost.Graph(tool).CheckFormulaCall);
        Assert.Equal("Scenario Evaluation Tool", tool.Text);

        tool.Size = new System.Drawing.Size(600, 400);
        Assert.Equal(1, TestHost.WithDialogs(() => TestHost.ClickMenu(tool, "menuItemFileOpen"), TestHost.ChooseFile(file, "Open")));
        // Open builds a new graph object, so the reference is fetched again.
        graph = TestHost.Graph(tool);
        Assert.Equal(2, graph.ScenarioNodes.Count);
        Assert.Single(graph.ScenarioArcs);
        Assert.Equal(3, graph.GetCaseNode().CaseNumber);
        Assert.Equal(new System.Drawing.Size(700, 520), tool.Size);

        // Save writes to the open file without a dialog.
        ((ScenarioNode)graph.ScenarioNodes[1]).X = 250;
        TestHost.ClickMenu(tool, "menuItemFileSave");
        XmlDocument saved = new XmlDocument();
        saved.Load(file);
        Assert.Equal("250", saved.SelectSingleNode("SET/Node[@NodeType='SelectionNode']/Position/@X").Value);

        // Close: Cancel keeps the graph, Yes saves it and clears the window.
        Assert.Equal(1, TestHost.WithDialogs(() => TestHost.ClickMenu(tool, "menuItemFileClose"), TestHost.Answer("Cancel")));
        Assert.Equal(2, TestHost.Graph(tool).ScenarioNodes.Count);
        ((ScenarioNode)graph.ScenarioNodes[1]).X = 260;
        Assert.Equal(1, TestHost.WithDialogs(() => TestHost.ClickMenu(tool, "menuItemFileClose"), TestHost.Answer("Yes")));
        saved.Load(file);
        Assert.Equal("260", saved.SelectSingleNode("SET/Node[@NodeType='SelectionNode']/Position/@X").Value);
        // Yes wrote X 260 to the file before emptying the graph.
        Assert.Equal(0, TestHost.Graph(tool).ScenarioNodes.Count);

        // Exit with a graph asks once more; No closes without saving.
        Assert.Equal(1, TestHost.WithDialogs(() => TestHost.ClickMenu(tool, "menuItemFileOpen"), TestHost.ChooseFile(file, "Open")));
        List<string> messages = new List<string>();
        Assert.Equal(1, TestHost.WithDialogs(() => TestHost.ClickMenu(tool, "menuItemExit"), TestHost.Answer("No", messages)));
        Assert.StartsWith("Do you want to save your query scenario before closing", messages[0]);
        Assert.False(tool.Visible);
    }

    [Fact]
    public void SetBaseCaseListsTheHostsCasesAndJoinsTheResults()
    {
        FormScenarioGraph tool = TestHost.NewTool();
        tool.Show();
        int listed = 0;
        // The dialog lists three cases; selecting Items[1] makes case 2 the base case, and
        // Items[2] later gives case 3.
        TestHost.WithDialogs(() => TestHost.ClickMenu(tool, "menuItemScenarioSetBaseCase"), f =>
        {
            ListView cases = (ListView)TestHost.Get(f, "listViewCases");
            listed = cases.Items.Count;
            cases.Items[1].Selected = true;
            TestHost.Click(f, "OK");
        });
        Assert.Equal(3, listed);
        ScenarioCaseNode caseNode = TestHost.Graph(tool).GetCaseNode();
        Assert.Equal(2, caseNode.CaseNumber);
        Assert.Equal("High crude prices", caseNode.CaseDescription);

        // The model's BUY table with the case's purchase activities and marginal values.
        DataTable buy = caseNode.GetData("BUY");
        DataRow brent = buy.Select("Tag='BRT'")[0];
        // The expected Activity and MarginalValue are read straight from PrPurchase for case 2;
        // Cost is checked against a fixed value.
        DataTable solution = TestHost.Query("SELECT Activity, MarginalValue FROM PrPurchase WHERE CaseID = 2 AND StreamID = 3 AND PeriodID = 1");
        Assert.Equal(solution.Rows[0]["Activity"], brent["Activity"]);
        Assert.Equal(solution.Rows[0]["MarginalValue"], brent["MarginalValue"]);
        Assert.Equal(81.3, brent["Cost"]);

        // Choosing again updates the one case node; Cancel changes nothing.
        TestHost.WithDialogs(() => TestHost.ClickMenu(tool, "menuItemScenarioSetBaseCase"), f =>
        {
            ((ListView)TestHost.Get(f, "listViewCases")).Items[2].Selected = true;
            TestHost.Click(f, "OK");
        });
        TestHost.WithDialogs(() => TestHost.ClickMenu(tool, "menuItemScenarioSetBaseCase"), f => TestHost.Click(f, "Cancel"));
        // Cancel in the third dialog leaves case 3 from the second.
        Assert.Single(TestHost.Graph(tool).ScenarioNodes);
        Assert.Equal(3, TestHost.Graph(tool).GetCaseNode().CaseNumber);
    }

    [Fact]
    public void GenerateSendsTheCasesForReviewAndStaysOpen()
    {
        FormScenarioGraph tool = TestHost.NewTool();
        tool.Show();
        ScenarioGraph graph = TestHost.Graph(tool);
        TestHost.Add(graph, new ScenarioNodeSelection(40, 100, 0, graph), TestHost.BaseCase(graph, 1));
        // Toolbar button and menu item both send Generate with identical XML, giving two equal
        // entries.
        TestHost.ClickToolBar(tool, "toolBarButtonGenerateCases");
        TestHost.ClickMenu(tool, "menuItemScenarioGenerate");
        Assert.Equal(2, TestHost.Sent.Count);
        Assert.Equal("Generate", TestHost.Sent[0][0]);
        Assert.Equal(TestHost.Sent[0][1], TestHost.Sent[1][1]);
        Assert.Equal("1", TestHost.Xml(TestHost.Sent[0][1]).SelectSingleNode("Cases/Case/@ModelParent").Value);
        // Generate leaves the window open and RunPims false.
        Assert.True(tool.Visible);
        Assert.False(((IScenario)tool).RunPims());
    }

    [Fact]
    public void RunOffersToSaveSendsTheRunAndCloses()
    {
        FormScenarioGraph tool = TestHost.NewTool();
        List<string> messages = new List<string>();
        // The first handler builds the graph inside the launched window and clicks Run. The second
        // answers the save prompt No and records its text, so two windows are handled.
        int steps = TestHost.WithDialogs(() => ((IScenario)tool).Launch(""), f =>
        {
            ScenarioGraph graph = TestHost.Graph(tool);
            ScenarioNodeSelection selection = TestHost.Add(graph, new ScenarioNodeSelection(40, 100, 0, graph), TestHost.BaseCase(graph, 1));
            TestHost.Edit(new FormScenarioEditSelection(selection), "SELL", d => TestHost.Activate(d, "JET", r => r["Max"] = 45.0));
            TestHost.ClickToolBar(tool, "toolBarButtonRun");
        }, TestHost.Answer("No", messages));
        Assert.Equal(2, steps);
        Assert.Equal("Save scenario before continuing query?", messages[0]);
        Assert.Single(TestHost.Sent);
        Assert.Equal("Run", TestHost.Sent[0][0]);
        // The Max of 45.0 set in the editor is written as 45.
        Assert.Equal("45", TestHost.Xml(TestHost.Sent[0][1]).SelectSingleNode("Cases/Case/Changes/Table[@Name='SELL']/Row[@Tag='JET']/@Max").Value);
        Assert.True(((IScenario)tool).RunPims());
        // A run sets RunPims and closes the window, which lets Launch return.
        Assert.False(tool.Visible);
    }

    [Fact]
    public void HelpOpensTheHelpFileBesideTheProgram()
    {
        FormScenarioGraph tool = TestHost.NewTool();
        tool.Show();
        // Both the Help menu and the F1 path through OnHelpRequested are exercised. Afterwards
        // HelpFile must name PIMSWIN.chm in the executable's folder.
        TestHost.ClickMenu(tool, "menuItemHelpTopics");
        TestHost.Call(tool, "OnHelpRequested", new HelpEventArgs(System.Drawing.Point.Empty));
        Assert.Equal(Path.GetDirectoryName(Application.ExecutablePath) + @"\PIMSWIN.chm", Utilities.HelpFile);
        tool.Close();
    }
}
