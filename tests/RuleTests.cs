/*
 * xUnit tests of the rules the editors and host jobs rest on. They cover arc validation, hit
 * testing, parametric stepping, case XML numbering, .set files that must survive a save and load,
 * the result readers for each model type, both CaseFileProcessor stages and the parsing of host
 * XML. Most tests build graphs through TestHost and read the generated case XML back with XPath.
 * The Cases constant feeds both CaseFileProcessor stages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Belnelia.SupplyChain.PIMS.PimsSET;
using Belnelia.SupplyChain.PIMS.PimsSET.Ex;
using Xunit;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests
{
    static string Refusal(Action add)
    {
        // Assert.Throws fails the test if the action throws nothing or throws another exception
        // type, so a refusal message is always returned.
        return Assert.Throws<ArgumentException>(add).Message;
    }

    [Fact]
    public void ArcsThatMakeACycleOrBreakTheEvaluationRulesAreRefused()
    {
        ScenarioCaseNode caseNode;
        ScenarioGraph graph = TestHost.NewGraph(out caseNode);
        ScenarioNodeSelection a = TestHost.Add(graph, new ScenarioNodeSelection(0, 100, 0, graph), caseNode);
        ScenarioNodeEvaluation evaluation = TestHost.Add(graph, new ScenarioNodeEvaluation(0, 200, 0, graph), a);
        ScenarioNodeSelection b = TestHost.Add(graph, new ScenarioNodeSelection(0, 300, 0, graph), evaluation);
        ScenarioNodeEvaluation other = TestHost.Add(graph, new ScenarioNodeEvaluation(200, 300, 0, graph), null);

        // The chain is case node → a → evaluation → b, plus a loose evaluation node other. b→a
        // would close a loop, so it is refused, and a still has its single incoming arc.
        Assert.Equal("Invalid formula presence. Cannot add an arc that will create a circular relationship.", Refusal(() => graph.AddScenarioArc(b, a)));
        Assert.Single(a.GetArcsIn);
        Assert.Equal("Invalid formula presence. Cannot add an arc to connect 2 evaluation nodes anywhere.", Refusal(() => graph.AddScenarioArc(evaluation, other)));
        Assert.False(other.IsValidToNode(b));
        // b lies below evaluation, so linking it to other would put two evaluation nodes in one
        // branch. A node never added to the graph is refused too, and b keeps no outgoing arc.
        Assert.Equal("Invalid formula presence. Cannot add an arc to connect 2 evaluation nodes in the same branch.", Refusal(() => graph.AddScenarioArc(b, other)));
        Assert.Equal("Invalid formula presence. Cannot add an arc if start or end is not in the graph.", Refusal(() => graph.AddScenarioArc(b, new ScenarioNodeSelection(0, 0, 0, graph))));
        Assert.Empty(b.GetArcsOut);

        // Below an evaluation node, an arc to a node that is no evaluation node is taken.
        ScenarioNodeSelection c = TestHost.Add(graph, new ScenarioNodeSelection(0, 400, 0, graph), null);
        Assert.True(c.IsValidToNode(b));
        Assert.NotNull(graph.AddScenarioArc(b, c));
        // The three arcs made by Add (case→a, a→evaluation, evaluation→b) plus b→c give 4. other
        // and c were added without a parent and brought no arc.
        Assert.Equal(4, graph.ScenarioArcs.Count);
    }

    [Fact]
    public void ClicksPickTheTopmostNodeAndAnywhereOnASteepArc()
    {
        ScenarioCaseNode caseNode;
        ScenarioGraph graph = TestHost.NewGraph(out caseNode);
        caseNode.X = 0;
        ScenarioNodeSelection under = TestHost.Add(graph, new ScenarioNodeSelection(400, 100, 0, graph), null);
        ScenarioNodeSelection over = TestHost.Add(graph, new ScenarioNodeSelection(430, 120, 0, graph), null);
        // The point lies inside both nodes, and over, added later, is picked. Raising under's Z
        // above over's makes under the pick.
        Assert.Same(over, graph.GetNodeByPostion(450, 140));
        under.Z = over.Z + 1;
        Assert.Same(under, graph.GetNodeByPostion(450, 140));

        // From (50, 60) down to (70, 300): twelve pixels down for each one across.
        ScenarioNodeSelection low = TestHost.Add(graph, new ScenarioNodeSelection(20, 300, 0, graph), caseNode);
        ScenarioArc arc = (ScenarioArc)graph.ScenarioArcs[0];
        // Halfway across, at x 60, the line is at y 180. So 190 and 170 are hits, but 215 is not.
        Assert.True(arc.WithinBounds(60, 190));
        Assert.True(arc.WithinBounds(60, 170));
        Assert.False(arc.WithinBounds(60, 215));
        // No node covers this point, so the arc is returned.
        Assert.Same(arc, graph.GetNodeByPostion(60, 190));

        // A parametric link is drawn from (500, 530) to (600, 330), side to side, and is hit there.
        ScenarioNodeParametric left = TestHost.Add(graph, new ScenarioNodeParametric(400, 500, 0, graph), null);
        ScenarioNodeParametric right = TestHost.Add(graph, new ScenarioNodeParametric(600, 300, 0, graph), null);
        ScenarioArc link = graph.AddScenarioArc(left, right, ScenarioArcType.ParametricLink);
        // (525, 480) lies on the link: 25 across from 500 is 50 up from 530. (475, 527.5) lies
        // left of the link's start.
        Assert.True(link.WithinBounds(525, 480));
        Assert.False(link.WithinBounds(475, 527.5));
    }

    [Fact]
    public void ParametricStepsArePercentOrDeltaOfTheParameter()
    {
        ScenarioNodeParametric node;
        // Percent multiplies CCD1's Max of 150 by 0.5, 0.75 and 1.0, giving 75, 112.5 and 150.
        // Delta adds 10, 15 and 20 to 150.
        Assert.Equal(new[] { "75", "112.5", "150" }, Max(TestHost.ParametricCases("Percent", "0.5", "0.25", out node)));
        Assert.Equal(new[] { "160", "165", "170" }, Max(TestHost.ParametricCases("Delta", "10", "5", out node)));
        // Moving the grid's current cell fills an activated row's empty Start and Size the same way.
        Assert.Equal(new[] { "75", "112.5", "150" }, Max(TestHost.ParametricCases("Percent", "0.5", "0.25", out node, false)));
        Assert.Equal(new[] { "160", "165", "170" }, Max(TestHost.ParametricCases("Delta", "10", "5", out node, false)));

        // A linked percent node steps the cat cracker's Max (45) in the same cases.
        ScenarioGraph graph = (ScenarioGraph)TestHost.Get(node, "Graph");
        ScenarioNodeParametric linked = TestHost.Add(graph, new ScenarioNodeParametric(200, 100, 0, graph), null);
        graph.AddScenarioArc(node, linked, ScenarioArcType.ParametricLink);
        TestHost.SetUpParametric(linked, "CAPS", "CFCC", "Percent", "0.5", "0.25");
        XmlNodeList cases = TestHost.Xml(graph.ConvertScenariosToCaseXML()).SelectNodes("Cases/Case[@NodeType='ParametricNode']");
        // The same percents applied to CFCC's Max of 45 give 22.5, 33.75 and 45.
        Assert.Equal(new[] { "22.5", "33.75", "45" }, Max(cases, "CAPS", "CFCC"));

        // On a selection link, a percent node steps the selected crude's Max (60).
        ScenarioCaseNode caseNode;
        graph = TestHost.NewGraph(out caseNode);
        ScenarioNodeSelection selection = TestHost.Add(graph, new ScenarioNodeSelection(0, 100, 0, graph), caseNode);
        TestHost.Edit(new FormScenarioEditSelection(selection), "BUY", d => TestHost.Activate(d, "ANS"));
        ScenarioNodeParametric selected = TestHost.Add(graph, new ScenarioNodeParametric(0, 200, 0, graph), null);
        graph.AddScenarioArc(selection, selected, ScenarioArcType.SelectionLink);
        TestHost.SetUpParametric(selected, "BUY", "ANS", "Percent", "0.5", "0.25");
        cases = TestHost.Xml(graph.ConvertScenariosToCaseXML()).SelectNodes("Cases/Case[@NodeType='ParametricNode']");
        // The percents applied to ANS's Max of 60 give 30, 45 and 60.
        Assert.Equal(new[] { "30", "45", "60" }, Max(cases, "BUY", "ANS"));
    }

    /// <summary>
    /// The Max of the row in each case, by default of the crude unit's capacity (150 in the model).
    /// </summary>
    public static string[] Max(XmlNodeList cases, string table = "CAPS", string tag = "CCD1")
    {
        string[] max = new string[cases.Count];
        // A case without that table row makes SelectSingleNode return null, and .Value then throws
        // a NullReferenceException.
        for (int i = 0; i < max.Length; i++) max[i] = cases[i].SelectSingleNode("Changes/Table[@Name='" + table + "']/Row[@Tag='" + tag + "']/@Max").Value;
        return max;
    }

    [Fact]
    public void CaseXmlNumbersTheCasesBelowTheirParentsWithTheExecuteFlag()
    {
        ScenarioCaseNode caseNode;
        ScenarioGraph graph = TestHost.NewGraph(out caseNode);
        ScenarioNodeSelection selection = TestHost.Add(graph, new ScenarioNodeSelection(0, 100, 0, graph), caseNode);
        TestHost.Edit(new FormScenarioEditSelection(selection), "BUY", d => { TestHost.Activate(d, "ANS"); TestHost.Activate(d, "BRT"); });
        ScenarioNodeOverride below = TestHost.Add(graph, new ScenarioNodeOverride(0, 200, 0, graph), selection);
        below.ChangeGenerate();
        SETSettings.Singleton.CaseStartID = 10;
        XmlDocument xml = TestHost.Xml(graph.ConvertScenariosToCaseXML());
        List<string> cases = new List<string>();
        foreach (XmlElement c in xml.SelectNodes("Cases/Case"))
        {
            // Each entry is the ID, "<", the Parent and ModelParent attributes run together, and
            // Execute.
            cases.Add(c.GetAttribute("ID") + "<" + c.GetAttribute("Parent") + c.GetAttribute("ModelParent") + " " + c.GetAttribute("Execute"));
        }
        // Numbering starts at CaseStartID 10. Selection cases 11 and 13 sit under 10, each
        // followed by its override case (12, 14). The override cases carry Execute False after
        // ChangeGenerate.
        Assert.Equal(new[] { "10<1 True", "11<10 True", "12<11 False", "13<10 True", "14<13 False" }, cases);
        // The two cases of the same selection node list each other as siblings.
        Assert.Equal("13", xml.SelectSingleNode("Cases/Case[@ID='11']/Siblings/Sibling/@ID").Value);
        Assert.Equal(6, graph.GetCaseNode().GetNumberOfCases() + selection.GetNumberOfCases() + below.GetNumberOfCases() + 1);
    }

    [Fact]
    public void SetFileRoundTripsEveryNodeKindArcAndSetting()
    {
        ScenarioCaseNode caseNode;
        ScenarioGraph graph = TestHost.NewGraph(out caseNode);
        ScenarioNodeSelection selection = TestHost.Add(graph, new ScenarioNodeSelection(0, 100, 0, graph), caseNode);
        TestHost.Edit(new FormScenarioEditSelection(selection), "SELL", d => TestHost.Activate(d, "URG", r => r["Min"] = 25.0));
        selection.UserTitle = "Gasoline";
        selection.Notes.Add("note");
        selection.SortOrder = new ArrayList { "Tag" };
        ScenarioNodeParametric parametric = TestHost.Add(graph, new ScenarioNodeParametric(200, 100, 0, graph), caseNode);
        parametric.Parameter = "Max";
        parametric.Type = "Delta";
        parametric.Steps = 4;
        ScenarioNodeOverride over = TestHost.Add(graph, new ScenarioNodeOverride(400, 100, 0, graph), caseNode);
        over.ChangeGenerate();
        ScenarioNodeEvaluation evaluation = TestHost.Add(graph, new ScenarioNodeEvaluation(0, 200, 0, graph), selection);
        evaluation.Bound = "Max";
        ScenarioNodeParametric linked = TestHost.Add(graph, new ScenarioNodeParametric(200, 200, 0, graph), null);
        graph.AddScenarioArc(parametric, linked, ScenarioArcType.ParametricLink);
        // Arc 0 is case node → selection, the first arc Add made.
        ScenarioArc arc = (ScenarioArc)graph.ScenarioArcs[0];
        arc.UseExecutionLogic = true;
        arc.ExecutionLogic = "Parent:ObjFn > 0";
        SETSettings.Singleton.AltTagPosition = 2;
        SETSettings.Singleton.DisplayLines = 5;
        SETSettings.Singleton.GraphScale = 1.5;
        string file = TestHost.TempFile(".set");
        graph.SaveScenario(file, 640, 480);

        TestHost.NewTool();
        ScenarioGraph loaded = new ScenarioGraph(new FlickerFreePanel());
        loaded.GetDataCall = TestHost.GetData;
        int width, height;
        loaded.LoadScenario(file, out width, out height);
        Assert.Equal(640, width);
        Assert.Equal(480, height);
        Assert.Equal(2, SETSettings.Singleton.AltTagPosition);
        Assert.Equal(5, SETSettings.Singleton.DisplayLines);
        Assert.Equal(1.5, SETSettings.Singleton.GraphScale);
        Assert.Equal("Gasoline", ((ScenarioNode)loaded.ScenarioNodes[1]).UserTitle);
        Assert.Equal(25.0, ((ScenarioNode)loaded.ScenarioNodes[1]).DeltaData.Rows[0]["Min"]);
        Assert.Equal(4, ((ScenarioNodeParametric)loaded.ScenarioNodes[2]).Steps);
        Assert.False(((ScenarioNode)loaded.ScenarioNodes[3]).GetGenerate);
        Assert.Equal("Max", ((ScenarioNodeEvaluation)loaded.ScenarioNodes[4]).Bound);
        // Arcs are reloaded in their creation order. Arcs 0 to 3 come from Add, and the parametric
        // link made last is arc 4.
        Assert.Equal(ScenarioArcType.ParametricLink, ((ScenarioArc)loaded.ScenarioArcs[4]).ArcType);
        Assert.Equal("Parent:ObjFn > 0", ((ScenarioArc)loaded.ScenarioArcs[0]).ExecutionLogic);

        string again = TestHost.TempFile(".set");
        loaded.SaveScenario(again, 640, 480);
        // Saving the loaded graph again must give the same file once attribute order is set aside.
        Assert.Equal(Canonical(file), Canonical(again));
    }

    /// <summary>
    /// The file's XML with the attributes of each element in name order.
    /// </summary>
    static string Canonical(string file)
    {
        XmlDocument xml = new XmlDocument();
        xml.Load(file);
        foreach (XmlElement element in xml.SelectNodes("//*"))
        {
            // Attribute names are unique within an element, so SortedList.Add never meets a
            // duplicate key. Re-adding the attributes in key order makes OuterXml list them by
            // name.
            SortedList<string, string> attributes = new SortedList<string, string>();
            foreach (XmlAttribute a in element.Attributes) attributes.Add(a.Name, a.Value);
            element.Attributes.RemoveAll();
            foreach (KeyValuePair<string, string> a in attributes) element.SetAttribute(a.Key, a.Value);
        }
        return xml.OuterXml;
    }

    [Fact]
    public void ResultReadersQueryTheCaseForEachModelType()
    {
        AspenPimsDataSource.OleDbDataObjectFactory factory = new AspenPimsDataSource.OleDbDataObjectFactory();
        IDbConnection connection = factory.CreateDbConnection(TestHost.ConnectionString);
        PimsDataSrcFactory readers = new PimsDataSrcFactory(factory, connection);
        connection.Open();
        try
        {
            // Table names are matched as given, so lower-case "caps" gives no reader.
            Assert.Null(readers.CreateDataSrc("caps"));
            DataTable standard = Read(readers, "BUY", PimsModelType.StandardModel);
            Assert.Equal(10, standard.Rows.Count);
            // Reading case 2 shows what each model type adds: PeriodID for multi-period, ModelName
            // for multi-plant, and both for the combined type.
            Assert.False(standard.Columns.Contains("PeriodID") || standard.Columns.Contains("ModelName"));
            DataTable periods = Read(readers, "SELL", PimsModelType.MultiPeriodModel);
            Assert.Equal(12, periods.Rows.Count);
            Assert.Equal("2", periods.Select("Tag='URG'")[1]["PeriodID"]);
            Assert.False(periods.Columns.Contains("ModelName"));
            DataTable plants = Read(readers, "CAPS", PimsModelType.MultiPlantModel);
            Assert.Equal(new[] { "CCD1", "CFCC", "CREF" }, new[] { plants.Rows[0]["Tag"], plants.Rows[2]["Tag"], plants.Rows[4]["Tag"] });
            Assert.Equal("GULF", plants.Rows[0]["ModelName"]);
            Assert.False(plants.Columns.Contains("PeriodID"));
            DataTable both = Read(readers, "PROCLIM", PimsModelType.MultiPeriodPlantModel);
            Assert.Equal(4, both.Rows.Count);
            Assert.True(both.Columns.Contains("PeriodID") && both.Columns.Contains("ModelName"));
            Assert.Equal(0.9, both.Select("Tag='FCCCNV'")[0]["MarginalValue"]);
        }
        finally
        {
            // The connection is closed even when an assertion fails.
            connection.Close();
        }
    }

    static DataTable Read(PimsDataSrcFactory readers, string table, PimsModelType modelType)
    {
        PimsDataSrc reader = readers.CreateDataSrc(table);
        reader.LoadData(2, modelType);
        return reader.GetDataTable();
    }

    /// <summary>
    /// Case 3 is an evaluation case with 4 and 5 below it, and case 6 hangs off case 1. The BUY
    /// rows use period 2 so that the period survives Stage2.
    /// </summary>
    const string Cases = "<Cases FileName='f.set' NeedMultipleExecutions='True'>"
        + "<Case NodeType='CaseNode' ID='1' ModelParent='2'/>"
        + "<Case NodeType='SelectionNode' ID='2' Parent='1'><Changes><Table Name='BUY'><Row Period='2' Tag='ANS' Max='5'/></Table></Changes></Case>"
        + "<Case NodeType='EvaluationNode' ID='3' Parent='2'><Changes><Table Name='BUY'><Row Period='2' Tag='ANS' Max='0'/><Row Period='2' Tag='ZZZ' Max='9'/></Table>"
        + "<Table Name='SETTINGS'><Row Tag='NOTE1' Text='n'/></Table></Changes></Case>"
        + "<Case NodeType='SelectionNode' ID='4' Parent='3'/>"
        + "<Case NodeType='ParametricNode' ID='5' Parent='4'/>"
        + "<Case NodeType='OverrideNode' ID='6' Parent='1'/></Cases>";

    [Fact]
    public void FirstStageDropsTheEvaluationCasesAndAllBelowThem()
    {
        XmlDocument xml = TestHost.Xml(CaseFileProcessor.Stage1(Cases));
        // Stage1 removes case 3 and everything below it, leaving 1, 2 and 6 with the flag kept.
        Assert.Equal(3, xml.SelectNodes("Cases/Case").Count);
        Assert.Equal("6", xml.SelectSingleNode("Cases/Case[3]/@ID").Value);
        Assert.Equal("True", xml.DocumentElement.GetAttribute("NeedMultipleExecutions"));
    }

    [Fact]
    public void SecondStageWritesTheParentsActivitiesIntoTheEvaluationRows()
    {
        // The multi-period model type is set for this test, and finally restores the default so
        // the shared tool state does not leak into later tests.
        TestHost.NewTool("PPIMS");
        try
        {
            XmlDocument xml = TestHost.Xml(CaseFileProcessor.Stage2(Cases, TestHost.ConnectionString));
            DataTable solution = TestHost.Query("SELECT Activity FROM PrPurchase WHERE CaseID = 2 AND StreamID = 1 AND PeriodID = 2");
            // ANS's Max in evaluation case 3 is replaced by the Activity that parent case 2's
            // solution holds for period 2. ZZZ keeps 9, the SETTINGS row and case 2 are untouched,
            // and all six cases remain.
            Assert.Equal(solution.Rows[0]["Activity"].ToString(), xml.SelectSingleNode("Cases/Case[@ID='3']//Row[@Tag='ANS']/@Max").Value);
            Assert.Equal("2", xml.SelectSingleNode("Cases/Case[@ID='3']//Row[@Tag='ANS']/@Period").Value);
            Assert.Equal("9", xml.SelectSingleNode("Cases/Case[@ID='3']//Row[@Tag='ZZZ']/@Max").Value);
            Assert.Equal("n", xml.SelectSingleNode("Cases/Case[@ID='3']//Row[@Tag='NOTE1']/@Text").Value);
            Assert.Equal("5", xml.SelectSingleNode("Cases/Case[@ID='2']//Row[@Tag='ANS']/@Max").Value);
            Assert.Equal(6, xml.SelectNodes("Cases/Case").Count);
        }
        finally
        {
            TestHost.NewTool();
        }
    }

    [Fact]
    public void HostTablesAndCasesAreParsedAndBadInputIsReported()
    {
        DataTable table = Utilities.XmlParseData("BUY", "<Table Name='BUY'><Columns><Column Name='Tag' Type='Text'/><Column Name='Min'/><Column Name='Disable' Type='Bool'/></Columns>"
            + "<Rows><Row Tag='ANS' Min='2.5' Disable='True'/><Row Tag='BRT' Disable='true'/></Rows></Table>");
        // A numeric column gets an Original__ copy, so Min gives 2.5 twice. A Bool is true only
        // for "True": "true" in lower case gives false, and a missing Min gives DBNull.
        Assert.Equal(new object[] { "ANS", 2.5, 2.5, true }, table.Rows[0].ItemArray);
        Assert.Equal(new object[] { "BRT", DBNull.Value, DBNull.Value, false }, table.Rows[1].ItemArray);
        Assert.Equal("Original__Min", table.Columns[2].ColumnName);
        // A table name that does not match gives a table with no columns. Unclosed XML throws
        // XmlException.
        Assert.Empty(Utilities.XmlParseData("SELL", "<Table Name='BUY'><Columns><Column Name='Tag'/></Columns></Table>").Columns);
        Assert.Throws<XmlException>(() => Utilities.XmlParseData("BUY", "<Table Name='BUY'>"));

        ListViewItem[] cases = Utilities.XmlParseCases("<Cases><Case Number='4' Description='Winter'/><Case Number='5'/></Cases>");
        Assert.Equal(new[] { "4", "Winter", "5", "" }, new[] { cases[0].SubItems[0].Text, cases[0].SubItems[1].Text, cases[1].SubItems[0].Text, cases[1].SubItems[1].Text });
        List<string> messages = new List<string>();
        // Unclosed case XML is reported in one message box and gives an empty array rather than an
        // exception.
        TestHost.WithDialogs(() => cases = Utilities.XmlParseCases("<Cases>"), TestHost.Answer("OK", messages));
        Assert.Empty(cases);
        Assert.Single(messages);
    }

    [Fact]
    public void CaseSelectionClosesOnlyOnceACaseIsChosen()
    {
        string xml = "";
        TestHost.GetCases(ref xml);
        FormCaseSelection form = new FormCaseSelection(xml);
        form.Show();
        // With nothing selected, OK leaves the form open. The third item of the host's list is
        // case 3.
        TestHost.Click(form, "OK");
        Assert.True(form.Visible);
        ((ListView)TestHost.Get(form, "listViewCases")).Items[2].Selected = true;
        TestHost.Click(form, "OK");
        Assert.Equal(DialogResult.OK, form.DialogResult);
        Assert.Equal(3, form.CaseID);
        Assert.Equal("Low gasoline demand", form.CaseDescription);
    }

    [Fact]
    public void SortingInTheEditorReachesTheNodeOnlyWhenApplied()
    {
        ScenarioCaseNode caseNode;
        ScenarioGraph graph = TestHost.NewGraph(out caseNode);
        ScenarioNodeSelection node = TestHost.Add(graph, new ScenarioNodeSelection(0, 100, 0, graph), caseNode);
        TestHost.Edit(new FormScenarioEditSelection(node), "BUY", d => TestHost.Activate(d, "ANS"));
        node.SortOrder = new ArrayList { "Tag" };
        ArrayList saved = node.SortOrder;

        FormScenarioEditSelection form = new FormScenarioEditSelection(node);
        form.Show();
        List<string> returned = new List<string>();
        TestHost.WithDialogs(() => TestHost.Click(form, "Sort..."), f =>
        {
            ((ListBox)TestHost.Get(f, "listBoxColumns")).SelectedItem = "Min";
            TestHost.Click(f, ">");
            ((ListBox)TestHost.Get(f, "listBoxColumns")).SelectedItem = "Base Min";
            TestHost.Click(f, ">");
            TestHost.Click(f, "OK");
            foreach (string column in ((FormSort)f).SortedColumns) returned.Add(column);
        });
        // The dialog hands back column names, not the headers that it shows.
        Assert.Equal(new[] { "Tag", "Min", "Original__Min" }, returned);
        Assert.Equal("Tag, Min, Original__Min", ((DataTable)TestHost.Get(form, "displayData")).DefaultView.Sort);
        TestHost.Click(form, "Cancel");
        Assert.Equal(new ArrayList { "Tag" }, node.SortOrder);
        // Cancel leaves both the node's SortOrder and the list it held before with only Tag, so
        // the editor did not change the node's list in place.
        Assert.Equal(new ArrayList { "Tag" }, saved);
    }
}
