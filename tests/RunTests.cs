/*
 * Drives the scenario tool through IScenario with its window hidden. Each test builds a graph in
 * code, saves it to a temporary .set file, hands that file to a fresh tool and reads what
 * TestHost.Sent captured: a command name, then an XML string. A graph with no evaluation node goes
 * out in one Run. A graph with an evaluation node first sends only the cases before it, and
 * GenerateEvaluationNodeCaseXML then sends the full list.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Belnelia.SupplyChain.PIMS.PimsSET;
using Xunit;

public class RunTests
{
    /// <summary>
    /// Case -> Selection (ANS) -> Evaluation (BUY, bound Max on ANS and BRT) -> Selection (URG),
    /// the last executed, saved to a file.
    /// </summary>
    static string SaveTwoStageGraph()
    {
        FormScenarioGraph tool = TestHost.NewTool();
        ScenarioGraph graph = TestHost.Graph(tool);
        ScenarioCaseNode caseNode = TestHost.BaseCase(graph, 1);
        ScenarioNodeSelection selection = TestHost.Add(graph, new ScenarioNodeSelection(0, 100, 0, graph), caseNode);
        TestHost.Edit(new FormScenarioEditSelection(selection), "BUY", d => TestHost.Activate(d, "ANS"));
        ScenarioNodeEvaluation evaluation = TestHost.Add(graph, new ScenarioNodeEvaluation(0, 200, 0, graph), selection);
        TestHost.Edit(new FormScenarioEditEvaluation(evaluation), "BUY", d =>
        {
            // Each Bound of Max is resolved in the second stage: that row gets a Max attribute,
            // which must equal a purchase Activity stored for case 2, the evaluation's parent.
            TestHost.Activate(d, "ANS", r => r["Bound"] = "Max");
            TestHost.Activate(d, "BRT", r => r["Bound"] = "Max");
        });
        // Hung below the evaluation node, this selection appears only in the second stage, which
        // then lists four cases: the first stage's two, the evaluation with parent 2, and this
        // one.
        ScenarioNodeSelection executed = TestHost.Add(graph, new ScenarioNodeSelection(0, 300, 0, graph), evaluation);
        TestHost.Edit(new FormScenarioEditSelection(executed), "SELL", d => TestHost.Activate(d, "URG"));
        string file = TestHost.TempFile(".set");
        graph.SaveScenario(file, 800, 600);
        return file;
    }

    [Fact]
    public void ExecuteSendsTheRunXmlWithoutAWindow()
    {
        FormScenarioGraph tool = TestHost.NewTool();
        ScenarioGraph graph = TestHost.Graph(tool);
        ScenarioNodeSelection selection = TestHost.Add(graph, new ScenarioNodeSelection(0, 100, 0, graph), TestHost.BaseCase(graph, 2));
        TestHost.Edit(new FormScenarioEditSelection(selection), "BUY", d => { TestHost.Activate(d, "ANS"); TestHost.Activate(d, "BRT"); });
        string file = TestHost.TempFile(".set");
        graph.SaveScenario(file, 800, 600);

        // A new tool with no graph of its own must take everything from the saved file.
        tool = TestHost.NewTool();
        TestHost.WithDialogs(() => ((IScenario)tool).Execute(file));

        Assert.False(tool.Visible);
        Assert.True(((IScenario)tool).RunPims());
        Assert.Single(TestHost.Sent);
        Assert.Equal("Run", TestHost.Sent[0][0]);
        XmlDocument xml = TestHost.Xml(TestHost.Sent[0][1]);
        Assert.Equal("False", xml.DocumentElement.GetAttribute("NeedMultipleExecutions"));
        Assert.Equal(3, xml.SelectNodes("Cases/Case").Count);
        // ModelParent carries the number given to BaseCase, and the BRT change sits in the case
        // whose parent is ID 1.
        Assert.Equal("2", xml.SelectSingleNode("Cases/Case[@NodeType='CaseNode']/@ModelParent").Value);
        Assert.NotNull(xml.SelectSingleNode("Cases/Case[@Parent='1']/Changes/Table[@Name='BUY']/Row[@Tag='BRT']"));

        // A file that does not load is reported and nothing is sent.
        tool = TestHost.NewTool();
        List<string> messages = new List<string>();
        TestHost.WithDialogs(() => ((IScenario)tool).Execute(file + ".missing"), TestHost.Answer("OK", messages));
        Assert.Single(messages);
        // Sent held one message before this tool was made and is empty now, so nothing from the
        // earlier run is counted here.
        Assert.Empty(TestHost.Sent);
        Assert.False(((IScenario)tool).RunPims());
    }

    [Fact]
    public void AGraphWithAnEvaluationNodeRunsInTwoStages()
    {
        string file = SaveTwoStageGraph();
        FormScenarioGraph tool = TestHost.NewTool();
        IScenario scenario = tool;

        TestHost.WithDialogs(() => scenario.Execute(file));
        Assert.True(scenario.NeedMultipleExecutions);
        XmlDocument first = TestHost.Xml(TestHost.Sent[0][1]);
        Assert.Equal("True", first.DocumentElement.GetAttribute("NeedMultipleExecutions"));
        // The first stage names the saved file, the same path the second stage is then given.
        Assert.Equal(file, first.DocumentElement.GetAttribute("FileName"));
        Assert.Equal(new[] { "1", "2" }, Ids(first));

        // Cleared so the second stage's message is at index 0.
        TestHost.Sent.Clear();
        TestHost.WithDialogs(() => scenario.GenerateEvaluationNodeCaseXML(file, TestHost.ConnectionString));
        XmlDocument second = TestHost.Xml(TestHost.Sent[0][1]);
        Assert.Equal(new[] { "1", "2", "3", "4" }, Ids(second));
        XmlElement evaluation = (XmlElement)second.SelectSingleNode("Cases/Case[@NodeType='EvaluationNode']");
        Assert.Equal("2", evaluation.GetAttribute("Parent"));
        foreach (string tag in new[] { "ANS", "BRT" })
        {
            string max = evaluation.SelectSingleNode("Changes/Table[@Name='BUY']/Row[@Tag='" + tag + "']/@Max").Value;
            DataTable activities = TestHost.Query("SELECT Activity FROM PrPurchase p JOIN PrStream s ON p.StreamID = s.StreamID AND p.CaseID = s.CaseID WHERE p.CaseID = 2 AND s.Tag = '" + tag + "'");
            // Contains rather than Equal, because the join can return several rows for one tag and
            // any one matching Max is enough.
            Assert.Contains(activities.Select(), r => r["Activity"].ToString() == max);
        }
    }

    /// <summary>
    /// Keeps document order, so comparing the result also checks the order of the cases.
    /// </summary>
    static string[] Ids(XmlDocument xml)
    {
        XmlNodeList cases = xml.SelectNodes("Cases/Case");
        string[] ids = new string[cases.Count];
        for (int i = 0; i < ids.Length; i++) ids[i] = ((XmlElement)cases[i]).GetAttribute("ID");
        return ids;
    }
}
