/*
 * Declares a table view that reloads with optional repositioning, fetches cells by row or by reuse
 * id, and inserts, removes or refreshes rows.
 */
using UnityEngine;
using UnityEngine.UI;


public interface ITableView
{
    void ReloadData(bool needReposition = true);

	Tacticsoft.TableViewCell GetCellAtRow(int row);
    Tacticsoft.TableViewCell GetReusableCell(string reuseIdentifier);

	void QueryRefresh();
    void RemoveAt(int row);
    void InsertAt(int row);

    GameObject m_detailView { get; }
}
