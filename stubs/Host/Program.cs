// Host stand-in: does the planning program's part in loading the tool. It creates
// FormScenarioGraph, subscribes its four events, sets the connection string and model type, and
// calls Launch or Execute through IScenario; a run whose XML needs multiple executions is
// followed by the second execution. Model tables, the case list and the results database come
// from model.xml, cases.xml and results.sql beside it.
using System;
using System.IO;
using System.Xml;
using Belnelia.SupplyChain.PIMS.PimsSET;
using Mono.Data.Sqlite;

class Program
{
    static string folder = AppDomain.CurrentDomain.BaseDirectory;
    static string connectionString;
    static string runXml;

    [STAThread]
    static int Main(string[] args)
    {
        string modelType = "";
        string database = Path.Combine(folder, "results.db");
        int i = 0;
        for (; i < args.Length && args[i].StartsWith("--"); i += 2)
        {
            if (i + 1 >= args.Length) return Usage();
            if (args[i] == "--model") modelType = args[i + 1];
            else if (args[i] == "--db") database = Path.GetFullPath(args[i + 1]);
            else return Usage();
        }
        if (i >= args.Length) return Usage();
        string command = args[i];
        string setFile = i + 1 < args.Length ? Path.GetFullPath(args[i + 1]) : "";
        if (command != "launch" && !(command == "execute" && setFile != "")) return Usage();

        connectionString = "Data Source=" + database;
        if (!File.Exists(database))
        {
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                SqliteCommand create = connection.CreateCommand();
                create.CommandText = File.ReadAllText(Path.Combine(folder, "results.sql"));
                create.ExecuteNonQuery();
            }
        }

        FormScenarioGraph form = new FormScenarioGraph();
        IScenario tool = form;
        form.GetData += GetData;
        form.GetCases += GetCases;
        form.SendData += SendData;
        form.CheckFormula += CheckFormula;
        tool.ConnectionString = connectionString;
        tool.ModelType = modelType;

        if (command == "launch")
        {
            tool.Launch(setFile);
            Console.WriteLine("RunPims: " + tool.RunPims());
            Console.WriteLine("NeedMultipleExecutions: " + tool.NeedMultipleExecutions);
        }
        else
        {
            tool.Execute(setFile);
        }

        // The second execution of a graph with evaluation nodes, once the first has been run.
        if (runXml != null)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(runXml);
            XmlElement cases = doc.DocumentElement;
            if (cases.GetAttribute("NeedMultipleExecutions") == "True")
            {
                runXml = null;
                tool.GenerateEvaluationNodeCaseXML(cases.GetAttribute("FileName"), connectionString);
            }
        }
        return 0;
    }

    static int Usage()
    {
        Console.Error.WriteLine("usage: Host.exe [--model MPIMS|PPIMS|XPIMS] [--db results.db] launch [file.set] | execute file.set");
        return 2;
    }

    static void GetData(ref string PimsTable, int CaseID, ref string DataXML)
    {
        XmlDocument model = new XmlDocument();
        model.Load(Path.Combine(folder, "model.xml"));
        DataXML = "";
        foreach (XmlElement table in model.DocumentElement.SelectNodes("Table"))
        {
            if (table.GetAttribute("Name") == PimsTable)
            {
                DataXML = table.OuterXml;
            }
        }
    }

    static void GetCases(ref string CaseXML)
    {
        CaseXML = File.ReadAllText(Path.Combine(folder, "cases.xml"));
    }

    static void SendData(ref string Command, ref string Data)
    {
        Console.WriteLine("SendData " + Command);
        Console.WriteLine(Data);
        if (Command == "Run")
        {
            runXml = Data;
        }
    }

    static void CheckFormula(ref string LogicExp, ref string Status)
    {
        int depth = 0;
        foreach (char c in LogicExp)
        {
            if (c == '(') depth++;
            if (c == ')' && --depth < 0) break;
        }
        if (depth != 0)
        {
            Status = "The parentheses of the formula do not balance.";
        }
    }
}
