/*
 * A pooled, tappable crystal pickup on the farm. OnSpawn places it with a random yaw, records its
 * item id, uid and owning display, and swaps its material for that item's variant. Start registers
 * its collider with the main camera's raycast, and OnDestroy unregisters it. A touch start in farm
 * mode adds one item to the inventory, plays a drop effect, notifies the parent and returns the
 * object to the shared pool.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class FarmFragmentHandler : MonoBehaviour {

    /// <summary>
    /// Cached in Awake so registration in Start and removal in OnDestroy use the same collider key.
    /// </summary>
    private new Collider collider;

    [SerializeField] FramFragmentVariants variantsDef;
    [SerializeField] Renderer renderer;

    FarmFragmentDisplay parent;
    RaycastColliderCamera raycastCamera;

    /// <summary>
    /// A value of -1 marks a pooled, unspawned fragment, and OnHit ignores touches while it is
    /// negative.
    /// </summary>
    public int id = -1;
    public int uid = -1;

    void Awake() {
        collider = GetComponent<Collider>();
    }

    void Start() {
        raycastCamera = GameWorld.Instance.mainCamera.GetComponent<RaycastColliderCamera>();
        raycastCamera.RegisterTarget(collider, OnHit, null, 1);
    }

    void OnDestroy() {
        if (raycastCamera) raycastCamera.UnregisterTarget (collider);
    }

    TouchHandledState OnHit(RaycastHit hit, int touchId, TouchState touchState) {
        // Masking keeps only the normal-state bits, so only the start of a touch collects the
        // fragment.
        if ((touchState & TouchState.NormalStateMask) == TouchState.StartTouch && id >= 0) {

            var gameWorld = GameWorld.Instance;
            // A missing GameWorld does not block pickup; only a different game mode does, and then
            // the touch passes through.
            if (gameWorld && gameWorld.CurGameMode != GameWorld.GameMode.kGameModeFarm)
                return TouchHandledState.NonBlocked;

            PlayerInventory.Instance.AddItem (id, 1);
            AnalyticsManager.LogAC("PLAYER_FIND_FARM_CYSTRAL", id.ToString());
            AnalyticsManager.Log ("PLAYER_FIND_FARM_CYSTRAL", id.ToString());

            TutorialMgr.instance.CheckFirstRunTutorial(McDef.TutorialId.ar);

            if (DropItemMgr.instance != null) {
                var farmManager = GameWorld.Instance.farm;
                // The drop lands on the cell of the farm instance with template 905, converted to
                // world space and then raised 1.356 on y.
                var pos = Builder.FarmPathFinder.Coord2Pos (farmManager.FindInstance (905).coord, VectorMapper.ToXZ (farmManager.BlockSize), farmManager.transform);
                pos.y += 1.356f;
                DropItemMgr.instance.CreateDropCystal (transform, new DropItemData3D (id, 1, pos));
                
            }
            // The parent is notified before OnDespawn clears id and uid, so it still sees this
            // fragment's values.
            parent.OnDesapwn (this);
            OnDespawn ();
            return TouchHandledState.Handled;
        }
        return TouchHandledState.NonBlocked;
    }

    public void OnSpawn(Vector3 pos, int itemId, int uid, FarmFragmentDisplay parent) {
        this.id = itemId;
        this.uid = uid;
        this.parent = parent;

        transform.position = pos;
        transform.rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
        Material variant;
        // Without a variant for this item, the material from a previous spawn of this pooled
        // object stays in place.
        if (renderer && variantsDef.TryGetValue(itemId, out variant))
            renderer.sharedMaterial = variant;
    }

    public void OnDespawn() {
        id = -1;
        uid = -1;
        FarmFragmentDisplay.Pool.Return(gameObject);
    }

}
