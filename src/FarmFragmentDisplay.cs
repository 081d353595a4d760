/*
 * Places collectible fragment objects on the farm from a shared object pool. The pool, the spawn
 * list keyed by uid and the scheduler interval are static, so the list outlives any one display.
 * Start either rebuilds the list through Respawn or re-creates objects for the stored entries
 * through Spawn. The interval calls EnqueueSpawn, which rebuilds at once if a display exists and
 * otherwise flags a rebuild for the next Start. Handlers report removal through OnDesapwn so that
 * removed fragments are not re-created.
 */
using System.Collections.Generic;
using System.Linq;
using Builder;
using UnityEngine;

public class FarmFragmentDisplay : MonoBehaviour
{
    private struct SpawnData
    {
        public Vector3 pos;
        public int fragId;
        public int uid;
    }

    private static ObjectPools.GameObjectPool pool;
    private static FarmFragmentDisplay instance;
    private static int intervalId;
    private static ItemData[] spawnFragDatas;

    private static bool shouldRespawn = true;
    /// <summary>
    /// Pre-incremented, so uids start at 1 and are not reused across rebuilds.
    /// </summary>
    private static int incrementId = 0;
    private static readonly Dictionary<int, SpawnData> spawnInstDatas = new Dictionary<int, SpawnData>();

    [SerializeField]
    private GameObject fragmentTamplate;

    private readonly HashSet<FarmFragmentHandler> spawnedHandlers = new HashSet<FarmFragmentHandler>();

    public static ObjectPools.GameObjectPool Pool
    {
        get
        {
            return pool;
        }
    }

    private void Start()
    {
        if (pool == null)
        {
            pool = ObjectPools.GameObjectPool.GetPool("FARM_FRAGMENTS", fragmentTamplate);
        }

        if (spawnFragDatas == null)
        {
            // Only decoration items with ReferenceId 0 can appear as fragments.
            spawnFragDatas = StaticDataManager.Instance.GetItemDatas(ShopTabType.kDecoration).Where(d => d.ReferenceId == 0).ToArray();
        }

        if (intervalId <= 0)
        {
            var interval = GDSetting.datas.GetOrDefault("FARM_FRAGMENT_SPAWN_DELAY");
            // A non-positive delay leaves intervalId at 0, so each later Start reads the setting
            // again.
            if (interval > 0)
            {
                intervalId = McScheduler.Instance.SetInterval(TimeSpanAccurate.FromSecond(interval), EnqueueSpawn, McScheduler.ScheduleFlags.DoNotQueue);
            }
        }

        instance = this;
        if (shouldRespawn)
        {
            Respawn();
        }
        else
        {
            Spawn();
        }
    }

    void OnDestroy()
    {
        instance = null;
        // Clearing instance makes EnqueueSpawn defer the rebuild until a display starts again.
        pool.Clear();
    }

    private void Respawn()
    {
        var spawnCount = GDSetting.datas.GetOrDefault("FARM_FRAGMENT_INIT_AMOUNT");

        // Old entries and their objects are discarded first. Each new entry gets a random fragment
        // and the position FarmPathFinder reports as free.
        spawnInstDatas.Clear();

        foreach(var handler in spawnedHandlers)
        {
            handler.OnDespawn();
        }

        spawnedHandlers.Clear();

        var fm = GameWorld.Instance.farm;
        for(int i = 0; i < spawnCount; ++i)
        {
            var uid = ++incrementId;
            spawnInstDatas.Add(uid, new SpawnData
            {
                uid = uid,
                fragId = spawnFragDatas.RandomValue().ID,
                pos = FarmPathFinder.FindFirstFreeLocation(fm)
            });
        }

        Spawn();

        // Set after spawning, so a display created later only restores the stored entries.
        shouldRespawn = false;
    }

    private void Spawn()
    {
        foreach(var kv in spawnInstDatas)
        {
            var go = pool.Rent();
            // Passing false keeps the pooled object's local transform relative to this display.
            go.transform.SetParent(transform, false);

            var handler = go.GetComponent<FarmFragmentHandler>();
            spawnedHandlers.Add(handler);

            handler.OnSpawn(kv.Value.pos, kv.Value.fragId, kv.Value.uid, this);
        }
    }

    public void OnDesapwn(FarmFragmentHandler handler)
    {
        if (!handler)
        {
            return;
        }

        // Removing the entry stops this fragment from coming back on the next Spawn.
        spawnInstDatas.Remove(handler.uid);
        spawnedHandlers.Remove(handler);
    }

    private static void EnqueueSpawn()
    {
        if (instance)
        {
            instance.Respawn();
        }
        else
        {
            shouldRespawn = true;
        }
    }
}
