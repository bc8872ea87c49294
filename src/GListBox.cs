using System.Drawing;
using System.Windows.Forms;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	/// <summary>
	/// An entry of the completion list: its text and the index of its image.
	/// </summary>
	public class GListBoxItem
	{
		private string m_Text;
		private int m_ImageIndex;

		public GListBoxItem(string Text, int ImageIndex)
		{
			m_Text = Text;
			m_ImageIndex = ImageIndex;
		}

		public int ImageIndex
		{
			get { return m_ImageIndex; }
		}

		/// <summary>
		/// The text is what the arc editor matches typed words against and inserts.
		/// </summary>
		public override string ToString()
		{
			return m_Text;
		}
	}

	/// <summary>
	/// A list box that draws each item's image from ImageList to the left of its text, once the
	/// owner sets DrawMode to an owner-draw mode.
	/// </summary>
	public class GListBox : ListBox
	{
		private ImageList m_ImageList;

		public ImageList ImageList
		{
			get { return m_ImageList; }
			set { m_ImageList = value; }
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0 && e.Index < Items.Count)
			{
				int textLeft = e.Bounds.Left;
				GListBoxItem item = Items[e.Index] as GListBoxItem;
				if (item != null && m_ImageList != null && item.ImageIndex >= 0 && item.ImageIndex < m_ImageList.Images.Count)
				{
					m_ImageList.Draw(e.Graphics, e.Bounds.Left, e.Bounds.Top, item.ImageIndex);
					textLeft += m_ImageList.ImageSize.Width;
				}
				using (Brush textBrush = new SolidBrush(e.ForeColor))
				{
					e.Graphics.DrawString(Items[e.Index].ToString(), e.Font, textBrush, textLeft, e.Bounds.Top);
				}
			}
			e.DrawFocusRectangle();
			base.OnDrawItem(e);
		}
	}
}
