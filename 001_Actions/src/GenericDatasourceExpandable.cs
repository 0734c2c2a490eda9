/*
 * Adds a detail view to the data source. Setting the detail prefab caches its height and activates
 * it. A row's details reuse the table's current detail view, or instantiate the prefab when there
 * is none, and are filled through fillFactoryExpanded with that row's item.
 */
using System;
using UnityEngine;
using Tacticsoft;
using System.Linq;

public class GenericDatasourceExpandable<T, TV, TD> : GenericDataSource<T, TV> where TV : TableViewCell where TD : MonoBehaviour {
	float detailHeight;

	GameObject _detailPrefab;

	public Action<T,TD> fillFactoryExpanded;

	public GameObject detailPrefab {
		set {
			_detailPrefab = value;
			detailHeight = _detailPrefab.GetComponent<RectTransform>().rect.height;
			_detailPrefab.SetActive(true);
		}
	}

	public override int GetNumberOfRowsForTableView(ITableView tableView) {
		return data == null ? 0 : m_dataModified.Count;
	}

	public override GameObject GetDetailsForRowInTableView(ITableView tableView, int row) {
		GameObject detail;
		if(tableView.m_detailView == null)
			detail = GameObject.Instantiate(_detailPrefab);
		else
			detail = tableView.m_detailView;

		T item = data.ElementAt(row);

		fillFactoryExpanded(item, detail.GetComponent<TD>());
		return detail;
	}
}
