// Stand-in for the Tacticsoft TableView asset as the game customised it: TableView, a vertical table that asks its data source for rows, heights and cells and reuses cells (built into the game assembly: it is the game's ITableView).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Tacticsoft
{
	public class TableView : MonoBehaviour, ITableView
	{
		protected ITableViewDataSource m_dataSource;
		protected readonly List<TableViewCell> m_visibleCells = new List<TableViewCell>();
		readonly Dictionary<string, List<TableViewCell>> m_reusableCells = new Dictionary<string, List<TableViewCell>>();
		bool m_requiresReload;

		// The table is filled on its next Update, once the caller has finished setting up the data source.
		public ITableViewDataSource dataSource
		{
			get { return m_dataSource; }
			set
			{
				if (m_dataSource != null)
					m_dataSource.DettachTable(this);
				m_dataSource = value;
				if (m_dataSource != null)
					m_dataSource.AttachToTable(this);
				m_requiresReload = true;
			}
		}

		// This table shows no detail rows, so it keeps no detail view.
		public GameObject m_detailView
		{
			get { return null; }
		}

		// Cells go into the scroll view's content when there is one, else under the table itself.
		protected Transform content
		{
			get
			{
				var scroll = GetComponent<ScrollRect>();
				return scroll != null && scroll.content != null ? (Transform)scroll.content : transform;
			}
		}

		// Builds a cell for every row (this host has no viewport to cull by), laid out one after another.
		public virtual void ReloadData(bool needReposition = true)
		{
			m_requiresReload = false;
			foreach (var cell in m_visibleCells)
				StoreCellForReuse(cell);
			m_visibleCells.Clear();
			if (m_dataSource == null)
				return;
			var rows = m_dataSource.GetNumberOfRowsForTableView(this);
			var offset = 0f;
			for (var row = 0; row < rows; row++)
			{
				var cell = m_dataSource.GetCellForRowInTableView(this, row);
				cell.transform.SetParent(content, false);
				cell.gameObject.SetActive(true);
				m_visibleCells.Add(cell);
				offset += PlaceCell(cell, row, offset);
			}
			if (needReposition && content != transform)
				((RectTransform)content).anchoredPosition = Vector2.zero;
		}

		// Puts the cell at the given distance from the top; returns the room the row takes.
		protected virtual float PlaceCell(TableViewCell cell, int row, float offset)
		{
			cell.SetPosition(new Vector2(0f, -offset));
			return m_dataSource.GetHeightForRowInTableView(this, row);
		}

		void StoreCellForReuse(TableViewCell cell)
		{
			cell.StopMove();
			cell.m_placed = false;
			cell.gameObject.SetActive(false);
			List<TableViewCell> pool;
			if (!m_reusableCells.TryGetValue(cell.reuseIdentifier, out pool))
				m_reusableCells[cell.reuseIdentifier] = pool = new List<TableViewCell>();
			pool.Add(cell);
		}

		public TableViewCell GetCellAtRow(int row)
		{
			return row >= 0 && row < m_visibleCells.Count ? m_visibleCells[row] : null;
		}

		public TableViewCell GetReusableCell(string reuseIdentifier)
		{
			List<TableViewCell> pool;
			if (!m_reusableCells.TryGetValue(reuseIdentifier, out pool) || pool.Count == 0)
				return null;
			var cell = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);
			return cell;
		}

		public void QueryRefresh()
		{
			m_requiresReload = true;
		}

		public void RemoveAt(int row)
		{
			ReloadData(false);
		}

		public void InsertAt(int row)
		{
			ReloadData(false);
		}

		protected virtual void Update()
		{
			if (m_requiresReload)
				ReloadData();
		}
	}
}
