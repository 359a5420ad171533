/*
 * A column header cell that paints a checkbox centred over the normal header and flips its state
 * on each mouse click, raising CheckedChanged with the new value. Checked is only a stored flag:
 * setting it from code neither repaints nor raises the event.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

public class DatagridViewCheckBoxHeaderCell : DataGridViewColumnHeaderCell
{
	public delegate void CheckedChangedEventHandler([MarshalAs (UnmanagedType.U1)] Boolean @checked);
	public event CheckedChangedEventHandler CheckedChanged;
	protected void raise_CheckedChanged([MarshalAs (UnmanagedType.U1)] Boolean value0) {
		// Copying the event to a local before the null test means a handler removed on another
		// thread is never invoked as null.
		CheckedChangedEventHandler handler = this.CheckedChanged;
		if (handler != null) {
			handler(value0);
			return;
		}
	}

	private Boolean _Checked;
	public Boolean Checked { [return: MarshalAs (UnmanagedType.U1)] get { 
		return this._Checked; 
	 } [param: MarshalAs (UnmanagedType.U1)] set { 
		this._Checked = value;
		return;
	 } }

	public DatagridViewCheckBoxHeaderCell() : base() {
		this.Value = "";
	}

	protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates dataGridViewElementState, Object value, Object formattedValue, String errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts) {
		base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
		CheckBoxState checkBoxState;
		if (!this.Checked) {
			checkBoxState = CheckBoxState.UncheckedNormal;
		} else {
			checkBoxState = CheckBoxState.CheckedNormal;
		}
		Point point;
		Size glyphSize = CheckBoxRenderer.GetGlyphSize(graphics, checkBoxState);
		// A 100x24 cell with a 13x13 glyph gives an x offset of 43 and a y offset of 5; on an axis
		// where the cell is smaller than the glyph, the glyph is pinned to the cell's top or left
		// edge.
		int widthDiff = cellBounds.Width - glyphSize.Width;
		int heightDiff = cellBounds.Height - glyphSize.Height;
		int y;
		if (heightDiff < 0) {
			y = 0;
		} else {
			y = heightDiff / 2;
		}
		int x;
		if (widthDiff < 0) {
			x = 0;
		} else {
			x = widthDiff / 2;
		}
		point = new Point(cellBounds.X + x, cellBounds.Y + y);
		CheckBoxRenderer.DrawCheckBox(graphics, point, checkBoxState);
		return;
	}

	protected override void OnMouseClick(DataGridViewCellMouseEventArgs e) {
		// The state is flipped before the base handler runs and the event fires after it, so
		// listeners see the new value.
		this.Checked = !this.Checked;
		base.OnMouseClick(e);
		this.raise_CheckedChanged(this.Checked);
		return;
	}
}
