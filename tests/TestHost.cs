using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Belnelia.SupplyChain.PIMS.PimsSET;
using Mono.Data.Sqlite;

/// <summary>
/// Test helper: answers the tool's events as the host does, from the sample data of
/// stubs/Host, reaches private members, and answers the dialogs that open during a call.
/// </summary>
static class TestHost
{
    public static string Folder = AppDomain.CurrentDomain.BaseDirectory;
    public static List<string[]> Sent = new List<string[]>();
    static string connectionString;
    static int nesting;

    public static void GetData(ref string table, int caseId, ref string xml)
    {
        XmlDocument model = new XmlDocument();
        model.Load(Path.Combine(Folder, "model.xml"));
        XmlNode node = model.SelectSingleNode("Model/Table[@Name='" + table + "']");
        xml = node == null ? "" : node.OuterXml;
    }

    public static void GetCases(ref string xml)
    {
        xml = File.ReadAllText(Path.Combine(Folder, "cases.xml"));
    }

    public static void SendData(ref string command, ref string data)
    {
        Sent.Add(new string[] { command, data });
    }

    public static void CheckFormula(ref string formula, ref string status)
    {
        if (formula.Split('(').Length != formula.Split(')').Length) status = "unbalanced";
    }

    public static string ConnectionString
    {
        get
        {
            if (connectionString == null)
            {
                string file = Path.Combine(Path.GetTempPath(), "pimsset-tests-" + Guid.NewGuid() + ".db");
                connectionString = "Data Source=" + file;
                using (SqliteConnection connection = new SqliteConnection(connectionString))
                {
                    connection.Open();
                    SqliteCommand create = connection.CreateCommand();
                    create.CommandText = File.ReadAllText(Path.Combine(Folder, "results.sql"));
                    create.ExecuteNonQuery();
                }
            }
            return connectionString;
        }
    }

    public static DataTable Query(string sql)
    {
        using (SqliteConnection connection = new SqliteConnection(ConnectionString))
        {
            connection.Open();
            DataTable table = new DataTable();
            table.Load(new SqliteCommand(sql, connection).ExecuteReader());
            return table;
        }
    }

    /// <summary>
    /// A new tool window as the host makes it: fresh settings, events subscribed, connection
    /// string and model type set, and connected as Launch connects it.
    /// </summary>
    public static FormScenarioGraph NewTool(string modelType = "")
    {
        typeof(SETSettings).GetField("singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Sent.Clear();
        FormScenarioGraph tool = new FormScenarioGraph();
        tool.GetData += GetData;
        tool.GetCases += GetCases;
        tool.SendData += SendData;
        tool.CheckFormula += CheckFormula;
        IScenario scenario = tool;
        scenario.ConnectionString = ConnectionString;
        scenario.ModelType = modelType;
        Call(tool, "Init");
        return tool;
    }

    public static ScenarioGraph Graph(FormScenarioGraph tool)
    {
        return (ScenarioGraph)Get(tool, "Graph");
    }

    static MemberInfo Member(Type type, string name)
    {
        for (; type != null; type = type.BaseType)
        {
            MemberInfo[] found = type.GetMember(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
            if (found.Length > 0) return found[0];
        }
        throw new MissingMemberException(name);
    }

    public static object Get(object o, string name)
    {
        MemberInfo member = Member(o.GetType(), name);
        return member is FieldInfo ? ((FieldInfo)member).GetValue(o) : ((PropertyInfo)member).GetValue(o, null);
    }

    public static void Set(object o, string name, object value)
    {
        MemberInfo member = Member(o.GetType(), name);
        if (member is FieldInfo) ((FieldInfo)member).SetValue(o, value);
        else ((PropertyInfo)member).SetValue(o, value, null);
    }

    public static object Call(object o, string name, params object[] args)
    {
        try
        {
            return ((MethodInfo)Member(o.GetType(), name)).Invoke(o, args);
        }
        catch (TargetInvocationException e)
        {
            throw e.InnerException;
        }
    }

    /// <summary>
    /// Runs the action; each form that opens meanwhile, the newest first, is handed once to the
    /// next step, which acts on it. A form beyond the steps is closed, and the call then fails
    /// with its text. Returns the number of steps taken.
    /// </summary>
    public static int WithDialogs(Action action, params Action<Form>[] steps)
    {
        // Only the innermost call answers, when a step calls WithDialogs itself.
        int level = ++nesting;
        List<Form> seen = new List<Form>();
        foreach (Form f in Application.OpenForms) seen.Add(f);
        List<string> unexpected = new List<string>();
        int done = 0;
        Timer timer = new Timer();
        timer.Interval = 100;
        timer.Tick += delegate
        {
            for (int i = Application.OpenForms.Count - 1; i >= 0 && level == nesting; i--)
            {
                Form form = Application.OpenForms[i];
                if (!seen.Contains(form) && form.Visible)
                {
                    // The step runs after the tick, so the timer goes on answering the dialogs
                    // that the step itself opens.
                    seen.Add(form);
                    Action<Form> step = done < steps.Length ? steps[done++] : f =>
                    {
                        unexpected.Add(f.GetType().Name == "MessageBoxForm" ? (string)Get(f, "msgbox_text") : f.Text);
                        f.Close();
                    };
                    form.BeginInvoke((MethodInvoker)delegate { step(form); });
                    break;
                }
            }
        };
        timer.Start();
        try
        {
            action();
        }
        finally
        {
            timer.Stop();
            timer.Dispose();
            nesting--;
        }
        if (unexpected.Count > 0) throw new InvalidOperationException("Unexpected dialog: " + string.Join(" / ", unexpected.ToArray()));
        return done;
    }

    /// <summary>
    /// Clicks the button of the form (or message box) whose caption is text.
    /// </summary>
    public static bool Click(Control parent, string text)
    {
        foreach (Control c in parent.Controls)
        {
            if (c is Button && c.Text.Replace("&", "") == text)
            {
                ((Button)c).PerformClick();
                return true;
            }
            if (Click(c, text)) return true;
        }
        return false;
    }

    /// <summary>
    /// A step that answers a message box with the button, keeping its text in messages.
    /// </summary>
    public static Action<Form> Answer(string button, List<string> messages = null)
    {
        return f =>
        {
            if (messages != null) messages.Add((string)Get(f, "msgbox_text"));
            Click(f, button);
        };
    }

    /// <summary>
    /// A step that types the path into a file dialog and presses its Save or Open button.
    /// </summary>
    public static Action<Form> ChooseFile(string path, string button)
    {
        return f =>
        {
            foreach (Control c in f.Controls)
            {
                if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown) c.Text = path;
            }
            Click(f, button);
        };
    }

    public static void ClickMenu(FormScenarioGraph tool, string item)
    {
        ((ToolStripMenuItem)Get(tool, item)).PerformClick();
    }

    public static void ClickToolBar(FormScenarioGraph tool, string button)
    {
        ToolBar toolBar = (ToolBar)Get(tool, "toolBar1");
        Call(tool, "toolBar1_ButtonClick", toolBar, new ToolBarButtonClickEventArgs((ToolBarButton)Get(tool, button)));
    }

    public static ScenarioCaseNode BaseCase(ScenarioGraph graph, int number)
    {
        ScenarioCaseNode node = new ScenarioCaseNode(300, 0, 0, graph);
        graph.AddScenarioCaseNode(node, number, "Base plan", GetData);
        return node;
    }

    public static T Add<T>(ScenarioGraph graph, T node, ScenarioNode parent) where T : ScenarioNode
    {
        graph.AddScenarioNode(node);
        if (parent != null) graph.AddScenarioArc(parent, node);
        return node;
    }

    /// <summary>
    /// Opens the node's editor, chooses the table, changes the shown rows and presses OK.
    /// </summary>
    public static void Edit(FormScenarioEdit form, string table, Action<DataTable> change)
    {
        change(Open(form, table));
        WithDialogs(() => Click(form, "OK"));
    }

    /// <summary>
    /// Opens the editor on the table and returns the rows it shows.
    /// </summary>
    public static DataTable Open(FormScenarioEdit form, string table)
    {
        form.Show();
        ((ComboBox)Get(form, "comboBoxTable")).SelectedItem = table;
        return (DataTable)Get(form, "displayData");
    }

    /// <summary>
    /// The graph of a new tool window, with the base case 1.
    /// </summary>
    public static ScenarioGraph NewGraph(out ScenarioCaseNode caseNode)
    {
        ScenarioGraph graph = Graph(NewTool());
        caseNode = BaseCase(graph, 1);
        return graph;
    }

    /// <summary>
    /// Activates the shown row of the tag in the period, and changes it.
    /// </summary>
    public static DataRow Activate(DataTable display, string tag, Action<DataRow> change = null, string period = "*")
    {
        DataRow row = display.Select("Tag='" + tag + "' AND Period='" + period + "'")[0];
        row["Activate"] = true;
        if (change != null) change(row);
        return row;
    }

    public static XmlDocument Xml(string xml)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        return doc;
    }

    public static string TempFile(string extension)
    {
        return Path.Combine(Path.GetTempPath(), "pimsset-" + Guid.NewGuid() + extension);
    }

    /// <summary>
    /// A mouse press (and release) on the graph panel at panel coordinates.
    /// </summary>
    public static void Press(FormScenarioGraph tool, double x, double y)
    {
        MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, (int)x, (int)y, 0);
        Call(tool, "ScenarioPanel_MouseDown", Get(tool, "ScenarioPanel"), e);
        Call(tool, "ScenarioPanel_MouseUp", Get(tool, "ScenarioPanel"), e);
    }

    public static void Key(FormScenarioGraph tool, Keys key)
    {
        Message m = Message.Create(IntPtr.Zero, 0x100, (IntPtr)(int)key, IntPtr.Zero);
        tool.PreProcessMessage(ref m);
    }

    public static string Status(FormScenarioGraph tool, int panel)
    {
        return ((StatusBar)Get(tool, "statusBar1")).Panels[panel].Text;
    }

    /// <summary>
    /// Lays the nodes out as drawing them does, so that their sizes are known.
    /// </summary>
    public static void Draw(ScenarioGraph graph)
    {
        using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(800, 600))
        using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
        {
            graph.DrawGraph(g);
        }
    }

    /// <summary>
    /// The cases of a parametric node below the base case that steps the crude unit's Max three
    /// times, as its editor sets it up with Apply Values, or else by moving the grid's current cell.
    /// </summary>
    public static XmlNodeList ParametricCases(string type, string start, string size, out ScenarioNodeParametric node, bool applyValues = true)
    {
        ScenarioCaseNode caseNode;
        ScenarioGraph graph = NewGraph(out caseNode);
        node = Add(graph, new ScenarioNodeParametric(0, 100, 0, graph), caseNode);
        SetUpParametric(node, "CAPS", "CCD1", type, start, size, applyValues);
        return Xml(graph.ConvertScenariosToCaseXML()).SelectNodes("Cases/Case[@NodeType='ParametricNode']");
    }

    /// <summary>
    /// Steps the Max of the table's row three times in the node's editor, and presses OK.
    /// </summary>
    public static void SetUpParametric(ScenarioNodeParametric node, string table, string tag, string type, string start, string size, bool applyValues = true)
    {
        FormScenarioEditParametric form = new FormScenarioEditParametric(node);
        DataTable display = Open(form, table);
        DataRow activated = Activate(display, tag);
        ((ComboBox)Get(form, "comboBoxParameter")).SelectedItem = "Max";
        ((ComboBox)Get(form, "comboBoxType")).SelectedItem = type;
        ((TextBox)Get(form, "textBoxStart")).Text = start;
        ((TextBox)Get(form, "textBoxStepSize")).Text = size;
        ((TextBox)Get(form, "textBoxSteps")).Text = "3";
        if (applyValues)
        {
            Click(form, "Apply Values");
        }
        else
        {
            DataGridView grid = (DataGridView)Get(form, "dataGrid1");
            int row = 0;
            while (display.DefaultView[row].Row != activated) row++;
            grid.CurrentCell = grid.Rows[row].Cells["Tag"];
        }
        WithDialogs(() => Click(form, "OK"));
    }
}
