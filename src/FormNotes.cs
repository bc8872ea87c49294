/*
 * Edits a scenario node's notes in a dialog with twenty fixed text boxes. The constructor loads
 * localized strings and builds the controls, then `Initialize` copies the node's notes into the
 * boxes in order through `SetNote`. OK replaces the node's `Notes` list with one entry per slot,
 * read back through `GetNote`, and then closes the form. Cancel closes without touching the node.
 * All twenty boxes share one `TextChanged` handler, which warns when an override node's note
 * contains `Utilities.ReplacementTextAlt`.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;
using System.Resources;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	public class FormNotes : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonHelp;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label labelNote1;
		private System.Windows.Forms.TextBox textBoxNote1;
		private System.Windows.Forms.TextBox textBoxNote2;
		private System.Windows.Forms.Label labelNote2;
		private System.Windows.Forms.TextBox textBoxNote4;
		private System.Windows.Forms.Label labelNote4;
		private System.Windows.Forms.TextBox textBoxNote3;
		private System.Windows.Forms.Label labelNote3;
		private System.Windows.Forms.TextBox textBoxNote5;
		private System.Windows.Forms.Label labelNote5;
		private System.Windows.Forms.TextBox textBoxNote10;
		private System.Windows.Forms.Label labelNote10;
		private System.Windows.Forms.TextBox textBoxNote9;
		private System.Windows.Forms.Label labelNote9;
		private System.Windows.Forms.TextBox textBoxNote8;
		private System.Windows.Forms.Label labelNote8;
		private System.Windows.Forms.TextBox textBoxNote7;
		private System.Windows.Forms.Label labelNote7;
		private System.Windows.Forms.TextBox textBoxNote6;
		private System.Windows.Forms.Label labelNote6;
		private System.Windows.Forms.TextBox textBoxNote17;
		private System.Windows.Forms.Label labelNote17;
		private System.Windows.Forms.TextBox textBoxNote16;
		private System.Windows.Forms.Label labelNote16;
		private System.Windows.Forms.TextBox textBoxNote15;
		private System.Windows.Forms.Label labelNote15;
		private System.Windows.Forms.TextBox textBoxNote14;
		private System.Windows.Forms.Label labelNote14;
		private System.Windows.Forms.TextBox textBoxNote13;
		private System.Windows.Forms.Label labelNote13;
		private System.Windows.Forms.TextBox textBoxNote12;
		private System.Windows.Forms.Label labelNote12;
		private System.Windows.Forms.TextBox textBoxNote11;
		private System.Windows.Forms.Label labelNote11;
		private System.Windows.Forms.TextBox textBoxNote20;
		private System.Windows.Forms.Label labelNote20;
		private System.Windows.Forms.TextBox textBoxNote19;
		private System.Windows.Forms.Label labelNote19;
		private System.Windows.Forms.TextBox textBoxNote18;
		private System.Windows.Forms.Label labelNote18;
		/// <summary>
		/// The node being edited; its `Notes` collection is read when the form opens and rewritten
		/// in place on OK.
		/// </summary>
		private ScenarioNode parentNode = null;
		/// <summary>
		/// Static, so all instances share it, and each new form replaces it before any lookup runs.
		/// </summary>
		private static ResourceManager rm = null;

		public FormNotes(ScenarioNode ParentNode)
		{
			// `ResourceManager.GetString` without a culture argument uses `CurrentUICulture`, so
			// this line makes the message text follow the thread's current culture.
			Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
			rm = new ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", Assembly.GetExecutingAssembly());
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must be set before `Initialize`, which walks `parentNode.Notes`. Setting each box's
			// `Text` there also raises `TextChanged`, whose handler reads this field.
			parentNode = ParentNode;

			// Runs after `InitializeComponent` so the text boxes exist. A stored note that already
			// contains the alternate tag triggers the warning as the form opens.
			Initialize();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.labelNote1 = new System.Windows.Forms.Label();
			this.textBoxNote1 = new System.Windows.Forms.TextBox();
			this.textBoxNote2 = new System.Windows.Forms.TextBox();
			this.labelNote2 = new System.Windows.Forms.Label();
			this.textBoxNote4 = new System.Windows.Forms.TextBox();
			this.labelNote4 = new System.Windows.Forms.Label();
			this.textBoxNote3 = new System.Windows.Forms.TextBox();
			this.labelNote3 = new System.Windows.Forms.Label();
			this.textBoxNote5 = new System.Windows.Forms.TextBox();
			this.labelNote5 = new System.Windows.Forms.Label();
			this.textBoxNote10 = new System.Windows.Forms.TextBox();
			this.labelNote10 = new System.Windows.Forms.Label();
			this.textBoxNote9 = new System.Windows.Forms.TextBox();
			this.labelNote9 = new System.Windows.Forms.Label();
			this.textBoxNote8 = new System.Windows.Forms.TextBox();
			this.labelNote8 = new System.Windows.Forms.Label();
			this.textBoxNote7 = new System.Windows.Forms.TextBox();
			this.labelNote7 = new System.Windows.Forms.Label();
			this.textBoxNote6 = new System.Windows.Forms.TextBox();
			this.labelNote6 = new System.Windows.Forms.Label();
			this.textBoxNote17 = new System.Windows.Forms.TextBox();
			this.labelNote17 = new System.Windows.Forms.Label();
			this.textBoxNote16 = new System.Windows.Forms.TextBox();
			this.labelNote16 = new System.Windows.Forms.Label();
			this.textBoxNote15 = new System.Windows.Forms.TextBox();
			this.labelNote15 = new System.Windows.Forms.Label();
			this.textBoxNote14 = new System.Windows.Forms.TextBox();
			this.labelNote14 = new System.Windows.Forms.Label();
			this.textBoxNote13 = new System.Windows.Forms.TextBox();
			this.labelNote13 = new System.Windows.Forms.Label();
			this.textBoxNote12 = new System.Windows.Forms.TextBox();
			this.labelNote12 = new System.Windows.Forms.Label();
			this.textBoxNote11 = new System.Windows.Forms.TextBox();
			this.labelNote11 = new System.Windows.Forms.Label();
			this.textBoxNote20 = new System.Windows.Forms.TextBox();
			this.labelNote20 = new System.Windows.Forms.Label();
			this.textBoxNote19 = new System.Windows.Forms.TextBox();
			this.labelNote19 = new System.Windows.Forms.Label();
			this.textBoxNote18 = new System.Windows.Forms.TextBox();
			this.labelNote18 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.Location = new System.Drawing.Point(112, 488);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 7;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.Location = new System.Drawing.Point(192, 488);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 8;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonHelp
			// 
			this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonHelp.Location = new System.Drawing.Point(272, 488);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.TabIndex = 9;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// labelNote1
			// 
			this.labelNote1.Location = new System.Drawing.Point(8, 8);
			this.labelNote1.Name = "labelNote1";
			this.labelNote1.Size = new System.Drawing.Size(160, 16);
			this.labelNote1.TabIndex = 0;
			this.labelNote1.Text = "Note 1:";
			// 
			// textBoxNote1
			// 
			this.textBoxNote1.Location = new System.Drawing.Point(8, 24);
			this.textBoxNote1.MaxLength = 24;
			this.textBoxNote1.Name = "textBoxNote1";
			this.textBoxNote1.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote1.TabIndex = 10;
			this.textBoxNote1.Text = "";
			this.textBoxNote1.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// textBoxNote2
			// 
			this.textBoxNote2.Location = new System.Drawing.Point(8, 72);
			this.textBoxNote2.MaxLength = 24;
			this.textBoxNote2.Name = "textBoxNote2";
			this.textBoxNote2.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote2.TabIndex = 12;
			this.textBoxNote2.Text = "";
			this.textBoxNote2.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote2
			// 
			this.labelNote2.Location = new System.Drawing.Point(8, 56);
			this.labelNote2.Name = "labelNote2";
			this.labelNote2.Size = new System.Drawing.Size(160, 16);
			this.labelNote2.TabIndex = 11;
			this.labelNote2.Text = "Note 2:";
			// 
			// textBoxNote4
			// 
			this.textBoxNote4.Location = new System.Drawing.Point(8, 168);
			this.textBoxNote4.MaxLength = 24;
			this.textBoxNote4.Name = "textBoxNote4";
			this.textBoxNote4.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote4.TabIndex = 16;
			this.textBoxNote4.Text = "";
			this.textBoxNote4.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote4
			// 
			this.labelNote4.Location = new System.Drawing.Point(8, 152);
			this.labelNote4.Name = "labelNote4";
			this.labelNote4.Size = new System.Drawing.Size(160, 16);
			this.labelNote4.TabIndex = 15;
			this.labelNote4.Text = "Note 4:";
			// 
			// textBoxNote3
			// 
			this.textBoxNote3.Location = new System.Drawing.Point(8, 120);
			this.textBoxNote3.MaxLength = 24;
			this.textBoxNote3.Name = "textBoxNote3";
			this.textBoxNote3.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote3.TabIndex = 14;
			this.textBoxNote3.Text = "";
			this.textBoxNote3.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote3
			// 
			this.labelNote3.Location = new System.Drawing.Point(8, 104);
			this.labelNote3.Name = "labelNote3";
			this.labelNote3.Size = new System.Drawing.Size(160, 16);
			this.labelNote3.TabIndex = 13;
			this.labelNote3.Text = "Note 3:";
			// 
			// textBoxNote5
			// 
			this.textBoxNote5.Location = new System.Drawing.Point(8, 216);
			this.textBoxNote5.MaxLength = 24;
			this.textBoxNote5.Name = "textBoxNote5";
			this.textBoxNote5.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote5.TabIndex = 18;
			this.textBoxNote5.Text = "";
			this.textBoxNote5.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote5
			// 
			this.labelNote5.Location = new System.Drawing.Point(8, 200);
			this.labelNote5.Name = "labelNote5";
			this.labelNote5.Size = new System.Drawing.Size(160, 16);
			this.labelNote5.TabIndex = 17;
			this.labelNote5.Text = "Note 5:";
			// 
			// textBoxNote10
			// 
			this.textBoxNote10.Location = new System.Drawing.Point(8, 456);
			this.textBoxNote10.MaxLength = 24;
			this.textBoxNote10.Name = "textBoxNote10";
			this.textBoxNote10.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote10.TabIndex = 28;
			this.textBoxNote10.Text = "";
			this.textBoxNote10.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote10
			// 
			this.labelNote10.Location = new System.Drawing.Point(8, 440);
			this.labelNote10.Name = "labelNote10";
			this.labelNote10.Size = new System.Drawing.Size(160, 16);
			this.labelNote10.TabIndex = 27;
			this.labelNote10.Text = "Note 10:";
			// 
			// textBoxNote9
			// 
			this.textBoxNote9.Location = new System.Drawing.Point(8, 408);
			this.textBoxNote9.MaxLength = 24;
			this.textBoxNote9.Name = "textBoxNote9";
			this.textBoxNote9.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote9.TabIndex = 26;
			this.textBoxNote9.Text = "";
			this.textBoxNote9.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote9
			// 
			this.labelNote9.Location = new System.Drawing.Point(8, 392);
			this.labelNote9.Name = "labelNote9";
			this.labelNote9.Size = new System.Drawing.Size(160, 16);
			this.labelNote9.TabIndex = 25;
			this.labelNote9.Text = "Note 9:";
			// 
			// textBoxNote8
			// 
			this.textBoxNote8.Location = new System.Drawing.Point(8, 360);
			this.textBoxNote8.MaxLength = 24;
			this.textBoxNote8.Name = "textBoxNote8";
			this.textBoxNote8.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote8.TabIndex = 24;
			this.textBoxNote8.Text = "";
			this.textBoxNote8.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote8
			// 
			this.labelNote8.Location = new System.Drawing.Point(8, 344);
			this.labelNote8.Name = "labelNote8";
			this.labelNote8.Size = new System.Drawing.Size(160, 16);
			this.labelNote8.TabIndex = 23;
			this.labelNote8.Text = "Note 8:";
			// 
			// textBoxNote7
			// 
			this.textBoxNote7.Location = new System.Drawing.Point(8, 312);
			this.textBoxNote7.MaxLength = 24;
			this.textBoxNote7.Name = "textBoxNote7";
			this.textBoxNote7.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote7.TabIndex = 22;
			this.textBoxNote7.Text = "";
			this.textBoxNote7.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote7
			// 
			this.labelNote7.Location = new System.Drawing.Point(8, 296);
			this.labelNote7.Name = "labelNote7";
			this.labelNote7.Size = new System.Drawing.Size(160, 16);
			this.labelNote7.TabIndex = 21;
			this.labelNote7.Text = "Note 7:";
			// 
			// textBoxNote6
			// 
			this.textBoxNote6.Location = new System.Drawing.Point(8, 264);
			this.textBoxNote6.MaxLength = 24;
			this.textBoxNote6.Name = "textBoxNote6";
			this.textBoxNote6.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote6.TabIndex = 20;
			this.textBoxNote6.Text = "";
			this.textBoxNote6.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote6
			// 
			this.labelNote6.Location = new System.Drawing.Point(8, 248);
			this.labelNote6.Name = "labelNote6";
			this.labelNote6.Size = new System.Drawing.Size(160, 16);
			this.labelNote6.TabIndex = 19;
			this.labelNote6.Text = "Note 6:";
			// 
			// textBoxNote17
			// 
			this.textBoxNote17.Location = new System.Drawing.Point(184, 312);
			this.textBoxNote17.MaxLength = 24;
			this.textBoxNote17.Name = "textBoxNote17";
			this.textBoxNote17.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote17.TabIndex = 42;
			this.textBoxNote17.Text = "";
			this.textBoxNote17.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote17
			// 
			this.labelNote17.Location = new System.Drawing.Point(184, 296);
			this.labelNote17.Name = "labelNote17";
			this.labelNote17.Size = new System.Drawing.Size(160, 16);
			this.labelNote17.TabIndex = 41;
			this.labelNote17.Text = "Note 17:";
			// 
			// textBoxNote16
			// 
			this.textBoxNote16.Location = new System.Drawing.Point(184, 264);
			this.textBoxNote16.MaxLength = 24;
			this.textBoxNote16.Name = "textBoxNote16";
			this.textBoxNote16.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote16.TabIndex = 40;
			this.textBoxNote16.Text = "";
			this.textBoxNote16.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote16
			// 
			this.labelNote16.Location = new System.Drawing.Point(184, 248);
			this.labelNote16.Name = "labelNote16";
			this.labelNote16.Size = new System.Drawing.Size(160, 16);
			this.labelNote16.TabIndex = 39;
			this.labelNote16.Text = "Note 16:";
			// 
			// textBoxNote15
			// 
			this.textBoxNote15.Location = new System.Drawing.Point(184, 216);
			this.textBoxNote15.MaxLength = 24;
			this.textBoxNote15.Name = "textBoxNote15";
			this.textBoxNote15.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote15.TabIndex = 38;
			this.textBoxNote15.Text = "";
			this.textBoxNote15.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote15
			// 
			this.labelNote15.Location = new System.Drawing.Point(184, 200);
			this.labelNote15.Name = "labelNote15";
			this.labelNote15.Size = new System.Drawing.Size(160, 16);
			this.labelNote15.TabIndex = 37;
			this.labelNote15.Text = "Note 15:";
			// 
			// textBoxNote14
			// 
			this.textBoxNote14.Location = new System.Drawing.Point(184, 168);
			this.textBoxNote14.MaxLength = 24;
			this.textBoxNote14.Name = "textBoxNote14";
			this.textBoxNote14.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote14.TabIndex = 36;
			this.textBoxNote14.Text = "";
			this.textBoxNote14.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote14
			// 
			this.labelNote14.Location = new System.Drawing.Point(184, 152);
			this.labelNote14.Name = "labelNote14";
			this.labelNote14.Size = new System.Drawing.Size(160, 16);
			this.labelNote14.TabIndex = 35;
			this.labelNote14.Text = "Note 14:";
			// 
			// textBoxNote13
			// 
			this.textBoxNote13.Location = new System.Drawing.Point(184, 120);
			this.textBoxNote13.MaxLength = 24;
			this.textBoxNote13.Name = "textBoxNote13";
			this.textBoxNote13.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote13.TabIndex = 34;
			this.textBoxNote13.Text = "";
			this.textBoxNote13.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote13
			// 
			this.labelNote13.Location = new System.Drawing.Point(184, 104);
			this.labelNote13.Name = "labelNote13";
			this.labelNote13.Size = new System.Drawing.Size(160, 16);
			this.labelNote13.TabIndex = 33;
			this.labelNote13.Text = "Note 13:";
			// 
			// textBoxNote12
			// 
			this.textBoxNote12.Location = new System.Drawing.Point(184, 72);
			this.textBoxNote12.MaxLength = 24;
			this.textBoxNote12.Name = "textBoxNote12";
			this.textBoxNote12.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote12.TabIndex = 32;
			this.textBoxNote12.Text = "";
			this.textBoxNote12.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote12
			// 
			this.labelNote12.Location = new System.Drawing.Point(184, 56);
			this.labelNote12.Name = "labelNote12";
			this.labelNote12.Size = new System.Drawing.Size(160, 16);
			this.labelNote12.TabIndex = 31;
			this.labelNote12.Text = "Note 12:";
			// 
			// textBoxNote11
			// 
			this.textBoxNote11.Location = new System.Drawing.Point(184, 24);
			this.textBoxNote11.MaxLength = 24;
			this.textBoxNote11.Name = "textBoxNote11";
			this.textBoxNote11.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote11.TabIndex = 30;
			this.textBoxNote11.Text = "";
			this.textBoxNote11.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote11
			// 
			this.labelNote11.Location = new System.Drawing.Point(184, 8);
			this.labelNote11.Name = "labelNote11";
			this.labelNote11.Size = new System.Drawing.Size(160, 16);
			this.labelNote11.TabIndex = 29;
			this.labelNote11.Text = "Note 11:";
			// 
			// textBoxNote20
			// 
			this.textBoxNote20.Location = new System.Drawing.Point(184, 456);
			this.textBoxNote20.MaxLength = 24;
			this.textBoxNote20.Name = "textBoxNote20";
			this.textBoxNote20.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote20.TabIndex = 48;
			this.textBoxNote20.Text = "";
			this.textBoxNote20.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote20
			// 
			this.labelNote20.Location = new System.Drawing.Point(184, 440);
			this.labelNote20.Name = "labelNote20";
			this.labelNote20.Size = new System.Drawing.Size(160, 16);
			this.labelNote20.TabIndex = 47;
			this.labelNote20.Text = "Note 20:";
			// 
			// textBoxNote19
			// 
			this.textBoxNote19.Location = new System.Drawing.Point(184, 408);
			this.textBoxNote19.MaxLength = 24;
			this.textBoxNote19.Name = "textBoxNote19";
			this.textBoxNote19.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote19.TabIndex = 46;
			this.textBoxNote19.Text = "";
			this.textBoxNote19.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote19
			// 
			this.labelNote19.Location = new System.Drawing.Point(184, 392);
			this.labelNote19.Name = "labelNote19";
			this.labelNote19.Size = new System.Drawing.Size(160, 16);
			this.labelNote19.TabIndex = 45;
			this.labelNote19.Text = "Note 19:";
			// 
			// textBoxNote18
			// 
			this.textBoxNote18.Location = new System.Drawing.Point(184, 360);
			this.textBoxNote18.MaxLength = 24;
			this.textBoxNote18.Name = "textBoxNote18";
			this.textBoxNote18.Size = new System.Drawing.Size(160, 20);
			this.textBoxNote18.TabIndex = 44;
			this.textBoxNote18.Text = "";
			this.textBoxNote18.TextChanged += new System.EventHandler(this.textBoxNote_TextChanged);
			// 
			// labelNote18
			// 
			this.labelNote18.Location = new System.Drawing.Point(184, 344);
			this.labelNote18.Name = "labelNote18";
			this.labelNote18.Size = new System.Drawing.Size(160, 16);
			this.labelNote18.TabIndex = 43;
			this.labelNote18.Text = "Note 18:";
			// 
			// FormNotes
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(360, 518);
			this.Controls.Add(this.textBoxNote20);
			this.Controls.Add(this.labelNote20);
			this.Controls.Add(this.textBoxNote19);
			this.Controls.Add(this.labelNote19);
			this.Controls.Add(this.textBoxNote18);
			this.Controls.Add(this.labelNote18);
			this.Controls.Add(this.textBoxNote17);
			this.Controls.Add(this.labelNote17);
			this.Controls.Add(this.textBoxNote16);
			this.Controls.Add(this.labelNote16);
			this.Controls.Add(this.textBoxNote15);
			this.Controls.Add(this.labelNote15);
			this.Controls.Add(this.textBoxNote14);
			this.Controls.Add(this.labelNote14);
			this.Controls.Add(this.textBoxNote13);
			this.Controls.Add(this.labelNote13);
			this.Controls.Add(this.textBoxNote12);
			this.Controls.Add(this.labelNote12);
			this.Controls.Add(this.textBoxNote11);
			this.Controls.Add(this.labelNote11);
			this.Controls.Add(this.textBoxNote10);
			this.Controls.Add(this.labelNote10);
			this.Controls.Add(this.textBoxNote9);
			this.Controls.Add(this.labelNote9);
			this.Controls.Add(this.textBoxNote8);
			this.Controls.Add(this.labelNote8);
			this.Controls.Add(this.textBoxNote7);
			this.Controls.Add(this.labelNote7);
			this.Controls.Add(this.textBoxNote6);
			this.Controls.Add(this.labelNote6);
			this.Controls.Add(this.textBoxNote5);
			this.Controls.Add(this.labelNote5);
			this.Controls.Add(this.textBoxNote4);
			this.Controls.Add(this.labelNote4);
			this.Controls.Add(this.textBoxNote3);
			this.Controls.Add(this.labelNote3);
			this.Controls.Add(this.textBoxNote2);
			this.Controls.Add(this.labelNote2);
			this.Controls.Add(this.textBoxNote1);
			this.Controls.Add(this.labelNote1);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(368, 552);
			this.Name = "FormNotes";
			this.Text = "Notes";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shared by all twenty note boxes, so the sender is cast to `TextBox` rather than tied to
		/// one field.
		/// </summary>
		private void textBoxNote_TextChanged(object sender, System.EventArgs e)
		{
			// Gets form text as sender, assuming this function is only used for text boxes, notes.
			string noteText = ((System.Windows.Forms.TextBox)sender).Text;

			if (noteText.Contains(Utilities.ReplacementTextAlt))
			{
				// Checking for the right type.
				if (parentNode is ScenarioNodeOverride)
				{
					// Only warns; the text stays in the box and is saved if OK is pressed.
					MessageBox.Show(rm.GetString("ReplacementAltTagError"), rm.GetString("ScenarioEvaluationTool"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
		}

		private void Initialize()
		{
			int i = 0;
			// Note i goes to box i+1. For example, three stored notes fill boxes 1 to 3 and leave
			// 4 to 20 blank, because the designer set each box to "".
			foreach (string note in parentNode.Notes)
			{
				// Notes past `Utilities.MaxNotes` are never shown, and pressing OK discards them
				// because the list is rebuilt from the boxes.
				if (i >= Utilities.MaxNotes)
				{
					return;
				}

				SetNote(note, i + 1);
				i++;
			}
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Clearing first and then adding one entry per slot leaves the list with exactly
			// `Utilities.MaxNotes` entries, including blank ones. With two notes typed and a limit
			// of 20, the list holds 20 strings, 18 of them empty.
			parentNode.Notes.Clear();

			for(int i=0;i<Utilities.MaxNotes;i++)
			{
				string note = GetNote(i+1);
				parentNode.Notes.Add(note);
			}

			// Closes without setting `DialogResult`, so callers cannot tell OK from Cancel that
			// way; the change shows only in the node's `Notes`.
			Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			string strFileName = "PIMS_SET_Overview";

			// Opens the topic at "html/PIMS_SET_Overview.htm" inside `Utilities.HelpFile`.
			Help.ShowHelp(this, Utilities.HelpFile, HelpNavigator.Topic, "html/" + strFileName + ".htm");
		}

		/// <summary>
		/// `NoteNumber` is 1-based; any value outside 1 to 20 matches no branch and is ignored.
		/// </summary>
		private void SetNote(string Note, int NoteNumber)
		{
			if(NoteNumber == 1)
			{
				textBoxNote1.Text = Note;
			}
			else if(NoteNumber == 2)
			{
				textBoxNote2.Text = Note;
			}
			else if(NoteNumber == 3)
			{
				textBoxNote3.Text = Note;
			}
			else if(NoteNumber == 4)
			{
				textBoxNote4.Text = Note;
			}
			else if(NoteNumber == 5)
			{
				textBoxNote5.Text = Note;
			}
			else if(NoteNumber == 6)
			{
				textBoxNote6.Text = Note;
			}
			else if(NoteNumber == 7)
			{
				textBoxNote7.Text = Note;
			}
			else if(NoteNumber == 8)
			{
				textBoxNote8.Text = Note;
			}
			else if(NoteNumber == 9)
			{
				textBoxNote9.Text = Note;
			}
			else if(NoteNumber == 10)
			{
				textBoxNote10.Text = Note;
			}
			else if(NoteNumber == 11)
			{
				textBoxNote11.Text = Note;
			}
			else if(NoteNumber == 12)
			{
				textBoxNote12.Text = Note;
			}
			else if(NoteNumber == 13)
			{
				textBoxNote13.Text = Note;
			}
			else if(NoteNumber == 14)
			{
				textBoxNote14.Text = Note;
			}
			else if(NoteNumber == 15)
			{
				textBoxNote15.Text = Note;
			}
			else if(NoteNumber == 16)
			{
				textBoxNote16.Text = Note;
			}
			else if(NoteNumber == 17)
			{
				textBoxNote17.Text = Note;
			}
			else if(NoteNumber == 18)
			{
				textBoxNote18.Text = Note;
			}
			else if(NoteNumber == 19)
			{
				textBoxNote19.Text = Note;
			}
			else if(NoteNumber == 20)
			{
				textBoxNote20.Text = Note;
			}
		}

		/// <summary>
		/// `Index` is 1-based; any value outside 1 to 20 returns "".
		/// </summary>
		private string GetNote(int Index)
		{
			string retVal = "";

			if(Index == 1)
			{
				retVal = textBoxNote1.Text;
			}
			else if(Index == 2)
			{
				retVal = textBoxNote2.Text;
			}
			else if(Index == 3)
			{
				retVal = textBoxNote3.Text;
			}
			else if(Index == 4)
			{
				retVal = textBoxNote4.Text;
			}
			else if(Index == 5)
			{
				retVal = textBoxNote5.Text;
			}
			else if(Index == 6)
			{
				retVal = textBoxNote6.Text;
			}
			else if(Index == 7)
			{
				retVal = textBoxNote7.Text;
			}
			else if(Index == 8)
			{
				retVal = textBoxNote8.Text;
			}
			else if(Index == 9)
			{
				retVal = textBoxNote9.Text;
			}
			else if(Index == 10)
			{
				retVal = textBoxNote10.Text;
			}
			else if(Index == 11)
			{
				retVal = textBoxNote11.Text;
			}
			else if(Index == 12)
			{
				retVal = textBoxNote12.Text;
			}
			else if(Index == 13)
			{
				retVal = textBoxNote13.Text;
			}
			else if(Index == 14)
			{
				retVal = textBoxNote14.Text;
			}
			else if(Index == 15)
			{
				retVal = textBoxNote15.Text;
			}
			else if(Index == 16)
			{
				retVal = textBoxNote16.Text;
			}
			else if(Index == 17)
			{
				retVal = textBoxNote17.Text;
			}
			else if(Index == 18)
			{
				retVal = textBoxNote18.Text;
			}
			else if(Index == 19)
			{
				retVal = textBoxNote19.Text;
			}
			else if(Index == 20)
			{
				retVal = textBoxNote20.Text;
			}

			return retVal;
		}
	}
}
