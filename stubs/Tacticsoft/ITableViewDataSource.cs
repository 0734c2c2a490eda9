// Stand-in for the Tacticsoft TableView asset as the game customised it: the data source a table asks for rows, sizes and cells (built into the game assembly: it names the game's ITableView).
using UnityEngine;

namespace Tacticsoft
{
	public interface ITableViewDataSource
	{
		int GetNumberOfRowsForTableView(ITableView tableView);
		float GetHeightForRowInTableView(ITableView tableView, int row);
		float GetWidthForRowInTableView(ITableView tableView, int col);
		TableViewCell GetCellForRowInTableView(ITableView tableView, int row);
		GameObject GetDetailsForRowInTableView(ITableView tableView, int row);
		void AttachToTable(ITableView tableView);
		void DettachTable(ITableView tableView);
	}
}
