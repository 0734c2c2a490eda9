/*
 * Runs the battle environment: it exposes a static instance, loads level bundles through
 * LevelLoader, creates the enemy views for each slot type, and can scroll pooled floor tiles. When
 * Back3d is set, Start builds two pools. Each tile reused from tilePool receives a decoration from
 * customPool, and that decoration is recycled together with its tile. WalkFor moves the active
 * tiles backward each frame while state reads Walking, and TileRecycleCoroutine removes tiles that
 * have passed zThreashold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class EnvironmentController : InstanceBehaviour, ILivingState
{
    public LevelDescriptor levelDesc;

    public BgBarrelNode bgBarrel;
    public GameObject collectablesNode;
    public CollectibleSpawner collectableSpawner;

    public GameObject bossFail;
    public CameraController camera;
    public float speed = 0.4f;
    public float tileZDelta;
    public float zThreashold = -5.0f;
    public int tilesMax = 3;
    public bool Back3d;
    public EnemyShield shieldView;

    private RandomObjectPack<GameObject> tilePool;
    private RandomObjectPack<GameObject> customPool;
    public EnemyGenerator monsterGenerator;

    public EffectSort eliteFx;

    public void Clear()
    {
    }


    public Stream<bool> tap = new Stream<bool>();

    public enum State
    {
        Standby,
        MonsterActive,
        MonsterAppearing,
        MonsterDisappearing,
        Walking
    }

    /// <summary>
    /// Set to Walking when WalkFor starts and back to Standby when it ends.
    /// </summary>
    public Cell<State> state = new Cell<State>();
    /// <summary>
    /// Assigned in Awake, so the last environment to wake is the one reached through this field.
    /// </summary>
    public static EnvironmentController instance;
    public LevelLoader loader;

    void Awake()
    {
        instance = this;
        loader = GetComponent<LevelLoader>();
    }

    void Start()
    {
        Debug.Log("Environment Controller Start");

        // Both pools are built only in 3D-background mode, and only once. The tile callbacks call
        // into customPool, so both pools must exist before any tile is reused.
        if (Back3d)
        {
            if (tilePool == null)
            {
                tilePool = new RandomObjectPack<GameObject>();
                InitTilePool();
            }
            if(customPool == null)
            {
                customPool = new RandomObjectPack<GameObject>();
                InitCustomPool();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public bool manualArmControl;

    public bool isAlive()
    {
        return gameObject.activeInHierarchy;
    }

    public void Reset()
    {
        StopAllCoroutines();
    }

    public IEnumerator MainRoutine()
    {
        yield return null;
    }

    public void LoadLevel(LevelSteps l, RegionId region)
    {
        if (l == null)
            return;
        // Bundles are unloaded before the next level is requested.
        loader.UnloadBundles();

        loader.SetLevel(RegionId.Swamp.ToString());

        // Once the loader reports loaded, Reset stops the running coroutines; a load error is only
        // logged.
        loader.LoadedFlag.Bind(b =>
        {
            if (!b)
                return;
            Reset();
        });

        loader.ErrorFlag.Bind(b =>
        {
            if (b)
                Debug.LogError("Resource load error");
        });
    }

    /// <summary>
    /// Monsters come from InstanceLoader, with a miniboss flag. Items and chests are instantiated
    /// from Resources at Prefabs/Collectibles/ plus forceModel, returning their view component. Any
    /// other type yields null.
    /// </summary>
    public SlotContentView GetEnemyNode(MonsterInformation mi)
    {
        switch (mi.type)
        {
            case EnemyType.Monster:
                var monster = InstanceLoader.GetMonster(mi.forceModel, mi.forceSkin, mi.monsterType == MonsterType.Miniboss, mi.summoned);
                return monster;
            case EnemyType.Item:
                return ((GameObject) Instantiate(Resources.Load("Prefabs/Collectibles/" + mi.forceModel)))
                    .GetComponent<SlotItemView>();
            case EnemyType.Chest:
                return ((GameObject) Instantiate(Resources.Load("Prefabs/Collectibles/" + mi.forceModel)))
                    .GetComponent<ChestItemView>();
        }
        return null;
    }

    void InitTilePool()
    {
        tilePool.model = RandomObjectPack<GameObject>.Model.PushToEnd;
        // The pool keeps tilesMax tiles active at once.
        tilePool.activeCount = tilesMax;
        tilePool.onDestroy = Destroy;
        tilePool.onRecycle = tile =>
        {
            tile.SetActive(false);
            var node = tile.GetComponent<TileNode>();
            // The decoration goes back to customPool and the reference is cleared, so it cannot be
            // recycled a second time through this tile.
            if(node.customization != null)
            {
                customPool.Recycle(node.customization);
                node.customization = null;
            }
        };
        tilePool.onReuse = (tile, index) =>
        {
            tile.transform.SetParent(this.transform);
            tile.SetActive(true);
            
            // Each reused tile is placed one tileZDelta beyond the active tile before it, and the
            // first one goes one step past zThreashold. For example, with zThreashold -5 and
            // tileZDelta 10, the tiles land at z 5, 15 and 25.
            var localPosition = tilePool.currentActiveCount > 1 ? tilePool.At(index - 1).transform.localPosition : new Vector3(0, 0, zThreashold);
            localPosition.z += tileZDelta;
            tile.transform.localPosition = localPosition;

            var node = tile.GetComponent<TileNode>();            
            node.customization = customPool.Create();
            node.customization.transform.SetParent(tile.transform);
            node.customization.transform.localPosition = new Vector3(0,0,0);
        };
        tilePool.onCreated = tile =>
        {
            var node = tile.GetOrAddComponent<TileNode>();
            // New tiles are moved to layer 10, and every mesh renderer in them is given sorting
            // order 0.
            node.gameObject.layer = 10;
            var renderers = node.gameObject.GetComponentsInChildren<MeshRenderer>();
            foreach (var rend in renderers)
            {
                rend.sortingOrder = 0;
            }
        };
    }

    void InitCustomPool()
    {
        // Decorations are unbounded in count and pushed to the front on recycle.
        customPool.fixedCount = false;
        customPool.model = RandomObjectPack<GameObject>.Model.PushToBegining;
        customPool.onDestroy = Destroy;
        customPool.onRecycle = tile => tile.SetActive(false);
        customPool.uniquality = 2;
        customPool.onReuse = (customization, index) =>
        {
            customization.SetActive(true);
        };
    }

    private IEnumerator TileRecycleCoroutine()
    {
        while (true)
        {
            // Every 0.6 seconds, tiles at or behind zThreashold are returned to the pool.
            tilePool.RecycleOnPredicate(value => value.transform.localPosition.z <= zThreashold);
            yield return new WaitForSeconds(0.6f);
        }
    }



    void ShiftTiles(float relativeShift)
    {
        // The shift is given in tile lengths and scaled to world units by tileZDelta.
        var shift = relativeShift * tileZDelta;
        tilePool.IterateActive(tile => tile.transform.localPosition += new Vector3(0, 0, shift));
    }

    public IEnumerator<IProcess> WalkFor(float time)
    {
        state.value = State.Walking;

        camera.Walk();
        // All pending collectibles are gathered before the walk starts.
        GetComponent<CollectibleSpawner>().CollectAll();
        // Time counts down by deltaTime, and the loop also runs on the frame where time reaches
        // exactly 0. Each frame moves the tiles back by speed × deltaTime tile lengths; at 0.4,
        // that is 0.4 tiles per second.
        while (time >= 0)
        {
            var shift = speed * Time.deltaTime;
            if(Back3d)
                ShiftTiles(-shift);
            time -= Time.deltaTime;
            yield return null;
        }

        state.value = State.Standby;
    }

    public IEnumerator<IProcess> BossShake()
    {
        // Three camera shakes, 0.6 seconds apart.
        for (int i = 0; i < 3; i++)
        {
            camera.Shake(2.0f);
            yield return ic.view.GetWait(0.6f);
        }
    }

    /// <summary>
    /// The explicit interface property gives the same answer as isAlive(): whether the object is
    /// active in the hierarchy.
    /// </summary>
    bool ILivingState.isAlive
    {
        get { return gameObject.activeInHierarchy; }
    }
}

/// <summary>
/// Holds the decoration currently attached to a tile, so it can be returned to customPool when the
/// tile is recycled.
/// </summary>
class TileNode : MonoBehaviour
{
    public GameObject customization;
}
