using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Resources;
using System.Reflection;
using System.Threading;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	/// <summary>
	/// A scenario node representing a model case.
	/// </summary>
	public class ScenarioCaseNode: ScenarioNode
	{
		private int				m_CaseNumber;
		private string			m_CaseDescription;
		private DataSet			m_CaseDataSet;				// won't be used in XML Configuration
		private GetDataCallback	GetDataCall;
        private static ResourceManager rm;

		public ScenarioCaseNode(double PositionX, double PositionY, double PositionZ, ScenarioGraph ParentGraph)
			: base(PositionX, PositionY, PositionZ, ParentGraph)
		{
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

            // Create a resource manager to load state strings
            rm = new ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", System.Reflection.Assembly.GetExecutingAssembly());


			// The cache starts empty. Tables are fetched one at a time on demand and kept here
			// until RemoveData or SetValues clears them.
			m_CaseDataSet = new DataSet();

			NodeBrush = new SolidBrush(Utilities.CaseNodeColor);
			NodePen = new Pen(Utilities.CaseNodeColor);
			IsChanged = true;
		}

		/// <summary>
		/// Retrieves or sets the case number of the node
		/// </summary>
		public int CaseNumber
		{
			get
			{
				return m_CaseNumber;
			}
			set
			{
				m_CaseNumber = value;
				IsChanged = true;
			}
		}

		/// <summary>
		/// Retrieves or sets the case description of the node
		/// </summary>
		public string CaseDescription
		{
			get
			{
				return m_CaseDescription;
			}
			set
			{
				m_CaseDescription = value;
				IsChanged = true;
			}
		}

		/// <summary>
		/// Retrieves the title of the case node
		/// </summary>
		public override string Title
		{
			get
			{
                return rm.GetString("BaseCase");
			}
		}

		/// <summary>
		/// Retrieves the case node contents
		/// </summary>
		protected override string Contents
		{
			get
			{
                string ret = String.Format(rm.GetString("CaseNodeContents"), m_CaseNumber.ToString(), m_CaseDescription);
				// Case number -1 marks the base model and replaces the formatted case text.
				if (m_CaseNumber == -1)
				{
					ret = rm.GetString("BaseModel");
				}
				return ret;
			}
		}

		public GetDataCallback GetDataHandler
		{
			set
			{
				GetDataCall = value;
			}
		}

		/// <summary>
		/// Sets the values expressed in the case node
		/// </summary>
		/// <param name="CaseNum">the case number associated with the node</param>
		/// <param name="CaseDescrip">the case description associated with the node</param>
		public void SetValues(int CaseNum, string CaseDescrip)
		{
			m_CaseNumber = CaseNum;
			m_CaseDescription = CaseDescrip;
			m_CaseDataSet = new DataSet();			// clearing in case it is needed
			IsChanged = true;
			// Both the cache and children's data are dropped, because cached tables belong to the
			// previous case number.
			RemoveData(true);
		}

		/// <summary>
		/// Brings up a dialog for editing the details of the case node
		/// </summary>
		public override void ShowDetail()
		{
			return;
		}

		/// <summary>
		/// Retrieves a datatable for the case.
		/// </summary>
		/// <param name="PimsTable">the name of the PIMS table to retrieve</param>
		/// <returns>the requested table as a datatable</returns>
		public DataTable GetTableData(string PimsTable)
		{
			if (m_CaseDataSet.Tables.Contains(PimsTable))
				return m_CaseDataSet.Tables[PimsTable];
			else
			{
				string Data = "";
				// GetDataCall must have been set through GetDataHandler beforehand. The table name
				// is passed by ref, so the table is cached under whatever name the callback leaves
				// there.
				GetDataCall(ref PimsTable,CaseNumber,ref Data);
				DataTable NewTable = Utilities.XmlParseData(PimsTable,Data);
				m_CaseDataSet.Tables.Add(NewTable);				
				return NewTable;				
			}
		}
        
		public override DataTable GetData(string PimsTable)
		{
			if (m_CaseDataSet.Tables.Contains(PimsTable))
				return m_CaseDataSet.Tables[PimsTable];
			else
			{
				DataTable NewTable = new DataTable();
				NewTable.CaseSensitive = true;
				try
				{
					string Data = "";
					GetDataCall(ref PimsTable,CaseNumber,ref Data);		
					
					// An empty reply is not cached, so the next call asks again. The caller still
					// receives an empty, case-sensitive table.
					if (Data != "")
					{
						NewTable = Utilities.XmlParseData(PimsTable,Data);
						// Extra database columns are joined in before caching, so the cached table
						// already contains them.
						AddBaseCaseData(PimsTable, ref NewTable);
						m_CaseDataSet.Tables.Add(NewTable);				
					}
					else
					{
                        String sMessage = String.Format(rm.GetString("DataForPimsTableXNotLoaded"), PimsTable);
						MessageBox.Show(sMessage);
					}
				}
				catch(Exception GetDataException)
				{
					// Failures are reported to the user and not rethrown. An empty table is
					// returned, and a table filled before the failure may be returned uncached.
					MessageBox.Show(GetDataException.Message);
				}
				return NewTable;				
			}
		}

		private void AddBaseCaseData(string PimsTable, ref DataTable dt)
		{
            //Reload dataset with data from database (has specail columns that aren't in XML results)
            PimsDataSrcFactory dataFactory = new PimsDataSrcFactory(
                FormScenarioGraph.DbDataObjectFactory,
                FormScenarioGraph.DatabaseConnection);

            // Without an open connection the table stays as parsed from XML.
            if (OpenDatabaseConnection())
            {
                try
                {
                    PimsDataSrc pimsData = dataFactory.CreateDataSrc(PimsTable);
                    if (pimsData != null)
                    {
                        pimsData.LoadData(this.CaseNumber, FormScenarioGraph.CurrentModelType);
                        pimsData.JoinDataTable(PimsTable, ref dt);
                    }

                }
                catch
                { }
                finally
                {
                    CloseDatabaseConnection();
                }
            }            
		}

        private bool OpenDatabaseConnection()
        {
            try
            {
                // Opening a connection that is already open throws here, and that makes this
                // method return false.
                FormScenarioGraph.DatabaseConnection.Open();
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }
        private void CloseDatabaseConnection()
        {
            try
            {
                if (FormScenarioGraph.DatabaseConnection != null &&
                    FormScenarioGraph.DatabaseConnection.State != System.Data.ConnectionState.Closed)
                {
                    FormScenarioGraph.DatabaseConnection.Close();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(rm.GetString("ERROR") + " " + e.ToString());
            }

        }
		/// <summary>
		/// generates all nodes that expand from this node in xml format
		/// </summary>
		/// <param name="ParentID">the parent node</param>
		/// <param name="ParentXmlElement">the parent element of all nodes to be created</param>
		/// <param name="XmlDoc">the document with which to create xml elements</param>
		public override int GenerateCaseXMLNode(int ParentID, XmlElement ParentXmlElement, XmlDocument XmlDoc)
		{				
			// The case takes the current case ID from the shared settings, and that ID is also
			// returned to the caller.
			int CaseID = SETSettings.Singleton.CurrentCaseID;
			XmlElement XmlCaseElement = XmlDoc.CreateElement(Utilities.XMLElementCase);
			XmlCaseElement.SetAttribute(Utilities.XMLAttributeNodeType,Utilities.NodeTypeCase);
			XmlCaseElement.SetAttribute(Utilities.XMLAttributeID,CaseID.ToString());
			XmlCaseElement.SetAttribute(Utilities.XMLAttributeDescription,this.Title);
			XmlCaseElement.SetAttribute(Utilities.XMLAttributeModelParent, this.CaseNumber.ToString());
			XmlCaseElement.SetAttribute(Utilities.XMLAttributeGenerate, this.Generate?Utilities.BoolTrue:Utilities.BoolFalse);
			ParentXmlElement.AppendChild(XmlCaseElement);									// append the node to the doc
			foreach (ScenarioArc arc in GetArcsOut)
			{
				ScenarioNode node = arc.EndNode;
				// Every child gets this node's NodeID as its parent and the generated CaseID as
				// its ParentID. Children are written as siblings under the same parent element,
				// not nested inside this case element.
				node.ParentNodeID = this.NodeID;
				node.GenerateCaseXMLNode(CaseID, ParentXmlElement, XmlDoc);
			}
			return CaseID;
		}


		/// <summary>
		/// Saves the node to an XML document
		/// </summary>
		/// <param name="ParentElement">the element that the node is a child of</param>
		/// <param name="XmlDoc">the document with which to create xml nodes</param>
		/// <returns>the root element of the saved data</returns>
		public override XmlElement SaveXML(XmlElement ParentElement, XmlDocument XmlDoc)
		{
			XmlElement CaseElement = base.SaveXML(ParentElement, XmlDoc);
			CaseElement.SetAttribute(Utilities.XMLAttributeNodeType, Utilities.NodeTypeCase);
			XmlElement CaseNumElement = XmlDoc.CreateElement(Utilities.XMLElementCaseNumber);
			CaseNumElement.SetAttribute(Utilities.XMLAttributeValue,this.m_CaseNumber.ToString());
			XmlElement CaseDescrip = XmlDoc.CreateElement(Utilities.XMLElementCaseDescription);
			// A null description is written as an empty value.
			CaseDescrip.SetAttribute(Utilities.XMLAttributeValue, this.m_CaseDescription + "");

			CaseElement.AppendChild(CaseNumElement);
			CaseElement.AppendChild(CaseDescrip);

			return CaseElement;
		}

		/// <summary>
		/// This method converts a case node from XML back to normal data
		/// </summary>
		/// <param name="ScenarioNode">the xml node holding the saved case node</param>
		protected override void RefreshScenarioNodeFromXML(XmlNode ScenarioNode)
		{
			base.RefreshScenarioNodeFromXML(ScenarioNode);

			try
			{
				XmlNode CaseNumberNode = ScenarioNode.SelectSingleNode(Utilities.XMLElementCaseNumber);
				string Num = Utilities.XmlGetAttribute(CaseNumberNode.Attributes[Utilities.XMLAttributeValue]);
				// A missing or empty value loads as -1, the base model.
				this.CaseNumber = -1;
				if (Num != "")
				{
					this.CaseNumber = System.Convert.ToInt32(Num);
				}

				XmlNode CaseDescripNode = ScenarioNode.SelectSingleNode(Utilities.XMLElementCaseDescription);
				CaseDescription = Utilities.XmlGetAttribute(CaseDescripNode.Attributes[Utilities.XMLAttributeValue]);
				
			}
			catch (Exception e)
			{
				// Any read failure is only shown to the user. The fields keep whatever was
				// assigned before the failure.
				MessageBox.Show(e.Message);
			}
			return;
		}
		
		/// <summary>
		/// This method removes the cached data of the node
		/// </summary>
		protected override void RemoveData(bool ChildrenToo)
		{
			// Cached tables are cleared before the base class handles any children.
			m_CaseDataSet.Tables.Clear();
			base.RemoveData(ChildrenToo);
		}

		/// <summary>
		/// Retrieves the scenario node type of the node
		/// </summary>
		/// <returns>the case node type</returns>
		public override string GetScenarioNodeType()
		{
			return Utilities.NodeTypeCase;
		}

	}
}
