/*
 * A dialog for choosing sort columns, their order and an ascending flag. The constructor fills the
 * left list with unsorted columns and the right list with the current sort columns; buttons and
 * double-clicks move selected entries between the lists or reorder the right one. Of the buttons,
 * only OK writes back: it clears and refills the caller's ArrayList in place and stores the
 * checkbox, so Cancel leaves both unchanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	public class FormSort : Form
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.ListBox listBoxColumns;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonMoveRight;
		private System.Windows.Forms.Button buttonMoveLeft;
		private System.Windows.Forms.ListBox listBoxSortedColumns;
		private System.Windows.Forms.Button buttonMoveUp;
		private System.Windows.Forms.Button buttonMoveDown;

		private System.ComponentModel.Container components = null;
		private ArrayList m_AllColumns;
		private Label label2;
		private CheckBox checkBoxAscending;
		private ArrayList m_SortedColumns;
		private bool m_SortAscend;

		public FormSort(ArrayList ColumnsAll, ArrayList ColumnsSorted, bool AscendingSort)
		{
			// Copying the culture into the UI culture before InitializeComponent makes
			// ApplyResources pick resources for the thread's formatting culture.
			Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
			InitializeComponent();

			// The caller's list is held by reference, so OK's changes reach the caller through its
			// own ArrayList.
			m_AllColumns = ColumnsAll;
			m_SortedColumns = ColumnsSorted;
			m_SortAscend = AscendingSort;
			// All three loaders read the fields, so these calls must follow the assignments.
			LoadAllColumns();
			LoadSortedColumns();
			LoadAscendingSort();
		}

        public FormSort(ArrayList ColumnsAll, ArrayList ColumnsSorted, bool AscendingSort,string title)
            : this(ColumnsAll, ColumnsSorted,AscendingSort)
        {
            // Set after the chained constructor so it replaces the caption applied from resources.
            this.Text = title;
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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager ResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(FormSort));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.listBoxColumns = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonMoveRight = new System.Windows.Forms.Button();
			this.buttonMoveLeft = new System.Windows.Forms.Button();
			this.listBoxSortedColumns = new System.Windows.Forms.ListBox();
			this.buttonMoveUp = new System.Windows.Forms.Button();
			this.buttonMoveDown = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.checkBoxAscending = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			ResourceManager.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			ResourceManager.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonHelp
			// 
			ResourceManager.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// listBoxColumns
			// 
			ResourceManager.ApplyResources(this.listBoxColumns, "listBoxColumns");
			this.listBoxColumns.Name = "listBoxColumns";
			this.listBoxColumns.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxColumns.DoubleClick += new System.EventHandler(this.ListBoxColumnDoubleClicked);
			// 
			// label1
			// 
			ResourceManager.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// buttonMoveRight
			// 
			ResourceManager.ApplyResources(this.buttonMoveRight, "buttonMoveRight");
			this.buttonMoveRight.Name = "buttonMoveRight";
			this.buttonMoveRight.Click += new System.EventHandler(this.buttonMoveRight_Click);
			// 
			// buttonMoveLeft
			// 
			ResourceManager.ApplyResources(this.buttonMoveLeft, "buttonMoveLeft");
			this.buttonMoveLeft.Name = "buttonMoveLeft";
			this.buttonMoveLeft.Click += new System.EventHandler(this.buttonMoveLeft_Click);
			// 
			// listBoxSortedColumns
			// 
			ResourceManager.ApplyResources(this.listBoxSortedColumns, "listBoxSortedColumns");
			this.listBoxSortedColumns.Name = "listBoxSortedColumns";
			this.listBoxSortedColumns.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxSortedColumns.DoubleClick += new System.EventHandler(this.ListBoxSortedColumnDoubleClicked);
			// 
			// buttonMoveUp
			// 
			ResourceManager.ApplyResources(this.buttonMoveUp, "buttonMoveUp");
			this.buttonMoveUp.Name = "buttonMoveUp";
			this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
			// 
			// buttonMoveDown
			// 
			ResourceManager.ApplyResources(this.buttonMoveDown, "buttonMoveDown");
			this.buttonMoveDown.Name = "buttonMoveDown";
			this.buttonMoveDown.Click += new System.EventHandler(this.buttonMoveDown_Click);
			// 
			// label2
			// 
			ResourceManager.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// checkBoxAscending
			// 
			this.checkBoxAscending.Checked = true;
			this.checkBoxAscending.CheckState = System.Windows.Forms.CheckState.Checked;
			ResourceManager.ApplyResources(this.checkBoxAscending, "checkBoxAscending");
			this.checkBoxAscending.Name = "checkBoxAscending";
			// 
			// FormSort
			// 
			ResourceManager.ApplyResources(this, "$this");
			this.Controls.Add(this.checkBoxAscending);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonMoveDown);
			this.Controls.Add(this.buttonMoveUp);
			this.Controls.Add(this.listBoxSortedColumns);
			this.Controls.Add(this.buttonMoveLeft);
			this.Controls.Add(this.buttonMoveRight);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.listBoxColumns);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSort";
			this.ResumeLayout(false);
		}

        public ArrayList SortedColumns
		{
			set{m_SortedColumns = value;}
			get{return m_SortedColumns;}
		}

        public bool SortAscending
        {
            set { m_SortAscend = value; }
            get { return m_SortAscend; }
        }

		void LoadAllColumns()
		{
			listBoxColumns.Items.Clear();
			// Columns whose converted name already appears in the sorted list are left out, so
			// none shows in both lists.
			foreach(string HeaderText in m_AllColumns)
			{
				if(!m_SortedColumns.Contains(Utilities.ConvertToOriginalColumnName(HeaderText)))
				{
					listBoxColumns.Items.Add(Utilities.ConvertToOriginalColumnNameHeader(HeaderText));
				}
			}
		}

		void LoadSortedColumns()
		{
			listBoxSortedColumns.Items.Clear();
			foreach(string HeaderText in m_SortedColumns)
			{
				listBoxSortedColumns.Items.Add(Utilities.ConvertToOriginalColumnNameHeader(HeaderText));
			}
		}

		void LoadAscendingSort()
		{
			checkBoxAscending.Checked = m_SortAscend;
		}

		private void buttonMoveRight_Click(object sender, System.EventArgs e)
		{
			AddToSortList();			
		}

		void AddToSortList()
		{
			ArrayList SelectedColumns = new ArrayList();

			// Selections are copied first because removing items while enumerating SelectedItems
			// would change the collection being walked.
			foreach(string SelectedColumn in listBoxColumns.SelectedItems)
			{
				SelectedColumns.Add(SelectedColumn);
			}

			foreach(string SelectedColumn in SelectedColumns)
			{
				listBoxColumns.Items.Remove(SelectedColumn);
				listBoxSortedColumns.Items.Add(SelectedColumn);
			}		
		}

		void RemoveFromSortList()
		{
			ArrayList SelectedColumns = new ArrayList();
			foreach(string SelectedColumn in listBoxSortedColumns.SelectedItems)
			{
				SelectedColumns.Add(SelectedColumn);
			}

			foreach(string SelectedColumn in SelectedColumns)
			{
				listBoxSortedColumns.Items.Remove(SelectedColumn);
				listBoxColumns.Items.Add(SelectedColumn);
			}		
		}

		private void buttonMoveLeft_Click(object sender, System.EventArgs e)
		{
			RemoveFromSortList();
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			m_SortedColumns.Clear();
			foreach(string SortedColumn in listBoxSortedColumns.Items)
			{
				// The list shows header forms; the caller's list holds column names.
				m_SortedColumns.Add(Utilities.ConvertToOriginalColumnName(SortedColumn));
			}
			// The flag is read only here, so Cancel keeps the value passed to the constructor.
			m_SortAscend = checkBoxAscending.Checked;
			Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void buttonMoveUp_Click(object sender, System.EventArgs e)
		{
			ArrayList SelectedColumns = new ArrayList();

			foreach(string SelectedColumn in listBoxSortedColumns.SelectedItems)
			{
				SelectedColumns.Add(SelectedColumn);
			}

			foreach(string SelectedColumn in SelectedColumns)
			{
				// Selections come in ascending index order, so adjacent ones each step up without
				// passing each other; if the topmost is already first, the method returns before
				// moving anything and skips SetSelected.
				int Index = listBoxSortedColumns.Items.IndexOf(SelectedColumn);
				if(Index<=0)
					return;
				listBoxSortedColumns.Items.RemoveAt(Index);
				listBoxSortedColumns.Items.Insert(Index-1, SelectedColumn);
			}		
			SetSelected(SelectedColumns);
		}

		private void buttonMoveDown_Click(object sender, System.EventArgs e)
		{
			ArrayList SelectedColumns = new ArrayList();

			foreach (string SelectedColumn in listBoxSortedColumns.SelectedItems)
			{
				SelectedColumns.Add(SelectedColumn);
			}

			// Reversing moves the bottom item first. With a b c d e and c, d selected, d goes
			// last, then c goes below e, giving a b e c d; in selection order c and d would swap
			// and then swap back. If the bottom selection is already last, nothing moves.
			SelectedColumns.Reverse();

			foreach (string SelectedColumn in SelectedColumns)
			{
				int Index = listBoxSortedColumns.Items.IndexOf(SelectedColumn);
				if (Index >= listBoxSortedColumns.Items.Count-1)
					return;
				listBoxSortedColumns.Items.RemoveAt(Index);
				listBoxSortedColumns.Items.Insert(Index+1, SelectedColumn);
			}
			SetSelected(SelectedColumns);
		}

		void SetSelected(ArrayList SelectedColumns)
		{
			// After the reverse in the move-down handler, the first entry is the bottom-most
			// selection.
			if(SelectedColumns.Count>=1)
				this.listBoxSortedColumns.SelectedItem = SelectedColumns[0].ToString();
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{

			string strTopic = "PIMS_SET_SORT";
            
			Help.ShowHelp(this, Utilities.HelpFile, HelpNavigator.Topic, "html/" + strTopic + ".htm");

		}

		private void ListBoxColumnDoubleClicked(object sender, System.EventArgs e)
		{
			AddToSortList();
		}

		private void ListBoxSortedColumnDoubleClicked(object sender, System.EventArgs e)
		{
			RemoveFromSortList();
		}
	}
}
