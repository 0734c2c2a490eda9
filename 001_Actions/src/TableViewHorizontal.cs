using Tacticsoft;
using UnityEngine;

/// <summary>
/// A table laid out left to right, each column as wide as its data source says. When bent, the
/// cells sink along an arc towards both ends.
/// </summary>
public class TableViewHorizontal : TableView
{
	public string debugID;
	public bool isBent;
	public float bendDepth = 40f;

	protected override float PlaceCell(TableViewCell cell, int row, float offset)
	{
		var rows = m_dataSource.GetNumberOfRowsForTableView(this);
		var t = rows > 1 ? 2f * row / (rows - 1) - 1f : 0f;
		cell.SetPosition(new Vector2(offset, isBent ? -bendDepth * t * t : 0f));
		return m_dataSource.GetWidthForRowInTableView(this, row);
	}
}
