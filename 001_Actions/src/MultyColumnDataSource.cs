/*
 * Before filling, a reused cell's previous subscriptions are disconnected, so the cell stops
 * reacting to the item it showed before.
 */
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;
using System.Linq;

// Generic multi-column datasource implementation.
public class MultyColumnDataSource<T, TV> : GenericDataSource<T, TV> where TV : TableViewCell {
	public int columnCount = 3;

	public override TableViewCell GetCellForRowInTableView(ITableView tableView, int row) {
		TableViewCell cell = tableView.GetReusableCell(rId);
		if(!cell) {
			GameObject go = (GameObject) GameObject.Instantiate(_cellPrefab);
			cell = go.GetComponent<TableViewCell>();
			cell.reuseIdentifier = rId;
		}
		if(m_dataModified.Count <= row) {
			Debug.LogError("out of range data");
			return cell;
		}
		T item = m_dataModified.ElementAt(row);

		cell.connections.DisconnectAll();
		fillFactory(item, cell.GetComponent<TV>());

		return cell.GetComponent<TV>();
	}

	public virtual int GetNumberOfRowsForTableView(TableView tableView) {
		// Rows are items divided by columnCount, rounded up: 7 items in 3 columns give 3 rows.
		return data == null ? 0 : (data.Count/columnCount) + (data.Count%columnCount > 0 ? 1 : 0);
	}
}
