/*
 * Holds the shared names and static helpers for a scenario editor that works on PIMS tables. The
 * names cover node and arc types, table and column names, XML element and attribute names, and
 * drawing colors. The helpers turn case and change XML into DataTables and add group and quality
 * columns to data tables. They copy "*"-period rows into every period and build DataTable.Select
 * filters from the key columns Period and Tag, plus Quality for the blend tables. They also decide
 * which columns are editable, savable, or have a base or modified companion. Base values live in
 * "Original__" columns, shown with a "Base " header. Several helpers catch exceptions, show a
 * message box, and return their input or a partial result.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Xml;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	public class Utilities
	{
		/// <summary>
		/// Node type strings are compared with the text a ScenarioNode reports from
		/// GetScenarioNodeType and with the nodeType arguments of the column helpers.
		/// </summary>
		public static string NodeTypeScenario = "ScenarioNode";
		public static string NodeTypeCase = "CaseNode";
		public static string NodeTypeSelection = "SelectionNode";
		public static string NodeTypeParametric = "ParametricNode";
		public static string NodeTypeOverride = "OverrideNode";
		public static string NodeTypeEvaluation = "EvaluationNode";

		/// <summary>
		/// GetArcTypeByString maps these strings to ScenarioArcType values; any other string maps
		/// to Normal.
		/// </summary>
		public static string ArcTypeNormal = "Normal";
		public static string ArcTypeParametricLink = "ParametricLink";
		public static string ArcTypeSelectionLink = "SelectionLink";

		/// <summary>
		/// GetFilterColumnFromTable maps these filter names to columns. A table named "Properties"
		/// makes GetArrayListOfTags read the Quality column instead of Tag.
		/// </summary>
		public static string FilterGroups = "Groups";
		public static string FilterPeriods = "Periods";
		public static string FilterQualities = "Qualities";
		public static string PimsTableProperties = "Properties";

		/// <summary>
		/// These names serve both as DataTable column names and as XML attribute names, because
		/// XmlParseData reads each row attribute by column name. They are const so that
		/// XmlGetColType can use them as switch labels.
		/// </summary>
		public const string ColumnActivate = "Activate";
		public const string ColumnTag = "Tag";
		public const string ColumnComponent = "Component";
		public const string ColumnText = "Text";
		public const string ColumnPeriod = "Period";
		public const string ColumnQuality = "Quality";
		public const string ColumnValue = "Value";
		public const string ColumnMin = "Min";
		public const string ColumnMax = "Max";
		public const string ColumnActivity = "Activity";
		public const string ColumnMarginalValue = "MarginalValue";
		public const string ColumnCost = "Cost";
		public const string ColumnPrice = "Price";
		public const string ColumnDisable = "Disable";
		public const string ColumnGroup = "Group";
		public const string ColumnGroupMember = "GroupMember";
		public const string ColumnFactor = "Factor";

		public const string ColumnStart = "Start";
		public const string ColumnEnd = "End";
		public const string ColumnSize = "Size";
		/// <summary>
		/// ColumnStep and ColumnCases share the value "Cases", so any check against either one
		/// matches the same column.
		/// </summary>
		public const string ColumnStep = "Cases";
		public const string ColumnCases = "Cases";
		public const string ColumnAltTag = "Alt";
		public const string ColumnReset = "Reset";
		public const string ColumnBound="Bound";
		
		/// <summary>
		/// Each value equals GetModifiedColumn applied to the base name, for example "Min" +
		/// "Modified". ColumnStepModified follows the "Cases" value rather than "Step".
		/// IsModifiedColumn recognises all of these by their suffix.
		/// </summary>
		public const string ColumnMinModified = "MinModified";
		public const string ColumnMaxModified = "MaxModified";
		public const string ColumnCostModified = "CostModified";
		public const string ColumnPriceModified = "PriceModified";
		public const string ColumnFactorModified = "FactorModified";
		public const string ColumnStartModified = "StartModified";
		public const string ColumnEndModified = "EndModified";
		public const string ColumnSizeModified = "SizeModified";
		public const string ColumnStepModified = "CasesModified";
		public const string ColumnTextModified = "TextModified";
		public const string ColumnValueModified = "ValueModified";
		public const string ColumnAltTagModified = "AltModified";
		public const string ColumnBoundModified="BoundModified";

		public static string ParametricParameterMin = "Min";
		public static string ParametricParameterMax = "Max";
		public static string ParametricParameterFix = "Fix";
		public static string ParametricParameterCost = "Cost";
		public static string ParametricParameterPrice = "Price";
		public static string ParametricParameterValue ="Value";
        /// <summary>
        /// Table names are const and are compared with DataTable.TableName. That comparison picks
        /// the key columns, the base-value columns, and the savable or editable columns.
        /// </summary>
        public const string PimsTableBUY = "BUY";
        public const string PimsTableSELL = "SELL";
        public const string PimsTableBLNSPEC = "BLNSPEC";
        public const string PimsTableBLNPROP = "BLNPROP";
        public const string PimsTableCAPS = "CAPS";
        public const string PimsTablePROCLIM = "PROCLIM";
        public const string PimsTablePERIODS = "PERIODS";
        public const string PimsTableGROUPS = "GROUPS";
        public const string PimsTableALTTAGS = "ALTTAGS";
		public const string PimsTableCrudes = "CRUDES";
        public const string PimsTableSETTINGS = "SETTINGS";
		public static string ParametricTypeAbsolute = "Absolute";
		public static string ParametricTypePercent = "Percent";

		public static string ParametricTypeDelta = "Delta";

		/// <summary>
		/// "*" is the template period. ExpandData copies the rows of this period into every other
		/// period, RemoveWildcardPeriod skips it, and DoesRowExistInTable always uses it as the
		/// Period key value.
		/// </summary>
		public static string PimsValueDefaultPeriod = "*";

		public static string Run = "Run";
		public static string Generate = "Generate";

		public static double IncrementZ = 1;
		public static double ScaleGenerateBox = 0.8;
		public static int MaxNotes = 20;

		/// <summary>
		/// RemoveWildcardTag and RemoveWildcardPeriod replace these tokens inside selection
		/// formulas.
		/// </summary>
		public static string ReplacementTextTag = "%Tag%";
		public static string ReplacementTextPeriod = "%Period%";
		public static string ReplacementTextAlt = "%Alt%";

        /// <summary>
        /// GetColStyle uses this to choose the grid column class. Text has no branch of its own and
        /// takes the default text box branch.
        /// </summary>
        public enum ColStyleType {Check,Text,Button,Combo}
          
		public static string BoundMin = "Min";
		public static string BoundMax = "Max";
		public static string BoundFix = "Fix";

		public static string SelKeywordRoot = "Root";
		public static string SelKeywordParent="Parent";
		public static string SelKeywordBase="Base";
		public static string SelKeywordCurrent="Current";
		public static string SelKeywordSELL = "SELL";
		public static string SelKeywordPURC = "PURC";
		public static string SelKeywordCCAP = "CCAP";
		public static string SelKeywordObjFn = "ObjFn";
		public static string SelKeywordInfeasible="Infeasible";
		public static string SelKeywordMaterialOutOfBalance="MaterialOutOfBalance";
		public static string SelKeywordNonconverged="Nonconverged";
		public static string SelKeywordPenalties="Penalties";

		public static string SelKeywordActivity="Activity";
		public static string SelKeywordDJ="DJ";
		public static string SelKeywordPI="PI";
		public static string SelKeywordSlack="Slack";
		public static string SelKeywordCost="Cost";
		public static string SelKeywordHiBound="HiBound";
		public static string SelKeywordLoBound="LoBound";
		public static string SelKeywordHiRHS="HiRHS";
		public static string SelKeywordLoRHS="LoRHS";


		public static System.Drawing.Font DefaultFont = new System.Drawing.Font("San Serif", 8);
		public static Color DefaultNodeColor = Color.Black;
		public static Color CaseNodeColor = Color.Black;
		public static Color SelectionNodeColor = Color.Blue;
		public static Color ParametricNodeColor = Color.Green;
		public static Color OverrideNodeColor = Color.Red;
		public static Color EvaluationNodeColor = Color.Orange;

		public static Color ArcColorNormal = Color.Black;
		public static Color ArcColorSelectionLink = Color.Blue;
		public static Color ArcColorParametricLink = Color.Green;

		public static Color TextColor = Color.Black;
		public static Color BackGroundColor = Color.White;

		public static int WidthSelected = 2;
		public static int WidthUnselected = 1;

		/// <summary>
		/// GetColStyle paints editable columns with ColorNormal, read-only columns with
		/// ColorReadOnly, and cell text with ColorText.
		/// </summary>
		public static Color ColorNormal = Color.LightSkyBlue;

		public static Color ColorReadOnly = Color.White;
		public static Color ColorUpdated = Color.Yellow;
		public static Color ColorOverriden = Color.Blue;
		public static Color ColorText = Color.Black;
		public static Color ColorScrollBarCap = Color.LightGray;
		public static Color ColorScrollBarLightBorder = Color.FromArgb(240, 240, 240);
		public static Color ColorScrollBarDarkBorder = Color.FromArgb(100, 100, 100);
		public static Color ColorScrollBarMiddle = Color.Gray;

		public static Color ColorScrollBarArrow = Color.Black;

		public static int DisplayLines = 3;
		public static int ScrollBarWidth = 20;

		public static string GenerateText = "Execute";
		public static string NoChanges = "No Changes Made";
		public static string MoreInfo = "(more)";
		public static string CasesTotal = "Cases Total: ";
		public static string CasesCurrent = "Cases Executed: ";

		/// <summary>
		/// RemoveWildcardTag builds its XPath from XMLElementCase, XMLElementID, XMLElementChanges,
		/// XMLElementTable and XMLAttributeName. Renaming these values changes which nodes it
		/// finds.
		/// </summary>
		public static string XMLElementCases = "Cases";
		public static string XMLElementCase = "Case";
		public static string XMLElementSiblings = "Siblings";
		public static string XMLElementSibling = "Sibling";
		public static string XMLElementChanges = "Changes";
		public static string XMLElementTable = "Table";
		public static string XMLElementRow = "Row";
		public static string XMLElementSET = "SET";
		public static string XMLElementSettings = "Settings";
		public static string XMLElementOperationMode = "OperationMode";
		public static string XMLElementOperationSubMode = "OperationSubMode";
		public static string XMLElementDisplayLines = "DisplayLines";
		public static string XMLElementCurrentNodeID = "CurrentNodeID";
		public static string XMLElementFileName = "FileName";
		
		public static string XMLElementAltTagAutoCreate="AltTagAutoCreate";
		public static string XMLElementAltTagCharacter = "AltTagCharacter";
		public static string XMLElementAltTagPosition = "AltTagPosition";

		public static string XMLElementQualitiesDisplay="QualitiesDisplay";
		public static string XMLElementQuality="Quality";
		public static string XMLElementQualityDisplayAll="DisplayAll";
		public static string XMLElementReplacementTextTag = "ReplacementTextTag";
		public static string XMLElementReplacementTextPeriod = "ReplacementTextPeriod";
		public static string XMLElementReplacementTextAlt = "ReplacementTextAlt";
		public static string XMLElementSelFormulaTolerance = "SelFormulaTolerance";
		
		public static string XMLElementCaseStartingID = "CaseStartingID";
		public static string XMLElementGraphScale = "GraphScale";
		public static string XMLElementGraphTranslateX = "GraphTranslateX";
		public static string XMLElementGraphTranslateY = "GraphTranslateY";
		public static string XMLElementNeedMultipleExecutions = "NeedMultipleExecutions";
		public static string XMLElementID = "ID";
		public static string XMLElementPosition = "Position";
		public static string XMLElementPimsTable = "PimsTable";
		public static string XMLElementSelectedColumns = "SelectedColumns";
		public static string XMLElementColumn = "Column";
		public static string XMLElementSelectedFilter = "SelectedFilter";
		public static string XMLElementSelectedFilterItems = "SelectedFilterItems";
		public static string XMLElementFilter = "Filter";
		public static string XMLElementFilterItem = "FilterItem";
		public static string XMLElementGenerate = "Generate";
		public static string XMLElementSort = "Sort";
		public static string XMLElementSortAsc = "SortAsc";
		public static string XMLElementNOTE = "NOTE";
		public static string XMLElementNotes = "Notes";
		public static string XMLElementNote = "Note";
		public static string XMLElementDeltaData = "DeltaData";
		public static string XMLElementUserTitle = "UserTitle";
		public static string XMLElementCaseNumber = "CaseNumber";
		public static string XMLElementCaseDescription = "CaseDescription";
		public static string XMLElementSelectionMin = "Min";
		public static string XMLElementSelectionMax = "Max";
		public static string XMLElementSelectionValue = "Value";
		public static string XMLElementParameter = "Parameter";
		public static string XMLElementParameterType = "Type";
		public static string XMLElementParameterStart = "Start";
		public static string XMLElementParameterSize = "Size";
		public static string XMLElementParameterSteps = "Steps";
		
		public static string XMLElementNodes = "Nodes";
		public static string XMLElementNode = "Node";
		public static string XMLElementArcs = "Arcs";
		public static string XMLElementArc = "Arc";
		public static string XMLElementNodeFrom = "NodeFrom";
		public static string XMLElementNodeTo = "NodeTo";
		public static string XMLElementExecuteLogic = "ExecuteLogic";
		public static string XMLElementFormula = "Formula";
		public static string XMLElementFormulaTolerance = "FormulaTolerance";
		public static string XMLAttributeID = "ID";
		public static string XMLAttributeNodeType = "NodeType";
		public static string XMLAttributeDescription = "Description";
		public static string XMLAttributeModelParent = "ModelParent";
		public static string XMLAttributeParent = "Parent";
		public static string XMLAttributeName = "Name";
		public static string XMLAttributeGenerate = "Execute";
		public static string XMLAttributeVersion = "Version";
		public static string XMLAttributeValue = "Value";
		public static string XMLAttributeX = "X";
		public static string XMLAttributeY = "Y";
		public static string XMLAttributeZ = "Z";
		public static string XMLAttributeWidth = "Width";
		public static string XMLAttributeHeight = "Height";
		public static string XMLAttributeArcType = "ArcType";
		public static string XMLAttributeLoadSol = "LoadSol";
		public static string XMLAttributeSaveSol = "SaveSol";

		public static string XMLElementBound="Bound";

		public static string BoolTrue = "True";
		public static string BoolFalse = "False";

		/// <summary>
		/// These values go into the int Attrib__ columns that AddAttributeColumns creates, whose
		/// default of 0 means None.
		/// </summary>
		public  enum AttribValues {None = 0,Updated=1,Overriden=2} ;
		public  static string AttribPrefix = "Attrib__";

		/// <summary>
		/// A base copy of column X is named "Original__X" in the table and shown with the header
		/// "Base X". The modified marker of X is "XModified".
		/// </summary>
		public static string OriginalColumnPrefix = "Original__";
		public static string OriginalColumnHeaderPrefix = "Base ";
		public static string ModifiedColumnSuffix = "Modified";

		/// <summary>
		/// An instance is only needed for AddAttributeColumns, the one member that is not static.
		/// </summary>
		public Utilities()
		{ }

		
		/// <summary>
		/// A missing attribute gives an empty string, so callers treat a missing value and an empty
		/// value alike. XmlParseData relies on this to leave such cells as DBNull.
		/// </summary>
		public static string XmlGetAttribute(XmlAttribute a) 
		{
			if (a == null) { return string.Empty; }
			return a.Value;
		}

		/// <summary>
		/// Maps the Type attribute of a column definition. "Text" becomes string and "Bool" becomes
		/// bool. "Value", "Currency", an empty name or any other name becomes double.
		/// </summary>
		static Type XmlGetColType(string TypeName)
		{
			Type ret = typeof(double);
			switch (TypeName)
			{
				case ColumnText: ret = typeof(string); break;
				case ColumnValue: ret = typeof(double); break;
				case "Currency": ret = typeof(double); break;
				case "Bool": ret = typeof(bool); break;
				default: ret = typeof(double); break;
			}
			return ret;
		}
		/// <summary>
		/// Expects a root element Cases with Case children. Each Case becomes a ListViewItem whose
		/// two subitems are its Number and Description attributes, with an empty string where an
		/// attribute is missing.
		/// </summary>
		public static ListViewItem[] XmlParseCases(string CaseXML)
		{
			// The items are collected in an ArrayList, because the count is not known until the
			// loop ends, and are then copied into a typed array.
			ArrayList arOutput = new ArrayList();
			XmlDocument tmpDoc = new XmlDocument();
			ListViewItem[] lvOutput = new ListViewItem[0];
			try
			{
				tmpDoc.LoadXml(CaseXML);
				XmlNodeList caseNodes = tmpDoc.SelectNodes("Cases/Case");
				foreach (XmlNode n in caseNodes)
				{
					string[] sSubItems = new string[2]
					{
						XmlGetAttribute(n.Attributes["Number"]),
						XmlGetAttribute(n.Attributes["Description"])
					};
					arOutput.Add(new ListViewItem(sSubItems));
				}
				ListViewItem[] tmpOutput = new ListViewItem[arOutput.Count];
				for (int i = 0; i < arOutput.Count; i++)
				{
					tmpOutput[i] = (ListViewItem)arOutput[i];
				}
				// lvOutput is replaced only after every case has been read. If parsing fails, the
				// caller gets an empty array and never a partial list.
				lvOutput = tmpOutput;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Strings.ErrorParsingCases, MessageBoxButtons.OK, MessageBoxIcon.Error);

			}
			return lvOutput;
		}

		/// <summary>
		/// Parses an XML document and creates a table containing values of interest to us.
		/// </summary>
		/// <param name="PimsTable">The PIMS table the document represent.</param>
		/// <param name="DataXML">The XML document describing the modifications.</param>
		/// <returns>A table with the modified cells.</returns>
		public static DataTable XmlParseData(string PimsTable, string DataXML)
		{
			// The table is case sensitive, so Select filters on Tag values such as 'abc' and 'ABC'
			// match different rows.
			DataTable retVal = new DataTable(PimsTable);
			retVal.CaseSensitive = true;
			XmlDocument tmpDoc = new XmlDocument();
			// Malformed XML throws from LoadXml and the exception reaches the caller, because this
			// method has no catch block. The document is expected to have Table as its root
			// element.
			tmpDoc.LoadXml(DataXML);
			XmlNode tableNode = tmpDoc.SelectSingleNode("Table");
			// If the Name attribute is not the requested table, the result is an empty table with
			// no columns.
			if (XmlGetAttribute(tableNode.Attributes["Name"]) != PimsTable)
			{
				return retVal;
			}
			XmlNodeList colNodes = tableNode.SelectNodes("Columns/Column");
			foreach (XmlNode n in colNodes)
			{
				string sName = XmlGetAttribute(n.Attributes["Name"]);
				string sType = XmlGetAttribute(n.Attributes["Type"]);
				Type colType = XmlGetColType(sType);
				// Add the data column.
				retVal.Columns.Add(sName, colType);

				// For columns that keep a base value, such as Min, Max and Cost in BUY, a twin
				// "Original__" column of the same type is added directly after the data column.
				if (IsOriginalDataColumn(sName,PimsTable))
				{
					retVal.Columns.Add(GetOriginalColumnName(sName), colType);
				}

			}
			XmlNodeList rowNodes = tableNode.SelectNodes("Rows/Row");
			foreach (XmlNode n in rowNodes)
			{
				DataRow nRow = retVal.NewRow();
				// The loop covers the twin columns as well. They normally have no attribute of
				// their own in the XML, so they stay empty here and are filled at the copy step
				// below.
				foreach (DataColumn c in retVal.Columns)
				{
					string sValue = XmlGetAttribute(n.Attributes[c.ColumnName]);
					// Missing or empty attributes leave the cell as DBNull.
					if (sValue != string.Empty)
					{
						if (c.DataType == typeof(double))
						{
							nRow[c] = Convert.ToDouble(sValue);
						}
						else if (c.DataType == typeof(bool))
						{
							// Only the exact text "True" gives true; "true", "1" and anything else
							// give false.
							nRow[c] = (sValue == "True" ? true : false);
						}
						else
						{
							nRow[c] = sValue;
						}
						if (IsOriginalDataColumn(c.ColumnName, PimsTable))
						{
							// Copies the parsed value into its base twin. For example, a BUY row
							// with Min="10" ends up with Min = 10.0 and Original__Min = 10.0.
							nRow[GetOriginalColumnName(c.ColumnName)] = nRow[c];
						}
					}
				}
				retVal.Rows.Add(nRow);
			}
			return retVal;
		}

		/// <summary>
		/// TableGroup rows carry a group name in Tag and a member tag in GroupMember. Each data row
		/// whose Tag is a member gets the group names in a new Group column. GroupList receives
		/// every group, set to true once the group matched at least one data row. A key already
		/// present in GroupList makes Add throw. The handler then shows the message and returns
		/// TableData unchanged, so GroupList has to start without these groups.
		/// </summary>
		public static DataTable CombineDataAndGroupTables(DataTable TableData, DataTable TableGroup,Hashtable GroupList)
		{
		    try
		    {
		        // create array list of groups containing array list of group
                // members. This is to eliminate the duplicte group members
                // created by PIMS.
                var groups = new Hashtable();

                // Collects the distinct members of each group, so a member listed twice is matched
                // only once.
                foreach (DataRow groupR1 in TableGroup.Rows)
                {
                    if (!groups.ContainsKey(groupR1[ColumnTag]))
                    {
                        groups.Add(groupR1[ColumnTag], new ArrayList());
                        GroupList.Add(groupR1[ColumnTag], false);
                    }
                    if (!((ArrayList)groups[groupR1[ColumnTag]]).Contains(groupR1[ColumnGroupMember]))
                        ((ArrayList)groups[groupR1[ColumnTag]]).Add(groupR1[ColumnGroupMember]);
                }

                // Only these tables get a group column.
                if ((TableData.TableName != PimsTableBUY) &&
                    (TableData.TableName != PimsTableSELL) &&
                    (TableData.TableName != PimsTableBLNPROP) &&
                    (TableData.TableName != PimsTableBLNSPEC))
                {
                    return TableData;
                }

                // Works on a copy, so the caller's table never gains the Group column.
                var newTableData = TableData.Copy();
                newTableData.Columns.Add(ColumnGroup, typeof(string));
                // Hashtable order is not defined, so a row in two groups may read "G1 G2" or "G2
                // G1". Group keys must be strings, or the cast throws and the whole merge is
                // dropped.
                foreach (string groupNum in groups.Keys)
                {
                    var items = (ArrayList)groups[groupNum];
                    foreach (string item in items)
                    {
                        var selFormula = "Tag=" + "'" + item + "'";
                        var dataRows = newTableData.Select(selFormula);
                        if (dataRows.Length  > 0)
                        {
                            GroupList[groupNum] = true;
                            foreach (DataRow nRow in dataRows)
                            {
                                // The first group is stored as it is and later groups are appended
                                // after a space.
                                if (nRow[ColumnGroup] == System.DBNull.Value)
                                    nRow[ColumnGroup] = groupNum;
                                else
                                    nRow[ColumnGroup] = nRow[ColumnGroup] + " " + groupNum;
                            }
                        }
                    }
                }

                // Resets every row to Unchanged, so the Group values added here are not reported
                // as user changes.
                newTableData.AcceptChanges();

                return newTableData;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return TableData;
		}

		/// <summary>
		/// Table2 holds one value per Tag, Period and Quality. Each distinct Quality becomes a
		/// double column on a copy of Table1, and each value is written into the row with the same
		/// Tag and Period. QualityList records the columns already added and marks a quality true
		/// once a value was placed. An entry present in QualityList before the call skips the
		/// column creation, so writing that quality throws unless Table1 already has the column.
		/// </summary>
		public static DataTable CombineDataAndQualTables(DataTable Table1,DataTable Table2, Hashtable QualityList)
		{
			try
			{
				DataTable newTable = Table1.Copy();

				foreach (DataRow qRow in Table2.Rows)
				{
					string sQuality = qRow[ColumnQuality].ToString() ;
					double sValue = (qRow[ColumnValue] != System.DBNull.Value) ? Convert.ToDouble(qRow[ColumnValue]) : 0.0;
					if (!QualityList.Contains(sQuality))
					{
						newTable.Columns.Add(sQuality, System.Type.GetType("System.Double"));
						QualityList.Add(sQuality, false);
					}
					// For example, Tag 'ABC' in period '*' gives the filter Tag='ABC' AND
					// Period='*'.
					string tmpFilter = "Tag=" + "'" + qRow[ColumnTag] + "'" + " AND Period=" + "'"+qRow[ColumnPeriod]+"'";
					DataRow[] nRowArr = newTable.Select(tmpFilter);
					foreach (DataRow nRow in nRowArr)
					{
						// A DBNull value leaves the cell empty and does not mark the quality as
						// used.
						if(qRow[ColumnValue]!=System.DBNull.Value)
						{
							QualityList[sQuality]=true;
							nRow[sQuality] = Convert.ToDouble(qRow[ColumnValue]);
						}
					}
				}
				// Resets row states, so the quality values do not show up as edits.
				newTable.AcceptChanges();
				return newTable;
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
			return Table1;
		}
		/// <summary>
		/// Builds one grid column bound to the DataTable column Name. For a base column such as
		/// "Original__Min", the grid name and header become "Base Min", while DataPropertyName
		/// keeps the table name so the binding still resolves.
		/// </summary>
		public static DataGridViewColumn GetColStyle(ColStyleType Type, string Name, bool ReadOnly)
		{
			DataGridViewColumn Ret;
            switch (Type)
			{
				case ColStyleType.Check:
					// Check boxes map to real bool values, and the indeterminate state reads as
					// false.
					Ret = new DataGridViewCheckBoxColumn();
					Ret.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
					Ret.DefaultCellStyle.WrapMode = DataGridViewTriState.False;
					((DataGridViewCheckBoxColumn)Ret).FalseValue = false;
					((DataGridViewCheckBoxColumn)Ret).TrueValue = true;
					((DataGridViewCheckBoxColumn)Ret).IndeterminateValue = false;
					((DataGridViewCheckBoxColumn)Ret).ValueType = (typeof(bool));
					break;
				case ColStyleType.Button:
					// Each cell of a button column shows the column name as its caption.
					Ret = new DataGridViewButtonColumn();
					Ret.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
					Ret.DefaultCellStyle.WrapMode = DataGridViewTriState.False;
					((DataGridViewButtonColumn)Ret).Text = Name;
					((DataGridViewButtonColumn)Ret).UseColumnTextForButtonValue = true;
					break;
				case ColStyleType.Combo:
					Ret = new DataGridViewComboBoxColumn();
					Ret.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
					Ret.DefaultCellStyle.WrapMode = DataGridViewTriState.False;
					break;
				default:
					// The default branch covers Text. DBNull shows as blank, and numbers use the
					// N2 format, for example 1234.5 shows as 1,234.50.
					Ret = new DataGridViewTextBoxColumn();
					Ret.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
					Ret.DefaultCellStyle.WrapMode = DataGridViewTriState.False;
					Ret.DefaultCellStyle.NullValue = "";
					Ret.DefaultCellStyle.Format = "N2";
					break;
			}
			if (IsOriginalColumnName(Name))
			{
				Ret.Name = GetOriginalColumnHeader(Name);
				Ret.HeaderText = GetOriginalColumnHeader(Name);
			}
			else
			{
				Ret.Name = Name;
				Ret.HeaderText = Name;
			}
			
			Ret.DataPropertyName = Name;
			Ret.ReadOnly = ReadOnly;
			Ret.SortMode = DataGridViewColumnSortMode.Automatic;
			Ret.DefaultCellStyle.ForeColor = ColorText;
			// Read-only columns stay white and editable columns turn light sky blue. Button
			// columns always take the system control color, set last so it wins.
			Ret.DefaultCellStyle.BackColor = ColorReadOnly;
			if (!ReadOnly)
			{
				Ret.DefaultCellStyle.BackColor = ColorNormal;
			}
			if (Type == ColStyleType.Button)
			{
				Ret.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
			}
			return Ret;
		}
		/// <summary>
		/// Maps each period Tag to its Text. A repeated Tag makes Add throw; the message is shown
		/// and the periods read up to that point are returned.
		/// </summary>
		public static Hashtable GetPeriods(DataTable PeriodData)
		{
			Hashtable Periods = new Hashtable();
			try
			{
				foreach (DataRow n in PeriodData.Rows)
				{
					Periods.Add(n[ColumnTag], n[ColumnText]);
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
			return Periods;
		}
		/// <summary>
		/// Produces a table in which every period has a full row set. The "*" rows are copied as
		/// they are and then copied once more for each other period in PeriodData. Rows that
		/// MainData holds for a specific period are merged into those copies by key, only
		/// overwriting cells where the specific row has a value. Example: a "*" row with Tag A, Min
		/// 0 and Max 100, plus a P1 row with Tag A, Max 50 and no Min, gives a P1 row with Min 0
		/// and Max 50. Rows of periods missing from PeriodData are dropped.
		/// </summary>
		public static DataTable ExpandData(DataTable MainData, DataTable PeriodData)
		{
			DataTable retVal = new DataTable(MainData.TableName);
			retVal.CaseSensitive = true;
			try
			{
				// Create new columns and rows by copying the main table
				// for the target period (*).
				foreach (DataColumn c in MainData.Columns)
				{
					retVal.Columns.Add(c.ColumnName, c.DataType);
				}
				// Only the "*" rows are used as the template for every period.
				DataRow[] srcRows = MainData.Select("Period='" + PimsValueDefaultPeriod + "'");
				foreach (DataRow r in srcRows)
				{
					DataRow nRow = retVal.NewRow();
					foreach (DataColumn c in MainData.Columns)
					{
						nRow[c.ColumnName] = r[c.ColumnName];
					}
					retVal.Rows.Add(nRow);
				}
				// Cycle through all the periods and copy the data
				// from the main table into the target table.
				foreach (DataRow prow in PeriodData.Rows)
				{
					// Don't really want to copy the data from the
					// target period into anything.
					if (prow[ColumnTag] != System.DBNull.Value)
					{
						string sPeriod = prow[ColumnTag].ToString();
						if (sPeriod != PimsValueDefaultPeriod)
						{
							foreach (DataRow nRow in srcRows)
							{
								DataRow rRow = retVal.NewRow();
								foreach (DataColumn c in MainData.Columns)
								{
									rRow[c.ColumnName] = nRow[c.ColumnName];
								}
								// The template copy keeps every value except its Period, which
								// becomes the current period.
								rRow[ColumnPeriod] = sPeriod;
								retVal.Rows.Add(rRow);
							}

							DataRow[] prRows = MainData.Select("Period='" + sPeriod + "'");
							foreach (DataRow r in prRows)
							{
								// The key filter includes the specific row's own Period, so it
								// only reaches the copies made for this period.
								string lFilter = GetFilter(MainData.TableName, r);
								DataRow[] rows = retVal.Select(lFilter);
								// A period-specific row with no "*" counterpart is appended whole.
								if (rows.Length == 0)
								{
									DataRow nRow = retVal.NewRow();
									foreach (DataColumn c in MainData.Columns)
									{
										nRow[c.ColumnName] = r[c.ColumnName];
									}
									retVal.Rows.Add(nRow);
								}
								foreach (DataRow tgtRow in rows)
								{
									foreach (DataColumn c in MainData.Columns)
									{
										// In the added period we don't want to clobber
										// data that might already be in the result set.
										if (r[c.ColumnName] != System.DBNull.Value)
										{
											tgtRow[c.ColumnName] = r[c.ColumnName];
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
			// Runs even after an exception. A failed expansion therefore returns the rows built so
			// far, all with state Unchanged.
			retVal.AcceptChanges();
			return retVal;
		}
		/// <summary>
		/// Returns the distinct text values of Tag, or of Quality for the "Properties" table, in
		/// row order. DBNull values appear as "". A table without that column gives an empty list.
		/// </summary>
		public static ArrayList GetArrayListOfTags(DataTable srcTable)
		{
			ArrayList retVal = new ArrayList();
			string LookForCol = ColumnTag;
			if (srcTable.TableName == PimsTableProperties)
			{
				LookForCol = ColumnQuality;
			}
			if (!srcTable.Columns.Contains(LookForCol))
			{
				return retVal;
			}
			foreach (DataRow r in srcTable.Rows)
			{
				if (!retVal.Contains(r[LookForCol].ToString()))
				{
					retVal.Add(r[LookForCol].ToString());
				}
			}
			return retVal;
		}
		/// <summary>
		/// Key order is always Period, then Tag, then Quality for BLNPROP and BLNSPEC. GetFilter,
		/// SetPrimaryKeys and DoesRowExistInTable all rely on this order.
		/// </summary>
		public static ArrayList GetPrimaryKeys(string TableName)
		{
			ArrayList pkeys = new ArrayList();
			pkeys.Add(ColumnPeriod);
			pkeys.Add(ColumnTag);
			if (TableName == PimsTableBLNPROP || TableName == PimsTableBLNSPEC)
			{
				pkeys.Add(ColumnQuality);
			}
			return pkeys;
		}
		public static string GetFilter(string TableName, DataRow RowData)
		{
			return GetFilter(TableName, RowData, false);
		}
		/// <summary>
		/// Builds a Select expression from the key columns. For a BLNSPEC row with Period *, Tag
		/// ABC and Quality SUL, the result is Period='*' AND Tag='ABC' AND Quality='SUL'. With
		/// ForAlt set, the row's Alt value stands in for Tag, so the filter finds the row the
		/// alternate tag names.
		/// </summary>
		public static string GetFilter(string TableName, DataRow RowData, bool ForAlt)
		{
			string retVal = "";
			ArrayList pkeys = GetPrimaryKeys(TableName);
			foreach (string s in pkeys)
			{
				if (ForAlt && s == ColumnTag)
				{
					retVal += s + "=" + "'" + RowData[ColumnAltTag] + "'";
				}
				else
				{
					retVal += s + "=" + "'" + RowData[s] + "'";
				}
				// IndexOf finds the position of each key because the keys are distinct, so " AND "
				// goes between keys but not after the last one.
				if (pkeys.IndexOf(s) < (pkeys.Count - 1))
				{
					retVal += " AND ";
				}
			}
			return retVal;
		}
		/// <summary>
		/// Any name other than the three filter names gives an empty string.
		/// </summary>
		public static string GetFilterColumnFromTable(string TableName)
		{
			string filterCol = "";
			if (TableName == FilterGroups)
			{
				filterCol = ColumnGroup;
			}
			else if (TableName == FilterPeriods)
			{
				filterCol = ColumnPeriod;
			}
			else if (TableName == FilterQualities)
			{
				filterCol = ColumnQuality;
			}
			return filterCol;
		}
		/// <summary>
		/// For example, "Min" gives "Attrib__Min".
		/// </summary>
		public static string AttributeColumn(string ColumnName)
		{
			return AttribPrefix + ColumnName;
		}
		public static bool IsAttribCol(string ColumnName)
		{
			if (ColumnName.StartsWith(AttribPrefix))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// GetRowDifferences leaves these result columns out when it compares a row with an
		/// existing base row.
		/// </summary>
		public static bool IsActivityOrMarginalCol(string ColumnName)
		{
			if(ColumnName.Equals(ColumnActivity) || ColumnName.Equals(ColumnMarginalValue))
				return true;
			return false;
		}
		/// <summary>
		/// Adds an int "Attrib__X" column with default 0 (AttribValues.None) for each column X of
		/// the base table, unless one already exists. The loop runs over BaseTable's columns, so
		/// the new columns do not get attribute columns of their own. The input table is not
		/// changed.
		/// </summary>
		public DataTable AddAttributeColumns(DataTable BaseTable)
		{
			DataTable retVal = BaseTable.Copy();
			foreach (DataColumn dCol in BaseTable.Columns)
			{
				if (!retVal.Columns.Contains(AttributeColumn(dCol.ColumnName)))
				{
					DataColumn newCol = new DataColumn(AttributeColumn(dCol.ColumnName), typeof(int));
					newCol.DefaultValue = 0;
					retVal.Columns.Add(newCol);
				}
			}
			retVal.AcceptChanges();
			return retVal;
		}
		/// <summary>
		/// Returns column name to new value for one row. When the base table has a row with the
		/// same key, only changed columns are listed. When it has none, every column is listed,
		/// because the whole row is new. DiffRow must contain every column of BaseTable, or the
		/// lookup by name throws.
		/// </summary>
		public static Hashtable GetRowDifferences(string Table, DataRow DiffRow, DataTable BaseTable)
		{
			Hashtable retVal = new Hashtable();
			string selFormula = GetFilter(Table, DiffRow);
			DataRow[] selRows = BaseTable.Select(selFormula);
			if (selRows.Length != 0)
			{
				foreach (DataColumn c in BaseTable.Columns)
				{
					if (!IsAttribCol(c.ColumnName) && !IsActivityOrMarginalCol(c.ColumnName))
					{
						// DBNull turns into "", so empty cells never count as changes. Equals
						// compares the boxed values, so 10.0 and 10.0 are equal but values of
						// different types are not.
						if (DiffRow[c.ColumnName].ToString() != ""
							&& !DiffRow[c.ColumnName].Equals(selRows[0][c.ColumnName]))
						{
							retVal.Add(c.ColumnName, DiffRow[c.ColumnName]);
						}
					}
				}
			}
			else
			{
				// A new row lists every column except the attribute columns, empty ones included.
				// Activity and MarginalValue are listed here as well.
				foreach (DataColumn c in BaseTable.Columns)
				{
					if (!IsAttribCol(c.ColumnName))
					{
							retVal.Add(c.ColumnName, DiffRow[c.ColumnName]);
					}
				}
			}
			return retVal;
		}
		/// <summary>
		/// Concatenates the two arrays, changed rows first and then added rows; two empty arrays
		/// give an empty result.
		/// </summary>
		public static DataRow[] CombineDataRows(DataRow[] changedRows, DataRow[] addedRows)
		{
			int totalRows = changedRows.Length + addedRows.Length;
			DataRow[] totalArray = new DataRow[totalRows];
			int i = 0;
			foreach (DataRow d in changedRows)
			{
				totalArray[i] = d;
				++i;
			}
			foreach (DataRow d in addedRows)
			{
				totalArray[i] = d;
				++i;
			}
			return totalArray;
		}

        
        /// <summary>
        /// A null or unknown string gives Normal.
        /// </summary>
        public static ScenarioArcType GetArcTypeByString(string ArcType)
		{
			ScenarioArcType ret = ScenarioArcType.Normal;
			if (ArcType == null)
			{
				ret = ScenarioArcType.Normal;
			}
			if (ArcType == ArcTypeParametricLink)
			{
				ret = ScenarioArcType.ParametricLink;
			}
			else if (ArcType == ArcTypeSelectionLink)
			{
				ret = ScenarioArcType.SelectionLink;
			}
			return ret;
		}
		/// <summary>
		/// Reduces a copy of OriginalData to the tags named in SelectionLinkData and takes Min, Max
		/// and Cost from the link rows, or Price for SELL. Each link row with an Alt value adds new
		/// rows. These are copied from the OriginalData rows keyed by the alternate tag and then
		/// overwritten with every same-named column of the link row, Tag included. Example: a link
		/// row with Tag A and Alt B in period * copies the original row B, and the copy then
		/// carries A's Tag, Min, Max and cost.
		/// </summary>
		public static DataTable FormatDataForSelectionLink(string PimsTable, DataTable OriginalData, DataTable SelectionLinkData)
		{
			DataTable retTable = OriginalData.Copy();
			ArrayList SelectionTags = new ArrayList();
			ArrayList AltTags = new ArrayList();
			foreach (DataRow r in SelectionLinkData.Rows)
			{
				if (!SelectionTags.Contains(r[ColumnTag].ToString()))
				{
					SelectionTags.Add(r[ColumnTag].ToString());
				}
				// Only rows with an Alt value are gathered for the second pass.
				if (r[ColumnAltTag] != System.DBNull.Value && !AltTags.Contains(r))
				{
					AltTags.Add(r);
				}
			}
			string costCol = ColumnCost;
			if (PimsTable == PimsTableSELL)
			{
				costCol = ColumnPrice;
			}
			// First remove the rows that are not in the
			// SelectionTags array list then modify the limits
			// and costs/prices of the remaining rows.
			foreach (DataRow r in retTable.Rows)
			{
				// Rows whose tag the link data does not name are deleted. The AcceptChanges call
				// at the end clears them from the table.
				if (SelectionTags.Contains(r[ColumnTag].ToString()))
				{
					string selFormula = GetFilter(PimsTable, r);
					DataRow[] wRows = SelectionLinkData.Select(selFormula);
					// Only the first matching link row supplies the new limits and cost or price.
					if (wRows.Length != 0)
					{
						r[ColumnMin] = wRows[0][ColumnMin];
						r[ColumnMax] = wRows[0][ColumnMax];
						r[costCol] = wRows[0][costCol];
					}
				}
				else
				{
					r.Delete();
				}
			}
			foreach (DataRow rAlt in AltTags)
			{
				string selAlt = GetFilter(PimsTable, rAlt, true);
				// The search runs against OriginalData rather than the reduced copy, so an
				// alternate tag is found even when its own row was deleted above.
				DataRow[] rowOrig = OriginalData.Select(selAlt);
				foreach (DataRow o in rowOrig)
				{
					DataRow nRow = retTable.NewRow();
					// Copy data from Original Data top target table
					foreach (DataColumn c in retTable.Columns)
					{
						nRow[c.ColumnName] = o[c.ColumnName];
					}
					// Copy matching data from SelectionLinkData table to
					// target table.
					foreach (DataColumn c in rAlt.Table.Columns)
					{
						if (retTable.Columns.Contains(c.ColumnName))
						{
							nRow[c.ColumnName] = rAlt[c.ColumnName];
						}
					}
					retTable.Rows.Add(nRow);
				}
			}
			retTable.AcceptChanges();
			return retTable;
		}
		/// <summary>
		/// Lists the columns that keep an "Original__" base copy, by table. BUY has Min, Max and
		/// Cost; SELL has Min, Max and Price; BLNSPEC, CAPS and PROCLIM have Min and Max; BLNPROP
		/// has Value. Other tables have none. IsSavable, IsEditableColumn and HasModifiedColumn
		/// repeat these lists, so changing one means changing all four.
		/// </summary>
		public static bool IsOriginalDataColumn(string ColumnName, string PimsTable)
		{
			bool retVal = false;
			if (PimsTable == PimsTableBUY)
			{
                if (ColumnName == ColumnMin ||
                    ColumnName == ColumnMax ||
                    ColumnName == ColumnCost)
				{
					retVal = true;
				}
			}
			else if(PimsTable == PimsTableSELL)
			{
                if (ColumnName == ColumnMin ||
                    ColumnName == ColumnMax ||
                    ColumnName == ColumnPrice)
				{
					retVal = true;
				}
			}
            else if (PimsTable == PimsTableBLNSPEC)
            {
                if (ColumnName == ColumnMin ||
                    ColumnName == ColumnMax)
                {
                    retVal = true;
                }
            }
            else if (PimsTable == PimsTableBLNPROP)
            {
                if (ColumnName == ColumnValue)
                {
                    retVal = true;
                }
            }
            else if (PimsTable == PimsTableCAPS)
            {
                if (ColumnName == ColumnMin ||
                    ColumnName == ColumnMax)
                {
                    retVal = true;
                }
            }
            else if (PimsTable == PimsTablePROCLIM)
            {
                if (ColumnName == ColumnMin ||
                    ColumnName == ColumnMax)
                {
                    retVal = true;
                }
            }
            return retVal;
		}
		/// <summary>
		/// For example, "Min" becomes "Original__Min".
		/// </summary>
		public static string GetOriginalColumnName(string ColumnName)
		{
			return OriginalColumnPrefix+ColumnName;
		}
		public static bool IsOriginalColumnName(string ColumnName)
		{
			if(ColumnName.StartsWith(OriginalColumnPrefix))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Any name that starts with "Base ", a data column included, counts as a base header.
		/// </summary>
		public static bool IsOriginalColumnHeader(string ColumnName)
		{
			if(ColumnName.StartsWith(OriginalColumnHeaderPrefix))
			{
				return true;
			}
			return false;
		}
		public static string GetModifiedColumn(string ColumnName)
		{
			return ColumnName + ModifiedColumnSuffix;
		}
		/// <summary>
		/// Expects a name that already carries the "Original__" prefix, which it cuts off before
		/// adding "Base ". GetColStyle calls it only after IsOriginalColumnName is true.
		/// </summary>
		public static string GetOriginalColumnHeader(string ColumnName)
		{
			string fixedName = ColumnName.Substring(OriginalColumnPrefix.Length);
			return OriginalColumnHeaderPrefix + fixedName;
		}
		/// <summary>
		/// Turns "Original__Min" into "Base Min" and returns other names unchanged.
		/// </summary>
		public static string ConvertToOriginalColumnNameHeader(string OriginalColumnName)
		{
			string retval = OriginalColumnName;
			if(IsOriginalColumnName(OriginalColumnName))
			{
				retval = OriginalColumnHeaderPrefix + OriginalColumnName.Substring(OriginalColumnPrefix.Length);
			}
			return retval;
		}
		/// <summary>
		/// Turns "Base Min" back into "Original__Min" and returns other names unchanged.
		/// </summary>
		public static string ConvertToOriginalColumnName(string OriginalColumnNameHeader)
		{
			string retval =OriginalColumnNameHeader ;
			if(IsOriginalColumnHeader(OriginalColumnNameHeader))
			{
				retval = OriginalColumnPrefix + OriginalColumnNameHeader.Substring(OriginalColumnHeaderPrefix.Length);
			}
			return retval;
		}
		public static string HelpFile
		{
			get
			{
				// The leading backslash joins the file name to the executable's folder as returned
				// by GetDirectoryName.
				string helpFileName = @"\PIMSWIN.chm";
				return Path.GetDirectoryName(Application.ExecutablePath) + helpFileName;
			}
		}
		/// <summary>
		/// Only a single apostrophe is refused; any other text, longer strings included, is
		/// accepted. GetFilter with ForAlt set also wraps the Alt value in single quotes.
		/// </summary>
		public static bool IsValidAltTagChar(string AltTagChar)
		{
			//An Apostrope is invalid according to GAMS. Everything else is valid (as should be in PIMS).
			if(AltTagChar=="'")
			{
				return false;
			}
			return true;
		}
        /// <summary>
        /// Checks run in this order: key columns, Activate, Bound, any "Modified" column, the
        /// parametric columns (Start, End, Size, Cases, Factor), Text and Alt for alternate-tag
        /// rows, and finally the table's base-value columns. Everything else is not saved,
        /// including Original__ and Attrib__ columns, Activity, MarginalValue, Group and quality
        /// columns.
        /// </summary>
        public static bool IsSavable(string PimsTable, string ColumnName, bool IsAlt)
        {
            //Check to see of the column is a primary key.
            ArrayList pkeys = Utilities.GetPrimaryKeys(PimsTable);
            if (pkeys.Contains(ColumnName))
            {
                return true;
            }
            // Check for the internal columns.
            if (ColumnName == Utilities.ColumnActivate)
            {
                return true;
            }
            if (ColumnName == Utilities.ColumnBound)
            {
                return true;
            }
            // block for parametric data.
            if (IsModifiedColumn(ColumnName))
            {
                return true;
            }
            if (ColumnName == Utilities.ColumnStart ||
                ColumnName == Utilities.ColumnEnd ||
                ColumnName == Utilities.ColumnSize ||
                ColumnName == Utilities.ColumnStep ||
                ColumnName == Utilities.ColumnFactor)
            {
                return true;
            }
            // Check if the user specified an alternate tag
            if (IsAlt)
            {
                if (ColumnName == Utilities.ColumnText ||
                    ColumnName == Utilities.ColumnAltTag)
                {
                    return true;
                }
            }
            bool isMatch = false;
            if (PimsTable == Utilities.PimsTableBUY)
            {
                if (ColumnName == Utilities.ColumnMin ||
                    ColumnName == Utilities.ColumnMax ||
                    ColumnName == Utilities.ColumnCost)
                {
                    isMatch = true;
                }
            }
            else if (PimsTable == Utilities.PimsTableSELL)
            {
                if (ColumnName == Utilities.ColumnMin ||
                    ColumnName == Utilities.ColumnMax ||
                    ColumnName == Utilities.ColumnPrice)
                {
                    isMatch = true;
                }
            }
            else if (PimsTable == Utilities.PimsTableBLNSPEC)
            {
                if (ColumnName == Utilities.ColumnMin ||
                    ColumnName == Utilities.ColumnMax)
                {
                    isMatch = true;
                }
            }
            else if (PimsTable == Utilities.PimsTableBLNPROP)
            {
                if (ColumnName == Utilities.ColumnValue)
                {
                    isMatch = true;
                }
            }
            else if (PimsTable == Utilities.PimsTableCAPS)
            {
                if (ColumnName == Utilities.ColumnMin ||
                    ColumnName == Utilities.ColumnMax)
                {
                    isMatch = true;
                }
            }
            else if (PimsTable == Utilities.PimsTablePROCLIM)
            {
                if (ColumnName == Utilities.ColumnMin ||
                    ColumnName == Utilities.ColumnMax)
                {
                    isMatch = true;
                }
            }

            return isMatch;
        }
        /// <summary>
        /// Unlike IsSavable, key columns and "Modified" columns are never editable. Parametric
        /// nodes allow only Activate, Bound, the parametric columns and, for alternate-tag rows,
        /// Text and Alt. Their table values are refused by the check below, which must stay after
        /// the parametric column check.
        /// </summary>
        public static bool IsEditableColumn(string nodeType, string PimsTable, string ColumnName, bool IsAlt)
        {              
            // Check for the internal columns.
            if (ColumnName == Utilities.ColumnActivate)
            {
                return true;
            }
            // Check if the user specified an alternate tag
            if (IsAlt)
            {
                if (ColumnName == Utilities.ColumnText ||
                    ColumnName == Utilities.ColumnAltTag)
                {
                    return true;
                }
            }
            if (ColumnName == Utilities.ColumnBound)
            {
                return true;
            }
            // block for parametric data.
            if (ColumnName == Utilities.ColumnStart ||
                ColumnName == Utilities.ColumnEnd ||
                ColumnName == Utilities.ColumnSize ||
                ColumnName == Utilities.ColumnStep ||
                ColumnName == Utilities.ColumnFactor)
            {
                return true;
            }
            // Reached only after the columns every node may edit have been accepted.
            if (nodeType == Utilities.NodeTypeParametric)
              return false;

            bool isMatch = false;
            if (PimsTable == Utilities.PimsTableBUY)
            {
                if (ColumnName == Utilities.ColumnMin ||
                    ColumnName == Utilities.ColumnMax ||
                    ColumnName == Utilities.ColumnCost)
                {
                    isMatch = true;
                }
            }
            else if (PimsTable == Utilities.PimsTableSELL)
            {
                if (ColumnName == Utilities.ColumnMin ||
                    ColumnName == Utilities.ColumnMax ||
                    ColumnName == Utilities.ColumnPrice)
                {
                    isMatch = true;
                }
            }
            else if (PimsTable == Utilities.PimsTableBLNSPEC)
            {
                if (ColumnName == Utilities.ColumnMin ||
                    ColumnName == Utilities.ColumnMax)
                {
                    isMatch = true;
                }
            }
            else if (PimsTable == Utilities.PimsTableBLNPROP)
            {
                if (ColumnName == Utilities.ColumnValue)
                {
                    isMatch = true;
                }
            }
            else if (PimsTable == Utilities.PimsTableCAPS)
            {
                if (ColumnName == Utilities.ColumnMin ||
                    ColumnName == Utilities.ColumnMax)
                {
                    isMatch = true;
                }
            }
            else if (PimsTable == Utilities.PimsTablePROCLIM)
            {
                if (ColumnName == Utilities.ColumnMin ||
                    ColumnName == Utilities.ColumnMax)
                {
                    isMatch = true;
                }
            }

            return isMatch;
        }
		/// <summary>
		/// A row counts as an alternate-tag row whenever its table has an Alt column and the value
		/// is not DBNull; an empty string counts too.
		/// </summary>
		public static bool IsAltRow(DataRow Row)
		{
			if (!Row.Table.Columns.Contains(Utilities.ColumnAltTag))
			{
				return false;
			}
			if (Row[Utilities.ColumnAltTag] == System.DBNull.Value)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Wildcards are replaced only when the parent node is a selection node. A null or empty
		/// formula comes back unchanged. The tag is replaced before the period, and parentNode must
		/// be set whenever the formula is not empty.
		/// </summary>
		public static string RemoveWildcards(string SelFormula,ScenarioNode parentNode,XmlElement ParentXmlElement, XmlDocument XmlDoc )
		{
			string RetVal = SelFormula;
			if (SelFormula!= null && SelFormula!= string.Empty)
			{
				string sParentType = parentNode.GetScenarioNodeType();
				if (sParentType.Equals(NodeTypeSelection) )
				{
					RetVal = RemoveWildcardTag(SelFormula,ParentXmlElement,XmlDoc);
					RetVal = RemoveWildcardPeriod(RetVal,parentNode);
				}
			}
			return RetVal;
		}
		/// <summary>
		/// Finds the case whose ID equals the Parent attribute of ParentXmlElement. It takes the
		/// first row of that case's SELL, BUY or CAPS change table and puts that row's Tag in place
		/// of every %Tag%. Example: a first changed row with Tag ABC turns each %Tag% into ABC. If
		/// a step finds nothing, the formula is returned unchanged, as it is when Parent is not an
		/// integer.
		/// </summary>
		public static string RemoveWildcardTag(string SelFormula,XmlElement ParentXmlElement, XmlDocument XmlDoc )
		{
			string RetVal = SelFormula;
			if (!SelFormula.Contains(ReplacementTextTag)) { return RetVal; }
			if (ParentXmlElement != null && XmlDoc !=null)
			{
				XmlNode parentAttribute = ParentXmlElement.Attributes.GetNamedItem(Utilities.XMLAttributeParent);
				int lParentId = 0;
				if (int.TryParse(parentAttribute.Value, out lParentId))
				{
					string myParentXPath = "//" + XMLElementCase + "[@" + XMLElementID +"='" + lParentId.ToString() + "']";
					string base_xpath_sell = myParentXPath + "/" + Utilities.XMLElementChanges 
						+ "/" +Utilities.XMLElementTable + "[@"+ Utilities.XMLAttributeName+"='SELL']";
					string base_xpath_prch = myParentXPath + "/" + Utilities.XMLElementChanges 
						+ "/" +Utilities.XMLElementTable + "[@"+ Utilities.XMLAttributeName+"='BUY']";
					string base_xpath_caps = myParentXPath + "/" + Utilities.XMLElementChanges 
						+ "/" +Utilities.XMLElementTable + "[@"+ Utilities.XMLAttributeName+"='CAPS']";

					// The XPath union returns nodes in document order, so whichever of the three
					// tables comes first in the case is used.
					XmlNodeList myChangesTableNodeList = XmlDoc.SelectNodes(base_xpath_sell + " | " + base_xpath_prch + " | " +base_xpath_caps );
					if (myChangesTableNodeList!= null && myChangesTableNodeList.Count>0)
					{
						XmlNode myChangesTableNode=myChangesTableNodeList[0] ;
						// Only the first child of the change table is read; other changed rows are
						// ignored.
						XmlNode myChangesRowNode=myChangesTableNode.ChildNodes[0] ;
						if (myChangesRowNode != null)
						{
							XmlNode myAttribute= myChangesRowNode.Attributes.GetNamedItem(Utilities.ColumnTag);
							if (myAttribute!=null)
							{
								string sTag =myAttribute.Value ;
								if (sTag != null)
								{
									RetVal=SelFormula.Replace(ReplacementTextTag,sTag);
								}
							}
						}
					}
				}
			}
			return RetVal;
		}
		/// <summary>
		/// Each expression holding %Period% becomes a conjunction over every period except "*".
		/// Example: X_%Period%&gt;5 with periods P1 and P2 becomes (X_P1&gt;5 &amp;&amp;
		/// X_P2&gt;5). The order of terms follows Hashtable enumeration, which is not defined. With
		/// "*" as the only period, the expression keeps its wildcard.
		/// </summary>
		public static string RemoveWildcardPeriod(string SelFormula,ScenarioNode CurNode)
		{
			string RetVal=SelFormula;
			string sEnumeratedList="";
			if (!SelFormula.Contains(ReplacementTextPeriod)) { return RetVal; }
			// Period names come from the node's own PERIODS table, not from the XML document.
			DataTable tablePERIODS = CurNode.GetData(PimsTablePERIODS);
			Hashtable Periods = Utilities.GetPeriods(tablePERIODS);
			if (Periods == null) {return RetVal; }
			
			//Find all the expressions containing the Period wildcard
			ArrayList PeriodExpressions =FindPeriodExpressions(SelFormula);
			if (PeriodExpressions.Count == 0) { return RetVal; }
			for (int i=0;i<PeriodExpressions.Count;i++)
			{
				int iTermsDone=0;
				sEnumeratedList="";
				foreach (string sPeriod in  Periods.Keys)
				{
					if (!sPeriod.Equals(Utilities.PimsValueDefaultPeriod))
					{
						//replace wildcard with period names.
						string myExp=(string)PeriodExpressions[i];
						myExp=myExp.Replace(ReplacementTextPeriod,sPeriod);
						//construct a final period expression to use.
						if (iTermsDone==0)
						{
							sEnumeratedList+=myExp;
						}
						else
						{
							sEnumeratedList=sEnumeratedList+" && " +myExp;
						}
						iTermsDone++;
					}
				}
				//replace the expression with the enumerated list.
				if (iTermsDone>0)
				{
					// String.Replace changes every occurrence of the expression text in the
					// formula, so identical expressions are all expanded at once.
					RetVal=RetVal.Replace((string)PeriodExpressions[i],"("+sEnumeratedList+")");
				}				
			}
			return RetVal;
		}
		/// <summary>
		/// Splits the formula at each '&amp;' and '|' character and keeps the trimmed pieces that
		/// contain %Period%. Example: A_%Period%&gt;1 &amp;&amp; B&gt;2 || C_%Period%&lt;3 yields
		/// A_%Period%&gt;1 and C_%Period%&lt;3. "&amp;&amp;" and "||" leave empty pieces that are
		/// skipped. Parentheses next to a term stay part of the piece, and RemoveWildcardPeriod
		/// then matches that exact text.
		/// </summary>
		public static ArrayList FindPeriodExpressions(string SelFormula)
		{
			string separator="&|";
			char[] termSep=separator.ToCharArray();
			string[] terms=SelFormula.Split(termSep);
			ArrayList arrayPeriod= new ArrayList();
			foreach (string s in  terms)
			{
				string stemp=s;
				if (stemp.Contains(Utilities.ReplacementTextPeriod))
				{
					stemp=stemp.Trim();
					if (stemp.StartsWith("&") || stemp.StartsWith("|"))
					{
						stemp=stemp.Substring(1);
					}
					if (stemp.EndsWith("&")|| stemp.EndsWith("|"))
					{
						stemp=stemp.Substring(0,stemp.Length-1);
					}
					arrayPeriod.Add(stemp); 
				}
			}
			return arrayPeriod;
		}
		/// <summary>
		/// Only key columns that exist are used; the array is cut to those found.
		/// </summary>
		public static void  SetPrimaryKeys(DataTable BaseTable)
		{
			// Key columns are taken in GetPrimaryKeys order, so Rows.Contains and Rows.Find must
			// get values in that order. Setting PrimaryKey throws if existing rows repeat a key or
			// hold null in a key column. When no key column exists, any previous key is left in
			// place.
			ArrayList pkeys= GetPrimaryKeys(BaseTable.TableName);
			int i=0;
			DataColumn[] pCols = new DataColumn[pkeys.Count];
			foreach (string s in pkeys)
			{
				if (BaseTable.Columns.Contains(s))
				{
					DataColumn pCol = BaseTable.Columns[s];
					pCols[i++] = pCol;
				}
			}
			Array.Resize(ref pCols, i);
			if (pCols.Length != 0)
			{
				BaseTable.PrimaryKey = pCols;
			}
		}
		public static void RemovePrimaryKeys(DataTable BaseTable)
		{
			// Rows.Contains and Rows.Find need a key again before their next use, which
			// SetPrimaryKeys can restore.
			BaseTable.PrimaryKey = null;
		}
		/// <summary>
		/// Builds key values in GetPrimaryKeys order from the attributes of an XML row. Tag is
		/// taken from Alt when Alt is present and non-empty. Period is always "*" whenever a Period
		/// attribute exists. Example: a BUY row with Tag A, Alt B and Period P1 gives the key ["*",
		/// "B"]. Missing attributes leave empty slots at the end of the array.
		/// </summary>
		public static bool DoesRowExistInTable(XmlNode rowNode, DataTable BaseTable)
		{
			bool retVal = false;
			try
			{
				ArrayList pkeys = GetPrimaryKeys(BaseTable.TableName);
				int i = 0;
				string[] pKeyValues = new string[pkeys.Count];
				foreach (string s in pkeys)
				{
					string fName = s;
					if (s.Equals(ColumnTag))
					{
						XmlNode useAlt = rowNode.Attributes[Utilities.ColumnAltTag];
						if (useAlt != null && useAlt.Value != "")
						{
							fName = Utilities.ColumnAltTag;
						}
					}
					XmlNode matchingAttrib = rowNode.Attributes[fName];
					if (matchingAttrib != null)
					{
						if (s.Equals(ColumnPeriod))
						{
							pKeyValues[i++] = PimsValueDefaultPeriod;
						}
						else
						{
							pKeyValues[i++] = matchingAttrib.Value;
						}
					}
				}
				// Needs a primary key on BaseTable, normally set by SetPrimaryKeys, with as many
				// columns as values. Otherwise Contains throws; the message is shown and false is
				// returned.
				if (BaseTable.Rows.Contains(pKeyValues))
				{
					return true;
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
			return retVal;
		}
		/// <summary>
		/// True only for Min, Max, Cost and Price when the value's text equals its Original__
		/// copy's text, so two DBNulls count as equal. Value in BLNPROP always gives false,
		/// although XmlParseData gives it a base copy.
		/// </summary>
		public static bool IsSameAsBase(DataRow changedRow, string columnName)
		{
			return (hasBaseColunm(columnName) &&
				changedRow[columnName].ToString() == changedRow[GetOriginalColumnName(columnName)].ToString());
		}
		public static bool hasBaseColunm(string ColumnName)
		{
			if (ColumnName == Utilities.ColumnMin ||
				ColumnName == Utilities.ColumnMax ||
				ColumnName == Utilities.ColumnCost ||
				ColumnName == Utilities.ColumnPrice)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Node type decides first. Parametric nodes mark Factor, Start, End, Size, Cases and Alt,
		/// and evaluation nodes mark Bound, whatever the table. Other nodes use the table's
		/// base-value columns, and selection nodes also mark Alt in BUY and SELL.
		/// </summary>
		public static bool HasModifiedColumn(string ColumnName, string tableName, string nodeType)
		{
			bool hasMod = false;
			if (nodeType.Equals(Utilities.NodeTypeParametric))
			{
				if (ColumnName == Utilities.ColumnFactor || 
					ColumnName == Utilities.ColumnStart ||
					ColumnName == Utilities.ColumnEnd ||
					ColumnName == Utilities.ColumnSize ||
					ColumnName == Utilities.ColumnStep ||
					ColumnName == Utilities.ColumnAltTag)
				{
					hasMod = true;
				}
			}
			else if (nodeType.Equals(Utilities.NodeTypeEvaluation))
			{
				if (ColumnName == Utilities.ColumnBound)
				{
					hasMod = true;
				}
			}		
			else if (tableName.Equals(PimsTableBUY))
			{
				if (nodeType.Equals(Utilities.NodeTypeSelection) && ColumnName==Utilities.ColumnAltTag)
				{
					hasMod = true;
				}
				if (ColumnName == Utilities.ColumnMin ||
					ColumnName == Utilities.ColumnMax ||
					ColumnName == Utilities.ColumnCost)
				{
					hasMod = true;
				}

			}
			else if (tableName.Equals(PimsTableSELL))
			{
				if (nodeType.Equals(Utilities.NodeTypeSelection) && ColumnName==Utilities.ColumnAltTag)
				{
					hasMod = true;
				}
				if (ColumnName == Utilities.ColumnMin ||
					ColumnName == Utilities.ColumnMax ||
					ColumnName == Utilities.ColumnPrice)
				{
					hasMod = true;
				}
			}		
			else if (tableName.Equals(PimsTableCAPS) || tableName.Equals(PimsTablePROCLIM) || tableName.Equals(PimsTableBLNSPEC))
			{
				if (ColumnName == Utilities.ColumnMin ||
					ColumnName == Utilities.ColumnMax)
				{
					hasMod = true;
				}
			}		
			else if (tableName.Equals(PimsTableBLNPROP) && ColumnName == Utilities.ColumnValue)
			{
				hasMod = true;
			}
			return hasMod;			
		}
		/// <summary>
		/// Any name ending in "Modified" matches, including names that none of the constants above
		/// define.
		/// </summary>
		public static bool IsModifiedColumn(string ColumnName)
		{
			if(ColumnName.EndsWith(Utilities.ModifiedColumnSuffix))
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Matches only Original__Min, Original__Max, Original__Cost and Original__Price;
		/// Original__Value gives false.
		/// </summary>
		public static bool IsBaseColunm(string ColumnName)
		{
			if(ColumnName==Utilities.GetOriginalColumnName(Utilities.ColumnMin)
				||ColumnName==Utilities.GetOriginalColumnName(Utilities.ColumnMax)
				||ColumnName==Utilities.GetOriginalColumnName(Utilities.ColumnCost)
				||ColumnName==Utilities.GetOriginalColumnName(Utilities.ColumnPrice) )
			{
				return true;
			}
			return false;
		}
    }
}
