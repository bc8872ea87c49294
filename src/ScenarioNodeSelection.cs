/*
 * Represents a selection node in the scenario graph, whose delta rows carry tag, period, min, max,
 * cost or price, an activate flag and an alt tag. Contents fills unmodified min, max and value
 * cells from the base table and lists the active rows for display. GenerateCaseXMLNode writes one
 * case per distinct active tag, holding alt tag, changed table and note rows, then calls each
 * descendant through the outgoing arcs with the new case as parent, and finally gives every case
 * it wrote a list of its sibling cases. GetNumberOfCases multiplies the parents' case counts by
 * the number of distinct active tags. The remaining members save and reload the Min, Max and
 * CPValue strings and copy them between nodes for the edit form.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;

namespace  Belnelia.SupplyChain.PIMS.PimsSET
{
	public class ScenarioNodeSelection: ScenarioNode
	{
		private string m_Min;
		private string m_Max;
        private string m_CPValue;

        /// <summary>
        /// Static, so every construction replaces the one manager shared by all selection nodes.
        /// </summary>
        private static System.Resources.ResourceManager rm;

		/// <summary>
		/// Nodes start with the selection colour for brush and pen, and marked changed.
		/// </summary>
		public ScenarioNodeSelection(double PositionX, double PositionY, double PositionZ, ScenarioGraph ParentGraph) : base(PositionX, PositionY, PositionZ, ParentGraph)
		{
			System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
			rm = new System.Resources.ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", System.Reflection.Assembly.GetExecutingAssembly());
			NodeBrush = new SolidBrush(Utilities.SelectionNodeColor);
			NodePen = new Pen(Utilities.SelectionNodeColor);
			IsChanged = true;
		}
		/// <summary>
		/// Same setup as the positioned constructor, without passing a position or graph to the
		/// base.
		/// </summary>
		public ScenarioNodeSelection()
		{
			System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
			rm = new System.Resources.ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", System.Reflection.Assembly.GetExecutingAssembly());
			NodeBrush = new SolidBrush(Utilities.SelectionNodeColor);
			NodePen = new Pen(Utilities.SelectionNodeColor);
			IsChanged = true;
		}
		public override string Title
		{
			get
			{
				// Reads "Selection" alone, or "Selection: " followed by the table name when one is
				// set.
				string s = Strings.Selection;
				if (PimsTable != null && PimsTable.Length > 0) {
					s = s + ": " + PimsTable;
				}
				return s;
			}
		}
		protected override string Contents
		{
         
            get
			{
                // An empty delta table shows the shared no-changes text.
                if (DeltaData.Rows.Count <= 0)
                {
                    return Utilities.NoChanges;
                }
                // The value column is Price for the SELL table and Cost for every other table.
                string value = "Cost";
                if (PimsTable == "SELL") {
					value = "Price";
				}
				ArrayList tags = new ArrayList();
				ArrayList mins = new ArrayList();
				ArrayList maxs = new ArrayList();
				ArrayList values = new ArrayList();
				foreach (DataRow delete in DeltaData.Rows) {
					// Rows with an empty or false Activate cell are neither shown nor filled in.
					if ((delete["Activate"] != DBNull.Value) && ((bool) delete["Activate"])) {
						if (BaseData.Tables[PimsTable] != null) {
							// Set up missing original values to the base case data row
							foreach (DataRow r in BaseData.Tables[PimsTable].Rows) {
								if ((r["Tag"].ToString() == delete["Tag"].ToString()) && (r["Period"].ToString() == delete["Period"].ToString())) {
									// Only cells the user has not marked as modified are
									// overwritten from the base row, and these writes land in the
									// delta rows themselves, so reading Contents changes
									// DeltaData.
									if ((bool) delete["MinModified"] == false) {
										delete["Min"] = r["Min"];
									}
									if ((bool) delete["MaxModified"] == false) {
										delete["Max"] = r["Max"];
									}
									// A modified value column keeps the delta's own value;
									// otherwise it is copied from the base row. Either way, the
									// search stops at the first base row with the same tag and
									// period.
									if ((bool) delete[Utilities.GetModifiedColumn(value)]) {
										break;
									}
									delete[value] = r[value];
									break;
								}
							}
						}
						// Add values for display
						tags.Add(delete["Tag"]);
						mins.Add(delete["Min"]);
						maxs.Add(delete["Max"]);
						values.Add(delete[value]);
					}
				}
				// The four lists grow together, so this is true exactly when no row was active.
				if ((mins.Count <= 0) && (maxs.Count <= 0) && (values.Count <= 0)) {
					return Utilities.NoChanges;
				}
				// The header takes Tag, Min and Max from the string resources, but prints the
				// value column name as is.
				string s = rm.GetString("Tag") + "\t" + rm.GetString("Min")+ "\t" + rm.GetString("Max") + "\t" + value + "\n\n";
				for (int i = 0; i < tags.Count; i++) {
					// Only DisplayLines rows are printed; with a limit of 3 and five tags, rows 0
					// to 2 are listed, then the more-info line, and the loop stops.
					if (i >= SETSettings.Singleton.DisplayLines) {
						s = s + Utilities.MoreInfo + "\n";
						break;
					}
					string tag = tags[i].ToString();
					string min = mins[i].ToString();
					string max = maxs[i].ToString();
					string val = values[i].ToString();
					s = s + tag + "\t" + min + "\t" + max + "\t" + val + "\n";
				}
				// Drops the final newline; with no listing loop run, it trims the second newline
				// of the header.
				s = s.Substring(0, s.Length - 1);
				return s;
			
           }
		}
		public override void ShowDetail()
		{
			// The edit form is modal; once it closes it is disposed, and the panel is invalidated
			// so the node redraws with any edits.
			FormScenarioEditSelection formNode = new FormScenarioEditSelection(this);
			formNode.ShowDialog();
			formNode.Dispose();
			Graph.panelParent.Invalidate();
		}
		public string Min
		{
			get
			{
				return m_Min;
			}
			set
			{
				// Each setter marks the node changed, unlike the direct field copies in
				// CopyFormData and UpdateFormData.
				m_Min = value;
				IsChanged = true;
			}
		}
		public string Max
		{
			get
			{
				return m_Max;
			}
			set
			{
				m_Max = value;
				IsChanged = true;
			}
		}

        public string CPValue
        {
            get
            {
                return m_CPValue;
            }
            set
            {
                m_CPValue = value;
                IsChanged = true;
            }
        }
        public override int GenerateCaseXMLNode(int ParentID, XmlElement ParentXmlElement, XmlDocument XmlDoc)
		{
			// Holds the last case ID issued, which is returned; it stays 0 when no row is active.
			int potentialCaseID = 0;
			ArrayList siblings = new ArrayList();
			ArrayList nodes = new ArrayList();
			ArrayList tags = new ArrayList();
			string strFilter = "";
			// An empty filter and sort return every row of the delta table.
			DataRow[] rows = DeltaData.Select("", strFilter);
			foreach (DataRow row in rows) {
				if ((bool) row["Activate"]) {
					string tag = row["Tag"].ToString();
					// Only one case per tag for a selection node
					if (!tags.Contains(tag)) {
						// Reading the counter advances it, and descendants called below also take
						// IDs, so the cases for consecutive tags need not have consecutive IDs.
						potentialCaseID = SETSettings.Singleton.CurrentCaseID;
						XmlElement caseElement = XmlDoc.CreateElement(Utilities.XMLElementCase);
						caseElement.SetAttribute(Utilities.XMLAttributeNodeType, Utilities.NodeTypeSelection);
						caseElement.SetAttribute(Utilities.XMLAttributeID, potentialCaseID.ToString());
						// The description is the title alone, or the user title followed by ": "
						// and the title.
						caseElement.SetAttribute(Utilities.XMLAttributeDescription, string.IsNullOrEmpty(UserTitle)? Title : UserTitle + ": " + Title);
						caseElement.SetAttribute(Utilities.XMLAttributeParent, ParentID.ToString());
						caseElement.SetAttribute(Utilities.XMLAttributeGenerate, (Generate)? Utilities.BoolTrue : Utilities.BoolFalse);
						// Changes
						XmlElement changesElement = XmlDoc.CreateElement(Utilities.XMLElementChanges);
						// Alt tags
						XmlElement altTagsElement = XmlDoc.CreateElement(Utilities.XMLElementTable);
						altTagsElement.SetAttribute(Utilities.XMLAttributeName, "ALTTAGS");
						// Only the first active row seen for a tag contributes its alt tag, and
						// the ALTTAGS table is kept only if that row has one.
						if (row["Alt"] != DBNull.Value) {
							XmlElement rowElement = XmlDoc.CreateElement(Utilities.XMLElementRow);
							rowElement.SetAttribute("Tag", row["Tag"].ToString());
							rowElement.SetAttribute("Text", row["Alt"].ToString());
							altTagsElement.AppendChild(rowElement);
						}
						// Changes
						XmlElement changedTableElement = XmlDoc.CreateElement(Utilities.XMLElementTable);
						changedTableElement.SetAttribute(Utilities.XMLAttributeName, PimsTable);
						// Every active row sharing the tag goes into this one case, each written
						// as its primary key columns plus the columns that differ from the base
						// table.
						DataRow[] drc = DeltaData.Select("Tag='" + tag + "'");
						foreach (DataRow d in drc) {
							if ((bool) d["Activate"]) {
								// When the base data has no copy of the table yet, GetParentData
								// is called first so the differences have something to compare
								// against.
								if (BaseData.Tables[PimsTable] == null) {
									GetParentData(PimsTable);
								}
								// Get any table column changes
								Hashtable changes = Utilities.GetRowDifferences(PimsTable, d, BaseData.Tables[PimsTable]);
								ArrayList primaryKeys = Utilities.GetPrimaryKeys(PimsTable);
								XmlElement rowElement = XmlDoc.CreateElement(Utilities.XMLElementRow);
								foreach (string key in primaryKeys) {
									rowElement.SetAttribute(key, d[key].ToString());
								}
								foreach (string key in changes.Keys) {
									rowElement.SetAttribute(key, changes[key].ToString());
								}
								changedTableElement.AppendChild(rowElement);
							}
						}
						tags.Add(tag);
						// Settings
						XmlElement settingsElement = XmlDoc.CreateElement(Utilities.XMLElementTable);
						settingsElement.SetAttribute(Utilities.XMLAttributeName, "SETTINGS");
						int noteCount = 0;
						// At most MaxNotes notes are written, as rows named NOTE1, NOTE2 and so
						// on, after the replacement markers are swapped for this row's tag, period
						// and alt tag, where an empty alt tag becomes an empty string.
						foreach (string note in Notes) {
							noteCount ++;
							if (noteCount > Utilities.MaxNotes) {
								break;
							}
							string stringNote = note.Replace(SETSettings.Singleton.ReplacmentTextTag, row["Tag"].ToString());
							stringNote = stringNote.Replace(SETSettings.Singleton.ReplacmentTextPeriod, row["Period"].ToString());
							stringNote = stringNote.Replace(SETSettings.Singleton.ReplacmentTextAlt, row["Alt"].ToString());
							XmlElement noteElement = XmlDoc.CreateElement(Utilities.XMLElementRow);
							noteElement.SetAttribute("Tag", Utilities.XMLElementNOTE + noteCount.ToString());
							// Each note is cut to its first 24 characters, so a 30-character note
							// keeps characters 0 to 23.
							stringNote = (stringNote.Length > 24)? stringNote.Substring(0, 24) : stringNote;
							noteElement.SetAttribute("Text", stringNote);
							settingsElement.AppendChild(noteElement);
						}
						// The alt tag and settings tables are added only when they have rows; the
						// changed table is always added, even when it is empty.
						if (altTagsElement.ChildNodes.Count > 0) {
							changesElement.AppendChild(altTagsElement);
						}
						changesElement.AppendChild(changedTableElement);
						if (settingsElement.ChildNodes.Count > 0) {
							changesElement.AppendChild(settingsElement);
						}
						caseElement.AppendChild(changesElement);
						// Selections
						GenerateSelXMLNode(caseElement, XmlDoc);
						// Place in case data set
						ParentXmlElement.AppendChild(caseElement);
						siblings.Add(potentialCaseID);
						nodes.Add(caseElement);
						// Replicate case for descendant nodes
						foreach (ScenarioArc arc in GetArcsOut) {
							if (arc.ArcType == ScenarioArcType.SelectionLink) {
								ScenarioNodeParametric node = (ScenarioNodeParametric) arc.EndNode;
								node.ParentNodeID = NodeID;
								node.GenerateCaseXMLNodeSelectionLink(potentialCaseID, ParentXmlElement, XmlDoc, row["Tag"].ToString());
							} else {
								ScenarioNode node = arc.EndNode;
								node.ParentNodeID = NodeID;
								node.GenerateCaseXMLNode(potentialCaseID, ParentXmlElement, XmlDoc);
							}
						}
					}
				}
			}
			// Add siblings to sibling table
			foreach (XmlElement element in nodes) {
				int caseID = Convert.ToInt32(element.Attributes[Utilities.XMLAttributeID].Value);
				XmlElement siblingsElement = XmlDoc.CreateElement(Utilities.XMLElementSiblings);
				foreach (int caseSibling in siblings) {
					if (caseSibling != caseID) {
						XmlElement siblingElement = XmlDoc.CreateElement(Utilities.XMLElementSibling);
						siblingElement.SetAttribute(Utilities.XMLAttributeID, caseSibling.ToString());
						siblingsElement.AppendChild(siblingElement);
					}
				}
				// Prepended so the siblings list comes before the changes and selections already
				// in the case.
				element.PrependChild(siblingsElement);
			}
			return potentialCaseID;
		}
		public override XmlElement SaveXML
			(XmlElement ParentElement, XmlDocument XmlDoc)
		{
			// The base writes the shared node content; this override then replaces the node type
			// attribute and appends the three selection values, writing a null value as an empty
			// string.
			XmlElement nodeElement = base.SaveXML(ParentElement, XmlDoc);
			nodeElement.SetAttribute(Utilities.XMLAttributeNodeType, Utilities.NodeTypeSelection);
			XmlElement minElement = XmlDoc.CreateElement(Utilities.XMLElementSelectionMin);
			minElement.SetAttribute(Utilities.XMLAttributeValue, (m_Min == null)? "" : m_Min.ToString());
			XmlElement maxElement = XmlDoc.CreateElement(Utilities.XMLElementSelectionMax);
			maxElement.SetAttribute(Utilities.XMLAttributeValue, (m_Max == null)? "" : m_Max.ToString());

            XmlElement cpvalueElement = XmlDoc.CreateElement(Utilities.XMLElementSelectionValue);
            cpvalueElement.SetAttribute(Utilities.XMLAttributeValue, (m_CPValue == null) ? "" : m_CPValue.ToString());

            nodeElement.AppendChild(minElement);
			nodeElement.AppendChild(maxElement);
            nodeElement.AppendChild(cpvalueElement);
            return nodeElement;
		}
		/// <summary>
		/// Adds a per-row alt tag column, and a flag for it that is false on new rows.
		/// </summary>
		protected override void AddExtraColumns()
        {
            base.AddExtraColumns();
            // Changed alt tags for alt tags per row
            DataColumn altColumn = new DataColumn("Alt", typeof(string));
            DeltaData.Columns.Add(altColumn);
            DataColumn altModifiedColumn = new DataColumn("AltModified", typeof(bool));
            altModifiedColumn.DefaultValue = false;
			DeltaData.Columns.Add(altModifiedColumn);
		}
		protected override void RefreshScenarioNodeFromXML(XmlNode ScenarioNode)
        {
            // Values are set through the properties, so each element found marks the node changed;
            // absent elements leave the current values.
            base.RefreshScenarioNodeFromXML(ScenarioNode);
            
            // Selection
            XmlNode selectionMinNode = ScenarioNode.SelectSingleNode(Utilities.XMLElementSelectionMin);
			if (selectionMinNode != null) {
				Min = Utilities.XmlGetAttribute(selectionMinNode.Attributes[Utilities.XMLAttributeValue]);
			}
			XmlNode selectionMaxNode = ScenarioNode.SelectSingleNode(Utilities.XMLElementSelectionMax);
			if (selectionMaxNode != null) {
				Max = Utilities.XmlGetAttribute(selectionMaxNode.Attributes[Utilities.XMLAttributeValue]);
			}

            XmlNode selectionValueNode = ScenarioNode.SelectSingleNode(Utilities.XMLElementSelectionValue);
            if (selectionValueNode != null)
            {
                CPValue = Utilities.XmlGetAttribute(selectionValueNode.Attributes[Utilities.XMLAttributeValue]);
            }
        }
        public override void RemoveAltTags()
		{
			base.RemoveAltTags();
			try {
				if (newAltTagsTable != null) {
					newAltTagsTable.Clear();
				}
				if (DeltaData != null) {
					// A copy of the rows is walked, because deleting an added row removes it.
					foreach (DataRow row in DeltaData.Select()) {
						// Every row that carries an alt tag is deleted, and AcceptChanges then
						// drops deleted rows from the table for good.
						if (row["Alt"] != DBNull.Value) {
							row.Delete();
						}
					}
					DeltaData.AcceptChanges();
				}
			} catch (Exception e) {
				// Errors are shown rather than rethrown, and the node is marked changed even when
				// removal fails.
				MessageBox.Show(e.Message);
			}
			IsChanged = true;
		}
		public override int GetNumberOfCases()
		{
			int cases = 0;
			// Counts are summed over incoming arcs other than parametric links, so a node with no
			// such arc reports 0 cases.
			foreach (ScenarioArc arc in GetArcsIn) {
				if (arc.ArcType != ScenarioArcType.ParametricLink) {
					cases += arc.StartNode.GetNumberOfCases();
				}
			}
			int delete = 0;
			ArrayList tags = new ArrayList();
			foreach (DataRow row in DeltaData.Rows) {
				if (((bool) row["Activate"])  && (!tags.Contains(row["Tag"]))) {
					tags.Add(row["Tag"]);
					delete++;
				}
			}
			// Each parent case becomes one case per distinct active tag: parents with 2 and 3
			// cases and 4 such tags give (2 + 3) × 4 = 20.
			cases = cases * delete;
            return cases;
		}
		public override string GetScenarioNodeType()
		{
			return Utilities.NodeTypeSelection;
		}
		public override Object CopyFormData()
		{
			// The base copy is cast back to this type, and the selection fields are copied
			// directly, without marking it changed.
			ScenarioNodeSelection result = (ScenarioNodeSelection) base.CopyFormData();
			result.m_Min = m_Min;
			result.m_Max = m_Max;
            result.m_CPValue = m_CPValue;
            return result;
		}
		public override void UpdateFormData(ref ScenarioNode refNode)
		{
			// A null reference leaves the node unchanged; otherwise the node must be a selection
			// node, or the casts throw InvalidCastException.
			if (refNode == null) {
				return;
			}
			base.UpdateFormData(ref refNode);
			m_Min = ((ScenarioNodeSelection) refNode).m_Min;
			m_Max = ((ScenarioNodeSelection) refNode).m_Max;
            m_CPValue = ((ScenarioNodeSelection)refNode).m_CPValue;
        }
	}
}
