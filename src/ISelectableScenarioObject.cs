/*
 * Contract for diagram objects that can be compared, hit-tested against a point, selected, and
 * asked to show details.
 */
using Belnelia.SupplyChain.PIMS.PimsSET.Ex;
using System;
using System.Windows.Forms;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	#region ISelectableScenarioObject Interface
	public interface ISelectableScenarioObject : IComparable
	{
		double Z { get; set; }
		bool IsSelected { get; set; }

		bool WithinBounds(double PosX, double PosY);
		void ShowDetail();
	}
	#endregion
}
