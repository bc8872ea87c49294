/*
 * Provides a dialog that edits one ScenarioArc: its arc type, whether it uses execution logic, and
 * the logic text, with an autocomplete list and tooltip while the logic is typed. The constructor
 * stores the arc, copies its settings into the controls, and then builds a keyword tree in a
 * hidden-from-logic TreeView from the arc's end-node tables and start-node periods. Key presses in
 * the logic box drive the autocomplete through shared fields: typed, wordMatched, findNodeResult,
 * nameSpaceNode, foundNode and currentPath. The tree is looked up by colon-separated FullPath
 * strings. Only the OK handler writes back to the arc.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;
using System.Resources;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
    /// <summary>
    /// Arc editor form.
    /// </summary>
	public class FormArcEdit : System.Windows.Forms.Form
	{		
        /// <summary>
        /// Pairs a tree node's text with its Tag so a node's children can be sorted by text before
        /// they fill the autocomplete list.
        /// </summary>
        public class MemberItem: IComparable
        {
            public string DisplayText;
            public object Tag;

            /// <summary>
            /// IComparable implementation; adapted from the Zedgraph implementation
            /// </summary>
            /// <param name="obj">Object to compare</param>
            /// <returns>-1 for less than, 1 for greater than, and 0 for equal</returns>
            public int CompareTo( Object obj )
            {
                // Starts at 1, so a null argument ranks before this item, while any other
                // non-MemberItem type throws.
                int nCompare = 1;
                if (obj != null)
                {
                    if(obj is MemberItem)
                    {
                        MemberItem objCompare = (MemberItem)obj;
                        // Uses string.CompareTo, which is culture-sensitive, so the list order
                        // follows the current culture rather than ordinal order.
                        nCompare = this.DisplayText.CompareTo(objCompare.DisplayText);
                    }
                    else
                        throw new ArgumentException();
                }
                return nCompare;
            }       
            public MemberItem()
            {
            }
        }  
        /// <summary>
        /// Stored in TreeNode.Tag, where populateListBox maps Branch to image index 1 and anything
        /// else to 0, matching the imageList entries "leaf.bmp" at 0 and "branch.bmp" at 1.
        /// </summary>
        public enum ImageTypes : int
        {
            Leaf,
            Branch,
        }
        
		private System.Windows.Forms.GroupBox groupBoxArcType;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.RadioButton radioButtonArcTypeNormal;
        private System.Windows.Forms.RadioButton radioButtonArcTypeSelectionLink;
		private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.RadioButton radioButtonArcTypeParametricLink;
        private System.Windows.Forms.TreeView treeViewItems;
        private System.Windows.Forms.CheckBox checkBoxLogic;
        private System.Windows.Forms.RichTextBox richTextBoxLogic;
        private System.Windows.Forms.GroupBox groupStatus;
        private System.Windows.Forms.TextBox textBoxStatus;
        private System.Windows.Forms.Button buttonCheck;
        private Belnelia.SupplyChain.PIMS.PimsSET.GListBox listBoxAutoComplete;
        private System.Windows.Forms.TextBox textBoxTooltip;
        /// <summary>
        /// Holds the characters typed since the autocomplete list opened; it is both the prefix
        /// matched against list items and the span that selectItem replaces.
        /// </summary>
        private string typed = "";
        private System.Windows.Forms.ImageList imageList;
        /// <summary>
        /// Output of findNode, which only assigns it on a match, so callers reset it to null before
        /// searching.
        /// </summary>
        private System.Windows.Forms.TreeNode findNodeResult;
        /// <summary>
        /// Gates selectItem: an item is inserted only when this is true.
        /// </summary>
        private bool wordMatched = false;
        /// <summary>
        /// Deepest node matched by searchTree; it is the source of the tooltip text.
        /// </summary>
        private System.Windows.Forms.TreeNode nameSpaceNode;
        /// <summary>
        /// Once true, searchTree returns at once at every level.
        /// </summary>
        private bool foundNode = false;
        /// <summary>
        /// Path that searchTree builds segment by segment and compares against each node's
        /// FullPath. It is not rolled back after a recursive call.
        /// </summary>
        private string currentPath;
        /// <summary>
        /// Must equal treeViewItems.PathSeparator, set to ":" in InitializeComponent, or built
        /// paths will never equal TreeNode.FullPath.
        /// </summary>
        private const string PathSeparator = ":";

        ScenarioArc m_Arc = null;

        /// <summary>
        /// Static, so every new dialog reassigns the one shared ResourceManager used for
        /// message-box and status strings.
        /// </summary>
        private static ResourceManager rm = null;

        /// <summary>
        /// Arc editor form constructor.
        /// </summary>
        /// <param name="Arc">Arc to be edited.</param>
		public FormArcEdit(ScenarioArc Arc)
		{           
			// Runs before InitializeComponent so that both ApplyResources and rm.GetString resolve
			// resources for the user's current culture.
			System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture; 
			rm = new ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", Assembly.GetExecutingAssembly());

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Must be set before Initialize and LoadTree, which both dereference m_Arc.
            m_Arc = Arc;

            // setup the form for the specified arc
            Initialize();

			// Replaces the designer-supplied tree nodes with nodes built from the arc's data.
			LoadTree();
		}

        #region class dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormArcEdit));
            this.groupBoxArcType = new System.Windows.Forms.GroupBox();
            this.radioButtonArcTypeParametricLink = new System.Windows.Forms.RadioButton();
            this.radioButtonArcTypeSelectionLink = new System.Windows.Forms.RadioButton();
            this.radioButtonArcTypeNormal = new System.Windows.Forms.RadioButton();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.checkBoxLogic = new System.Windows.Forms.CheckBox();
            this.richTextBoxLogic = new System.Windows.Forms.RichTextBox();
            this.treeViewItems = new System.Windows.Forms.TreeView();
            this.groupStatus = new System.Windows.Forms.GroupBox();
            this.textBoxStatus = new System.Windows.Forms.TextBox();
            this.buttonCheck = new System.Windows.Forms.Button();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.textBoxTooltip = new System.Windows.Forms.TextBox();
            this.listBoxAutoComplete = new Belnelia.SupplyChain.PIMS.PimsSET.GListBox();
            this.groupBoxArcType.SuspendLayout();
            this.groupStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxArcType
            // 
            resources.ApplyResources(this.groupBoxArcType, "groupBoxArcType");
            this.groupBoxArcType.Controls.Add(this.radioButtonArcTypeParametricLink);
            this.groupBoxArcType.Controls.Add(this.radioButtonArcTypeSelectionLink);
            this.groupBoxArcType.Controls.Add(this.radioButtonArcTypeNormal);
            this.groupBoxArcType.Name = "groupBoxArcType";
            this.groupBoxArcType.TabStop = false;
            // 
            // radioButtonArcTypeParametricLink
            // 
            resources.ApplyResources(this.radioButtonArcTypeParametricLink, "radioButtonArcTypeParametricLink");
            this.radioButtonArcTypeParametricLink.Name = "radioButtonArcTypeParametricLink";
            // 
            // radioButtonArcTypeSelectionLink
            // 
            resources.ApplyResources(this.radioButtonArcTypeSelectionLink, "radioButtonArcTypeSelectionLink");
            this.radioButtonArcTypeSelectionLink.Name = "radioButtonArcTypeSelectionLink";
            // 
            // radioButtonArcTypeNormal
            // 
            resources.ApplyResources(this.radioButtonArcTypeNormal, "radioButtonArcTypeNormal");
            this.radioButtonArcTypeNormal.Name = "radioButtonArcTypeNormal";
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
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // checkBoxLogic
            // 
            this.checkBoxLogic.Checked = true;
            this.checkBoxLogic.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxLogic, "checkBoxLogic");
            this.checkBoxLogic.Name = "checkBoxLogic";
            this.checkBoxLogic.CheckedChanged += new System.EventHandler(this.checkBoxLogic_CheckedChanged);
            // 
            // richTextBoxLogic
            // 
            this.richTextBoxLogic.AcceptsTab = true;
            resources.ApplyResources(this.richTextBoxLogic, "richTextBoxLogic");
            this.richTextBoxLogic.Name = "richTextBoxLogic";
            this.richTextBoxLogic.KeyDown += new System.Windows.Forms.KeyEventHandler(this.richTextBoxLogic_KeyDown);
            this.richTextBoxLogic.MouseDown += new System.Windows.Forms.MouseEventHandler(this.richTextBoxLogic_MouseDown);
            // 
            // treeViewItems
            // 
            resources.ApplyResources(this.treeViewItems, "treeViewItems");
            this.treeViewItems.FullRowSelect = true;
            this.treeViewItems.Name = "treeViewItems";
            this.treeViewItems.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewItems.Nodes")))});
            this.treeViewItems.PathSeparator = ":";
            // 
            // groupStatus
            // 
            resources.ApplyResources(this.groupStatus, "groupStatus");
            this.groupStatus.Controls.Add(this.textBoxStatus);
            this.groupStatus.Name = "groupStatus";
            this.groupStatus.TabStop = false;
            // 
            // textBoxStatus
            // 
            resources.ApplyResources(this.textBoxStatus, "textBoxStatus");
            this.textBoxStatus.Name = "textBoxStatus";
            this.textBoxStatus.ReadOnly = true;
            // 
            // buttonCheck
            // 
            resources.ApplyResources(this.buttonCheck, "buttonCheck");
            this.buttonCheck.Name = "buttonCheck";
            this.buttonCheck.Click += new System.EventHandler(this.buttonCheck_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Lime;
            this.imageList.Images.SetKeyName(0, "leaf.bmp");
            this.imageList.Images.SetKeyName(1, "branch.bmp");
            // 
            // textBoxTooltip
            // 
            this.textBoxTooltip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(225)))));
            this.textBoxTooltip.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxTooltip, "textBoxTooltip");
            this.textBoxTooltip.Name = "textBoxTooltip";
            this.textBoxTooltip.ReadOnly = true;
            this.textBoxTooltip.Enter += new System.EventHandler(this.textBoxTooltip_Enter);
            // 
            // listBoxAutoComplete
            // 
            this.listBoxAutoComplete.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listBoxAutoComplete.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBoxAutoComplete.ImageList = this.imageList;
            resources.ApplyResources(this.listBoxAutoComplete, "listBoxAutoComplete");
            this.listBoxAutoComplete.Name = "listBoxAutoComplete";
            this.listBoxAutoComplete.SelectedIndexChanged += new System.EventHandler(this.listBoxAutoComplete_SelectedIndexChanged);
            this.listBoxAutoComplete.DoubleClick += new System.EventHandler(this.listBoxAutoComplete_DoubleClick);
            this.listBoxAutoComplete.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBoxAutoComplete_KeyDown);
            // 
            // FormArcEdit
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonCheck);
            this.Controls.Add(this.groupStatus);
            this.Controls.Add(this.treeViewItems);
            this.Controls.Add(this.listBoxAutoComplete);
            this.Controls.Add(this.richTextBoxLogic);
            this.Controls.Add(this.checkBoxLogic);
            this.Controls.Add(this.textBoxTooltip);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBoxArcType);
            this.HelpButton = true;
            this.MinimizeBox = false;
            this.Name = "FormArcEdit";
            this.groupBoxArcType.ResumeLayout(false);
            this.groupStatus.ResumeLayout(false);
            this.groupStatus.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Initialize the form with the specified arc
        /// </summary>
        private void Initialize()
        {
			// initialize arc type radio buttons
			if (m_Arc.ArcType == ScenarioArcType.Normal)
			{
                // If ArcType is none of the three handled values, no radio button starts checked.
                radioButtonArcTypeNormal.Checked = true;
			}
			else if (m_Arc.ArcType == ScenarioArcType.ParametricLink)
			{
                radioButtonArcTypeParametricLink.Checked = true;
			}
			else if (m_Arc.ArcType == ScenarioArcType.SelectionLink)
			{
                radioButtonArcTypeSelectionLink.Checked = true;
			}

			// setup the status, when can't be SelectionLink or ParametricLink
			if (m_Arc.IsValidType(ScenarioArcType.ParametricLink) == false)
			{
                // A disabled option may still be the checked one if the arc already has that type.
                radioButtonArcTypeParametricLink.Enabled = false;
			}
			if (m_Arc.IsValidType(ScenarioArcType.SelectionLink) == false)
			{
                radioButtonArcTypeSelectionLink.Enabled = false;
			}

            // If this changes the designer default of true, CheckedChanged also fires and sets the
            // status box. When the value stays true, no event fires, so the branch below sets the
            // enabled state.
            checkBoxLogic.Checked = m_Arc.UseExecutionLogic;
            richTextBoxLogic.Text = m_Arc.ExecutionLogic;

            if (checkBoxLogic.Checked == false)
            {
                richTextBoxLogic.Enabled = false;
                buttonCheck.Enabled = false;
            }
            else
            {
                richTextBoxLogic.Enabled = true;
                buttonCheck.Enabled = true;
            }
        }

        private void richTextBoxLogic_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyDown fires before the key's character is inserted, so the character before the
            // caret is the one Backspace is about to delete.
            int caretPosition = richTextBoxLogic.SelectionStart;
            string keyDownChar = "";
            if (caretPosition > 0)
            {
                keyDownChar = richTextBoxLogic.Text.Substring(caretPosition - 1, 1);
            }

            // Shift with OemSemicolon gives ':'. Pressing it opens the children of the path just
            // before the caret. For example, "Base" followed by ':' lists the children of the node
            // whose FullPath is "Base".
            if (e.KeyCode == System.Windows.Forms.Keys.OemSemicolon && e.Shift)
            {
                if (!listBoxAutoComplete.Visible) //Popups
                {
                    string lastWord = getLastWord();
                    if (populateListBox(lastWord))
                    {
                        Point locationOnForm = richTextBoxLogic.GetPositionFromCharIndex(richTextBoxLogic.SelectionStart);
                        int charHeight = (int)Math.Ceiling(richTextBoxLogic.Font.GetHeight());
                        // Places the list a fixed offset from the caret's position and one line
                        // height lower, so it appears below the current line.
                        locationOnForm.Y += 146;
                        locationOnForm.Y += charHeight;
                        locationOnForm.X += 8;
                        listBoxAutoComplete.Location = locationOnForm;

                        listBoxAutoComplete.BringToFront();
                        listBoxAutoComplete.Show();
                    }
                }
                else //Hide when Pressing ":" and the list is there
                {
                    // Pressing ':' again while the list is open closes it and drops the typed
                    // prefix.
                    listBoxAutoComplete.Hide();
                    typed = "";
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Back)
            {                       
                textBoxTooltip.Hide();

                // Trims the last character from typed, then closes the list if the deleted
                // character is one that can open it. At caret 0, keyDownChar stays empty and
                // String.Contains("") is true, so the list closes.
                if (typed.Length > 0)
                    typed = typed.Substring(0, typed.Length - 1);
                
                // First check if it is actually keyword
                // Hide list box if the key is not valid, otherwise, everything is fine                
                if (isKeyword(keyDownChar))
                {
                    listBoxAutoComplete.Hide();
                    return;
                }
            }
            else if(e.KeyCode == System.Windows.Forms.Keys.Up)
            {
                textBoxTooltip.Hide();

                if (listBoxAutoComplete.Visible)
                {
                    // Marking a match lets Return, Tab or Space insert the highlighted item even
                    // when the typed prefix matched nothing, once an item is highlighted.
                    wordMatched = listBoxAutoComplete.SelectedIndex != -1;
                    if (listBoxAutoComplete.SelectedIndex > 0)
                    {
                        listBoxAutoComplete.SelectedIndex--;
                    }
                    e.Handled = true;
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Down)
            {
                textBoxTooltip.Hide();

                if (listBoxAutoComplete.Visible)
                {
                    // Unlike Up, this always marks a match, so Return inserts the highlighted
                    // item. At the last item, the selection stays put.
                    wordMatched = true;         
                    if (listBoxAutoComplete.SelectedIndex < listBoxAutoComplete.Items.Count - 1)
                    {
                        listBoxAutoComplete.SelectedIndex++;
                    }
                    e.Handled = true;
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.D9)
            {                
                // The D9 key is checked without looking at Shift, so a plain 9 also looks up the
                // word before the caret and may show a tooltip.
                string lastWord = getLastWord();
                           
                foundNode = false;
                nameSpaceNode = null;
                currentPath = "";
               
                // Passes true, so non-matching siblings never set foundNode, and nameSpaceNode
                // ends as the deepest node along the path.
                searchTree(treeViewItems.Nodes, lastWord, true);
                if (nameSpaceNode !=null)
                {
                    // Shows text only for nodes whose Tag is a string; nodes tagged with
                    // ImageTypes are ignored.
                    if (nameSpaceNode.Tag !=null && nameSpaceNode.Tag is string)
                    {
                        textBoxTooltip.Text = (string)nameSpaceNode.Tag;

                        Point locationOnForm = richTextBoxLogic.GetPositionFromCharIndex(richTextBoxLogic.SelectionStart);
                        int charHeight = (int)Math.Ceiling(richTextBoxLogic.Font.GetHeight());
                        locationOnForm.Y += charHeight + 2;
                        locationOnForm.X -= 10;
                        textBoxTooltip.Location = locationOnForm;
                        // Sizes at 6 pixels per character. For example, 40 characters give 240
                        // wide. 120 characters give 720, capped to 300, with height 120/50 = 2
                        // times 15 = 30. Because of integer division, 80 characters give height
                        // 15.
                        textBoxTooltip.Width = textBoxTooltip.Text.Length * 6;
                        textBoxTooltip.Size = new Size(textBoxTooltip.Text.Length * 6, textBoxTooltip.Height);
                        if (textBoxTooltip.Width > 300)
                        {
                            textBoxTooltip.Width = 300;
                            int ct = textBoxTooltip.Text.Length / 50;
                            textBoxTooltip.Height = ct * 15;
                        }
                        textBoxTooltip.Show();
                    }
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.D8)
            {
                // The D8 key closes any tooltip.
                textBoxTooltip.Hide();
            }
            else if (e.KeyValue < 48
                || (e.KeyValue >= 58 && e.KeyValue <= 64)
                || (e.KeyValue >= 91 && e.KeyValue <= 96)
                || e.KeyValue > 122)
            {
                // Reached for every key outside letters A–Z (65–90), digits 0–9 (48–57) and codes
                // 97–122, for example Return (13), Tab (9), Space (32) and Shift (16).
                if (listBoxAutoComplete.Visible)
                {
                    // Inserts the selection in place of the typed prefix. SuppressKeyPress keeps
                    // the Return, Tab or Space character out of the text.
                    if (e.KeyCode == System.Windows.Forms.Keys.Return
                        || e.KeyCode == System.Windows.Forms.Keys.Tab
                        || e.KeyCode == System.Windows.Forms.Keys.Space)
                    {
                        textBoxTooltip.Hide();
                        selectItem();
                        typed = "";
                        wordMatched = false;
                        e.Handled = true;
                        e.SuppressKeyPress = true;
                    }
                    // The Shift key on its own (code 16) also arrives here, so the list stays open
                    // while Shift is held, for example on the way to a colon. Hiding it ends the
                    // typed prefix.
                    if (!e.Shift)
                    {
                        listBoxAutoComplete.Hide();
                        typed = "";
                    }
                }
            }
            else if (!listBoxAutoComplete.Visible)
            {
                // With the list closed, a letter or digit opens the top-level list only if it is
                // one of the characters in isKeyword's set. KeyValue for letters is upper case,
                // for example 'P' (80).
                char key = (char)e.KeyValue;
                if (isKeyword(key.ToString())) 
                {
                    string path = "Root"; 
                    // Relies on a node whose FullPath is "Root", or on the "Current:Root" fallback
                    // inside populateListBox.
                    if (populateListBox(path))
                    {
                        Point locationOnForm = richTextBoxLogic.GetPositionFromCharIndex(richTextBoxLogic.SelectionStart);
                        int charHeight = (int)Math.Ceiling(richTextBoxLogic.Font.GetHeight());
                        locationOnForm.Y += 146;
                        locationOnForm.Y += charHeight;
                        locationOnForm.X += 8;
                        listBoxAutoComplete.Location = locationOnForm;

                        listBoxAutoComplete.BringToFront();
                        listBoxAutoComplete.Show();
                        // Starts typed with the opening key and highlights the first item
                        // beginning with it.
                        SelectMatchedItem(key);
                    }
                }
                else
                {
                    // Any other character ends any pending prefix.
                    typed = "";                      
                }
            }
            else
            {
                char keyChar = (char)e.KeyValue;
                // Extends the prefix and closes the list when nothing matches. For example, with
                // items "Activity" and "Cost", "C" selects Cost and "CX" closes the list.
                if (SelectMatchedItem(keyChar) == false)
                {
                    listBoxAutoComplete.Hide();
                    typed = "";
                }
            }

        }
        /// <summary>
        /// Returns false without touching typed when the list is hidden. Otherwise it appends ch
        /// and selects the first item, in sorted list order, that starts with the prefix, ignoring
        /// case.
        /// </summary>
        bool SelectMatchedItem(char ch)
        {
            if (!listBoxAutoComplete.Visible)
            {
                return false;
            }

            typed += ch;               
            wordMatched = false;
            
            // Leaves the previous selection unchanged when no item matches.
            for (int i = 0; i < listBoxAutoComplete.Items.Count; i++)
            {
                if (listBoxAutoComplete.Items[i].ToString().ToLower().StartsWith(typed.ToLower()))
                {
                    wordMatched = true;                       
                    listBoxAutoComplete.SelectedIndex = i;
                    break;
                }
            }
            return wordMatched;
        }
        
        /// <summary>
        /// A substring test against "PIMS:CONB": 'c' upper-cases to "C" and matches, 'x' does not,
        /// and a longer string such as "IMS" also matches.
        /// </summary>
        private bool isKeyword(string ch)
        {
            string str = "PIMS" + PathSeparator + "CONB";
            if (str.Contains(ch.ToUpper()))
                return true;
            else
                return false;
        }
        
        private void richTextBoxLogic_MouseDown(object sender, MouseEventArgs e)
        {
            // A click can move the caret away from the prefix, so the list, the tooltip and typed
            // are all reset.
            textBoxTooltip.Hide();
            listBoxAutoComplete.Hide();
            typed = "";
        }

        private void listBoxAutoComplete_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Returns focus to the editor so the list never keeps the keyboard; the editor's own
            // handler navigates it with Up and Down.
            richTextBoxLogic.Focus();
        }

        private void listBoxAutoComplete_DoubleClick(object sender, EventArgs e)
        {
            if (listBoxAutoComplete.SelectedItems.Count == 1)
            {
                // selectItem acts only when wordMatched is true, so this is set first and cleared
                // after the insertion.
                wordMatched = true;
                selectItem();
                listBoxAutoComplete.Hide();
                typed = "";
                richTextBoxLogic.Focus();
                wordMatched = false;
            }
        }

        private void listBoxAutoComplete_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clicking an item selects it but returns focus to the text, so typing continues
            // there.
            richTextBoxLogic.Focus();
        }

        private void textBoxTooltip_Enter(object sender, EventArgs e)
        {
            richTextBoxLogic.Focus();
        }

        /// <summary>
        /// Walks the path one colon segment at a time, for example "Base:ObjFn". At the top level
        /// currentPath becomes "Base" and the Base node matches and is recursed into with "ObjFn".
        /// There currentPath becomes "Base:ObjFn", and the matching child becomes nameSpaceNode.
        /// </summary>
        private void searchTree(TreeNodeCollection treeNodes, string path, bool continueUntilFind)
        {
            // Set only when continueUntilFind is false.
            if (foundNode)
            {
                return;
            }
            string currentNameSpace ="";
            int indexOf = path.IndexOf(PathSeparator);                          
            if (indexOf != -1)
            {
                currentNameSpace = path.Substring(0, indexOf);
                if (currentPath != "")
                {
                    currentPath = currentPath + PathSeparator + currentNameSpace;
                }
                else
                {
                    currentPath = currentNameSpace;
                }
                path = path.Remove(0, indexOf + 1);                
            }
            else
            {
                // For the last segment, the segment is appended to the accumulated path. For
                // example, "Base" plus "ObjFn" gives "Base:ObjFn".
                currentPath = (currentPath != "" ? currentPath + PathSeparator : "") + path;
            }
            for(int i =0; i < treeNodes.Count; i++)
            {
                // FullPath joins node texts with the tree's ":" separator from the top-level node
                // down, so it is compared with the whole accumulated path and not the node's own
                // text.
                if (treeNodes[i].FullPath == currentPath)
                {
                    if (continueUntilFind)
                    {
                        nameSpaceNode = treeNodes[i];
                    }                   
                    nameSpaceNode = treeNodes[i];
                    searchTree(treeNodes[i].Nodes, path, continueUntilFind);
                }
                else
                {
                    if (continueUntilFind == false)
                    {
                        // In stop-at-first-mismatch mode, any non-matching sibling ends the whole
                        // search.
                        foundNode = true;
                        return;
                    }
                   
                }
            }
        }

       /// <summary>
       /// Depth-first search of the whole tree for a node whose FullPath equals path. A match
       /// returns only from its own level, so outer levels keep scanning, and a later node with the
       /// same full path overwrites the result.
       /// </summary>
       private void findNode(string path, TreeNodeCollection treeNodes)
        {
            for (int i = 0; i < treeNodes.Count; i++)
            {
                if (treeNodes[i].FullPath == path)
                {
                    findNodeResult = treeNodes[i];
                    return;
                }
                else if (treeNodes[i].Nodes.Count > 0)
                {
                    findNode(path, treeNodes[i].Nodes);
                }
            }
        }
      
        /// <summary>
        /// Returns true only when the node for word is found and has children. Those children then
        /// replace the list contents, sorted by text. An empty word, or a node that is not found,
        /// leaves the list unchanged. A found node without children clears it and returns false.
        /// </summary>
        private bool populateListBox(string word)
        {
            bool populated = false;
           
            if (word != "")
            {
                findNodeResult = null;
                findNode(word, treeViewItems.Nodes);
                //If not found just insert the root node name to the path
                if (findNodeResult == null)
                {                   
                    // Lets a path typed without a top-level prefix resolve under that top-level
                    // branch. For example, "X" is retried as "Current:X".
                    string path2 = "Current" + PathSeparator + word;
                    findNode(path2, treeViewItems.Nodes);                    
                }
                if (findNodeResult != null)
                {
                    listBoxAutoComplete.Items.Clear();
                    if (findNodeResult.Nodes.Count > 0)
                    {
                        populated = true;

                        MemberItem[] newItemArray = new MemberItem[findNodeResult.Nodes.Count];
                        for (int j = 0; j < findNodeResult.Nodes.Count; j++)
                        {
                            MemberItem mi = new MemberItem();
                            mi.DisplayText = findNodeResult.Nodes[j].Text;
                            mi.Tag = findNodeResult.Nodes[j].Tag;
                            
                            newItemArray[j] = mi;
                        }
                        // Sorts with MemberItem.CompareTo, so items appear alphabetically whatever
                        // order the tree nodes were added in.
                        Array.Sort(newItemArray);

                        for (int k = 0; k < newItemArray.Length; k++)
                        {
                            // Nodes with no ImageTypes tag get image 0, the leaf icon.
                            int imageIndex = 0;
                            if (newItemArray[k].Tag != null && newItemArray[k].Tag is ImageTypes) 
                            {
                                ImageTypes imgType = ((ImageTypes)(newItemArray[k].Tag));
                                if (imgType == ImageTypes.Branch)
                                {
                                    imageIndex = 1;
                                }
                            }
                           listBoxAutoComplete.Items.Add(new GListBoxItem(newItemArray[k].DisplayText,imageIndex));
                        }
                    }
                }
            }
            return populated;
        }

        /// <summary>
        /// Acts only when wordMatched is set and an item is selected. It replaces the typed prefix,
        /// the span from caret - typed.Length to the caret. For example, with the caret at 10 and
        /// typed "ob", characters 8 and 9 are replaced.
        /// </summary>
        private void selectItem()
        {
            if (wordMatched && listBoxAutoComplete.SelectedItem != null)
            {
                int currentCaret = richTextBoxLogic.SelectionStart;
                int lastWordStart = richTextBoxLogic.SelectionStart - typed.Length;
                int lastWordEnd = richTextBoxLogic.SelectionStart;
                // Keeps the end of the replaced span within the text before the Substring calls.
                if (lastWordEnd >= richTextBoxLogic.Text.Length) //Set it to the last index
                    lastWordEnd = richTextBoxLogic.Text.Length;

                string beforeWord = richTextBoxLogic.Text.Substring(0, lastWordStart);
                string typedWord = listBoxAutoComplete.SelectedItem.ToString();
                string afterWord = richTextBoxLogic.Text.Substring(lastWordEnd, richTextBoxLogic.Text.Length - lastWordEnd);
                richTextBoxLogic.Text = beforeWord + typedWord + afterWord;
                // Puts the caret just after the inserted item so typing continues after it.
                richTextBoxLogic.SelectionStart = beforeWord.Length + typedWord.Length;
            }
        }

        /// <summary>
        /// Reads backwards from the caret up to a space, '!' or newline, or the start of the text.
        /// For example, "x Base:Sell" with the caret at the end gives "Base:Sell", because ':' does
        /// not stop the scan.
        /// </summary>
        private string getLastWord()
        {
            string lastWord = "";
            int currentCaret = richTextBoxLogic.SelectionStart;
            // With the caret at 0 or 1 the result is empty, even if one character precedes the
            // caret.
            if (currentCaret > 1)
            {
                string sel;
                char ch = new char();
                // The default char value is '\0', which lets the loop run at least once.
                while ((ch != ' ' && ch != '!' && ch != '\n' && currentCaret > 0))
                {
                    currentCaret--;
                    sel = richTextBoxLogic.Text.Substring(currentCaret, 1);
                    ch = sel[0];
                    if (ch != '!')
                        lastWord = lastWord + ch;
                }
                char[] arr = lastWord.ToCharArray();
                Array.Reverse(arr);
                lastWord = new string(arr);
            }
            // Trim removes the stopping space or newline that was collected.
            return lastWord.Trim();
        }
		#region buttons event handling
		/// <summary>
		/// OK button event handler.
		/// </summary>
		/// <param name="sender">OK button.</param>
		/// <param name="e">
		/// Event arguments.
		/// </param>
		private	void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Only set to false when the user declines the data-loss prompt. Declining keeps the
			// arc's current type, but the logic settings below are still saved and the dialog
			// still closes.
			bool performChange = true;
                
			// prompt user for potential data loss from nested children when transitioning
			// from a normal relationship to a parametric or select link
			if (radioButtonArcTypeNormal.Checked == true)
			{
				m_Arc.ArcType = ScenarioArcType.Normal;
			}
			else if (radioButtonArcTypeParametricLink.Checked == true)
			{
				// The prompt appears only when the end node has delta rows. With none, the switch
				// happens silently.
				if (m_Arc.EndNode.DeltaData.Rows.Count > 0)
				{
					DialogResult result = MessageBox.Show(rm.GetString("LossOfDataInChild") 
						+ Environment.NewLine 
						+ rm.GetString("ContinueQuery"),
						rm.GetString("DataLossWarning"), 
						MessageBoxButtons.YesNo, 
						MessageBoxIcon.Warning, 
						MessageBoxDefaultButton.Button1);

					if (result == DialogResult.No)
					{
						performChange = false;
					}
				}

				if (performChange == true)
				{
					// The type is set before BindToParentParametric receives the arc.
					m_Arc.ArcType = ScenarioArcType.ParametricLink;

					// purge any nested editing from the chain
					m_Arc.EndNode.BindToParentParametric(m_Arc);
				}
			}
			else if (radioButtonArcTypeSelectionLink.Checked == true)
			{
				if (m_Arc.EndNode.DeltaData.Rows.Count > 0)
				{
					DialogResult result = MessageBox.Show(rm.GetString("LossOfDataInChild") 
						+ Environment.NewLine 
						+ rm.GetString("ContinueQuery"),
						rm.GetString("DataLossWarning"), 
						MessageBoxButtons.YesNo, 
						MessageBoxIcon.Warning, 
						MessageBoxDefaultButton.Button1);

					if (result == DialogResult.No)
					{
						performChange = false;
					}
				}

				if (performChange == true)
				{
					m_Arc.ArcType = ScenarioArcType.SelectionLink;

					// purge any nested editing from the chain
					m_Arc.EndNode.BindToParentScenario(m_Arc);
				}
			}

            // Saved whichever type branch ran, including a declined change.
            m_Arc.UseExecutionLogic = checkBoxLogic.Checked;
            m_Arc.ExecutionLogic = richTextBoxLogic.Text;

			this.Close();
		}

		/// <summary>
		/// Cancel button event handler.
		/// </summary>
		/// <param name="sender">Cancel button.</param>
		/// <param name="e">
		/// Event arguments.
		/// </param>
		private	void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// Closes without writing anything, because only the OK handler updates m_Arc.
			this.Close();
		}

		/// <summary>
		/// Help button event handler.
		/// </summary>
		/// <param name="sender">Help button.</param>
		/// <param name="e">
		/// Event arguments.
		/// </param>
		private	void buttonHelp_Click(object sender, System.EventArgs e)
		{
			string helpTag = "Arcs";
			// Opens the topic "html/Arcs.htm" inside the help file named by Utilities.HelpFile.
			Help.ShowHelp(this, Utilities.HelpFile, HelpNavigator.Topic, "html/" + helpTag + ".htm");
		}

		/// <summary>
		/// Check button event handler.
		/// </summary>
		/// <param name="sender">Check button.</param>
		/// <param name="e">
		/// Event arguments.
		/// </param>
		private	void buttonCheck_Click(object sender, System.EventArgs e)
		{
			string text = richTextBoxLogic.Text;
			// Preset to the localized no-errors message, so that text shows unless
			// CheckFormulaHandler replaces it.
			string status = rm.GetString("NoErrorsDetected");

			// Any change the handler makes to text is not copied back into the logic box.
			m_Arc.CheckFormulaHandler(ref text, ref status);
			
			textBoxStatus.Text = status;
		}
		#endregion

        private void checkBoxLogic_CheckedChanged(object sender, EventArgs e)
        {
            // Clears any earlier check result, since it may no longer match the logic.
            textBoxStatus.Text = null;

            if (checkBoxLogic.Checked == false)
            {
                richTextBoxLogic.Enabled = false;
                buttonCheck.Enabled = false;
                textBoxStatus.Enabled = false;
                textBoxStatus.BackColor = Color.Empty;
            }
            else
            {
                richTextBoxLogic.Enabled = true;
                buttonCheck.Enabled = true;
                textBoxStatus.Enabled = true;
                textBoxStatus.BackColor = Color.White;
            }
        }

        #region Load Tree
		/// <summary>
		/// Builds four top-level nodes in order: the keyword root, Base, Parent and Current. The
		/// root's PURC, SELL and CCAP nodes are marked Branch here, but they get no children in
		/// this method.
		/// </summary>
		private void LoadTree()
		{
			this.treeViewItems.Nodes.Clear();

			// Clearing first drops the placeholder nodes loaded from resources in
			// InitializeComponent.
			TreeNode root = this.treeViewItems.Nodes.Add(Utilities.SelKeywordRoot);

			TreeNode b = root.Nodes.Add(Utilities.SelKeywordParent);
			b.Tag = ImageTypes.Branch;
			b = root.Nodes.Add(Utilities.SelKeywordBase);
			b.Tag = ImageTypes.Branch;
			b = root.Nodes.Add(Utilities.SelKeywordSELL);
			b.Tag = ImageTypes.Branch;
			b = root.Nodes.Add(Utilities.SelKeywordPURC);
			b.Tag = ImageTypes.Branch;
			b = root.Nodes.Add(Utilities.SelKeywordCCAP);
			b.Tag = ImageTypes.Branch;                

			root.Nodes.Add(Utilities.SelKeywordObjFn);
			root.Nodes.Add(Utilities.SelKeywordInfeasible);
			TreeNode materialOutOfBalanceNode = root.Nodes.Add(Utilities.SelKeywordMaterialOutOfBalance);
			AddPeriodNodes(materialOutOfBalanceNode);
			root.Nodes.Add(Utilities.SelKeywordNonconverged);
            TreeNode PenaltiesNode = root.Nodes.Add(Utilities.SelKeywordPenalties);
            AddPeriodNodes(PenaltiesNode);
			// Each of these three top-level nodes gets the same children, built from the same
			// end-node tables.
			LoadTree(Utilities.SelKeywordBase);
			LoadTree(Utilities.SelKeywordParent);
			LoadTree(Utilities.SelKeywordCurrent);
		}

		/// <summary>
		/// Adds one top-level node named parent, with the result keywords, period children and one
		/// branch per table the end node has data for.
		/// </summary>
		private void LoadTree(string parent)
		{
			TreeNode root = this.treeViewItems.Nodes.Add(parent);

			root.Nodes.Add(Utilities.SelKeywordObjFn);
			root.Nodes.Add(Utilities.SelKeywordInfeasible);
			TreeNode materialOutBalanceNode = root.Nodes.Add(Utilities.SelKeywordMaterialOutOfBalance);
			AddPeriodNodes(materialOutBalanceNode);
			root.Nodes.Add(Utilities.SelKeywordNonconverged);
            TreeNode penaltiesNode = root.Nodes.Add(Utilities.SelKeywordPenalties);
            AddPeriodNodes(penaltiesNode);

			// Runs for BUY, SELL and CAPS. Any table that GetData returns as null adds nothing.
			AddDataTableNodes("BUY", root);
			AddDataTableNodes("SELL", root);
			AddDataTableNodes("CAPS", root);
		}

		private void AddDataTableNodes(string tableName, TreeNode parentNode)
		{
			// Tables come from the end node, while periods come from the start node in
			// AddPeriodNodes.
			DataTable dataTable = m_Arc.EndNode.GetData(tableName, false);

			if (dataTable == null)
			{
				return;
			}
			TreeNode tableNode;

			if (("BUY" == tableName))
			{
				tableNode = parentNode.Nodes.Add(Utilities.SelKeywordPURC);
				tableNode.Tag = ImageTypes.Branch; 
			}
			else if (("SELL" == tableName))
			{
				tableNode = parentNode.Nodes.Add(Utilities.SelKeywordSELL);
				tableNode.Tag = ImageTypes.Branch; 
			}
			else if (("CAPS" == tableName))
			{
				tableNode = parentNode.Nodes.Add(Utilities.SelKeywordCCAP);
				tableNode.Tag = ImageTypes.Branch; 
			}
			else 
			{  
				return;
			}

			TreeNode recordNode;
			// Exact type comparison, so subclasses of ScenarioNodeSelection do not get the
			// placeholder record node.
			if (m_Arc.StartNode.GetType() == typeof(ScenarioNodeSelection))
			{
				recordNode = tableNode.Nodes.Add(Utilities.ReplacementTextTag);
				AddTableTagNodes(tableName, recordNode);
			}

			foreach (DataRow row in dataTable.Rows)
			{
				// One child per row, named by its Tag column. A DBNull value produces a node with
				// empty text.
				string tag = row["Tag"].ToString();
				recordNode = tableNode.Nodes.Add(tag);   
				AddTableTagNodes(tableName, recordNode);
			}
		}

		private void AddTableTagNodes(string tableName, TreeNode tagNode)
		{
			TreeNode recordDataNode;
			if (("BUY" == tableName) ||
				("SELL" == tableName))
			{
				// BUY and SELL records get six fields, each with period children.
				recordDataNode = tagNode.Nodes.Add(Utilities.SelKeywordActivity);
				AddPeriodNodes(recordDataNode);  
				recordDataNode = tagNode.Nodes.Add(Utilities.SelKeywordDJ);
				AddPeriodNodes(recordDataNode);  
				recordDataNode = tagNode.Nodes.Add(Utilities.SelKeywordSlack);
				AddPeriodNodes(recordDataNode);  
				recordDataNode = tagNode.Nodes.Add(Utilities.SelKeywordCost);
				AddPeriodNodes(recordDataNode);  
				recordDataNode = tagNode.Nodes.Add(Utilities.SelKeywordHiBound);
				AddPeriodNodes(recordDataNode);  
				recordDataNode = tagNode.Nodes.Add(Utilities.SelKeywordLoBound);
				AddPeriodNodes(recordDataNode);  
                // Marks the record as a branch so it shows the branch icon in the list.
                tagNode.Tag = ImageTypes.Branch; 
			}
			else if (("CAPS" == tableName))
			{
				recordDataNode = tagNode.Nodes.Add(Utilities.SelKeywordActivity);
				AddPeriodNodes(recordDataNode);  
				recordDataNode = tagNode.Nodes.Add(Utilities.SelKeywordPI);
				AddPeriodNodes(recordDataNode);  
				recordDataNode = tagNode.Nodes.Add(Utilities.SelKeywordSlack);
				AddPeriodNodes(recordDataNode);  
				recordDataNode = tagNode.Nodes.Add(Utilities.SelKeywordHiRHS);
				AddPeriodNodes(recordDataNode);  
				recordDataNode = tagNode.Nodes.Add(Utilities.SelKeywordLoRHS);
				AddPeriodNodes(recordDataNode);  
                tagNode.Tag = ImageTypes.Branch; 
			}
		}

		private void AddPeriodNodes(TreeNode tagNode)
		{
			// Adds nothing when the start node has no PERIODS table or GetPeriods returns null,
			// and then tagNode is not marked Branch here.
			DataTable periodsTable = m_Arc.StartNode.GetData("PERIODS", false);

			if (periodsTable == null)
			{
				return;
			}

			Hashtable periods = Utilities.GetPeriods(periodsTable);
			if (periods == null)
			{
				return;
			}

            // A table holding only the default period adds no children. An empty table does not
            // return here.
            if (periods.Count == 1 && periods.ContainsKey(Utilities.PimsValueDefaultPeriod))
            {
                return;
            }

			TreeNode periodNode;
			// Selection start nodes get a placeholder period entry ahead of the real periods.
			if (m_Arc.StartNode.GetType() == typeof(ScenarioNodeSelection))
			{
				periodNode = tagNode.Nodes.Add(Utilities.ReplacementTextPeriod);
			}

			// Hashtable key order is unspecified, so the nodes are unordered here; populateListBox
			// sorts them later.
			foreach (string period in periods.Keys)
			{
				if (!period.Equals(Utilities.PimsValueDefaultPeriod))
				{
                    periodNode = tagNode.Nodes.Add(period);
				}
			} 
            // Reached also when only the placeholder was added, or when periods is empty, so the
            // node can be marked Branch with no children.
            tagNode.Tag = ImageTypes.Branch; 
		}
		#endregion
    }
}
