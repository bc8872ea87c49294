/*
 * Edits an evaluation scenario node: a grid of rows from the BUY, SELL, CAPS or PROCLIM table,
 * where each row carries a Bound value of min, max or fix, plus a Bound group with a combo box and
 * an Apply Values button. The class overrides hooks of FormScenarioEdit to add the Bound and
 * BoundModified data columns, build the grid columns, list the four tables and attach the extra
 * controls. Choosing a table reloads the bound combo, and its selection is written to the
 * temporary node m_tempNode. Apply Values copies that selection into every activated row in the
 * grid's default view. ApplyChanges runs the base changes first and then copies the selection to
 * the parent node.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using System.Resources;
using System.Threading;


namespace Belnelia.SupplyChain.PIMS.PimsSET
{
    public class FormScenarioEditEvaluation : FormScenarioEdit 
    {
        #region Member Data

        private Container components = null;
        private System.Windows.Forms.GroupBox groupBoxBound;
        private System.Windows.Forms.ComboBox comboBoxBound;
        private System.Windows.Forms.Button buttonApplyValues;
        private System.Windows.Forms.Label labelBound;

        /// <summary>
        /// Static, so all instances share one resource manager, and each construction through the
        /// node constructor replaces it.
        /// </summary>
        private static ResourceManager rm;

        #endregion

        #region Construction (InitializeComponent)

        /// <summary>
        /// Sets the UI culture to the current culture first, so that strings later read through rm
        /// use the same regional culture as formatting.
        /// </summary>
        public FormScenarioEditEvaluation(ScenarioNode ParentNode)
            : base(ParentNode)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            rm = new ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Sets neither the culture nor rm.
        /// </summary>
        public FormScenarioEditEvaluation()
        {

        }

        #region Main Columns

        /// <summary>
        /// The Contains checks let this run again on the same table without a duplicate-column
        /// exception; a column object is built either way but added only when its name is missing.
        /// </summary>
        protected override void AddOtherColumns()
        {

            DataColumn botColumn = new DataColumn("Bound", typeof(System.String));
            if (!originalData.Columns.Contains("Bound"))
            {
                originalData.Columns.Add(botColumn);
            }

            DataColumn botmColumn = new DataColumn("BoundModified", typeof(System.Boolean));
            // New rows start with BoundModified false until some code sets it.
            botmColumn.DefaultValue = false;//default the bound to be unmodified
            if (!originalData.Columns.Contains("BoundModified"))
            {
                originalData.Columns.Add(botmColumn);
            }
        }

        /// <summary>
        /// Column order is Activate, then Period when there is more than one period, then Tag,
        /// Text, the table-specific columns, and finally the columns added by
        /// LoadOtherColumnStyles. For example, a BUY node with three periods gets Activate, Period,
        /// Tag, Text, Group, Min, Max, Cost, Disable, Bound, Activity and MarginalValue.
        /// </summary>
        protected override void LoadMainColumnStyles()
        {
            dataGrid1.Columns.Clear();
            dataGrid1.AutoGenerateColumns = false;
            try
            {
                dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Check, "Activate", false));
                // With a single period row, or none, the Period column is left out.
                if (this.periodData.Rows.Count > 1)
                {
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Period", true));
                }
                dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Tag", true));
                dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Text", true));

                if (m_tempNode.PimsTable == "BUY")
                {
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Group", true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Min", true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Max", true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Cost", true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Check, "Disable", true));
                }
                else if (m_tempNode.PimsTable == "SELL")
                {
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Group", true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Min", true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Max", true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Price", true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Check, "Disable", true));
                }
                else if (m_tempNode.PimsTable == "CAPS")
                {
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Min", true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Max", true));
                }
                else if (m_tempNode.PimsTable == "PROCLIM")
                {
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Min", true));
                    dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Max", true));
                }

                // Runs inside the try block, so an exception while building the Bound or result
                // columns is also shown in the message box.
                LoadOtherColumnStyles();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }

        }

        /// <summary>
        /// The Bound combo column offers the same three values as comboBoxBound, so both the grid
        /// and the Apply Values button write values from one set. A cell whose value is not in this
        /// list makes the DataGridView raise its DataError event.
        /// </summary>
        protected override void LoadOtherColumnStyles()
        {
            DataGridViewComboBoxColumn boundStyle = (DataGridViewComboBoxColumn)Utilities.GetColStyle(Utilities.ColStyleType.Combo, "Bound", false);
            boundStyle.Items.AddRange(new object[] {Utilities.BoundMin, Utilities.BoundMax, Utilities.BoundFix});
            boundStyle.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGrid1.Columns.Add(boundStyle);

            // Activity and MarginalValue are added only for the four tables the table combo
            // offers.
            if (m_tempNode.PimsTable == "CAPS" || m_tempNode.PimsTable == "BUY" || m_tempNode.PimsTable == "SELL" || m_tempNode.PimsTable == "PROCLIM")
            {
                dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Activity", true));
                dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "MarginalValue", true));
            }
        }

        #endregion 

        #region Initial Layout

        /// <summary>
        /// Sets the window title from the localized Strings class and then builds the Bound group
        /// box.
        /// </summary>
        protected override void InitializeLayout()
        {
            this.Text = Strings.Evaluation;
            AddAdditionalControls();
        }

        /// <summary>
        /// Builds the Bound group box in code. SuspendLayout and ResumeLayout bracket the changes
        /// so layout is done once at the end instead of after each property change.
        /// </summary>
        private void AddAdditionalControls()
        {

           
            this.groupBoxBound = new System.Windows.Forms.GroupBox();
            this.comboBoxBound = new System.Windows.Forms.ComboBox();
            this.buttonApplyValues = new System.Windows.Forms.Button();
            this.labelBound = new System.Windows.Forms.Label();
            this.groupBoxBound.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxBound
            // 
            this.groupBoxBound.Controls.Add(this.buttonApplyValues);
            this.groupBoxBound.Controls.Add(this.labelBound);
            this.groupBoxBound.Controls.Add(this.comboBoxBound);
            this.groupBoxBound.Location = new System.Drawing.Point(8, 128);
            this.groupBoxBound.Name = "groupBoxBound";
            this.groupBoxBound.Size = new System.Drawing.Size(250, 72);
            this.groupBoxBound.TabIndex = 16;
            this.groupBoxBound.TabStop = false;
            this.groupBoxBound.Text = "Bound Values";
            // 
            // comboBoxBound
            // 
            this.comboBoxBound.Location = new System.Drawing.Point(16, 40);
            this.comboBoxBound.Name = "comboBoxBound";
            this.comboBoxBound.Size = new System.Drawing.Size(88, 21);
            this.comboBoxBound.TabIndex = 13;
            this.comboBoxBound.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // The handler writes each new selection to the temporary node, including the
            // selections made by code in LoadBoundCombo.
            this.comboBoxBound.SelectedIndexChanged += new System.EventHandler(this.comboBoxBound_SelectedIndexChanged);
            // 
            // labelBound
            // 
            this.labelBound.Location = new System.Drawing.Point(16, 24);
            this.labelBound.Name = "labelBound";
            this.labelBound.Size = new System.Drawing.Size(88, 16);
            this.labelBound.TabIndex = 12;
            this.labelBound.Text = "Bound:";
            // 
            // buttonApplyValues
            // 
            this.buttonApplyValues.Enabled = false;
            this.buttonApplyValues.Location = new System.Drawing.Point(112, 40);
            this.buttonApplyValues.Name = "buttonApplyValues";
            this.buttonApplyValues.Size = new System.Drawing.Size(128, 23);
            this.buttonApplyValues.TabIndex = 6;
            this.buttonApplyValues.Text = "Apply Values";
            this.buttonApplyValues.Click += new System.EventHandler(this.buttonApplyValues_Click);
            // 
            // AddAdditionalControls
            // 
            this.Controls.Add(this.groupBoxBound);
            this.Name = "FormScenarioEditEvaluation";
            this.groupBoxBound.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The base initialization runs first, then the combo is set from the node's stored Bound.
        /// </summary>
        protected override void FinalInitialization()
        {
            base.FinalInitialization();

            LoadDataValues();
        }

        private void LoadDataValues()
        {
            ScenarioNodeEvaluation node = (ScenarioNodeEvaluation)m_tempNode;
            // On a DropDownList combo, setting Text selects the item whose text matches
            // node.Bound.
            this.comboBoxBound.Text = node.Bound;
        }

        protected override void EnableDataItems(Boolean Enabled)
        {
            // The chained assignment gives the combo and the Apply Values button the same enabled
            // state.
            comboBoxBound.Enabled =
            buttonApplyValues.Enabled = Enabled;
        
        }

        #endregion

        #region Other Layout

        /// <summary>
        /// The item order must match the indices chosen below: BUY 0, SELL 1, CAPS 2, PROCLIM 3.
        /// </summary>
        protected override void LoadTableCombo()
        {
            this.comboBoxTable.Items.Clear();
            comboBoxTable.Items.Add("BUY");
            comboBoxTable.Items.Add("SELL");
            comboBoxTable.Items.Add("CAPS");
            comboBoxTable.Items.Add("PROCLIM");

            int index = -1;
            if (m_tempNode.PimsTable == "BUY")
            {
                index = 0;
            }
            else if (m_tempNode.PimsTable == "SELL")
            {
                index = 1;
            }
            else if (m_tempNode.PimsTable == "CAPS")
            {
                index = 2;
            }
            else if (m_tempNode.PimsTable == "PROCLIM")
            {
                index = 3;
            }
            // For a table name outside the four, no item is selected and firstTime keeps its
            // value. Setting SelectedIndex raises comboBoxTable_SelectedIndexChanged, which also
            // reloads the bound combo.
            if (index >= 0)
            {
                firstTime = false;
                comboBoxTable.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Only activation does anything. Deactivating a row leaves its Bound as it is.
        /// </summary>
        protected override void PerformActivationAction(DataRow Row, int RowIndex, Boolean State)
        {
            if (State)
            {
                string bound = Row["Bound"].ToString();
                // A DBNull Bound gives an empty string from ToString, so new rows with no bound
                // also default to BoundMin.
                if (String.IsNullOrEmpty(bound))
                {
                    Row["Bound"] = Utilities.BoundMin;
                    int i = dataGrid1.Columns["Bound"].Index;
                    // Refreshes only this cell, because the grid does not always redraw a
                    // value written straight to the DataRow. A row index of -1 means the row
                    // has no grid cell to refresh.
                    if (RowIndex != -1)
                        dataGrid1.UpdateCellValue(i, RowIndex);
                }
            }
        }

        /// <summary>
        /// Runs the base table change first, then rebuilds the bound list. Any exception from
        /// either step is shown as a message instead of being passed to the caller.
        /// </summary>
        protected override void comboBoxTable_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

                base.comboBoxTable_SelectedIndexChanged(sender, e);
            
                LoadBoundCombo();

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Rebuilds the three bound choices and selects the node's current Bound, falling back to
        /// index 0 (BoundMin) when that Bound is empty or not in the list. For example, a node
        /// whose Bound is BoundFix gets index 2.
        /// </summary>
        private void LoadBoundCombo()
        {
            comboBoxBound.Items.Clear();

            comboBoxBound.Items.Add(Utilities.BoundMin);
            comboBoxBound.Items.Add(Utilities.BoundMax);
            comboBoxBound.Items.Add(Utilities.BoundFix);

            ScenarioNodeEvaluation node = (ScenarioNodeEvaluation)m_tempNode;
            int index = 0;
            if (!String.IsNullOrEmpty(node.Bound) && comboBoxBound.Items.Contains(node.Bound))
            {
                index = comboBoxBound.Items.IndexOf(node.Bound);
            }

            // After Items.Clear the selection is -1, so setting the index raises
            // SelectedIndexChanged once the handler is attached. An empty Bound is then written
            // back to the node as BoundMin.
            comboBoxBound.SelectedIndex = index;

        }

        /// <summary>
        /// Writes to m_tempNode, not the parent node, so the choice reaches the parent only through
        /// ApplyChanges.
        /// </summary>
        private void comboBoxBound_SelectedIndexChanged(object sender, EventArgs e)
        {
            ScenarioNodeEvaluation node = (ScenarioNodeEvaluation)m_tempNode;

            node.Bound = ((ComboBox)sender).Text;
        }

        /// <summary>
        /// Writes the chosen bound into the displayData rows reached through DefaultView whose
        /// Activate value is true. For example, with three such rows applyCount ends at 3 and all
        /// three get the new bound. With none, a localized "no rows selected" message is shown.
        /// </summary>
        private void buttonApplyValues_Click(object sender, System.EventArgs e)
        {
            try
            {

                String newBound = comboBoxBound.Text;
                String colName = "Bound";

                int applyCount = 0;
                foreach (DataRowView rowView in displayData.DefaultView)
                {
                    // The cast requires a Boolean in Activate. A DBNull value throws an exception,
                    // and the catch below shows its message.
                    if ((Boolean)rowView.Row["Activate"])
                    {
                        applyCount++;
                        rowView.Row[colName] = newBound;
                    }
                }
                if (applyCount == 0)
                {
                    MessageBox.Show(rm.GetString("NoRowsSelected"));
                }

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }


        #endregion

        #region Apply Changes

        /// <summary>
        /// With no item selected, the parent's Bound is set to an empty string.
        /// </summary>
        protected override void ApplyChanges()
        {
            base.ApplyChanges();

            ((ScenarioNodeEvaluation)this.m_ParentNode).Bound = comboBoxBound.SelectedItem == null ? "" : comboBoxBound.SelectedItem.ToString();
        }

        #endregion

        #region Boilerplate

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are disposed only on an explicit Dispose, not when the finalizer runs;
            // the base class then releases its own resources.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #endregion

        /// <summary>
        /// Applies the form's resource values between BeginInit/EndInit on the grid and
        /// SuspendLayout/ResumeLayout on the form and the display-values group box.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormScenarioEditEvaluation));
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
            this.groupBoxDisplayValues.SuspendLayout();
            this.SuspendLayout();
            // 
            // FormScenarioEditEvaluation
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "FormScenarioEditEvaluation";
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
            this.groupBoxDisplayValues.ResumeLayout(false);
            this.groupBoxDisplayValues.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
