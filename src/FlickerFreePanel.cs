using System.Windows.Forms;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	/// <summary>
	/// The graph's drawing panel. It paints double-buffered, so a dragged node does not flicker.
	/// </summary>
	public class FlickerFreePanel : Panel
	{
		public FlickerFreePanel()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}
	}
}
