/*
 * Feeds a list of T into table cells of type TV. It keeps the source list m_data and a working
 * copy m_dataModified, which the table reads. SetItemListed hides items from the copy or restores
 * them at their original relative place. Assigning dataReactive subscribes to an observable
 * collection, so each change recopies it and reloads the attached table. Cells are reused by the
 * prefab's reuse identifier and filled through fillFactory.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using UniRx;
using System.Linq;
using Tacticsoft;
 
public class GenericDataSource<T, TV> : ITableViewDataSource where TV : TableViewCell {
	[HideInInspector]
	ITableView table;
	
	public ConnectionCollector connectionCollector;
	
	/// <summary>
	/// The getter returns the working copy, so counts exclude hidden items. The setter drops
	/// subscriptions from an earlier dataReactive and copies the list, leaving the source
	/// untouched.
	/// </summary>
	public IList<T> data {
		get { return m_dataModified; }
		set {
			if(connectionCollector != null) {
				connectionCollector.Dispose();
				connectionCollector = null;
			}
			m_data = value;
			m_dataModified = new List<T>(m_data);
		}
	}
	
	public IObservableCollection<T> dataReactive {
		set {
			// The data setter clears connectionCollector, so the new collector is created only
			// after this assignment.
			data = value.ToList();
			var updateAction = new Action( () => {
				// Replacing the copy from the collection also brings back any items hidden by
				// SetItemListed.
				m_dataModified = new List<T>(value.ToList());			
				if(table != null) {
					table.ReloadData(false);
				}
			});
			connectionCollector = new ConnectionCollector();
			connectionCollector.add = value.ObserveAdd().Listen(updateAction);
			connectionCollector.add = value.ObserveReset().Listen(updateAction);
			// A removed row shrinks to zero and only then reloads; a row not on screen reloads
			// at once.
			connectionCollector.add = value.ObserveRemove().Listen(t => {
					var cell = table.GetCellAtRow(t.Index);
					if(cell != null) {
						cell.connections.DisconnectAll();
						// The scale is restored before reloading so the reused cell is not left at
						// zero size.
						cell.transform.DOScale(Vector3.zero, 0.2f).OnComplete(() => {
							cell.transform.localScale = Vector3.one;
							updateAction();	
						});
					} else {
						updateAction();
					}
				});
			connectionCollector.add = value.ObserveReplace().Listen(updateAction);
		}
	}

	/// <summary>
	/// Replaced by the prefab's reuse identifier when cellPrefab is set.
	/// </summary>
	public string rId = "a";

	public System.Action<T,TV> fillFactory;

	protected IList<T> m_data;

	protected IList<T> m_dataModified;

	protected GameObject _cellPrefab;
	
	protected float cellHeight;
	
	protected float cellWidth;
	
	public GameObject cellPrefab {
		set {
			_cellPrefab = value;
			cellHeight = _cellPrefab.GetComponent<RectTransform>().rect.height;
			cellWidth = _cellPrefab.GetComponent<RectTransform>().rect.width;
			rId = _cellPrefab.GetComponent<TableViewCell>().reuseIdentifier;
			// The prefab is activated so that instances made from it start active.
			_cellPrefab.SetActive(true);
		}
	}
	
	
	public virtual int GetNumberOfRowsForTableView(ITableView tableView) {
		return data == null ? 0 : data.Count;
	}
	
	// Override to provide a cell height for the specified row
	public virtual float GetHeightForRowInTableView(ITableView tableView, int row) {
		// Row height follows a cell's y scale below 1: a cell 80 high at scale 0.5 reports 40, so
		// the removal shrink collapses the row. Scales of 1 or more are ignored.
		TableViewCell cell = tableView.GetCellAtRow (row);
		float scale = 1;
		if (cell != null) {
			if (cell.transform.localScale.y < 1) {
				scale = cell.transform.localScale.y;
			}
		}
		return cellHeight * scale;
	}
	
	public virtual float GetWidthForRowInTableView(ITableView tableView, int col) {
		TableViewCell cell = tableView.GetCellAtRow (col);
		float scale = 1;
		if (cell != null) {
			if (cell.transform.localScale.x < 1) {
				scale = cell.transform.localScale.x;
			}
		}
		return cellWidth * scale;
	}
	
	public void AttachToTable(ITableView tableView) {
		table = tableView;
	}
	
	/// <summary>
	/// Only subscriptions are dropped; the table reference is kept.
	/// </summary>
	public void DettachTable(ITableView tableView) {
		if(connectionCollector != null) {
			connectionCollector.DisconnectAll();
		}
	}
	
	public void SetItemListed(T item, bool listed) {
		if (listed) {
			if (!m_dataModified.Contains(item)) {
				int insertIndex = GetRestoredIndex(item);
				m_dataModified.Insert(insertIndex, item);
				if(table != null)
					table.InsertAt(insertIndex);
			}
		} else {
			if (m_dataModified.Contains(item)) {
				// The index is read before removal so the table is told which row went away.
				int index = m_dataModified.IndexOf(item);
				m_dataModified.Remove(item);
				if(table != null)
					table.RemoveAt(index);
			}
		}
	}
	
	public virtual TableViewCell GetCellForRowInTableView(ITableView tableView, int row) {
		TableViewCell cell = tableView.GetReusableCell(rId);
		if(!cell) {
			GameObject go = (GameObject) GameObject.Instantiate(_cellPrefab);
			cell = go.GetComponent<TableViewCell>();
			cell.reuseIdentifier = rId;
		}
		// A row past the working copy logs an error and returns the cell unfilled.
		if(m_dataModified.Count <= row) {
			Debug.LogError("out of range data");
			return cell;
		}
		T item = m_dataModified.ElementAt(row);
		
		fillFactory(item, cell.GetComponent<TV>());
		
		return cell.GetComponent<TV>();
	}
	
	public virtual GameObject GetDetailsForRowInTableView(ITableView tableView, int row) {
		return null;
	}	
	
	/// <summary>
	/// Subtracts the hidden items that come before the item in the source. Example: source A, B, C,
	/// D with B and C hidden; restoring C gives 2 - 1 = 1, so C goes after A.
	/// </summary>
	int GetRestoredIndex(T item) {
		int index = m_data.IndexOf(item);
		int outCount = 0;
		for (int i = 0; i < index; ++i) {
			if (!m_dataModified.Contains(m_data[i]))
				outCount++;
		}
		return index - outCount;
	}
}
