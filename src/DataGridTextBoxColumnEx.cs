/*
 * A DataGrid text column that keeps its edit box's Modified flag in step with the bound row and
 * paints cells with colors from Utilities. Edit marks the box as changed when the row already
 * holds pending changes, EnterNullValue marks it after a null is entered, and Commit clears the
 * flag only when the base commit succeeds. Commit and Edit cast the bound list to DataView, so the
 * grid must be bound to one.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
    public class DataGridTextBoxColumnEx : DataGridTextBoxColumn
    {
        protected override bool Commit(CurrencyManager dataSource, int rowNum)
        {
            DataRow dr = ((DataView)dataSource.List)[rowNum].Row;
            // The flag is read before the base commit, because only a change that was pending
            // beforehand is cleared afterward.
            bool bOrgModified = this.TextBox.Modified;
            bool bRet = base.Commit(dataSource, rowNum);
            // On a failed commit the flag stays set, so the edit still counts as pending.
            if (bRet && bOrgModified)
            {
                this.TextBox.Modified = false;
            }
            return bRet;
        }

        protected override void EnterNullValue()
        {
            base.EnterNullValue();
            // Entering null changes no text, so the flag is set by hand to mark the cell as
            // changed.
            this.TextBox.Modified = true;
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            // As in the check-box column, the read-only color is replaced only for an editable
            // column, and both brushes are disposed after the base paint.
            backBrush = new SolidBrush(Utilities.ColorReadOnly);
            if (!this.ReadOnly)
            {
                backBrush.Dispose();
                backBrush = new SolidBrush(Utilities.ColorNormal);
            }
            foreBrush = new SolidBrush(Utilities.ColorText);
            base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
            // The brushes are made here for this paint only.
            backBrush.Dispose();
            foreBrush.Dispose();
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
        {
            DataRow dataRow = ((DataView)source.List)[rowNum].Row;
            // A row with earlier uncommitted changes starts its edit already marked as modified.
            if(dataRow.RowState == DataRowState.Modified)
            {
                this.TextBox.Modified = true;
            }
            base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
        }
    }
}
