/*
 * Lays out a pool of prefab-built UI items under this object's RectTransform and keeps them in
 * step with a data source. Each Link overload clears the grid, then Repopulate builds items
 * through a fill callback; GetSlot reuses a hidden item of the same prefab name or instantiates
 * the prefab. Observable links also subscribe to add, remove, replace and reset events, stored in
 * connections. Remove recycles items instead of destroying them: they are flagged isDying while
 * OnDispose runs, then hidden and flagged isZombie. After each change, Recalculate gives live
 * items their visible indices and positions them in rows.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Direction sets which way the running offset grows in Recalculate: Negative steps toward +x or
/// +y, Positive toward -x or -y. It also sets where fresh items start when smooth is on.
/// </summary>
public enum AbstractDirection {
	Negative,
	Positive
};

public enum AbstractAlignment {
	Center,
	Left,
	Right
};

public enum AbstractOrientation {
	Horizontal,
	Vertical
};

public class AbstractGrid : InstanceBehaviour { 
	public List<AbstractGameObject> elements;

	public float horizontalSpacing = 5f;
	public float verticalSpacing = 5f;
	public AbstractOrientation orientation;
	public AbstractDirection direction;
	public AbstractAlignment alignment;

	/// <summary>
	/// Counts dying items as alive, so ResizeCoro does not add a replacement for an item that is
	/// still playing its dispose animation.
	/// </summary>
	int aliveCount {
		get
		{
			return elements.Count(val => !val.isZombie);
		}
	}
	/// <summary>
	/// With 0, all items sit on one line along the orientation; with a positive value, a row closes
	/// after that many items and rows stack downward.
	/// </summary>
	public int itemsPerRow;
	/// <summary>
	/// Zero or less means no cap; otherwise only the first maxItems live items, in list order, are
	/// laid out.
	/// </summary>
	public int maxItems;

	public bool debug;
	public bool smooth;
	/// <summary>
	/// When true, every collection change rebuilds all items through Resize; when false, items are
	/// added one at a time and removals are animated.
	/// </summary>
	public bool alwaysRefill = true;

	float lastUpdateTime;

	public IProcessExecution smoothUpdate;
	/// <summary>
	/// Holds the running ResizeCoro so a new Repopulate can stop it before starting another.
	/// </summary>
	IProcessExecution resizeProcess;

	/// <summary>
	/// Keyed by resource path, so Resources.Load runs once per prefab name and later instances come
	/// from the cached asset.
	/// </summary>
	Dictionary<string, UnityEngine.Object> viewsCached = new Dictionary<string, UnityEngine.Object>();

	public ConnectionCollector connections = new ConnectionCollector();

	public void Link<T>(IEnumerable<T> data, Func<T, AbstractGameObject> fill) {
		Clear();
		Repopulate(data, fill);
	}

	/// <summary>
	/// Each item's own connections are dropped before fill, so a reused item keeps no bindings from
	/// the data it showed before.
	/// </summary>
	public void Link<T>(IEnumerable<T> data, string prefabName, Action<T, AbstractGameObject> fill) {
		Link(data, d => {
			AbstractGameObject o = GetSlot(prefabName);			
			o.connections.DisconnectAll();
			fill(d, o);
			return o;
		});		
	}

	public void Link<T>(IObservableCollection<T> data, string prefabName, Action<T, AbstractGameObject> fill) {
		// Passes the collection to the observable Func overload, so the grid keeps tracking
		// changes after the first fill.
		Link(data, d => {
			AbstractGameObject o = GetSlot(prefabName);			
			o.connections.DisconnectAll();
			fill(d, o);
			return o;
		});		
	}

	public void Link<T>(IObservableCollection<T> data, Func<T, AbstractGameObject> fill) {
		Clear();
		Repopulate(data, fill);
		connections.add = data.ObserveAdd().Listen(val => {
			if (alwaysRefill) {
				Repopulate(data, fill);
			} else {
				Add(val.Value, fill);
			}
		});
		connections.add = data.ObserveRemove().Listen(val => {
			if (alwaysRefill) {
				Repopulate(data, fill);
			}
			else {
				// Removal goes by visibleIndex, which matches the collection index only while the
				// grid shows the collection in order.
				gameController.deprecatedProducer.Execute(Remove(val.Index),null);
			}
		});
		connections.add = data.ObserveReplace().Listen(val => {
			Replace(val.NewValue, val.Index, fill);
		});
		connections.add = data.ObserveReset().Listen(val =>  {
			// A reset always rebuilds through Resize because forceCreate is true, even when
			// alwaysRefill is false.
			Repopulate(data, fill, true);
		});
	}

	/// <summary>
	/// target is truncated to a slot count (4.7 gives 4). On each amount change, slot i is full
	/// when i &lt; val: with val 2.5, slots 0 to 2 are full and slot 3 is empty.
	/// </summary>
	public void Link(ICell<float> amount, float target, string prefabName, Action<AbstractGameObject, bool> fill, bool animate = false) {
		Clear();
		RepopulateWrap(0, (int)target, prefabName, fill);
		connections.add = amount.Bind(val => {
			for (int i = 0; i < (int)target; i++) {
				bool full = i < val;
				fill(elements[i], full);
				if (animate && full) {
					elements[i].OnAppear();
				}
			}
		});
	}

	public void LinkSubFill(ICell<float> amount, float target, string prefabName, Action<AbstractGameObject, float> fill, bool animate = false) {
		Clear();
		RepopulateWrap(0f, (int)target, prefabName, fill);
		// Each slot gets its share of the amount, clamped to [0, 1]: with val 2.5 and 4 slots, the
		// slots get 1, 1, 0.5 and 0.
		connections.add = amount.Bind(val => {
			for (int i = 0; i < (int)target; i++) {
				var full = Mathf.Clamp(val - i, 0, 1f);
				fill(elements[i], full);
			}
		});
	}

	/// <summary>
	/// Every new value rebuilds exactly val items. The returned disposable clears the grid.
	/// </summary>
	public IDisposable Link(ICell<int> amount, string prefabName, Action<AbstractGameObject> fill) {
		Clear();
		connections.add = amount.Bind(val => {
			RepopulateWrap(val, val, prefabName, (v, b) => {
				fill(v);
			});
		});
		return Disposable.Create(() => {
			Clear();
		});
	}

	/// <summary>
	/// Creates one item per index from 0 to target-1 and flags indices below val. forceCreate sends
	/// it down the destroy-and-rebuild path.
	/// </summary>
	private void RepopulateWrap(int val, int target, string prefabName, Action<AbstractGameObject, bool> fill) {
		Repopulate(Enumerable.Range(0, target), d => {
			AbstractGameObject o = GetSlot(prefabName);
			o.connections.DisconnectAll();
			fill(o, d < val);
			return o;
		}, true);
	}
	private void RepopulateWrap(float val, int target, string prefabName, Action<AbstractGameObject, float> fill) {
		Repopulate(Enumerable.Range(0, target), d => {
			AbstractGameObject o = GetSlot(prefabName);			
			o.connections.DisconnectAll();
			fill(o, d);
			return o;
		}, true);
	}

	public void Add<T>(T e, Func<T, AbstractGameObject> fill) {
		AbstractGameObject go = fill(e);
		go.isFresh = true;
		go.gameObject.SetActive(true);
		// An item already in the list is moved to the end, so list order (and therefore layout
		// order) follows the order of adding.
		if (elements.Contains(go)) {
			elements.Remove(go);
			elements.Add(go);
		} else {
			elements.Add(go);
		}
		go.isZombie = false;
		// Layout runs before OnAppear, so the appear animation starts from the item's final
		// position.
		Recalculate();
		go.OnAppear();
	}

	public AbstractGameObject GetSlot(string prefab, bool revive = true) {
		foreach (AbstractGameObject e in elements) {
			// Items still playing their dispose animation are skipped. With revive false, the
			// match is returned still hidden and still flagged as a zombie.
			if (e.isZombie && !e.isDying && e.prefabName == prefab) {
				if (revive) {
					e.gameObject.SetActive(true);
					e.isZombie = false;
					e.isDying = false;
				}
				return e;
			}
		}
		UnityEngine.Object o = viewsCached.ContainsKey(prefab) ? viewsCached[prefab] : UnityEngine.Resources.Load(prefab);
        if (!viewsCached.ContainsKey(prefab)) viewsCached.Add(prefab, o);
		// A new instance is not added to elements here; Add and Resize add it, and Recalculate
		// parents it under the grid. The prefab must carry an AbstractGameObject component.
		GameObject instance = Instantiate(o) as GameObject;
		AbstractGameObject decorator = instance.GetComponent<AbstractGameObject>();
		decorator.prefabName = prefab;
		return decorator;
	}

	public void Update() {
		if (debug) {
			if (Time.realtimeSinceStartup - lastUpdateTime > 10f) {
				Recalculate();
				lastUpdateTime = Time.realtimeSinceStartup;
			}
		}
	}

	public IEnumerator<IProcess> Remove(AbstractGameObject e) {
		if (elements.Contains(e)) {
			// isDying keeps the item out of layout and out of GetSlot reuse while OnDispose is
			// awaited.
			e.previousLifeIndex = e.visibleIndex;
			e.isDying = true;
			e.connections.DisconnectAll();
			yield return gameController.deprecatedProducer.Execute(e.OnDispose(), e).Wait();
			if (e.gameObject != null) e.gameObject.SetActive(false);
			e.isZombie = true;
			e.isDying = false;
			e.OnRecycle();
			// Relayout closes the gap left by the hidden item.
			Recalculate();
		}
	}

	public IEnumerator ReAppearCoro() {
		foreach (var v in elements) {
			if (v == null) continue;
			if (v.isZombie || v.isDying) continue;
			v.OnAppear();
			// Staggers the appear animations of live items by 0.015 s each.
			yield return new WaitForSeconds(0.015f);
		}
	}

	public void ReAppear() {
		foreach (var v in elements) {
			if (v == null) continue;
			if (v.isZombie || v.isDying) continue;
			v.OnAppear();
		}
	}

	public IEnumerator<IProcess> Remove(int ix) {
		// ix is matched against visibleIndex as assigned by the last Recalculate.
		List<AbstractGameObject> els = elements.Where(val => !val.isZombie && !val.isDying).ToList();
		AbstractGameObject e = els.FirstOrDefault(val => val.visibleIndex == ix);

		yield return gameController.deprecatedProducer.Execute(Remove(e),null).Wait();
	}

	public void Recalculate() {
		int index = 0; float totalSize = 0; int currentRow = 0;

		// Dying and zombie items get no position or index.
		List<AbstractGameObject> activeElements = elements.Where(val => !val.isZombie && !val.isDying).Take(maxItems > 0 ? maxItems : int.MaxValue).ToList();

		float sizeSoFar = 0f; float rowSize = 0f;

		float width = gameObject.GetComponent<RectTransform>().sizeDelta.x;

		if (activeElements.Count == 0) return;

		// The first item's size sets row height and vertical centring for every row.
		Vector2 itemSize = activeElements[0].gameObject.GetComponent<RectTransform>().sizeDelta;

		List<float> columsSizes = new List<float>();
		List<int> positionsInRow = new List<int>();

		int index2 = 0;
		// With no wrapping, totalSize sums every item's size plus spacing along the orientation.
		// With wrapping, each row sums widths with spacing between items only, and totalSize
		// becomes the widest row. Example: 7 items 100 wide, spacing 5, itemsPerRow 3 give rows of
		// 3, 3 and 1 that are 310, 310 and 100 wide.
		foreach (AbstractGameObject e in activeElements) {
			if (itemsPerRow == 0) {
				totalSize += orientation == AbstractOrientation.Horizontal ? activeElements[index].gameObject.GetComponent<RectTransform>().sizeDelta.x + horizontalSpacing : activeElements[index].gameObject.GetComponent<RectTransform>().sizeDelta.y + verticalSpacing;
			} else {
				sizeSoFar += activeElements[index].gameObject.GetComponent<RectTransform>().sizeDelta.x + (index2 == 0 ? 0 : horizontalSpacing);
			}
			if (itemsPerRow > 0) {
				if (++index2 == itemsPerRow || e == activeElements.Last()) {
					if (sizeSoFar > totalSize) totalSize = sizeSoFar;
					columsSizes.Add(sizeSoFar);
					sizeSoFar = 0f;
					positionsInRow.Add(index2);
					index2 = 0;
					++currentRow;
				}
			}
			// visibleIndex is the item's place among laid-out items, which Remove(int) and Replace
			// look up.
			e.visibleIndex = index;
			e.currentIndex.value = index;
			++index;
		}

		// Without wrapping, a single row holds every item. Its width is totalSize when horizontal,
		// or the first item's width when vertical.
		if(currentRow == 0) {
			positionsInRow.Add(activeElements.Count);
			if (orientation == AbstractOrientation.Horizontal) {
				columsSizes.Add(totalSize);
			} else {
				columsSizes.Add(itemSize.x);
			}
			++currentRow;
		}

		// A LayoutElement, when present, gets totalSize as preferred width or height, so a parent
		// layout group can size the grid.
		var layoutElement = gameObject.GetComponent<LayoutElement>();
		if (layoutElement != null) {
			if (orientation == AbstractOrientation.Horizontal) {
				layoutElement.preferredWidth = totalSize;
			} else {
				layoutElement.preferredHeight = totalSize;
			}
		}

		List<Vector2> rowSizes = new List<Vector2>();

		Vector2 offset = Vector2.zero;

		// Sets the start point of each row. Center shifts it left by half the row width: a
		// 310-wide row starts at -155, so three 100-wide items with Negative direction land at
		// -105, 0 and 105. Left starts at 0, and Right starts near the row's right end.
		for (int i = 0; i < currentRow; ++i) {
			switch (alignment) {
				case AbstractAlignment.Center:
					rowSizes.Add(new Vector2(-columsSizes[i] * 0.5f, -itemSize.y * 0.5f));
					break;
				case AbstractAlignment.Left:
					rowSizes.Add(new Vector2(0f, -itemSize.y * 0.5f));
					break;
				case AbstractAlignment.Right:
					rowSizes.Add(new Vector2(columsSizes[i] * 0.5f, 0f) + new Vector2(-itemSize.x * 0.5f, -itemSize.y * 0.5f) + new Vector2(-horizontalSpacing, 0));
					break;
			}
		}

		// Sums every item's step along the orientation, plus one extra step: three 100-wide items
		// with spacing 5 give 420. Fresh items in smooth mode start from this point, negated for
		// Negative direction.
		Vector2 maxSize = Vector2.zero;
		Vector2 tempSize = Vector2.zero;
		foreach (AbstractGameObject e in activeElements) {
			RectTransform rect = e.gameObject.GetComponent<RectTransform>();
			tempSize = orientation == AbstractOrientation.Horizontal ? new Vector2(rect.sizeDelta.x + horizontalSpacing, 0) : new Vector2(0, rect.sizeDelta.y + verticalSpacing);
			maxSize += tempSize;
		}
		maxSize += tempSize;

		index = 0;
		for (int i = 0; i < currentRow; ++i) {
			for (int j = 0; j < positionsInRow[i]; ++j) {
				AbstractGameObject e = activeElements[index];
				// Keeping local values means a newly instantiated item is placed only by the
				// anchoredPosition set below.
				e.transform.SetParent(transform, false);

				RectTransform rect = e.gameObject.GetComponent<RectTransform>();
				// Centre anchors make anchoredPosition relative to the grid's centre.
				rect.anchorMin = new Vector2(0.5f, 0.5f);
				rect.anchorMax = new Vector2(0.5f, 0.5f);

				Vector2 pos = Vector2.zero;

				switch (alignment) {
					case AbstractAlignment.Left:
						pos = new Vector2(offset.x + rect.sizeDelta.x * 0.5f, offset.y + rect.sizeDelta.y * 0.5f) + rowSizes[i];
						break;
					case AbstractAlignment.Right:
						// Subtracting the running offset mirrors the items, so they extend from
						// the row's right start toward the other side.
						pos = new Vector2(-offset.x, offset.y + rect.sizeDelta.y * 0.5f) + rowSizes[i];
						break;
					case AbstractAlignment.Center:
						pos = new Vector2(offset.x + rect.sizeDelta.x * 0.5f, offset.y + rect.sizeDelta.y * 0.5f) + rowSizes[i];
						break;
				}

				if (!smooth) {
					rect.anchoredPosition = pos;
				} else {
					// Only items marked fresh jump to the off-grid start before the 0.4 s tween;
					// the others tween from wherever they are.
					if (e.isFresh) rect.anchoredPosition = direction == AbstractDirection.Negative ? -maxSize : maxSize;
					rect.DOAnchorPos(pos, 0.4f);
				}

				if (orientation == AbstractOrientation.Vertical) {
					offset.y += (rect.sizeDelta.y + verticalSpacing) * (direction == AbstractDirection.Negative ? 1 : -1);
				} else {
					offset.x += (rect.sizeDelta.x + horizontalSpacing) * (direction == AbstractDirection.Negative ? 1 : -1);
				}

				e.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
				e.isFresh = false;
				++index;
			}
			// Rows always stack downward by the first item's height plus spacing, whatever the
			// direction.
			offset.y -= itemSize.y + verticalSpacing;
			offset.x = 0;
		}
	}

	void Resize<T>(IEnumerable<T> data, Func<T, AbstractGameObject> fill) {
		// Destroys every item, including pooled zombies, so the rebuild creates all items anew.
		// Fill results that are null are skipped.
		foreach (AbstractGameObject e in elements) {
			e.connections.DisconnectAll();
			Destroy(e.gameObject);
		}

		elements.Clear();

		foreach (T d in data) {
			AbstractGameObject o = fill(d);
			if(o != null) elements.Add(o);
		}

		Recalculate();
		elements.ForEach(val => {
			if (!val.isZombie) {
				val.OnAppear();
			}
		});
	}

	/// <summary>
	/// Items already shown are not refilled. Growth appends items for the data beyond the alive
	/// count, one per frame. Shrinking disposes the last live items, waiting for each in turn.
	/// </summary>
	IEnumerator<IProcess> ResizeCoro<T>(IEnumerable<T> data, Func<T, AbstractGameObject> fill) {

		int newCount = data.Count();

		int diff = newCount - aliveCount;

		if (diff > 0) {
			List<T> list = data.Skip(aliveCount).ToList();
			for (int i = 0; i < diff; i++) {
				yield return null;
				Add(list[i], fill);
			}
		} else if (diff < 0) {
			List<AbstractGameObject> sorted = elements.Where(val => !val.isZombie && !val.isDying).ToList();

			List<AbstractGameObject> toRemove = new List<AbstractGameObject>();
			for (int i = 1; i < Math.Abs(diff) + 1; i++) {
				// For i from 1 to n this takes the last item, then the second-to-last, and so on:
				// with 5 alive and 3 wanted, the removal order is item 4, then item 3.
				toRemove.Add(sorted[sorted.Count - i]);
			}

			for (int i = 0; i < Math.Abs(diff); i++) {
				yield return new CoroProcess(Remove(toRemove[i]),null);
			}
		}
	}

	public void ForeachWithIndices(Action<AbstractGameObject, int> iterateAction)
	{
		elements.ForeachWithIndices(iterateAction);
	}
	
	void Repopulate<T>(IEnumerable<T> data, Func<T, AbstractGameObject> fill, bool forceCreate = false)  {
		
		if (debug) Debug.Log("Repopulate");
		
		// Stopping a running resize keeps two resize passes from interleaving.
		if(!alwaysRefill && !forceCreate) {
			if (resizeProcess != null && !resizeProcess.finished) {
				resizeProcess.Stop();
			}
			resizeProcess = gameController.deprecatedProducer.Execute(ResizeCoro(data, fill),null);
		} else {
			Resize(data, fill);
		}
		
		Recalculate();
	}

	void Replace<T>(T newObject, int index, Func<T, AbstractGameObject> fill) {
		AbstractGameObject e = elements.FirstOrDefault(val => val.visibleIndex == index && val.isZombie == false);

		// Setting visibleIndex to -1 keeps later index lookups from finding the retired item.
		// Being a non-dying zombie, it can be handed back by a GetSlot-based fill, as can any
		// other pooled item of that prefab.
		e.isZombie = true;
		e.OnRecycle();
		e.visibleIndex = -1;
		e.gameObject.SetActive(false);
		e.connections.DisconnectAll();

		AbstractGameObject o = fill(newObject);		

		o.isDying = false;
		o.isZombie = false;
		o.isFresh = true;
		o.OnReplace();
		Recalculate();
	}

	void OnDestroy() {
		Clear();
    }

	/// <summary>
	/// Unlike Remove, this destroys every item, pooled ones included, after calling OnRecycle.
	/// OnDestroy runs it too, so subscriptions do not outlive the grid.
	/// </summary>
	public void Clear() {
		connections.DisconnectAll();
		
		foreach (AbstractGameObject e in elements) {
			if (e == null) continue;
			e.connections.DisconnectAll();
			e.OnRecycle();
			Destroy(e.gameObject);
		}
		elements.Clear();
	}
}
