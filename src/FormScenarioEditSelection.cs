/*
 * A scenario edit form for Selection nodes whose table is BUY or SELL. At layout time it adds a
 * group of Min, Max and Value boxes with two buttons. Apply Values writes the box numbers into the
 * checked grid rows, and ApplyChanges copies the raw box text onto the parent node. Alternate-tag
 * rows are built in the node's newAltTagsTable, either one at a time through a dialog or in bulk
 * by CreateAltTags for BUY. AddNewAltTags then copies them into originalData, and AddAltQualities
 * fills their quality columns from a matching row. Most of the state used here (m_tempNode,
 * m_ParentNode, originalData, displayData, alttagData, qualList, firstTime) is inherited from
 * FormScenarioEdit.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Resources;

namespace Belnelia.SupplyChain.PIMS.PimsSET{
    /// <summary>
    /// Overrides the base form's hooks for layout, columns, table choice, applying changes and
    /// alternate tags, and adds its own controls for the data values.
    /// </summary>
    public class FormScenarioEditSelection:FormScenarioEdit
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// (Display Tab) Describes the actual cost or price to be placed into the
        /// model; this is the value to apply regardless of the units cost / price
        /// (yes or no). For Selection nodes, tables BUY or SELL, field TAG. Top
        /// part of screen that contains the Min, Max and Value information.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxDataValues;
        private System.Windows.Forms.Label labelMin;
        private System.Windows.Forms.Label labelMax;
        private System.Windows.Forms.Label labelValue;
        private System.Windows.Forms.TextBox textBoxMin;
        private System.Windows.Forms.TextBox textBoxMax;
        private System.Windows.Forms.TextBox textBoxValue;
        private System.Windows.Forms.Button buttonApplyValues;
        private System.Windows.Forms.Button buttonCreateAltTag;
        /// <summary>
        /// Shared by every instance and rebuilt each time AddAdditionalControls runs; the click
        /// handlers use it, so they need that method to have run first.
        /// </summary>
        private static System.Resources.ResourceManager rm = null;

        #region Constructors and Inherited Methods

        // ------------------------------------------------------------------------
        // Constructors and Inherited Methods
        // ------------------------------------------------------------------------
        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="ParentNode">ScenarioNode from which FormScenarioNodeEditSelection has been opened.</param>
        public FormScenarioEditSelection(ScenarioNode ParentNode):base(ParentNode)
        {
            // ResourceManager lookups without an explicit culture use CurrentUICulture, so this
            // makes the Strings resources follow the thread's formatting culture.
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
        }
        /// <summary>
        /// Sets no culture and gives the base no parent node.
        /// </summary>
        public FormScenarioEditSelection()
        {
        }
        /// <summary>
        /// Moving the grid down by 4 pixels and cutting its height by the same amount keeps its
        /// bottom edge in place. The extra controls, and the static rm they need, are created here.
        /// </summary>
        protected override void InitializeLayout()
        {
            int shiftDist = 4;
            dataGrid1.Top += shiftDist;
            dataGrid1.Height -= shiftDist;
            this.Text = Strings.Selection;
            AddAdditionalControls();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormScenarioEditSelection));
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
            this.groupBoxDisplayValues.SuspendLayout();
            this.SuspendLayout();
            // 
            // FormScenarioEditSelection
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "FormScenarioEditSelection";
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
            this.groupBoxDisplayValues.ResumeLayout(false);
            this.groupBoxDisplayValues.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region Additional Controls and Functions
                        
        /// <summary>
        /// Enables Dataitems
        /// </summary>
        /// <param name="Enabled">True to Enable and False to Disable</param>
        protected override void EnableDataItems(bool Enabled)
        {
            // One chained assignment, so all five data-value controls are always enabled or
            // disabled together; they start disabled in AddAdditionalControls.
            textBoxMin.Enabled = textBoxMax.Enabled = textBoxValue.Enabled = buttonCreateAltTag.Enabled = buttonApplyValues.Enabled = Enabled;
        }
        
        /// <summary>
        /// Overridden to add Alt column
        /// </summary>
        protected override void AddOtherColumns()
        {
            // Alt holds the tag an alternate row was derived from; AddAltQualities treats a
            // non-null Alt as marking an alternate row, and tables cloned from originalData
            // inherit this column.
            DataColumn AltTagcolumn = new DataColumn("Alt", typeof(string));
            originalData.Columns.Add(AltTagcolumn);
            base.AddOtherColumns();
        }

        /// <summary>
        /// Left empty and does not call the base, so this form adds no other column styles.
        /// </summary>
        protected override void LoadOtherColumnStyles()
        {
        }
       
        protected override void PerformActivationAction(DataRow Row, int RowIndex, bool State)
        {
            base.PerformActivationAction(Row, RowIndex, State);
        }

        #endregion

        /// <summary>
        /// Constructs TextBoxes and labels for displaying DataValues
        /// </summary>
        private void AddAdditionalControls()
        {
            // A new ResourceManager replaces the static one on every call and serves every
            // GetString below.
            rm = new System.Resources.ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings",System.Reflection.Assembly.GetExecutingAssembly());
            this.groupBoxDataValues = new System.Windows.Forms.GroupBox();
            this.buttonCreateAltTag = new System.Windows.Forms.Button();
            this.buttonApplyValues = new System.Windows.Forms.Button();
            this.textBoxValue = new System.Windows.Forms.TextBox();
            this.textBoxMax = new System.Windows.Forms.TextBox();
            this.textBoxMin = new System.Windows.Forms.TextBox();
            this.labelValue = new System.Windows.Forms.Label();
            this.labelMax = new System.Windows.Forms.Label();
            this.labelMin = new System.Windows.Forms.Label();
            this.groupBoxDataValues.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxDataValues
            // 
            this.groupBoxDataValues.Controls.Add(this.buttonCreateAltTag);
            this.groupBoxDataValues.Controls.Add(this.buttonApplyValues);
            this.groupBoxDataValues.Controls.Add(this.textBoxValue);
            this.groupBoxDataValues.Controls.Add(this.textBoxMax);
            this.groupBoxDataValues.Controls.Add(this.textBoxMin);
            this.groupBoxDataValues.Controls.Add(this.labelValue);
            this.groupBoxDataValues.Controls.Add(this.labelMax);
            this.groupBoxDataValues.Controls.Add(this.labelMin);
            // The labels sit at y 32 and the boxes at y 48, in three 120-pixel columns at x 16,
            // 152 and 288, with both buttons stacked at x 416 inside this 560 by 80 group.
            this.groupBoxDataValues.Location = new System.Drawing.Point(8, 128);
            this.groupBoxDataValues.Name = "groupBoxDataValues";
            this.groupBoxDataValues.Size = new System.Drawing.Size(560, 80);
            this.groupBoxDataValues.TabIndex = 16;
            this.groupBoxDataValues.TabStop = false;
            this.groupBoxDataValues.Text = rm.GetString("DataValues");
            // 
            // buttonCreateAltTag
            // 
            this.buttonCreateAltTag.Enabled = false;
            this.buttonCreateAltTag.Location = new System.Drawing.Point(416, 16);
            this.buttonCreateAltTag.Name = "buttonCreateAltTag";
            this.buttonCreateAltTag.Size = new System.Drawing.Size(128, 23);
            this.buttonCreateAltTag.TabIndex = 7;
            this.buttonCreateAltTag.Text = rm.GetString("CreateAltTag");
            // Wiring is done here rather than in InitializeComponent, so the handlers exist only
            // once InitializeLayout has run.
            this.buttonCreateAltTag.Click += new System.EventHandler(this.buttonCreateAltTag_Click);
            // 
            // buttonApplyValues
            // 
            this.buttonApplyValues.Enabled = false;
            this.buttonApplyValues.Location = new System.Drawing.Point(416, 48);
            this.buttonApplyValues.Name = "buttonApplyValues";
            this.buttonApplyValues.Size = new System.Drawing.Size(128, 23);
            this.buttonApplyValues.TabIndex = 6;
            this.buttonApplyValues.Text = rm.GetString("ApplyValues");
            this.buttonApplyValues.Click += new System.EventHandler(this.buttonApplyValues_Click);
            // 
            // textBoxValue
            // 
            this.textBoxValue.Enabled = false;
            this.textBoxValue.Location = new System.Drawing.Point(288, 48);
            this.textBoxValue.Name = "textBoxValue";
            this.textBoxValue.Size = new System.Drawing.Size(120, 20);
            this.textBoxValue.TabIndex = 5;
            this.textBoxValue.Text = "";
            // 
            // textBoxMax
            // 
            this.textBoxMax.Enabled = false;
            this.textBoxMax.Location = new System.Drawing.Point(152, 48);
            this.textBoxMax.Name = "textBoxMax";
            this.textBoxMax.Size = new System.Drawing.Size(120, 20);
            this.textBoxMax.TabIndex = 4;
            this.textBoxMax.Text = "";
            // 
            // textBoxMin
            // 
            this.textBoxMin.Enabled = false;
            this.textBoxMin.Location = new System.Drawing.Point(16, 48);
            this.textBoxMin.Name = "textBoxMin";
            this.textBoxMin.Size = new System.Drawing.Size(120, 20);
            this.textBoxMin.TabIndex = 3;
            this.textBoxMin.Text = "";
            // 
            // labelValue
            // 
            this.labelValue.Location = new System.Drawing.Point(288, 32);
            this.labelValue.Name = "labelValue";
            this.labelValue.Size = new System.Drawing.Size(120, 16);
            this.labelValue.TabIndex = 2;
            this.labelValue.Text = rm.GetString("ValueWithColon");
            // 
            // labelMax
            // 
            this.labelMax.Location = new System.Drawing.Point(152, 32);
            this.labelMax.Name = "labelMax";
            this.labelMax.Size = new System.Drawing.Size(120, 16);
            this.labelMax.TabIndex = 1;
            this.labelMax.Text = rm.GetString("MaxWithColon");
            // 
            // labelMin
            // 
            this.labelMin.Location = new System.Drawing.Point(16, 32);
            this.labelMin.Name = "labelMin";
            this.labelMin.Size = new System.Drawing.Size(120, 16);
            this.labelMin.TabIndex = 0;
            this.labelMin.Text = rm.GetString("MinWithColon");
            // 
            // FormScenarioEditSelection
            // 
            this.Controls.Add(this.groupBoxDataValues);
            this.Name = "FormScenarioEditSelection";
            this.groupBoxDataValues.ResumeLayout(false);
            this.ResumeLayout(false);

        }
                
        /// <summary>
        /// Fills the table combo with the BUY and SELL tables
        /// </summary>
        protected override void LoadTableCombo()
        {
            // The list holds only BUY and SELL, in this order, so index 0 is BUY and 1 is SELL,
            // matching the checks below.
            comboBoxTable.Items.Clear();
            comboBoxTable.Items.Add("BUY");
            comboBoxTable.Items.Add("SELL");
            
            // Stays -1 when the node's table is neither BUY nor SELL, and then nothing is selected
            // and firstTime is left as it was.
            int index = -1;
            if(m_tempNode.PimsTable == "BUY")
            {
                index = 0;
            }
            else if(m_tempNode.PimsTable == "SELL")
            {
                index = 1;
            }

            if ( index >= 0 )
            {
                // Cleared before SelectedIndex is set, because setting it raises
                // SelectedIndexChanged and that handler then runs with the flag already false.
                firstTime = false;
                comboBoxTable.SelectedIndex = index;
            }
        }

        /// <summary>
        /// The Function performs actions when a table is selected
        /// </summary>
        protected override void comboBoxTable_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The base handling runs first; only the caption of the third box changes afterward,
            // matching the Cost or Price column that Apply Values writes.
            base.comboBoxTable_SelectedIndexChanged(sender,e);
            if(comboBoxTable.Text == "BUY")
            {
                labelValue.Text = "Cost:";
            }
            else if(comboBoxTable.Text == "SELL")
            {
                labelValue.Text = "Price:";
            }
            else
            {
                labelValue.Text = "Value:";
            }
        }

        /// <summary>
        /// Applies the values in the Min, Max and Value textboxes to all checked rows.
        /// </summary>
        private void buttonApplyValues_Click(object sender, System.EventArgs e)
        {
            try
            {
                string minText = textBoxMin.Text;
                string maxText = textBoxMax.Text;
                string valueText = textBoxValue.Text;
                // The target column comes from the node's table, not from the combo text; for
                // example, BUY writes to Cost and SELL writes to Price.
                string valueColumn = "Value";
                if(m_tempNode.PimsTable == "BUY")
                {
                    valueColumn = "Cost";
                }
                else if(m_tempNode.PimsTable == "SELL")
                {
                    valueColumn = "Price";
                }

                // The boxes are read before any row changes, so text that is not a number changes
                // no row.
                double min = minText != string.Empty ? Convert.ToDouble(minText) : 0;
                // An empty box gives 0 here, but that 0 is never written, because each write below
                // is guarded by the same empty check. So an empty box leaves that column
                // unchanged.
                double max = maxText != string.Empty ? Convert.ToDouble(maxText) : 0;
                double value = valueText != string.Empty ? Convert.ToDouble(valueText) : 0;

                int checkedRows = 0;
                // Walks the default view, so only rows that the view currently shows can change;
                // rows hidden by its filter are skipped even when checked.
                foreach (DataRowView rowView in displayData.DefaultView)
                {
                    // Activate is cast straight to bool. A null value throws, the catch below
                    // shows the message, and rows visited before that one keep their new values.
                    if (!(bool)rowView.Row["Activate"])
                    {
                        continue;
                    }
                    checkedRows++;
                    if (minText != string.Empty)
                    {
                        rowView.Row["Min"] = min;
                    }
                    if (maxText != string.Empty)
                    {
                        rowView.Row["Max"] = max;
                    }
                    if (valueText != string.Empty)
                    {
                        rowView.Row[valueColumn] = value;
                    }
                }

                // These values only reach the grid rows; the box text is stored on the node
                // separately by ApplyChanges.
                if (checkedRows == 0)
                {
                    System.Windows.Forms.MessageBox.Show(rm.GetString("NoRowsSelected"));
                }
            }
            catch ( Exception ex )
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The base changes are applied first. The parent's pending alternate-tag rows are then
        /// unchecked, and the box text is stored on the parent node as strings, without parsing.
        /// </summary>
        protected override void ApplyChanges() 
        {
            base.ApplyChanges();
            
            // Only Activate changes on these rows; they stay in the table.
            if (m_ParentNode.newAltTagsTable != null)
            {
                foreach (DataRow alttagRow in m_ParentNode.newAltTagsTable.Rows)
                {
                    alttagRow["Activate"] = false;
                }
            }

            ((ScenarioNodeSelection)m_ParentNode).Min = this.textBoxMin.Text;
            ((ScenarioNodeSelection)m_ParentNode).Max = this.textBoxMax.Text;
            ((ScenarioNodeSelection)m_ParentNode).CPValue = this.textBoxValue.Text;            
        }

        /// <summary>
        /// Builds one alternate-tag row from the grid's current row, using a name entered in
        /// FormCreateAltTag, then reloads the grid.
        /// </summary>
        private void buttonCreateAltTag_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (m_tempNode.PimsTable != "BUY" && m_tempNode.PimsTable != "SELL")
                {
                    System.Windows.Forms.MessageBox.Show(rm.GetString("OnlyValidForTablesBuyAndSell"));
                    return;
                }

                // Holds each distinct tag from the main and alternate data, compared by value
                // through Equals, so the dialog gets the full list of tags already in use.
                ArrayList tags = new ArrayList();
                foreach (System.Data.DataRow row in originalData.Rows)
                {
                    if (!tags.Contains (row["Tag"]))
                    {
                        tags.Add (row["Tag"]);
                    }
                }
                foreach (System.Data.DataRow row in alttagData.Rows)
                {
                    if (!tags.Contains (row["Tag"]))
                    {
                        tags.Add (row["Tag"]);
                    }
                }

                if(dataGrid1.CurrentRow == null)
                {
                    return;
                }

                // Maps the grid's current row index straight onto the default view, so this
                // assumes the grid shows rows in the same order as that view.
                DataRow oldRow = this.displayData.DefaultView[dataGrid1.CurrentRow.Index].Row;

                if(oldRow == null)
                {
                    return;
                }

                string oldTag = oldRow["Tag"].ToString();
                string oldText = oldRow["Text"].ToString();

                FormCreateAltTag dlg = new FormCreateAltTag (oldTag, oldText, tags);
                if (dlg.ShowDialog () != DialogResult.OK)
                {
                    return;
                }

                ScenarioNodeSelection currentNode = (ScenarioNodeSelection)m_tempNode;
                // newAltTagsTable must already exist here; a null table throws and the catch shows
                // the message. When it has no rows it is replaced by an empty copy of
                // originalData's schema.
                if (currentNode.newAltTagsTable.Rows.Count == 0)
                {
                    currentNode.newAltTagsTable = originalData.Clone();
                }
                DataRow newRow = currentNode.newAltTagsTable.NewRow();
                // Copies only columns that exist both in the new table and in displayData, since
                // oldRow comes from displayData.
                foreach (DataColumn col in currentNode.newAltTagsTable.Columns)
                {
                    if (displayData.Columns.Contains(col.ColumnName))
                    {
                        newRow[col.ColumnName] = oldRow[col.ColumnName];
                    }
                }
                if (currentNode.newAltTagsTable.Columns.Contains("Period"))
                {
                    newRow["Period"] = Utilities.PimsValueDefaultPeriod;
                }
                // The new row starts checked, takes the dialog's tag, keeps the source tag in Alt
                // and has zero limits, so its range must be set separately.
                newRow["Activate"] = true; 
                newRow["Tag"] = dlg.AltTag; 
                newRow["Alt"] = oldTag; 
                newRow["Min"] = 0; 
                newRow["Max"] = 0; 

                currentNode.newAltTagsTable.Rows.Add (newRow);
                // Accepting changes marks the row as unchanged, so it reads as a baseline row
                // rather than a pending addition.
                currentNode.newAltTagsTable.AcceptChanges ();
                
                firstTime = false;
                // firstTime is cleared before LoadData so the reload runs as a repeat load that
                // picks up the new row.
                LoadData ();
            }
            catch ( Exception ex )
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// For tables other than BUY this only ensures an empty table exists. For BUY it creates at
        /// most one alternate row per tag that appears in CrudeData and has a non-zero Min or Max.
        /// </summary>
        protected override void CreateAltTags (DataTable MainData, DataTable AltTagData, DataTable CrudeData)
        {
            if (m_tempNode.PimsTable != "BUY")
            {
                if (m_tempNode.newAltTagsTable == null)
                {
                    m_tempNode.newAltTagsTable = MainData.Clone();
                }
            }
            else
            {
                // Tags are compared as strings here, unlike the object comparison in
                // buttonCreateAltTag_Click.
                ArrayList tags = new ArrayList();
                foreach (System.Data.DataRow row in MainData.Rows)
                {
                    if (!tags.Contains(row["Tag"].ToString()))
                    {
                        tags.Add (row["Tag"].ToString());
                    }
                }
                foreach (System.Data.DataRow row in AltTagData.Rows)
                {
                    if (!tags.Contains(row["Tag"].ToString()))
                    {
                        tags.Add (row["Tag"].ToString());
                    }
                }

                // Tags found in CrudeData; only these get alternates.
                ArrayList purchased = new ArrayList();
                foreach (System.Data.DataRow row in CrudeData.Rows)
                {
                    if (!purchased.Contains(row["Tag"].ToString()))
                    {
                        purchased.Add (row["Tag"].ToString());
                    }
                }

                // Records each source tag that has been given an alternate, so a tag repeated
                // across several MainData rows yields only one.
                ArrayList doneTag = new ArrayList();
                if (m_tempNode.newAltTagsTable == null)
                {
                    m_tempNode.newAltTagsTable = MainData.Clone();
                }
                foreach (System.Data.DataRow row in MainData.Rows)
                {
                    string curtag = row["Tag"].ToString();
                    if (doneTag.Contains(curtag))
                    {
                        continue;
                    }
                    if (!purchased.Contains(curtag))
                    {
                        continue;
                    }
                    // A null or zero Min together with a null or zero Max means the tag has no
                    // limits, so no alternate is made for it.
                    if((row["Min"] == DBNull.Value || Convert.ToDouble(row["Min"]) == 0) 
                        && (row["Max"] == DBNull.Value || Convert.ToDouble(row["Max"]) == 0))
                    {
                        continue;
                    }

                    // add new row to this.newAltTagsTable

                    int insertPoint = SETSettings.Singleton.AltTagPosition;
                    // The position is clamped to the range 1 to tag length; for "ABC", 0 becomes 1
                    // and 5 becomes 3.
                    if (insertPoint > curtag.Length)
                    {
                        insertPoint = curtag.Length;
                    }
                    if (insertPoint <= 0)
                    {
                        insertPoint = 1;
                    }

                    // Replaces the character at position insertPoint (1-based) with
                    // AltTagCharacter. For "ABC" with position 2 and 'X' this gives "A"+"X"+"C" =
                    // "AXC"; with position 3 it gives "ABX". An empty tag makes the second
                    // Substring throw.
                    string newtag = curtag.Substring(0, insertPoint - 1) + SETSettings.Singleton.AltTagCharacter + curtag.Substring(insertPoint, curtag.Length - insertPoint);
                    // On a clash the replaced character is stepped forward, skipping characters
                    // that IsValidAltTagChar rejects. For example, if "AXC" is taken and 'Y' is
                    // valid, "AYC" is tried next. Each pass starts from the last character tried.
                    while (tags.Contains(newtag))
                    {
                        char currentChar = newtag.ToCharArray (insertPoint - 1, 1)[0];
                        currentChar++;
                        while (!Utilities.IsValidAltTagChar (currentChar.ToString()))
                        {
                            currentChar++;
                        }
                        newtag = curtag.Substring(0, insertPoint - 1) + currentChar.ToString() + curtag.Substring(insertPoint, curtag.Length - insertPoint);
                    }
                    
                    // Single quotes are doubled, as DataTable filter syntax requires inside a
                    // quoted literal. The check also covers rows left in the table by earlier
                    // calls, whose tags are not in the tags list.
                    DataRow[] testrows = m_tempNode.newAltTagsTable.Select ("Tag='" + newtag.Replace("'", "''") + "'");
                    if (testrows != null && testrows.Length == 0)
                    {
                        DataRow newrow = m_tempNode.newAltTagsTable.NewRow();
                        foreach (System.Data.DataColumn col in m_tempNode.newAltTagsTable.Columns)
                        {
                            // Every column of the alternate table is read from the MainData row,
                            // so MainData must have all of them; this holds when the table was
                            // cloned from MainData above.
                            newrow[col.ColumnName] = row[col.ColumnName];
                        }
                        newrow["Activate"] = true; 
                        newrow["Tag"] = newtag; 
                        newrow["Alt"] = curtag; 
                        newrow["Period"] = Utilities.PimsValueDefaultPeriod;
                        newrow["Min"] = 0; 
                        newrow["Max"] = 0; 

                        m_tempNode.newAltTagsTable.Rows.Add (newrow);
                        // Adding the new tag to tags keeps later rows in this loop from producing
                        // the same name.
                        tags.Add (newtag);
                        doneTag.Add (curtag);
                    }
                }
                // Accepting changes marks the generated rows as unchanged.
                m_tempNode.newAltTagsTable.AcceptChanges ();
            }
        }

        protected override void AddNewAltTags ()
        {
            // The base merge runs first; this override then moves this node's alternate rows into
            // originalData, only for BUY and SELL.
            base.AddNewAltTags ();

            if (m_tempNode.PimsTable != "BUY" && m_tempNode.PimsTable != "SELL")
            {
                return;
            }

            ScenarioNodeSelection currentNode = (ScenarioNodeSelection)m_tempNode;
            // With no pending table, an empty copy of originalData's schema is stored and nothing
            // is merged.
            if (currentNode.newAltTagsTable == null)
            {
                currentNode.newAltTagsTable = originalData.Clone();
                return;
            }

            //Add new AltTags to PIMS
            foreach (System.Data.DataRow row in currentNode.newAltTagsTable.Rows)
            {
                DataRow newrow = originalData.NewRow();
                // Every originalData column is read from the alternate row, so the alternate table
                // must contain all of them.
                foreach (System.Data.DataColumn col in originalData.Columns)
                {
                    newrow[col.ColumnName] = row[col.ColumnName];
                }
                if (m_tempNode.PimsTable == "BUY")
                {
                    // For BUY, the quality columns listed in qualList are copied from the first
                    // existing row that matches the filter GetFilter builds. The search runs
                    // before newrow is added, so only rows already present can match.
                    string filter = Utilities.GetFilter(m_tempNode.PimsTable, row, true);
                    DataRow[] oldrows = originalData.Select (filter);
                    if (oldrows.Length > 0)
                    {
                        foreach (System.Data.DataColumn col in originalData.Columns)
                        {
                            if (qualList.Contains (col.ColumnName))
                            {
                                newrow[col.ColumnName] = oldrows[0][col.ColumnName];
                            }
                        }
                    }
                }
                originalData.Rows.Add (newrow) ;
            }
            // Accepting changes marks the merged rows as unchanged, like the base rows.
            originalData.AcceptChanges ();
        }

        /// <summary>
        /// (Display Tab) Describes the actual cost or price to be placed into the
        /// model; this is the value to apply regardless of the units cost / price
        /// (yes or no). For Selection nodes, tables BUY or SELL, field TAG. This 
        /// function loads the values into the relevant text boxes.
        /// </summary>
        private void LoadDataValues()
        {
            // The boxes are filled from m_tempNode, while ApplyChanges writes them back to
            // m_ParentNode.
            ScenarioNodeSelection tempnode = (ScenarioNodeSelection)m_tempNode;
            textBoxMin.Text = tempnode.Min;
            textBoxMax.Text = tempnode.Max;
            textBoxValue.Text = tempnode.CPValue;                        
        }

        protected override void FinalInitialization()
        {
            // The boxes are filled before the base finishes initializing.
            LoadDataValues();
            base.FinalInitialization();
        }

        /// <summary>
        /// After the base work, and only for BUY, each row with a non-null Alt takes its qualList
        /// columns from the first row matching GetFilter's filter in the same table.
        /// </summary>
        protected override void AddAltQualities (DataTable AllData)
        {
            base.AddAltQualities(AllData);
            if (m_tempNode.PimsTable != "BUY")
            {
                return;
            }
            foreach (DataRow row in AllData.Rows)
            {
                if (row["Alt"] != DBNull.Value)
                {
                    string filter = Utilities.GetFilter(m_tempNode.PimsTable, row, true);
                    DataRow[] oldrows = AllData.Select (filter);
                    if (oldrows.Length > 0)
                    {
                        // The loop goes over originalData's columns but writes into AllData rows,
                        // so every listed quality column must also exist in AllData.
                        foreach (System.Data.DataColumn col in originalData.Columns)
                        {
                            if (qualList.Contains (col.ColumnName))
                            {
                                row[col.ColumnName] = oldrows[0][col.ColumnName];
                            }
                        }
                    }
                }
            }
            // Accepting changes marks the copied qualities as unchanged.
            AllData.AcceptChanges ();
        }
    }
}
