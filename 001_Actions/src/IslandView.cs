/*
 * Unity view for one map island. Fill sets the island art, spawns a matching animation prefab
 * behind the other children, and places one pooled marker per MarkerState along a Catmull-Rom
 * curve through the path transforms. Each marker forwards clicks to mapView.markerClick and
 * refills when its progress changes. The prefab is destroyed on disable, and the subscriptions are
 * dropped on destroy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

public class IslandView : UiPoolEntry
{
    public RectTransform[] path;
    public GameObject dummy;
    public Image islandImage;
    public Sprite defaultImage;
    public IslandView prev;
    public IslandView next;
    public int index;
    public List<LocalMapMarker> markers = new List<LocalMapMarker>();

    GameObject animPrefab;

    public void Fill(List<MarkerState> state, MapView mapView)
    {
        var count = state.Count;
        markers.Clear();

        // Only the first state supplies the art. An empty list throws here.
        var art = state.First().info.islandArt;

        islandImage.SetSprite(TagEnum.campaign, art, defaultImage);

        // The prefab is loaded by the same art name from the islands transforms resource folder.
        animPrefab = Instantiate(Resources.Load("Prefabs/islands/transforms/" + art)) as GameObject;

        animPrefab.transform.SetParent(gameObject.transform);
        animPrefab.transform.localPosition = Vector3.zero;
        animPrefab.transform.localScale = Vector3.one;
        // Placed as the first sibling so it renders behind the island's other children.
        animPrefab.transform.SetAsFirstSibling();

        // A zero-duration path tween on the dummy is used only to sample points on the curve, and
        // it is killed after the loop.
        var tween = dummy.transform.DOPath(path.Select(o => o.position).ToArray(), 0, PathType.CatmullRom).ForceInit();

        for (int i = 0; i < count; i++)
        {
            var marker = state[i];
            var obj = mapView.markerPool.Create(transform, true, connections);
            obj.ResetTransform();
            // Spreads markers evenly from 0 to 1. Three markers land at 0, 0.5 and 1, and a single
            // marker sits at the midpoint.
            var pathInterpolation = count > 1 ? i/(float) (count - 1) : 0.5f;
            obj.GetComponent<RectTransform>().position = tween.PathGetPoint(pathInterpolation);
            markers.Add(obj);

            connections.add = obj.button.ClickStream("TapButton").Listen(() => mapView.markerClick.Send(marker));
            connections.add = marker.progress.Bind(val => obj.Fill(marker));
        }

        tween.Kill();
    }

    public void OnDisable()
    {
        if (animPrefab != null)
        {
            Destroy(animPrefab);
        }
    }

    void Update()
    {
    }

    void OnDestroy()
    {
        connections.DisconnectAll();
    }
}
