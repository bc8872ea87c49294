using System.Collections;
using System.Data;
using System.Xml;

namespace Belnelia.SupplyChain.PIMS.PimsSET.Ex
{
	/// <summary>
	/// The two executions of a graph whose evaluation nodes feed executed nodes. Both take and
	/// return the case XML that ScenarioGraph.ConvertScenariosToCaseXML builds.
	/// </summary>
	public class CaseFileProcessor
	{
		/// <summary>
		/// First execution: the case XML without the evaluation cases and every case below one,
		/// since their values depend on solutions that do not exist yet.
		/// </summary>
		public static string Stage1(string CaseXML)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(CaseXML);
			XmlNodeList cases = doc.SelectNodes(Utilities.XMLElementCases + "/" + Utilities.XMLElementCase);
			ArrayList removedIDs = new ArrayList();
			foreach (XmlNode caseNode in cases)
			{
				if (Utilities.XmlGetAttribute(caseNode.Attributes[Utilities.XMLAttributeNodeType]) == Utilities.NodeTypeEvaluation)
				{
					removedIDs.Add(Utilities.XmlGetAttribute(caseNode.Attributes[Utilities.XMLAttributeID]));
				}
			}
			// Descendants follow their parents in the file, but the walk repeats until nothing is
			// added so the order does not matter.
			int count = -1;
			while (count != removedIDs.Count)
			{
				count = removedIDs.Count;
				foreach (XmlNode caseNode in cases)
				{
					string id = Utilities.XmlGetAttribute(caseNode.Attributes[Utilities.XMLAttributeID]);
					if (!removedIDs.Contains(id) && removedIDs.Contains(Utilities.XmlGetAttribute(caseNode.Attributes[Utilities.XMLAttributeParent])))
					{
						removedIDs.Add(id);
					}
				}
			}
			foreach (XmlNode caseNode in cases)
			{
				if (removedIDs.Contains(Utilities.XmlGetAttribute(caseNode.Attributes[Utilities.XMLAttributeID])))
				{
					caseNode.ParentNode.RemoveChild(caseNode);
				}
			}
			return doc.InnerXml;
		}

		/// <summary>
		/// Second execution: every non-key value of an evaluation case's rows takes the Activity of
		/// the parent case's solution row with the same Tag (and period, where the solution rows
		/// carry one). Rows without a solution row and all other cases stay as they are.
		/// </summary>
		public static string Stage2(string CaseXML, string ConnectionString)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(CaseXML);
			AspenPimsDataSource.OleDbDataObjectFactory factory = new AspenPimsDataSource.OleDbDataObjectFactory();
			IDbConnection connection = factory.CreateDbConnection(ConnectionString);
			PimsDataSrcFactory dataFactory = new PimsDataSrcFactory(factory, connection);
			connection.Open();
			try
			{
				foreach (XmlNode caseNode in doc.SelectNodes(Utilities.XMLElementCases + "/" + Utilities.XMLElementCase))
				{
					if (Utilities.XmlGetAttribute(caseNode.Attributes[Utilities.XMLAttributeNodeType]) != Utilities.NodeTypeEvaluation)
					{
						continue;
					}
					int parentID = System.Convert.ToInt32(Utilities.XmlGetAttribute(caseNode.Attributes[Utilities.XMLAttributeParent]));
					foreach (XmlNode tableNode in caseNode.SelectNodes(Utilities.XMLElementChanges + "/" + Utilities.XMLElementTable))
					{
						string pimsTable = Utilities.XmlGetAttribute(tableNode.Attributes[Utilities.XMLAttributeName]);
						PimsDataSrc dataSrc = dataFactory.CreateDataSrc(pimsTable);
						if (dataSrc == null)
						{
							continue;
						}
						dataSrc.LoadData(parentID, FormScenarioGraph.CurrentModelType);
						DataTable solution = dataSrc.GetDataTable();
						ArrayList keys = Utilities.GetPrimaryKeys(pimsTable);
						foreach (XmlNode rowNode in tableNode.SelectNodes(Utilities.XMLElementRow))
						{
							DataRow solutionRow = FindSolutionRow(solution, rowNode);
							if (solutionRow == null)
							{
								continue;
							}
							foreach (XmlAttribute attribute in rowNode.Attributes)
							{
								if (!keys.Contains(attribute.Name))
								{
									attribute.Value = solutionRow[Utilities.ColumnActivity].ToString();
								}
							}
						}
					}
				}
			}
			finally
			{
				connection.Close();
			}
			return doc.InnerXml;
		}

		private static DataRow FindSolutionRow(DataTable Solution, XmlNode RowNode)
		{
			string tag = Utilities.XmlGetAttribute(RowNode.Attributes[Utilities.ColumnTag]);
			string period = Utilities.XmlGetAttribute(RowNode.Attributes[Utilities.ColumnPeriod]);
			foreach (DataRow row in Solution.Rows)
			{
				if (row[Utilities.ColumnTag].ToString() == tag
					&& (!Solution.Columns.Contains("PeriodID") || row["PeriodID"].ToString() == period))
				{
					return row;
				}
			}
			return null;
		}
	}
}
