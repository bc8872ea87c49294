/*
 * Asks for an alternate tag for one row. Each edit re-checks every character with
 * Utilities.IsValidAltTagChar, and OK is enabled only for a non-empty tag that passes. OK then
 * compares the tag with the caller's tags in use: on a duplicate it warns and stays open,
 * otherwise it closes with DialogResult.OK for the caller to read AltTag.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	/// <summary>
	/// Asks for the alternate tag of a row. OK is accepted only for a tag that is not empty, is
	/// not in use and holds no character that Utilities.IsValidAltTagChar refuses.
	/// </summary>
	public class FormCreateAltTag : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelTag;
		private System.Windows.Forms.Label labelAltTag;
		private System.Windows.Forms.TextBox textBoxAltTag;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		private ArrayList m_Tags;

		public FormCreateAltTag(string Tag, string TagText, ArrayList Tags)
		{
			InitializeComponent();

			// The caller's list itself is kept, so it is read when OK is clicked rather than when
			// the dialog is built.
			m_Tags = Tags;
			this.Text = Strings.CreateAltTag;
			this.labelTag.Text = Strings.Tag + ": " + Tag + "  " + TagText;
		}

		public string AltTag
		{
			get { return textBoxAltTag.Text; }
		}

		private void InitializeComponent()
		{
			this.labelTag = new System.Windows.Forms.Label();
			this.labelAltTag = new System.Windows.Forms.Label();
			this.textBoxAltTag = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelTag
			// 
			this.labelTag.Location = new System.Drawing.Point(8, 8);
			this.labelTag.Name = "labelTag";
			this.labelTag.Size = new System.Drawing.Size(272, 16);
			this.labelTag.TabIndex = 0;
			// 
			// labelAltTag
			// 
			this.labelAltTag.Location = new System.Drawing.Point(8, 32);
			this.labelAltTag.Name = "labelAltTag";
			this.labelAltTag.Size = new System.Drawing.Size(272, 16);
			this.labelAltTag.TabIndex = 1;
			this.labelAltTag.Text = "Alternate tag:";
			// 
			// textBoxAltTag
			// 
			this.textBoxAltTag.Location = new System.Drawing.Point(8, 48);
			this.textBoxAltTag.Name = "textBoxAltTag";
			this.textBoxAltTag.Size = new System.Drawing.Size(272, 20);
			this.textBoxAltTag.TabIndex = 2;
			this.textBoxAltTag.TextChanged += new System.EventHandler(this.textBoxAltTag_TextChanged);
			// 
			// buttonOK
			// 
			this.buttonOK.Enabled = false;
			this.buttonOK.Location = new System.Drawing.Point(124, 80);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(204, 80);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			// 
			// FormCreateAltTag
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(288, 112);
			this.Controls.Add(this.labelTag);
			this.Controls.Add(this.labelAltTag);
			this.Controls.Add(this.textBoxAltTag);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormCreateAltTag";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// OK stays disabled while the tag is empty or holds a refused character.
		/// </summary>
		private void textBoxAltTag_TextChanged(object sender, System.EventArgs e)
		{
			bool valid = textBoxAltTag.Text != string.Empty;
			foreach (char c in textBoxAltTag.Text)
			{
				// Each character is tested as a one-character string. Once valid is false, &&
				// skips the remaining calls.
				valid = valid && Utilities.IsValidAltTagChar(c.ToString());
			}
			buttonOK.Enabled = valid;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Repeats the TextChanged rule, so this handler never accepts a tag that was refused
			// there.
			if (!buttonOK.Enabled)
			{
				return;
			}
			// The tags in use are compared as text, whatever type the caller collected them as.
			foreach (object tag in m_Tags)
			{
				// The comparison is exact and case-sensitive: "br2" does not match "BR2".
				if (tag.ToString() == AltTag)
				{
					MessageBox.Show(String.Format(Strings.DuplicateTag, AltTag), String.Format(Strings.TagAlreadyExists, AltTag),
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			}
			this.DialogResult = DialogResult.OK;
			Close();
		}
	}
}
