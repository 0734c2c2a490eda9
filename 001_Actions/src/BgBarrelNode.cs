/*
 * Scrolls a pool of four background tiles toward negative z and lifts each one along a parabola,
 * so the row appears to curve over a barrel. Tiles that pass the near edge are recycled. Init
 * supplies the prefabs the pool builds from.
 */
using System.Collections.Generic;
using UnityEngine;

public class BgBarrelNode : MonoBehaviour
{
    public float ZRange = 60;
    public float YRange = 20;

    public float speed = 1;

    
    private RandomObjectPack<GameObject> bgPool = new RandomObjectPack<GameObject>();
    List<GameObject> bgNodes;

    void Awake()
    {
        bgPool.model = RandomObjectPack<GameObject>.Model.PushToEnd;
        bgPool.activeCount = 4;
        bgPool.onDestroy = Object.Destroy;

        bgPool.onRecycle = (tile) =>
        {
            tile.SetActive(false);
        };
        bgPool.onReuse = (tile, index) =>
        {
            tile.transform.SetParent(transform);
            tile.SetActive(true);
            tile.transform.localScale = new Vector3(16, 16, -1);
            // Once more than one tile is active, each new tile is placed ZRange/4 further along z
            // than the previous one. Otherwise it starts from -ZRange/3: with ZRange 60 that gives
            // -20 + 15 = -5.
            var prevPos = bgPool.currentActiveCount > 1 ? bgPool.At(index - 1).transform.localPosition : new Vector3(0, 0, -ZRange/3);
            prevPos.z += ZRange / 4;
            tile.transform.localPosition = prevPos;
        };
    }
    void Update()
    {
        if (speed == 0)
        {
            return;
        }  
        if (bgPool.currentActiveCount == 0)
        {
            return;
        }

        var shift = -Time.deltaTime * speed;
        bgPool.IterateActive(tile =>
        {
            var pos = tile.transform.localPosition;
            pos.z += shift;
            // Height is YRange at z = 0 and falls to 0 at z = ±ZRange/2. With the defaults that is
            // 20 at z 0 and 0 at z -30.
            pos.y = YRange * (1 - Mathf.Pow(pos.z / (ZRange) * 2, 2));
            tile.transform.localPosition = pos;
        });

        // Tiles are recycled at the point where their height reaches zero.
        bgPool.RecycleOnPredicate(value => value.transform.localPosition.z <= -ZRange / 2);
    }

    public void Init(List<GameObject> bgNodes_)
    {
        bgPool.SetPrefabsAsConstructors(bgNodes_);
    }
}
