/*
 * Extends the scenario editor so that selected grid rows can be given parametric ranges: a start,
 * an end, a step size and a number of cases for one parameter column. The user picks the parameter
 * and a type (absolute, percent or delta) and enters start, step size and cases. Apply Values
 * writes computed Start/End/Size/Cases into every activated row. Moving the grid's current cell
 * runs ApplySteps, which fills only the cells that are still empty. Edits go to the working node
 * m_tempNode while the form is open, and ApplyChanges copies the final settings to m_ParentNode.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using System.Diagnostics;
using System.Data;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	/// <summary>
	/// Parametric variant of FormScenarioEdit; it relies on the base for the grid, the data tables
	/// (originalData, displayData, periodData), the working and parent nodes, and the arc type.
	/// </summary>
	public class FormScenarioEditParametric: FormScenarioEdit
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Static, so it is shared by every instance of this form and replaced each time
		/// AddAdditionalControls runs.
		/// </summary>
		private static ResourceManager rm;
		private System.Windows.Forms.Button buttonApplyValues;
		private System.Windows.Forms.GroupBox groupBoxParametricValues;
		private System.Windows.Forms.TextBox textBoxEnd;
		private System.Windows.Forms.TextBox textBoxStart;
		private System.Windows.Forms.Label labelEnd;
		private System.Windows.Forms.Label labelStart;
		private System.Windows.Forms.Label labelParameter;
		private System.Windows.Forms.ComboBox comboBoxParameter;
		private System.Windows.Forms.Label labelStepSize;
		private System.Windows.Forms.TextBox textBoxStepSize;
		private System.Windows.Forms.Label labelSteps;
		private System.Windows.Forms.TextBox textBoxSteps;
		private System.Windows.Forms.Label labelType;
		private System.Windows.Forms.ComboBox comboBoxType;

		public FormScenarioEditParametric(ScenarioNode ParentNode):base(ParentNode)
		{
      // ResourceManager.GetString uses the UI culture, so matching it to the formatting culture
      // makes the labels load from the same culture's resources; this changes the whole thread,
      // not just this form.
      System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
		}

		/// <summary>
		/// Required for VS designer. Do not use.
		/// </summary>
		public FormScenarioEditParametric():base()
		{
		}

		protected override void InitializeLayout()
		{
			this.Text = Strings.Parametric;
			AddAdditionalControls();
		}
		/// <summary>
		/// Adds controls specific to this dialog
		/// </summary>
		private void AddAdditionalControls()
		{
			// Created before any label text is set, because every caption in the group box below
			// comes from rm.GetString.
			rm = new ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", Assembly.GetExecutingAssembly());

			this.groupBoxParametricValues = new System.Windows.Forms.GroupBox();
			this.comboBoxType = new System.Windows.Forms.ComboBox();
			this.labelType = new System.Windows.Forms.Label();
			this.textBoxSteps = new System.Windows.Forms.TextBox();
			this.labelSteps = new System.Windows.Forms.Label();
			this.textBoxStepSize = new System.Windows.Forms.TextBox();
			this.labelStepSize = new System.Windows.Forms.Label();
			this.comboBoxParameter = new System.Windows.Forms.ComboBox();
			this.buttonApplyValues = new System.Windows.Forms.Button();
			this.textBoxEnd = new System.Windows.Forms.TextBox();
			this.textBoxStart = new System.Windows.Forms.TextBox();
			this.labelEnd = new System.Windows.Forms.Label();
			this.labelStart = new System.Windows.Forms.Label();
			this.labelParameter = new System.Windows.Forms.Label();
			// Layout is suspended here and resumed at the end of the method, so the many property
			// sets below do not each trigger a relayout.
			this.groupBoxParametricValues.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxParametricValues
			// 
			this.groupBoxParametricValues.Controls.Add(this.comboBoxType);
			this.groupBoxParametricValues.Controls.Add(this.labelType);
			this.groupBoxParametricValues.Controls.Add(this.textBoxSteps);
			this.groupBoxParametricValues.Controls.Add(this.labelSteps);
			this.groupBoxParametricValues.Controls.Add(this.textBoxStepSize);
			this.groupBoxParametricValues.Controls.Add(this.labelStepSize);
			this.groupBoxParametricValues.Controls.Add(this.comboBoxParameter);
			this.groupBoxParametricValues.Controls.Add(this.buttonApplyValues);
			this.groupBoxParametricValues.Controls.Add(this.textBoxEnd);
			this.groupBoxParametricValues.Controls.Add(this.textBoxStart);
			this.groupBoxParametricValues.Controls.Add(this.labelEnd);
			this.groupBoxParametricValues.Controls.Add(this.labelStart);
			this.groupBoxParametricValues.Controls.Add(this.labelParameter);
			// The group box holds two rows, with labels at y=24 and inputs at y=40, ordered left
			// to right: parameter (x=16), type (112), start (208), end (272), step size (336),
			// cases (400), then the Apply button (464).
			this.groupBoxParametricValues.Location = new System.Drawing.Point(8, 128);
			this.groupBoxParametricValues.Name = "groupBoxParametricValues";
			this.groupBoxParametricValues.Size = new System.Drawing.Size(560, 72);
			this.groupBoxParametricValues.TabIndex = 10;
			this.groupBoxParametricValues.TabStop = false;
			this.groupBoxParametricValues.Text = rm.GetString("ParametricValues");
			// 
			// comboBoxType
			// 
			this.comboBoxType.Location = new System.Drawing.Point(112, 40);
			this.comboBoxType.Name = "comboBoxType";
			this.comboBoxType.Size = new System.Drawing.Size(88, 21);
			this.comboBoxType.TabIndex = 13;
			// DropDownList rules out free typing, so Text is always a listed item or empty, which
			// the string comparisons against the Utilities constants depend on.
			this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.comboBoxType_SelectedIndexChanged);
			// 
			// labelType
			// 
			this.labelType.Location = new System.Drawing.Point(112, 24);
			this.labelType.Name = "labelType";
			this.labelType.Size = new System.Drawing.Size(64, 16);
			this.labelType.TabIndex = 12;
			this.labelType.Text = rm.GetString("TypeWithColon");
			// 
			// textBoxSteps
			// 
			this.textBoxSteps.Enabled = false;
			this.textBoxSteps.Location = new System.Drawing.Point(400, 40);
			this.textBoxSteps.Name = "textBoxSteps";
			this.textBoxSteps.Size = new System.Drawing.Size(56, 20);
			this.textBoxSteps.TabIndex = 21;
			this.textBoxSteps.Text = "";
			// 
			// labelSteps
			// 
			this.labelSteps.Location = new System.Drawing.Point(400, 24);
			this.labelSteps.Name = "labelSteps";
			this.labelSteps.Size = new System.Drawing.Size(56, 16);
			this.labelSteps.TabIndex = 20;
			this.labelSteps.Text = rm.GetString("CasesWithColon");
			// 
			// textBoxStepSize
			// 
			this.textBoxStepSize.Enabled = false;
			this.textBoxStepSize.Location = new System.Drawing.Point(336, 40);
			this.textBoxStepSize.Name = "textBoxStepSize";
			this.textBoxStepSize.Size = new System.Drawing.Size(56, 20);
			this.textBoxStepSize.TabIndex = 19;
			this.textBoxStepSize.Text = "";
			// 
			// labelStepSize
			// 
			this.labelStepSize.Location = new System.Drawing.Point(336, 24);
			this.labelStepSize.Name = "labelStepSize";
			this.labelStepSize.Size = new System.Drawing.Size(56, 16);
			this.labelStepSize.TabIndex = 18;
			this.labelStepSize.Text = rm.GetString("StepSizeWithColon");
			// 
			// comboBoxParameter
			// 
			this.comboBoxParameter.Enabled = false;
			this.comboBoxParameter.Location = new System.Drawing.Point(16, 40);
			this.comboBoxParameter.Name = "comboBoxParameter";
			this.comboBoxParameter.Size = new System.Drawing.Size(88, 21);
			this.comboBoxParameter.TabIndex = 11;
			this.comboBoxParameter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxParameter.SelectedIndexChanged += new System.EventHandler(this.comboBoxParameter_SelectedIndexChanged);
			// 
			// buttonApplyValues
			// 
			this.buttonApplyValues.Enabled = false;
			this.buttonApplyValues.Location = new System.Drawing.Point(464, 40);
			this.buttonApplyValues.Name = "buttonApplyValues";
			this.buttonApplyValues.Size = new System.Drawing.Size(80, 23);
			this.buttonApplyValues.TabIndex = 22;
			this.buttonApplyValues.Text = rm.GetString("ApplyValues");
			this.buttonApplyValues.Click += new System.EventHandler(this.buttonApplyValues_Click);
			// 
			// textBoxEnd
			// 
			this.textBoxEnd.Enabled = false;
			this.textBoxEnd.Location = new System.Drawing.Point(272, 40);
			this.textBoxEnd.Name = "textBoxEnd";
			this.textBoxEnd.Size = new System.Drawing.Size(56, 20);
			this.textBoxEnd.TabIndex = 17;
			this.textBoxEnd.Text = "";
			// 
			// textBoxStart
			// 
			this.textBoxStart.Enabled = false;
			this.textBoxStart.Location = new System.Drawing.Point(208, 40);
			this.textBoxStart.Name = "textBoxStart";
			this.textBoxStart.Size = new System.Drawing.Size(56, 20);
			this.textBoxStart.TabIndex = 15;
			this.textBoxStart.Text = "";
			// 
			// labelEnd
			// 
			this.labelEnd.Location = new System.Drawing.Point(272, 24);
			this.labelEnd.Name = "labelEnd";
			this.labelEnd.Size = new System.Drawing.Size(56, 16);
			this.labelEnd.TabIndex = 16;
			this.labelEnd.Text = rm.GetString("EndWithColon");
			// 
			// labelStart
			// 
			this.labelStart.Location = new System.Drawing.Point(208, 24);
			this.labelStart.Name = "labelStart";
			this.labelStart.Size = new System.Drawing.Size(56, 16);
			this.labelStart.TabIndex = 14;
			this.labelStart.Text = rm.GetString("StartWithColon");
			// 
			// labelParameter
			// 
			this.labelParameter.Location = new System.Drawing.Point(16, 24);
			this.labelParameter.Name = "labelParameter";
			this.labelParameter.Size = new System.Drawing.Size(88, 16);
			this.labelParameter.TabIndex = 10;
			this.labelParameter.Text = rm.GetString("ParameterWithColon");
			// 
			// FormScenarioEditParametric
			// 
			this.Controls.Add(this.groupBoxParametricValues);
			this.Name = "FormScenarioEditParametric";
			this.groupBoxParametricValues.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Runs the base setup first, then hooks the grid's cell-change event and fills the text
		/// boxes from the working node.
		/// </summary>
		protected override void FinalInitialization()
		{
			base.FinalInitialization ();
			// Each move of the current cell recomputes steps through ApplyValuesFromGridChange.
			this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
			LoadDataValues();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormScenarioEditParametric));
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.groupBoxDisplayValues.SuspendLayout();
			this.SuspendLayout();
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Name = "FormScenarioEditParametric";
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.groupBoxDisplayValues.ResumeLayout(false);
			this.groupBoxDisplayValues.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		///  applies changes when combo box selected index changes.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void comboBoxTable_SelectedIndexChanged(object sender, EventArgs e) 
		{
			// The combos are rebuilt after the base handler has run because both read m_tempNode;
			// any exception is shown in a message box instead of propagating.
			try 
			{
				base.comboBoxTable_SelectedIndexChanged(sender,e);
				LoadParameterCombo();
				LoadTypeCombo();
			}
			catch (Exception exc) 
			{
				MessageBox.Show(exc.Message);
			}
		}
		/// <summary>
		///  loads parameter combo.
		/// </summary>
		private void LoadParameterCombo() 
		{
			// The choices depend on the PIMS table: BUY gives Min/Max/Fix/Cost, SELL gives
			// Min/Max/Fix/Price, BLNPROP gives Value, BLNSPEC gives Min/Max, and CAPS and PROCLIM
			// give Min/Max/Fix.
			comboBoxParameter.Items.Clear();
			if (m_tempNode.PimsTable == "BUY") 
			{
				comboBoxParameter.Items.Add(Utilities.ParametricParameterMin);
				comboBoxParameter.Items.Add(Utilities.ParametricParameterMax);
				comboBoxParameter.Items.Add(Utilities.ParametricParameterFix);
				comboBoxParameter.Items.Add(Utilities.ParametricParameterCost);
			}
			else if (m_tempNode.PimsTable == "SELL") 
			{
				comboBoxParameter.Items.Add(Utilities.ParametricParameterMin);
				comboBoxParameter.Items.Add(Utilities.ParametricParameterMax);
				comboBoxParameter.Items.Add(Utilities.ParametricParameterFix);
				comboBoxParameter.Items.Add(Utilities.ParametricParameterPrice);
			}
			else if (m_tempNode.PimsTable == "BLNPROP") 
			{
				comboBoxParameter.Items.Add(Utilities.ParametricParameterValue);
			}
			else if (m_tempNode.PimsTable == "BLNSPEC") 
			{
				comboBoxParameter.Items.Add(Utilities.ParametricParameterMin);
				comboBoxParameter.Items.Add(Utilities.ParametricParameterMax);
			}
			else if (m_tempNode.PimsTable == "CAPS") 
			{
				comboBoxParameter.Items.Add(Utilities.ParametricParameterMin);
				comboBoxParameter.Items.Add(Utilities.ParametricParameterMax);
				comboBoxParameter.Items.Add(Utilities.ParametricParameterFix);
			}
			else if(m_tempNode.PimsTable == "PROCLIM")
			{
				comboBoxParameter.Items.Add(Utilities.ParametricParameterMin);
				comboBoxParameter.Items.Add(Utilities.ParametricParameterMax);
				comboBoxParameter.Items.Add(Utilities.ParametricParameterFix);
			}
			// Restores the node's saved parameter when it is in the new list, otherwise selects
			// the first item. After Clear the index is -1, so setting it fires
			// comboBoxParameter_SelectedIndexChanged; falling back to 0 therefore overwrites an
			// unmatched saved Parameter with the first item.
			ScenarioNodeParametric node = (ScenarioNodeParametric)m_tempNode;
			int i = 0;
			if (node.Parameter != null && comboBoxParameter.Items.Contains(node.Parameter)) 
			{
				i = comboBoxParameter.Items.IndexOf(node.Parameter);
			}
			comboBoxParameter.SelectedIndex = i;
		}
		/// <summary>
		///  loads type combo.
		/// </summary>
		private void LoadTypeCombo() 
		{
			// The type list is the same for every table; setting SelectedIndex fires
			// comboBoxType_SelectedIndexChanged, which stores the type and shows or hides the
			// Factor column.
			comboBoxType.Items.Clear();
			comboBoxType.Items.Add(Utilities.ParametricTypeAbsolute);
			comboBoxType.Items.Add(Utilities.ParametricTypePercent);
			comboBoxType.Items.Add(Utilities.ParametricTypeDelta);
			ScenarioNodeParametric node = (ScenarioNodeParametric)m_tempNode;
			int i = 0;
			if (node.Type != null && comboBoxType.Items.Contains(node.Type)) 
			{
				i = comboBoxType.Items.IndexOf(node.Type);
			}
			comboBoxType.SelectedIndex = i;
		}
		/// <summary>
		///  loads data values.
		/// </summary>
		private void LoadDataValues() 
		{
			// Start, step size and cases come from the node; End is not stored but derived from
			// the three boxes just filled.
			ScenarioNodeParametric node = (ScenarioNodeParametric)m_tempNode;
			textBoxStart.Text = node.StartValue.ToString();
			textBoxStepSize.Text = node.StepSize.ToString();
			textBoxSteps.Text = node.Steps.ToString();
			textBoxEnd.Text = CalculateEndValue().ToString();
		}
		/// <summary>
		///  enable/disable Data items
		/// </summary>
		/// <param name="Enabled"></param>
		protected override void EnableDataItems(bool Enabled) 
		{
			// Parameter, type, start, step size and the Apply button are all switched on.
			textBoxStepSize.Enabled = buttonApplyValues.Enabled = comboBoxParameter.Enabled = comboBoxType.Enabled = textBoxStart.Enabled = true;
			// The cases box stays locked for a ParametricLink arc and is editable for any other
			// arc type.
			if (arcType == ScenarioArcType.ParametricLink) 
			{
				textBoxSteps.Enabled = false;
			}
			else
			{
				textBoxSteps.Enabled = true;
			}
		}		
		/// <summary>
		///  calculates End value.
		/// </summary>
		/// <returns></returns>
		private double CalculateEndValue() 
		{
			// The boxes are parsed with the current culture; empty or non-numeric text throws
			// FormatException. Only Absolute has a single end value, for example start 10, size 5,
			// cases 4 gives 10 + 5*3 = 25; for Percent and Delta the end depends on each row's
			// base value, so 0 is returned.
			double start = Convert.ToDouble(textBoxStart.Text);
			double end = 0;
			double size = Convert.ToDouble(textBoxStepSize.Text);
			int cases = Convert.ToInt32(textBoxSteps.Text);
			if (comboBoxType.Text == Utilities.ParametricTypeAbsolute) 
			{
				end = start + size * (cases - 1);
			}
			return end;
		}
		private void comboBoxType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try 
			{
				((ScenarioNodeParametric)m_tempNode).Type = ((ComboBox)sender).Text;
				// Finds the index of the column headed "Factor"; if there is none, i ends equal to
				// Columns.Count. Visibility below is looked up by the column name instead.
				int i;
				for (i = 0;i < dataGrid1.Columns.Count;i++) 
				{
					DataGridViewColumn column = dataGrid1.Columns[i];
					if (column.HeaderText == "Factor") 
					{
						break;
					}
				}
				// The per-row Factor column matters only in Delta mode, where it scales the start
				// and step, so it is shown for Delta and hidden otherwise.
				if (((ComboBox)sender).Text == Utilities.ParametricTypeDelta) 
				{
					if(dataGrid1.Columns.Contains("Factor"))
					{
						dataGrid1.Columns["Factor"].Visible = true;
					}
					AutoSizeCol(i);
				}
				else 
				{
					if(dataGrid1.Columns.Contains("Factor"))
					{
						dataGrid1.Columns["Factor"].Visible = false;
					}
				}
			}
			catch (Exception exc) 
			{
				MessageBox.Show(exc.Message);
			}
		}
		/// <summary>
		///  adds other Columns..
		/// </summary>
		protected override void AddOtherColumns() 
		{
			// Each column is added only when missing, because DataColumnCollection.Add throws on a
			// duplicate name and this may run more than once. Factor defaults to 1 so a new row's
			// delta is unscaled, and the *Modified flags default to false. Start, Size and Cases
			// have no default, so they stay DBNull until filled, which is how ApplySteps tells an
			// unset cell.
			DataColumn colFactor = new DataColumn("Factor", typeof(double));
			colFactor.DefaultValue = 1d;
			if(!originalData.Columns.Contains("Factor"))
			{
				originalData.Columns.Add(colFactor);
			}
			DataColumn colStart = new DataColumn("Start", typeof(double));
			if(!originalData.Columns.Contains("Start"))
			{
				originalData.Columns.Add(colStart);
			}
			DataColumn colEnd = new DataColumn("End", typeof(double));
			if(!originalData.Columns.Contains("End"))
			{
				originalData.Columns.Add(colEnd);
			}
			DataColumn colSize = new DataColumn("Size", typeof(double));
			if(!originalData.Columns.Contains("Size"))
			{
				originalData.Columns.Add(colSize);
			}
			DataColumn colCases = new DataColumn("Cases", typeof(int));
			if(!originalData.Columns.Contains("Cases"))
			{
				originalData.Columns.Add(colCases);
			}
			DataColumn colAlt = new DataColumn("Alt", typeof(string));
			if(!originalData.Columns.Contains("Alt"))
			{
				originalData.Columns.Add(colAlt);
			}
			DataColumn colFactorModified = new DataColumn("FactorModified", typeof(bool));
			colFactorModified.DefaultValue = false;
			if(!originalData.Columns.Contains("FactorModified"))
			{
				originalData.Columns.Add(colFactorModified);
			}
			DataColumn colStartModified = new DataColumn("StartModified", typeof(bool));
			colStartModified.DefaultValue = false;
			if(!originalData.Columns.Contains("StartModified"))
			{
				originalData.Columns.Add(colStartModified);
			}
			DataColumn colEndModified = new DataColumn("EndModified", typeof(bool));
			colEndModified.DefaultValue = false;
			if(!originalData.Columns.Contains("EndModified"))
			{
				originalData.Columns.Add(colEndModified);
			}
			DataColumn colSizeModified = new DataColumn("SizeModified", typeof(bool));
			colSizeModified.DefaultValue = false;
			if(!originalData.Columns.Contains("SizeModified"))
			{
				originalData.Columns.Add(colSizeModified);
			}
			DataColumn colCasesModified = new DataColumn("CasesModified", typeof(bool));
			colCasesModified.DefaultValue = false;
			if(!originalData.Columns.Contains("CasesModified"))
			{
				originalData.Columns.Add(colCasesModified);
			}
			DataColumn colAltModified = new DataColumn("AltModified", typeof(bool));
			colAltModified.DefaultValue = false;
			if(!originalData.Columns.Contains("AltModified"))
			{
				originalData.Columns.Add(colAltModified);
			}
		}
		/// <summary>
		///  adds new Alt tags.
		/// </summary>
		protected override void AddNewAltTags() 
		{
			// Only BUY and SELL nodes get a newAltTagsTable. DataTable.Clone copies the schema of
			// originalData without its rows, and the table is created once and kept afterwards.
			base.AddNewAltTags();
			if (m_tempNode.PimsTable != "BUY" && m_tempNode.PimsTable != "SELL") 
			{
				return;
			}
			ScenarioNodeParametric mNode = (ScenarioNodeParametric)m_tempNode;
			if(mNode.newAltTagsTable == null)
			{
				mNode.newAltTagsTable = originalData.Clone();
			}
		}
		protected override void LoadMainColumnStyles() 
		{
			// Columns are rebuilt by hand with auto-generation off, so the grid shows only the
			// columns listed here, in this order.
			this.dataGrid1.Columns.Clear();
			this.dataGrid1.AutoGenerateColumns = false;
			try 
			{
				// load columns that are always there
				this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Check, "Activate", false));

				// The Period column is added only when more than one period exists.
				if (periodData.Rows.Count > 1) 
				{
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Period", true));
				}

				this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Tag", true));
				this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Text", true));
				
				if (m_tempNode.PimsTable == "BUY") 
				{
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Group", true));
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Min", true));
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Max", true));
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Cost", true));
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Check, "Disable", true));
				}
				else if (m_tempNode.PimsTable == "SELL") 
				{
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Group", true));
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Min", true));
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Max", true));
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Price", true));
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Check, "Disable", true));
				}
				else if (m_tempNode.PimsTable == "CAPS") 
				{
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Min", true));
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Max", true));
				}
				else if(m_tempNode.PimsTable == "PROCLIM")
				{
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Min", true));
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Max", true));
				}
				else if (m_tempNode.PimsTable == "BLNPROP") 
				{
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Group", true));
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Quality", true));
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Value", true));
				}
				else if (m_tempNode.PimsTable == "BLNSPEC") 
				{
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Group", true));
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Quality", true));
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Min", true));
					this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Max", true));
				}
				// Must follow the table-specific columns: for BUY, LoadOtherColumnStyles looks up
				// Min, Max and Cost by name to make them read-only, and they have to exist
				// already.
				LoadOtherColumnStyles();
				if (m_tempNode.PimsTable == "BUY") 
				{
					LoadQualityTableStyles();
				}
			}
			catch (Exception exc) 
			{
				// On failure the message is shown and the grid keeps whatever columns were added
				// before the exception.
				MessageBox.Show(exc.Message);
			}				
		}
		protected override void LoadOtherColumnStyles() 
		{			
			// The parametric columns follow the table's own columns; Factor's visibility is later
			// switched by the type combo.
			this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Factor", false));
			this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Start", false));
			this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "End", true));
			this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Size", false));
			this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Cases", false));
			if (m_tempNode.PimsTable == "BUY") 
			{
				// BUY's source values are locked so the parametric range is edited only through
				// the Start/Size/Cases columns.
				this.dataGrid1.Columns["Min"].ReadOnly = true;
				this.dataGrid1.Columns["Max"].ReadOnly = true;
				this.dataGrid1.Columns["Cost"].ReadOnly = true;
			}		
			// Activity and MarginalValue are shown only for CAPS, BUY, SELL and PROCLIM.
			if (m_tempNode.PimsTable == "CAPS" || m_tempNode.PimsTable == "BUY" || m_tempNode.PimsTable == "SELL" || m_tempNode.PimsTable=="PROCLIM") 
			{
				this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "Activity", true));
				this.dataGrid1.Columns.Add(Utilities.GetColStyle(Utilities.ColStyleType.Text, "MarginalValue", true));
			}
		}
		/// <summary>
		/// Only forwards to the base; activation adds no parametric handling here.
		/// </summary>
		protected override void PerformActivationAction(DataRow Row,  int RowIndex, bool State) 
		{
			base.PerformActivationAction(Row, RowIndex, State);
		}
		/// <summary>
		///  applies values performs calculations. so that initial value of 
		///  start end and size is  not less than min and not more than max.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonApplyValues_Click(object sender, System.EventArgs e)
		{
			try 
			{
				// All three boxes are parsed before the loop, so a parse error reaches the catch
				// before any row is changed.
				double start = Convert.ToDouble(textBoxStart.Text);

				double end = 0;
				double size = Convert.ToDouble(textBoxStepSize.Text);
				int cases  = Convert.ToInt32(textBoxSteps.Text);
				// Walks the default view of displayData and touches only rows whose Activate is
				// true. Unlike ApplySteps, it overwrites existing Start/End/Size/Cases.
				foreach (DataRowView drv in displayData.DefaultView) 
				{
					if (drv.Row["Activate"] != System.DBNull.Value && (bool)drv.Row["Activate"]) 
					{
						if (comboBoxType.Text == Utilities.ParametricTypeAbsolute) 
						{
							// Absolute uses the entered numbers directly; for example, start 100,
							// size 10, cases 5 gives end 100 + 10*4 = 140.
							end = start + size * (cases - 1);
							drv.Row["Start"] = start;
							drv.Row["End"] = end;
							drv.Row["Size"] = size;
							drv.Row["Cases"] = cases;
						}
						else if (comboBoxType.Text == Utilities.ParametricTypePercent) 
						{
							// The row's base value is read from the column named by the chosen
							// parameter, and Fix reads the column named by ParametricParameterMax.
							// A DBNull base counts as 0, and the (double) cast requires that
							// column to hold a double.
							string parameter = comboBoxParameter.Text;
							if (comboBoxParameter.Text == Utilities.ParametricParameterFix) 
							{
								parameter = Utilities.ParametricParameterMax;
							}
							double max = 0;
							if (drv.Row[parameter] != System.DBNull.Value)
							{
								max = (double)(drv.Row[parameter]);
							}

							// In Percent mode start and size are fractions of the base. For
							// example, base 200, start 0.9, size 0.05 and cases 5 give start 180,
							// size 10 and end 180 + 10*4 = 220.
							double actual_start = max * start;
							double actual_size = max * size;
							double actual_end = actual_start + actual_size * (cases - 1);

							drv.Row["Start"] = actual_start;
							drv.Row["End"] = actual_end;
							drv.Row["Size"] = actual_size;
							drv.Row["Cases"] = cases;
						}
						else if (comboBoxType.Text == Utilities.ParametricTypeDelta) 
						{
							string parameter = comboBoxParameter.Text;
							if (comboBoxParameter.Text == Utilities.ParametricParameterFix) 
							{
								parameter = Utilities.ParametricParameterMax;
							}
							double max = 0;
							if (drv.Row[parameter] != System.DBNull.Value)
							{
								max = (double)(drv.Row[parameter]);
							}
							// In Delta mode, start is the base plus the entered offset times the
							// row's current Factor, and the step is scaled by the same factor. For
							// example, base 50, start -5, size 2, cases 6 and factor 1 give 45, 2
							// and end 55; with factor 2 they give 40, 4 and end 60.
							double factor = (double)(drv.Row["Factor", DataRowVersion.Current]);
							double actual_start = max + start * factor;
							double actual_size = size * factor;
							double actual_end = actual_start + actual_size * (cases - 1);
							drv.Row["Start"] = actual_start;
							drv.Row["End"] = actual_end;
							drv.Row["Size"] = actual_size;
							drv.Row["Cases"] = cases;
						}
					}
				}
			} 
			catch (Exception exc) 
			{
				MessageBox.Show(exc.Message);
			}
		}
		/// <summary>
		///  applies steps
		/// </summary>
		private void ApplySteps() 
		{
			// Fills in only what an activated row still lacks; for Fix the base is read from the
			// literal "Max" column.
			string parameter = comboBoxParameter.Text;
			if (parameter == Utilities.ParametricParameterFix) 
			{
				parameter = "Max";
			}
			// An empty cases box counts as 1 case.
			int cases = textBoxSteps.Text != string.Empty ? Convert.ToInt32(textBoxSteps.Text) : 1;
		
			foreach (DataRowView drv in displayData.DefaultView) 
			{
				if (drv.Row["Activate"] != System.DBNull.Value && (bool)drv.Row["Activate"])
				{
					// A missing Factor becomes 1 and is written back, so every activated row holds
					// a factor afterwards.
					double factor = 1;
					if (drv.Row["Factor"] != System.DBNull.Value) 
					{
						factor = Convert.ToDouble(drv.Row["Factor"]);
					}
					// set factor
					drv.Row["Factor"] = factor;
					double start = 0;
					double size = 0;
					// if start is null set start
					if (drv.Row["Start"] == System.DBNull.Value) 
					{
						// A start is computed only when the row has none. If the start box is
						// empty, the base value itself is used; otherwise the type decides. If no
						// type matches, start stays 0, and an existing Start is kept as it is.
						if (textBoxStart.Text == string.Empty) 
						{
							start = Convert.ToDouble(drv.Row[parameter]);
						}
							// Absolute
						else if (comboBoxType.Text == Utilities.ParametricTypeAbsolute) 
						{
							start = Convert.ToDouble(textBoxStart.Text);
						}
							// Delta
						else if (comboBoxType.Text == Utilities.ParametricTypeDelta) 
						{							
							// Delta: base plus offset times factor, for example 50 + (-5)*1 = 45.
							start = Convert.ToDouble(drv.Row[parameter]) + Convert.ToDouble(textBoxStart.Text) * factor;
						}
							// Percentage
						else if (comboBoxType.Text == Utilities.ParametricTypePercent) 
						{							
							start = Convert.ToDouble(drv.Row[parameter]) * Convert.ToDouble(textBoxStart.Text);
						}
					} 
					else 
					{
						start = Convert.ToDouble(drv.Row["Start"]);
					}
					// Set start
					drv.Row["Start"] = start;
					// set size
					if (drv.Row["Size"] == System.DBNull.Value) {
						// A missing Size comes from the step-size box, or 0 if that box is empty.
						// Delta scales it by the row's factor and Percent by the row's base value;
						// an existing Size is kept.
						if (textBoxStepSize.Text != string.Empty) 
						{
							size = Convert.ToDouble(textBoxStepSize.Text);
						}
						if (comboBoxType.Text == Utilities.ParametricTypeDelta) 
						{
							size *= factor;
						}
						if (comboBoxType.Text == Utilities.ParametricTypePercent) 
						{
							// In Percent mode, the step is a fraction of the row's base value, as
							// Apply Values makes it.
							size *= Convert.ToDouble(drv.Row[parameter]);
						}
					}
					else 
					{
						size = Convert.ToDouble(drv.Row["Size"]);
					}
					// set size
					drv.Row["Size"] = size;
					// set cases
					drv.Row["Cases"] = cases;
					// set end
					double end = start;
					// With at least one case, the end is start + size*(cases-1), for example 45 +
					// 2*5 = 55 for 6 cases. Zero or negative cases leave End equal to Start.
					if (cases > 0) 
					{
						end = start + size * (cases-1);
					}
					drv.Row["End"] = end;
				}
			}
		}
		/// <summary>
		/// Keeps the working node's Parameter in step with the combo, including when
		/// LoadParameterCombo sets the index.
		/// </summary>
		private void comboBoxParameter_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			((ScenarioNodeParametric)m_tempNode).Parameter = ((ComboBox)sender).Text;
		}
		/// <summary>
		///  applies changes.
		/// </summary>
		protected override void ApplyChanges() 
		{
			// After the base has applied its changes, the settings are written to the parent node
			// rather than the working node; a missing selection is stored as "". There is no catch
			// here, so a parse error in the text boxes propagates to the caller.
			base.ApplyChanges();
			((ScenarioNodeParametric)m_ParentNode).Parameter = comboBoxParameter.SelectedItem == null ? "" : comboBoxParameter.SelectedItem.ToString();
			((ScenarioNodeParametric)m_ParentNode).Type = comboBoxType.SelectedItem == null ? "" : comboBoxType.SelectedItem.ToString();
			((ScenarioNodeParametric)m_ParentNode).StartValue = Convert.ToDouble(textBoxStart.Text);
			((ScenarioNodeParametric)m_ParentNode).StepSize = Convert.ToDouble(textBoxStepSize.Text);
			((ScenarioNodeParametric)m_ParentNode).Steps = Convert.ToInt32(textBoxSteps.Text);
		}
		/// <summary>
		///  performs calculations when current cell changes inside the data grid.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
		{
			ApplyValuesFromGridChange();
		}
		private void ApplyValuesFromGridChange() 
		{
			// The grid is expected to be bound to a DataView. A current cell at or past the view's
			// count, such as the new-row line, has no data row, so the method returns.
			DataView dv = (DataView)dataGrid1.DataSource;
			if (dataGrid1.CurrentCell == null || dataGrid1.CurrentCell.RowIndex >= dv.Count) 
			{
				return;
			}
			DataRowView drv = dv[dataGrid1.CurrentCell.RowIndex];
			DataRow dr = drv.Row;
			// Inactive rows leave the boxes and grid unchanged.
			if (dr["Activate"] == System.DBNull.Value || !(bool)dr["Activate"])
			{
				return;
			}
			// The current row's Cases takes precedence over the box. The box is then updated and
			// ApplySteps writes that count into every activated row, so selecting a row with 8
			// cases sets all activated rows to 8.
			int cases = 1;
			if (textBoxSteps.Text != "") 
			{
				cases = Convert.ToInt32(textBoxSteps.Text);
			}
			if (dr["Cases"] != System.DBNull.Value) 
			{
				cases = Convert.ToInt32(dr["Cases"]);
			}
			textBoxSteps.Text = cases.ToString();
			ApplySteps();
		}
		/// <summary>
		/// Overridden with an empty body, so nothing extra runs after the data source is assigned.
		/// </summary>
		protected override void ProcessAfterDataSourceAssignment() 
		{
		}
		private void bindingManager_CurrentChanged(object sender, EventArgs e)
		{
		}
	}
}
