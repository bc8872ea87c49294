/*
 * xUnit tests that drive the scenario editors through their controls. Each test builds a graph
 * with TestHost, hangs a node below the case node and opens the node's form. It then sets controls
 * found by name, clicks buttons by their text and checks the node's fields and the case XML the
 * node generates. Nested dialogs are answered inside TestHost.WithDialogs callbacks. Case
 * numbering uses the shared SETSettings.Singleton, which CaseXml resets before each generation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using Belnelia.SupplyChain.PIMS.PimsSET;
using Xunit;

/// <summary>
/// The node and arc editors and the scenario options.
/// </summary>
public class EditorTests
{
    /// <summary>
    /// The case XML of the node alone, below a parent case 1, with IDs from 2.
    /// </summary>
    static XmlDocument CaseXml(ScenarioNode node)
    {
        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("Cases");
        doc.AppendChild(root);
        // Case IDs are taken from the shared CurrentCaseID. Setting it to 2 makes the node's first
        // case ID 2, which the XPath Case[@ID='2'] in the selection test relies on.
        SETSettings.Singleton.CurrentCaseID = 2;
        node.GenerateCaseXMLNode(1, root, doc);
        return doc;
    }

    static ListViewItem Item(FormScenarioEdit form, string dropper, string text)
    {
        // Returns null when no item has that text, so a misspelled text fails at the caller with a
        // NullReferenceException.
        foreach (ListViewItem item in ((Belnelia.SupplyChain.PIMS.PimsInput.WinFormWidgets.PickemDropper)TestHost.Get(form, dropper)).ItemListView.Items)
        {
            if (item.Text == text) return item;
        }
        return null;
    }

    [Fact]
    public void SelectionEditorFiltersSortsAndAppliesTheChanges()
    {
        ScenarioCaseNode caseNode;
        ScenarioGraph graph = TestHost.NewGraph(out caseNode);
        ScenarioNodeSelection node = TestHost.Add(graph, new ScenarioNodeSelection(0, 100, 0, graph), caseNode);
        FormScenarioEditSelection form = new FormScenarioEditSelection(node);
        DataTable display = TestHost.Open(form, "BUY");
        // The model's BUY table shows 15 rows before any filter.
        Assert.Equal(15, display.DefaultView.Count);

        ((ComboBox)TestHost.Get(form, "comboBoxFilters")).SelectedItem = "Groups";
        // Checking SWT under the Groups filter narrows the view from 15 to 6 rows. Unchecking Text
        // hides the grid column but keeps it in the table.
        Item(form, "pickemDropperFilterItems", "SWT").Checked = true;
        Assert.Equal(6, display.DefaultView.Count);
        Item(form, "pickemDropperColumns", "Text").Checked = false;
        Assert.False(((DataGridView)TestHost.Get(form, "dataGrid1")).Columns["Text"].Visible);

        // In the sort dialog, Tag is moved to the sorted side and Ascending is cleared; the form
        // turns this into the DataView sort "Tag DESC".
        TestHost.WithDialogs(() => TestHost.Click(form, "Sort..."), f =>
        {
            ((ListBox)TestHost.Get(f, "listBoxColumns")).SelectedItem = "Tag";
            TestHost.Click(f, ">");
            ((CheckBox)TestHost.Get(f, "checkBoxAscending")).Checked = false;
            TestHost.Click(f, "OK");
        });
        Assert.Equal("Tag DESC", display.DefaultView.Sort);

        // The More... dialog holds the second note, and the form's notes box holds the first. The
        // %Tag% in the first note is later filled per row, giving "Only BRT" in the case XML.
        TestHost.WithDialogs(() => TestHost.Click(form, "More..."), f =>
        {
            ((TextBox)TestHost.Get(f, "textBoxNote2")).Text = "second note";
            TestHost.Click(f, "OK");
        });
        ((TextBox)TestHost.Get(form, "textBoxNotes")).Text = "Only %Tag%";
        ((TextBox)TestHost.Get(form, "textBoxTitle")).Text = "Sweet";
        TestHost.Activate(display, "BRT", r => r["Min"] = 7.0);
        // Apply copies the title, notes, sort and the one activated row (BRT with Min 7) into the
        // node. One activated row makes one case.
        TestHost.Click(form, "Apply");

        Assert.Equal("Sweet", node.UserTitle);
        Assert.Equal("Only %Tag%", node.Notes[0]);
        Assert.Equal("second note", node.Notes[1]);
        Assert.Equal(new ArrayList { "Tag" }, node.SortOrder);
        Assert.False(node.SortAscend);
        Assert.Single(node.DeltaData.Rows);
        Assert.Equal(1, node.GetNumberOfCases());

        // Cancel drops what was changed after Apply.
        TestHost.Activate(display, "ANS");
        // ANS was activated after Apply, so Cancel leaves DeltaData with the BRT row alone.
        TestHost.Click(form, "Cancel");
        Assert.Single(node.DeltaData.Rows);

        XmlDocument xml = CaseXml(node);
        XmlElement changes = (XmlElement)xml.SelectSingleNode("Cases/Case[@ID='2']");
        // The case description joins the title, the node kind and the table. Min 7.0 is written as
        // "7", and the first note is written as row NOTE1 of the SETTINGS table.
        Assert.Equal("Sweet: Selection: BUY", changes.GetAttribute("Description"));
        Assert.Equal("7", changes.SelectSingleNode("Changes/Table[@Name='BUY']/Row[@Tag='BRT']/@Min").Value);
        Assert.Equal("Only BRT", changes.SelectSingleNode("Changes/Table[@Name='SETTINGS']/Row[@Tag='NOTE1']/@Text").Value);
    }

    [Fact]
    public void CreateAltTagRefusesBadTagsAndAddsTheAlternateRow()
    {
        ScenarioCaseNode caseNode;
        ScenarioGraph graph = TestHost.NewGraph(out caseNode);
        ScenarioNodeSelection node = TestHost.Add(graph, new ScenarioNodeSelection(0, 100, 0, graph), caseNode);
        FormScenarioEditSelection form = new FormScenarioEditSelection(node);
        TestHost.Open(form, "BUY");
        // OK's state is recorded three times: empty text (disabled), "A'S" (disabled) and "BR2"
        // (enabled). Clicking OK on BR2 raises the duplicate warning, which TestHost.Answer
        // answers and records. AN7 is then accepted without a message.
        List<bool> okEnabled = new List<bool>();
        List<string> messages = new List<string>();
        TestHost.WithDialogs(() => TestHost.Click(form, "Create Alt Tag"), f =>
        {
            TextBox altTag = (TextBox)TestHost.Get(f, "textBoxAltTag");
            Button ok = (Button)TestHost.Get(f, "buttonOK");
            okEnabled.Add(ok.Enabled);
            altTag.Text = "A'S";
            okEnabled.Add(ok.Enabled);
            altTag.Text = "BR2";
            okEnabled.Add(ok.Enabled);
            TestHost.WithDialogs(() => ok.PerformClick(), TestHost.Answer("OK", messages));
            altTag.Text = "AN7";
            ok.PerformClick();
        });
        Assert.Equal(new[] { false, false, true }, okEnabled);
        Assert.Equal(new[] { "Tag 'BR2' is a duplicate in PIMS. Unable to add case with this tag." }, messages);
        DataTable display = (DataTable)TestHost.Get(form, "displayData");
        DataRow[] added = display.Select("Tag='AN7'");
        // The alternate tag AN7 adds three rows to the display table. The first points back at ANS
        // in Alt and is activated.
        Assert.Equal(3, added.Length);
        Assert.Equal("ANS", added[0]["Alt"]);
        Assert.True((bool)added[0]["Activate"]);
        TestHost.Click(form, "OK");
        // After the editor's OK, the pairing is written to the ALTTAGS table of the case, with AN7
        // as Tag and ANS as Text.
        Assert.Equal("ANS", CaseXml(node).SelectSingleNode("Cases/Case/Changes/Table[@Name='ALTTAGS']/Row[@Tag='AN7']/@Text").Value);
    }

    [Fact]
    public void ParametricEditorStepsTheParameterAcrossItsCases()
    {
        ScenarioNodeParametric node;
        XmlNodeList cases = TestHost.ParametricCases("Absolute", "100", "10", out node);
        // An Absolute start of 100 and a size of 10 over three steps give Max 100, 110 and 120.
        // The first step saves its solution under the value that the second step loads, and the
        // last step saves none.
        Assert.Equal(3, node.GetNumberOfCases());
        Assert.Equal(new[] { "100", "110", "120" }, RuleTests.Max(cases));
        Assert.Equal("2", ((XmlElement)cases[0]).GetAttribute("SaveSol"));
        Assert.Equal("2", ((XmlElement)cases[1]).GetAttribute("LoadSol"));
        Assert.Equal("", ((XmlElement)cases[2]).GetAttribute("SaveSol"));

        // A node below takes case IDs between the steps; each step still loads the one before.
        ScenarioGraph graph = (ScenarioGraph)TestHost.Get(node, "Graph");
        TestHost.Add(graph, new ScenarioNodeOverride(0, 200, 0, graph), node);
        cases = TestHost.Xml(graph.ConvertScenariosToCaseXML()).SelectNodes("Cases/Case[@NodeType='ParametricNode']");
        // The override below takes IDs between the steps, so each LoadSol is compared with the
        // previous step's actual ID rather than a fixed number.
        Assert.Equal(((XmlElement)cases[0]).GetAttribute("ID"), ((XmlElement)cases[1]).GetAttribute("LoadSol"));
        Assert.Equal(((XmlElement)cases[1]).GetAttribute("ID"), ((XmlElement)cases[2]).GetAttribute("LoadSol"));
    }

    [Fact]
    public void OverrideEditorChangesTheTableForTheNodesBelow()
    {
        ScenarioCaseNode caseNode;
        ScenarioGraph graph = TestHost.NewGraph(out caseNode);
        ScenarioNodeOverride node = TestHost.Add(graph, new ScenarioNodeOverride(0, 100, 0, graph), caseNode);
        ScenarioNodeSelection below = TestHost.Add(graph, new ScenarioNodeSelection(0, 200, 0, graph), node);
        // Edit opens the override form on SELL and sets URG's Price to 101.5.
        TestHost.Edit(new FormScenarioEditOverride(node), "SELL", d => TestHost.Activate(d, "URG", r => r["Price"] = 101.5));

        XmlNode urg = CaseXml(node).SelectSingleNode("Cases/Case/Changes/Table[@Name='SELL']/Row[@Tag='URG']");
        Assert.Equal("101.5", urg.Attributes["Price"].Value);
        // Values equal to the base are no change.
        Assert.Null(urg.Attributes["Min"]);
        // The node below reads SELL through its parent and sees 101.5 on URG's Period '*' row.
        Assert.Equal(101.5, below.GetData("SELL").Select("Tag='URG' AND Period='*'")[0]["Price"]);
        Assert.Equal(1, node.GetNumberOfCases());

        // A second parent that does not hold the table is passed over.
        graph.AddScenarioArc(TestHost.Add(graph, new ScenarioNodeSelection(200, 100, 0, graph), null), below);
        // IsChanged is set so that the next GetData on below builds SELL again, now with two
        // parents.
        below.IsChanged = true;
        DataTable sell = null;
        TestHost.WithDialogs(() => sell = below.GetData("SELL"));
        Assert.Equal(101.5, sell.Select("Tag='URG' AND Period='*'")[0]["Price"]);
    }

    [Fact]
    public void EvaluationEditorAppliesTheBoundToTheActiveRows()
    {
        ScenarioCaseNode caseNode;
        ScenarioGraph graph = TestHost.NewGraph(out caseNode);
        ScenarioNodeEvaluation node = TestHost.Add(graph, new ScenarioNodeEvaluation(0, 100, 0, graph), caseNode);
        FormScenarioEditEvaluation form = new FormScenarioEditEvaluation(node);
        // Two PROCLIM rows are activated and Apply Values gives both the Fix bound. RFMSEV is then
        // set to Min by hand, and FCCCNV is activated again for period 1.
        DataTable display = TestHost.Open(form, "PROCLIM");
        TestHost.Activate(display, "FCCCNV");
        TestHost.Activate(display, "RFMSEV");
        ((ComboBox)TestHost.Get(form, "comboBoxBound")).SelectedItem = "Fix";
        TestHost.Click(form, "Apply Values");
        display.Select("Tag='RFMSEV' AND Period='*'")[0]["Bound"] = "Min";
        // A row activated without a bound takes Min.
        TestHost.Activate(display, "FCCCNV", null, "1");
        TestHost.Click(form, "OK");

        // In the case XML, Fix writes the value to both Min and Max (80 for FCCCNV), while the Min
        // bound writes Min only (90 for RFMSEV). The period-1 row, activated without a bound, also
        // gets a Min.
        Assert.Equal("Fix", node.Bound);
        XmlNode table = CaseXml(node).SelectSingleNode("Cases/Case/Changes/Table[@Name='PROCLIM']");
        Assert.Equal("80", table.SelectSingleNode("Row[@Tag='FCCCNV']/@Min").Value);
        Assert.Equal("80", table.SelectSingleNode("Row[@Tag='FCCCNV']/@Max").Value);
        Assert.Equal("90", table.SelectSingleNode("Row[@Tag='RFMSEV']/@Min").Value);
        Assert.Null(table.SelectSingleNode("Row[@Tag='RFMSEV']/@Max"));
        Assert.NotNull(table.SelectSingleNode("Row[@Tag='FCCCNV'][@Period='1']/@Min"));
    }

    [Fact]
    public void ArcEditorCompletesAndChecksTheExecutionLogic()
    {
        ScenarioCaseNode caseNode;
        ScenarioGraph graph = TestHost.NewGraph(out caseNode);
        graph.CheckFormulaCall = TestHost.CheckFormula;
        ScenarioNodeSelection node = TestHost.Add(graph, new ScenarioNodeSelection(0, 100, 0, graph), caseNode);
        ScenarioArc arc = (ScenarioArc)graph.ScenarioArcs[0];
        FormArcEdit form = new FormArcEdit(arc);
        form.Show();
        // The arc runs from the case node to a selection node, and for this arc the selection-link
        // type is disabled.
        Assert.False(((RadioButton)TestHost.Get(form, "radioButtonArcTypeSelectionLink")).Enabled);
        ((CheckBox)TestHost.Get(form, "checkBoxLogic")).Checked = true;
        RichTextBox logic = (RichTextBox)TestHost.Get(form, "richTextBoxLogic");
        ListBox list = (ListBox)TestHost.Get(form, "listBoxAutoComplete");

        // KeyDown is called directly, so the text and caret are set by hand between calls. P opens
        // the list of GListBoxItem entries with Parent selected.
        TestHost.Call(form, "richTextBoxLogic_KeyDown", logic, new KeyEventArgs(Keys.P));
        Assert.True(list.Visible);
        Assert.IsType<GListBoxItem>(list.Items[0]);
        Assert.Equal("Parent", list.SelectedItem.ToString());
        logic.Text = "P";
        logic.SelectionStart = 1;
        TestHost.Call(form, "richTextBoxLogic_KeyDown", logic, new KeyEventArgs(Keys.Down));
        // Down moves from Parent to Penalties. Return replaces the typed "P" with it and hides the
        // list.
        TestHost.Call(form, "richTextBoxLogic_KeyDown", logic, new KeyEventArgs(Keys.Return));
        Assert.Equal("Penalties", logic.Text);
        Assert.False(list.Visible);

        // Escape ends the typed prefix; a completion keeps the text after the caret.
        logic.Text = " > 1";
        logic.SelectionStart = 0;
        TestHost.Call(form, "richTextBoxLogic_KeyDown", logic, new KeyEventArgs(Keys.O));
        // After Escape, the next P starts a fresh prefix. With the caret at 1 in "P > 1", Return
        // replaces only the "P".
        TestHost.Call(form, "richTextBoxLogic_KeyDown", logic, new KeyEventArgs(Keys.Escape));
        Assert.False(list.Visible);
        TestHost.Call(form, "richTextBoxLogic_KeyDown", logic, new KeyEventArgs(Keys.P));
        Assert.Equal("Parent", list.SelectedItem.ToString());
        logic.Text = "P > 1";
        logic.SelectionStart = 1;
        TestHost.Call(form, "richTextBoxLogic_KeyDown", logic, new KeyEventArgs(Keys.Return));
        Assert.Equal("Parent > 1", logic.Text);

        // A double-click on an item or a click in the text ends the prefix too.
        TestHost.Call(form, "richTextBoxLogic_KeyDown", logic, new KeyEventArgs(Keys.P));
        logic.Text = "P";
        logic.SelectionStart = 1;
        TestHost.Call(form, "listBoxAutoComplete_DoubleClick", list, System.EventArgs.Empty);
        Assert.Equal("Parent", logic.Text);
        TestHost.Call(form, "richTextBoxLogic_KeyDown", logic, new KeyEventArgs(Keys.P));
        Assert.Equal("Parent", list.SelectedItem.ToString());
        // A mouse-down in the text ends the prefix, so the next P again selects Parent.
        TestHost.Call(form, "richTextBoxLogic_MouseDown", logic, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
        TestHost.Call(form, "richTextBoxLogic_KeyDown", logic, new KeyEventArgs(Keys.P));
        Assert.Equal("Parent", list.SelectedItem.ToString());
        TestHost.Call(form, "richTextBoxLogic_KeyDown", logic, new KeyEventArgs(Keys.Escape));

        // After a colon nothing is highlighted; Up and Return then insert nothing.
        logic.Text = "Parent";
        logic.SelectionStart = 6;
        // OemSemicolon with Shift is the colon key. It shows the list with no item selected.
        TestHost.Call(form, "richTextBoxLogic_KeyDown", logic, new KeyEventArgs(Keys.OemSemicolon | Keys.Shift));
        Assert.True(list.Visible);
        TestHost.Call(form, "richTextBoxLogic_KeyDown", logic, new KeyEventArgs(Keys.Up));
        TestHost.Call(form, "richTextBoxLogic_KeyDown", logic, new KeyEventArgs(Keys.Return));
        Assert.Equal("Parent", logic.Text);
        Assert.False(list.Visible);

        logic.Text = "Penalties > (1";
        // Check passes the logic to graph.CheckFormulaCall, here TestHost.CheckFormula, and shows
        // its status. The open parenthesis gives "unbalanced", and the balanced formula gives "No
        // Errors Detected".
        TestHost.Click(form, "Check");
        Assert.Equal("unbalanced", ((TextBox)TestHost.Get(form, "textBoxStatus")).Text);
        logic.Text = "Penalties > 1";
        TestHost.Click(form, "Check");
        Assert.Equal("No Errors Detected", ((TextBox)TestHost.Get(form, "textBoxStatus")).Text);
        TestHost.Click(form, "OK");
        // OK stores the logic on the arc and turns UseExecutionLogic on.
        Assert.True(arc.UseExecutionLogic);
        Assert.Equal("Penalties > 1", arc.ExecutionLogic);
    }

    [Fact]
    public void ScenarioOptionsAreAppliedAndSavedWithTheFile()
    {
        ScenarioCaseNode caseNode;
        ScenarioGraph graph = TestHost.NewGraph(out caseNode);
        FormScenarioOptions form = new FormScenarioOptions(TestHost.GetData, graph);
        form.Show();
        ((CheckBox)TestHost.Get(form, "checkBoxAltTagAuto")).Checked = true;
        ((TextBox)TestHost.Get(form, "textBoxAltTagCharacter")).Text = "#";
        ((NumericUpDown)TestHost.Get(form, "numericUpDownAltTagPosition")).Value = 2;
        CheckedListBox qualities = (CheckedListBox)TestHost.Get(form, "checkedListBoxQualities");
        // The qualities list offers API and SUL from the model, and only SUL is checked.
        Assert.Equal(new object[] { "API", "SUL" }, new ArrayList(qualities.Items).ToArray());
        qualities.SetItemChecked(1, true);
        ((TextBox)TestHost.Get(form, "textBoxNotesTag")).Text = "<tag>";
        ((TextBox)TestHost.Get(form, "textBoxNotesPeriod")).Text = "<period>";
        ((TextBox)TestHost.Get(form, "textBoxNotesAlt")).Text = "<alt>";
        TextBox tolerance = (TextBox)TestHost.Get(form, "textBoxSELTolerance");
        tolerance.Text = "abc";
        TextBox caseID = (TextBox)TestHost.Get(form, "txtCaseID");
        caseID.Text = "1000";
        List<string> messages = new List<string>();
        // A tolerance of "abc" is refused with one message and nothing is applied, so
        // AltTagAutoCreate stays false. Once the tolerance is valid, the second click reports case
        // ID 1000 instead. Each click reports only one bad field, and the form stays open.
        TestHost.WithDialogs(() => TestHost.Click(form, "OK"), TestHost.Answer("OK", messages));
        Assert.False(SETSettings.Singleton.AltTagAutoCreate);
        tolerance.Text = "0.01";
        TestHost.WithDialogs(() => TestHost.Click(form, "OK"), TestHost.Answer("OK", messages));
        Assert.Equal(new[] { "abc: Error(s) encountered when validating data for SET.", "1000Invalid Case Id." }, messages);
        Assert.True(form.Visible);
        caseID.Text = "5";
        TestHost.Click(form, "OK");

        string file = TestHost.TempFile(".set");
        graph.SaveScenario(file, 800, 600);
        // TestHost.NewTool runs between saving and loading, so the asserted settings are those
        // read back from the .set file.
        TestHost.NewTool();
        int width, height;
        new ScenarioGraph(new FlickerFreePanel()).LoadScenario(file, out width, out height);
        SETSettings settings = SETSettings.Singleton;
        Assert.True(settings.AltTagAutoCreate);
        Assert.Equal("#", settings.AltTagCharacter);
        Assert.Equal(2, settings.AltTagPosition);
        Assert.Equal(new ArrayList { "SUL" }, settings.QualitiesDisplayDefault);
        // The ReplacmentText names are spelled as the settings class declares them.
        Assert.Equal(new[] { "<tag>", "<period>", "<alt>" }, new[] { settings.ReplacmentTextTag, settings.ReplacmentTextPeriod, settings.ReplacmentTextAlt });
        Assert.Equal(0.01, settings.SelFormulaTolerance);
        Assert.Equal(5, settings.CaseStartID);
    }
}
