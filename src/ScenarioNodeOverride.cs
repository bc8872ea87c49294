/*
 * A scenario graph node that holds row overrides for one PIMS table (PimsTable) in DeltaData and
 * compares them with the matching rows of BaseData. Contents copies base values into the
 * unmodified columns of active delta rows and formats the result as a tab-separated summary,
 * capped at DisplayLines rows. GenerateCaseXMLNode writes a case element containing the key and
 * changed columns of each active row plus the notes, then recurses into the end node of every
 * outgoing arc using the same case ID as their parent. ApplyOverrides merges the delta rows into
 * the base table, either updating matched rows or inserting new ones.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Data;
using System.Xml;
using System.Resources;
using System.Threading;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	/// <summary>
	/// A SET node for override modifiers
	/// </summary>
	public class ScenarioNodeOverride : ScenarioNode
	{
		/// <summary>
		/// Static, and reassigned by each constructor, so all instances share the manager created
		/// last; Contents reads it for its column headers.
		/// </summary>
		private static ResourceManager rm;

		public ScenarioNodeOverride(double PositionX, double PositionY, double PositionZ, ScenarioGraph ParentGraph)
			: base(PositionX, PositionY, PositionZ, ParentGraph)
		{
			// Aligns the UI culture with the formatting culture, so the rm.GetString lookups
			// resolve in the same culture that formats the numbers.
			Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
			rm = new ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings",typeof(ScenarioNodeEvaluation).Assembly);

			this.NodeBrush = new System.Drawing.SolidBrush(Utilities.OverrideNodeColor);
			this.NodePen = new System.Drawing.Pen(Utilities.OverrideNodeColor);
			IsChanged = true;
			
		}
		/// <summary>
		/// Repeats the culture, resource and colour setup of the positional constructor, so nodes
		/// built either way look the same.
		/// </summary>
		public ScenarioNodeOverride():base()
		{
			Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
			rm = new ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings",typeof(ScenarioNodeEvaluation).Assembly);

			this.NodeBrush = new System.Drawing.SolidBrush(Utilities.OverrideNodeColor);
			this.NodePen = new System.Drawing.Pen(Utilities.OverrideNodeColor);
			IsChanged = true;
		}

		public override string Title 
		{
			get 
			{ 
				// For example, a PimsTable of "BUY" gives the Override text followed by ": BUY"; a
				// null or empty table gives the Override text alone.
				string Ret = Strings.Override;
				if ((this.PimsTable != null) && (this.PimsTable.Length >0))
				{
					Ret += ": "+this.PimsTable;
				}
				return Ret;
			}

		}

		protected override string Contents
		{
			get
			{
				// With no delta rows, the text is just NoChanges and no header is built.
				if (this.DeltaData.Rows.Count == 0)
				{
					return Utilities.NoChanges;
				}

				// Sets the name of the third column: "Cost" for BUY, "Price" for SELL, and "Value"
				// for every other table, including BLNPROP.
				string strValue="Value";
				if (this.PimsTable == "BUY")
				{
					strValue = "Cost";
				}
				else if (this.PimsTable == "SELL")
				{
					strValue = "Price";
				}

				// These are parallel lists indexed by active row. Each table fills only the lists
				// it uses, and the output loop below reads only those lists.
				System.Collections.ArrayList miscTags = new System.Collections.ArrayList();
				System.Collections.ArrayList miscQual = new System.Collections.ArrayList();
				System.Collections.ArrayList miscMin = new System.Collections.ArrayList();
				System.Collections.ArrayList miscMax = new System.Collections.ArrayList();
				System.Collections.ArrayList miscData = new System.Collections.ArrayList();

				foreach (DataRow dr in this.DeltaData.Rows)
				{
					// Rows whose Activate is null or false are skipped here, and they are skipped
					// the same way in GenerateCaseXMLNode.
					if (((dr["Activate"] != System.DBNull.Value) && ((bool)dr["Activate"])))
					{
						DataRow drBase = null;
						// If the base table is absent, drBase stays null and the delta values are
						// shown unchanged.
						if (this.BaseData.Tables[this.PimsTable]!= null)
						{
							foreach (DataRow drB in this.BaseData.Tables[this.PimsTable].Rows)
							{
								// Blend tables match on Tag, Period and Quality, while the other
								// tables match on Tag and Period only; the first matching row
								// wins.
								if (this.PimsTable == "BLNSPEC" || this.PimsTable == "BLNPROP" )
								{
									if ((drB["Tag"].ToString() == dr["Tag"].ToString())
										&&
										(drB["Period"].ToString() == dr["Period"].ToString())
										&&
										(drB["Quality"].ToString() == dr["Quality"].ToString()))
									{
										drBase = drB;
										break;
									}
								}
								else 
								{
									if ((drB["Tag"].ToString() == dr["Tag"].ToString())
										&&
										(drB["Period"].ToString() == dr["Period"].ToString()))
									{
										drBase = drB;
										break;
									}

								}
							}
						}
						miscTags.Add(dr["Tag"]);
						if (this.PimsTable == "BUY" || this.PimsTable == "SELL")
						{
							if (drBase != null)
							{
								// Reading Contents writes into DeltaData: every column whose
								// Modified flag is false is refreshed from the base row. The flag
								// columns must hold booleans for these casts to succeed.
								if (!((bool)dr["MinModified"]))
								{
									dr["Min"] = drBase["Min"];
								}

								if (!((bool)dr["MaxModified"]))
								{
									dr["Max"] = drBase["Max"];
								}
												
								// GetModifiedColumn maps the name of the value column (Cost, Price
								// or Value) to its flag column.
								if (!((bool)dr[Utilities.GetModifiedColumn(strValue)]))
								{
									dr[strValue] = drBase[strValue];
								}
							}
							miscMin.Add(dr["Min"]);
							miscMax.Add(dr["Max"]);
							miscData.Add(dr[strValue]);
						}
						else if (this.PimsTable == "CAPS" || this.PimsTable == "PROCLIM")
						{

							if (drBase != null)
							{
								if (!((bool)dr["MinModified"]))
								{
									dr["Min"] = drBase["Min"];
								}

								if (!((bool)dr["MaxModified"]))
								{
									dr["Max"] = drBase["Max"];
								}
							}
							miscMin.Add(dr["Min"]);
							miscMax.Add(dr["Max"]);
						}

						else if (this.PimsTable == "BLNSPEC")
						{

							if (drBase != null)
							{
								if (!((bool)dr["MinModified"]))
								{
									dr["Min"] = drBase["Min"];
								}

								if (!((bool)dr["MaxModified"]))
								{
									dr["Max"] = drBase["Max"];
								}

								// Quality is taken from the base row only when the delta row has
								// none.
								if (dr["Quality"] == DBNull.Value)
								{
									dr["Quality"] = drBase["Quality"];
								}
				
							}
							miscQual.Add(dr["Quality"]);
							miscMin.Add(dr["Min"]);
							miscMax.Add(dr["Max"]);
						}
						else if (this.PimsTable == "BLNPROP")
						{
							if (drBase != null)
							{
								if (!((bool)dr[Utilities.GetModifiedColumn(strValue)]))
								{
									dr[strValue] = drBase[strValue];
								}
				
								if (dr["Quality"] == DBNull.Value)
								{
									dr["Quality"] = drBase["Quality"];
								}
							}
							miscQual.Add(dr["Quality"]);
							miscData.Add(dr[strValue]);
						}
					}
				}
								
				// The default header serves BUY and SELL (Tag, Min, Max, value); the branches
				// below replace it for the other tables.
				string strRet = rm.GetString("Tag")+"\t"+rm.GetString("Min")+"\t"+rm.GetString("Max")+"\t"+strValue+"\n\n";
				if (this.PimsTable == "CAPS" || this.PimsTable == "PROCLIM")
				{
					strRet = rm.GetString("Tag")+"\t"+rm.GetString("Min")+"\t"+rm.GetString("Max")+"\n\n";
				}
				else if (this.PimsTable == "BLNSPEC")
				{
					strRet = rm.GetString("Tag")+"\t"+rm.GetString("Qual")+"\t"+rm.GetString("Min")+"\t"+rm.GetString("Max")+"\n\n";
				}
				else if (this.PimsTable == "BLNPROP")
				{
					strRet = rm.GetString("Tag")+"\t"+rm.GetString("Qual")+"\t"+strValue+"\n\n";
				}
						

				for (int i=0; i<miscTags.Count; i++)
				{
					// Output stops once DisplayLines rows are written, and MoreInfo is added once.
					// For example, with DisplayLines = 3 and 5 active rows, 3 rows are listed and
					// then MoreInfo.
					if (i>=(Belnelia.SupplyChain.PIMS.PimsSET.SETSettings.Singleton.DisplayLines))
					{
						strRet += Utilities.MoreInfo + "\n";
						break;
					}
					strRet += miscTags[i].ToString();
					if (this.PimsTable == "BLNPROP" || this.PimsTable == "BLNSPEC")
					{
						strRet += "\t"+miscQual[i].ToString();
					}
					if (this.PimsTable != "BLNPROP")
					{
						strRet += "\t"+miscMin[i].ToString();
						strRet += "\t"+miscMax[i].ToString();
					}
					if (this.PimsTable == "BUY" || this.PimsTable == "SELL"  || this.PimsTable == "BLNPROP")
					{
						strRet += "\t"+miscData[i].ToString();
					}
					strRet+="\n";
				}
				
				// Drops the last newline. Every header ends in "\n\n", so there is always a
				// character to remove.
				strRet = strRet.Substring(0, strRet.Length-1);
						
				return strRet;

			}
		}
	
		#region Functions for external generation

		/// <summary>
		/// Opens a modal editor for this node. After the dialog closes, it is disposed and the
		/// parent panel is invalidated so the node is redrawn.
		/// </summary>
		public override void ShowDetail()
		{
			
			FormScenarioEditOverride frm = new FormScenarioEditOverride(this);
			frm.ShowDialog();
			frm.Dispose();
			this.Graph.panelParent.Invalidate();
		} 
	

		
		public override int GenerateCaseXMLNode(int ParentID, XmlElement ParentXmlElement, XmlDocument XmlDoc)
		{
			// The current case ID is only read here, not incremented. It becomes this element's ID
			// and the ParentID passed to every child node.
			int iRet = Belnelia.SupplyChain.PIMS.PimsSET.SETSettings.Singleton.CurrentCaseID;

			XmlElement MyElement = XmlDoc.CreateElement(Utilities.XMLElementCase);
			MyElement.SetAttribute(Utilities.XMLAttributeNodeType, Utilities.NodeTypeOverride);
			MyElement.SetAttribute(Utilities.XMLAttributeID, iRet.ToString());
			// The description is the Title, prefixed with "UserTitle: " when a user title is set.
			MyElement.SetAttribute(Utilities.XMLAttributeDescription, (string.IsNullOrEmpty(this.UserTitle)? this.Title : (this.UserTitle+": "+this.Title)));			MyElement.SetAttribute(Utilities.XMLAttributeParent, ParentID.ToString());
			MyElement.SetAttribute(Utilities.XMLAttributeGenerate, this.Generate?Utilities.BoolTrue:Utilities.BoolFalse);
			XmlElement elemTables = XmlDoc.CreateElement(Utilities.XMLElementChanges);
			XmlElement elem = XmlDoc.CreateElement(Utilities.XMLElementTable);
			elem.SetAttribute(Utilities.XMLAttributeName, this.PimsTable);
			ArrayList MyRows = new ArrayList();

			foreach (DataRow dr in this.DeltaData.Rows)
			{
				if (((dr["Activate"] != System.DBNull.Value) && ((bool)dr["Activate"])))
				{
					// Loads the parent's data for this table first, so GetRowDifferences has base
					// rows to compare against.
					if (this.BaseData.Tables[this.PimsTable] == null)
					{
						GetParentData(this.PimsTable);
					}
					// Only the columns this diff returns become attributes, alongside the primary
					// keys.
					Hashtable MyDiff = Utilities.GetRowDifferences(this.PimsTable, dr, this.BaseData.Tables[this.PimsTable]);

					ArrayList arrPk = Utilities.GetPrimaryKeys(this.PimsTable);

					XmlElement XmlRow = XmlDoc.CreateElement(Utilities.XMLElementRow);
					foreach (string strPk in arrPk)
					{
						string strPkOut = strPk;
						// For BLNSPEC, the Tag key is written under the attribute name
						// "Component".
						if (this.PimsTable=="BLNSPEC" && strPk=="Tag")
						{
							strPkOut = "Component";
						}
						XmlRow.SetAttribute(strPkOut, dr[strPk].ToString());
					}

					foreach (string strCol in MyDiff.Keys)
					{
						XmlRow.SetAttribute(strCol, MyDiff[strCol].ToString());
					}

					elem.AppendChild(XmlRow);
				}
			}
			
			XmlElement elemNotes = XmlDoc.CreateElement(Utilities.XMLElementTable);
			elemNotes.SetAttribute(Utilities.XMLAttributeName, "SETTINGS");
			int iNodeCount=0;
			// Notes are numbered from 1 and stop after MaxNotes. The Tag and Period placeholders
			// are replaced with values from the first delta row, and each text is cut to 24
			// characters.
			foreach (string strNote in this.Notes)
			{
				iNodeCount++;
				if (iNodeCount>Utilities.MaxNotes)
				{
					break;
				}
				string s = strNote;
				if (this.DeltaData.Rows.Count>0)
				{
					s = strNote.Replace(Belnelia.SupplyChain.PIMS.PimsSET.SETSettings.Singleton.ReplacmentTextTag,this.DeltaData.Rows[0]["Tag"].ToString());
					s = s.Replace(Belnelia.SupplyChain.PIMS.PimsSET.SETSettings.Singleton.ReplacmentTextPeriod, this.DeltaData.Rows[0]["Period"].ToString());
				}
				XmlElement xmlNote = XmlDoc.CreateElement(Utilities.XMLElementRow);
				xmlNote.SetAttribute("Tag", string.Format("{0}{1}",Utilities.XMLElementNOTE, iNodeCount.ToString()));
				s= (s.Length>24)? s.Substring(0, 24): s;
				xmlNote.SetAttribute("Text", s);
				elemNotes.AppendChild(xmlNote);
			}
				
			foreach (string strPC in MyRows)
			{
				iNodeCount++;
				if (iNodeCount>Utilities.MaxNotes)
				{
					break;
				}
				XmlElement xmlNote = XmlDoc.CreateElement(Utilities.XMLElementRow);
				xmlNote.SetAttribute("Tag", string.Format("{0}{1}",Utilities.XMLElementNOTE, iNodeCount.ToString()));
				string s= (strPC.Length>24)? strPC.Substring(0, 24): strPC;
				xmlNote.SetAttribute("Text", s);
				elemNotes.AppendChild(xmlNote);

			}

			elemTables.AppendChild(elem);
			// The changes table is always added, but the SETTINGS table is added only when it
			// holds at least one note.
			if (elemNotes.ChildNodes.Count > 0)
			{
				elemTables.AppendChild(elemNotes);
			}
			MyElement.AppendChild(elemTables);	
			// Selection data is added to the case element before that element is attached to the
			// parent.
			GenerateSelXMLNode(MyElement, XmlDoc);
			ParentXmlElement.AppendChild(MyElement);
	

			// Each child gets its ParentNodeID set to this node and is appended to the same
			// ParentXmlElement, so child cases sit beside this case rather than inside it.
			foreach (ScenarioArc arc in this.GetArcsOut)
			{
				ScenarioNode EndNode = arc.EndNode;
				EndNode.ParentNodeID = this.NodeID;
				EndNode.GenerateCaseXMLNode(iRet, ParentXmlElement, XmlDoc);
			}

			return iRet;
		}
		public override XmlElement SaveXML(System.Xml.XmlElement ParentElement, System.Xml.XmlDocument XmlDoc)
		{
			// The base class writes the common node data; this override only stamps the node type.
			XmlElement element = base.SaveXML(ParentElement, XmlDoc);
			element.SetAttribute(Utilities.XMLAttributeNodeType, Utilities.NodeTypeOverride);
			return element;
		}

		/// <summary>
		/// The case count is the sum over all incoming arcs' start nodes, so an override with no
		/// incoming arcs reports 0.
		/// </summary>
		public override int GetNumberOfCases()
		{
			int iRet = 0;
			foreach (ScenarioArc arc in this.GetArcsIn)
			{
				iRet += arc.StartNode.GetNumberOfCases();
			}

			return iRet;
		}
		#endregion Functions for external generation
   
		protected override void ApplyOverrides()
		{
			// Nothing is applied when the table name is empty or the base data lacks that table.
			if (this.PimsTable==string.Empty)
			{
				return;
			}
			DataTable dtSource = this.BaseData.Tables[this.PimsTable];
			if (dtSource==null)
			{
				return;
			}

			string strTable = dtSource.TableName;
			foreach (DataRow drUpdate in this.DeltaData.Rows)
			{
				// GetFilter builds the select expression for this delta row; every matching base
				// row is updated.
				DataRow[] rows =dtSource.Select(Utilities.GetFilter(strTable, drUpdate));
				if (rows.Length>0)
				{
					foreach (DataRow drTarget in rows)
					{
						
						foreach (DataColumn dc in this.DeltaData.Columns)
						{
							if (drUpdate[dc.ColumnName] != System.DBNull.Value)
							{
								// A column is copied only when its value is non-null, its Modified
								// flag exists and is true, the base table has the column, and it
								// is editable for this node type, table and row kind.
								if (((drUpdate.Table.Columns.Contains(Utilities.GetModifiedColumn(dc.ColumnName)))
									&&
									(((bool)drUpdate[Utilities.GetModifiedColumn(dc.ColumnName)])) 
									&&
									(dtSource.Columns.Contains(dc.ColumnName)))
									&&
									(Utilities.IsEditableColumn(this.GetScenarioNodeType(), strTable, dc.ColumnName, Utilities.IsAltRow(drUpdate))))
								{
									drTarget[dc.ColumnName] = drUpdate[dc.ColumnName];
								}
							}
						}
					}
				}
				else
				{
					// A delta row with no match is inserted with every shared column copied,
					// whatever its flags or Activate value.
					DataRow drInsert = dtSource.NewRow();
					foreach (DataColumn dc in this.DeltaData.Columns)
					{
						if (dtSource.Columns.Contains(dc.ColumnName))
						{
							drInsert[dc.ColumnName] = drUpdate[dc.ColumnName];
						}
					}
					dtSource.Rows.Add(drInsert);
				}

			}
			// Marks the merged rows as unchanged in the base table.
			dtSource.AcceptChanges();

		}

		/// <summary>
		/// This is the same type string written to the XML attributes and passed to
		/// IsEditableColumn.
		/// </summary>
		public override string GetScenarioNodeType()
		{
			return Utilities.NodeTypeOverride;
		}
	
	}
}
