/*
 * Shows location-based fragments around a gyro-driven camera and lets the player collect them.
 * FragmentManager events drive it: each location update measures distance and bearing to every
 * fragment point, places pooled prefab instances for points inside both their own radius and the
 * max beep distance, and returns to their pools any instances not placed again. UpdateDistance
 * then finds the nearest cached point, and Update uses it to steer the camera when the gyro is
 * off, turn the main flashing sprite toward it and pulse the flashing sprites by distance. Each
 * placed instance gets this scene through Init, and CollectFragment grants items and removes the
 * instance. OnDestroy unsubscribes the events and clears the pools.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using ObjectPools;

public class FragmentScene : FENSALIXScene
{
    /// <summary>
    /// Dictionary key pairing an item type with a uid. An extra item uses the point's fragmentId
    /// plus "-et", so the base fragment and the extra item of one point never share a key, even
    /// when their types are equal.
    /// </summary>
    private struct FragmentInstanceId : IEquatable<FragmentInstanceId>
    {
        public readonly int    type;
        public readonly string uid;

        public FragmentInstanceId(int type, string uid)
        {
            this.type = type;
            this.uid = uid;
        }

        public FragmentInstanceId(FragmentPointData data, bool isExtraItem)
        {
            if(isExtraItem)
            {
                type = data.extraItem;
                uid = data.fragmentId + "-et";
            }
            else
            {
                type = data.fragment;
                uid = data.fragmentId;
            }
        }

        public override bool Equals(object obj)
        {
            return obj is FragmentInstanceId && Equals((FragmentInstanceId)obj);
        }
        public bool Equals(FragmentInstanceId other)
        {
            return type == other.type && uid == other.uid;
        }

        /// <summary>
        /// Combines both fields with the primes 17 and 23, matching Equals, which also compares
        /// both fields.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + type.GetHashCode();
            hash = hash * 23 + uid.GetHashCode();
            return hash;
        }
    }

    public FragmentManager Manager
    {
        get { return fragmentManager; }
    }
    [SerializeField]
    private Camera gyroCamera;

    [SerializeField]
    private RectTransform radar;

    [SerializeField]
    private RectTransform noGPSMessage;

    [SerializeField]
    private RectTransform noCrystalMessage;

    [SerializeField]
    private SpriteRenderer[] flashingSprites;

    [SerializeField]
    private Transform mainFlashingSprite;

    [SerializeField]
    private float unitPerKilometer = 1000.0f;

    [SerializeField]
    private Gradient flashColor;

    [SerializeField]
    private Gradient colorRange;

    [SerializeField]
    private float minBeepFrequency;
    [SerializeField]
    private float maxBeepFrequency;

    [SerializeField]
    private float lerpScale = 10.0f;

    [SerializeField]
    private UICustomButtonBase backButton;

    [NonSerialized]
    private FragmentManager fragmentManager;
    [NonSerialized]
    private RaycastColliderCamera raycastCamera;

    [NonSerialized]
    private GyroController gyroController;

    [NonSerialized]
    private Transform cameraTransform;

    /// <summary>
    /// Holds the smallest distance among cached points, set by UpdateDistance. Infinity means there
    /// are none, which exceeds maxBeepDistance and turns the flashing off.
    /// </summary>
    [NonSerialized] 
    private float maxDistance = Mathf.Infinity;
    /// <summary>
    /// World position of the nearest base fragment instance. It keeps its last value when
    /// UpdateDistance finds no instance for the nearest point.
    /// </summary>
    [NonSerialized]
    private Vector3 closestTarget = Vector3.forward;

    /// <summary>
    /// Live instances per id. An entry can point at a destroyed object, so lookups test the
    /// GameObject before use.
    /// </summary>
    private readonly Dictionary<FragmentInstanceId, GameObject> instaniatedFragments = new Dictionary<FragmentInstanceId, GameObject>();
    /// <summary>
    /// Filled with every live id at the start of OnLocationUpdated. PlaceFragment removes each id
    /// it places, and the ids left over are returned to their pools.
    /// </summary>
    private readonly HashSet<FragmentInstanceId> pendingRemoveFragments = new HashSet<FragmentInstanceId>();
    /// <summary>
    /// Point data with distance filled in, kept only for points that placed at least one item;
    /// UpdateDistance scans only these.
    /// </summary>
    private readonly List<FragmentPointData> cachedFragmentPoints = new List<FragmentPointData>();
    /// <summary>
    /// Static prefab cache keyed by type id, so it outlives this scene and OnDestroy clears pools
    /// for types loaded by earlier scenes too.
    /// </summary>
    private static readonly Dictionary<int, GameObject> fragmentPrefabs = new Dictionary<int, GameObject>();
    [NonSerialized]
    private float flashingState;
    [NonSerialized]
    private bool firstUpdated;

    [SerializeField] 
    private Text txtSearching;

    /// <summary>
    /// Loaded in Awake from GDSetting, with defaults of 30, 30 and 100.
    /// </summary>
    private static float clickableDistance;
    private static float minBeepDistance;
    private static float maxBeepDistance;
    private static OnHUDButtonDidClick thisHUDcallback;

    /// <summary>
    /// Loads the prefab from the "fragments" bundle, using the id as the asset name, on first
    /// request and caches it. Returns null if the asset is missing; otherwise returns the pool
    /// named "fragment" plus the id.
    /// </summary>
    private static GameObjectPool GetFragmentPool(int id)
    {
        GameObject prefab;
        if (!fragmentPrefabs.TryGetValue(id, out prefab))
        {
            prefab = AAssetBundleController.Instance.GetBundleAsset<GameObject>("fragments", id.ToString());
            if (!prefab)
                return null;

            fragmentPrefabs.Add(id, prefab);
        }

        return GameObjectPool.GetPool("fragment" + id, prefab);
    }

    public override void Awake()
    {
        base.Awake();
        // Events are subscribed here and removed in OnDestroy, so the handlers run only while this
        // scene exists.
        gameObject.GetOrAddComponent(ref fragmentManager);
        gyroCamera.gameObject.GetOrAddComponent(ref raycastCamera);

        fragmentManager.OnBeginUpdateData += OnBeginLocationUpdate;
        fragmentManager.OnLocationUpdated += OnLocationUpdated;
        fragmentManager.OnStatusUpdated += OnStatusUpdated;

        // Compass alignment makes the camera heading match PlaceFragment, which puts bearing 0 on
        // +Z.
        gyroController = gyroCamera.GetOrAddComponent<GyroController>();
        gyroController.AlignToCompass = true;

        cameraTransform = gyroCamera.transform;

        backButton.SetOnClickCallback(SceneManager.Instance.backScene);

        clickableDistance = GDSetting.datas.GetOrDefault("FRAGMENT_CLICKABLE_DISTANCE", 30.0f);
        minBeepDistance = GDSetting.datas.GetOrDefault("FRAGMENT_MIN_FLASH_DISTANCE", 30.0f);
        maxBeepDistance = GDSetting.datas.GetOrDefault("FRAGMENT_MAX_FLASH_DISTANCE", 100f);

        // Applies the status the manager already has, so the radar and the no-GPS message are
        // correct before any change event arrives.
        OnStatusUpdated(fragmentManager.Status);
    }

    public override void Start()
    {
        McAppController.instance.SEManager.PlaySE("ar_enter");
        // Without a gyro, the player is alerted, and Update instead aims the camera at
        // closestTarget.
        if (!gyroController.enabled)
        {
            var hud = HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/134"), HUD.HUDType.kConfirm, null);
            hud.push(true);
        }
        McAppController.instance.BGMManager.StopBGM();
        InitLang();
    }

    void InitLang()
    {
        if (txtSearching)
        {
            txtSearching.text = LanguageMgr.getText("common/alert/126");
        }
    }

    public override void onSceneLoaded(Dictionary<string, object> data)
    {
        //Nothing to do
    }

    /// <summary>
    /// Initializing shows the radar only until the first location update. Failed raises a settings
    /// alert only while the no-GPS message is hidden, so repeated failures don't stack alerts. The
    /// message is shown exactly when the status is Failed.
    /// </summary>
    void OnStatusUpdated(LocationServiceStatus status)
    {
        switch (status)
        {
            case LocationServiceStatus.Initializing:
                if (!firstUpdated)
                {
                    radar.gameObject.SetActive(true);
                }
                break;

            case LocationServiceStatus.Failed:
                if (!noGPSMessage.gameObject.activeSelf)
                {
                    var hud = HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/132"), HUD.HUDType.kTrueFalse, null);
                    // Every button dismisses the alert; only the True button opens the location
                    // settings.
                    hud.OnAlertButtonDidClickEvent = (_hud, button) =>
                                                     {
                                                         _hud.dismiss();
                                                         switch ((HUD.HUDButtonType)button)
                                                         {
                                                             case HUD.HUDButtonType.kBtnTrue:
                                                                 NativeUtils.ShowLocationSettings();
                                                                 break;
                                                         }
                                                     };
                    hud.push(true);
                }
                break;
        }
        noGPSMessage.gameObject.SetActive(status == LocationServiceStatus.Failed);
    }

    /// <summary>
    /// The radar stays up until OnLocationUpdated hides it and sets firstUpdated.
    /// </summary>
    void OnBeginLocationUpdate()
    {
        if (!firstUpdated)
        {
            radar.gameObject.SetActive(true);
        }
    }

    #region Unity Events
    void Update()
    {
        var deltaTime = Time.deltaTime;

        var toTarget = closestTarget - cameraTransform.position;
        // The lerp factor is deltaTime times lerpScale; at 60 fps with lerpScale 10 the camera
        // covers about a sixth of the remaining turn each frame.
        cameraTransform.rotation = Quaternion.Lerp(cameraTransform.rotation, gyroController.enabled ? gyroController.Rotation : Quaternion.LookRotation(toTarget), deltaTime * lerpScale);

        // Flattening the vector makes the sprite only turn around the vertical axis.
        toTarget.y = 0;
        mainFlashingSprite.rotation = Quaternion.Lerp(mainFlashingSprite.rotation, Quaternion.LookRotation(toTarget), deltaTime * lerpScale);

        if (flashingSprites != null)
        {
            // Beyond the beep range, including Infinity when nothing is cached, the sprites are
            // hidden and the phase resets.
            if (maxDistance > maxBeepDistance)
            {
                flashingState = 0;
                foreach (var flashingSprite in flashingSprites)
                {
                    flashingSprite.enabled = false;
                }
            }
            else
            {
                // Maps the nearest distance from the min..max beep distance range onto the beep
                // frequency range.
                var flashFrequency = Helper.ReMapLerp(maxDistance, minBeepDistance, maxBeepDistance, minBeepFrequency, maxBeepFrequency);
                // InverseLerp clamps to 0..1: with 30..100, a distance of 65 gives 0.5 and
                // anything under 30 gives 0.
                var colorRangeAlpha = Mathf.InverseLerp(minBeepDistance, maxBeepDistance, maxDistance);
                // Phase wraps within 0..1; at 2 per second and 0.016 s per frame it advances
                // 0.032.
                flashingState = Mathf.Repeat(flashingState + flashFrequency * deltaTime, 1);
                // The tint is the flash gradient at the current phase times the range gradient at
                // the distance.
                var colorOfTheDay = flashColor.Evaluate(flashingState) * colorRange.Evaluate(colorRangeAlpha);
                foreach (var flashingSprite in flashingSprites)
                {
                    flashingSprite.enabled = true;
                    flashingSprite.color = colorOfTheDay;
                }
            }
        }
    }

    void OnDestroy()
    {
        foreach (var type in fragmentPrefabs.Keys)
        {
            GetFragmentPool(type).Clear();
        }

        if (fragmentManager)
        {
            fragmentManager.OnBeginUpdateData -= OnBeginLocationUpdate;
            fragmentManager.OnLocationUpdated -= OnLocationUpdated;
            fragmentManager.OnStatusUpdated -= OnStatusUpdated;
        }
        // Resumes the music stopped in Start.
        McAppController.instance.BGMManager.ResumeBGM();
    }
    #endregion

    void OnLocationUpdated(DateTime dateTime, MutableLocationInfo location)
    {
        Debug.Log("On Location Updated");
        // Both sets are rebuilt on every update, so points that fell out of range drop out of the
        // cache and their instances stay marked for removal.
        pendingRemoveFragments.Clear();
        cachedFragmentPoints.Clear();

        //Sync fragment items, skip those that still valid
        pendingRemoveFragments.UnionWith(instaniatedFragments.Keys);
        var locationCoord = location.coord;
        foreach (var fragPtData in fragmentManager.GetAllFragmentData())
        {
            var work = fragPtData;
            bool hasAnyFragment = false;
            // The radius argument is the Earth's mean radius in metres, so distances are in
            // metres, like the clickable and beep settings.
            work.distance = (float)GeoPoint.Distance(locationCoord, fragPtData.coordinate, 6371008.7714f);
            // A point is skipped when the player is at or beyond its radius, or farther than
            // maxBeepDistance. For example, radius 50 with distance 60 is skipped, and so is
            // radius 200 with distance 120 when the max is 100.
            if ((fragPtData.radius <= work.distance) || (maxBeepDistance < work.distance))
            {
                //Outside the point radius or beyond the beep range, skip
                continue;
            }

            // Bearing is in degrees; PlaceFragment converts it to radians.
            var bearing = (float)locationCoord.GetBearingTo(fragPtData.coordinate);

            // Spawn the base fragment
            if (fragPtData.fragment > 0)
            {
                PlaceFragment(fragPtData, work.distance, bearing, false);
                hasAnyFragment = true;
            }

            // Spawn extra items
            if (fragPtData.extraItem > 0 && fragPtData.extraItemDisappearTime > dateTime)
            {
                // Extra items are placed only while their disappear time is later than the update
                // time.
                PlaceFragment(fragPtData, work.distance, bearing, true);
                hasAnyFragment = true;
            }

            if (hasAnyFragment)
            {
                cachedFragmentPoints.Add(work);
            }
        }

        //Remove those out of points
        foreach (var pendingRemoveFragment in pendingRemoveFragments)
        {
            // Ids still pending were not placed again; their live instances go back to the pool,
            // and destroyed ones are just dropped.
            GameObject instance;
            if (instaniatedFragments.TryGetValue(pendingRemoveFragment, out instance))
            {
                if (instance)
                {
                    GetFragmentPool(pendingRemoveFragment.type).Return(instance);
                }
                instaniatedFragments.Remove(pendingRemoveFragment);
            }
        }

        // Runs after the set changes, so the flashing and camera target follow the new nearest
        // point.
        UpdateDistance();
        
        noCrystalMessage.gameObject.SetActive(instaniatedFragments.Count <= 0);
        noCrystalMessage.GetComponent<Text>().text = string.Format(LanguageMgr.getText("common/alert/127"), maxBeepDistance);
        // Sets firstUpdated, so later Initializing or begin-update events no longer show the
        // radar.
        radar.gameObject.SetActive(false);
        firstUpdated = true;
    }

    /// <summary>
    /// Reuses the live instance for the id or rents a new one, then repositions it, calls its Init
    /// and keeps it from removal.
    /// </summary>
    GameObject PlaceFragment(FragmentPointData pointData, float distance, float bearing, bool isExtraItem)
    {
        GameObject fragmentInstance;
        var id = new FragmentInstanceId(pointData, isExtraItem);
        // A stored but destroyed instance is replaced with a freshly rented one under the same
        // key.
        if (!instaniatedFragments.TryGetValue(id, out fragmentInstance) || !fragmentInstance)
        {
            //Clone new fragment onto the scene
            fragmentInstance = GetFragmentPool(id.type).Rent();
            fragmentInstance.SetActive(true);
            // Scale is set only when renting, not on later repositioning.
            fragmentInstance.transform.localScale = Vector3.one * 10.0f;
            instaniatedFragments[id] = fragmentInstance;
        }

        //Calculate fragment position
        var transform = fragmentInstance.transform;
        bearing *= Mathf.Deg2Rad;
        // Bearing 0 lies on +Z and 90 on +X. Distance is scaled by unitPerKilometer/1000, so 40 m
        // at the default 1000 gives 40 units. The position is never closer than 0.1 past the near
        // clip plane, so near points stay visible.
        transform.localPosition = new Vector3(Mathf.Sin(bearing), 0, Mathf.Cos(bearing)) * Mathf.Max(distance * unitPerKilometer / 1000.0f, gyroCamera.nearClipPlane + 0.1f);

        //Configure Data
        var instace = fragmentInstance.GetComponent<FragmentInstance>();
        if (instace)
        {
            instace.Init(raycastCamera, this, pointData, isExtraItem);
        }
        // Clearing the pending mark keeps this instance through the removal pass.
        pendingRemoveFragments.Remove(id);

        return fragmentInstance;
    }

    public void CollectFragment(FragmentPointData pointData, bool isExtraItem)
    {
        // Uses the distance stored on the point data; farther points are ignored.
        if (pointData.distance > clickableDistance)
            return;

        var fragmentId = new FragmentInstanceId(pointData, isExtraItem);
        GameObject fragmentInstance;
        bool canAddItem = true;
        // Only ids with an entry proceed; an unknown id changes nothing.
        if (instaniatedFragments.TryGetValue(fragmentId, out fragmentInstance))
        {
            if(fragmentInstance)
            {
                // A base fragment with a mapped quantity grants the mapped item and shows a popup,
                // and canAddItem stays true. With no quantity, it grants the fragment item once,
                // and canAddItem is the result of AddItem.
                if(!isExtraItem)
                {
                    AnalyticsManager.LogAC("PLAYER_FIND_GPS_CYSTRAL",pointData.fragmentId);
                    AnalyticsManager.Log("PLAYER_FIND_GPS_CYSTRAL",pointData.fragmentId);
                    var itemInfo = StaticDataManager.Instance.GetMapping(pointData.fragment);
                    if (itemInfo.quantity > 0)
                    {
                        PlayerInventory.Instance.AddItem(itemInfo.itemId, itemInfo.quantity);
                        
                        FragmentHUD hud = HUDController.createHUD(string.Empty, string.Empty, "FragmentHUD", HUD.HUDType.kCustom, Utils.dictionaryWithKeyValues(
                            "fromItemID", itemInfo.sourceId,
                            "toItemID", itemInfo.itemId,
                            "count", itemInfo.quantity)) as FragmentHUD;
                        
                        HUDController.Instance.pushHUD(hud, true);
                        
                        Debug.LogFormat("Show popup {0} >> {1}x{2}", itemInfo.sourceId, itemInfo.itemId, itemInfo.quantity);
                    }
                    else
                    {
                        Debug.Log("Quantity 0");
                        canAddItem = PlayerInventory.Instance.AddItem(pointData.fragment, 1);
                    }
                
                    // When granting fails, the instance and its entry stay, so it can be collected
                    // again.
                    if (canAddItem)
                    {
                        PlayGetFragmentAnim(fragmentInstance.transform, pointData.fragment);
                        PlayerDataManager.Instance.PlayerData.AddFragment(pointData.fragment, pointData.fragmentId);
                    }
                    if (canAddItem)
                    {
                        GetFragmentPool(fragmentId.type).Return(fragmentInstance);
                    }
                }
                else
                {
                    // Extra items only go back to the pool; no item is granted here.
                    GetFragmentPool(fragmentId.type).Return(fragmentInstance);
                }
            }
            // For an extra item the uid carries "-et", so no cached point matches it and the point
            // stays cached.
            if (canAddItem)
            {
                instaniatedFragments.Remove(fragmentId);
                cachedFragmentPoints.RemoveAll(fragPtData => fragPtData.fragmentId == fragmentId.uid);
            }
            UpdateDistance();
        }
    }

    void PlayGetFragmentAnim(Transform tranSpawn, int itemId)
    {
        // Disables taps during the animation; HideGetFragmentAnimObj, the end callback, turns them
        // back on.
        raycastCamera.enabled = false;
        // Spawns the "GetFragmentItem" asset for the item id at the collected instance's position
        // and scale.
        GameObject item = GameObject.Instantiate(AAssetBundleController.Instance.GetBundleAsset<GameObject>("fragments", "GetFragmentItem" + itemId.ToString())) as GameObject;
        item.transform.position = tranSpawn.position;
        item.transform.localScale = tranSpawn.localScale;
        DroppedItem itemComponent = item.GetComponent<DroppedItem>();
        itemComponent.SetData(new DropItemData3D(itemId, 1, new Vector3(0, 0, 22.5f)), new OnDroppedItemEnd(HideGetFragmentAnimObj));
        itemComponent.Show(Vector3.zero, Vector3.zero);
    }

    void HideGetFragmentAnimObj(DroppedItem item)
    {
        raycastCamera.enabled = true;
    }

    /// <summary>
    /// Keeps the smallest cached distance; with 80, 45 and 60 the result is 45. closestTarget moves
    /// only when that point has a base fragment instance, so a point with only an extra item can
    /// set the distance while the target stays put.
    /// </summary>
    void UpdateDistance()
    {
        maxDistance = Mathf.Infinity;
        foreach (var fragPtData in cachedFragmentPoints)
        {
            if (maxDistance > fragPtData.distance)
            {
                maxDistance = fragPtData.distance;
                GameObject value;
                if (instaniatedFragments.TryGetValue(new FragmentInstanceId(fragPtData, false), out value))
                {
                    closestTarget = value.transform.position;
                }
            }
        }
    }
}
