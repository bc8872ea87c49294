/*
 * Edits one scenario node's changes to a PIMS table in a grid, with column, filter, sort and
 * per-row activation controls, and writes the activated rows back to the node as delta data. The
 * constructor copies the parent node's form data into m_tempNode, and LoadTableCombo fills the
 * table list. Selecting a table raises comboBoxTable_SelectedIndexChanged, which runs LoadData to
 * build originalData, displayData and changedData, then LoadFilters. Column, filter, sort and note
 * choices are stored on m_tempNode. ApplyChanges pushes that copy to the parent and rebuilds the
 * parent's DeltaData from rows whose Activate flag is set. The shared firstTime flag decides
 * whether LoadData discards the saved selections, and the virtual hooks let subclasses add
 * columns, alt tags and activation behaviour.
 */
#region Using Directives
using System;
using System.Collections;
using System.Resources;
using System.Reflection;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using Belnelia.SupplyChain.PIMS.PimsInput.WinFormWidgets;
using System.Linq;
#endregion

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
    /// <summary>
    /// Subclasses extend this form through the empty virtual hooks; buttonHelp_Click picks its help
    /// topic by testing which subclass the running instance is.
    /// </summary>
    public class FormScenarioEdit : System.Windows.Forms.Form
    {
        #region Form Components
        protected System.Windows.Forms.StatusBar statusBar1;
        protected System.Windows.Forms.Button buttonHelp;
        protected System.Windows.Forms.Button buttonCancel;
        protected System.Windows.Forms.Button buttonApply;
        protected System.Windows.Forms.Button buttonOK;
        // Required designer variable.
        private System.ComponentModel.Container components = null;
        protected System.Windows.Forms.CheckBox checkBoxActivateAll;
        protected System.Windows.Forms.GroupBox groupBoxDisplayValues;
        protected System.Windows.Forms.Label labelFilterItems;
        protected System.Windows.Forms.ComboBox comboBoxFilters;
        protected System.Windows.Forms.Label labelFilters;
        protected System.Windows.Forms.Label labelColumns;
        protected System.Windows.Forms.ComboBox comboBoxTable;
        protected System.Windows.Forms.Label labelTable;
        /// <summary>
        /// Both PickemDropper fields are created in InitializeOther rather than
        /// InitializeComponent, because their localized captions come from rm at run time.
        /// </summary>
        protected PickemDropper pickemDropperColumns;
        protected PickemDropper pickemDropperFilterItems;
        private System.Windows.Forms.Button buttonSort;
        private System.Windows.Forms.Label labelNotes;
        private System.Windows.Forms.TextBox textBoxNotes;
        private System.Windows.Forms.Button buttonMoreNotes;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.TextBox textBoxTitle;
        /// <summary>
        /// The grid's columns are built by hand in LoadMainColumnStyles, so only the columns listed
        /// there appear, whatever the bound table holds.
        /// </summary>
        protected System.Windows.Forms.DataGridView dataGrid1;
        #endregion

        #region Member Variables
        /// <summary>
        /// Receives edits only through ApplyChanges; until then every change made in the dialog
        /// stays on m_tempNode.
        /// </summary>
        protected ScenarioNode m_ParentNode = null; // scenario node parent
        /// <summary>
        /// Working copy from CopyFormData; the table choice, selected columns, filters, sort, notes
        /// and delta data are read and written here while the dialog is open.
        /// </summary>
        protected ScenarioNode m_tempNode = null;		// node being edited
        /// <summary>
        /// Has the schema of originalData and starts empty; ApplyDelta seeds it with the node's
        /// existing deltas, and ApplyChanges rebuilds it from the active rows before copying it to
        /// the parent.
        /// </summary>
        protected System.Data.DataTable changedData = null; // this table holds data that is output to the .ttbls.txt file
        /// <summary>
        /// After LoadData this is the combined table with group, quality, flag and period expansion
        /// applied, and it has no delta values.
        /// </summary>
        protected System.Data.DataTable originalData = null; // this table holds all data for a given table (ie. BUY)
        /// <summary>
        /// Full copy of originalData with the deltas applied; the grid binds to its DefaultView, so
        /// the row filter and sort act on this table.
        /// </summary>
        protected System.Data.DataTable displayData = null; // this table hold the data that is displayed
        protected System.Data.DataTable groupData = null; // this table holds the data in the GROUPS table
        protected System.Data.DataTable periodData = null; // this table holds the data in the PERIODS table
        protected System.Data.DataTable qualData = null; // this table holds the data in the QUALITY table
        protected System.Data.DataTable alttagData = null; // this table holds the data in the ALT_TAG table
        protected System.Data.DataTable crudeData = null; // this table holds the data in the CRUDE table
        /// <summary>
        /// Filled by Utilities.CombineDataAndGroupTables and replaced on every LoadData.
        /// </summary>
        protected System.Collections.Hashtable groupList = null; // this list of groups
        /// <summary>
        /// Keys are quality tags and values are booleans that LoadQualityTableStyles reads to
        /// decide whether a quality column is added; it is filled only for BUY.
        /// </summary>
        protected System.Collections.Hashtable qualList = null; // this list of quals
        /// <summary>
        /// Set by LoadTableCombo from the last incoming arc; LoadData uses it to choose the
        /// selection-link paths.
        /// </summary>
        protected ScenarioArcType arcType; // type of the incoming arc
        /// <summary>
        /// Static, so every instance shares the manager that the most recent parameterized
        /// constructor created.
        /// </summary>
        private static System.Resources.ResourceManager rm; // localized strings
        /// <summary>
        /// When true, LoadData and LoadPickemDropperColumns discard the saved columns and filters
        /// and rebuild the defaults; when false, the node's saved selections are restored.
        /// </summary>
        protected bool firstTime = true; // this boolean determines if reloading a scenario node
        #endregion

        #region Constructors
        /// <summary>
        /// The order matters: the controls must exist before InitializeOther adds to them, and
        /// m_tempNode must be set before LoadTableCombo reads it.
        /// </summary>
        public FormScenarioEdit(ScenarioNode ParentNode)
        {
            // set locale info
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Must be created before InitializeOther, which reads the dropper captions from it.
            rm = new System.Resources.ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", System.Reflection.Assembly.GetExecutingAssembly());
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Adds the two PickemDropper controls after the designer controls exist.
            InitializeOther();
            // Runs before the node fields are assigned, so an override cannot use m_ParentNode or
            // m_tempNode here.
            InitializeLayout();
            m_ParentNode = ParentNode;
            // The dialog edits only this copy, so Cancel leaves the parent as it was.
            m_tempNode = (ScenarioNode)(ParentNode.CopyFormData());
            // check to see if this is the first load - normal or selection
            if (m_ParentNode.PimsTable == string.Empty)
            {
                // firstTime already starts true; LoadTableCombo may clear it when the node's
                // stored table is found in the list.
                firstTime = true;
            }
            // Selecting an entry inside LoadTableCombo raises comboBoxTable_SelectedIndexChanged
            // at once, so the grid data is loaded during construction.
            LoadTableCombo();
            // enable/disable sort button
            buttonSort.Enabled = comboBoxTable.SelectedItem != null ? true : false;
            // Runs after the data load so the title, notes and grid validation handlers apply to
            // the populated form.
            FinalInitialization();
        }
        /// <summary>
        /// Leaves both node fields null, so FinalInitialization returns early and no table list,
        /// data or validation handlers are set up.
        /// </summary>
        public FormScenarioEdit()
        {
            InitializeComponent();
            InitializeOther();
            InitializeLayout();
            m_ParentNode = null;
            m_tempNode = null;
            FinalInitialization();
        }

        /// <summary>
        /// Builds and places the two dropper controls in code; any exception is shown in a message
        /// box and construction carries on.
        /// </summary>
        private void InitializeOther()
        {
            try
            {
                // Each dropper starts with an empty item list; LoadPickemDropperColumns and
                // LoadFilterItems fill them later.
                this.pickemDropperColumns = new PickemDropper(rm.GetString("Columns"), new System.Windows.Forms.ListViewItem[] { });
                this.pickemDropperFilterItems = new PickemDropper(rm.GetString("FilterItems"), new System.Windows.Forms.ListViewItem[] { });
                // 
                // pickemDropperFilterItems
                // 
                this.SuspendLayout();
                this.pickemDropperFilterItems.Location = new System.Drawing.Point(424, 40);
                this.pickemDropperFilterItems.Name = "pickemDropperFilterItems";
                this.pickemDropperFilterItems.Size = new System.Drawing.Size(121, 21);
                this.pickemDropperFilterItems.TabIndex = 7;
                this.pickemDropperFilterItems.Text = "Filter Items";
                // Selection changes write the checked filter items to m_tempNode and reapply the
                // row filter.
                this.pickemDropperFilterItems.OnSelectionChange += new PickemDropper.SelectionChangeHandler(this.pickemDropperFilterItems_OnSelectionChange);
                // 
                // pickemDropperColumns
                // 
                this.pickemDropperColumns.Location = new System.Drawing.Point(152, 40);
                this.pickemDropperColumns.Name = "pickemDropperColumns";
                this.pickemDropperColumns.Size = new System.Drawing.Size(121, 21);
                this.pickemDropperColumns.TabIndex = 3;
                this.pickemDropperColumns.Text = "Columns";
                // Selection changes rebuild m_tempNode.SelectedColumns and refresh column
                // visibility.
                this.pickemDropperColumns.OnSelectionChange += new PickemDropper.SelectionChangeHandler(this.pickemDropperColumns_OnSelectionChange);
                // Added after InitializeComponent, so these two come last in the form's Controls
                // collection.
                this.Controls.Add(this.pickemDropperColumns);
                this.Controls.Add(this.pickemDropperFilterItems);
                this.ResumeLayout();
                // Moves both droppers to the front of the z-order so any earlier control that
                // overlaps their positions does not cover them.
                this.pickemDropperFilterItems.BringToFront();
                this.pickemDropperColumns.BringToFront();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Empty hook for subclass layout changes; it runs before the node fields are set.
        /// </summary>
        protected virtual void InitializeLayout()
        {
        }

        /// <summary>
        /// Copies the first note and the user title into their text boxes and attaches the Min/Max
        /// validation handlers; nothing happens when no node was given.
        /// </summary>
        protected virtual void FinalInitialization()
        {
            if (m_tempNode == null)
            {
                return;
            }
            // Guards both an empty notes list and a null first entry before calling ToString.
            if ((m_tempNode.Notes.Count > 0) && (m_tempNode.Notes[0] != null))
            {
                this.textBoxNotes.Text = m_tempNode.Notes[0].ToString();
            }
            this.textBoxTitle.Text = m_tempNode.UserTitle;
            // Attached only here, so forms built without a node get no Min/Max cross-check.
            dataGrid1.CellValidating += new DataGridViewCellValidatingEventHandler(dataGrid1_CellValidating);
            dataGrid1.CellEndEdit += new DataGridViewCellEventHandler(dataGrid1_CellEndEdit);
        }
        #endregion

        /// <summary>
        /// Disposes the designer component container before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormScenarioEdit));
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.checkBoxActivateAll = new System.Windows.Forms.CheckBox();
            this.groupBoxDisplayValues = new System.Windows.Forms.GroupBox();
            this.textBoxTitle = new System.Windows.Forms.TextBox();
            this.labelTitle = new System.Windows.Forms.Label();
            this.buttonMoreNotes = new System.Windows.Forms.Button();
            this.textBoxNotes = new System.Windows.Forms.TextBox();
            this.labelNotes = new System.Windows.Forms.Label();
            this.buttonSort = new System.Windows.Forms.Button();
            this.labelFilterItems = new System.Windows.Forms.Label();
            this.comboBoxFilters = new System.Windows.Forms.ComboBox();
            this.labelFilters = new System.Windows.Forms.Label();
            this.labelColumns = new System.Windows.Forms.Label();
            this.comboBoxTable = new System.Windows.Forms.ComboBox();
            this.labelTable = new System.Windows.Forms.Label();
            this.dataGrid1 = new System.Windows.Forms.DataGridView();
            this.groupBoxDisplayValues.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
            this.SuspendLayout();
            // 
            // statusBar1
            // 
            resources.ApplyResources(this.statusBar1, "statusBar1");
            this.statusBar1.Name = "statusBar1";
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonApply
            // 
            resources.ApplyResources(this.buttonApply, "buttonApply");
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // checkBoxActivateAll
            // 
            resources.ApplyResources(this.checkBoxActivateAll, "checkBoxActivateAll");
            this.checkBoxActivateAll.Name = "checkBoxActivateAll";
            this.checkBoxActivateAll.CheckedChanged += new System.EventHandler(this.checkBoxActivateAll_CheckedChanged);
            // 
            // groupBoxDisplayValues
            // 
            this.groupBoxDisplayValues.Controls.Add(this.textBoxTitle);
            this.groupBoxDisplayValues.Controls.Add(this.labelTitle);
            this.groupBoxDisplayValues.Controls.Add(this.buttonMoreNotes);
            this.groupBoxDisplayValues.Controls.Add(this.textBoxNotes);
            this.groupBoxDisplayValues.Controls.Add(this.labelNotes);
            this.groupBoxDisplayValues.Controls.Add(this.buttonSort);
            this.groupBoxDisplayValues.Controls.Add(this.labelFilterItems);
            this.groupBoxDisplayValues.Controls.Add(this.comboBoxFilters);
            this.groupBoxDisplayValues.Controls.Add(this.labelFilters);
            this.groupBoxDisplayValues.Controls.Add(this.labelColumns);
            this.groupBoxDisplayValues.Controls.Add(this.comboBoxTable);
            this.groupBoxDisplayValues.Controls.Add(this.labelTable);
            resources.ApplyResources(this.groupBoxDisplayValues, "groupBoxDisplayValues");
            this.groupBoxDisplayValues.Name = "groupBoxDisplayValues";
            this.groupBoxDisplayValues.TabStop = false;
            // 
            // textBoxTitle
            // 
            resources.ApplyResources(this.textBoxTitle, "textBoxTitle");
            this.textBoxTitle.Name = "textBoxTitle";
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // buttonMoreNotes
            // 
            resources.ApplyResources(this.buttonMoreNotes, "buttonMoreNotes");
            this.buttonMoreNotes.Name = "buttonMoreNotes";
            this.buttonMoreNotes.Click += new System.EventHandler(this.buttonMoreNotes_Click);
            // 
            // textBoxNotes
            // 
            resources.ApplyResources(this.textBoxNotes, "textBoxNotes");
            this.textBoxNotes.Name = "textBoxNotes";
            this.textBoxNotes.TextChanged += new System.EventHandler(this.textBoxNotes_TextChanged);
            // 
            // labelNotes
            // 
            resources.ApplyResources(this.labelNotes, "labelNotes");
            this.labelNotes.Name = "labelNotes";
            // 
            // buttonSort
            // 
            resources.ApplyResources(this.buttonSort, "buttonSort");
            this.buttonSort.Name = "buttonSort";
            this.buttonSort.Click += new System.EventHandler(this.buttonSort_Click);
            // 
            // labelFilterItems
            // 
            resources.ApplyResources(this.labelFilterItems, "labelFilterItems");
            this.labelFilterItems.Name = "labelFilterItems";
            // 
            // comboBoxFilters
            // 
            this.comboBoxFilters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxFilters, "comboBoxFilters");
            this.comboBoxFilters.Name = "comboBoxFilters";
            this.comboBoxFilters.SelectedIndexChanged += new System.EventHandler(this.comboBoxFilters_SelectedIndexChanged);
            // 
            // labelFilters
            // 
            resources.ApplyResources(this.labelFilters, "labelFilters");
            this.labelFilters.Name = "labelFilters";
            // 
            // labelColumns
            // 
            resources.ApplyResources(this.labelColumns, "labelColumns");
            this.labelColumns.Name = "labelColumns";
            // 
            // comboBoxTable
            // 
            this.comboBoxTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxTable, "comboBoxTable");
            this.comboBoxTable.Name = "comboBoxTable";
            this.comboBoxTable.SelectedIndexChanged += new System.EventHandler(this.comboBoxTable_SelectedIndexChanged);
            // 
            // labelTable
            // 
            resources.ApplyResources(this.labelTable, "labelTable");
            this.labelTable.Name = "labelTable";
            // 
            // dataGrid1
            // 
            resources.ApplyResources(this.dataGrid1, "dataGrid1");
            this.dataGrid1.DataMember = "";
            this.dataGrid1.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGrid1.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGrid1.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
            this.dataGrid1.EnableHeadersVisualStyles = false;
            this.dataGrid1.AllowUserToResizeColumns = true;
            this.dataGrid1.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGrid1_CellMouseUp);
            this.dataGrid1.Name = "dataGrid1";
            // 
            // FormScenarioEdit
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.dataGrid1);
            this.Controls.Add(this.groupBoxDisplayValues);
            this.Controls.Add(this.checkBoxActivateAll);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.statusBar1);
            this.Name = "FormScenarioEdit";
            this.groupBoxDisplayValues.ResumeLayout(false);
            this.groupBoxDisplayValues.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region Private Methods for Events
        /// <summary>
        /// check for <replacement_alt_tag> and display error message accordingly
        /// </summary>
        private void textBoxNotes_TextChanged(object sender, EventArgs e)
        {
            // Runs on every text change, including the one FinalInitialization causes when it
            // loads the saved note, so the warning appears each time the text changes while the
            // marker is still present.
            if (textBoxNotes.Text.Contains(Utilities.ReplacementTextAlt))
            {
                // Only override nodes warn; other node types accept the marker text silently.
                if (m_ParentNode is ScenarioNodeOverride)
                {
                    System.Windows.Forms.MessageBox.Show(rm.GetString("ReplacementAltTagError"), rm.GetString("ScenarioEvaluationTool"),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }
        /// <summary>
        /// this is the abstract load for the form
        /// </summary>
        protected virtual void LoadTableCombo()
        {
            // Clearing first means a repeated call never lists a table twice.
            comboBoxTable.Items.Clear();
            // Stays null when the node has no incoming arcs; only the selection-link branch reads
            // it.
            ScenarioArc arc = null;
            // default to normal
            arcType = ScenarioArcType.Normal;
            // if this arc is the selection link type and the node does not have a pims table
            // then get the pims table from the start node of the incoming arc

            foreach (ScenarioArc tempArc in m_tempNode.GetArcsIn)
            {
                // Keeps the last arc enumerated, so with several incoming arcs the type and start
                // node of the final one win; with none, arcType stays Normal.
                arc = tempArc;
                arcType = tempArc.ArcType;
            }
            // A selection-link node is limited to one table, either its own or the one inherited
            // from the arc's start node.
            if (arcType == ScenarioArcType.SelectionLink)
            {
                if (string.IsNullOrEmpty(m_tempNode.PimsTable))
                {
                    // With no table on either node, the combo stays empty, no SelectedIndexChanged
                    // fires and no data is loaded.
                    if (string.IsNullOrEmpty(arc.StartNode.PimsTable))
                    {
                        MessageBox.Show(rm.GetString("NoTableInSelectionNode"), rm.GetString("SelectionLinkArc"),
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // Stores the inherited table on the working copy so later loads and
                    // ApplyChanges see it.
                    m_tempNode.PimsTable = arc.StartNode.PimsTable;
                    this.comboBoxTable.Items.Add(m_tempNode.PimsTable);
                    // Raises SelectedIndexChanged while firstTime is still true, so LoadData
                    // resets the column and filter selections.
                    this.comboBoxTable.SelectedIndex = 0;
                }
                else
                {
                    this.comboBoxTable.Items.Add(m_tempNode.PimsTable);
                    // This branch also leaves firstTime as it is; only the normal branch below
                    // clears it before selecting.
                    this.comboBoxTable.SelectedIndex = 0;
                }
            }
            else // ScenarioArcType.Normal
            {
                // The order of these six entries must match the indexes in the chain below, for
                // example PROCLIM is added sixth and maps to index 5.
                this.comboBoxTable.Items.Add("BUY");
                this.comboBoxTable.Items.Add("SELL");
                this.comboBoxTable.Items.Add("BLNPROP");
                this.comboBoxTable.Items.Add("BLNSPEC");
                this.comboBoxTable.Items.Add("CAPS");
                this.comboBoxTable.Items.Add("PROCLIM");
                // Stays -1 when the stored table is empty or not one of the six, for example a new
                // node; nothing is selected and nothing loads until the user picks a table.
                int index = -1;
                // set current index
                if (m_tempNode.PimsTable == "BUY")
                {
                    index = 0;
                }
                else
                {
                    if (m_tempNode.PimsTable == "SELL")
                    {
                        index = 1;
                    }
                    else
                    {
                        if (m_tempNode.PimsTable == "BLNPROP")
                        {
                            index = 2;
                        }
                        else
                        {
                            if (m_tempNode.PimsTable == "BLNSPEC")
                            {
                                index = 3;
                            }
                            else
                            {
                                if (m_tempNode.PimsTable == "CAPS")
                                {
                                    index = 4;
                                }
                                else
                                {
                                    if (m_tempNode.PimsTable == "PROCLIM")
                                    {
                                        index = 5;
                                    }
                                }
                            }
                        }
                    }
                }
                // A recognized stored table means the node is being reopened.
                if (index >= 0)
                {
                    // Must be cleared before SelectedIndex is set, because the handler runs
                    // synchronously and LoadData would otherwise discard the saved columns and
                    // filters.
                    firstTime = false;
                    comboBoxTable.SelectedIndex = index;
                }
            }
        }
        /// <summary>
        /// Abstract method to load the data from the combo click
        /// </summary>
        protected virtual void comboBoxTable_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Uses the sender's selected item; the handler assumes the sender is a ComboBox with
            // an item selected.
            string newTable = ((ComboBox)sender).SelectedItem.ToString();
            // Read before any change so a switch to a different table can be detected.
            string oldTable = m_tempNode.PimsTable;
            // if you selected a blank selection no need to change anything
            if (newTable == "")
            {
                // An empty item skips everything, including the sort button update and the
                // firstTime reset below.
                return;
            }

            // Sorting needs a non-empty table choice because buttonSort_Click puts the table name
            // into the sort dialog's title.
            buttonSort.Enabled =
                comboBoxTable.SelectedItem != null &&
                    comboBoxTable.SelectedItem.ToString() != "" ? true : false;
            // uncheck the checkbox
            checkBoxActivateAll.Checked = false;
            // if you changed the selection
            if (oldTable != newTable)
            {
                // we need to do all the first time stuff, but CAREFULLY!
                firstTime = true;
                // clear my deltadata
                m_tempNode.DeltaData.Clear();
                // save new table
                m_tempNode.PimsTable = newTable;
                // Resets the node's alt-tag table before dropping it, so the next CreateAltTags
                // clones a new one with the new table's schema.
                if (m_tempNode.newAltTagsTable != null)
                {
                    m_tempNode.newAltTagsTable.Reset();
                }
                // Clearing the reference is what makes CreateAltTags rebuild the table on the next
                // load.
                m_tempNode.newAltTagsTable = null;
            }
            // if you changed the selection or something is wrong with the current one
            if (LoadData())
            {
                // load
                this.LoadFilters();

                // after  you do the filters enable the display items
                this.EnableDisplayItems(true);
                // enable data related items
                this.EnableDataItems(true);
            }
            // Reached even when LoadData fails, so later reloads of the same table keep whatever
            // selections are stored.
            firstTime = false;

        }
        
        /// <summary>
        /// this is the main (in/out)process of loading the data form the node
        /// Re-Written for SET
        /// </summary>
        /// 
        /// <returns></returns>
        /// 
        protected bool LoadData()
        {
            // lists for groups and quals (ie BUY)
            groupList = new Hashtable();
            // Both lookup lists are recreated on every load; the Combine helpers below fill them.
            qualList = new Hashtable();

            // if we are loading a scenario node for the first time
            // we clear the columns, filter, and filter items
            if (firstTime)
            {
                // A first load starts with no chosen columns or filters, so the defaults from
                // CheckThisColumn and LoadFilters apply.
                m_tempNode.SelectedColumns.Clear();
                m_tempNode.SelectedFilter = string.Empty;
                m_tempNode.SelectedFilterItems.Clear();
                // Empties the filter-item dropper so items from the previous table do not linger.
                this.pickemDropperFilterItems.Reset();
            }
            // get all the data for the given pims table
            DataTable pdata = m_tempNode.GetData(m_tempNode.PimsTable, false);
            // A null result means the node has no data for this table; the message asks the user
            // to make sure a base case is among its ancestors.
            if (pdata == null)
            {
                MessageBox.Show(rm.GetString("EnsureBaseCaseInAncestry"),
                    rm.GetString("NoDataAvailable"), MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                // Returning false leaves the previous grid and display tables in place and skips
                // the filters and enabling steps in the caller.
                return false;
            }
            // groups, periods and quals are lists so they do not require deltaing
            groupData = m_tempNode.GetData("GROUPS", false, (this.arcType == ScenarioArcType.SelectionLink));

            // Its row count controls whether a Period column and a Periods filter are offered.
            periodData = m_tempNode.GetData("PERIODS", false);

            // Read for every table, although only BUY merges it into the data below.
            qualData = m_tempNode.GetData(Utilities.PimsTableProperties, false);

            // Passed to CreateAltTags when automatic alt-tag creation is on.
            alttagData = m_tempNode.GetData("ALTTAGS", false);

            // combine the data and group/qual tables into display table
            originalData = Utilities.CombineDataAndGroupTables(pdata, groupData, groupList);

            // this needs to be here so that the correct count is calculated (after groups, before periods)
            if (m_tempNode.PimsTable == "BUY")
            {
                // Adds the quality columns and fills qualList; BUY is the only table that gets
                // quality columns.
                originalData = Utilities.CombineDataAndQualTables(originalData, qualData, qualList);
            }
            // assign columns, default values, and check columns
            this.LoadColumns();

            // Create new alternate tags if checked again!
            if (SETSettings.Singleton.AltTagAutoCreate)
            {
                // Loaded only when alt tags are created automatically, so crudeData may keep the
                // value from an earlier load or stay null.
                crudeData = m_tempNode.GetData("CRUDES", false);
                // create the alttags for display
                CreateAltTags(originalData, this.alttagData, this.crudeData);
            }
            // Always called, so subclasses can merge alt tags kept on the node whether or not
            // automatic creation is on.
            AddNewAltTags();

            if (arcType == ScenarioArcType.SelectionLink)
            {
                // Reshapes the data with the node's parent selection data when the incoming arc is
                // a selection link.
                originalData = Utilities.FormatDataForSelectionLink(m_tempNode.PimsTable, originalData, m_tempNode.ParentSelectionData);
            }
            // expand data for each period, here because this converts period from int to string
            // this is necessary for a combobox in the grid
            originalData = Utilities.ExpandData(originalData, periodData);
            // grid styles
            LoadStyles();

            // Clone copies only the schema, so changedData starts empty and ApplyDelta fills it
            // with the stored deltas.
            changedData = originalData.Clone();
            // Copy takes rows and schema, so grid edits never reach originalData.
            displayData = originalData.Copy();
            // Needs both tables above to exist: it updates matching displayData rows and appends
            // every delta row to changedData.
            ApplyDelta();

            // Hook for subclasses to add alternate quality rows once deltas are in place and
            // before the grid is bound.
            AddAltQualities(displayData);

            // Binding the DefaultView means the RowFilter and Sort set later act on the grid
            // directly.
            dataGrid1.DataSource = displayData.DefaultView;

            // Runs after binding and before autosizing, so subclass changes to the grid are
            // measured too.
            ProcessAfterDataSourceAssignment();
            // Gets the DataView the grid is bound to so that adding rows through the binding can
            // be turned off.
            CurrencyManager cm = (CurrencyManager)this.BindingContext[dataGrid1.DataSource, dataGrid1.DataMember];
            ((DataView)cm.List).AllowNew = false;
            // Must follow binding because AutoSizeCol casts the grid's DataSource to a DataView.
            AutoSizeGrid();

            // special processing for my columns
            LoadPickemDropperColumns(firstTime);
            // send to proper grid;
            ApplyFilters();
            // Applied after the filter so the saved sort order from the node is restored on every
            // load.
            ApplySort();
            return true;
        }

        /// <summary>
        /// Clears the row error text that dataGrid1_CellValidating sets when a bound check fails.
        /// </summary>
        private void dataGrid1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            dataGrid1.Rows[e.RowIndex].ErrorText = String.Empty;
        }

        /// <summary>
        /// Cross-checks Min against Max on the same row; on a violation the edit is cancelled and
        /// focus stays in the cell.
        /// </summary>
        private void dataGrid1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            try
            {

                // Empty or blank input is not checked, so clearing a Min or Max is always
                // accepted.
                if (!string.IsNullOrEmpty(e.FormattedValue.ToString()) && !string.IsNullOrWhiteSpace(e.FormattedValue.ToString()))
                {
                    double value = 0;
                    // Matching is by header text, while the partner cell below is looked up by
                    // column name.
                    string headerText = dataGrid1.Columns[e.ColumnIndex].HeaderText;

                    // this action is only needed is the min/max columns are present on the datagrid
                    // for Quality table, no min/max available or checked with base case
                    // Validate data for Cost,Price columns are not needed
                    if (headerText.Equals("Min"))
                    {
                        // Input that does not parse leaves value at 0.
                        Double.TryParse(e.FormattedValue.ToString(), out value);
                        Double maxValue = 0;
                        // Reads the Max cell's committed value; a DBNull gives an empty string.
                        string maxString = dataGrid1.Rows[e.RowIndex].Cells["Max"].Value.ToString();
                        Double.TryParse(maxString, out maxValue);
                        // For example, Min 5 against Max 3 is rejected, while Min 5 against an
                        // empty Max is accepted even though maxValue parsed as 0.
                        if ((value > maxValue)
                            && (!string.IsNullOrEmpty(maxString)))
                        {
                            e.Cancel = true;
                            MessageBox.Show(rm.GetString("CellValidationMinError"),
                             rm.GetString("SETDataValidation"), MessageBoxButtons.OK, MessageBoxIcon.Stop);

                            dataGrid1.Rows[e.RowIndex].ErrorText = rm.GetString("CellValidationMinError");
                        }
                    }
                    else if (headerText.Equals("Max"))
                    {
                        // Same check mirrored: for example, Max 2 against Min 4 is rejected, and
                        // an empty Min accepts any Max.
                        Double.TryParse(e.FormattedValue.ToString(), out value);
                        Double minValue = 0;
                        string minString = dataGrid1.Rows[e.RowIndex].Cells["Min"].Value.ToString();
                        Double.TryParse(minString, out minValue);
                        if ((value < minValue)
                            && (!string.IsNullOrEmpty(minString)))
                        {
                            e.Cancel = true;
                            MessageBox.Show(rm.GetString("CellValidationMaxError"),
                             rm.GetString("SETDataValidation"), MessageBoxButtons.OK, MessageBoxIcon.Stop);

                            dataGrid1.Rows[e.RowIndex].ErrorText = rm.GetString("CellValidationMaxError");
                        }
                    }
                }
            }
            catch
            {
                // Any exception, such as a row with no Min or Max column or a null cell value,
                // shows a general message without cancelling the edit.
                MessageBox.Show(rm.GetString("SETDataValidationErrror"),
                             rm.GetString("SETDataValidation"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// A checkbox click is still pending in the editor when the mouse is released, so it is
        /// committed before the row's Activate value is read.
        /// </summary>
        private void dataGrid1_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            // need special processing for the activate column
            if (e.ColumnIndex == dataGrid1.Columns["Activate"].Index && e.RowIndex != -1)
            {
                // Pushes the toggled checkbox value into the bound row so Row["Activate"] reflects
                // the click.
                dataGrid1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                // The grid row index is used as an index into the DefaultView, which holds because
                // the grid is bound to that view with its current filter and sort.
                DataRowView row = displayData.DefaultView[e.RowIndex];
                // Subclasses react to the new activation state through PerformActivationAction.
                PerformActivationAction(row.Row, e.RowIndex, (bool)row.Row["Activate"]);
            }
        }


        // END PRIVATE EVENTS
        #endregion

        #region Private Methods Other
        /// <summary>
        /// this where we add the columns to the main originalData
        /// </summary>
         ///
        protected virtual void LoadColumns()
        {
            // add the active column, as well as default values and columns 
            DataColumn dc = new DataColumn(
                "Activate", typeof(bool));
            // New rows and existing rows both start inactive, so only rows the user activates
            // reach ApplyChanges.
            dc.DefaultValue = false;
            // Adding a column whose name already exists would throw, so every added column is
            // guarded like this.
            if (!originalData.Columns.Contains("Activate"))
            {
                originalData.Columns.Add(dc);
            }
            // add extras
            AddOtherColumns();
        }

        /// <summary>
        /// Virtual so a subclass can replace the whole column layout.
        /// </summary>
        protected virtual void LoadStyles()
        {
            // load the main col styles
            LoadMainColumnStyles();
        }

        /// <summary>
        /// Adds boolean *Modified flags, each paired with an editable value column, that ApplyDelta
        /// and ApplyChanges read to tell whether a value differs from the original; the set depends
        /// on the table.
        /// </summary>
        protected virtual void AddOtherColumns()
        {
            if (m_tempNode.PimsTable == "BUY")
            {
                // AltModified is added only when the parent is a selection node, matching the Alt
                // column that LoadMainColumnStyles shows only in that case.
                if (m_ParentNode is ScenarioNodeSelection)
                {
                    DataColumn f = new DataColumn("AltModified", typeof(bool));
                    f.DefaultValue = false;
                    if (!originalData.Columns.Contains("AltModified"))
                    {
                        originalData.Columns.Add(f);
                    }
                }
                // BUY tracks Min, Max and Cost, while SELL below tracks Price in place of Cost.
                DataColumn dcMin = new DataColumn(
                    "MinModified", typeof(bool));
                dcMin.DefaultValue = false;
                if (!originalData.Columns.Contains("MinModified"))
                {
                   originalData.Columns.Add(dcMin);
                }

                DataColumn dcMax = new DataColumn(
                    "MaxModified", typeof(bool));
                dcMax.DefaultValue = false;
                if (!originalData.Columns.Contains("MaxModified"))
                {
                    originalData.Columns.Add(dcMax);
                }

                DataColumn dcCost = new DataColumn(
                    "CostModified", typeof(bool));
                dcCost.DefaultValue = false;
                if (!originalData.Columns.Contains("CostModified"))
                {
                    originalData.Columns.Add(dcCost);
                }

            }
            else if (m_tempNode.PimsTable == "SELL")
            {
                if (m_ParentNode is ScenarioNodeSelection)
                {
                    DataColumn f = new DataColumn("AltModified", typeof(bool));
                    f.DefaultValue = false;
                    if (!originalData.Columns.Contains("AltModified"))
                    {
                        originalData.Columns.Add(f);
                    }
                }
                DataColumn dcMin = new DataColumn(
                    "MinModified", typeof(bool));
                dcMin.DefaultValue = false;
                if (!originalData.Columns.Contains("MinModified"))
                {
                    originalData.Columns.Add(dcMin);
                }

                DataColumn dcMax = new DataColumn(
                    "MaxModified", typeof(bool));
                dcMax.DefaultValue = false;
                if (!originalData.Columns.Contains("MaxModified"))
                {
                    originalData.Columns.Add(dcMax);
                }

                DataColumn dcPrice = new DataColumn(
                    "PriceModified", typeof(bool));
                dcPrice.DefaultValue = false;
                if (!originalData.Columns.Contains("PriceModified"))
                {
                   originalData.Columns.Add(dcPrice);
                }
            }
            else if (m_tempNode.PimsTable == "CAPS" || m_tempNode.PimsTable == "PROCLIM" || m_tempNode.PimsTable == "BLNSPEC")
            {
                DataColumn dcMin = new DataColumn(
                    "MinModified", typeof(bool));
                dcMin.DefaultValue = false;
                if (!originalData.Columns.Contains("MinModified"))
                {
                   originalData.Columns.Add(dcMin);
                }

                DataColumn dcMax = new DataColumn(
                    "MaxModified", typeof(bool));
                dcMax.DefaultValue = false;
                if (!originalData.Columns.Contains("MaxModified"))
                {
                    originalData.Columns.Add(dcMax);
                }
            }
            else if (m_tempNode.PimsTable == "BLNPROP")
            {
                // BLNPROP has one editable value, so it gets one flag.
                DataColumn dcval = new DataColumn(
                    "ValueModified", typeof(bool));
                dcval.DefaultValue = false;
                if (!originalData.Columns.Contains("ValueModified"))
                {
                    originalData.Columns.Add(dcval);
                }
            }
        }

        protected virtual void LoadMainColumnStyles()
        {
            // Columns are rebuilt on each load, and with auto-generation off the flag columns and
            // other unlisted data columns never appear.
            dataGrid1.Columns.Clear();
            dataGrid1.AutoGenerateColumns = false;
            try
            {
                // load the column checkbox style
                dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Check,
                    "Activate", false));
                // add the period column ONLY if it has at least 2 periods - VERY IMPORTANT
                if (periodData.Rows.Count > 1)
                {
                    // The last argument is true for the Period, descriptive and original-value
                    // columns and false for Activate and the editable Min, Max, Cost, Price and
                    // Value columns.
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Period", true));
                }

                dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                    "Tag", true));
                dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                    "Text", true));
                // normal table columns with special cases
                if (m_tempNode.PimsTable == "BUY")
                {
                    // Alt appears only for selection parents, the same case in which
                    // AddOtherColumns adds AltModified.
                    if (m_ParentNode is ScenarioNodeSelection)
                    {
                        dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                            "Alt", true));
                    }
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Group", true));
                    // original
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        Utilities.GetOriginalColumnName("Min"), true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        Utilities.GetOriginalColumnName("Max"), true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        Utilities.GetOriginalColumnName("Cost"), true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Check,
                        "Disable", true));
                    // modified, no deltas
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Min", false));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Max", false));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Cost", false));
                }
                else if (m_tempNode.PimsTable == "SELL")
                {
                    if (m_ParentNode is ScenarioNodeSelection)
                    {
                        dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                            "Alt", true));
                    }
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Group", true));
                    //original
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        Utilities.GetOriginalColumnName("Min"), true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        Utilities.GetOriginalColumnName("Max"), true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        Utilities.GetOriginalColumnName("Price"), true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Check,
                        "Disable", true));
                    // modified, no deltas
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Min", false));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Max", false));

                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,                    
                          "Price", false));
                                       
                }
                else if (m_tempNode.PimsTable == "CAPS")
                {
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        Utilities.GetOriginalColumnName("Min"), true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        Utilities.GetOriginalColumnName("Max"), true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Min", false));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Max", false));
                }
                else if (m_tempNode.PimsTable == "PROCLIM")
                {
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        Utilities.GetOriginalColumnName("Min"), true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        Utilities.GetOriginalColumnName("Max"), true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Min", false));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Max", false));
                }
                else if (m_tempNode.PimsTable == "BLNPROP")
                {
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Group", true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Quality", true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        Utilities.GetOriginalColumnName("Value"), true));

                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Value", false));
                }
                else if (m_tempNode.PimsTable == "BLNSPEC")
                {

                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Group", true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Quality", true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        Utilities.GetOriginalColumnName("Min"), true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        Utilities.GetOriginalColumnName("Max"), true));

                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Min", false));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Max", false));
                }
                // The four tables with period-based limits also show Activity and MarginalValue.
                if ((
                        (m_tempNode.PimsTable == "BUY") ||
                        (m_tempNode.PimsTable == "SELL") ||
                        (m_tempNode.PimsTable == "CAPS") ||
                        (m_tempNode.PimsTable == "PROCLIM")
                    ))
                {
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "Activity", true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        "MarginalValue", true));
                }
                // add other columns similar to main
                LoadOtherColumnStyles();
                // CREATE QUALITY ALTERNATE ROWS
                if (m_tempNode.PimsTable == "BUY")
                {
                    // Only BUY has a filled qualList, so only BUY gets quality columns.
                    LoadQualityTableStyles();
                }
            }
            catch (Exception ex)
            {
                // A failure leaves the grid with whatever columns were added before it.
                MessageBox.Show(ex.Message);
            }
        }

        protected virtual void LoadOtherColumnStyles()
        {
        }

        /// <summary>
        /// Adds a column for each quality flagged true in qualList; Hashtable key order is not
        /// defined, so the order of these columns is not fixed.
        /// </summary>
        protected void LoadQualityTableStyles()
        {
            foreach (string tag in qualList.Keys)
            {
                // if the column needs to be displayed
                if (((bool)qualList[tag]) == true)
                {
                    // create style with given cols (true for text, false for checks)
                    DataGridViewColumn ts = Utilities.GetColStyle(Utilities.ColStyleType.Text,
                        tag, true);

                    dataGrid1.Columns.Add(ts);
                }
            }
        }

        /// <summary>
        /// Fills the column dropper with every grid column header; on a first load the checks come
        /// from CheckThisColumn and are recorded on the node, otherwise they come from the node's
        /// saved list.
        /// </summary>
        private void LoadPickemDropperColumns(bool FirstTime)
        {
            System.Windows.Forms.DataGridViewColumnCollection cols = dataGrid1.Columns;
            // Sized to the grid's column count, so every column, visible or not, becomes a dropper
            // item.
            System.Windows.Forms.ListViewItem[] items = new System.Windows.Forms.ListViewItem[cols.Count];
            if (FirstTime)
            {
                m_tempNode.SelectedColumns.Clear();
            }
            int index = 0;
            foreach (System.Windows.Forms.DataGridViewColumn dgCol in cols)
            {
                items[index] = new ListViewItem(dgCol.HeaderText);
                items[index].Tag = dgCol.HeaderText;
                // For example, with a saved list of Tag and Min on a reload, only those two items
                // are checked; on a first load a Factor column is left unchecked.
                items[index].Checked = FirstTime ? CheckThisColumn(dgCol.HeaderText) : m_tempNode.SelectedColumns.Contains(items[index].Tag.ToString());
                // The Contains check stops duplicate names when a header is already recorded.
                if (items[index].Checked && !m_tempNode.SelectedColumns.Contains(dgCol.HeaderText))
                {
                    m_tempNode.SelectedColumns.Add(dgCol.HeaderText);
                }
                index++;
            }

            // The dropper is filled before visibility is applied, so it lists every column.
            this.pickemDropperColumns.FillPickem(items);
            // once all the columns are processed displayselected columns
            DisplaySelectedColumns();
        }

        #region Private Support Methods
        /// <summary>
        /// Gives the default check state for a column on a first load.
        /// </summary>
        private bool CheckThisColumn(string ColumnName)
        {
            // hide on load
            if (ColumnName == "Factor")
            {
                // Factor starts hidden for every table.
                return false;
            }
            if (qualList != null)
            {
                if (qualList.ContainsKey(ColumnName))
                {
                    // A quality column starts visible only when it appears in the configured
                    // default qualities list; for example, a quality missing from that list starts
                    // unchecked.
                    if (SETSettings.Singleton.QualitiesDisplayDefault.Contains(ColumnName))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Columns that are not qualities start visible.
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Shows the columns whose header text is on the node's selected list and hides the rest.
        /// </summary>
        private void DisplaySelectedColumns()
        {
            // Returns early for a grid with no columns.
            if (dataGrid1.Columns.Count <= 0)
            {
                return;
            }
            System.Windows.Forms.DataGridViewColumnCollection cols = dataGrid1.Columns;
            // Tracks the column position because AutoSizeCol takes an index rather than a column.
            int indexC = 0;
            foreach (System.Windows.Forms.DataGridViewColumn dgCol in cols)
            {
                if (m_tempNode.SelectedColumns.Contains(dgCol.HeaderText))
                {
                    dgCol.Visible = true;
                    // if the initial width is 0 then the column will resize to 111...
                    if (dgCol.Width == 0)
                    {
                        // A column that was never measured is sized from its data as it becomes
                        // visible.
                        AutoSizeCol(indexC);
                    }
                }
                else
                {
                    dgCol.Visible = false;
                }
                indexC++;
            }
        }
        #endregion

        /// <summary>
        /// Offers filters according to the table: Groups for BUY, SELL, BLNPROP and BLNSPEC,
        /// Periods only with more than one period, and Qualities for the blend tables. For example,
        /// CAPS with one period gets no filters at all.
        /// </summary>
        private void LoadFilters()
        {
            // Clearing the list does not clear the node's saved filter items, which ApplyFilters
            // still applies.
            comboBoxFilters.Items.Clear();
            if (m_tempNode.PimsTable == "BUY" || m_tempNode.PimsTable == "SELL")
            {
                comboBoxFilters.Items.Add(Utilities.FilterGroups);
                if (periodData.Rows.Count > 1)
                {
                    comboBoxFilters.Items.Add(Utilities.FilterPeriods);
                }
            }
            else if (
                    (m_tempNode.PimsTable == "CAPS") ||
                    (m_tempNode.PimsTable == "PROCLIM")
                )
            {
                if (periodData.Rows.Count > 1)
                {
                    comboBoxFilters.Items.Add(Utilities.FilterPeriods);
                }
            }
            else if ((m_tempNode.PimsTable == "BLNPROP") ||
                (m_tempNode.PimsTable == "BLNSPEC"))
            {
                comboBoxFilters.Items.Add(Utilities.FilterGroups);
                if (periodData.Rows.Count > 1)
                {
                    comboBoxFilters.Items.Add(Utilities.FilterPeriods);
                }
                comboBoxFilters.Items.Add(Utilities.FilterQualities);
            }

            // if its not first time reset filter to what is saved only if it is there otherwise nothing is there
            if (comboBoxFilters.Items.Contains(m_tempNode.SelectedFilter))
            {
                // Restoring the selection raises comboBoxFilters_SelectedIndexChanged, which
                // reloads that filter's items; after a first load SelectedFilter is empty, so
                // nothing is selected.
                int index = comboBoxFilters.Items.IndexOf(m_tempNode.SelectedFilter);
                comboBoxFilters.SelectedIndex = index;
            }
        }

        // this method just loads the pickem with filter items
        private void LoadFilterItems(string Filter, System.Collections.ArrayList ItemList)
        {
            // Marks a filter that had no saved entry yet, so all of its items start unchecked.
            bool firstTimeLoad = false;

            // if there have not been any filter items selected for this filter
            // make a new empty list for it and leave all items unchecked
            if (!m_tempNode.SelectedFilterItems.ContainsKey(Filter))
            {
                // Registers an empty list, which ApplyFilters skips, so a new filter does not hide
                // any rows.
                m_tempNode.SelectedFilterItems.Add(Filter, new System.Collections.ArrayList());
                firstTimeLoad = true;
            }
            // Same list object the node holds, so the checks below reflect the saved choices.
            System.Collections.ArrayList currentList = (System.Collections.ArrayList)m_tempNode.SelectedFilterItems[Filter];
            System.Windows.Forms.ListViewItem[] items = new System.Windows.Forms.ListViewItem[ItemList.Count];
            int index = 0;
            foreach (string item in ItemList)
            {
                items[index] = new ListViewItem(item);
                items[index].Tag = item;
                // For example, a saved list containing only A for Groups checks item A and leaves
                // the rest unchecked.
                items[index].Checked = !firstTimeLoad && currentList.Contains(items[index].Tag);
                index++;
            }
            this.pickemDropperFilterItems.FillPickem(items);
            // Reapplies the row filter from all saved filters, not only this one.
            this.ApplyFilters();
        }
        #endregion

        #region Public Methods for Events
        // Button Events (Help, OK, Cancel

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // Commits to the parent node before closing.
            ApplyChanges();
            Close();
        }

        private void buttonApply_Click(object sender, System.EventArgs e)
        {
            // Commits to the parent node but keeps the dialog open for more edits.
            ApplyChanges();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Closes without ApplyChanges, so nothing from the working copy is pushed to the
            // parent.
            Close();
        }

        /// <summary>
        /// Opens the topic that matches the running subclass, with the general overview for the
        /// base form.
        /// </summary>
        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            // open the help topic for the kind of scenario being edited
            string html = "PIMS_SET_Overview";
            if (this is FormScenarioEditOverride)
            {
                html = "Override_Scenario";
            }
            else if (this is FormScenarioEditParametric)
            {
                html = "Parametric_Scenario";
            }
            else if (this is FormScenarioEditSelection)
            {
                html = "Selection_Scenario";
            }
            else if (this is FormScenarioEditEvaluation)
            {
                html = "Evaluation_Scenario";
            }
            // The topic path is html/<name>.htm inside the configured help file.
            Help.ShowHelp(this, Utilities.HelpFile, HelpNavigator.Topic, "html/" + html + ".htm");
        }
        #endregion

        #region Methods for Controls
        #region ENABLE / DISABLE METHODS (ITEMS / GRID)
        /// <summary>
        /// this enables the display portion of the form
        /// </summary>
        ///
        /// <returns></returns>
        ///
        private void EnableDisplayItems(bool Enable)
        {
            // Sets all three filter and column controls to the form's own Enabled state.
            pickemDropperColumns.Enabled = comboBoxFilters.Enabled = pickemDropperFilterItems.Enabled = this.Enabled;
        }
        /// <summary>
        /// Empty hook for subclasses to switch their data-editing controls.
        /// </summary>
        protected virtual void EnableDataItems(bool Enabled)
        {
        }

        #endregion
        /// <summary>
        /// apply the columns selected to the grid
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="args"></param>
        ///
        private void pickemDropperColumns_OnSelectionChange(object sender, PickemDropperSelectionChangeEventArgs args)
        {
            // Rebuilds the node's column list from the checked items, each item's Tag holding the
            // header text.
            m_tempNode.SelectedColumns.Clear();
            foreach (ListViewItem item in args.listViewItems.Items)
            {
                if (item.Checked)
                {
                    m_tempNode.SelectedColumns.Add(item.Tag);
                }
            }
            // Applies the new list to the grid right away.
            DisplaySelectedColumns();
        }

        /// <summary>
        /// apply filters to the main display grid depending on the filter criteria
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="args"></param>
        ///
        private void pickemDropperFilterItems_OnSelectionChange(object sender, PickemDropperSelectionChangeEventArgs args)
        {
            // Stores the checked items under whichever filter the combo shows now.
            string CurrentFilter = comboBoxFilters.Text;
            ArrayList options = new ArrayList();
            foreach (ListViewItem item in pickemDropperFilterItems.ItemListView.Items)
            {
                if (item.Checked)
                {
                    options.Add(item.Tag.ToString());
                }
            }
            // The key is removed before re-adding because adding an existing key to a dictionary
            // throws.
            if (m_tempNode.SelectedFilterItems.ContainsKey(CurrentFilter))
            {
                m_tempNode.SelectedFilterItems.Remove(CurrentFilter);
            }
            m_tempNode.SelectedFilterItems.Add(CurrentFilter, options);
            // Rebuilds the row filter from every saved filter.
            this.ApplyFilters();
        }

        /// <summary>
        /// Measures each grid column in turn.
        /// </summary>
        private void AutoSizeGrid()
        {
            int cols = dataGrid1.Columns.Count;
            for (int i = 0; i < cols; i++)
            {
                AutoSizeCol(i);
            }
        }

        /// <summary>
        /// Sets a column's width to the larger of its header and widest measured value, each with
        /// 15 pixels added. For example, a header 40 wide gives 55 and a widest value 30 wide gives
        /// 45, so the width is 55.
        /// </summary>
        protected void AutoSizeCol(int col)
        {
            float newWidth = 0;
            // The grid must already be bound to a DataView.
            DataView view = (DataView)dataGrid1.DataSource;
            int iRows = view.Count;

            // Graphics created from the grid's handle, so text is measured with the grid's own
            // font and device; it is disposed after the loop.
            Graphics g = Graphics.FromHwnd(dataGrid1.Handle);
            StringFormat sf = new StringFormat(StringFormat.GenericTypographic);

            DataGridViewColumn ColCurrent = dataGrid1.Columns[col];

            // these 2 constants command the column width
            int SpaceNeededForIcons = 15;
            int RightSideMargin = 15;

            // first try the width of the header
            SizeF headSize = g.MeasureString(ColCurrent.HeaderText, dataGrid1.Font, 500, sf);
            headSize.Width += RightSideMargin;

            // now try rows
            SizeF stringSize = new SizeF(0f, 0f);
            // Numeric values are measured only when they set a new maximum above 0 or a new
            // minimum below 0.
            double min = 0, max = 0;
            for (int i = 0; i < iRows; i++)
            {
                // Rows marked deleted are skipped, since reading their current values would throw.
                if (view[i].Row.RowState != DataRowState.Deleted)
                {
                    string sPropertyName = ColCurrent.DataPropertyName;
                    object objValue;
                    try
                    {
                        // A column whose DataPropertyName is not in the table throws, and that row
                        // is skipped.
                        objValue = view[i].Row[sPropertyName];                        
                    }
                    catch
                    {
                        continue;
                    }
                    if (objValue == DBNull.Value)
                    {
                        continue;
                    }
                    if (objValue.GetType() == typeof(bool))
                    {
                        // The first boolean ends the scan, so a checkbox column is sized by its
                        // header.
                        break; // if one is boolean they all are boolean
                    }
                    if (objValue.GetType() == typeof(double))
                    {
                        // For example, the values 5, 3 and 7 are all positive: 5 and 7 set new
                        // maxima and are measured, while 3 is skipped.
                        if ((double)objValue > max)
                        {
                            max = (double)objValue;
                        }
                        else if ((double)objValue < min)
                        {
                            min = (double)objValue;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    // Non-numeric values are always measured, wrapped at 500 pixels.
                    stringSize = g.MeasureString(objValue.ToString(), dataGrid1.Font, 500, sf);
                    if (stringSize.Width > newWidth)
                    {
                        newWidth = stringSize.Width;
                    }
                }
            }
            g.Dispose();
            sf.Dispose();
            // Room for the grid's icons is added to the data width only; the header already has
            // its right margin added.
            newWidth += SpaceNeededForIcons;

            // size to the max of header or data
            ColCurrent.Width = (int)Math.Max(newWidth, headSize.Width);
        }

        #endregion

        #region Methods For GridChangedData Table

        /// <summary>
        /// Pushes the working copy to the parent, then rebuilds the parent's DeltaData from the
        /// active display rows in display sort order and sets the *Modified flags, notes, title and
        /// IsChanged.
        /// </summary>
        protected virtual void ApplyChanges()
        {
            try
            {
                // With no loaded data, only the notes, title and changed flag are written.
                if (displayData != null)
                {
                    // applying the temp to the real
                    m_ParentNode.UpdateFormData(ref m_tempNode);

                    // only select those rows that are activate
                    DataRow[] activeRows = displayData.Select("activate = true");
                    // copy the data to the delta table
                    DataTable tempData = displayData.Clone();
                    // ImportRow keeps each row's original and current versions and its state,
                    // which the Original-versus-Current comparison below depends on.
                    foreach (DataRow row in activeRows)
                    {
                        tempData.ImportRow(row);
                    }
                    // make sure we have a case sensitive table name
                    tempData.CaseSensitive = true;

                    // set the sort of the deltadata to the same as the display data
                    tempData.DefaultView.Sort = displayData.DefaultView.Sort;

                    // clear the changed data.
                    changedData.Clear();
                    // Walking the sorted view means the delta rows follow the grid's sort.
                    foreach (DataRowView dv in tempData.DefaultView)
                    {
                        // figure out if its an alt row (qual table special)
                        bool IsAlt = Utilities.IsAltRow(dv.Row);
                        // get the filter (for modified)
                        string spFilter = Utilities.GetFilter(m_ParentNode.PimsTable, dv.Row);
                        // One delta row is made per active display row and filled only with the
                        // columns Utilities.IsSavable allows.
                        DataRow deltaRow = changedData.NewRow();

                        // for each column in the data that is not a list
                        foreach (DataColumn dc in changedData.Columns)
                        {
                            // if its savable in the changed table but not output
                            if (
                                Utilities.IsSavable(m_ParentNode.PimsTable,
                                dc.ColumnName, IsAlt)
                            )
                            {

                                // set the modified column to true if its different from the original
                                if (Utilities.HasModifiedColumn(
                                    dc.ColumnName, m_ParentNode.PimsTable, m_ParentNode.GetScenarioNodeType())
                                    && dv.Row.HasVersion(DataRowVersion.Current)
                                    && dv.Row.HasVersion(DataRowVersion.Original))
                                {
                                    // GET THE VALUES
                                    string newVal = dv.Row[dc.ColumnName, DataRowVersion.Current].ToString();
                                    // For example, a Min changed from 10 to 12 gives oldVal 10 and
                                    // newVal 12, so MinModified is set on both the delta row and
                                    // the display row.
                                    string oldVal = dv.Row[dc.ColumnName, DataRowVersion.Original].ToString();

                                    // if they have changed OR if the modified flag has already been set
                                    if (!newVal.Equals(oldVal) ||
                                        ((bool)dv.Row[Utilities.GetModifiedColumn(dc.ColumnName)]))
                                    {
                                        // A flag set on an earlier apply stays set, even if the
                                        // value was later returned to the original.
                                        deltaRow[Utilities.GetModifiedColumn(dc.ColumnName)] =
                                            dv.Row[Utilities.GetModifiedColumn(dc.ColumnName)] = true;
                                    }
                                }
                                // if the actual column is empty, use false
                                if (Utilities.IsModifiedColumn(dc.ColumnName)
                                    && string.IsNullOrEmpty(dv.Row[dc.ColumnName].ToString()))
                                {
                                    // An empty flag cell is written as false before it is copied
                                    // into the delta row.
                                    dv.Row[dc.ColumnName] = false;
                                }
                                // finally add the item
                                deltaRow[dc.ColumnName] = dv[dc.ColumnName];
                            }
                        }
                        // add the changed row to the deltadata
                        changedData.Rows.Add(deltaRow);
                    }
                    // Accepting the changes marks every delta row unchanged before the parent
                    // receives a copy.
                    changedData.AcceptChanges();
                    // The parent gets its own copy, so later edits to changedData in this dialog
                    // do not alter it.
                    m_ParentNode.DeltaData = changedData.Copy();
                }
                // change the notes here or they dont get recorded
                // remove notes if they exist
                if (m_ParentNode.Notes.Count > 0)
                {
                    // Only the first note is replaced; the rest of the list is left as it is.
                    m_ParentNode.Notes.RemoveAt(0);
                }
                m_ParentNode.Notes.Insert(0, this.textBoxNotes.Text);
                // update title
                m_ParentNode.UserTitle = this.textBoxTitle.Text;
                // Set even when there was no data to apply.
                m_ParentNode.IsChanged = true; // we are updating so the node has changed.
            }
            catch (Exception ex)
            {
                // Any exception is shown in a message box, and the dialog stays open.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region OTHER PRIVATE METHODS
        /// <summary>
        /// enable/disable all columns (col0) should be checked before we get here
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        ///
        private void checkBoxActivateAll_CheckedChanged(object sender, System.EventArgs e)
        {
            // Walks the filtered and sorted view, so only rows that pass the current filter are
            // switched.
            for (int i = 0; i < displayData.DefaultView.Count; i++)
            {
                DataRowView row = displayData.DefaultView[i];
                row.Row["Activate"] = checkBoxActivateAll.Checked;
                // Passes the view index, the same indexing dataGrid1_CellMouseUp uses, to the
                // subclass hook.
                PerformActivationAction(row.Row, i, checkBoxActivateAll.Checked);
            }
        }

        /// <summary>
        /// Empty hook run each time a row's activation changes by click or by the activate-all box.
        /// </summary>
        protected virtual void PerformActivationAction(DataRow Row, int RowIndex, bool State)
        {
        }

        /// <summary>
        /// these are the filters that are applied and are within the same 3 filters
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        ///
        private void comboBoxFilters_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Stores the chosen filter on the node so LoadFilters can restore it, then loads that
            // filter's items from the matching table's tags.
            m_tempNode.SelectedFilter = comboBoxFilters.Text;
            if (comboBoxFilters.Text == Utilities.FilterGroups)
            {
                LoadFilterItems(comboBoxFilters.Text, Utilities.GetArrayListOfTags(groupData));
            }
            else if (comboBoxFilters.Text == Utilities.FilterPeriods)
            {
                LoadFilterItems(comboBoxFilters.Text, Utilities.GetArrayListOfTags(periodData));
            }
            else if (comboBoxFilters.Text == Utilities.FilterQualities)
            {
                LoadFilterItems(comboBoxFilters.Text, Utilities.GetArrayListOfTags(qualData));
            }
        }

        /// <summary>
        /// apply the filters (from the pickem) to the grid associated with the display values
        /// </summary>
        protected void ApplyFilters()
        {
            // Builds a DataView RowFilter, with one OR group per filter that has items and the
            // groups joined by AND. For example, groups A and B with period 1 give (G LIKE '%A%'
            // OR G LIKE '%B%') AND (P LIKE '%1%'), where G and P are the columns
            // GetFilterColumnFromTable returns.
            string Query = "";
            foreach (string FilterName in m_tempNode.SelectedFilterItems.Keys)
            {
                string Column = Utilities.GetFilterColumnFromTable(FilterName);
                ArrayList Items = (ArrayList)m_tempNode.SelectedFilterItems[FilterName];
                // A filter with no checked items adds no condition, so it does not limit the rows.
                if (Items.Count == 0) // if for some reason this group has no items
                {
                    continue;
                }
                // build the query
                Query += "(" + Column + " LIKE '%";
                foreach (string Item in Items)
                {
                    // always enclose an * in [] so it gets used as a string
                    // the like is a wildcard for something else
                    if (Item.Equals("*"))
                    {
                        // Inside LIKE, [*] matches a literal asterisk rather than acting as a
                        // wildcard.
                        Query += "[" + Item + "]%'";
                    }
                    else
                    {
                        Query += Item + "%'";
                    }
                    // Adds the next OR clause for every item except the last.
                    if (Items.IndexOf(Item) < Items.Count - 1)
                    {
                        Query += " OR " + Column + " LIKE '%";
                    }
                }
                Query += ")";
                Query += " AND ";
            }
            // take off the last AND; but Leave the end paren to start a new Group within the last group (PERIODS, LIKE '%1%')
            if (!Query.Equals(""))
            {
                // Strips the trailing " AND " (five characters) and keeps the closing parenthesis.
                Query = Query.Substring(0, Query.Length - 5);
            }
            // An empty query clears the filter and shows every row.
            displayData.DefaultView.RowFilter = Query;
        }

        /// <summary>
        /// Maps a filter name to its source table; a name it does not recognize returns a new empty
        /// table.
        /// </summary>
        private System.Data.DataTable GetDataTableByFilterName(string FilterName)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            if (FilterName == Utilities.FilterGroups)
            {
                dt = groupData;
            }
            else if (FilterName == Utilities.FilterPeriods)
            {
                dt = periodData;
            }
            else if (FilterName == Utilities.FilterQualities)
            {
                dt = qualData;
            }
            return dt;
        }

        /// <summary>
        /// Applies the node's delta data to the display data and the changed data.
        /// Modified parameters are calculated for parametric nodes where applicable.
        /// </summary>
        protected virtual void ApplyDelta()
        {
            // for each row that was changed
            foreach (DataRow OriginalRow in m_tempNode.DeltaData.Rows)
            {
                // Each stored delta row is matched to display rows by the filter expression
                // Utilities.GetFilter builds. Matched rows take Activate and the flagged values;
                // unmatched delta rows are appended to displayData, and every delta row is also
                // appended to changedData.
                bool IsAlt = Utilities.IsAltRow(OriginalRow);
                // get the filter
                string FilterColumn = Utilities.GetFilter(m_tempNode.PimsTable, OriginalRow);
                // One delta row can match several display rows, for example when a Select
                // expression does not name a period.
                DataRow[] modifiedRows;
                // find the row in the display table
                modifiedRows = displayData.Select(
                    FilterColumn);

                // Reused for two tables: first a new display row, then a new changedData row.
                DataRow changedRow;

                // if the row exists in the display table
                if (modifiedRows.Length > 0)
                {
                    // if we have changed the data and are adding it
                    // for each row in the modified table
                    foreach (DataRow ModifiedRow in modifiedRows)
                    {

                        // For parametric parents, each matched display row is passed with this
                        // reference to CalculateParametricDataForRow.
                        DataRow ToModifyTo = OriginalRow;
                        // Added generate modified parameter for advance nodes to choose from
                        if (m_ParentNode is ScenarioNodeParametric)
                        {
                            (m_ParentNode as ScenarioNodeParametric).CalculateParametricDataForRow(ModifiedRow, ref ToModifyTo);
                        }

                        // for each column in the delta table
                        foreach (DataColumn c in m_tempNode.DeltaData.Columns)
                        {
                            // if its not part of the original table and its editable
                            if (!Utilities.IsBaseColunm(c.ColumnName)
                                && Utilities.IsEditableColumn(m_ParentNode.GetScenarioNodeType(),
                                m_tempNode.PimsTable, c.ColumnName, IsAlt)
                            )
                            {
                                // Activate is always copied; any other editable column is copied
                                // only when its *Modified flag in the delta row is true, so
                                // unchanged values keep what the current data shows.
                                if (
                                    c.ColumnName.Equals("Activate") ||
                                    (Utilities.HasModifiedColumn(c.ColumnName, m_ParentNode.PimsTable, m_ParentNode.GetScenarioNodeType())
                                    && ((bool)(OriginalRow[Utilities.GetModifiedColumn(c.ColumnName)]))))
                                // this last condition checks to see if the actual data has been changed
                                {
                                    // Copies the stored value over the freshly loaded one.
                                    ModifiedRow[c.ColumnName] = OriginalRow[c.ColumnName];
                                    if (Utilities.HasModifiedColumn(c.ColumnName, m_ParentNode.PimsTable, m_ParentNode.GetScenarioNodeType()))
                                    {
                                        // Copies the flag as well, so ApplyChanges still sees the
                                        // column as modified.
                                        ModifiedRow[Utilities.GetModifiedColumn(c.ColumnName)] = OriginalRow[Utilities.GetModifiedColumn(c.ColumnName)];
                                    }
                                }
                            }
                        }
                    }
                }
                else // not in the display table
                {
                    // if it isn't there we are adding it
                    changedRow = displayData.NewRow();
                    // Only non-base columns are copied into the new display row.
                    foreach (DataColumn c in m_tempNode.DeltaData.Columns)
                    {
                        if (!Utilities.IsBaseColunm(c.ColumnName))
                        {
                            changedRow[c.ColumnName] = OriginalRow[c.ColumnName];
                        }
                    }
                    // Rows appended here exist only in displayData, not in originalData.
                    displayData.Rows.Add(changedRow);
                }
                // add it to the changed table whether there or not
                changedRow = changedData.NewRow();
                // Copies every delta column by name, so each one must also exist in changedData's
                // schema.
                foreach (DataColumn c in m_tempNode.DeltaData.Columns)
                {
                    changedRow[c.ColumnName] = OriginalRow[c.ColumnName];
                }
                // changedData ends up holding one row per stored delta row until ApplyChanges
                // rebuilds it.
                changedData.Rows.Add(changedRow);
            }
        }

        /// <summary>
        /// this creates the alt tags from their sources which is the alttag table and quality table 
        /// account here can be different from parent if we are in the selection case and
        /// the account depends upon the ScenarioNodeType
        /// </summary>
        ///
        /// <returns></returns>
        protected virtual void CreateAltTags(DataTable MainData, DataTable AltTagData, DataTable CrudeData)
        {
            // The base version only makes sure the node has an alt-tag table with MainData's
            // schema; an existing table is kept across reloads of the same PIMS table.
            if (m_tempNode.newAltTagsTable == null) m_tempNode.newAltTagsTable = MainData.Clone();
        }
        /// <summary>
        /// Empty hook called on every LoadData to merge new alt tags into the data.
        /// </summary>
        protected virtual void AddNewAltTags()
        {
        }

        #region Sort
        /// <summary>
        /// Joins the saved sort columns with one shared direction. For example, Tag and Period with
        /// SortAscend false give "Tag DESC, Period DESC".
        /// </summary>
        private void ApplySort()
        {
            string SortText = "";
            string SortAscendText = m_tempNode.SortAscend ? "" : " DESC";
            foreach (string col in m_tempNode.SortOrder)
            {
                // append the direction to the end of each
                SortText += col + SortAscendText + ", ";
            }
            // get rid of the ending comma and space, if there IS sorting
            if (SortText.Length > 0)
            {
                // Drops the trailing comma and space; an empty order leaves "", which clears the
                // view's sort.
                SortText = SortText.Substring(0, SortText.Length - 2);
            }
            displayData.DefaultView.Sort = SortText;
        }
        #endregion
        #endregion

        #region Methods for Events and Controls

        /// <summary>
        /// Display the sort form filling it with the columns in the table, ask for the direction
        /// of the sort, and apply.
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        ///
        private void buttonSort_Click(object sender, System.EventArgs e)
        {
            // Offers every grid column header, hidden ones included, as a sort choice.
            ArrayList cols = new ArrayList();
            System.Windows.Forms.DataGridViewColumnCollection ts = dataGrid1.Columns;
            foreach (System.Windows.Forms.DataGridViewColumn dc in ts)
            {
                cols.Add(dc.HeaderText);
            }
            // The dialog edits a copy of the working copy's sort, which reaches the parent only when
            // changes are applied.
            FormSort form = new FormSort(cols, new ArrayList(m_tempNode.SortOrder), m_tempNode.SortAscend,
                this.Text + " " + comboBoxTable.SelectedItem.ToString() + " " + Strings.Sort);
            // Modal; the code below reads the dialog's lists after it closes.
            form.ShowDialog();
            // now use the edited (by a user) sort order
            for (int j = 0; j < form.SortedColumns.Count; j++)
            {
                // Each chosen header text goes through ConvertToOriginalColumnName before it is
                // used as a sort key.
                form.SortedColumns[j] = Utilities.ConvertToOriginalColumnName(form.SortedColumns[j].ToString());
            }
            // Replaces the working copy's sort order and direction with the dialog's result.
            m_tempNode.SortOrder = form.SortedColumns;
            m_tempNode.SortAscend = form.SortAscending;
            // Applies the new order to the grid right away.
            ApplySort();
        }

        /// <summary>
        /// if more notes were selected display the more notes form for the current data
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        ///
        private void buttonMoreNotes_Click(object sender, System.EventArgs e)
        {
            // The text box holds only the first note, so it is written back into slot 0 before the
            // notes dialog opens on the full list.
            if (m_tempNode.Notes.Count > 0)
            {
                m_tempNode.Notes.RemoveAt(0);
            }
            m_tempNode.Notes.Insert(0, this.textBoxNotes.Text);
            // The notes dialog edits m_tempNode's note list directly.
            FormNotes form = new FormNotes(m_tempNode);
            form.ShowDialog();
            string sTemp = "";
            if (m_tempNode.Notes.Count > 0)
            {
                // Reloads the first note, which may have changed or been removed in the dialog.
                sTemp = m_tempNode.Notes[0].ToString();
            }
            // An empty notes list leaves the text box blank.
            this.textBoxNotes.Text = sTemp;
        }
        #endregion
        #region ADVA Method

        /// <summary>
        /// Empty hook run in LoadData after the deltas are applied and before the grid is bound.
        /// </summary>
        protected virtual void AddAltQualities(DataTable AllData)
        {
        }

        /// <summary>
        /// Empty hook run in LoadData right after the grid is bound and before the view is locked
        /// against new rows and the columns are sized.
        /// </summary>
        protected virtual void ProcessAfterDataSourceAssignment()
        {
        }

        #endregion
    }
}
