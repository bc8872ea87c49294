/*
 * Shows a tabbed options dialog that copies values from SETSettings.Singleton into its controls
 * and writes them back when OK is pressed. The constructor builds the controls and then Initialize
 * fills each tab. The qualities list is fetched through the GetData callback as XML and parsed
 * into a DataTable. OK saves only after ValidateOptions passes. Cancel closes without saving, but
 * the Display All checkbox and the Remove Alt Tags button take effect at once.
 */
using System;
using System.Resources;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Data;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	/// <summary>
	/// Summary description for FormScenarioOptions.
	/// </summary>
	public class FormScenarioOptions : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControlOptions;
		private System.Windows.Forms.TabPage tabPageAltTags;
		private System.Windows.Forms.TabPage tabPageQualities;
		private System.Windows.Forms.Label labelDefaultQualities;
		private System.Windows.Forms.CheckedListBox checkedListBoxQualities;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.CheckBox checkBoxQualitiesDisplayAll;
		private System.Windows.Forms.CheckBox checkBoxAltTagAuto;
		private System.Windows.Forms.Label labelAltTagCharacter;
		private System.Windows.Forms.TextBox textBoxAltTagCharacter;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label labelNextChars;
		private System.Windows.Forms.Button buttonRemoveAltTags;
		/// <summary>
		/// Callback kept from the constructor; InitializeQualities uses it to fetch the quality
		/// rows as XML.
		/// </summary>
		private GetDataCallback GetDataHandler;
		private System.Windows.Forms.TabPage tabPageNotes;
		private System.Windows.Forms.GroupBox groupBoxReplacementText;
		private System.Windows.Forms.Label labelNotesTag;
		private System.Windows.Forms.TextBox textBoxNotesTag;
		private System.Windows.Forms.Label labelNotesPeriod;
		private System.Windows.Forms.TextBox textBoxNotesPeriod;
		private System.Windows.Forms.NumericUpDown numericUpDownAltTagPosition;
		private System.Windows.Forms.Label labelAltTagPosition;
		private System.Windows.Forms.TextBox textBoxNotesAlt;
		private System.Windows.Forms.Label labelNotesAlt;
		private System.Windows.Forms.TabPage tabPageSEL;
		private System.Windows.Forms.Label labelSELTolerance;
		private System.Windows.Forms.TextBox textBoxSELTolerance;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Label lblCaseID;
		private System.Windows.Forms.TextBox txtCaseID;

        /// <summary>
        /// Scenario graph that the Remove Alt Tags button edits directly, outside the OK/Cancel
        /// flow.
        /// </summary>
        private ScenarioGraph GraphRef;


        /// <summary>
        /// Static, so every instance shares it, and each new dialog replaces it.
        /// </summary>
        private static ResourceManager rm = null;
		public FormScenarioOptions(GetDataCallback GetData, ScenarioGraph Graph)
		{
			// Runs before the ResourceManager and InitializeComponent, so both the string lookups
			// and ApplyResources use the current culture. This changes the UI culture of the whole
			// thread, not just this form.
			Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
			rm = new ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", System.Reflection.Assembly.GetExecutingAssembly());
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Default stuff
			Initialize(GetData, Graph);
		}

        /// <summary>
        /// The callback must be stored before InitializeQualities runs, because that method calls
        /// it.
        /// </summary>
        private void Initialize(GetDataCallback GetData, ScenarioGraph Graph)
		{
			this.GetDataHandler = GetData;
            this.GraphRef = Graph;

			// Tab Alt Tags
			this.InitializeAltTag();

			// Tab Qualities
			this.InitializeQualities();

			// Tab Notes
			this.InitializeNotes();

			//Tab SEL
			this.InitializeSEL();

			// Tab Case ID
			this.InitializeCaseID();
		}

		#region
		/// <summary>
		/// Alt Tag Members: Accessor Methods
		/// </summary>

		private void InitializeAltTag()
		{
			this.checkBoxAltTagAuto.Checked = SETSettings.Singleton.AltTagAutoCreate;
			// Checked raises no event when it does not change, so the controls are set here too.
			this.checkBoxAltTagAuto_CheckedChanged(this, EventArgs.Empty);

			// Assigning different text raises TextChanged, which refreshes the preview label
			// through DisplayNextChars.
			this.textBoxAltTagCharacter.Text = SETSettings.Singleton.AltTagCharacter;

			// InitializeComponent sets Minimum to 1, and the NumericUpDown Value setter throws if
			// a stored position falls outside Minimum..Maximum.
			this.numericUpDownAltTagPosition.Value = Convert.ToDecimal(SETSettings.Singleton.AltTagPosition);
		}
		#endregion
		#region "Qualitiy"
		/// <summary>
		/// Qualities Members: Accessor Methods
		/// </summary>

		private void InitializeQualities()
		{
			// If this changes Checked, it raises checkBoxQualitiesDisplayAll_CheckedChanged, which
			// writes the same value back to settings and checks only the items already in the
			// list; the list is rebuilt below.
			this.checkBoxQualitiesDisplayAll.Checked = SETSettings.Singleton.QualitiesDisplayAll;
            DataTable dt_qu = new DataTable();
            string s_xml_qu = "";
            // The callback fills s_xml_qu, and XmlParseData turns it into rows that carry a
            // Quality column.
            this.GetDataHandler(ref Utilities.PimsTableProperties, -1, ref s_xml_qu);
            dt_qu = Utilities.XmlParseData(Utilities.PimsTableProperties, s_xml_qu);

			this.checkedListBoxQualities.Items.Clear();

			// Each distinct quality is added once. It is checked if it is in the default list or
			// if Display All is set. Example: rows "A", "B", "A" with default {"B"} give A
			// unchecked and B checked.
			for (int rownum = 0; rownum < dt_qu.Rows.Count; rownum++)
			{
                string s_quality = dt_qu.Rows[rownum]["Quality"].ToString();
				if (!this.checkedListBoxQualities.Items.Contains(s_quality))
				{
					if (SETSettings.Singleton.QualitiesDisplayDefault.Contains(s_quality) || SETSettings.Singleton.QualitiesDisplayAll)
					{
						checkedListBoxQualities.Items.Add(s_quality, true);
					}
					else
					{
						checkedListBoxQualities.Items.Add(s_quality, false);
					}
				}
			}

		}

		#endregion

		#region "Notes"

		private void InitializeNotes()
		{
			this.textBoxNotesTag.Text = SETSettings.Singleton.ReplacmentTextTag;
			this.textBoxNotesPeriod.Text = SETSettings.Singleton.ReplacmentTextPeriod;
			this.textBoxNotesAlt.Text = SETSettings.Singleton.ReplacmentTextAlt;

		}
		#endregion
		#region "SEL"
		private void InitializeSEL()
		{
			this.textBoxSELTolerance.Text = SETSettings.Singleton.SelFormulaTolerance.ToString();
		}
		#endregion

		#region "LastCaseID"
		private void InitializeCaseID()
		{
			// Falls back to "1" unless the stored start ID is positive.
			this.txtCaseID.Text = "1";//Default value
            int nStartID = SETSettings.Singleton.CaseStartID;
			if (nStartID > 0)
			{
				this.txtCaseID.Text = nStartID.ToString() ;
			}
		}

		#endregion
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormScenarioOptions));
			this.tabControlOptions = new System.Windows.Forms.TabControl();
			this.tabPageAltTags = new System.Windows.Forms.TabPage();
			this.labelAltTagPosition = new System.Windows.Forms.Label();
			this.numericUpDownAltTagPosition = new System.Windows.Forms.NumericUpDown();
			this.buttonRemoveAltTags = new System.Windows.Forms.Button();
			this.labelNextChars = new System.Windows.Forms.Label();
			this.textBoxAltTagCharacter = new System.Windows.Forms.TextBox();
			this.labelAltTagCharacter = new System.Windows.Forms.Label();
			this.checkBoxAltTagAuto = new System.Windows.Forms.CheckBox();
			this.tabPageQualities = new System.Windows.Forms.TabPage();
			this.checkBoxQualitiesDisplayAll = new System.Windows.Forms.CheckBox();
			this.checkedListBoxQualities = new System.Windows.Forms.CheckedListBox();
			this.labelDefaultQualities = new System.Windows.Forms.Label();
			this.tabPageNotes = new System.Windows.Forms.TabPage();
			this.groupBoxReplacementText = new System.Windows.Forms.GroupBox();
			this.textBoxNotesAlt = new System.Windows.Forms.TextBox();
			this.labelNotesAlt = new System.Windows.Forms.Label();
			this.textBoxNotesPeriod = new System.Windows.Forms.TextBox();
			this.labelNotesPeriod = new System.Windows.Forms.Label();
			this.textBoxNotesTag = new System.Windows.Forms.TextBox();
			this.labelNotesTag = new System.Windows.Forms.Label();
			this.tabPageSEL = new System.Windows.Forms.TabPage();
			this.labelSELTolerance = new System.Windows.Forms.Label();
			this.textBoxSELTolerance = new System.Windows.Forms.TextBox();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.lblCaseID = new System.Windows.Forms.Label();
			this.txtCaseID = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.tabControlOptions.SuspendLayout();
			this.tabPageAltTags.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownAltTagPosition)).BeginInit();
			this.tabPageQualities.SuspendLayout();
			this.tabPageNotes.SuspendLayout();
			this.groupBoxReplacementText.SuspendLayout();
			this.tabPageSEL.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControlOptions
			// 
			resources.ApplyResources(this.tabControlOptions, "tabControlOptions");
			this.tabControlOptions.Controls.Add(this.tabPageAltTags);
			this.tabControlOptions.Controls.Add(this.tabPageQualities);
			this.tabControlOptions.Controls.Add(this.tabPageNotes);
			this.tabControlOptions.Controls.Add(this.tabPageSEL);
			this.tabControlOptions.Controls.Add(this.tabPage1);
			this.tabControlOptions.Name = "tabControlOptions";
			this.tabControlOptions.SelectedIndex = 0;
			// 
			// tabPageAltTags
			// 
			this.tabPageAltTags.Controls.Add(this.labelAltTagPosition);
			this.tabPageAltTags.Controls.Add(this.numericUpDownAltTagPosition);
			this.tabPageAltTags.Controls.Add(this.buttonRemoveAltTags);
			this.tabPageAltTags.Controls.Add(this.labelNextChars);
			this.tabPageAltTags.Controls.Add(this.textBoxAltTagCharacter);
			this.tabPageAltTags.Controls.Add(this.labelAltTagCharacter);
			this.tabPageAltTags.Controls.Add(this.checkBoxAltTagAuto);
			resources.ApplyResources(this.tabPageAltTags, "tabPageAltTags");
			this.tabPageAltTags.Name = "tabPageAltTags";
			this.tabPageAltTags.UseVisualStyleBackColor = true;
			// 
			// labelAltTagPosition
			// 
			resources.ApplyResources(this.labelAltTagPosition, "labelAltTagPosition");
			this.labelAltTagPosition.Name = "labelAltTagPosition";
			// 
			// numericUpDownAltTagPosition
			// 
			resources.ApplyResources(this.numericUpDownAltTagPosition, "numericUpDownAltTagPosition");
			this.numericUpDownAltTagPosition.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownAltTagPosition.Name = "numericUpDownAltTagPosition";
			this.numericUpDownAltTagPosition.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// buttonRemoveAltTags
			// 
			resources.ApplyResources(this.buttonRemoveAltTags, "buttonRemoveAltTags");
			this.buttonRemoveAltTags.Name = "buttonRemoveAltTags";
			this.buttonRemoveAltTags.Click += new System.EventHandler(this.buttonRemoveAltTags_Click);
			// 
			// labelNextChars
			// 
			resources.ApplyResources(this.labelNextChars, "labelNextChars");
			this.labelNextChars.Name = "labelNextChars";
			// 
			// textBoxAltTagCharacter
			// 
			resources.ApplyResources(this.textBoxAltTagCharacter, "textBoxAltTagCharacter");
			this.textBoxAltTagCharacter.Name = "textBoxAltTagCharacter";
			this.textBoxAltTagCharacter.TextChanged += new System.EventHandler(this.textBoxAltTagCharacter_TextChanged);
			// 
			// labelAltTagCharacter
			// 
			resources.ApplyResources(this.labelAltTagCharacter, "labelAltTagCharacter");
			this.labelAltTagCharacter.Name = "labelAltTagCharacter";
			// 
			// checkBoxAltTagAuto
			// 
			resources.ApplyResources(this.checkBoxAltTagAuto, "checkBoxAltTagAuto");
			this.checkBoxAltTagAuto.Name = "checkBoxAltTagAuto";
			this.checkBoxAltTagAuto.CheckedChanged += new System.EventHandler(this.checkBoxAltTagAuto_CheckedChanged);
			// 
			// tabPageQualities
			// 
			this.tabPageQualities.Controls.Add(this.checkBoxQualitiesDisplayAll);
			this.tabPageQualities.Controls.Add(this.checkedListBoxQualities);
			this.tabPageQualities.Controls.Add(this.labelDefaultQualities);
			resources.ApplyResources(this.tabPageQualities, "tabPageQualities");
			this.tabPageQualities.Name = "tabPageQualities";
			this.tabPageQualities.UseVisualStyleBackColor = true;
			// 
			// checkBoxQualitiesDisplayAll
			// 
			resources.ApplyResources(this.checkBoxQualitiesDisplayAll, "checkBoxQualitiesDisplayAll");
			this.checkBoxQualitiesDisplayAll.Name = "checkBoxQualitiesDisplayAll";
			this.checkBoxQualitiesDisplayAll.CheckedChanged += new System.EventHandler(this.checkBoxQualitiesDisplayAll_CheckedChanged);
			// 
			// checkedListBoxQualities
			// 
			resources.ApplyResources(this.checkedListBoxQualities, "checkedListBoxQualities");
			this.checkedListBoxQualities.CheckOnClick = true;
			this.checkedListBoxQualities.MultiColumn = true;
			this.checkedListBoxQualities.Name = "checkedListBoxQualities";
			// 
			// labelDefaultQualities
			// 
			resources.ApplyResources(this.labelDefaultQualities, "labelDefaultQualities");
			this.labelDefaultQualities.Name = "labelDefaultQualities";
			// 
			// tabPageNotes
			// 
			this.tabPageNotes.Controls.Add(this.groupBoxReplacementText);
			resources.ApplyResources(this.tabPageNotes, "tabPageNotes");
			this.tabPageNotes.Name = "tabPageNotes";
			this.tabPageNotes.UseVisualStyleBackColor = true;
			// 
			// groupBoxReplacementText
			// 
			resources.ApplyResources(this.groupBoxReplacementText, "groupBoxReplacementText");
			this.groupBoxReplacementText.Controls.Add(this.textBoxNotesAlt);
			this.groupBoxReplacementText.Controls.Add(this.labelNotesAlt);
			this.groupBoxReplacementText.Controls.Add(this.textBoxNotesPeriod);
			this.groupBoxReplacementText.Controls.Add(this.labelNotesPeriod);
			this.groupBoxReplacementText.Controls.Add(this.textBoxNotesTag);
			this.groupBoxReplacementText.Controls.Add(this.labelNotesTag);
			this.groupBoxReplacementText.Name = "groupBoxReplacementText";
			this.groupBoxReplacementText.TabStop = false;
			// 
			// textBoxNotesAlt
			// 
			resources.ApplyResources(this.textBoxNotesAlt, "textBoxNotesAlt");
			this.textBoxNotesAlt.Name = "textBoxNotesAlt";
			// 
			// labelNotesAlt
			// 
			resources.ApplyResources(this.labelNotesAlt, "labelNotesAlt");
			this.labelNotesAlt.Name = "labelNotesAlt";
			// 
			// textBoxNotesPeriod
			// 
			resources.ApplyResources(this.textBoxNotesPeriod, "textBoxNotesPeriod");
			this.textBoxNotesPeriod.Name = "textBoxNotesPeriod";
			// 
			// labelNotesPeriod
			// 
			resources.ApplyResources(this.labelNotesPeriod, "labelNotesPeriod");
			this.labelNotesPeriod.Name = "labelNotesPeriod";
			// 
			// textBoxNotesTag
			// 
			resources.ApplyResources(this.textBoxNotesTag, "textBoxNotesTag");
			this.textBoxNotesTag.Name = "textBoxNotesTag";
			// 
			// labelNotesTag
			// 
			resources.ApplyResources(this.labelNotesTag, "labelNotesTag");
			this.labelNotesTag.Name = "labelNotesTag";
			// 
			// tabPageSEL
			// 
			this.tabPageSEL.Controls.Add(this.labelSELTolerance);
			this.tabPageSEL.Controls.Add(this.textBoxSELTolerance);
			resources.ApplyResources(this.tabPageSEL, "tabPageSEL");
			this.tabPageSEL.Name = "tabPageSEL";
			this.tabPageSEL.UseVisualStyleBackColor = true;
			// 
			// labelSELTolerance
			// 
			resources.ApplyResources(this.labelSELTolerance, "labelSELTolerance");
			this.labelSELTolerance.Name = "labelSELTolerance";
			// 
			// textBoxSELTolerance
			// 
			resources.ApplyResources(this.textBoxSELTolerance, "textBoxSELTolerance");
			this.textBoxSELTolerance.Name = "textBoxSELTolerance";
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.lblCaseID);
			this.tabPage1.Controls.Add(this.txtCaseID);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// lblCaseID
			// 
			resources.ApplyResources(this.lblCaseID, "lblCaseID");
			this.lblCaseID.Name = "lblCaseID";
			// 
			// txtCaseID
			// 
			resources.ApplyResources(this.txtCaseID, "txtCaseID");
			this.txtCaseID.Name = "txtCaseID";
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// FormScenarioOptions
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.tabControlOptions);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormScenarioOptions";
			this.tabControlOptions.ResumeLayout(false);
			this.tabPageAltTags.ResumeLayout(false);
			this.tabPageAltTags.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownAltTagPosition)).EndInit();
			this.tabPageQualities.ResumeLayout(false);
			this.tabPageNotes.ResumeLayout(false);
			this.groupBoxReplacementText.ResumeLayout(false);
			this.groupBoxReplacementText.PerformLayout();
			this.tabPageSEL.ResumeLayout(false);
			this.tabPageSEL.PerformLayout();
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Save changes to the settings, then close the dialog
			if (ValidateOptions())
			{
				this.SaveOptions();
				this.Close();
			}
		}
		/// <summary>
		/// Validate Inputs
		/// </summary>
		/// <returns>True if input is Validated</returns>
		private bool ValidateOptions()
		{
			// && stops early, so a bad tolerance shows one message and the case ID is not checked.
			return ValidateSELOptions() && ValidateCaseIDOptions();
		}
		/// <summary>
		/// The tolerance must be a number, since SaveSELOptions converts it.
		/// </summary>
		private bool ValidateSELOptions()
		{
			double tolerance;
			if (double.TryParse(this.textBoxSELTolerance.Text, out tolerance))
			{
				return true;
			}
			MessageBox.Show(this.textBoxSELTolerance.Text + ": " + rm.GetString("SETDataValidationErrror"), rm.GetString("SETDataValidation"), MessageBoxButtons.OK);
			return false;
		}
		private bool ValidateCaseIDOptions()
		{
			int nCaseID;
			// Accepts whole numbers from 1 to 999. For example, "0", "1000" and "abc" all reach
			// the message below.
			if (int.TryParse(this.txtCaseID.Text , out nCaseID))
			{
				if (nCaseID > 0)
				{
					if (nCaseID >= 1 && nCaseID <= 999)
					{
						return true;
					}
				}
			}
			MessageBox.Show(this.txtCaseID.Text + rm.GetString("NotAValidCaseId"), rm.GetString("InvalidStartingCaseId"), MessageBoxButtons.OK);
			return false;
		}

		/// <summary>
		/// Called only after ValidateOptions succeeds; each step writes its tab's values into the
		/// shared settings singleton.
		/// </summary>
		private void SaveOptions()
		{
			this.SaveAltTagOptions();
			this.SaveQualitiesOptions();
			this.SaveNotesOptions();
			this.SaveSELOptions();
			this.SaveCaseIDOptions();

		}

		private void SaveAltTagOptions()
		{
			SETSettings.Singleton.AltTagAutoCreate = this.checkBoxAltTagAuto.Checked ;
			SETSettings.Singleton.AltTagCharacter = this.textBoxAltTagCharacter.Text ;
			SETSettings.Singleton.AltTagPosition = Convert.ToInt32(this.numericUpDownAltTagPosition.Value);
		}

		private void SaveQualitiesOptions()
		{
			{
				// After this loop the default list holds exactly the checked items, in list order.
				SETSettings.Singleton.QualitiesDisplayDefault.Clear();
				for (int item = 0; item < checkedListBoxQualities.Items.Count; item++)
				{
					if (this.checkedListBoxQualities.GetItemChecked(item))
					{
						SETSettings.Singleton.QualitiesDisplayDefault.Add(this.checkedListBoxQualities.Items[item].ToString());
					}
				}
			}
		}

		private void SaveNotesOptions()
		{
			SETSettings.Singleton.ReplacmentTextTag = this.textBoxNotesTag.Text;
			SETSettings.Singleton.ReplacmentTextPeriod = this.textBoxNotesPeriod.Text;
			SETSettings.Singleton.ReplacmentTextAlt = this.textBoxNotesAlt.Text;
		}

        private void SaveSELOptions()
        {
			// This conversion relies on ValidateSELOptions having already parsed the same text.
			SETSettings.Singleton.SelFormulaTolerance = Convert.ToDouble(this.textBoxSELTolerance.Text);
        }

		private void SaveCaseIDOptions()
		{
			int nCaseID;
			// 1 is the fallback. Through OK the text has already parsed, so the fallback matters
			// only for other callers.
			SETSettings.Singleton.CaseStartID = 1;
			if (int.TryParse(this.txtCaseID.Text , out nCaseID))
			{
				SETSettings.Singleton.CaseStartID = nCaseID;
			}
		}
		//cancel
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// Close the dialog box
			this.Close();
		}

		private void checkBoxAltTagAuto_CheckedChanged(object sender, System.EventArgs e)
		{
			// The chained assignment gives the label, text box and position control the checkbox's
			// current state.
			this.labelAltTagCharacter.Enabled =
				this.textBoxAltTagCharacter.Enabled = 
				this.numericUpDownAltTagPosition.Enabled = 
				this.checkBoxAltTagAuto.Checked;
		}

		private void checkBoxQualitiesDisplayAll_CheckedChanged(object sender, System.EventArgs e)
		{
			// Writes to settings immediately, so Cancel does not undo it. It also overrides every
			// item's check, discarding manual choices.
			SETSettings.Singleton.QualitiesDisplayAll = this.checkBoxQualitiesDisplayAll.Checked;
			for (int item = 0; item < checkedListBoxQualities.Items.Count; item++)
			{
				this.checkedListBoxQualities.SetItemChecked(item, SETSettings.Singleton.QualitiesDisplayAll);
			}
		}

		private void textBoxAltTagCharacter_TextChanged(object sender, System.EventArgs e)
		{
			this.DisplayNextChars();
		}

		private void DisplayNextChars()
		{
			// The resource text is a prefix; for empty input the label shows only this prefix.
			string nextChars = rm.GetString("NextFewCharacters");
			try
			{
				if (this.textBoxAltTagCharacter.Text.Length > 0)
				{
					char lastChar;
					// Only the last character is used. For example, "AB" previews C, D, E.
					lastChar = this.textBoxAltTagCharacter.Text.ToCharArray(this.textBoxAltTagCharacter.Text.Length-1,1)[0];
					// The preview steps the character code up by one, two and three; for 'A' it
					// shows "B, C, D". The char cast wraps values past the top of the UTF-16 range
					// around to the bottom.
					char next1 = (char)(lastChar + 1);
					char next2 = (char)(lastChar + 2);
					char next3 = (char)(lastChar + 3);
					nextChars = string.Format("{0} {1}, {2}, {3}",nextChars,next1,next2,next3);
				}
			}
			catch (Exception exception)
			{
				// Any exception is shown to the user, and the label still gets the prefix.
				MessageBox.Show(exception.Message);
			}
			this.labelNextChars.Text = nextChars;
		}

		private void buttonRemoveAltTags_Click(object sender, System.EventArgs e)
		{
            // Acts on the graph immediately; closing with Cancel does not restore the tags.
            this.GraphRef.RemoveAltTags();
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			// Tabs without a specific topic, such as SEL and the case ID tab, fall back to this
			// general topic. The topic becomes the page "html/<topic>.htm" inside
			// Utilities.HelpFile.
			string topic = "HIDD_Scenario_Options";
			if (this.tabControlOptions.SelectedTab == this.tabPageAltTags)
			{
				topic = "HIDD_Alt_Tags";
			}
			else if (this.tabControlOptions.SelectedTab == this.tabPageQualities)
			{
				topic = "HIDD_Qualities_Tab";
			}
			else if (this.tabControlOptions.SelectedTab == this.tabPageNotes)
			{
				topic = "HIDD_Notes_Tab";
			}
			Help.ShowHelp( this,
				Utilities.HelpFile,
				HelpNavigator.Topic,
				"html/" + topic + ".htm" );
		}
	}
}
