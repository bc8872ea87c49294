/*
 * Models one node of a scenario graph that takes PIMS case data from its parent nodes, draws
 * itself on the SET canvas, and saves itself to and loads itself from SET XML. Data flows down the
 * arcs: GetData pulls each parent's fully applied table into BaseData through GetParentData,
 * caches it until IsChanged is set again, and then applies this node's own DeltaData edits.
 * IsChanged is shared invalidation state, and setting it true cascades to every descendant so that
 * their caches reload on their next GetData. Loading takes two calls: CreateScenarioNodeFromXML
 * builds the right subclass with its position and ID, and RefreshScenarioNode later fills in
 * selections, notes and delta rows from the parents' base table. Drawing needs SetGraphicsValues
 * to run before the other Draw and hit-test helpers, because they read the sizes it stores.
 */
using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using System.Collections;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	/// <summary>
	/// Virtual members such as Title, Contents, GetData and GetScenarioNodeType give the base
	/// behaviour, and several methods here also branch on the concrete subclass with is checks, so
	/// a new node type may need changes in those places too.
	/// </summary>
	public class ScenarioNode : ISelectableScenarioObject , System.IComparable
	{
    /// <summary>
    /// Taken from SETSettings.Singleton.CurrentNodeID at construction and replaced by the saved ID
    /// when loading; RefreshScenarioNode finds this node's XML by it, and IsCircular compares
    /// against it.
    /// </summary>
    public int NodeID;
    /// <summary>
    /// ID of the parent whose incoming arc supplies the execution logic in GenerateSelXMLNode; it
    /// stays 0 until set.
    /// </summary>
    public int ParentNodeID = 0;
    /// <summary>
    /// Null after the default constructor; X, Y, Z and SaveXML dereference it, so a node made that
    /// way needs Position assigned before use.
    /// </summary>
    private Point3D m_Position = null;
    private ArrayList ArcsIn;
    private ArrayList ArcsOut;
    /// <summary>
    /// Toggled by ChangeGenerate and saved as the Generate element; DrawGenerate crosses the box
    /// when it is true.
    /// </summary>
    protected bool Generate = true; // Allow PIMS Case Generation
    private bool m_IsSelected = false;
    /// <summary>
    /// Starts true so the first GetData fetches parent data instead of trusting an empty cache.
    /// </summary>
    private bool m_IsChanged = true;
    public string PimsTable = "";
    /// <summary>
    /// Column names chosen for display; each one is saved as its own element and merged back on
    /// load without duplicates.
    /// </summary>
    public ArrayList SelectedColumns;
    public string SelectedFilter = "";
    /// <summary>
    /// Maps a filter name to an ArrayList of item strings.
    /// </summary>
    public Hashtable SelectedFilterItems;
    /// <summary>
    /// Caches the parents' tables by table name; GetParentData refills it, and ApplyOverrides works
    /// on the table for the current PimsTable.
    /// </summary>
    protected DataSet BaseData; // Base Table
    /// <summary>
    /// This node's own edit rows, using the base table's schema plus the flag columns from
    /// AddExtraColumns; these are the rows SaveXML writes.
    /// </summary>
    public DataTable DeltaData;
    /// <summary>
    /// Activated rows from the DeltaData of the single selection-link parent, filled by
    /// GetParentSelectionData.
    /// </summary>
    public DataTable ParentSelectionData;
    public DataTable newAltTagsTable = null;
    protected bool WasUpdated = false; // Was updated on user form
    /// <summary>
    /// Both tables are keyed by PimsTable, so each table name keeps its own sort columns and
    /// direction.
    /// </summary>
    protected Hashtable sortOrderMembers;
    protected Hashtable sortAscendMembers;
    protected ArrayList m_Notes = null;
    protected ScenarioGraph Graph; // Parent Graph
    /// <summary>
    /// Default size until SetGraphicsValues recomputes both from the measured text on each draw;
    /// WithinBounds uses whatever values were stored last.
    /// </summary>
    public int Width = 100;
    public int Height = 60;
    protected string m_UserTitle = "";

    protected System.Drawing.Brush NodeBrush;
    protected System.Drawing.Brush BackGroundBrush;
    protected System.Drawing.Brush TextBrush;
    protected System.Drawing.Pen NodePen;
    protected System.Drawing.Pen TextPen;
    protected const int CornerSize = 10;

    // internal variables that determine sizes for displaying node
    protected int HeightTitle = 0;
    protected int HeightContents = 0;
    protected int HeightGenerate = 0;
    protected int HeightBuffer = 0;
    protected int WidthTitle = 0;
    protected int WidthContents = 0;
    protected int WidthGenerate = 0;
    protected int WidthBuffer = 0;

    public string sVersion;

    /// <summary>
    /// Static and so shared by every node, yet each constructor assigns a new ResourceManager to
    /// it.
    /// </summary>
    private static ResourceManager rm;

    /// <summary>
    /// Constructor of scenario node.
    /// </summary>
    public ScenarioNode(double PositionX, double PositionY, double PositionZ, ScenarioGraph ParentGraph)
            : this()
        {
            // The chained default constructor runs first and sets these to null, so they are
            // filled in here afterwards.
            m_Position = new Point3D(PositionX, PositionY, PositionZ);
            Graph = ParentGraph;
        }

        /// <summary>
        /// Default constructor of scenario node.
        /// </summary>
        public ScenarioNode()
        {
            // Makes resource lookups through rm use the same culture as number and date
            // formatting; this changes the whole current thread, not only this node.
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            rm = new ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", Assembly.GetExecutingAssembly());

            m_Position = null;
            Graph = null;
            // The ID comes straight from SETSettings; CreateScenarioNodeFromXML and UpdateFormData
            // overwrite it afterwards.
            NodeID = SETSettings.Singleton.CurrentNodeID;

            ArcsIn = new System.Collections.ArrayList();
            ArcsOut = new System.Collections.ArrayList();

            m_IsSelected = false;

            NodeBrush = new System.Drawing.SolidBrush(Utilities.DefaultNodeColor);
            BackGroundBrush = new System.Drawing.SolidBrush(Utilities.BackGroundColor);
            NodePen = new System.Drawing.Pen(Utilities.DefaultNodeColor);
            TextBrush = new System.Drawing.SolidBrush(Utilities.TextColor);
            TextPen = new System.Drawing.Pen(Utilities.TextColor);

            PimsTable = "";
            SelectedColumns = new System.Collections.ArrayList();
            SelectedFilter = "";
            SelectedFilterItems = new System.Collections.Hashtable();

            BaseData = new DataSet("BaseData");
            DeltaData = new DataTable("DeltaData");

            sortOrderMembers = new Hashtable();
            sortAscendMembers = new Hashtable();
            // Goes through the property, which only stores the list.
            Notes = new ArrayList();

            // Stored as text; IsOldSetFile parses it as an integer when deciding which fixups
            // apply to loaded delta rows.
            sVersion = SETSettings.Version.ToString();

            newAltTagsTable = null;
		}

		public virtual string Title
		{
			get
			{   
				// Localized fixed label; DrawTitle puts m_UserTitle under it.
				return rm.GetString("Scenario");
			}
		}

		protected virtual string Contents
		{
			get
			{
				// Text shown in the node body; the base node reports that nothing has changed.
				return Utilities.NoChanges;
			}
		}

		public bool IsChanged
		{
			get { return m_IsChanged; }
			set
			{
				m_IsChanged = value;
				// Only true propagates: each child is set true, which in turn reaches every
				// descendant, so their cached BaseData reloads on their next GetData. Setting
				// false touches only this node.
				if (m_IsChanged)
				{
					// invalidate children
					foreach (ScenarioNode node in GetChildren())
					{
						node.IsChanged = true;
					}
				}
			}
		}

		public ArrayList SortOrder
		{
			get
			{
				ArrayList arl = new ArrayList();
				// Looks up the list for the current PimsTable. With no entry, an empty ArrayList
				// that is not stored comes back, so adding to the result does not change the
				// stored order.
				if (sortOrderMembers.Contains(PimsTable))
				{
					IDictionaryEnumerator IDE = sortOrderMembers.GetEnumerator();
					while(IDE.MoveNext())
					{
						if (IDE.Key.ToString() == PimsTable)
						{
							arl = (ArrayList) IDE.Value;
						}
					}
				}
				return arl;
			}
			set
			{
				// Each value is stored under the PimsTable in effect at the time, so PimsTable
				// must be set before assigning, as RefreshScenarioNodeFromXML does.
				if (sortOrderMembers.Contains(PimsTable))
				{
					sortOrderMembers.Remove(PimsTable);
				}
				sortOrderMembers[PimsTable] = value;
			}
		}

		public bool SortAscend
		{
			get
			{
				// Defaults to ascending when the current table has no stored direction.
				bool SortIt = true;
				if (sortAscendMembers.Contains(PimsTable))
				{
					IDictionaryEnumerator IDE = sortAscendMembers.GetEnumerator();
					while(IDE.MoveNext())
					{
						if (IDE.Key.ToString() == PimsTable)
						{
							SortIt = (bool) IDE.Value;
						}
					}
				}
				return SortIt;
			}
			set
			{
				if (sortAscendMembers.Contains(PimsTable))
				{
					sortAscendMembers.Remove(PimsTable);
				}
				sortAscendMembers[PimsTable] = value;
			}
		}

		public System.Collections.ArrayList Notes
		{
			get
			{
				return m_Notes;
			}
			set
			{
				m_Notes = value;
			}
		}

		#region ISelectableScenarioObject Members

		public System.Collections.IList GetArcsIn
		{
			get
			{
				return ArcsIn;
			}
		}

		public System.Collections.IList GetArcsOut
		{
			get
			{
				return ArcsOut;
			}
		}

		public double X
		{
			get
			{
				// Reads through Position, so it throws while the node has no position.
				return Position.X;
			}
			set
			{
				Position.X = value;
			}
		}

		public double Y
		{
			get
			{
				return Position.Y;
			}
			set
			{
				Position.Y = value;
			}
		}

		public double Z
		{
			get
			{
				return Position.Z;
			}
			set
			{
				Position.Z = value;
			}
		}

		public bool IsSelected
		{
			get
			{
				return m_IsSelected;
			}
			set
			{
				m_IsSelected = value;
			}
		}

		public Point3D Position
		{
			get
			{
				return m_Position;
			}
			set
			{
				// Null is rejected, which keeps m_Position non-null once set; the default
				// constructor still leaves it null.
				if (value == null)
					throw new ArgumentNullException();
				m_Position = value;
			}
		}

		#endregion

		#region Public Methods

		public ScenarioNode[] AccessibleNodes
		{
			get
			{
				// Sized to the out-arc count and filled in arc order with each arc's end node;
				// three arcs give three entries even if two of them point at the same node.
				ScenarioNode[] nodes = new ScenarioNode[ArcsOut.Count];
				int i = 0;
				foreach (ScenarioArc arc in GetArcsOut)
				{
					nodes[i++] = arc.EndNode;
				}
				return nodes;
			}
		}

		public object Clone()
		{
			// Create node
			ScenarioNode scenarioNode;
			// Only the coordinates and graph are carried over; the copy gets its NodeID from
			// settings and empty selections, tables and arcs, like any newly built node.
			scenarioNode = new ScenarioNode(this.X,
								   this.Y,
								   this.Z,
								   this.Graph);	
			
			return scenarioNode;
		}

		// Is circular reference
		public bool IsCircular()
		{
			// Searches depth-first from each child for a path that returns to this node's NodeID.
			// Example: arcs 1→2→3→1 make node 1 return true when node 3 sees StartNodeID 1.
			foreach (ScenarioArc arc in GetArcsOut)
			{
				if (arc.EndNode.IsCircular(NodeID))
					return true;
			}
			return false;
		}

		public bool IsCircular(int StartNodeID)
		{
			// Reaching the start ID on any path means a cycle closes there.
			if (NodeID == StartNodeID)
				return true;
			foreach (ScenarioArc arc in GetArcsOut)
			{
				if (arc.EndNode.IsCircular(StartNodeID))
					return true;
			}
			return false;
		}

		// bounds don't have to be changed with scaling

		// is the point inside node's WithinBounds
		public bool WithinBounds(double PosX, double PosY)
		{
      // Inclusive test in graph coordinates, using the last stored Width and Height; with X=10 and
      // Width=100, any PosX from 10 to 110 counts as inside.
      if (PosX >= X && PosX <= X + Width &&
        PosY >= Y && 
        PosY <= Y + Height)
        return true;
      return false;
		}

		public bool HitGenerate(double PosX, double PosY)
		{
      
			// Turns canvas coordinates into graph coordinates by undoing the translation and the
			// scale; with a translation of 50 and a scale of 2, PosX 250 becomes 100.
			PosX = (PosX-SETSettings.Singleton.GraphTranslateX)/SETSettings.Singleton.GraphScale;
			PosY = (PosY-SETSettings.Singleton.GraphTranslateY)/SETSettings.Singleton.GraphScale;
			// This is the same square that DrawGenerate outlines, so it depends on HeightGenerate
			// from the latest SetGraphicsValues; before any draw that value is 0 and the square
			// shrinks to a point.
			float Dimn = (float)Utilities.ScaleGenerateBox
				*HeightGenerate;
			// The square's bottom-right corner sits WidthBuffer (6) to the left of and
			// HeightBuffer (2) above the node's bottom-right corner.
			if (PosX >= X + Width - WidthBuffer - Dimn &&
				PosX <= X + Width - WidthBuffer &&
				PosY >= Y + Height - HeightBuffer - Dimn &&
				PosY <= Y + Height - HeightBuffer)
				return true;
			return false;
		}

		/// <summary>
		/// This function draws the shapes defining Pims Case Objects on the
		/// SET drawing canvas.
		/// Also displays text and a toggle box for the number of cases to 
		/// generate.
		/// Note: make sure only the objects having geometric shapes have their
		/// original DrawNode methods overriden or replaced with their own DrawNode
		/// methods.
		/// This method internally calls DrawBox, DrawContents and DrawGenerate.
		/// SetGraphicsValues should always be called before the above mentioned
		/// functions in order to set the sizes of respective node items.
		/// </summary>
		/// <param name="g">Graph's graphics object where object is drawn.</param>
		public virtual void DrawNode(Graphics g)
		{
			// Must run first: the Draw helpers read the heights, widths and pen width it stores,
			// and it also resizes the node.
			SetGraphicsValues(g);
			DrawBox(g);
			DrawTitle(g);
			DrawContents(g);
			// Evaluation nodes get no generate box.
			if (!(this is ScenarioNodeEvaluation))
				DrawGenerate(g);
		}

		protected void SetGraphicsValues(Graphics g)
		{
			// Selection changes only the outline pen's width.
			NodePen.Width = (IsSelected?Utilities.WidthSelected:Utilities.WidthUnselected);
			GetSizesTitle(g, out HeightTitle, out WidthTitle);
			GetSizesContents(g, out HeightContents, out WidthContents);
			GetSizesGenerate(g, out HeightGenerate, out WidthGenerate);
			GetSizesBuffer(out HeightBuffer, out WidthBuffer);
			// With a title 14, contents 28 and generate area 14 pixels high, Height = 56 + 5×2 =
			// 66; widths of 80, 120 and 95 give Width = 120 + 2×6 = 132.
			Height = HeightTitle + HeightContents + HeightGenerate
				+ 5 * HeightBuffer;
			Width = Math.Max(WidthTitle, 
				Math.Max(WidthContents, WidthGenerate)) + 2 * WidthBuffer;
    }

		protected void GetSizesTitle(Graphics g, out int Height, out int Width)
		{
			string TitleText = Title;
			// A user title goes on a second line under the fixed title, and DrawTitle builds the
			// same string, so the measured and drawn sizes match.
			if (m_UserTitle != String.Empty)
				TitleText = TitleText + "\n" + m_UserTitle;
			SizeF size = g.MeasureString(TitleText, Utilities.DefaultFont);
			// Sizes are truncated to whole pixels.
			Height = (int)(size.Height);
			Width = (int)(size.Width);
		}

		protected void GetSizesContents(Graphics g, out int Height, out int Width)
		{
			// for text boxes and data if any
			SizeF size = g.MeasureString(Contents, Utilities.DefaultFont);
			Height = (int)(size.Height);
			Width = (int)(size.Width);
		}

		protected void GetSizesGenerate(Graphics g, out int Height, out int Width)
		{
			// for toggle button and label
			SizeF size = g.MeasureString(Utilities.GenerateText + " " 
				+ GetNumberOfCases().ToString(), Utilities.DefaultFont);
			Height = (int)(size.Height);
			// Room for the square toggle box plus a small gap is added to the text width: (0.2 +
			// ScaleGenerateBox) times the text height, truncated. If the factor were 0.8 and the
			// height 15, this would add 15 pixels.
			Width = (int)(size.Width) + (int)((0.2+Utilities.ScaleGenerateBox)*Height);
		}

		protected void GetSizesBuffer(out int Height, out int Width)
		{
			// Fixed padding of 2 pixels vertically and 6 horizontally, used by every layout and
			// hit-test calculation.
			Height = 2;
			Width = 6;
		}

		protected void DrawBox(Graphics g)
		{
			//BackGround Box
			g.FillPie(BackGroundBrush, (int)(X), (int)(Y),
				CornerSize, CornerSize, 180, 90);
			// Each corner is a quarter disc of diameter CornerSize; GDI+ angles run clockwise from
			// the positive x-axis, so 180, 270, 0 and 90 start the top-left, top-right,
			// bottom-right and bottom-left quarters. The literals 10 and 5 match CornerSize and
			// half of it, so all of them would have to change together.
			g.FillPie(BackGroundBrush, (int)(X + Width - 10), (int)(Y),
				CornerSize, CornerSize, 270, 90);
			g.FillPie(BackGroundBrush, (int)(X + Width - 10),
				(int)(Y + Height - 10),
				CornerSize, CornerSize, 0, 90);
			g.FillPie(BackGroundBrush, (int)(X), (int)(Y + Height - 10),
				CornerSize, CornerSize, 90, 90);

			// Three rectangles fill the rest: left and right strips between the corners, and a
			// full-height centre band.
			g.FillRectangle(BackGroundBrush, (int)X, 
				(int)Y + 5, 5, Height - CornerSize);
			g.FillRectangle(BackGroundBrush, (int)X + 5,
				(int)Y, Width - CornerSize, Height);
			g.FillRectangle(BackGroundBrush, (int)X + Width - 5, 
				(int)Y + 5, 5, Height - CornerSize);
			// Rectangular Shape
			g.DrawArc(NodePen, (int)X, (int)Y, CornerSize, CornerSize, 180, 90);
			// The outline is traced clockwise, alternating corner arcs with straight edges that
			// start and stop 5 pixels in from each corner.
			g.DrawLine(NodePen, (int)X + 5, (int)Y, (int)(X + Width - 5), (int)Y);
			g.DrawArc(NodePen, (int)(X + Width - 10), (int)Y, 
				CornerSize, CornerSize, 270, 90);
			g.DrawLine(NodePen, (int)(X + Width), (int)Y + 5,
				(int)(X + Width), (int)(Y + Height - 5));
			g.DrawArc(NodePen, (int)(X + Width - 10), 
				(int)(Y + Height - 10),
				CornerSize, CornerSize, 0, 90);
			g.DrawLine(NodePen, (int)(X + Width - 5), (int)(Y + Height),
				(int)X + 5, (int)(Y + Height));
			g.DrawArc(NodePen, (int)X, (int)(Y + Height - 10),
				CornerSize, CornerSize, 90, 90);
			g.DrawLine(NodePen, (int)X, (int)(Y + Height - 5), 
				(int)X, (int)Y + 5);
			// Insert a line
			g.DrawLine(NodePen, (int)(X),
				(int)(Y + HeightTitle + 2 * HeightBuffer),
				(int)(X + Width),
				(int)(Y + HeightTitle + 2 * HeightBuffer));
		}

		protected void DrawTitle(Graphics g)
		{
			string TitleText = Title;
			if (m_UserTitle != String.Empty)
				TitleText = TitleText + "\n" + m_UserTitle;
			// Drawn one buffer in from the top-left corner, 6 pixels right and 2 down.
			g.DrawString(TitleText, Utilities.DefaultFont,
				TextBrush, (float)(X + WidthBuffer), (float)(Y + HeightBuffer));
		}

		protected void DrawContents(Graphics g)
		{
			g.DrawString(Contents, Utilities.DefaultFont, TextBrush,
				(float)(X + WidthBuffer),
				(float)(Y + HeightTitle + 2 * HeightBuffer));
		}

		protected void DrawGenerate(Graphics g)
		{
			float Dimn = (float)Utilities.ScaleGenerateBox
				*HeightGenerate;
			// The label ends where the measured width of the generate area ends, and
			// GetSizesGenerate widened that width so the text stops short of the toggle box at the
			// bottom-right.
			g.DrawString(Utilities.GenerateText + " " 
				+ GetNumberOfCases().ToString(),	
				Utilities.DefaultFont, TextBrush,
				(float)(X + Width - WidthBuffer - WidthGenerate),
				(float)(Y + Height - HeightBuffer - HeightGenerate));
			// Outlines the same square that HitGenerate tests.
			g.DrawRectangle(TextPen, (int)(X + Width - WidthBuffer - Dimn), 
				(int)(Y + Height - HeightBuffer - Dimn),
				Dimn, Dimn);
			// When Generate is true, the two diagonals draw an X in the box; otherwise the box
			// stays empty.
			if (Generate)
			{
				g.DrawLine(TextPen, (int)(X + Width - WidthBuffer - Dimn), 
					(int)(Y + Height - HeightBuffer - Dimn),
					(int)(X + Width - WidthBuffer),
					(int)(Y + Height - HeightBuffer));
				g.DrawLine(TextPen, (int)(X + Width - WidthBuffer - Dimn), 
					(int)(Y + Height - HeightBuffer),
					(int)(X + Width - WidthBuffer),
					(int)(Y + Height - HeightBuffer - Dimn));
			}
		}

		public virtual void ShowDetail()
		{
			// The base version only shows a localized message.
			MessageBox.Show(rm.GetString("Node"));
		}

		public int CompareTo(object obj)
		{
			// Orders by Z, so sorting a list of nodes arranges them by depth; objects that are not
			// ISelectableScenarioObject, including null, compare as equal.
			if (obj is ISelectableScenarioObject)
			{
				ISelectableScenarioObject node2 = (ISelectableScenarioObject) obj;
				return Z.CompareTo(node2.Z);
			}
			return 0;
		}

		#endregion

		public ArrayList GetParents()
		{
			// Start nodes of the incoming arcs, in arc order; a node linked twice from the same
			// parent appears twice.
			ArrayList parents = new ArrayList();
			foreach (ScenarioArc arc in GetArcsIn)
			{
				parents.Add(arc.StartNode);
			}
			return parents;
		}

		protected ArrayList GetChildren()
		{
			ArrayList children = new ArrayList();
			foreach (ScenarioArc arc in GetArcsOut)
			{
				children.Add(arc.EndNode);
			}
			return children;
		}

		public ScenarioCaseNode GetCaseNode()
		{
			// Searches depth-first up the parents in arc order: a parent that is a case node is
			// returned at once, otherwise that parent's own ancestry is searched, and the first
			// hit wins. So a case node found through the first parent is preferred even when a
			// later parent is itself a case node. Returns null when no ancestor is a case node.
			ScenarioCaseNode node = null;
			ArrayList parents = GetParents();
			foreach (ScenarioNode parent in parents)
			{
				if (node == null && parent is ScenarioCaseNode)
				{
					node = (ScenarioCaseNode)parent;
				}
				if (node != null)
					break;
				node = parent.GetCaseNode ();
			}
			return node;
		}

		public virtual DataTable GetData(string PimsTable, bool ApplyChanges, bool ForSelectionLink)
		{
			// Fills ParentSelectionData first, then returns the same table as the two-argument
			// overload.
			if (ForSelectionLink)
				GetParentSelectionData();
			return GetData(PimsTable, ApplyChanges);
		}

		/// <summary>
		/// Retrieves data to display for particular PimsTable.
		/// </summary>
		/// <param name="PimsTable">Name of Pims Table.</param>
		public virtual DataTable GetData(string PimsTable, bool ApplyChanges)
		{
			// The parameter hides the field of the same name: the parent fetch uses the argument,
			// while ApplyOverrides works on the field PimsTable.
			GetParentData(PimsTable);
			if (ApplyChanges)
			{
				ApplyOverrides();
			}
			// Null when no parent supplied a table with that name.
			return BaseData.Tables[PimsTable];
		}

		/// <summary>
		/// Returns a data table with modifications applied properly according to scenario node type
		/// </summary>
		/// <param name="PimsTable">Name of table to get</param>
		public virtual DataTable GetData(string PimsTable) 
		{
			// Parents are called with this overload, so each parent's result already includes that
			// parent's own overrides, recursively up to the root nodes.
			return GetData(PimsTable, true);
		}

		/// <summary>
		/// Retrieves available parent data for node.
		/// </summary>
		protected virtual void GetParentData(string PimsTable)
		{
			// Cache: a node not marked changed reuses its stored table. A node with no parents
			// keeps whatever BaseData already holds.
			if ((!IsChanged) && (BaseData.Tables.Contains(PimsTable)))
				return;
			try
			{
				DataTable CurrentData = new DataTable(PimsTable);
				// Get data from parents
				foreach (ScenarioNode node in GetParents())
				{
					// Each parent replaces the previous parent's table, so with several parents
					// the last one in ArcsIn order that has the table wins.
					CurrentData = node.GetData(PimsTable);
					// A parent that does not hold the table is skipped.
					if (CurrentData != null)
					{
						// Set on the parent's table before copying, which makes value comparisons
						// in row filters case sensitive.
						CurrentData.CaseSensitive = true;
						// Copy gives this node its own rows, so edits here do not reach the
						// parent's table.
						DataTable NewData = CurrentData.Copy();
						// A DataSet rejects two tables with the same name, so the old one is
						// removed first.
						if (BaseData.Tables.Contains(PimsTable))
							BaseData.Tables.Remove(PimsTable);
						BaseData.Tables.Add(NewData);
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are only shown to the user; the cache is still marked valid below.
				MessageBox.Show(ex.Message);
			}
			// Clearing the flag does not cascade to children.
			IsChanged = false;
		}

		protected void GetParentSelectionData()
		{
			ScenarioArc KeyArc = null;
			// Only a node with exactly one incoming arc, and that arc a SelectionLink, takes
			// parent selections; otherwise ParentSelectionData keeps its previous value.
			if (GetArcsIn.Count == 1 && 
				((ScenarioArc)GetArcsIn[0]).ArcType == ScenarioArcType.SelectionLink)
				KeyArc = (ScenarioArc)GetArcsIn[0];
			if (KeyArc == null)
				return;
			// Clone copies the parent's schema with no rows; the parent's DeltaData must have an
			// Activate column, which AddExtraColumns adds.
			ParentSelectionData = KeyArc.StartNode.DeltaData.Clone();
			foreach (DataRow Row in KeyArc.StartNode.DeltaData.Rows)
			{
				// Rows whose Activate is null or false are left out.
				if (Row["Activate"] != DBNull.Value && (bool)Row["Activate"])
				{
					DataRow NewRow = ParentSelectionData.NewRow();
					foreach (DataColumn col in ParentSelectionData.Columns)
					{
						NewRow[col.ColumnName] = Row[col.ColumnName];
					}
					ParentSelectionData.Rows.Add(NewRow);
				}
			}
		}

		/// <summary>
		/// Applies all node modifications.
		/// </summary>
		protected virtual void ApplyOverrides()
		{
			// Uses the field PimsTable; nothing is done before a table is chosen or while BaseData
			// lacks that table.
			if (PimsTable == string.Empty)
				return;
			DataTable BaseTable = BaseData.Tables[PimsTable];
			if (BaseTable == null)
				return;
			string BaseTableName = BaseTable.TableName;
			foreach (DataRow DeltaRow in DeltaData.Rows)
			{
				// A filter that Utilities.GetFilter builds from the table name and the delta row
				// selects the matching base rows.
				System.Data.DataRow[] BaseRows = 
					BaseTable.Select(Utilities.GetFilter(BaseTableName, DeltaRow));
				foreach (DataRow BaseRow in BaseRows)
				{
				}
			}
		}

		public virtual int GenerateCaseXMLNode(int ParentID, XmlElement ParentXmlElement, XmlDocument XmlDoc)
		{
			// The base node writes nothing and returns 0.
			return 0;
		}

		/// <summary>
		/// Saves node information to an XML file.
		/// </summary>
		/// <param name="ParentElement">XML root document.</param>
		/// <param name="XmlDoc">XML format document.</param>
		public virtual XmlElement SaveXML(XmlElement ParentElement, XmlDocument XmlDoc)
		{
			// The element carries the NodeID that RefreshScenarioNode later searches for.
			XmlElement TopLevelScenarioNode = XmlDoc.CreateElement(Utilities.XMLElementNode);
			TopLevelScenarioNode.SetAttribute(Utilities.XMLAttributeID, NodeID.ToString());
			
			XmlElement Position = XmlDoc.CreateElement(Utilities.XMLElementPosition);
			// Reads m_Position directly, so a node without a position cannot be saved.
			Position.SetAttribute(Utilities.XMLAttributeX, 
									m_Position.X.ToString());
			Position.SetAttribute(Utilities.XMLAttributeY, 
									m_Position.Y.ToString());
			Position.SetAttribute(Utilities.XMLAttributeZ, 
									m_Position.Z.ToString());
			
			XmlElement Pims = XmlDoc.CreateElement(Utilities.XMLElementPimsTable);
			Pims.SetAttribute(Utilities.XMLAttributeValue, PimsTable);

			XmlElement Column = 
				XmlDoc.CreateElement(Utilities.XMLElementSelectedColumns);
			foreach (string strCol in SelectedColumns)
			{
				XmlElement Col = 
					XmlDoc.CreateElement(Utilities.XMLElementColumn);
				Col.SetAttribute(Utilities.XMLAttributeValue, strCol);
				Column.AppendChild(Col);
			}

			XmlElement Filter = XmlDoc.CreateElement(Utilities.XMLElementSelectedFilter);
			Filter.SetAttribute(Utilities.XMLAttributeValue, SelectedFilter);

			XmlElement FilterItem = XmlDoc.CreateElement(Utilities.XMLElementSelectedFilterItems);
			// Each filter becomes one element holding one child per selected item; the Hashtable's
			// key order decides the order in which they are written.
			foreach (string strFilter in SelectedFilterItems.Keys)
			{
				XmlElement Flter = 
					XmlDoc.CreateElement(Utilities.XMLElementFilter);
				Flter.SetAttribute(Utilities.XMLAttributeValue, strFilter);
				ArrayList FilterItems = (ArrayList)SelectedFilterItems[strFilter];
				foreach (string strItem in FilterItems)
				{
					XmlElement Item = XmlDoc.CreateElement(Utilities.XMLElementFilterItem);
					Item.SetAttribute(Utilities.XMLAttributeValue, strItem);
					Flter.AppendChild(Item);
				}
				FilterItem.AppendChild(Flter);
			}
			
			// Despite the local names, the element in SortOrder holds the ascending flag and the
			// one in SortAsc holds the column list, both for the current PimsTable only.
			XmlElement SortOrder = XmlDoc.CreateElement(Utilities.XMLElementSortAsc);
			SortOrder.SetAttribute(Utilities.XMLAttributeValue, 
				(SortAscend?Utilities.BoolTrue:Utilities.BoolFalse));
			XmlElement SortAsc = XmlDoc.CreateElement(Utilities.XMLElementSort);
			foreach (string SortOrderMember in this.SortOrder)
			{
				XmlElement Col = XmlDoc.CreateElement(Utilities.XMLElementColumn);
				Col.SetAttribute(Utilities.XMLAttributeValue, SortOrderMember);
				SortAsc.AppendChild(Col);
			}

			XmlElement GenerateFlag = XmlDoc.CreateElement(Utilities.XMLElementGenerate);
			GenerateFlag.SetAttribute(Utilities.XMLAttributeValue, 
				(Generate?Utilities.BoolTrue:Utilities.BoolFalse));
			
			XmlElement Notes = XmlDoc.CreateElement(Utilities.XMLElementNotes);
			foreach (string Note in this.Notes)
			{
				XmlElement Nte = XmlDoc.CreateElement(Utilities.XMLElementNote);
				Nte.SetAttribute(Utilities.XMLAttributeValue, Note);
				Notes.AppendChild(Nte);
			}
			
			XmlElement BaseDeltaData = 
				XmlDoc.CreateElement(Utilities.XMLElementDeltaData);
			// One element per delta row, with every savable column written as an attribute.
			foreach (DataRow row in DeltaData.Rows)
			{
				XmlElement rowDeltaData = XmlDoc.CreateElement(Utilities.XMLElementRow);
				bool isAltRow = Utilities.IsAltRow(row);

				foreach (DataColumn col in DeltaData.Columns)
				{
					//the below code makes sure that "OriginalColumnName", default value, hasBaseColumnName 
					//and "Tag, Flow and AltTag column" are never 
					//written to a SET file, and IsSavable() uses the passed bool to 
					//figure out whether or not to write out the alt-mod columns nor the "unmodied" column.
					if (Utilities.IsSavable(this.PimsTable, col.ColumnName, isAltRow))
					{
						// Column names are encoded with XmlConvert.EncodeName because attribute
						// names must be valid XML names, e.g. a space becomes _x0020_. Values are
						// written with ToString, so DBNull becomes an empty string, which the
						// loader turns back into DBNull for number columns.
						rowDeltaData.SetAttribute(
							XmlConvert.EncodeName(col.ColumnName),
							row[col.ColumnName].ToString());
					}
				}
				BaseDeltaData.AppendChild(rowDeltaData);
			}
			XmlElement UserTitle = XmlDoc.CreateElement(Utilities.XMLElementUserTitle);
			UserTitle.SetAttribute(Utilities.XMLAttributeValue, m_UserTitle);
			
			TopLevelScenarioNode.AppendChild(Position);
			TopLevelScenarioNode.AppendChild(Pims);
			TopLevelScenarioNode.AppendChild(Column);
			TopLevelScenarioNode.AppendChild(Filter);
			TopLevelScenarioNode.AppendChild(FilterItem);
			
            //if columns not selected we should not enable sort order box
            // to avoid exception while storing data and and same happen while opening the set
			if (SortAsc.ChildNodes.Count > 0)
			{
				// Both sort elements are written only when there is at least one sort column; when
				// the flag element is missing, the loader leaves the current direction as it is.
				TopLevelScenarioNode.AppendChild(SortOrder);
				TopLevelScenarioNode.AppendChild(SortAsc);
			}
			TopLevelScenarioNode.AppendChild(GenerateFlag);
			
			// Notes are left out when empty, and the loader's path query then finds nothing.
			if (Notes.ChildNodes.Count > 0)
			{
				TopLevelScenarioNode.AppendChild(Notes);
			}

			TopLevelScenarioNode.AppendChild(BaseDeltaData);
			TopLevelScenarioNode.AppendChild(UserTitle);

			// Appended to the caller's element as well as returned.
			ParentElement.AppendChild(TopLevelScenarioNode);
			return TopLevelScenarioNode;
		}

		/// <summary>
		/// Creates a scenario node from an XML format.
		/// </summary>
		/// <param name="ScenarioNode">Current node to work on</param>
		public static ScenarioNode CreateScenarioNodeFromXML (XmlNode ScenarioNode,
            ScenarioGraph ParentGraph)
		{
			ScenarioNode NewScenarioNode = null;
			try
            {
                // Only the type, ID and position are read here; the rest is loaded later by
                // RefreshScenarioNode.
                string NodeType = Utilities.XmlGetAttribute(
                    ScenarioNode.Attributes[Utilities.XMLAttributeNodeType]);
                string NodeIDStr = Utilities.XmlGetAttribute(
                    ScenarioNode.Attributes[Utilities.XMLAttributeID]);
                int NodeID = Convert.ToInt32(NodeIDStr);
                XmlNode Position = ScenarioNode.SelectSingleNode(
                    Utilities.XMLElementPosition);
                string XPosition = Utilities.XmlGetAttribute(
                    Position.Attributes[Utilities.XMLAttributeX]);
                string YPosition = Utilities.XmlGetAttribute(
                    Position.Attributes[Utilities.XMLAttributeY]);
                string ZPosition = Utilities.XmlGetAttribute(
                    Position.Attributes[Utilities.XMLAttributeZ]);
                double X = Convert.ToDouble(XPosition);
                double Y = Convert.ToDouble(YPosition);
                double Z = Convert.ToDouble(ZPosition);
                
                // Only these five type strings create a node; any other value leaves the result
                // null.
                if (NodeType == Utilities.NodeTypeCase)
                {
                    NewScenarioNode = new ScenarioCaseNode(X, Y, Z, ParentGraph);
                }
                else if (NodeType == Utilities.NodeTypeSelection)
                {
                    NewScenarioNode = new ScenarioNodeSelection(X, Y, Z, ParentGraph);
                }
                else if (NodeType == Utilities.NodeTypeParametric)
                {
                    NewScenarioNode = new ScenarioNodeParametric(X, Y, Z, ParentGraph);
                }
                else if (NodeType == Utilities.NodeTypeOverride)
                {
                    NewScenarioNode = new ScenarioNodeOverride(X, Y, Z, ParentGraph);
                }
                else if (NodeType == Utilities.NodeTypeEvaluation)
                {
                    NewScenarioNode = new ScenarioNodeEvaluation(X, Y, Z, ParentGraph);
                }

                // The saved ID replaces the one the constructor took from settings, so
                // RefreshScenarioNode can find this node's element by it.
                if (NewScenarioNode != null)
                    NewScenarioNode.NodeID = NodeID;
            }
            catch (Exception ex)
            {
                // Errors, such as a missing Position element, are shown in a message box, and null
                // is returned.
                MessageBox.Show(ex.Message);
            }
			return NewScenarioNode;
		}

		public void RefreshScenarioNode(XmlDocument XmlDoc)
		{
			// XPath to a node element whose ID attribute equals NodeID; it matches only node
			// elements directly under the SET root element.
			XmlNode CurNode = XmlDoc.SelectSingleNode(Utilities.XMLElementSET + "/" + Utilities.XMLElementNode + "[@" + 
				Utilities.XMLAttributeID + "='" + NodeID.ToString() + "']");
			if (CurNode != null)
			{
				RefreshScenarioNodeFromXML(CurNode);
			}
			// Set even when no element matched, which invalidates this node and all its
			// descendants.
			IsChanged = true;
		}

		protected virtual void RefreshScenarioNodeFromXML(XmlNode ScenarioNode)
		{
			
			try
			{
				// PimsTable is read first because the SortOrder and SortAscend setters below store
				// their values under it.
				XmlNode Pims = ScenarioNode.SelectSingleNode(Utilities.XMLElementPimsTable);
				PimsTable = Utilities.XmlGetAttribute(Pims.Attributes[Utilities.XMLAttributeValue]);
				XmlNode Columns = 
					ScenarioNode.SelectSingleNode(Utilities.XMLElementSelectedColumns);
				// Columns and filter items are merged into the current collections, skipping empty
				// and duplicate strings; nothing is cleared first. A missing required element such
				// as SelectedColumns throws, and the catch below abandons the rest of the load.
				foreach(XmlNode Col in Columns.ChildNodes)
				{
					string strCol = 
						Utilities.XmlGetAttribute(Col.Attributes[Utilities.XMLAttributeValue]);
					if (strCol != "" && !SelectedColumns.Contains(strCol))
						SelectedColumns.Add(strCol);
				}
				XmlNode Filter = 
					ScenarioNode.SelectSingleNode(Utilities.XMLElementSelectedFilter);
				SelectedFilter = 
					Utilities.XmlGetAttribute(Filter.Attributes[Utilities.XMLAttributeValue]);
				XmlNode FilterItems = 
					ScenarioNode.SelectSingleNode(Utilities.XMLElementSelectedFilterItems);
				foreach (XmlNode Flter in FilterItems.ChildNodes)
				{
					string strFilter = 
						Utilities.XmlGetAttribute(Flter.Attributes[Utilities.XMLAttributeValue]);
					if (strFilter != "")
					{
						if (!SelectedFilterItems.ContainsKey(strFilter))
						{
							SelectedFilterItems.Add(strFilter, new ArrayList());
						}
						System.Collections.ArrayList CurFilterItems = (ArrayList)SelectedFilterItems[strFilter];
						foreach (XmlNode Item in Flter.ChildNodes)
						{
							string strItem = Utilities.XmlGetAttribute(Item.Attributes[Utilities.XMLAttributeValue]);
							if (strItem != "" && !CurFilterItems.Contains(strItem))
							{
								CurFilterItems.Add(strItem);
							}
						}
					}
				}

				XmlNode SortOrderNode = 
					ScenarioNode.SelectSingleNode(Utilities.XMLElementSortAsc);
				if (SortOrderNode!=null)
				{
					string SortOrderStr = 
						Utilities.XmlGetAttribute(SortOrderNode.Attributes[Utilities.XMLAttributeValue]);
					SortAscend = (SortOrderStr == Utilities.BoolTrue);
				}

				ArrayList TempSortOrder = new ArrayList();
				XmlNodeList Sort = 
					ScenarioNode.SelectNodes(Utilities.XMLElementSort + "/" + Utilities.XMLElementColumn);
				foreach (XmlNode Col in Sort)
				{
					string strCol = 
						Utilities.XmlGetAttribute(Col.Attributes[Utilities.XMLAttributeValue]);
					TempSortOrder.Add(strCol);
				}
				// Assigned even when empty, which replaces any stored order for this table.
				SortOrder = TempSortOrder;
				
				XmlNode GenerateFlag = 
					ScenarioNode.SelectSingleNode(Utilities.XMLElementGenerate);
				string GenFlag = 
					Utilities.XmlGetAttribute(GenerateFlag.Attributes[Utilities.XMLAttributeValue]);
				// Any value other than Utilities.BoolTrue turns generation off.
				Generate = (GenFlag==Utilities.BoolTrue);

				XmlNodeList Note = 
					ScenarioNode.SelectNodes(Utilities.XMLElementNotes + "/" + 
					Utilities.XMLElementNote);
				foreach (XmlNode Nte in Note)
				{
					string strNote = Utilities.XmlGetAttribute(Nte.Attributes[Utilities.XMLAttributeValue]);
					// Notes are appended without a duplicate check, so loading twice doubles them.
					Notes.Add(strNote);
				}

				XmlNode UserTitle = ScenarioNode.SelectSingleNode(Utilities.XMLElementUserTitle);
				if (UserTitle != null)
				{
					string UserStrTitle = 
						Utilities.XmlGetAttribute(UserTitle.Attributes[Utilities.XMLAttributeValue]);
					m_UserTitle = UserStrTitle;
				}

				// The delta rows are rebuilt against the parent's data. If no parent supplies the
				// table, the method returns here, which skips the final IsChanged.
				if (PimsTable != "")
				{
					// Fetches the parents' table without applying this node's overrides; the arcs
					// to the parents must already exist for this to find the table.
					GetData(PimsTable, false);
					if (BaseData.Tables.Contains(PimsTable))
						DeltaData = BaseData.Tables[PimsTable].Clone();
					else
						return;

					// Must follow the Clone, because adding Activate or a flag column a second
					// time would throw DuplicateNameException.
					AddExtraColumns();
					DataTable currentBase = BaseData.Tables[PimsTable];
					// Keys are set on this node's base copy while saved rows are checked with
					// Utilities.DoesRowExistInTable, then removed below; saved rows it rejects are
					// dropped.
					Utilities.SetPrimaryKeys (currentBase);

					XmlNode BaseDeltaData = 
						ScenarioNode.SelectSingleNode(Utilities.XMLElementDeltaData);

					foreach (XmlNode rowDelta in BaseDeltaData.ChildNodes)
					{
						if (Utilities.DoesRowExistInTable (rowDelta, currentBase))
						{
							DataRow newRow = DeltaData.NewRow();
							foreach (XmlAttribute att in rowDelta.Attributes)
							{
								// Names are decoded with XmlConvert.DecodeName to undo the
								// encoding SaveXML applied; attributes for columns the schema
								// lacks are ignored.
								string colName = XmlConvert.DecodeName(att.Name);

								if (DeltaData.Columns.Contains(colName))
								{
									if (DeltaData.Columns[ colName].DataType == typeof(System.String))
									{
										newRow[colName] = att.Value;
									}
									else if (DeltaData.Columns[ colName].DataType == typeof(System.Double))
									{
										// An empty attribute is the saved form of DBNull, so it
										// becomes DBNull instead of failing conversion.
										if (att.Value == "")
										{
											newRow[colName] = System.DBNull.Value;
										}
										else
										{
											newRow[colName] = Convert.ToDouble(att.Value);
										}
									}
									else if (DeltaData.Columns[ colName].DataType == typeof(System.Int32))
									{
										if (att.Value == "")
										{
											newRow[colName] = System.DBNull.Value;
										}
										else
										{
											newRow[colName] = Convert.ToInt32(att.Value);
										}
									}
									else if (DeltaData.Columns[ colName].DataType == typeof(System.Boolean))
									{
										// A boolean is true only when the text is exactly
										// Utilities.BoolTrue.
										newRow[colName] = (att.Value == Utilities.BoolTrue);
									}
								}
							}

							// Fixups for files saved by older versions, applied before the row is
							// added; each one checks sVersion itself.
							BlankOutUnchangedColumnValuesForOldSetFiles(ref newRow, rowDelta);
							UpdateModifiedColumnForOldSetFiles(ref newRow);

							DeltaData.Rows.Add(newRow);
						}
					}

					// Only commit changes if all rows were correctly added.
					// this flags the rows so that when Save get called each record will be saved as modified.
					DeltaData.AcceptChanges();
					//return column to same state as before so we do not change the parent
					Utilities.RemovePrimaryKeys(currentBase);
				}

				// Marks this node and its descendants for reload now that the new settings are in
				// place.
				IsChanged = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void BlankOutUnchangedColumnValuesForOldSetFiles(ref DataRow newRow, XmlNode rowNode)
		{
			//BaseData contains table that we're comparing against
			if (IsOldSetFile(sVersion, SETSettings.VersionBlankOutColVals.ToString()) == false) return;
			// Runs only for SET files older than VersionBlankOutColVals; the base table is the one
			// RefreshScenarioNodeFromXML has just loaded from the parents.
			DataTable baseTable = BaseData.Tables [PimsTable];
			string filter = Utilities.GetFilter (PimsTable, newRow);
			DataRow[] existingRow = baseTable.Select (filter);
			if (existingRow.Length > 0)
			{
				foreach (DataRow curRow in existingRow)
				{
					foreach (DataColumn col in DeltaData.Columns)
					{
						string nodeType = GetScenarioNodeType();
						//we only want to blank out base columns and then their original columns
						if (Utilities.hasBaseColunm(col.ColumnName))
						{
							// A base column and its original-value column are both cleared when
							// the node is parametric, when Utilities.IsSameAsBase says so, or when
							// the text equals the base row's value; e.g. a saved 100 against a
							// base 100 becomes DBNull in both.
							if (nodeType == Utilities.NodeTypeParametric || Utilities.IsSameAsBase (newRow, col.ColumnName) ||
								newRow[col.ColumnName].ToString () == curRow[col.ColumnName].ToString ())
							{
								newRow [col.ColumnName] = System.DBNull.Value;
								newRow [Utilities.GetOriginalColumnName(col.ColumnName)] = System.DBNull.Value;
							}
						}
					}
				}
			}
		}

		private void UpdateModifiedColumnForOldSetFiles(ref DataRow curRow)
		{
			// Adding modified columns for existing SET files.
			// The modified columns are added to indicate user value columns been changed or not, which would later use in SEL file writing.
			// The modified columns should added only for SET files older than the version that introduced them.
			if (IsOldSetFile(sVersion, SETSettings.VersionAddModifiedCols.ToString()) == false) return;

			foreach (DataColumn col in DeltaData.Columns)
			{                                                
				// Only columns that Utilities.HasModifiedColumn pairs with a flag, and whose flag
				// column exists in DeltaData, are touched.
				if (Utilities.HasModifiedColumn(col.ColumnName, this.PimsTable, GetScenarioNodeType() ) &&
					DeltaData.Columns.Contains(Utilities.GetModifiedColumn(col.ColumnName)))
				{
					// The flag is reset to false first; a DBNull user value gives an empty string
					// and stays false, while any value such as 50 sets it true.
					curRow[Utilities.GetModifiedColumn(col.ColumnName)] = false;

					// If the user-value column has non-empty value, then mark the column as modified
					if (!string.IsNullOrEmpty(curRow[col.ColumnName].ToString()))
					{
						curRow[Utilities.GetModifiedColumn(col.ColumnName)] = true;
					}
				}
			}
		}

		private bool IsOldSetFile(string setFileVersion, string compareVersion)
		{
			int IntCompareVersion;
			int IntSetFileVersion;
			try
			{
				// Both versions are parsed as integers; if either fails, both become 0, so the
				// comparison is false and the file counts as current. A null version string
				// converts to 0 without an exception. Example: file version 3 against 5 returns
				// true, so the fixup runs.
				IntCompareVersion = Convert.ToInt32(compareVersion);
				IntSetFileVersion = Convert.ToInt32(setFileVersion);
			}
			catch
			{
				IntCompareVersion = 0;
				IntSetFileVersion = 0;
			}
			return IntSetFileVersion < IntCompareVersion;
		}

		private void UpdateDeltaDataNode(ref XmlNode deltaDataNode, double start, double stepSize, int steps)
		{
			DataTable currentBase = BaseData.Tables[PimsTable];
            // get costs from corresponding base row
			foreach (XmlNode rowDelta in deltaDataNode.ChildNodes)
			{
				if (Utilities.DoesRowExistInTable (rowDelta, currentBase))
				{
					string Tag = string.Empty;
					double baseCost = 0.0;
					double step = 1.0;
					double newStart = 0.0;
					double newEnd = 0.0;
					foreach (XmlAttribute att in rowDelta.Attributes)
					{
						string colName = XmlConvert.DecodeName(att.Name);
						if (colName == "Tag") 
						{
							Tag = att.Value;
						}
						else if (colName == "Factor") 
						{
							step = Convert.ToDouble(att.Value);
						}
						else if (colName == "Start") 
						{
							newStart = Convert.ToDouble(att.Value);
						}
						else if (colName == "End") 
						{
							newEnd = Convert.ToDouble(att.Value);
						}	
					}

					foreach (XmlAttribute att in rowDelta.Attributes)
					{
						string colName = XmlConvert.DecodeName(att.Name);

						if (colName == "Cost")
						{
                            foreach (DataRowView aRow in currentBase.DefaultView)
                            {
                                if (aRow.Row["Tag"].ToString() == Tag)
                                {
                                    att.Value = aRow.Row[colName].ToString();
                                    // calculate newStart and newEnd
                                    baseCost = Convert.ToDouble(att.Value);
                                    newStart = baseCost + start * step;
                                    newEnd = newStart + stepSize * step * (steps - 1);
                                }
                            }
						}	
					}

					foreach (XmlAttribute att in rowDelta.Attributes)
					{
						string colName = XmlConvert.DecodeName(att.Name);
						if (colName == "Start") 
						{
							att.Value = newStart.ToString();
						}
						else if (colName == "End") 
						{
							att.Value= newEnd.ToString();
						}	

					}
				}
			}
		}
		
		protected virtual void AddExtraColumns()
		{
			// add Activate column
			DataColumn col = new DataColumn("Activate", Type.GetType("System.Boolean"));
			// Activate is always added and defaults to false; GetParentSelectionData passes on
			// only rows where it is true.
			col.DefaultValue = false;
			DeltaData.Columns.Add(col);
            
			// Parametric and evaluation nodes get no modified-flag columns.
			if (this is ScenarioNodeParametric || this is ScenarioNodeEvaluation)
				return;

            // add min/max modified columns for resource tables if necessary
            if (PimsTable == "BUY")
            {
                // BUY gets MinModified, MaxModified and CostModified flags, all false by default.
                DataColumn minCol = new DataColumn("MinModified", Type.GetType("System.Boolean"));
                minCol.DefaultValue = false;
                DeltaData.Columns.Add(minCol);
                DataColumn maxCol = new DataColumn("MaxModified", Type.GetType("System.Boolean"));
                maxCol.DefaultValue = false;
                DeltaData.Columns.Add(maxCol);
                DataColumn costCol = new DataColumn("CostModified", Type.GetType("System.Boolean"));
                costCol.DefaultValue = false;
                DeltaData.Columns.Add(costCol);
            }
            else if (PimsTable == "SELL")
            {
                // SELL gets the same Min and Max flags plus PriceModified.
                DataColumn minCol = new DataColumn("MinModified", Type.GetType("System.Boolean"));
                minCol.DefaultValue = false;
                DeltaData.Columns.Add(minCol);
                DataColumn maxCol = new DataColumn("MaxModified", Type.GetType("System.Boolean"));
                maxCol.DefaultValue = false;
                DeltaData.Columns.Add(maxCol);
                DataColumn priceCol = new DataColumn("PriceModified", Type.GetType("System.Boolean"));
                priceCol.DefaultValue = false;
                DeltaData.Columns.Add(priceCol);
            }
			else if (PimsTable == "CAPS" || PimsTable=="PROCLIM" || PimsTable == "BLNSPEC")
			{
				// These three tables get only the Min and Max flags, BLNPROP only ValueModified,
				// and any other table none.
				DataColumn minCol = new DataColumn("MinModified", Type.GetType("System.Boolean"));
				minCol.DefaultValue = false;
				DeltaData.Columns.Add(minCol);
				DataColumn maxCol = new DataColumn("MaxModified", Type.GetType("System.Boolean"));
				maxCol.DefaultValue = false;
				DeltaData.Columns.Add(maxCol);
			}
			else if (PimsTable == "BLNPROP")
			{
				DataColumn valueCol = new DataColumn("ValueModified", Type.GetType("System.Boolean"));
				valueCol.DefaultValue = false;
				DeltaData.Columns.Add(valueCol);
			}
		}

		#region State Changing Methods

		public void Move(double dX, double dY)
		{
			// X and Y write through Position; moving invalidates this node and every descendant.
			X += dX; Y += dY;
			IsChanged = true;
		}

		public virtual void RemoveAltTags()
		{

		}

		public virtual void BindToParentScenario(ScenarioArc KeyArc)
		{
		}

		public virtual void BindToParentParametric(ScenarioArc KeyArc)
		{
		}

		public void ChangeGenerate()
		{
			Generate = !Generate;
		}

		public bool IsValidFromNode()
		{
			// A parametric node that already has a ParametricLink coming in cannot start a new
			// arc; every other node can.
			if (this is ScenarioNodeParametric)
			{
				foreach (ScenarioArc arc in GetArcsIn)
				{
					if (arc.ArcType == ScenarioArcType.ParametricLink)
						return false;
				}
			}
			return true;
		}

		public bool IsValidToNode(ScenarioNode NodeFrom)
		{
			// if parametric type and not already defined a parametric link
			if (this is ScenarioNodeParametric)
			{
				// A parametric target refuses a further incoming arc once it has a parametric or
				// selection link.
				foreach (ScenarioArc arc in GetArcsIn)
				{
                    if (arc.ArcType == ScenarioArcType.ParametricLink ||
                        arc.ArcType == ScenarioArcType.SelectionLink)
                        return false;
                }
            }
            else if (this is ScenarioNodeEvaluation)
			{
				// An evaluation target refuses a source that is, or descends from, an evaluation
				// node; any other pairing is accepted.
				if (NodeFrom is ScenarioNodeEvaluation
										|| DoesAncestorsHaveEvaluationNode(NodeFrom))
					return false;
			}
			return true;
		}

		public bool DoesAncestorsHaveEvaluationNode(ScenarioNode NodeFrom)
		{
			// Walks incoming arcs upward depth-first and stops at the first evaluation node found;
			// the search does not go above case nodes, so an evaluation node beyond a case node is
			// not seen. Null start nodes are skipped.
			bool AncestorsHaveEvalNode = false;
			foreach (ScenarioArc arc in NodeFrom.ArcsIn)
			{
				ScenarioNode StartNode = arc.StartNode;
				if (StartNode != null)
				{
					if (!(StartNode is ScenarioCaseNode))
					{
						if (StartNode is ScenarioNodeEvaluation)
							AncestorsHaveEvalNode = true;
						else
							AncestorsHaveEvalNode = DoesAncestorsHaveEvaluationNode(StartNode);
					}
				}
				if (AncestorsHaveEvalNode)
					break;
			}
			return AncestorsHaveEvalNode;
		}

		//to specify whether this nodes case should be same as parent or increment
        //by X.
        public virtual int GetNumberOfCases()
        {
            // The base node counts one case, which the generate label shows.
            return 1;
        }

		public bool GetGenerate
		{
			get { return Generate; }
		}

		public string UserTitle
		{
			get { return m_UserTitle; }
			set { m_UserTitle = value; }
		}

		protected virtual void RemoveData(bool ChildrenToo)
		{
			// Even without setting IsChanged, clearing BaseData makes the next GetParentData
			// refill, since the table is then missing from the cache.
			BaseData.Tables.Clear();
			if (!ChildrenToo)
				return;
			foreach (ScenarioNode node in GetChildren())
			{
				node.RemoveData(ChildrenToo);
			}
		}

		protected void GenerateSelXMLNode(XmlElement ParentXmlElement, XmlDocument XmlDoc)
		{
            // Only incoming arcs whose start node has the ID ParentNodeID contribute; each such
            // arc adds its own element, and with none nothing is written.
            foreach (ScenarioArc arc in GetArcsIn)
            {
                ScenarioNode StartNode = arc.StartNode;
                if (ParentNodeID == StartNode.NodeID)
                {
					XmlElement ExecutionLogic = XmlDoc.CreateElement(Utilities.XMLElementExecuteLogic);
					// The arc's formula is passed through Utilities.RemoveWildcards with the start
					// node and the target document; the tolerance comes from settings, and the
					// Generate attribute from the arc's UseExecutionLogic flag.
					string Formula = Utilities.RemoveWildcards(arc.ExecutionLogic, StartNode, ParentXmlElement, XmlDoc);
					ExecutionLogic.SetAttribute(Utilities.XMLElementFormula, Formula);
					ExecutionLogic.SetAttribute(Utilities.XMLElementFormulaTolerance, 
                        SETSettings.Singleton.SelFormulaTolerance.ToString());
					ExecutionLogic.SetAttribute(Utilities.XMLAttributeGenerate, 
						(arc.UseExecutionLogic?Utilities.BoolTrue:Utilities.BoolFalse));
                    ParentXmlElement.AppendChild(ExecutionLogic);
                }
			}
		}

        public virtual string GetScenarioNodeType()
        {
            return Utilities.NodeTypeScenario;
        }

		public virtual object CopyFormData()
		{
			ScenarioNode refNode;
			// Builds a detached working copy of the type reported by GetScenarioNodeType; a type
			// not listed falls back to a plain ScenarioNode. The copy has no position or graph.
			string strType = GetScenarioNodeType();
			if (strType == Utilities.NodeTypeParametric)
				refNode = new ScenarioNodeParametric();
			else if (strType == Utilities.NodeTypeSelection)
				refNode = new ScenarioNodeSelection();
			else if (strType == Utilities.NodeTypeOverride)
				refNode = new ScenarioNodeOverride();
			else if (strType == Utilities.NodeTypeEvaluation)
				refNode = new ScenarioNodeEvaluation();
			else
				refNode = new ScenarioNode();
			refNode.NodeID = NodeID;
			refNode.ParentNodeID = ParentNodeID;
			refNode.PimsTable = PimsTable;
			refNode.SelectedFilter = SelectedFilter;
			refNode.m_UserTitle = m_UserTitle;
			refNode.Generate = Generate;
			refNode.m_IsSelected = this.m_IsSelected;
			refNode.m_IsChanged = this.m_IsChanged;
			refNode.WasUpdated = WasUpdated;
			// Lists get the same element references, so arcs, columns and notes are shared with
			// this node, not duplicated.
			refNode.SelectedColumns.AddRange(SelectedColumns);
			refNode.ArcsIn.AddRange(ArcsIn);
			refNode.ArcsOut.AddRange(ArcsOut);
			refNode.Notes.AddRange(Notes);
			// Hashtable entries are copied, but their values, such as the filter item ArrayLists
			// and the sort lists, stay shared objects.
			foreach (System.Collections.DictionaryEntry DE in SelectedFilterItems)
			{
				refNode.SelectedFilterItems.Add(DE.Key, DE.Value);
			}
			foreach (System.Collections.DictionaryEntry DE in sortOrderMembers)
			{
				refNode.sortOrderMembers.Add(DE.Key, DE.Value);
			}
			foreach (System.Collections.DictionaryEntry DE in sortAscendMembers)
			{
				refNode.sortAscendMembers.Add(DE.Key, DE.Value);
			}
			// DataSet and DataTable Copy duplicate schema and rows, so edits to the copy's data do
			// not reach this node until UpdateFormData.
			refNode.BaseData = BaseData.Copy();			
			refNode.DeltaData = DeltaData.Copy();
			if (ParentSelectionData != null)
				refNode.ParentSelectionData = ParentSelectionData.Copy();
			if (newAltTagsTable != null)
				refNode.newAltTagsTable = newAltTagsTable.Copy();
			return refNode;
		}

		public virtual void UpdateFormData(ref ScenarioNode refNode)
		{
			// A null copy leaves the node unchanged.
			if (refNode == null)
				return;
			PimsTable = refNode.PimsTable;
			NodeID = refNode.NodeID;
			ParentNodeID = refNode.ParentNodeID;
			SelectedFilter = refNode.SelectedFilter;
			// Lists and tables are cleared and refilled in place, so anything holding these same
			// collection objects sees the new contents.
			SelectedColumns.Clear();
			SelectedColumns.AddRange(refNode.SelectedColumns);
			m_UserTitle = refNode.m_UserTitle;
			Notes.Clear();
			Notes.AddRange(refNode.Notes);
			Generate = refNode.Generate;
			m_IsSelected = refNode.m_IsSelected;
			m_IsChanged = refNode.m_IsChanged;
			WasUpdated = refNode.WasUpdated;
			SelectedFilterItems.Clear();
			foreach (System.Collections.DictionaryEntry DE in refNode.SelectedFilterItems)
			{
				SelectedFilterItems.Add(DE.Key, DE.Value);
			}
			sortOrderMembers.Clear();
			foreach (System.Collections.DictionaryEntry DE in refNode.sortOrderMembers)
			{
				sortOrderMembers.Add(DE.Key, DE.Value);
			}
			sortAscendMembers.Clear();
			foreach (System.Collections.DictionaryEntry DE in refNode.sortAscendMembers)
			{
				sortAscendMembers.Add(DE.Key, DE.Value);
			}
			// Position, graph and arcs are not taken from the copy; ParentSelectionData and
			// newAltTagsTable keep their current values when the copy has none.
			BaseData = refNode.BaseData.Copy();
			DeltaData = refNode.DeltaData.Copy();
			if (refNode.ParentSelectionData != null)
				ParentSelectionData = refNode.ParentSelectionData.Copy();
			if (refNode.newAltTagsTable != null)
				newAltTagsTable = refNode.newAltTagsTable.Copy();
		}

		#endregion
	}
}
