using System.Collections.Generic;
using System.Windows.Forms;
using Belnelia.SupplyChain.PIMS.PimsSET;
using Xunit;

/// <summary>
/// Drawing nodes and arcs, and moving about the graph.
/// </summary>
public class DrawingTests
{
    [Fact]
    public void NodesAndArcsAreAddedWithTheToolsAndBadArcsRefused()
    {
        FormScenarioGraph tool = TestHost.NewTool();
        tool.Show();
        ScenarioGraph graph = TestHost.Graph(tool);
        ScenarioCaseNode caseNode = TestHost.BaseCase(graph, 1);
        TestHost.ClickToolBar(tool, "toolBarButtonAddSelection");
        Assert.Equal("Click To Add Query/Select Scenario", TestHost.Status(tool, 0));
        TestHost.Press(tool, 50, 150);
        TestHost.ClickMenu(tool, "menuItemEditAddParametric");
        TestHost.Press(tool, 200, 150);
        TestHost.ClickToolBar(tool, "toolBarButtonAddOverride");
        TestHost.Press(tool, 350, 150);
        TestHost.ClickMenu(tool, "menuItemEditAddEvaluation");
        TestHost.Press(tool, 500, 150);
        TestHost.ClickToolBar(tool, "toolBarButtonAddEvaluation");
        TestHost.Press(tool, 500, 300);
        Assert.Equal(SETSettings.Singleton.Mode, OperationMode.Select);
        List<string> kinds = new List<string>();
        foreach (ScenarioNode node in graph.ScenarioNodes) kinds.Add(node.GetScenarioNodeType());
        Assert.Equal(new[] { "CaseNode", "SelectionNode", "ParametricNode", "OverrideNode", "EvaluationNode", "EvaluationNode" }, kinds);
        ScenarioNode selection = (ScenarioNode)graph.ScenarioNodes[1];
        Assert.Equal(50, selection.X);
        ScenarioNode evaluation = (ScenarioNode)graph.ScenarioNodes[4];

        // An arc is two clicks with the arc tool: from the case to the selection, and on to the
        // evaluation node.
        TestHost.ClickToolBar(tool, "toolBarButtonAddArc");
        TestHost.Press(tool, caseNode.X + 5, caseNode.Y + 5);
        Assert.Equal("Click To Select End Scenario...", TestHost.Status(tool, 0));
        TestHost.Press(tool, 55, 155);
        TestHost.ClickMenu(tool, "menuItemEditAddArc");
        TestHost.Press(tool, 55, 155);
        TestHost.Press(tool, 505, 155);
        Assert.Equal(2, graph.ScenarioArcs.Count);
        Assert.Same(evaluation, ((ScenarioArc)graph.ScenarioArcs[1]).EndNode);

        // Evaluation to evaluation is not taken as an end; the tool waits for another one.
        TestHost.ClickToolBar(tool, "toolBarButtonAddArc");
        TestHost.Press(tool, 505, 155);
        TestHost.Press(tool, 505, 305);
        Assert.Equal(OperationMode.AddArc2, SETSettings.Singleton.Mode);
        Assert.Equal(2, graph.ScenarioArcs.Count);

        // Selection back to the case would close a cycle: refused with a message.
        TestHost.ClickToolBar(tool, "toolBarButtonSelect");
        List<string> messages = new List<string>();
        TestHost.ClickToolBar(tool, "toolBarButtonAddArc");
        TestHost.Press(tool, 55, 155);
        TestHost.WithDialogs(() => TestHost.Press(tool, caseNode.X + 5, caseNode.Y + 5), TestHost.Answer("OK", messages));
        Assert.Equal(new[] { "Invalid formula presence. Cannot add an arc that will create a circular relationship." }, messages);
        Assert.Equal(2, graph.ScenarioArcs.Count);
        Assert.Empty(caseNode.GetArcsIn);
        Assert.Equal(OperationMode.Select, SETSettings.Singleton.Mode);
    }

    [Fact]
    public void NavigationSelectsMovesDeletesZoomsAndScrolls()
    {
        FormScenarioGraph tool = TestHost.NewTool();
        tool.Show();
        ScenarioGraph graph = TestHost.Graph(tool);
        ScenarioCaseNode caseNode = TestHost.BaseCase(graph, 1);
        ScenarioNodeSelection first = TestHost.Add(graph, new ScenarioNodeSelection(40, 100, 0, graph), caseNode);
        ScenarioNodeSelection second = TestHost.Add(graph, new ScenarioNodeSelection(300, 100, 0, graph), caseNode);
        TestHost.Edit(new FormScenarioEditSelection(first), "BUY", d => { TestHost.Activate(d, "ANS"); TestHost.Activate(d, "BRT"); });
        TestHost.Draw(graph);

        // Click selects; a drag moves the node by the mouse's way; arrows move it by a pixel.
        TestHost.Press(tool, 45, 105);
        Assert.True(first.IsSelected);
        MouseEventArgs down = new MouseEventArgs(MouseButtons.Left, 1, 45, 105, 0);
        TestHost.Call(tool, "ScenarioPanel_MouseDown", TestHost.Get(tool, "ScenarioPanel"), down);
        TestHost.Call(tool, "ScenarioPanel_MouseMove", TestHost.Get(tool, "ScenarioPanel"), new MouseEventArgs(MouseButtons.Left, 1, 65, 135, 0));
        TestHost.Call(tool, "ScenarioPanel_MouseUp", TestHost.Get(tool, "ScenarioPanel"), down);
        TestHost.Key(tool, Keys.Right);
        TestHost.Key(tool, Keys.Down);
        Assert.Equal(61, first.X);
        Assert.Equal(131, first.Y);
        Assert.Equal(OperationMode.Select, SETSettings.Singleton.Mode);

        // Tab and View > Previous walk the nodes, then the arcs.
        TestHost.Key(tool, Keys.Tab);
        Assert.True(second.IsSelected);
        Assert.False(first.IsSelected);
        TestHost.Key(tool, Keys.Tab);
        Assert.True(((ScenarioArc)graph.ScenarioArcs[0]).IsSelected);
        TestHost.ClickMenu(tool, "menuItemViewPreviousScenario");
        Assert.True(second.IsSelected);

        // The case counts: 2 of the first selection's tags, the second one's none, and the case.
        Assert.Equal("Cases Total: 3", TestHost.Status(tool, 1));
        Assert.Equal("Cases Executed: 3", TestHost.Status(tool, 2));
        TestHost.Draw(graph);
        TestHost.Press(tool, first.X + first.Width - 8, first.Y + first.Height - 4);
        Assert.False(first.GetGenerate);
        Assert.Equal("Cases Total: 3", TestHost.Status(tool, 1));
        Assert.Equal("Cases Executed: 1", TestHost.Status(tool, 2));

        // Delete removes the node and its arc; the base case stays, with a message.
        TestHost.Press(tool, second.X + 5, second.Y + 5);
        TestHost.Key(tool, Keys.Delete);
        Assert.Equal(2, graph.ScenarioNodes.Count);
        Assert.Single(graph.ScenarioArcs);
        TestHost.Press(tool, caseNode.X + 5, caseNode.Y + 5);
        List<string> messages = new List<string>();
        TestHost.WithDialogs(() => TestHost.ClickMenu(tool, "menuItemEditDelete"), TestHost.Answer("OK", messages));
        Assert.Equal(new[] { "Can not remove base case" }, messages);
        Assert.Equal(2, graph.ScenarioNodes.Count);

        // Keypad + and - zoom by a tenth, * resets.
        TestHost.Key(tool, Keys.Add);
        Assert.Equal(1.1, SETSettings.Singleton.GraphScale, 6);
        TestHost.Key(tool, Keys.Subtract);
        Assert.Equal(0.99, SETSettings.Singleton.GraphScale, 6);
        TestHost.Key(tool, Keys.Multiply);
        Assert.Equal(1, SETSettings.Singleton.GraphScale);

        // A node beyond the right edge brings the scroll arrows; the left one pans right.
        first.X = 2000;
        Panel panel = (Panel)TestHost.Get(tool, "ScenarioPanel");
        TestHost.Press(tool, 5, panel.Height - 5);
        Assert.Equal(1, SETSettings.Singleton.GraphTranslateX);
        TestHost.Press(tool, panel.Width - 5, panel.Height - 5);
        Assert.Equal(0, SETSettings.Singleton.GraphTranslateX);
    }
}
