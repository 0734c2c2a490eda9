/*
 * Shows a horizontally scrolling map of islands. Only a small window of pooled IslandView objects
 * is built, linked through prev/next, with a bridge after each island and a grey arrow after the
 * final one. Fill builds the window around the first unlocked marker and subscribes to the two
 * out-of-vision streams. Update fires those streams when an edge island drifts too far; the
 * handler recycles that island and builds the next one on the opposite side. Dragging and inertia
 * both move content through Druggs. currentIsland is where every list walk starts, so Fill must
 * run before anything reads it.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapView : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public InstantiationPool<IslandView> islandPool = new InstantiationPool<IslandView>("Prefabs/UI/Map/island");
    public InstantiationPool<UiPoolEntry> bridgePool = new InstantiationPool<UiPoolEntry>("Prefabs/UI/Map/bridge");
    public InstantiationPool<LocalMapMarker> markerPool = new InstantiationPool<LocalMapMarker>("Prefabs/Levels/Simple_level_prefab");
    public ConnectionCollector collector = new ConnectionCollector();
    public float switchIslandTresshold = 100f;
    public Stream<MarkerState> markerClick = new Stream<MarkerState>();

    public const float IslandsInterval = 1219f;
    private IslandView currentIsland;
    public EmptyStream leftOutOfVision = new EmptyStream();
    public EmptyStream rightOutOfVision = new EmptyStream();
    public ArrowGreyView arrowGrey;

    /// <summary>
    /// Every rect that scrolls with the map: islands, bridges and the arrow. Anything not in this
    /// list stays put while dragging.
    /// </summary>
    private List<RectTransform> moveableRects = new List<RectTransform>();

    private float currentVelocity;
    private bool pressed;
    private Canvas _canvas;
    private float _lastX;
    private RawImage _rawImage;
    private List<MarkerState> markerList;

    private void Awake()
    {
        _canvas = GetComponentInParent<Canvas>();
        _rawImage = GetComponent<RawImage>();

        arrowGrey.Init();
    }

    public void Fill(LocalMapState state)
    {
        // Drops listeners from an earlier Fill so the out-of-vision handlers are never registered
        // twice.
        collector.DisconnectAll();
        if (currentIsland != null)
        {
            moveableRects.Clear();
            for (IslandView child = GetFirstIsland(); child != null; child = child.next)
            {
                child.Recycle();
            }
        }

        // Hidden markers are dropped before any island index is computed. Max below throws if no
        // marker remains.
        markerList = state.markers.Where(markerState => !markerState.info.hidden).ToList();
        int lastIslandIndex = markerList.Max(markerState => markerState.info.islandIndex);
        currentIsland = null;

        MarkerState lastUnlock = markerList.FirstOrDefault(markerState => markerState.progress.value == MarkerProgress.Unlock);
        // Starts two islands before the first unlocked marker's island, never below 1. For
        // example, an unlock on island 5 gives islands 3, 4 and 5 at x 0, 1219 and 2438. With no
        // unlocked marker it counts back from the last island.
        int startIsland = lastUnlock == null ? Mathf.Max(1, lastIslandIndex - 2) : Mathf.Max(1, lastUnlock.info.islandIndex - 2);
        for (int i = startIsland; i <= lastIslandIndex; i++)
        {
            float xPosition = (i - startIsland) * IslandsInterval;
            currentIsland = ShowIsland(i, lastIslandIndex, xPosition, currentIsland, null);
            // The loop stops after the island at 2438, the first x past 1828.5, so at most three
            // islands are built here.
            if (xPosition > IslandsInterval * 1.5f)
            {
                break;
            }
        }

        // currentIsland is the last built island at this point. This call moves it to the island
        // holding the first unfinished marker and scrolls there.
        GoToLastOpenedMarker();

        collector.add = leftOutOfVision.Listen(() =>
        {
            IslandView lastIslandView = GetLastIsland();
            IslandView firstIslandViev = GetFirstIsland();

            if(lastIslandView.index == lastIslandIndex)
            {
                return;
            }

            // currentIsland must never be left on a recycled view, because GetFirstIsland and
            // GetLastIsland start from it.
            if (currentIsland == firstIslandViev)
            {
                currentIsland = firstIslandViev.next;
            }
            firstIslandViev.next.prev = null;
            moveableRects.Remove(firstIslandViev.rectTransform);
            firstIslandViev.Recycle();

            // Appends the next index one interval right of the current last island, keeping the
            // window size constant.
            ShowIsland(lastIslandView.index + 1, lastIslandIndex, lastIslandView.rectTransform.anchoredPosition.x + IslandsInterval, lastIslandView, null);
        });

        collector.add = rightOutOfVision.Listen(() =>
        {
            IslandView firstIslandViev = GetFirstIsland();
            IslandView lastIslandView = GetLastIsland();

            if(firstIslandViev.index == 1)
            {
                return;
            }

            if (currentIsland == lastIslandView)
            {
                currentIsland = lastIslandView.prev;
            }
            lastIslandView.prev.next = null;
            moveableRects.Remove(lastIslandView.rectTransform);
            lastIslandView.Recycle();

            ShowIsland(firstIslandViev.index - 1, lastIslandIndex, firstIslandViev.rectTransform.anchoredPosition.x - IslandsInterval, null, firstIslandViev);
        });
    }

    private IslandView ShowIsland(int index, int lastIslandIndex, float xPosition, IslandView prevIsland, IslandView nextIsland)
    {
        List<MarkerState> islandMarkers = markerList.Where(markerState => markerState.info.islandIndex == index).ToList();

        IslandView islandView = islandPool.Create(transform, true, null);
        islandView.Fill(islandMarkers, this);
        // Islands go to the front of the sibling order so they render beneath bridges, which go to
        // the back.
        islandView.transform.SetAsFirstSibling();

        islandView.prev = prevIsland;
        islandView.index = index;
        if (prevIsland != null)
        {
            prevIsland.next = islandView;
        }
        islandView.next = nextIsland;
        if(nextIsland != null)
        {
            nextIsland.prev = islandView;
        }

        islandView.rectTransform.anchoredPosition = new Vector2(xPosition, -50f);
        moveableRects.Add(islandView.rectTransform);

        // Every island except the final one gets a bridge to its right. Removing the bridge's rect
        // is registered on the island's connections rather than run here.
        if (index < lastIslandIndex)
        {
            UiPoolEntry poolEntry = bridgePool.Create(transform, true, collector);
            moveableRects.Add(poolEntry.rectTransform);
            poolEntry.transform.SetAsLastSibling();
            poolEntry.rectTransform.anchoredPosition3D = islandView.rectTransform.anchoredPosition3D + new Vector3(608.1f, 17.419f, 0f);

            islandView.connections.addPoolEntry = poolEntry;
            islandView.connections.add = new DisposableAction(() => moveableRects.Remove(poolEntry.rectTransform));
        }

        // The final island carries the grey arrow. Its registered action deactivates the arrow and
        // stops it scrolling.
        if (index == lastIslandIndex)
        {
            ((RectTransform)arrowGrey.transform).anchoredPosition = islandView.rectTransform.anchoredPosition3D + new Vector3(784f, 82f, 0f);
            moveableRects.Add(arrowGrey.transform as RectTransform);
            arrowGrey.isActive.value = true;
            islandView.connections.add = new DisposableAction(() => { 
                arrowGrey.isActive.value = false;
                moveableRects.Remove(arrowGrey.transform as RectTransform);
            });
        }

        return islandView;
    }

    public IslandView GetFirstIsland()
    {
        IslandView island = currentIsland;
        while (island.prev != null)
        {
            island = island.prev;
        }

        return island;
    }

    public IslandView GetLastIsland()
    {
        IslandView island = currentIsland;
        while (island.next != null)
        {
            island = island.next;
        }
        return island;
    }

    /// <summary>
    /// Shifts every scrolling rect by dx and moves the background UV the opposite way at 1/3500 per
    /// unit, so dx 350 moves uv.x by -0.1. It also stores dx as the inertia velocity.
    /// </summary>
    public void Druggs(float dx)
    {
        currentVelocity = dx;

        foreach (RectTransform t in moveableRects)
        {
            Vector2 p = t.anchoredPosition;
            p.x += dx;
            t.anchoredPosition = p;
        }
        Rect uv = _rawImage.uvRect;
        uv.x -= dx / 3500;
        _rawImage.uvRect = uv;
    }

    #region IDragHandler implemenetation

    public void OnDrag(PointerEventData eventData)
    {
        // Only pointer id -1 (left mouse) or 0 (first touch) drives the map.
        if(eventData.pointerId != -1 && eventData.pointerId != 0)
        {
            return;
        }

        var raycast = eventData.pointerCurrentRaycast;
        // Skips events whose raycast screen position lies within about 0.55 px of the screen
        // origin.
        if (raycast.screenPosition.sqrMagnitude < 0.3f)
        {
            return;
        }

        Ray ray = RectTransformUtility.ScreenPointToRay(_canvas.worldCamera, eventData.pointerCurrentRaycast.screenPosition);
        // Uses the x of a point one unit along the camera ray, the same measure OnBeginDrag
        // stores, so the difference is the movement since the last event.
        float newX = ray.origin.x + ray.direction.x;
        Druggs(newX - _lastX);
        _lastX = newX;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.pointerId != -1 && eventData.pointerId != 0)
        {
            return;
        }

        Ray ray = RectTransformUtility.ScreenPointToRay(_canvas.worldCamera, eventData.pointerCurrentRaycast.screenPosition);
        _lastX = ray.origin.x + ray.direction.x;
        pressed = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.pointerId != -1 && eventData.pointerId != 0)
        {
            return;
        }

        pressed = false;

        // Moves at most one step per drag. If the current island sits more than the threshold
        // right of zero, its left neighbour becomes current; if it sits that far left, its right
        // neighbour does.
        if (currentIsland != null && currentIsland.prev != null)
        {
            if (currentIsland.rectTransform.anchoredPosition.x > switchIslandTresshold)
            {
                currentIsland = currentIsland.prev;
                return;
            }
        }
        if (currentIsland != null && currentIsland.next != null)
        {
            if (currentIsland.rectTransform.anchoredPosition.x < -switchIslandTresshold)
            {
                currentIsland = currentIsland.next;
                return;
            }
        }
    }

    #endregion

    private void Update()
    {
        if (!pressed && currentIsland != null)
        {
            // Keeps 90% of the velocity each frame, e.g. 20, 18, 16.2, so the map glides to a
            // stop.
            currentVelocity = Mathf.Lerp(currentVelocity, 0, 0.1f);
            Druggs(currentVelocity);
        }

        if(currentIsland != null)
        {
            int lastIslandIndex = markerList.Max(markerState => markerState.info.islandIndex);

            IslandView first = GetFirstIsland();
            IslandView last = GetLastIsland();

            float xFirst = first.rectTransform.anchoredPosition.x;
            float xLast = last.rectTransform.anchoredPosition.x;

            // Half the summed distance of both edge islands from zero. For example, first at -2000
            // and last at 438 give 1219, and -2000 is below -1852.88, so the left island is
            // dropped. Only one side can fire per frame.
            float centerX = Mathf.Abs(xFirst) + Mathf.Abs(xLast);
            float halfMaxWidth = centerX / 2;

            if (xFirst < -halfMaxWidth - 633.88f)
            {
                leftOutOfVision.Send();
            }
            else if (xLast > halfMaxWidth + 633.88f)
            {
                rightOutOfVision.Send();
            }

            // Keeps the map from scrolling past either end. A first island right of 0 is pushed
            // back to 0, a last island left of 0 is pushed back to 0, and velocity is cleared.
            float freeSpaceBarrier = 0f;
            if (xFirst > freeSpaceBarrier)
            {
                Druggs(-(xFirst - freeSpaceBarrier));
                currentVelocity = 0;
            }
            if(xLast < -freeSpaceBarrier)
            {
                Druggs(-xLast - freeSpaceBarrier);
                currentVelocity = 0;
            }

            if(xLast < IslandsInterval && LocalMapView.Instance.nextChapterButton.IsActive())
            {
                // The button grows only while the final island is shown and sits left of 609.5.
                // Its scale is 1 - xLast/1219, so 304.75 gives 0.75 and 0 gives full size;
                // otherwise the scale is 0.
                bool showButton = last.index == lastIslandIndex && xLast < IslandsInterval / 2;
                float scaleOffset = showButton ? 1 - xLast / IslandsInterval : 0;
                LocalMapView.Instance.nextChapterButton.transform.localScale = new Vector3(MathUtil.Clamp<float>(scaleOffset, 0, 1), MathUtil.Clamp<float>(scaleOffset, 0, 1), 1);
            }
            if(xFirst > -IslandsInterval && LocalMapView.Instance.prevChapterButton.IsActive())
            {
                // Mirrors the next-chapter case for island 1. scaleOffset is -1 - xFirst/1219, so
                // xFirst -304.75 gives x scale -0.75 and y scale 0.75, a horizontally flipped
                // button. Outside that range both scales are 0.
                bool showButton = first.index == 1 && xFirst > -IslandsInterval / 2;
                float scaleOffset = showButton ? -1 + xFirst / -IslandsInterval : 0;
                LocalMapView.Instance.prevChapterButton.transform.localScale = new Vector3(MathUtil.Clamp<float>(scaleOffset, -1, 0), MathUtil.Clamp<float>(-scaleOffset, 0, 1), 1);
            }
        }
    }

    /// <summary>
    /// Searches only the islands currently built, first to last, and returns the first marker with
    /// that id, or null.
    /// </summary>
    public LocalMapMarker FindMarker(string id)
    {
        for(IslandView island = GetFirstIsland(); island != null; island = island.next)
        {
            LocalMapMarker marker = island.markers.FirstOrDefault(localMarker => localMarker.id == id);
            if(marker != null)
            {
                return marker;
            }
        }

        return null;
    }

    public void GoToLastOpenedMarker()
    {
        // Skips islands whose markers are all complete, including islands with no markers, but
        // never moves past the last built island.
        currentIsland = GetFirstIsland();
        while (currentIsland.next != null && currentIsland.markers.All(marker => marker.state.progress.value == MarkerProgress.Complete))
        {
            currentIsland = currentIsland.next;
        }

        LocalMapMarker lastOpenedLevel = Utils.FirstFilteredOrFirst(currentIsland.markers, marker => marker.state.progress.value != MarkerProgress.Complete);

        float currentX = lastOpenedLevel.GetComponent<RectTransform>().anchoredPosition.x;
        // Moves the island to x -currentX so the chosen marker's local x lands at zero. Velocity
        // and press state are reset so no inertia follows.
        Druggs(-currentIsland.rectTransform.anchoredPosition.x - currentX);
        currentVelocity = 0;
        pressed = false;
    }
}
