// Stand-in for the check-list drop-down of the planning program's widget library that
// FormScenarioEdit.cs uses: a button that drops down a list of checkable items.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Belnelia.SupplyChain.PIMS.PimsInput.WinFormWidgets
{
    public class PickemDropperSelectionChangeEventArgs : EventArgs
    {
        public ListView listViewItems;

        public PickemDropperSelectionChangeEventArgs(ListView items)
        {
            listViewItems = items;
        }
    }

    public class PickemDropper : UserControl
    {
        public delegate void SelectionChangeHandler(object sender, PickemDropperSelectionChangeEventArgs args);

        /// <summary>
        /// Raised after the user checks or unchecks an item.
        /// </summary>
        public event SelectionChangeHandler OnSelectionChange;

        private string m_Caption;
        private ListView listViewItems;
        private bool filling;

        public PickemDropper(string caption, ListViewItem[] items)
        {
            m_Caption = caption;
            // Clicking the drop-down does not take the focus, so an open list closes on it.
            SetStyle(ControlStyles.Selectable, false);
            listViewItems = new ListView();
            listViewItems.View = View.Details;
            listViewItems.HeaderStyle = ColumnHeaderStyle.None;
            listViewItems.Columns.Add("", 156);
            listViewItems.CheckBoxes = true;
            listViewItems.Visible = false;
            listViewItems.Size = new Size(180, 160);
            listViewItems.ItemChecked += new ItemCheckedEventHandler(listViewItems_ItemChecked);
            listViewItems.Leave += new EventHandler(listViewItems_Leave);
            FillPickem(items);
        }

        public ListView ItemListView
        {
            get { return listViewItems; }
        }

        /// <summary>
        /// Replaces the list; each item keeps its Text, Tag and Checked.
        /// </summary>
        public void FillPickem(ListViewItem[] items)
        {
            filling = true;
            listViewItems.Items.Clear();
            foreach (ListViewItem item in items)
            {
                ListViewItem copy = new ListViewItem(item.Text);
                copy.Tag = item.Tag;
                copy.Checked = item.Checked;
                listViewItems.Items.Add(copy);
            }
            filling = false;
        }

        public void Reset()
        {
            filling = true;
            listViewItems.Items.Clear();
            filling = false;
        }

        /// <summary>
        /// Drawn as a drop-down button with the caption and an arrow.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            ControlPaint.DrawButton(e.Graphics, ClientRectangle, Enabled ? ButtonState.Normal : ButtonState.Inactive);
            Brush textBrush = Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText;
            float top = (Height - Font.Height) / 2f;
            e.Graphics.DrawString(m_Caption, Font, textBrush, 4, top);
            e.Graphics.DrawString("\u25BC", Font, textBrush, Width - Font.Height - 2, top);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (listViewItems.Visible)
            {
                listViewItems.Hide();
                return;
            }
            // The list drops over the form, under the button, so it is not clipped by this
            // control's own size.
            Form form = FindForm();
            if (form == null)
            {
                return;
            }
            if (listViewItems.Parent != form)
            {
                form.Controls.Add(listViewItems);
            }
            Point location = form.PointToClient(PointToScreen(new Point(0, Height)));
            location.X = Math.Max(0, Math.Min(location.X, form.ClientSize.Width - listViewItems.Width));
            listViewItems.Location = location;
            listViewItems.BringToFront();
            listViewItems.Show();
            listViewItems.Focus();
        }

        private void listViewItems_Leave(object sender, EventArgs e)
        {
            listViewItems.Hide();
        }

        private void listViewItems_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (!filling && OnSelectionChange != null)
            {
                OnSelectionChange(this, new PickemDropperSelectionChangeEventArgs(listViewItems));
            }
        }
    }
}
