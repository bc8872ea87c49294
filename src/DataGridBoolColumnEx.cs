/*
 * A DataGrid check-box column that shows a missing value as unchecked and paints each cell with
 * colors from Utilities, picked by whether the column is read-only.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
    public class DataGridBoolColumnEx : DataGridBoolColumn
    {
        public DataGridBoolColumnEx()
        {
            // With nulls disallowed the check box has only two states, checked and unchecked.
            this.AllowNull = false;
        }
        protected override object GetColumnValueAtRow(CurrencyManager source, int rowNum)
        {
            object oRet = base.GetColumnValueAtRow(source, rowNum);
            // The base column can return DBNull for an empty field, and it is mapped to false
            // here.
            if (oRet == DBNull.Value)
            {
                // bad data!! have to return a true/false or a checkstate
                return false;
            }
            return oRet;
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            // The read-only color is the default, and it is replaced only when the column is
            // editable.
            backBrush = new SolidBrush(Utilities.ColorReadOnly);    
            if (!this.ReadOnly)
            {
                // The first brush is disposed before it is replaced so it is not left undisposed.
                backBrush.Dispose();
                backBrush = new SolidBrush(Utilities.ColorNormal);               
            }            
            foreBrush = new SolidBrush(Utilities.ColorText);
            base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
            // The brushes are made here for this paint only.
            backBrush.Dispose();
            foreBrush.Dispose();
        }
    }
}
