// Stand-in for the Tacticsoft TableView asset as the game customised it: TableViewCell, a reusable row that holds its bindings and slides to its place (built into the game assembly: it holds the game's ConnectionCollector).
using DG.Tweening;
using UnityEngine;

namespace Tacticsoft
{
	public class TableViewCell : MonoBehaviour
	{
		string m_reuseIdentifier;
		Tween m_moveTween;
		internal bool m_placed;

		public ConnectionCollector connections = new ConnectionCollector();

		// While set, the table leaves the cell where it is.
		public bool blockSetPosition;

		public virtual string reuseIdentifier
		{
			get { return m_reuseIdentifier ?? GetType().Name; }
			set { m_reuseIdentifier = value; }
		}

		// A cell just placed in the table jumps to its place; a cell already shown slides there.
		public void SetPosition(Vector2 position)
		{
			if (blockSetPosition)
				return;
			StopMove();
			var rect = GetComponent<RectTransform>();
			if (m_placed)
				m_moveTween = rect.DOAnchorPos(position, 0.2f);
			else
				rect.anchoredPosition = position;
			m_placed = true;
		}

		public void StopMove()
		{
			if (m_moveTween != null)
				m_moveTween.Kill();
			m_moveTween = null;
		}
	}
}
