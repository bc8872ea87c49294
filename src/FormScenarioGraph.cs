/*
 * Hosts the scenario evaluation editor, a Windows Forms dialog where the user places scenario
 * nodes and arcs on a panel and then saves, generates or runs the resulting cases. Before Launch,
 * the four callback events should be hooked and ConnectionString and ModelType set; Execute and
 * GenerateEvaluationNodeCaseXML do the same work without showing the form. Toolbar and menu input
 * set a mode held in SETSettings.Singleton; MouseDown acts on that mode, and UpdateButtons and
 * UpdateStatusMessage reflect it back. Drawing, hit testing, file input and output and case XML
 * all come from the ScenarioGraph instance, which New and Close replace. Case data leaves through
 * SendData with a Run or Generate action, and RunPims reports afterwards whether a run was
 * requested.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Text;
using System.Runtime.InteropServices;
using Belnelia.SupplyChain.PIMS.PimsSET.Ex;


namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	/// <summary>
	/// Main form that displays the Scenario Evaluation Tool being able to modify and run cases. 
	/// </summary>
	[Guid("BE3481A2-273D-43be-941C-F33D911B4EC8")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[ComSourceInterfaces(typeof(ISETEvents))]
	public class FormScenarioGraph : Form, IScenario
	{
		#region class events
		/// <summary>
		/// Get data from input file
		/// </summary>
		public event GetDataCallback GetData;
		/// <summary>
		/// Get data from results
		/// </summary>
		public event GetCasesCallback GetCases;
		/// <summary>
		/// Send data to input file
		/// </summary>
		public event SendDataCallback SendData;
		/// <summary>
		/// Checks if attribute is in the formula
		/// </summary>
		public event CheckFormulaCallback CheckFormula;
		#endregion

		#region class properties
		/// <summary>
		/// Read only by Init, which Launch calls, to create the database connection.
		/// </summary>
		public string ConnectionString { get; set; }
		/// <summary>
		/// Init maps this text to CurrentModelType; unrecognised values fall back to the standard
		/// model.
		/// </summary>
		public string ModelType { get; set; }
		/// <summary>
		/// These static values are shared by every instance of the form, and each Init call
		/// overwrites them.
		/// </summary>
		public static System.Data.IDbConnection DatabaseConnection { get; set; }
		public static AspenPimsDataSource.OleDbDataObjectFactory DbDataObjectFactory { get; set; } 
		public static PimsModelType CurrentModelType { get; set; }
		#endregion

		private StatusBar statusBar1;
		private FlickerFreePanel ScenarioPanel;
		private System.ComponentModel.IContainer components;
      
		private ScenarioGraph Graph;

		private ISelectableScenarioObject m_SelectedScenarioObject;

		private ToolBar toolBar1;
		private ToolBarButton toolBarButtonSelect;
		private ToolBarButton toolBarButtonAddSelection;
		private ToolBarButton toolBarButtonAddParametric;
		private ToolBarButton toolBarButtonAddOverride;
		private ToolBarButton toolBarButtonAddArc;
		private StatusBarPanel statusBarPanelMessage;
		private StatusBarPanel statusBarPanelTotalCases;
		private StatusBarPanel statusBarPanelGenCases;
		private ImageList imageListToolBar;
		private ToolBarButton toolBarButtonOpen;
		private ToolBarButton toolBarButtonSave;
		private ToolBarButton toolBarButtonSeparator1;
		private ToolBarButton toolBarButtonSeparator2;
		private ToolBarButton toolBarButtonAutoArc;
		private ToolBarButton toolBarButtonAutoArcOff;

		/// <summary>
		/// Offsets from a dragged node's corner to the point where it was grabbed, set on MouseDown
		/// and used by MouseMove.
		/// </summary>
		private int DiffX;
		private int DiffY;
		/// <summary>
		/// Last mouse-down point; DoubleClick reads it because that event carries no coordinates.
		/// </summary>
		private Point MousePos;

		/// <summary>
		/// Direction the scroll timer keeps moving in while the button is held.
		/// </summary>
		private Direction ScrollDir;

		/// <summary>
		/// Timer ticks since the current scroll press began; it picks the scroll step size.
		/// </summary>
		private int numTicks;
		/// <summary>
		/// Case counts shown in the status bar, recomputed by SetNumberOfCases.
		/// </summary>
		private int numCasesTotal;
		private int numCasesCurrent;
		private System.Windows.Forms.Timer timerScroll;
		/// <summary>
		/// Set just before case data is sent for a run; nothing in this form clears it.
		/// </summary>
		private bool bRunPims;
        private MenuStrip mainMenu1;
        private ToolStripMenuItem menuItemFile;
        private ToolStripMenuItem menuItemEdit;
        private ToolStripMenuItem menuItemView;
        private ToolStripMenuItem menuItemScenario;
        private ToolStripMenuItem menuItemHelp;
        private ToolStripMenuItem menuItemFileNew;
        private ToolStripMenuItem menuItemFileOpen;
        private ToolStripMenuItem menuItemFileClose;
        private ToolStripSeparator menuItem4;
        private ToolStripMenuItem menuItemFileSave;
        private ToolStripMenuItem menuItemFileSaveAs;
        private ToolStripSeparator menuItem7;
        private ToolStripMenuItem menuItemExit;
        private ToolStripMenuItem menuItemEditAddSelection;
        private ToolStripMenuItem menuItemEditAddParametric;
        private ToolStripMenuItem menuItemEditAddOverride;
        private ToolStripMenuItem menuItemEditAddEvaluation;
        private ToolStripSeparator menuItem5;
        private ToolStripMenuItem menuItemEditCopy;
        private ToolStripMenuItem menuItemEditCut;
        private ToolStripMenuItem menuItemEditPaste;
        private ToolStripMenuItem menuItemEditDelete;
        private ToolStripMenuItem menuItemViewSelectedScenario;
        private ToolStripMenuItem menuItemViewNextScenario;
        private ToolStripMenuItem menuItemViewPreviousScenario;
        private ToolStripMenuItem menuItemScenarioSetBaseCase;
        private ToolStripMenuItem menuItemScenarioGenerate;
        private ToolStripMenuItem menuItemScenarioRun;
        private ToolStripMenuItem menuItemPatrick;
        private ToolStripMenuItem menuItemScenarioOptions;
        private ToolStripMenuItem menuItemHelpTopics;
        private ToolBarButton toolBarButtonAddEvaluation;
		private System.Windows.Forms.ToolBarButton toolBarButtonSeparator3;
		private System.Windows.Forms.ToolBarButton toolBarButtonRun;
        private ToolStripMenuItem menuItemEditAddArc;
        private ToolBarButton toolBarButtonGenerateCases;

        /// <summary>
        /// Static, so every instance shares the lookup, and each new instance's constructor
        /// replaces it.
        /// </summary>
        private static ResourceManager rm;

		/// <summary>
		/// Main form constructor
		/// </summary>
		public FormScenarioGraph()
		{
            // The UI culture is made to follow the regional culture before any resource is read,
            // so rm and the localized layout applied by InitializeComponent use the language of
            // the user's regional settings.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
			rm = new System.Resources.ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", System.Reflection.Assembly.GetExecutingAssembly());

			InitializeComponent();
			// The graph draws on ScenarioPanel, so it can only be built after InitializeComponent
			// has created the panel.
			Graph = new ScenarioGraph(ScenarioPanel);

			// Mode and SubMode live in the shared singleton, so they are reset here to match the
			// Select and AutoArcOff buttons that InitializeComponent marks as pushed.
			SETSettings.Singleton.Mode = OperationMode.Select;
			SETSettings.Singleton.SubMode = OperationSubMode.AutoArcOff;
            ScenarioPanel.BackColor = Utilities.BackGroundColor;

			MousePos = new System.Drawing.Point(0, 0);

			// With both auto-arc toggles hidden, the toolbar offers no way to leave the AutoArcOff
			// sub-mode set above.
			toolBarButtonAutoArc.Visible = false;
			toolBarButtonAutoArcOff.Visible = false;

			// F1 raises HelpRequested, which opens the same help topic as the Help menu.
			this.HelpRequested += new HelpEventHandler(menuItemHelpTopics_Click);

			menuItemPatrick.Visible = false;
			menuItemEditCopy.Visible = false; 
			menuItemEditCut.Visible = false; 
			menuItemEditPaste.Visible = false;
		}

		/// <summary>
		/// Stored in the shared settings singleton; every assignment also refreshes the window
		/// caption.
		/// </summary>
		private string FileName
		{
			get { return SETSettings.Singleton.FileName; }
			set 
			{
				SETSettings.Singleton.FileName = value;
				UpdateTitle();
			}
		}

		/// <summary>
		/// Folder of the current file, or empty when no file is set; the open and save dialogs
		/// start there.
		/// </summary>
		private string CurrentDir
		{
			get
			{
				if (FileName == string.Empty)
				{
					return string.Empty;
				}

				System.IO.FileInfo FI = new System.IO.FileInfo(FileName);
				return FI.DirectoryName;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private ISelectableScenarioObject SelectedScenarioObject 
		{
			get { return m_SelectedScenarioObject; }
			// A newly selected object gets a Z one step above the graph's current maximum, so its
			// Z exceeds every other one the graph reports.
			set
			{ 
				m_SelectedScenarioObject = value;

				if (m_SelectedScenarioObject != null)
				{ 
					m_SelectedScenarioObject.Z = Graph.MaxZ + Utilities.IncrementZ;
				}
			}
		}

		public bool NeedMultipleExecutions 
		{
			get { return Graph.NeedMultipleExecutions; }
		}

		private void InitializeComponent()
		{ 
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormScenarioGraph));
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.statusBarPanelMessage = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanelTotalCases = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanelGenCases = new System.Windows.Forms.StatusBarPanel();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.toolBarButtonOpen = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonSave = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonSeparator1 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonSelect = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonSeparator2 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonAddSelection = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonAddParametric = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonAddOverride = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonAddEvaluation = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonAddArc = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonAutoArc = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonAutoArcOff = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonSeparator3 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonGenerateCases = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonRun = new System.Windows.Forms.ToolBarButton();
            this.imageListToolBar = new System.Windows.Forms.ImageList(this.components);
            this.timerScroll = new System.Windows.Forms.Timer(this.components);
            this.mainMenu1 = new System.Windows.Forms.MenuStrip();
            this.menuItemFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemFileNew = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemFileOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemFileClose = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemFileSave = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEditAddSelection = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEditAddParametric = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEditAddOverride = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEditAddEvaluation = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEditAddArc = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemEditCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEditCut = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEditPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEditDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemView = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemViewSelectedScenario = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemViewNextScenario = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemViewPreviousScenario = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemScenario = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemScenarioSetBaseCase = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemScenarioGenerate = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemScenarioRun = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPatrick = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemScenarioOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemHelpTopics = new System.Windows.Forms.ToolStripMenuItem();
            this.ScenarioPanel = new Belnelia.SupplyChain.PIMS.PimsSET.FlickerFreePanel();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMessage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelTotalCases)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelGenCases)).BeginInit();
            this.mainMenu1.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusBar1
            // 
            resources.ApplyResources(this.statusBar1, "statusBar1");
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanelMessage,
            this.statusBarPanelTotalCases,
            this.statusBarPanelGenCases});
            this.statusBar1.ShowPanels = true;
            // 
            // statusBarPanelMessage
            // 
            this.statusBarPanelMessage.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            resources.ApplyResources(this.statusBarPanelMessage, "statusBarPanelMessage");
            // 
            // statusBarPanelTotalCases
            // 
            resources.ApplyResources(this.statusBarPanelTotalCases, "statusBarPanelTotalCases");
            // 
            // statusBarPanelGenCases
            // 
            resources.ApplyResources(this.statusBarPanelGenCases, "statusBarPanelGenCases");
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButtonOpen,
            this.toolBarButtonSave,
            this.toolBarButtonSeparator1,
            this.toolBarButtonSelect,
            this.toolBarButtonSeparator2,
            this.toolBarButtonAddSelection,
            this.toolBarButtonAddParametric,
            this.toolBarButtonAddOverride,
            this.toolBarButtonAddEvaluation,
            this.toolBarButtonAddArc,
            this.toolBarButtonAutoArc,
            this.toolBarButtonAutoArcOff,
            this.toolBarButtonSeparator3,
            this.toolBarButtonGenerateCases,
            this.toolBarButtonRun});
            resources.ApplyResources(this.toolBar1, "toolBar1");
            this.toolBar1.ImageList = this.imageListToolBar;
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // toolBarButtonOpen
            // 
            resources.ApplyResources(this.toolBarButtonOpen, "toolBarButtonOpen");
            this.toolBarButtonOpen.Name = "toolBarButtonOpen";
            // 
            // toolBarButtonSave
            // 
            resources.ApplyResources(this.toolBarButtonSave, "toolBarButtonSave");
            this.toolBarButtonSave.Name = "toolBarButtonSave";
            // 
            // toolBarButtonSeparator1
            // 
            this.toolBarButtonSeparator1.Name = "toolBarButtonSeparator1";
            this.toolBarButtonSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonSelect
            // 
            resources.ApplyResources(this.toolBarButtonSelect, "toolBarButtonSelect");
            this.toolBarButtonSelect.Name = "toolBarButtonSelect";
            this.toolBarButtonSelect.Pushed = true;
            this.toolBarButtonSelect.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            // 
            // toolBarButtonSeparator2
            // 
            this.toolBarButtonSeparator2.Name = "toolBarButtonSeparator2";
            this.toolBarButtonSeparator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonAddSelection
            // 
            resources.ApplyResources(this.toolBarButtonAddSelection, "toolBarButtonAddSelection");
            this.toolBarButtonAddSelection.Name = "toolBarButtonAddSelection";
            this.toolBarButtonAddSelection.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            // 
            // toolBarButtonAddParametric
            // 
            resources.ApplyResources(this.toolBarButtonAddParametric, "toolBarButtonAddParametric");
            this.toolBarButtonAddParametric.Name = "toolBarButtonAddParametric";
            this.toolBarButtonAddParametric.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            // 
            // toolBarButtonAddOverride
            // 
            resources.ApplyResources(this.toolBarButtonAddOverride, "toolBarButtonAddOverride");
            this.toolBarButtonAddOverride.Name = "toolBarButtonAddOverride";
            this.toolBarButtonAddOverride.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            // 
            // toolBarButtonAddEvaluation
            // 
            resources.ApplyResources(this.toolBarButtonAddEvaluation, "toolBarButtonAddEvaluation");
            this.toolBarButtonAddEvaluation.Name = "toolBarButtonAddEvaluation";
            this.toolBarButtonAddEvaluation.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            // 
            // toolBarButtonAddArc
            // 
            resources.ApplyResources(this.toolBarButtonAddArc, "toolBarButtonAddArc");
            this.toolBarButtonAddArc.Name = "toolBarButtonAddArc";
            this.toolBarButtonAddArc.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            // 
            // toolBarButtonAutoArc
            // 
            resources.ApplyResources(this.toolBarButtonAutoArc, "toolBarButtonAutoArc");
            this.toolBarButtonAutoArc.Name = "toolBarButtonAutoArc";
            this.toolBarButtonAutoArc.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            // 
            // toolBarButtonAutoArcOff
            // 
            resources.ApplyResources(this.toolBarButtonAutoArcOff, "toolBarButtonAutoArcOff");
            this.toolBarButtonAutoArcOff.Name = "toolBarButtonAutoArcOff";
            this.toolBarButtonAutoArcOff.Pushed = true;
            this.toolBarButtonAutoArcOff.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            // 
            // toolBarButtonSeparator3
            // 
            this.toolBarButtonSeparator3.Name = "toolBarButtonSeparator3";
            this.toolBarButtonSeparator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonGenerateCases
            // 
            resources.ApplyResources(this.toolBarButtonGenerateCases, "toolBarButtonGenerateCases");
            this.toolBarButtonGenerateCases.Name = "toolBarButtonGenerateCases";
            // 
            // toolBarButtonRun
            // 
            resources.ApplyResources(this.toolBarButtonRun, "toolBarButtonRun");
            this.toolBarButtonRun.Name = "toolBarButtonRun";
            // 
            // imageListToolBar
            // 
            this.imageListToolBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolBar.ImageStream")));
            this.imageListToolBar.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListToolBar.Images.SetKeyName(0, "SETOpenFile.bmp");
            this.imageListToolBar.Images.SetKeyName(1, "SETSave.bmp");
            this.imageListToolBar.Images.SetKeyName(2, "SETSelect.bmp");
            this.imageListToolBar.Images.SetKeyName(3, "SETSelection.bmp");
            this.imageListToolBar.Images.SetKeyName(4, "SETParametric.bmp");
            this.imageListToolBar.Images.SetKeyName(5, "SETOverride.bmp");
            this.imageListToolBar.Images.SetKeyName(6, "SETArc.bmp");
            this.imageListToolBar.Images.SetKeyName(7, "");
            this.imageListToolBar.Images.SetKeyName(8, "");
            this.imageListToolBar.Images.SetKeyName(9, "SETEvaluate.bmp");
            this.imageListToolBar.Images.SetKeyName(10, "SETRun.bmp");
            this.imageListToolBar.Images.SetKeyName(11, "SETCases.bmp");
            // 
            // timerScroll
            // 
            this.timerScroll.Tick += new System.EventHandler(this.timerScroll_Tick);
            // 
            // mainMenu1
            // 
            this.mainMenu1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemFile,
            this.menuItemEdit,
            this.menuItemView,
            this.menuItemScenario,
            this.menuItemHelp});
            resources.ApplyResources(this.mainMenu1, "mainMenu1");
            this.mainMenu1.Name = "mainMenu1";
            // 
            // menuItemFile
            // 
            this.menuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemFileNew,
            this.menuItemFileOpen,
            this.menuItemFileClose,
            this.menuItem4,
            this.menuItemFileSave,
            this.menuItemFileSaveAs,
            this.menuItem7,
            this.menuItemExit});
            this.menuItemFile.Name = "menuItemFile";
            resources.ApplyResources(this.menuItemFile, "menuItemFile");
            // 
            // menuItemFileNew
            // 
            this.menuItemFileNew.Name = "menuItemFileNew";
            resources.ApplyResources(this.menuItemFileNew, "menuItemFileNew");
            this.menuItemFileNew.Click += new System.EventHandler(this.menuItemFileNew_Click);
            // 
            // menuItemFileOpen
            // 
            resources.ApplyResources(this.menuItemFileOpen, "menuItemFileOpen");
            this.menuItemFileOpen.Name = "menuItemFileOpen";
            this.menuItemFileOpen.Click += new System.EventHandler(this.menuItemFileOpen_Click);
            // 
            // menuItemFileClose
            // 
            this.menuItemFileClose.Name = "menuItemFileClose";
            resources.ApplyResources(this.menuItemFileClose, "menuItemFileClose");
            this.menuItemFileClose.Click += new System.EventHandler(this.menuItemFileClose_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Name = "menuItem4";
            resources.ApplyResources(this.menuItem4, "menuItem4");
            // 
            // menuItemFileSave
            // 
            resources.ApplyResources(this.menuItemFileSave, "menuItemFileSave");
            this.menuItemFileSave.Name = "menuItemFileSave";
            this.menuItemFileSave.Click += new System.EventHandler(this.menuItemFileSave_Click);
            // 
            // menuItemFileSaveAs
            // 
            this.menuItemFileSaveAs.Name = "menuItemFileSaveAs";
            resources.ApplyResources(this.menuItemFileSaveAs, "menuItemFileSaveAs");
            this.menuItemFileSaveAs.Click += new System.EventHandler(this.menuItemFileSaveAs_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Name = "menuItem7";
            resources.ApplyResources(this.menuItem7, "menuItem7");
            // 
            // menuItemExit
            // 
            this.menuItemExit.Name = "menuItemExit";
            resources.ApplyResources(this.menuItemExit, "menuItemExit");
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
            // 
            // menuItemEdit
            // 
            this.menuItemEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemEditAddSelection,
            this.menuItemEditAddParametric,
            this.menuItemEditAddOverride,
            this.menuItemEditAddEvaluation,
            this.menuItemEditAddArc,
            this.menuItem5,
            this.menuItemEditCopy,
            this.menuItemEditCut,
            this.menuItemEditPaste,
            this.menuItemEditDelete});
            this.menuItemEdit.Name = "menuItemEdit";
            resources.ApplyResources(this.menuItemEdit, "menuItemEdit");
            // 
            // menuItemEditAddSelection
            // 
            resources.ApplyResources(this.menuItemEditAddSelection, "menuItemEditAddSelection");
            this.menuItemEditAddSelection.Name = "menuItemEditAddSelection";
            this.menuItemEditAddSelection.Click += new System.EventHandler(this.menuItemEditAddSelection_Click);
            // 
            // menuItemEditAddParametric
            // 
            resources.ApplyResources(this.menuItemEditAddParametric, "menuItemEditAddParametric");
            this.menuItemEditAddParametric.Name = "menuItemEditAddParametric";
            this.menuItemEditAddParametric.Click += new System.EventHandler(this.menuItemEditAddParametric_Click);
            // 
            // menuItemEditAddOverride
            // 
            resources.ApplyResources(this.menuItemEditAddOverride, "menuItemEditAddOverride");
            this.menuItemEditAddOverride.Name = "menuItemEditAddOverride";
            this.menuItemEditAddOverride.Click += new System.EventHandler(this.menuItemEditAddOverride_Click);
            // 
            // menuItemEditAddEvaluation
            // 
            resources.ApplyResources(this.menuItemEditAddEvaluation, "menuItemEditAddEvaluation");
            this.menuItemEditAddEvaluation.Name = "menuItemEditAddEvaluation";
            this.menuItemEditAddEvaluation.Click += new System.EventHandler(this.menuItemEditAddEvaluation_Click);
            // 
            // menuItemEditAddArc
            // 
            resources.ApplyResources(this.menuItemEditAddArc, "menuItemEditAddArc");
            this.menuItemEditAddArc.Name = "menuItemEditAddArc";
            this.menuItemEditAddArc.Click += new System.EventHandler(this.menuItemEditAddArc_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Name = "menuItem5";
            resources.ApplyResources(this.menuItem5, "menuItem5");
            // 
            // menuItemEditCopy
            // 
            this.menuItemEditCopy.Name = "menuItemEditCopy";
            resources.ApplyResources(this.menuItemEditCopy, "menuItemEditCopy");
            // 
            // menuItemEditCut
            // 
            this.menuItemEditCut.Name = "menuItemEditCut";
            resources.ApplyResources(this.menuItemEditCut, "menuItemEditCut");
            // 
            // menuItemEditPaste
            // 
            this.menuItemEditPaste.Name = "menuItemEditPaste";
            resources.ApplyResources(this.menuItemEditPaste, "menuItemEditPaste");
            // 
            // menuItemEditDelete
            // 
            this.menuItemEditDelete.Name = "menuItemEditDelete";
            resources.ApplyResources(this.menuItemEditDelete, "menuItemEditDelete");
            this.menuItemEditDelete.Click += new System.EventHandler(this.menuItemEditDelete_Click);
            // 
            // menuItemView
            // 
            this.menuItemView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemViewSelectedScenario,
            this.menuItemViewNextScenario,
            this.menuItemViewPreviousScenario});
            this.menuItemView.Name = "menuItemView";
            resources.ApplyResources(this.menuItemView, "menuItemView");
            // 
            // menuItemViewSelectedScenario
            // 
            this.menuItemViewSelectedScenario.Name = "menuItemViewSelectedScenario";
            resources.ApplyResources(this.menuItemViewSelectedScenario, "menuItemViewSelectedScenario");
            this.menuItemViewSelectedScenario.Click += new System.EventHandler(this.menuItemViewSelectedScenario_Click);
            // 
            // menuItemViewNextScenario
            // 
            this.menuItemViewNextScenario.Name = "menuItemViewNextScenario";
            resources.ApplyResources(this.menuItemViewNextScenario, "menuItemViewNextScenario");
            this.menuItemViewNextScenario.Click += new System.EventHandler(this.menuItemViewNextScenario_Click);
            // 
            // menuItemViewPreviousScenario
            // 
            this.menuItemViewPreviousScenario.Name = "menuItemViewPreviousScenario";
            resources.ApplyResources(this.menuItemViewPreviousScenario, "menuItemViewPreviousScenario");
            this.menuItemViewPreviousScenario.Click += new System.EventHandler(this.menuItemViewPreviousScenario_Click);
            // 
            // menuItemScenario
            // 
            this.menuItemScenario.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemScenarioSetBaseCase,
            this.menuItemScenarioGenerate,
            this.menuItemScenarioRun,
            this.menuItemPatrick,
            this.menuItemScenarioOptions});
            this.menuItemScenario.Name = "menuItemScenario";
            resources.ApplyResources(this.menuItemScenario, "menuItemScenario");
            // 
            // menuItemScenarioSetBaseCase
            // 
            this.menuItemScenarioSetBaseCase.Name = "menuItemScenarioSetBaseCase";
            resources.ApplyResources(this.menuItemScenarioSetBaseCase, "menuItemScenarioSetBaseCase");
            this.menuItemScenarioSetBaseCase.Click += new System.EventHandler(this.menuItemScenarioSetBaseCase_Click);
            // 
            // menuItemScenarioGenerate
            // 
            resources.ApplyResources(this.menuItemScenarioGenerate, "menuItemScenarioGenerate");
            this.menuItemScenarioGenerate.Name = "menuItemScenarioGenerate";
            this.menuItemScenarioGenerate.Click += new System.EventHandler(this.menuItemScenarioGenerate_Click);
            // 
            // menuItemScenarioRun
            // 
            resources.ApplyResources(this.menuItemScenarioRun, "menuItemScenarioRun");
            this.menuItemScenarioRun.Name = "menuItemScenarioRun";
            this.menuItemScenarioRun.Click += new System.EventHandler(this.menuItemScenarioRun_Click);
            // 
            // menuItemPatrick
            // 
            this.menuItemPatrick.Name = "menuItemPatrick";
            resources.ApplyResources(this.menuItemPatrick, "menuItemPatrick");
            this.menuItemPatrick.Click += new System.EventHandler(this.menuItemPatrick_Click);
            // 
            // menuItemScenarioOptions
            // 
            this.menuItemScenarioOptions.Name = "menuItemScenarioOptions";
            resources.ApplyResources(this.menuItemScenarioOptions, "menuItemScenarioOptions");
            this.menuItemScenarioOptions.Click += new System.EventHandler(this.menuItemScenarioOptions_Click);
            // 
            // menuItemHelp
            // 
            this.menuItemHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemHelpTopics});
            this.menuItemHelp.Name = "menuItemHelp";
            resources.ApplyResources(this.menuItemHelp, "menuItemHelp");
            // 
            // menuItemHelpTopics
            // 
            this.menuItemHelpTopics.Name = "menuItemHelpTopics";
            resources.ApplyResources(this.menuItemHelpTopics, "menuItemHelpTopics");
            this.menuItemHelpTopics.Click += new System.EventHandler(this.menuItemHelpTopics_Click);
            // 
            // ScenarioPanel
            // 
            resources.ApplyResources(this.ScenarioPanel, "ScenarioPanel");
            this.ScenarioPanel.BackColor = System.Drawing.Color.White;
            this.ScenarioPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ScenarioPanel.Name = "ScenarioPanel";
            this.ScenarioPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.ScenarioPanel_Paint);
            this.ScenarioPanel.DoubleClick += new System.EventHandler(this.ScenarioPanel_DoubleClick);
            this.ScenarioPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ScenarioPanel_MouseDown);
            this.ScenarioPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ScenarioPanel_MouseMove);
            this.ScenarioPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ScenarioPanel_MouseUp);
            // 
            // FormScenarioGraph
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.toolBar1);
            this.Controls.Add(this.statusBar1);
            this.Controls.Add(this.ScenarioPanel);
            this.Controls.Add(this.mainMenu1);
            this.MainMenuStrip = this.mainMenu1;
            this.Name = "FormScenarioGraph";
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMessage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelTotalCases)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelGenCases)).EndInit();
            this.mainMenu1.ResumeLayout(false);
            this.mainMenu1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		private void menuItemScenarioSetBaseCase_Click(object sender, System.EventArgs e)
		{
			SetBaseCase();
		}

		/// <summary>
		/// The host fills the XML list of cases through GetCases by reference, and the user picks
		/// one; cancelling the picker leaves the graph untouched.
		/// </summary>
		private void SetBaseCase()
		{
			string xml = string.Empty;
			GetCases(ref xml);
			FormCaseSelection CaseSelection = new FormCaseSelection(xml);
			if (CaseSelection.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			if (!Graph.CaseNodePresent)
			{
				// The first base case creates the case node centred at the top: a panel 675 pixels
				// wide gives x = (675 - 75) / 2 = 300, y = 0.
				Graph.AddScenarioCaseNode(new ScenarioCaseNode((ScenarioPanel.Width - 75d) / 2d, 0, 0, Graph), 
					CaseSelection.CaseID, CaseSelection.CaseDescription, GetData);
			}

			// The chosen case is applied to the existing or just-created node, which then becomes
			// the selection.
			ScenarioCaseNode CaseNode = Graph.GetCaseNode();
			CaseNode.SetValues(CaseSelection.CaseID, CaseSelection.CaseDescription);
			SelectedScenarioObject = CaseNode;
			ScenarioPanel.Invalidate();
		}

		/// <summary>
		/// Failures are shown with the ERROR string as a prefix and the form carries on without a
		/// connection.
		/// </summary>
		private void Init()
		{
			try
			{
				DbDataObjectFactory = new AspenPimsDataSource.OleDbDataObjectFactory();
                DatabaseConnection = DbDataObjectFactory.CreateDbConnection(ConnectionString);

				// Only "MPIMS", "PPIMS" and "XPIMS" change the model kind; any other text, null
				// included, keeps StandardModel.
				CurrentModelType = PimsModelType.StandardModel;
				if (this.ModelType == "MPIMS")
				{
					CurrentModelType = PimsModelType.MultiPlantModel;
				} 
				else if (this.ModelType == "PPIMS")
				{
					CurrentModelType = PimsModelType.MultiPeriodModel;
				}
				else if (this.ModelType == "XPIMS")
				{
					CurrentModelType = PimsModelType.MultiPeriodPlantModel;
				}
			}
			catch (System.Exception exc)
			{
				System.Windows.Forms.MessageBox.Show(rm.GetString("ERROR") + exc.ToString());
			}
		}

		public void Launch(string SetFile)
		{
			try
			{
				// Events are copied here as delegate values, so handlers the host adds after this
				// point are not seen by the graph.
				Graph.GetDataCall = this.GetData;
                Graph.CheckFormulaCall = this.CheckFormula;
				Init();

				this.FileName = SetFile;
				// Loading is skipped when the name is empty or is only a folder: for "C:\Models\"
				// the directory is "C:\Models", and adding a backslash gives the name back.
				if (this.FileName != string.Empty && this.FileName != CurrentDir + @"\")
				{ 
					LoadFile(SetFile);
				}
        
				UpdateTitle();
				// Modal, so Launch returns only after the form has closed; the caller can then ask
				// RunPims whether a run was requested.
				this.ShowDialog();
			}
			catch (System.Exception exc)
			{
				System.Windows.Forms.MessageBox.Show(exc.Message);
			}
		}

		public bool RunPims()
		{
			return bRunPims;
		}

		private void ScenarioPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{ 
			// Status text and case counts are recomputed on every repaint.
			UpdateStatusMessage();

			System.Drawing.Graphics g = e.Graphics;

			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None; 

			// Translation is not scaled, because the scale applies to points first: with translate
			// (5, 0) and scale 2, the graph point (10, 10) is drawn at (25, 20).
			g.TranslateTransform((float) SETSettings.Singleton.GraphTranslateX, (float) SETSettings.Singleton.GraphTranslateY);
			g.ScaleTransform((float) SETSettings.Singleton.GraphScale, (float) SETSettings.Singleton.GraphScale);

			Graph.DrawGraph(g);
		}

		private void ScenarioPanel_DoubleClick(object sender, System.EventArgs e)
		{
			// MouseDown has already stored this click's position; a double click on a scroll area
			// scrolls one more step instead of opening the object.
			Direction dir = Graph.GetScrollBarDir(MousePos.X, MousePos.Y);
			if (dir != Direction.None)
			{
				ScenarioPanelScroll(dir, 1);
				return;
			}
			OpenSelectedScenarioObject();
		}

		private void OpenSelectedScenarioObject()
		{
			if (SelectedScenarioObject == null)
			{
				return;
			}

			// A case node goes through the base-case picker first; every selected object then
			// shows its own detail view.
			if (SelectedScenarioObject is ScenarioCaseNode)
			{
				SetBaseCase();
			}

			SelectedScenarioObject.ShowDetail();

			ScenarioPanel.Invalidate(); 
		}

		/// <summary>
		/// A press on a scroll area starts timed scrolling. Any other press is handled by the
		/// current mode, while tmpObject keeps the previous selection for arc building.
		/// </summary>
		private void ScenarioPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{

				this.MousePos.X = e.X;
				this.MousePos.Y = e.Y;

				Direction dir = Graph.GetScrollBarDir(e.X, e.Y);
				if (dir != Direction.None)
				{
					ScenarioPanelScroll(dir, 1);
					ScrollDir = dir;
					// Restarting the tick count makes each new press begin with the slow scroll
					// step.
					this.numTicks = 0;
					this.timerScroll.Enabled = true;
				}
				else
				{
					// The previous selection loses its flag here; whatever ends up selected after
					// the switch is flagged again below.
					ISelectableScenarioObject tmpObject = SelectedScenarioObject;
					if (tmpObject != null)
					{
						tmpObject.IsSelected = false;
					}

					#region switch work
					switch (SETSettings.Singleton.Mode)
					{
						case OperationMode.Select:
						{
							// See if you clicked on a tool
							SelectedScenarioObject = Graph.GetNodeByPostion(e.X, e.Y);

							// Select it
							if (SelectedScenarioObject != null)
							{
								SelectedScenarioObject.IsSelected = true;
								if (SelectedScenarioObject is ScenarioNode)
								{
									ScenarioNode SelectedScenarioNode = (ScenarioNode) SelectedScenarioObject;
									// A hit on the node's generate marker toggles its generate
									// flag, and the press still starts a drag.
									if (SelectedScenarioNode.HitGenerate(e.X, e.Y))
									{
										SelectedScenarioNode.ChangeGenerate();
									}
									// These offsets keep the grab point fixed during the drag: a
									// press at (120, 80) on a node at (100, 60) stores 20 and 20,
									// so moving to (150, 90) puts the node at (130, 70).
									DiffX = e.X - (int) SelectedScenarioNode.X;
									DiffY = e.Y - (int) SelectedScenarioNode.Y;
									SETSettings.Singleton.Mode = OperationMode.SelectMove;
								}
							}
							break;
						}
						case OperationMode.AddSelection:
						{
							// Each add mode places one node at the click point and falls back to
							// Select, so adding another node needs the tool picked again.
							SelectedScenarioObject = new ScenarioNodeSelection(e.X, e.Y, 0, Graph);
							Graph.AddScenarioNode((ScenarioNode) SelectedScenarioObject);
							SETSettings.Singleton.Mode = OperationMode.Select;
							break;
						}
						case OperationMode.AddParametric:
						{
							SelectedScenarioObject = new ScenarioNodeParametric(e.X, e.Y, 0, Graph);
							Graph.AddScenarioNode((ScenarioNode) SelectedScenarioObject);
							SETSettings.Singleton.Mode = OperationMode.Select;
							break;
						}
						case OperationMode.AddOverride:
						{
							SelectedScenarioObject = new ScenarioNodeOverride(e.X, e.Y, 0, Graph);
							Graph.AddScenarioNode((ScenarioNode) SelectedScenarioObject);
							SETSettings.Singleton.Mode = OperationMode.Select;
							break;
						}
						case OperationMode.AddEvaluation:
						{
							SelectedScenarioObject = new ScenarioNodeEvaluation(e.X, e.Y, 0, Graph);
							Graph.AddScenarioNode((ScenarioNode) SelectedScenarioObject);
							SETSettings.Singleton.Mode = OperationMode.Select;
							break;
						}
						case OperationMode.AddArc1:
						{
							// The first arc click must hit a node that accepts outgoing arcs;
							// otherwise the mode stays AddArc1 and the hit object, if any, is
							// simply selected.
							SelectedScenarioObject = Graph.GetNodeByPostion(e.X, e.Y);
							if ((SelectedScenarioObject != null) && (SelectedScenarioObject is ScenarioNode))
							{
								ScenarioNode fromNode = (ScenarioNode) SelectedScenarioObject;
								if (fromNode.IsValidFromNode())
								{
									SETSettings.Singleton.Mode = OperationMode.AddArc2;
								}
							}
							break;
						}
						case OperationMode.AddArc2:
						{
							// The selection still holds the start node picked by the previous
							// click unless it changed in between; it also equals tmpObject, so the
							// check below rejects an arc from a node to itself.
							ScenarioNode fromNode = (ScenarioNode) SelectedScenarioObject;
							SelectedScenarioObject = Graph.GetNodeByPostion(e.X, e.Y);
							if ((SelectedScenarioObject != null) && (SelectedScenarioObject is ScenarioNode) && (SelectedScenarioObject != tmpObject))
							{
								// Make sure that the new object is a valid parent
								if (((ScenarioNode) SelectedScenarioObject).IsValidToNode(fromNode))
								{
									Graph.AddScenarioArc(fromNode, (ScenarioNode) SelectedScenarioObject);
									SETSettings.Singleton.Mode = OperationMode.Select;
								}
								else
								{
									// A target that rejects the start node restores the earlier
									// selection, and the mode stays AddArc2 so another target can
									// be clicked.
									SelectedScenarioObject = tmpObject;
								}
							}
							else
							{
								// A click on empty space or on the start node keeps the start node
								// selected and waits for another target.
								SelectedScenarioObject = fromNode;
							}
							break;
						}
					}
					#endregion

					if (SelectedScenarioObject != null)
					{
						SelectedScenarioObject.IsSelected = true;

						// Are we in autoarc mode?
						if ((SETSettings.Singleton.SubMode == OperationSubMode.AutoArc) 
							&& (tmpObject is ScenarioNode) 
							&& (SelectedScenarioObject is ScenarioNode) && (tmpObject != SelectedScenarioObject))
						{
							// In auto-arc mode, selecting one node straight after another joins
							// them with an arc from the earlier node to the new one.
							Graph.AddScenarioArc((ScenarioNode) tmpObject, (ScenarioNode) SelectedScenarioObject);
						}
					}
				}
			}
			catch (Exception e1)
			{
				// Any exception drops the selection and returns to Select, so no drag or
				// half-built arc stays pending.
				System.Windows.Forms.MessageBox.Show(e1.Message);
				SelectedScenarioObject = null;
				SETSettings.Singleton.Mode = OperationMode.Select;
			}

			// These run after the catch as well, so the toolbar and status text always match the
			// final mode.
			UpdateButtons();
			UpdateStatusMessage();
			ScenarioPanel.Invalidate();
		}

		/// <summary>
		/// Toggle buttons flip their own Pushed state when clicked, so each tool branch pushes the
		/// clicked button back in and releases the others, keeping exactly one tool pushed.
		/// </summary>
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button.Equals(toolBarButtonOpen))
			{
				OpenFileOption();
			}
			else if (e.Button.Equals(toolBarButtonSave))
			{
				FileSave();
			}
			else if (e.Button.Equals(toolBarButtonSelect))
			{
				if (!toolBarButtonSelect.Pushed) toolBarButtonSelect.Pushed = true;
				toolBarButtonAddSelection.Pushed = false;
				toolBarButtonAddParametric.Pushed = false;
				toolBarButtonAddOverride.Pushed = false;
				toolBarButtonAddEvaluation.Pushed = false;
				toolBarButtonAddArc.Pushed = false;
				SETSettings.Singleton.Mode = OperationMode.Select;
			}
			else if (e.Button.Equals(toolBarButtonAddSelection))
			{
				if (!toolBarButtonAddSelection.Pushed) toolBarButtonAddSelection.Pushed = true;
				toolBarButtonSelect.Pushed = false;
				toolBarButtonAddParametric.Pushed = false;
				toolBarButtonAddOverride.Pushed = false;
				toolBarButtonAddEvaluation.Pushed = false;
				toolBarButtonAddArc.Pushed = false;
				SETSettings.Singleton.Mode = OperationMode.AddSelection;
			}
			else if (e.Button.Equals(toolBarButtonAddParametric))
			{
				if (!toolBarButtonAddParametric.Pushed) toolBarButtonAddParametric.Pushed = true;
				toolBarButtonSelect.Pushed = false;
				toolBarButtonAddSelection.Pushed = false;
				toolBarButtonAddOverride.Pushed = false;
				toolBarButtonAddEvaluation.Pushed = false;
				toolBarButtonAddArc.Pushed = false;
				SETSettings.Singleton.Mode = OperationMode.AddParametric;
			}
			else if (e.Button.Equals(toolBarButtonAddOverride))
			{
				if (!toolBarButtonAddOverride.Pushed) toolBarButtonAddOverride.Pushed = true;
				toolBarButtonSelect.Pushed = false;
				toolBarButtonAddSelection.Pushed = false;
				toolBarButtonAddParametric.Pushed = false;
				toolBarButtonAddEvaluation.Pushed = false;
				toolBarButtonAddArc.Pushed = false;
				SETSettings.Singleton.Mode = OperationMode.AddOverride;
			}
			else if (e.Button.Equals(toolBarButtonAddEvaluation))
			{
				if (!toolBarButtonAddEvaluation.Pushed) toolBarButtonAddEvaluation.Pushed = true;
				toolBarButtonSelect.Pushed = false;
				toolBarButtonAddSelection.Pushed = false;
				toolBarButtonAddParametric.Pushed = false;
				toolBarButtonAddOverride.Pushed = false;
				toolBarButtonAddArc.Pushed = false;
				SETSettings.Singleton.Mode = OperationMode.AddEvaluation;
			}
			else if (e.Button.Equals(toolBarButtonAddArc))
			{
				if (!toolBarButtonAddArc.Pushed) toolBarButtonAddArc.Pushed = true;
				toolBarButtonSelect.Pushed = false;
				toolBarButtonAddSelection.Pushed = false;
				toolBarButtonAddParametric.Pushed = false;
				toolBarButtonAddOverride.Pushed = false;
				toolBarButtonAddEvaluation.Pushed = false;
				SETSettings.Singleton.Mode = OperationMode.AddArc1;
			}
			else if (e.Button.Equals(toolBarButtonAutoArc))
			{
				if (!toolBarButtonAutoArc.Pushed) toolBarButtonAutoArc.Pushed = true;
				toolBarButtonAutoArcOff.Pushed = false;
				SETSettings.Singleton.SubMode = OperationSubMode.AutoArc;
			}
			else if (e.Button.Equals(toolBarButtonAutoArcOff))
			{
				if (!toolBarButtonAutoArcOff.Pushed) toolBarButtonAutoArcOff.Pushed = true;
				toolBarButtonAutoArc.Pushed = false;
				SETSettings.Singleton.SubMode = OperationSubMode.AutoArcOff;
			}
			else if (e.Button.Equals(toolBarButtonRun))
			{
				Run();
			}
			else if (e.Button.Equals(toolBarButtonGenerateCases))
			{
				GenerateCasesForReview();
			}
			// The status text follows the mode just chosen.
			UpdateStatusMessage();
		}

		/// <summary>
		/// AddArc2 keeps the arc tool pushed. SelectMove matches no case, so a drag leaves the
		/// buttons as they were.
		/// </summary>
		private void UpdateButtons()
		{
			switch (SETSettings.Singleton.Mode)
			{
				case OperationMode.Select:
				{
					this.toolBarButtonSelect.Pushed = true;
					this.toolBarButtonAddSelection.Pushed = false;
					this.toolBarButtonAddParametric.Pushed = false;
					this.toolBarButtonAddOverride.Pushed = false;
					this.toolBarButtonAddArc.Pushed = false;
					this.toolBarButtonAddEvaluation.Pushed = false;
					break;
				}
				case OperationMode.AddSelection:
				{
					this.toolBarButtonSelect.Pushed = false;
					this.toolBarButtonAddSelection.Pushed = true;
					this.toolBarButtonAddParametric.Pushed = false;
					this.toolBarButtonAddOverride.Pushed = false;
					this.toolBarButtonAddArc.Pushed = false;
					this.toolBarButtonAddEvaluation.Pushed = false;
					break;
				}
				case OperationMode.AddParametric:
				{
					this.toolBarButtonSelect.Pushed = false;
					this.toolBarButtonAddSelection.Pushed = false;
					this.toolBarButtonAddParametric.Pushed = true;
					this.toolBarButtonAddOverride.Pushed = false;
					this.toolBarButtonAddArc.Pushed = false;
					this.toolBarButtonAddEvaluation.Pushed = false;
					break;
				}
				case OperationMode.AddOverride:
				{
					this.toolBarButtonSelect.Pushed = false;
					this.toolBarButtonAddSelection.Pushed = false;
					this.toolBarButtonAddParametric.Pushed = false;
					this.toolBarButtonAddOverride.Pushed = true;
					this.toolBarButtonAddArc.Pushed = false;
					this.toolBarButtonAddEvaluation.Pushed = false;
					break;
				}
				case OperationMode.AddArc1:
				{
					this.toolBarButtonSelect.Pushed = false;
					this.toolBarButtonAddSelection.Pushed = false;
					this.toolBarButtonAddParametric.Pushed = false;
					this.toolBarButtonAddOverride.Pushed = false;
					this.toolBarButtonAddArc.Pushed = true;
					this.toolBarButtonAddEvaluation.Pushed = false;
					break;
				}
				case OperationMode.AddArc2:
				{
					this.toolBarButtonSelect.Pushed = false;
					this.toolBarButtonAddSelection.Pushed = false;
					this.toolBarButtonAddParametric.Pushed = false;
					this.toolBarButtonAddOverride.Pushed = false;
					this.toolBarButtonAddArc.Pushed = true;
					this.toolBarButtonAddEvaluation.Pushed = false;
					break;
				}
				case OperationMode.AddEvaluation:
				{
					this.toolBarButtonSelect.Pushed = false;
					this.toolBarButtonAddSelection.Pushed = false;
					this.toolBarButtonAddParametric.Pushed = false;
					this.toolBarButtonAddOverride.Pushed = false;
					this.toolBarButtonAddArc.Pushed = false;
					this.toolBarButtonAddEvaluation.Pushed = true;
					break;
				}
			}
		}

		private void menuItemPatrick_Click(object sender, System.EventArgs e)
		{
			// The object is built with the three host callbacks before Test1 runs; the constructor
			// hides this menu item.
			Patrick P = new Patrick(GetData, GetCases, SendData);
			P.Test1();
		}

		private void ScenarioPanel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A drag is live only after a press in Select mode on a node has switched the mode to
			// SelectMove.
			if ((SETSettings.Singleton.Mode != OperationMode.SelectMove) || !(SelectedScenarioObject is ScenarioNode))
			{
				return;
			}

			ScenarioNode tmpNode = (ScenarioNode) SelectedScenarioObject;
			tmpNode.X = e.X - DiffX;
			tmpNode.Y = e.Y - DiffY;

			ScenarioPanel.Invalidate();
		}

		private void ScenarioPanel_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Ends any drag and any timed scroll started by MouseDown.
			if (SETSettings.Singleton.Mode == OperationMode.SelectMove)
			{
				SETSettings.Singleton.Mode = OperationMode.Select;
			}
			ScrollDir = Direction.None;
			this.timerScroll.Enabled = false;
			ScenarioPanel.Invalidate();
		}

		private void UpdateStatusMessage()
		{
			// Modes that are not listed below, such as SelectMove, keep this Ready text.
			string text = rm.GetString("Ready");

			switch (SETSettings.Singleton.Mode)
			{
				case OperationMode.Select:
					text = rm.GetString("ClickToSelectScenario");
					break;

				case OperationMode.AddSelection:
					text = rm.GetString("ClickToAddSelectScenario");
					break;

				case OperationMode.AddParametric:
					text = rm.GetString("ClickToAddParamScenario");
					break;

				case OperationMode.AddOverride:
					text = rm.GetString("ClickToAddOverrideScenario");
					break;

				case OperationMode.AddEvaluation:
					text = rm.GetString("ClickToAddEvaluationScenario");
					break;

				case OperationMode.AddArc1:
					text = rm.GetString("ClickToSelectStartScenario");
					break;

				case OperationMode.AddArc2:
					text = rm.GetString("ClickToSelectEndScenario");
					break;
			}

			// The case counts are recounted here, and this method runs on every paint.
			SetNumberOfCases();
			statusBar1.Panels[(int) StatusPanels.Message].Text = text;
			statusBar1.Panels[(int) StatusPanels.CasesTotal].Text = Utilities.CasesTotal + numCasesTotal;
			statusBar1.Panels[(int) StatusPanels.CasesCurrent].Text = Utilities.CasesCurrent + numCasesCurrent;
		}

		private void UpdateTitle()
		{
			string Title = rm.GetString("ScenarioEvaluationTool");
			if (FileName != "")
			{
				System.IO.FileInfo FI =  new System.IO.FileInfo(FileName);
				Title = Title + " - " + FI.Name;
			}
			Text = Title;
		}

		/// <summary>
		/// Key presses are handled before the focused control sees them. Only the arrow keys are
		/// reported as handled; Delete, Tab, Return and the keypad keys act here and are still
		/// passed on to the base processing.
		/// </summary>
		public override bool PreProcessMessage(ref System.Windows.Forms.Message msg)
		{
			bool handled = false;
			// Masking with KeyCode removes the modifier bits, so Shift+Tab still matches Tab;
			// Shift is then read from ModifierKeys.
			Keys key = (Keys) (int) msg.WParam & Keys.KeyCode;

			// We only want WM_KEYDOWN messages
			int WM_KEYDOWN = 0x100;
			// 0x100 is the Win32 WM_KEYDOWN message; key releases and character messages fall
			// through to the base.
			if (msg.Msg == WM_KEYDOWN)
			{
				switch (key)
				{
					case Keys.Delete:
						DeleteScenarioObject();
						break;
					case Keys.Tab:
						if ((ModifierKeys & Keys.Shift) != 0)
						{
							SelectNextScenario(Direction.Back);
						}
						else
						{
							SelectNextScenario(Direction.Forward);
						}
						break;
					case Keys.Down:
						MoveSelectedScenario(Direction.Down);
						handled = true;
						break;
					case Keys.Up:
						MoveSelectedScenario(Direction.Up);
						handled = true;
						break;
					case Keys.Left:
						MoveSelectedScenario(Direction.Left);
						handled = true;
						break;
					case Keys.Right:
						MoveSelectedScenario(Direction.Right);
						handled = true;
						break;
					case Keys.Return:
						OpenSelectedScenarioObject();
						break;
					case Keys.Add:
						// Each keypad + or - press multiplies the scale by 1.1 or 0.9, and keypad
						// * restores a scale of 1.
						Zoom(0.1);
						break;
					case Keys.Subtract:
						Zoom(-0.1);
						break;
					case Keys.Multiply:
						ResetZoom();
						break;
				}
			}

            if (handled)
            {
                return true;
            }
            // Let the base handle other cases.
            return base.PreProcessMessage(ref msg);
		}

		/// <summary>
		/// The old object loses its flag, and the graph picks the next or previous object relative
		/// to the current one, which may be null; the result is flagged and redrawn.
		/// </summary>
		private void SelectNextScenario(Direction Dir)
		{
			// Make sure that something is selected first.
			if (SelectedScenarioObject != null)
			{
				SelectedScenarioObject.IsSelected = false;
			}

			if (Dir == Direction.Forward)
			{
				SelectedScenarioObject = Graph.GetNextScenarioObject(SelectedScenarioObject);
			}
			else
			{
				SelectedScenarioObject = Graph.GetPreviousScenarioObject(SelectedScenarioObject);
			}

			if (SelectedScenarioObject != null)
			{
				SelectedScenarioObject.IsSelected = true;
			}

			ScenarioPanel.Invalidate();
		}

		private void menuItemScenarioRun_Click(object sender, System.EventArgs e)
		{
			Run();
		}

		private void Run()
		{
			// Run saves as needed, sends the run case XML with the Run action and then closes the
			// form.
			string strAction = Utilities.Run;

			try
			{
				// With evaluation nodes the scenario must exist on disk. The user is warned,
				// offered a new file when one already exists, and the run is refused below if no
				// saved file results.
				if (this.NeedMultipleExecutions)
				{
					System.Windows.Forms.MessageBox.Show(rm.GetString("SETFileContainsEvaluationNode_MustSaveFile"), 
						rm.GetString("ScenarioEvaluationTool"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					
					if (System.IO.File.Exists(this.FileName))
					{
						if (System.Windows.Forms.DialogResult.Yes == System.Windows.Forms.MessageBox.Show(rm.GetString("SaveScenarioQueryToANewFile"), 
						rm.GetString("SaveScenario"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
						{
							// Cancelling this dialog sets FileName to empty, which the File.Exists
							// check below treats as unsaved.
							this.FileName = GetFileName(); 
							if (this.FileName != "")
							{
								Save(this.FileName);
							}
						}
						else
						{
							this.FileSave();
						}
					}
					else
					{
						this.FileSave();
					}
				}
				else
				{
					// Without evaluation nodes a save is only offered, and the run goes ahead
					// whatever the answer.
					if (NeedToSave() && System.Windows.Forms.DialogResult.Yes == System.Windows.Forms.MessageBox.Show(rm.GetString("SaveScenarioBeforeContinuingQuery"), 
						rm.GetString("SaveScenario"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
					{
						FileSave();
					}
				}

				if (this.NeedMultipleExecutions && !System.IO.File.Exists(this.FileName))
				{
					System.Windows.Forms.MessageBox.Show(rm.GetString("SETFileNotSavedForSETFileWithEvaluationNode"), 
						rm.GetString("ScenarioEvaluationTool"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					// Setting the flag before Close makes NeedToSave return false, so OnClosing
					// does not ask to save again.
					bRunPims = true;
					string xmlData = Graph.GetCaseXMLForRuns();
					// Both strings go by reference, so the host handler can change them.
					SendData(ref strAction, ref xmlData);
					Close();
				}
			}
			catch (System.Exception exc)
			{
				System.Windows.Forms.MessageBox.Show(exc.Message);
			}
		}

		/// <summary>
		/// Loads the set file and sends the case xml of the evaluation nodes with solution activities
		/// </summary>
		/// <param name="setFile">Name of the set file</param>
		/// <param name="connectionString">Connection string of the database</param>
		public void GenerateEvaluationNodeCaseXML(string setFile, string connectionString)
		{
			string strAction = Utilities.Run;
			string xmlData = string.Empty;
			try
			{ 
				// Nothing is sent when the file does not load.
				if (!string.IsNullOrEmpty(setFile) && LoadFile(setFile))
				{ 
					// Unlike Run, this XML comes from ConvertScenariosToCaseXML and is completed
					// using the given connection string rather than ConnectionString; no dialog is
					// shown and the form is not closed.
					string XML = Graph.ConvertScenariosToCaseXML();
					bRunPims = true;

					// Insert Solution acvitivies to evaluation nodes
					xmlData = Graph.UpdateEvaluationNodeCaseXMLWithSolutionActivities(XML, connectionString);  
					SendData(ref strAction, ref xmlData);
				} 
			}
			catch (System.Exception exc)
			{
				System.Windows.Forms.MessageBox.Show(exc.Message);
			}
		} 

		private void DeleteScenarioObject()
		{
			// The current selection, possibly null, goes to the graph for removal, and the panel
			// is redrawn.
			Graph.RemoveScenarioObject(SelectedScenarioObject);
			ScenarioPanel.Invalidate();
		}

		private void menuItemScenarioGenerate_Click(object sender, System.EventArgs e)
		{
			GenerateCasesForReview();
		}

		private void GenerateCasesForReview()
		{
			string strAction = Utilities.Generate;
			
			try
			{
				// Uses the same conversion as the evaluation path, but sends it with the Generate
				// action and leaves the form open.
				string xmlData = Graph.ConvertScenariosToCaseXML();

				SendData(ref strAction, ref xmlData);
			}
			catch (System.Exception exc)
			{
				System.Windows.Forms.MessageBox.Show(exc.Message);
			}
		}

		private void menuItemFileSave_Click(object sender, System.EventArgs e)
		{
			FileSave();
		}

		private void menuItemFileSaveAs_Click(object sender, System.EventArgs e)
		{
            // Cancelling the dialog leaves the file name and the disk untouched; otherwise Save
            // makes the chosen name current.
            string saveAsFileName = GetFileName();
            if (saveAsFileName == String.Empty)
            {
                return;
            }

            Save(saveAsFileName);
		}

		private string GetFileName()
		{
			SaveFileDialog SFD = new SaveFileDialog();
			SFD.Filter = rm.GetString("SETfiles") + " (*.set)|*.set|" + rm.GetString("Allfiles") + " (*.*)|*.*";
			SFD.FilterIndex = 1;
			// The dialog opens in the current file's folder. With no file, RestoreDirectory makes
			// it put the process's working directory back after it closes.
			if (CurrentDir != string.Empty)
			{
                SFD.InitialDirectory = CurrentDir;
			}
			else
			{
				SFD.RestoreDirectory = true ;
			}

			if(SFD.ShowDialog() == DialogResult.OK)
			{
				// The chosen path is returned, or empty on cancel.
				return SFD.FileName;
			}
			return string.Empty;
		}

		private void FileSave()
		{
			// A name that is not an existing file, empty included, brings up the Save dialog;
			// cancelling there clears FileName and writes nothing.
			if (!System.IO.File.Exists(FileName))
			{
				FileName = GetFileName();
			}
			if (FileName != string.Empty)
			{
				Save(FileName);
			}
		}

		private void Save(string FileName)
		{
			// The name becomes current and the caption updates; the form size is stored with the
			// graph so LoadFile can restore it.
			this.FileName = FileName;
			Graph.SaveScenario(FileName, this.Width, this.Height);
		}

		private string OpenFile()
		{
			// Works like GetFileName but with an open dialog; cancelling returns empty.
			OpenFileDialog OFD = new OpenFileDialog();
			OFD.Filter = rm.GetString("SETfiles") + " (*.set)|*.set|" + rm.GetString("Allfiles") + " (*.*)|*.*";
			OFD.FilterIndex = 1;
			if (CurrentDir != string.Empty)
			{
                OFD.InitialDirectory = CurrentDir;
			}
			else
			{
				OFD.RestoreDirectory = true;
			}

			if(OFD.ShowDialog() == DialogResult.OK)
			{
				return OFD.FileName;
			}

			return string.Empty;
		}

		private void FileOpen()
		{
			string FileName = OpenFile();
            // A cancelled dialog leaves the current graph loaded.
            if (FileName == string.Empty)
            {
                return;
            }
            LoadFile(FileName);
		}

		/// <summary>
		/// Loads the graph and restores the saved window size; zero or negative sizes keep the
		/// current size. Returns false when the load failed; the error has then been shown.
		/// </summary>
		private bool LoadFile(string FileName)
		{
			try
			{
				Graph.GetDataCall = this.GetData;
				int width, height;
				bool loaded = Graph.LoadScenario(FileName, out width, out height);
				if (width > 0) this.Width = width;
				if (height > 0) this.Height = height;
				// The file name is set once LoadScenario returns, whether or not it reported a
				// failure; only an exception here keeps the old name.
				this.FileName = FileName;
				ScenarioPanel.Invalidate();
				return loaded;
			}
			catch (System.Exception exc)
			{
				System.Windows.Forms.MessageBox.Show(exc.Message);
			}
			return false;
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void menuItemFileOpen_Click(object sender, System.EventArgs e)
		{
			OpenFileOption();
		}

		private void menuItemScenarioOptions_Click(object sender, System.EventArgs e)
		{
			// The options dialog works on the live graph instance together with the GetData
			// callback.
			FormScenarioOptions ScenarioOptions = new FormScenarioOptions(GetData, Graph);
			ScenarioOptions.ShowDialog();
		}

		private void menuItemFileNew_Click(object sender, System.EventArgs e)
		{
			// Yes saves first, No discards and Cancel keeps everything as it is.
			if (NeedToSave())
			{
				DialogResult result = System.Windows.Forms.MessageBox.Show(rm.GetString("SaveScenarioBeforeClosingQuery"), 
					rm.GetString("Save"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (result == DialogResult.Cancel)
				{
					return;
				}
				if (result == DialogResult.Yes)
				{
					FileSave();
				}
			}
			FileName = string.Empty;
			// A fresh graph on the same panel has no host callbacks, so they are wired again here.
			Graph = new ScenarioGraph(ScenarioPanel);
			Graph.GetDataCall = this.GetData;
			Graph.CheckFormulaCall = this.CheckFormula;
			ScenarioPanel.Invalidate();
			Invalidate();
		}

		private void MoveSelectedScenario(Direction Dir)
		{
			// Arrow keys nudge a selected node by one unit per press; other objects ignore them.
			if (SelectedScenarioObject == null || !(SelectedScenarioObject is ScenarioNode))
			{
				return;
			}

			switch (Dir)
			{
				case Direction.Down:
					((ScenarioNode) SelectedScenarioObject).Move(0, 1);
					break;
				case Direction.Up:
					((ScenarioNode) SelectedScenarioObject).Move(0, -1);
					break;
				case Direction.Left:
					((ScenarioNode) SelectedScenarioObject).Move(-1, 0);
					break;
				case Direction.Right:
					((ScenarioNode) SelectedScenarioObject).Move(1, 0);
					break;
			}

			ScenarioPanel.Invalidate();
		}

		/// <summary>
		/// Overrides Form's OnClosing event
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosing(CancelEventArgs e)
		{
			// Cancel keeps the form open, Yes saves before closing and No closes without saving.
			if (NeedToSave())
			{
				DialogResult result = MessageBox.Show(rm.GetString("SaveScenarioQuery"), 
					rm.GetString("Save"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (result == DialogResult.Cancel)
				{
					e.Cancel = true;
				}
				else if (result == DialogResult.Yes)
				{
					FileSave();
				}
			}
			base.OnClosing(e);
		}

		private void menuItemFileClose_Click(object sender, System.EventArgs e)
		{
			// Same flow as File New: a save prompt with Cancel, then a fresh graph with the
			// callbacks wired again.
			if (NeedToSave())
			{
				DialogResult result = MessageBox.Show(rm.GetString("SaveScenarioBeforeClosingQuery"), 
					rm.GetString("Save"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (result == DialogResult.Cancel)
				{
					return;
				}
				if (result == DialogResult.Yes)
				{
					FileSave();
				}
			}
			FileName = string.Empty;
			Graph = new ScenarioGraph(ScenarioPanel);
			Graph.GetDataCall = this.GetData;
			Graph.CheckFormulaCall = this.CheckFormula;
			ScenarioPanel.Invalidate();
			Invalidate();
		}

		private bool NeedToSave()
		{
			// Nothing needs saving when the graph has no nodes or a run has been requested; any
			// other graph counts as needing a save, edited or not.
			if (Graph.ScenarioNodes.Count == 0 || bRunPims)
			{
				return false;
			}
			return true;
		}

		public void Execute(string SetFile)
		{
            try
			{
				// Runs without showing the form: the file is loaded when given, and then the run
				// case XML is sent. Init is not called, so the static connection and model type
				// keep their existing values.
				Graph.GetDataCall = GetData;

				FileName = SetFile;
				// Loading is skipped when the name is empty or equals its own directory name.
				if (FileName != string.Empty && FileName != CurrentDir)
				{
					// Nothing is sent when the file does not load.
					if (!LoadFile(SetFile))
						return;
				}
				bRunPims = true;
				string strAction = Utilities.Run;
				string xmlData = Graph.GetCaseXMLForRuns();
				SendData(ref strAction, ref xmlData);
			}
			catch (System.Exception exc)
			{
				System.Windows.Forms.MessageBox.Show(exc.Message);
			}
		}

		private void SetNumberOfCases()
		{
			numCasesTotal = 0;
			numCasesCurrent = 0;

			if (Graph == null)
			{
				return;
			}

			// Total sums every node's cases, while current counts only nodes with generate set:
			// nodes with 3 and 4 cases, only the second flagged, give 7 and 4.
			foreach (ScenarioNode ScenarioNode in Graph.ScenarioNodes)
			{
				numCasesTotal += ScenarioNode.GetNumberOfCases();
				numCasesCurrent += ScenarioNode.GetGenerate ? ScenarioNode.GetNumberOfCases() : 0;
			}
		}

		private void menuItemHelpTopics_Click(object sender, System.EventArgs e)
		{
            string topic = "PIMS_SET_Overview";
            // Opens the overview page inside the help file named by Utilities.HelpFile.
            Help.ShowHelp(this, Utilities.HelpFile, HelpNavigator.Topic, "html/" + topic + ".htm");
		}

		private void Zoom(double Amount)
		{
			// The scale grows geometrically: starting from 1, two + presses give 1.21, and one -
			// press after that gives 1.089, not 1.1.
			SETSettings.Singleton.GraphScale *= 1d + Amount;
			ScenarioPanel.Invalidate();
		}

		private void ResetZoom()
		{
			SETSettings.Singleton.GraphScale = 1d;
			ScenarioPanel.Invalidate();
		}

		private void ScenarioPanelScroll(Direction ScrollDirection, int Increment)
		{
			// The translation is not scaled, so each step moves the drawing by Increment pixels at
			// any zoom; Left raises TranslateX, which moves the content to the right.
			switch (ScrollDirection)
			{
				case Direction.Left:
					SETSettings.Singleton.GraphTranslateX += Increment;
					break;
				case Direction.Right:
					SETSettings.Singleton.GraphTranslateX -= Increment;
					break;
				case Direction.Up:
					SETSettings.Singleton.GraphTranslateY += Increment;
					break;
				case Direction.Down:
					SETSettings.Singleton.GraphTranslateY -= Increment;
					break;
			}
			ScenarioPanel.Invalidate();
		}

		private void OpenFileOption()
		{
			if (NeedToSave())
			{
				DialogResult result = System.Windows.Forms.MessageBox.Show(rm.GetString("SaveScenarioBeforeOpeningQuery"), 
					rm.GetString("Save"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (result == DialogResult.Cancel)
				{
					return;
				}
				if (result == DialogResult.Yes)
				{
					FileSave();
				}
			}
			FileOpen();
		}

		private void timerScroll_Tick(object sender, System.EventArgs e)
		{
			int increment = 1;
			// Ticks 0 to 4 move 1 pixel each and later ticks move 10, so holding the press speeds
			// up the scroll.
			if (numTicks > 4)
			{
				increment = 10;
			}
			ScenarioPanelScroll(ScrollDir, increment);
			numTicks++;
		}

		private void menuItemEditDelete_Click(object sender, System.EventArgs e)
		{
			DeleteScenarioObject();
		}

		private void menuItemEditAddSelection_Click(object sender, System.EventArgs e)
		{
			// The menu add commands only switch the mode; the next click on the panel places the
			// node.
			SETSettings.Singleton.Mode = OperationMode.AddSelection;
			UpdateButtons();
		}

		private void menuItemEditAddParametric_Click(object sender, System.EventArgs e)
		{
			SETSettings.Singleton.Mode = OperationMode.AddParametric;
			UpdateButtons();
		}

		private void menuItemEditAddOverride_Click(object sender, System.EventArgs e)
		{
			SETSettings.Singleton.Mode = OperationMode.AddOverride;
			UpdateButtons();
		}

		private void menuItemEditAddEvaluation_Click(object sender, System.EventArgs e)
		{
			SETSettings.Singleton.Mode = OperationMode.AddEvaluation;
			UpdateButtons();
		}

		private void menuItemEditAddArc_Click(object sender, System.EventArgs e)
		{
			SETSettings.Singleton.Mode = OperationMode.AddArc1;
			UpdateButtons();
		}

		private void menuItemViewSelectedScenario_Click(object sender, System.EventArgs e)
		{
			// Same as a double click on the selected object or pressing Return.
			OpenSelectedScenarioObject();
		}

		private void menuItemViewNextScenario_Click(object sender, System.EventArgs e)
		{
			// Same as Tab and Shift+Tab in PreProcessMessage.
			SelectNextScenario(Direction.Forward);
		}

		private void menuItemViewPreviousScenario_Click(object sender, System.EventArgs e)
		{
			SelectNextScenario(Direction.Back);
		}
	}
}
