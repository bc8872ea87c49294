/*
 * Shows the cases parsed by Utilities.XmlParseCases in a single-select list. OK, Enter or a
 * double-click copies the chosen row's number and description into CaseID and CaseDescription and
 * closes with DialogResult.OK. Cancel closes through CancelButton and leaves them at 0 and "".
 */
using System;
using System.Windows.Forms;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	/// <summary>
	/// Lists the cases that the host answered to GetCases and lets the user choose the base case.
	/// OK closes the dialog only once a case is chosen.
	/// </summary>
	public class FormCaseSelection : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView listViewCases;
		private System.Windows.Forms.ColumnHeader columnHeaderNumber;
		private System.Windows.Forms.ColumnHeader columnHeaderDescription;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		private int m_CaseID;
		private string m_CaseDescription = "";

		public FormCaseSelection(string CasesXML)
		{
			InitializeComponent();

			this.Text = Strings.BaseCase;
			listViewCases.Items.AddRange(Utilities.XmlParseCases(CasesXML));
		}

		public int CaseID
		{
			get { return m_CaseID; }
		}

		public string CaseDescription
		{
			get { return m_CaseDescription; }
		}

		private void InitializeComponent()
		{
			this.listViewCases = new System.Windows.Forms.ListView();
			this.columnHeaderNumber = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listViewCases
			// 
			this.listViewCases.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewCases.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeaderNumber,
				this.columnHeaderDescription});
			this.listViewCases.FullRowSelect = true;
			this.listViewCases.HideSelection = false;
			this.listViewCases.Location = new System.Drawing.Point(8, 8);
			this.listViewCases.MultiSelect = false;
			this.listViewCases.Name = "listViewCases";
			this.listViewCases.Size = new System.Drawing.Size(376, 216);
			this.listViewCases.TabIndex = 0;
			this.listViewCases.View = System.Windows.Forms.View.Details;
			this.listViewCases.DoubleClick += new System.EventHandler(this.buttonOK_Click);
			// 
			// columnHeaderNumber
			// 
			this.columnHeaderNumber.Text = "Case";
			this.columnHeaderNumber.Width = 64;
			// 
			// columnHeaderDescription
			// 
			this.columnHeaderDescription.Text = "Description";
			this.columnHeaderDescription.Width = 300;
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.Location = new System.Drawing.Point(228, 232);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(308, 232);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			// 
			// FormCaseSelection
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(392, 264);
			this.Controls.Add(this.listViewCases);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormCaseSelection";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Nothing happens until a case is chosen; the case number is the first column.
			if (listViewCases.SelectedItems.Count == 0)
			{
				return;
			}
			ListViewItem item = listViewCases.SelectedItems[0];
			// Convert.ToInt32 throws if the first column is not integer text. The second column is
			// always there, because XmlParseCases gives an empty description when the attribute is
			// absent.
			m_CaseID = Convert.ToInt32(item.SubItems[0].Text);
			m_CaseDescription = item.SubItems[1].Text;
			this.DialogResult = DialogResult.OK;
			Close();
		}
	}
}
