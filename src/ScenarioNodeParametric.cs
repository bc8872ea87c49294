/*
 * Defines a scenario-graph node that repeats its table edits over a run of steps. Each step moves
 * one parameter by a fixed amount. Its properties (parameter, type, start, step size and step
 * count) are edited through a dialog and persisted by SaveXML and RefreshScenarioNodeFromXML.
 * CalculateParametricDataForRow turns those settings into per-row Start, End, Size and Cases
 * values in DeltaData. GenerateCaseXMLNode then emits one case element per step, pulling in rows
 * from nodes joined by parametric links through AddParametricLinkData. Steps is kept equal along
 * parametric links: setting it here pushes it down the links, and binding to a parametric parent
 * copies it up.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Data;
namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	public class ScenarioNodeParametric : ScenarioNode
	{
		private string m_Parameter = null;
		private string m_Type = null;
		private double m_StartValue = 0.0D;
		private double m_StepSize = 0.0D;
		private int m_Steps = 0;
		/// <summary>
		/// Shared by every instance and rebuilt by each constructor; Contents uses it for the
		/// column headings of its summary.
		/// </summary>
		private static ResourceManager rm = null;

		#region ScenarioNodeParametric.Constructors
		/// <summary>
		/// class constructor that takes the position and parent to initialize instance
		/// </summary>
		/// <param name="PositionX"></param>
		/// <param name="PositionY"></param>
		/// <param name="PositionZ"></param>
		/// <param name="ParentGraph"></param>
		public ScenarioNodeParametric(double PositionX, double PositionY, double PositionZ, ScenarioGraph ParentGraph) : base(PositionX, PositionY, PositionZ, ParentGraph)
		{
            // Set the current thread's UI culture back to original.
            Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Both constructors run the same setup, so a change to one generally needs the same
            // change in the other.
            rm = new ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", Assembly.GetExecutingAssembly());
            NodeBrush = new SolidBrush(Utilities.ParametricNodeColor);
            NodePen = new Pen(Utilities.ParametricNodeColor);
			// A new node starts out marked as changed.
			IsChanged = true;
		}

		/// <summary>
		/// default constructor
		/// </summary>
		public ScenarioNodeParametric() : base()
		{
            // Set the current thread's UI culture back to original.
            Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            rm = new ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", Assembly.GetExecutingAssembly());
            NodeBrush = new SolidBrush(Utilities.ParametricNodeColor);
            NodePen = new Pen(Utilities.ParametricNodeColor);
			IsChanged = true;
		}
		#endregion

		#region ScenarioNodeParametric.Title
		/// <summary>
		/// read-only public property that returns the title of node
		/// </summary>
		public override string Title
		{
			get
			{
                // The title is built by appending ": table" and then ": parameter", each only when
                // non-empty. A node with table T and parameter P reads "Parametric: T: P", using
                // the localized prefix.
                string titleString = Strings.Parametric;
				if ((PimsTable != null) && 
					(PimsTable.Length > 0))
				{
					titleString = titleString + ": " + PimsTable;
				}
				if ((this.m_Parameter != null) && 
					(this.m_Parameter.Length > 0))
				{
					titleString = titleString + ": " + this.m_Parameter;
				}
				return titleString;
			}
		}
		#endregion

		#region ScenarioNodeParametric.Contents
		protected override string Contents
		{
			get
			{
				// The getter returns a tab-separated summary of the active delta rows. As a side
				// effect it recomputes each matched row's Start, End, Size and Cases from the
				// current settings, so reading it changes DeltaData.
				if (DeltaData.Rows.Count <= 0)
				{
                    return Utilities.NoChanges;
				}
				ArrayList TagArray = new ArrayList();
				ArrayList StartArray = new ArrayList();
				ArrayList EndArray = new ArrayList();
				ArrayList SizeArray = new ArrayList();
				DataTable data = null;
                if (BaseData.Tables[PimsTable] != null)
                {
                    // The base table is expanded against the PERIODS data so that it has rows
                    // keyed by Tag and Period, which the delta rows are matched against below.
                    data = Utilities.ExpandData(BaseData.Tables[PimsTable], GetData("PERIODS", false));
                }
				foreach (DataRow scenarioRow in DeltaData.Rows)
				{
                    if (scenarioRow["Activate"] != DBNull.Value)
					{
                        // Only rows whose Activate flag is set are recalculated and listed. A null
                        // flag counts as inactive.
                        if ((bool)scenarioRow["Activate"])
						{
                            if (data != null)
                            {
                                foreach (DataRow dataRow in data.Rows)
                                {
                                    if (dataRow["Tag"].ToString() == scenarioRow["Tag"].ToString() &&
                                        dataRow["Period"].ToString() == scenarioRow["Period"].ToString())
                                    {
                                        // DataRow is a reference type, so the values written by
                                        // CalculateParametricDataForRow land in the DeltaData row
                                        // itself. Only the first base row matching on both Tag and
                                        // Period is used.
                                        DataRow deltaRow = scenarioRow;
                                        CalculateParametricDataForRow(dataRow, ref deltaRow);
                                        break;
                                    }
                                }
                            }
							// Active rows are listed even when no base row matched. In that case
							// they show whatever Start, End and Size they already held.
							TagArray.Add(scenarioRow["Tag"]);
							StartArray.Add(scenarioRow["Start"]);
							EndArray.Add(scenarioRow["End"]);
							SizeArray.Add(scenarioRow["Size"]);
						}
					}
			    }
				// The four lists grow together, so this is true exactly when no row was active.
				if ((StartArray.Count <= 0) &&
					(EndArray.Count <= 0) &&
					(SizeArray.Count <= 0))
				{
                    return Utilities.NoChanges;
				}
                string result = rm.GetString("Tag") + "\t" +
							 rm.GetString("Start") + "\t" + 
							 rm.GetString("End") + "\t" + 
							 rm.GetString("Step") + "\n\n";
				for (int i = 0; i < TagArray.Count; i++)
				{
					// Output is capped at DisplayLines rows. With a cap of 5 and 8 active rows,
					// rows 0 to 4 are shown, followed by the "more" marker line.
					if (i >= SETSettings.Singleton.DisplayLines)
					{
						result = result + Utilities.MoreInfo + "\n";
						break;
					}
					string tagString = TagArray[i].ToString();
					string startString = StartArray[i].ToString();
					string endString = EndArray[i].ToString();
					string sizeString = SizeArray[i].ToString();
					result = result + tagString + "\t" + startString + "\t" + endString + "\t" + sizeString + "\n";
				}
				result = result.Substring(0, result.Length - 1); // remove the last linefeed
				return result;
			}
		}
		#endregion

		#region ScenarioNodeParametric.Parameter
		public string Parameter
		{
			get 
			{
				return this.m_Parameter;
			}
			set 
			{
				this.m_Parameter = value;
				// Each setter flags the node as changed, which covers both edits and values loaded
				// from XML.
				IsChanged = true;
			}
		}
		#endregion
		
		#region ScenarioNodeParametric.Type
		public string Type
		{
			get
			{
				return this.m_Type;
			}
			set
			{
				this.m_Type = value;
				IsChanged = true;
			}
		}
		#endregion

		#region ScenarioNodeParametric.StartValue
		public double StartValue
		{
			get 
			{
				return this.m_StartValue;
			}
			set 
			{
				this.m_StartValue = value;
				IsChanged = true;
			}
		}
		#endregion

		#region ScenarioNodeParametric.StepSize
		public double StepSize
		{
			get 
			{
				return this.m_StepSize;
			}
			set 
			{
				this.m_StepSize = value;
				IsChanged = true;
			}
		}
		#endregion

		#region ScenarioNodeParametric.Steps
		public int Steps
		{
			get 
			{
				return this.m_Steps;
			}
			set
			{
				this.m_Steps = value;
				IsChanged = true;
				// Writing Steps on each parametric-link child runs that child's own setter. The
				// value therefore carries on down every chain of parametric links.
				foreach (ScenarioArc arc in GetArcsOut)
				{
					if (arc.ArcType == ScenarioArcType.ParametricLink)
					{
						((ScenarioNodeParametric)arc.EndNode).Steps = value;
						arc.EndNode.IsChanged = true;
					}
				}
			}
		}
		#endregion

		#region ScenarioNodeParametric.ShowDetail
		public override void ShowDetail()
		{
			// Once the modal edit dialog closes, the owning panel is repainted so a new title or
			// colour shows.
			FormScenarioEditParametric dialog = new FormScenarioEditParametric(this);
			dialog.ShowDialog();
			dialog.Dispose();
            Graph.panelParent.Invalidate();
		}
		#endregion

		#region ScenarioNodeParametric.GetDataFromNode
		private DataTable GetDataFromNode(string PimsTable)
		{
			// Returns a new empty table and ignores its argument.
			return new DataTable();
		}
		#endregion

		#region ScenarioNodeParametric.GenerateCaseXMLNode
		/// <summary>
		/// Writes one case element per step under ParentXmlElement and returns the ID of the last
		/// case written. With Steps at 0 nothing is written and 0 is returned.
		/// </summary>
		public override int GenerateCaseXMLNode(int ParentID, 
			XmlElement ParentXmlElement,
			XmlDocument XmlDoc)
		{
			int ID = 0;
			ArrayList IDArray = new ArrayList();
			ArrayList XmlElementArray = new ArrayList();
			for (int i = 0; i < Steps; i++)
			{
				// Every step reads its ID from the shared case counter. Children generated later
				// in the same iteration also take IDs from it, so step IDs need not be
				// consecutive; this is why they are kept in IDArray.
				ID = SETSettings.Singleton.CurrentCaseID;
				XmlElement element = XmlDoc.CreateElement(Utilities.XMLElementCase);
				element.SetAttribute(Utilities.XMLAttributeNodeType, Utilities.NodeTypeParametric);
				element.SetAttribute(Utilities.XMLAttributeID, ID.ToString());
				element.SetAttribute(Utilities.XMLAttributeDescription, (
					string.IsNullOrEmpty(UserTitle) ? Title : UserTitle + ": " + Title));
				element.SetAttribute(Utilities.XMLAttributeParent, ParentID.ToString());
				element.SetAttribute(Utilities.XMLAttributeGenerate, 
					this.Generate ? Utilities.BoolTrue : Utilities.BoolFalse);
				// Each case but the last saves its solution under its own ID, and each case but
				// the first loads from the previous step's ID. This chains the steps so that each
				// case starts from the previous solution, even when child cases take IDs between
				// the steps.
				if (i < (Steps - 1))
				{
					element.SetAttribute(Utilities.XMLAttributeSaveSol, ID.ToString());
				}
				if (i > 0)
				{
					element.SetAttribute(Utilities.XMLAttributeLoadSol, IDArray[i - 1].ToString());
				}

				XmlElement changes = XmlDoc.CreateElement(Utilities.XMLElementChanges);
				XmlElement tableElement = XmlDoc.CreateElement(Utilities.XMLElementTable);
				tableElement.SetAttribute(Utilities.XMLAttributeName, PimsTable);
				ArrayList UNUSEDDATALIST = new ArrayList();
				ArrayList TagList = new ArrayList();
				foreach (DataRow drow in DeltaData.Rows)
				{
					// An Activate value that is null cannot be cast to bool, so every delta row is
					// expected to carry a flag here.
					if ((bool)drow["Activate"])
					{
						if (!TagList.Contains(drow["Tag"]))
						{
							TagList.Add(drow["Tag"]);
						}
                        // For BLNSPEC update a row
                        ArrayList keys = Utilities.GetPrimaryKeys(PimsTable);
                        XmlElement row = XmlDoc.CreateElement(Utilities.XMLElementRow);
                        foreach ( string key in keys )
                        {
                            string useKey = key;
                            // In BLNSPEC the Tag key is written as a Component attribute. The
                            // value is still read from the row's Tag column.
                            if ( (PimsTable == "BLNSPEC") && (key == "Tag") )
                            {
                                useKey = "Component";
                            }
                            row.SetAttribute(useKey, drow[key].ToString());
                        }
						string currentParameter = Parameter;
						// For the Fix parameter the fallback base value is read from the Max
						// column. The new value is still written under the Parameter name itself.
						if (Parameter == Utilities.ParametricParameterFix)
						{
							currentParameter = Utilities.ParametricParameterMax;
						}
						double oldValue = 0;
						if (drow["Start"] != DBNull.Value)
						{
							oldValue = Convert.ToDouble(drow["Start"]);
						}
                        else if (drow[currentParameter] != DBNull.Value)
                        {
                            oldValue = Convert.ToDouble(drow[currentParameter]);
                        }
						double size = 0;
						if (drow["Size"] != DBNull.Value)
						{
							size = Convert.ToDouble(drow["Size"]);
						}
						// The value is Start plus Size times the step index. With Start 10 and
						// Size 2, steps 0, 1, 2 and 3 write 10, 12, 14 and 16. With no Start, the
						// row's current parameter value is the base.
						double newValue = oldValue + size * i;
						row.SetAttribute(Parameter, newValue.ToString());
						tableElement.AppendChild(row);
					}
				}
				// Nodes joined by a parametric link add their rows for the same step index into
				// this case's changes. Their steps therefore advance in lockstep with this node's.
				foreach (ScenarioArc arc in GetArcsOut)
				{
					if (arc.ArcType == ScenarioArcType.ParametricLink)
					{
						if (arc.EndNode is ScenarioNodeParametric)
						{
							((ScenarioNodeParametric)arc.EndNode).AddParametricLinkData(XmlDoc, changes, i);
						}
					}
				}
				XmlElement notetable = XmlDoc.CreateElement(Utilities.XMLElementTable);
				notetable.SetAttribute(Utilities.XMLAttributeName, "SETTINGS");
				int j = 0;
				// At most MaxNotes notes become SETTINGS rows tagged with the NOTE element name
				// plus a 1-based counter. Each note text is cut to 24 characters.
				foreach (string note in Notes)
				{
					j++;
					if (j > Utilities.MaxNotes) 
					{
						break;
					}
                    // Perform text replacmenet
                    string notetext = note;
                    // Placeholders for tag, period and alternative are filled from the first delta
                    // row only. Without an Alt column the alternative placeholder is removed.
                    if (DeltaData.Rows.Count > 0)
                    {
                        notetext = note.Replace(SETSettings.Singleton.ReplacmentTextTag, DeltaData.Rows[0]["Tag"].ToString());
                        notetext = notetext.Replace(SETSettings.Singleton.ReplacmentTextPeriod, DeltaData.Rows[0]["Period"].ToString());
                        if (DeltaData.Columns.Contains("Alt"))
                        {
                            notetext = notetext.Replace(SETSettings.Singleton.ReplacmentTextAlt, DeltaData.Rows[0]["Alt"].ToString());
                        }
                        else
                        {
                            notetext = notetext.Replace(SETSettings.Singleton.ReplacmentTextAlt, "");
                        }
                    }
					XmlElement noterow = XmlDoc.CreateElement(Utilities.XMLElementRow);
					noterow.SetAttribute("Tag", Utilities.XMLElementNOTE+j.ToString());
					string notetrunc = notetext;
					if (notetext.Length > 24)
					{
						notetrunc = notetext.Substring(0, 24);
					}
					noterow.SetAttribute("Text", notetrunc);
					notetable.AppendChild(noterow);
				}
				// This continues the same counter, so extra rows share the MaxNotes budget with
				// the notes.
				foreach (String s in UNUSEDDATALIST)
				{
					j++;
					if (j > Utilities.MaxNotes) 
					{
						break;
					}
					XmlElement noterow = XmlDoc.CreateElement(Utilities.XMLElementRow);
					noterow.SetAttribute("Tag", Utilities.XMLElementNOTE+j.ToString());
					string notetrunc = s;
					if (notetrunc.Length > 24)
					{
						notetrunc = notetrunc.Substring(0, 24);
					}
					noterow.SetAttribute("Text", notetrunc);
					notetable.AppendChild(noterow);
				}
				changes.AppendChild(tableElement);
				// The SETTINGS table is added only when it has at least one row. The parameter
				// table is always added, even if it is empty.
				if (notetable.ChildNodes.Count > 0)
				{
					changes.AppendChild(notetable);
				}
				element.AppendChild(changes);
                GenerateSelXMLNode(element, XmlDoc);
				ParentXmlElement.AppendChild(element);
				IDArray.Add(ID);
				XmlElementArray.Add(element);
				// Ordinary child nodes are generated once per step, each time with this step's ID
				// as their parent. Parametric links are handled above and selection links
				// elsewhere, so both are skipped here.
				foreach (ScenarioArc arc in GetArcsOut)
				{
					if (arc.ArcType != ScenarioArcType.ParametricLink &&
                        arc.ArcType != ScenarioArcType.SelectionLink)
					{
						ScenarioNode scenarioNode = arc.EndNode;
						scenarioNode.ParentNodeID = NodeID;
						scenarioNode.GenerateCaseXMLNode(ID, ParentXmlElement, XmlDoc);
					}
				}
			}
            // Only for Parametric cases
            foreach (XmlElement _element in XmlElementArray)
            {
                int _id = Convert.ToInt32(
                    _element.Attributes[Utilities.XMLAttributeID].Value);
                XmlElement siblingsList = XmlDoc.CreateElement(Utilities.XMLElementSiblings);
                foreach (int _parentID in IDArray)
                {
                    if (_parentID != _id)
                    {
                        XmlElement sibling = XmlDoc.CreateElement(Utilities.XMLElementSibling);
                        sibling.SetAttribute(Utilities.XMLAttributeID, _parentID.ToString());
                        siblingsList.AppendChild(sibling);
                    }
                }
                _element.PrependChild(siblingsList);
            }
			return ID;
		}
		#endregion

		#region ScenarioNodeParametric.SaveXML
		public override XmlElement SaveXML(XmlElement ParentElement, XmlDocument XmlDoc)
		{
			XmlElement element = base.SaveXML(ParentElement, XmlDoc);
			// Base data is written first, then the node type is overridden and five value elements
			// are appended. A null Parameter or Type is stored as an empty string. Numbers use the
			// current culture's ToString.
			element.SetAttribute(Utilities.XMLAttributeNodeType, Utilities.NodeTypeParametric);
			XmlElement parameter = XmlDoc.CreateElement(Utilities.XMLElementParameter);
			parameter.SetAttribute(Utilities.XMLAttributeValue, (Parameter == null ? "": Parameter));
			XmlElement parameterType = XmlDoc.CreateElement(Utilities.XMLElementParameterType);
			parameterType.SetAttribute(Utilities.XMLAttributeValue, (Type == null ? "": Type));
			XmlElement parameterStart = XmlDoc.CreateElement(Utilities.XMLElementParameterStart);
			parameterStart.SetAttribute(Utilities.XMLAttributeValue, StartValue.ToString());
			XmlElement parameterSize = XmlDoc.CreateElement(Utilities.XMLElementParameterSize);
			parameterSize.SetAttribute(Utilities.XMLAttributeValue, StepSize.ToString());
			XmlElement parameterSteps = XmlDoc.CreateElement(Utilities.XMLElementParameterSteps);
			parameterSteps.SetAttribute(Utilities.XMLAttributeValue, Steps.ToString());
			element.AppendChild(parameter);
			element.AppendChild(parameterType);
			element.AppendChild(parameterStart);
			element.AppendChild(parameterSize);
			element.AppendChild(parameterSteps);
			return element;
		}
		#endregion		

        #region ScenarioNodeParametric.AddExtraColumns
        /// <summary>
        /// Adds the working columns that CalculateParametricDataForRow fills. Factor defaults to
        /// 1.0 and each Modified flag defaults to false.
        /// </summary>
        protected override void AddExtraColumns()
        {
            base.AddExtraColumns();
            DataColumn factor = new DataColumn("Factor", typeof(Double));
            factor.DefaultValue = 1.0;
            DeltaData.Columns.Add(factor);
            DataColumn start = new DataColumn("Start", typeof(Double));
            DeltaData.Columns.Add(start);
            DataColumn end = new DataColumn("End", typeof(Double));
            DeltaData.Columns.Add(end);
            DataColumn size = new DataColumn("Size", typeof(Double));
            DeltaData.Columns.Add(size);
            DataColumn cases = new DataColumn("Cases", typeof(int));
            DeltaData.Columns.Add(cases);
            DataColumn factorModified = new DataColumn("FactorModified", typeof(Boolean));
            factorModified.DefaultValue = false;
            DeltaData.Columns.Add(factorModified);
            DataColumn startModified = new DataColumn("StartModified", typeof(Boolean));
            startModified.DefaultValue = false;
            DeltaData.Columns.Add(startModified);
            DataColumn endModified = new DataColumn("EndModified", typeof(Boolean));
            endModified.DefaultValue = false;
            DeltaData.Columns.Add(endModified);
            DataColumn sizeModified = new DataColumn("SizeModified", typeof(Boolean));
            sizeModified.DefaultValue = false;
            DeltaData.Columns.Add(sizeModified);
            DataColumn casesModified = new DataColumn("CasesModified", typeof(Boolean));
            casesModified.DefaultValue = false;
            DeltaData.Columns.Add(casesModified);
        }
        #endregion

        #region ScenarioNodeParametric.RefreshScenarioNodeFromXML
        /// <summary>
        /// Each setting is optional in the XML and keeps its current value when absent. Values go
        /// through the property setters, so the node is marked changed and Steps spreads along
        /// parametric links. The numbers are parsed with the current culture.
        /// </summary>
        protected override void RefreshScenarioNodeFromXML(XmlNode ScenarioNode)
        {
            base.RefreshScenarioNodeFromXML(ScenarioNode);
            XmlNode parameterNode = ScenarioNode.SelectSingleNode(Utilities.XMLElementParameter);
            if (parameterNode != null)
            {
                Parameter = Utilities.XmlGetAttribute(parameterNode.Attributes[Utilities.XMLAttributeValue]);
            }
            XmlNode typeNode = ScenarioNode.SelectSingleNode(Utilities.XMLElementParameterType);
            if (typeNode != null)
            {
                Type = Utilities.XmlGetAttribute(typeNode.Attributes[Utilities.XMLAttributeValue]);
            }
            XmlNode startNode = ScenarioNode.SelectSingleNode(Utilities.XMLElementParameterStart);
            if (startNode != null)
            {
                StartValue = Convert.ToDouble(Utilities.XmlGetAttribute(startNode.Attributes[Utilities.XMLAttributeValue]));
            }
            XmlNode sizeNode = ScenarioNode.SelectSingleNode(Utilities.XMLElementParameterSize);
            if (sizeNode != null)
            {
                StepSize = Convert.ToDouble(Utilities.XmlGetAttribute(sizeNode.Attributes[Utilities.XMLAttributeValue]));
            }
            XmlNode stepsNode = ScenarioNode.SelectSingleNode(Utilities.XMLElementParameterSteps);
            if (stepsNode != null)
            {
                Steps = Convert.ToInt32(Utilities.XmlGetAttribute(stepsNode.Attributes[Utilities.XMLAttributeValue]));
            }
        }
        #endregion

		#region ScenarioNodeParametric.CalculateParametricDataForRow
		/// <summary>
		/// Fills the delta row's Start, End, Size and Cases from the node settings. It picks the
		/// formula by Type, and any other Type leaves the row untouched. Any exception is shown in
		/// a message box and not rethrown.
		/// </summary>
		public void CalculateParametricDataForRow(DataRow baseRow, ref DataRow deltaRow)
		{
			try
			{
				double FixVal = 0.0;
				double StartVal = this.StartValue;
				double EndVal = 0.0;
				double StepVal = this.StepSize;
				int Cases = this.Steps;
				if (Type == Utilities.ParametricTypeAbsolute)
				{
					// In absolute mode the settings are used as given. With StartValue 10,
					// StepSize 2 and Steps 4, End = 10 + 2*3 = 16.
					EndVal = StartVal + (StepVal * (Cases-1));
					deltaRow["Start"] = StartVal;
					deltaRow["End"] = EndVal;
					deltaRow["Size"] = StepVal;
					deltaRow["Cases"] = Cases;
				}
				else if (Type == Utilities.ParametricTypePercent)
				{
					string choice = Parameter;
					if (Parameter == Utilities.ParametricParameterFix)
					{
						choice = Utilities.ParametricParameterMax;
					}
					if (baseRow[choice] != DBNull.Value)
					{
						FixVal = (double)baseRow[choice];
					}
					// In percent mode the start and step scale the base row's value. With base 50,
					// StartValue 1.1, StepSize 0.1 and Steps 3, Start = 55, Size = 5 and End = 65.
					// A null base value gives all zeros.
					double dStart = FixVal * StartVal;
					double dStep = FixVal * StepVal;
					EndVal = dStart + (dStep * (Cases-1));
					deltaRow["Start"] = dStart;
					deltaRow["End"] = EndVal;
					deltaRow["Size"] = dStep;
					deltaRow["Cases"] = Cases;
				}
				else if (Type == Utilities.ParametricTypeDelta)
				{
					string choice = Parameter;
					if (Parameter == Utilities.ParametricParameterFix)
					{
						choice = Utilities.ParametricParameterMax;
					}
					if (baseRow[choice] != DBNull.Value)
					{
						FixVal = (double)baseRow[choice];
					}
					double factor = 1.0;
					if (baseRow.Table.Columns.Contains("Factor") && 
						baseRow["Factor", DataRowVersion.Current] != DBNull.Value)
					{
						// The Factor column, when the base row's table has one and it is not null,
						// scales both the offset and the step. Otherwise the factor stays at 1.0.
						factor = (double)baseRow["Factor", DataRowVersion.Current];
					}
					// In delta mode the start offset is added to the base value. With base 50,
					// StartValue 5, StepSize 2, factor 1 and Steps 3, Start = 55, Size = 2 and End
					// = 59.
					double dStart = FixVal + (StartVal * factor);
					EndVal = dStart + (StepVal * factor * (Cases-1));
					deltaRow["Start"] = dStart;
					deltaRow["End"] = EndVal;
					deltaRow["Size"] = StepVal*factor;
					deltaRow["Cases"] = Cases;
				}
			}
			catch (Exception ex)
			{
                MessageBox.Show(ex.Message);
			}
		}
		#endregion

		#region ScenarioNodeParametric.BindToParentScenario
		public override void  BindToParentScenario(ScenarioArc KeyArc)
		{
			// A node bound to a parent scenario keeps only that incoming arc. The others are
			// gathered first and removed afterwards, so the arc collection is not changed while it
			// is being enumerated.
			base.BindToParentScenario(KeyArc);
			// Delete other arcs if they exist
			ArrayList DeleteArcs = new ArrayList();
			foreach (ScenarioArc arc in GetArcsIn)
			{
				if (arc != KeyArc)
				{
					DeleteArcs.Add(arc);
				}
			}
			foreach (ScenarioArc arc in DeleteArcs)
			{
				Graph.RemoveScenarioArc(arc);
			}
			// Set up table for this node
			PimsTable = KeyArc.StartNode.PimsTable;
		}
		#endregion

        #region ScenarioNodeParametric.GenerateCaseXMLNodeSelectionLink
        /// <summary>
        /// Works like GenerateCaseXMLNode, but only for delta rows whose Tag equals SelectionTag.
        /// It writes no save or load chaining, and it does no placeholder replacement in notes.
        /// </summary>
        public int GenerateCaseXMLNodeSelectionLink(int ParentID,
            XmlElement ParentXmlElement,
            XmlDocument XmlDoc,
            string SelectionTag)
        {
            int ID = 0;
            ArrayList IDArray = new ArrayList();
            ArrayList XmlElementArray = new ArrayList();
            for (int i = 0; i < Steps; i++)
            {
                ID = SETSettings.Singleton.CurrentCaseID;
                XmlElement element = XmlDoc.CreateElement(Utilities.XMLElementCase);
                element.SetAttribute(Utilities.XMLAttributeNodeType, Utilities.NodeTypeParametric);
                element.SetAttribute(Utilities.XMLAttributeID, ID.ToString());
                element.SetAttribute(Utilities.XMLAttributeDescription, (
                    string.IsNullOrEmpty(UserTitle) ? Title : UserTitle + ": " + Title));
                element.SetAttribute(Utilities.XMLAttributeParent, ParentID.ToString());
                element.SetAttribute(Utilities.XMLAttributeGenerate,
                    this.Generate ? Utilities.BoolTrue : Utilities.BoolFalse);

                XmlElement changes = XmlDoc.CreateElement(Utilities.XMLElementChanges);
                XmlElement tableElement = XmlDoc.CreateElement(Utilities.XMLElementTable);
                tableElement.SetAttribute(Utilities.XMLAttributeName, PimsTable);
                ArrayList TagList = new ArrayList();
                foreach (DataRow drow in DeltaData.Rows)
                {
                    if ((bool)drow["Activate"] && (drow["Tag"].ToString() == SelectionTag))
                    {
                        ArrayList keys = Utilities.GetPrimaryKeys(PimsTable);
                        XmlElement row = XmlDoc.CreateElement(Utilities.XMLElementRow);
                        foreach (string key in keys)
                        {
                            string useKey = key;
                            if ((PimsTable == "BLNSPEC") && (key == "Tag"))
                            {
                                useKey = "Component";
                            }
                            row.SetAttribute(useKey, drow[key].ToString());
                        }
                        string currentParameter = Parameter;
                        if (Parameter == Utilities.ParametricParameterFix)
                        {
                            currentParameter = Utilities.ParametricParameterMax;
                        }
                        double oldValue;
                        if (drow[currentParameter] == DBNull.Value)
                        {
                            oldValue = 0;
                        }
                        else
                        {
                            oldValue = Convert.ToDouble(drow[currentParameter]);
                        }
                        if (Type == Utilities.ParametricTypeAbsolute)
                        {
                            // In absolute mode the value comes from the row's stored Start and
                            // Size. With Start 10, Size 2 and step 3 it is 16.
                            double startValue = drow["Start"] == DBNull.Value ?
                                0 : Convert.ToDouble(drow["Start"]);
                            double sizeValue = drow["Size"] == DBNull.Value ?
                                0 : Convert.ToDouble(drow["Size"]);
                            oldValue = startValue + (sizeValue * i);
                        }
                        else if (Type == Utilities.ParametricTypePercent)
                        {
                            double startValue = drow["Start"] == DBNull.Value ?
                                0 : Convert.ToDouble(drow["Start"]);
                            // In percent mode Start holds the base already scaled by StartValue,
                            // so the step scales the base value itself.
                            oldValue = oldValue * (StartValue + (StepSize * i));
                        }
                        else if (Type == Utilities.ParametricTypeDelta)
                        {
                            double startValue = drow["Start"] == DBNull.Value ?
                                0 : Convert.ToDouble(drow["Start"]);
                            double sizeValue = drow["Size"] == DBNull.Value ?
                                0 : Convert.ToDouble(drow["Size"]);
                            oldValue = startValue + (sizeValue * i);
                        }
                        row.SetAttribute(Parameter, oldValue.ToString());
                        tableElement.AppendChild(row);
                    }
                }

                XmlElement notetable = XmlDoc.CreateElement(Utilities.XMLElementTable);
                notetable.SetAttribute(Utilities.XMLAttributeName, "SETTINGS");
                int j = 0;
                foreach (string note in Notes)
                {
                    j++;
                    if (j > Utilities.MaxNotes)
                    {
                        break;
                    }
                    XmlElement noterow = XmlDoc.CreateElement(Utilities.XMLElementRow);
                    noterow.SetAttribute("Tag", Utilities.XMLElementNOTE + j.ToString());
                    string notetrunc = note;
                    if (note.Length > 24)
                    {
                        notetrunc = note.Substring(0, 24);
                    }
                    noterow.SetAttribute("Text", notetrunc);
                    notetable.AppendChild(noterow);
                }
                foreach (String s in TagList)
                {
                    j++;
                    if (j > Utilities.MaxNotes)
                    {
                        break;
                    }
                    XmlElement noterow = XmlDoc.CreateElement(Utilities.XMLElementRow);
                    noterow.SetAttribute("Tag", Utilities.XMLElementNOTE + j.ToString());
                    string notetrunc = s;
                    if (notetrunc.Length > 24)
                    {
                        notetrunc = notetrunc.Substring(0, 24);
                    }
                    noterow.SetAttribute("Text", notetrunc);
                    notetable.AppendChild(noterow);
                }
                changes.AppendChild(tableElement);
                if (notetable.ChildNodes.Count > 0)
                {
                    changes.AppendChild(notetable);
                }
                element.AppendChild(changes);
                GenerateSelXMLNode(element, XmlDoc);
                // A step that matched no rows is left out of the output and out of the siblings
                // lists.
                if (tableElement.ChildNodes.Count > 0)
                {
                    ParentXmlElement.AppendChild(element);
                    IDArray.Add(ID);
                    XmlElementArray.Add(element);
                }
                foreach (ScenarioArc arc in GetArcsOut)
                {
                    ScenarioNode scenarioNode = arc.EndNode;
                    scenarioNode.ParentNodeID = NodeID;
                    // Every outgoing arc is followed here, whatever its type. When this step wrote
                    // no case, children attach to ParentID instead of to the skipped ID.
                    if (tableElement.ChildNodes.Count > 0)
                    {
                        scenarioNode.GenerateCaseXMLNode(ID, ParentXmlElement, XmlDoc);
                    }
                    else
                    {
                        scenarioNode.GenerateCaseXMLNode(ParentID, ParentXmlElement, XmlDoc);
                    }
                }
            }
            // Only for Parametric cases
            foreach (XmlElement _element in XmlElementArray)
            {
                int _id = Convert.ToInt32(
                    _element.Attributes[Utilities.XMLAttributeID].Value);
                XmlElement siblingsList = XmlDoc.CreateElement(Utilities.XMLElementSiblings);
                foreach (int _parentID in IDArray)
                {
                    if (_parentID != _id)
                    {
                        XmlElement sibling = XmlDoc.CreateElement(Utilities.XMLElementSibling);
                        sibling.SetAttribute(Utilities.XMLAttributeID, _parentID.ToString());
                        siblingsList.AppendChild(sibling);
                    }
                }
                _element.PrependChild(siblingsList);
            }
            return ID;
        }
        #endregion

		#region ScenarioNodeParametric.BindToParentParametric
		public override void  BindToParentParametric(ScenarioArc KeyArc)
		{
			base.BindToParentParametric(KeyArc);
			// Delete other arcs if they exist
			ArrayList DeleteArcs = new ArrayList();
			foreach (ScenarioArc arc in GetArcsIn)
			{
				if (arc != KeyArc)
				{
					DeleteArcs.Add(arc);
				}
			}
			foreach (ScenarioArc arc in DeleteArcs)
			{
				Graph.RemoveScenarioArc(arc);
			}
			// Copy steps from parent
			Steps = ((ScenarioNodeParametric)KeyArc.StartNode).Steps;
		}
		#endregion

		#region ScenarioNodeParametric.AddParametricLinkData
		/// <summary>
		/// Writes this node's active rows for the given step into a table under ChangesElement,
		/// then does the same through its own parametric links. Linked nodes' tables are appended
		/// first, and a table with no rows is not appended at all.
		/// </summary>
		public void AddParametricLinkData(XmlDocument XmlDoc, 
			XmlElement ChangesElement,
			int StepNumber)
		{
			XmlElement tableElement = XmlDoc.CreateElement(Utilities.XMLElementTable);
			tableElement.SetAttribute(Utilities.XMLAttributeName, PimsTable);
			foreach (DataRow drow in DeltaData.Rows)
			{
				if ((bool)drow["Activate"])
				{
                    // For BLNSPEC update a row
                    ArrayList keys = Utilities.GetPrimaryKeys(PimsTable);
                    XmlElement row = XmlDoc.CreateElement(Utilities.XMLElementRow);
                    foreach (string key in keys)
                    {
                        string useKey = key;
                        if ((PimsTable == "BLNSPEC") && (key == "Tag"))
                        {
                            useKey = "Component";
                        }
                        row.SetAttribute(useKey, drow[key].ToString());
                    }
					string currentParameter = Parameter;
					if (Parameter == Utilities.ParametricParameterFix)
					{
						currentParameter = Utilities.ParametricParameterMax;
					}
						double oldValue;
                    // The current parameter value is kept unchanged when Type matches none of the
                    // three modes.
                    if (drow[currentParameter] == DBNull.Value)
					{
						oldValue = 0;
					}
					else
					{
						oldValue = Convert.ToDouble(drow[currentParameter]);
					}
					if (Type == Utilities.ParametricTypeAbsolute)
					{
						double startValue = drow["Start"] == DBNull.Value ? 
							0 : Convert.ToDouble(drow["Start"]);
						double sizeValue = drow["Size"] == DBNull.Value ? 
							0 : Convert.ToDouble(drow["Size"]);
						// This uses the same formula as the owning node's steps, Start + Size *
						// StepNumber. Because it reads from the rows,
						// CalculateParametricDataForRow must have filled them first.
						oldValue = startValue + (sizeValue * StepNumber);
					}
					else if (Type == Utilities.ParametricTypePercent)
					{
						double startValue = drow["Start"] == DBNull.Value ? 
							0 : Convert.ToDouble(drow["Start"]);
						// Start already holds the base scaled by StartValue, so the step scales
						// the base value itself.
						oldValue = oldValue * (StartValue + (StepSize * StepNumber));
					}
					else if (Type == Utilities.ParametricTypeDelta)
					{
						double startValue = drow["Start"] == DBNull.Value ? 
							0 : Convert.ToDouble(drow["Start"]);
						double sizeValue = drow["Size"] == DBNull.Value ? 
							0 : Convert.ToDouble(drow["Size"]);
						oldValue = startValue + (sizeValue * StepNumber);
					}
					row.SetAttribute(Parameter, oldValue.ToString());
					tableElement.AppendChild(row);
				}
			}
			foreach (ScenarioArc arc in GetArcsOut)
			{
				if (arc.ArcType == ScenarioArcType.ParametricLink)
				{
					if (arc.EndNode is ScenarioNodeParametric)
					{
						((ScenarioNodeParametric)arc.EndNode).AddParametricLinkData(
                            XmlDoc, ChangesElement, StepNumber);
					}
				}
			}
			if (tableElement.ChildNodes.Count > 0)
			{
				ChangesElement.AppendChild(tableElement);
			}
		}
		#endregion

        #region ScenarioNodeParametric.GetNumberOfCases
        /// <summary>
        /// Counts cases as the sum from all incoming non-parametric parents, multiplied by Steps.
        /// Parents giving 3 and 2 cases with Steps 4 make 20. A node with only parametric-link
        /// inputs reports 0.
        /// </summary>
        public override int GetNumberOfCases()
        {
            int cases = 0;
            foreach (ScenarioArc arc in GetArcsIn)
            {
                if (arc.ArcType != ScenarioArcType.ParametricLink)
                {
                    cases += arc.StartNode.GetNumberOfCases();
                }
            }
            cases *= Steps;
            return cases;
        }
        #endregion

        #region ScenarioNodeParametric.GetScenarioNodeType
        public override string GetScenarioNodeType()
        {
            return Utilities.NodeTypeParametric;
        }
        #endregion

		#region ScenarioNodeParametric.CopyFormData
		public override object CopyFormData()
		{
			// The base copy is cast to this type. The five settings are then copied through their
			// setters, which also marks the copy as changed.
			ScenarioNodeParametric retVal = (ScenarioNodeParametric)base.CopyFormData();
			retVal.Parameter = this.Parameter;
			retVal.Type = this.Type;
			retVal.StartValue = this.StartValue;
			retVal.StepSize = this.StepSize;
			retVal.Steps = this.Steps;
			return retVal;
		}
		#endregion

		#region ScenarioNodeParametric.UpdateFormData
		public override void UpdateFormData(ref ScenarioNode refNode)
		{
            // If no changes made just exit
            if (refNode == null)
            {
                return;
            }
			base.UpdateFormData(ref refNode);
			this.Parameter = ((ScenarioNodeParametric)refNode).Parameter;
			this.Type = ((ScenarioNodeParametric)refNode).Type;
			this.StartValue = ((ScenarioNodeParametric)refNode).StartValue;
			this.StepSize = ((ScenarioNodeParametric)refNode).StepSize;
			this.Steps = ((ScenarioNodeParametric)refNode).Steps;
		}
		#endregion
	}
}
