/*
 * Names a grid column, and optionally a row, to redraw. The flags say whether c and r carry a
 * value, so the one-argument form leaves row false and r at 0.
 */
using System;

public class RefreshGrid
{
	public RefreshGrid(int column, int row)
	{
		this.column = true;
		this.c = column;
		this.row = true;
		this.r = row;
	}

	public RefreshGrid(int column)
	{
		this.column = true;
		this.c = column;
		this.row = false;
		this.r = 0;
	}

	public bool column;

	public int c;

	public bool row;

	public int r;

	public delegate void EventHandler(RefreshGrid r);
}
