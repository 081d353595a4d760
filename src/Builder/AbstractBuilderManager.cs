/*
 * A Unity component that manages a grid farm layout. It keeps templates by template id, live
 * instances by instance id, a set of regions that make up the buildable area, and sets of occupied
 * and blocked cells. Awake builds the template table, calls Load, spawns predefined items not yet
 * counted, then adds the regions, draws their grids and computes the boundary. A new item spawned
 * in create mode is selected and dragged; Apply commits and counts it, while Revert or Remove
 * discard it. Overlap checks read region containment, the cell sets and any registered providers,
 * and PutCoordinates and PopCoordinates keep the cell sets current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Builder
{
    public abstract class AbstractBuilderManager : MonoBehaviour
    {
        /// <summary>
        /// Awake passes id to Create as a template id, and skips the entry when createdItems
        /// already holds a count for that template.
        /// </summary>
        [Serializable]
        public struct PredefinedFarmItem
        {
            public int id;
            public int x;
            public int y;
            public int quadrant;
        }

        /// <summary>
        /// Raised with the new selected instance id, or -1 when the selection is cleared.
        /// </summary>
        public ItemChangeEvent OnSelectedItemChanged = new ItemChangeEvent();
        public UnityEvent OnEnableChanged = new UnityEvent();
        public UnityEvent OnStartDragged = new UnityEvent();
        public UnityEvent OnEndDragged = new UnityEvent();
        public UnityEvent OnCanApplyChanged = new UnityEvent();
        public UnityEvent OnAreaExtended = new UnityEvent();
        public UnityEvent OnClickHandled = new UnityEvent();

        /// <summary>
        /// Fetched in Awake under farmItemId. It is used to rent and return objects only when
        /// poolUnused is set; otherwise instances are instantiated and destroyed.
        /// </summary>
        protected ObjectPools.GameObjectPool pool;
        [SerializeField] protected GameObject farmItemBasePrefab;
        [SerializeField] protected RaycastColliderCamera rayCastCamera;
        [SerializeField] protected FarmItemTemplate[] templateList;
        [SerializeField] protected PredefinedFarmItem[] predefinedItems;
        [SerializeField] protected int width;
        [SerializeField] protected int height;
        [SerializeField] protected FarmRegion[] predefinedRegions;
        [SerializeField] protected Transform gridParent;
        [SerializeField] protected GameObject gridPrefab;

        /// <summary>
        /// Holds the last id that NextFreeId handed out. The getter advances it before testing, so
        /// the first id given is 1.
        /// </summary>
        [NonSerialized] protected int nextFreeItemId;
        [NonSerialized] protected bool createMode;
        /// <summary>
        /// Set when a create-mode item is spawned, and cleared only by Remove. While it is true,
        /// SelectItem refuses every change.
        /// </summary>
        [NonSerialized] protected bool purchaseMode;
        [NonSerialized] protected bool canApply;
        /// <summary>
        /// The bounding region of all regions, computed in Awake and replaced through
        /// UpdateBoundaries.
        /// </summary>
        [NonSerialized] protected FarmRegion boundary;


        public Color hightlightedColor;
        public Color overlappedColor;
        public bool poolUnused;

        [NonSerialized] public bool isDraggingScene;
        /// <summary>
        /// The cell where Create(templateId) spawns a new item.
        /// </summary>
        [NonSerialized] public int centerX;
        [NonSerialized] public int centerY;

        public RaycastColliderCamera RayCastCamera => rayCastCamera;
        public int SelectedItemId => selectedItemId;

        /// <summary>
        /// Reads items directly, so a selected id that is missing from the dictionary throws
        /// KeyNotFoundException.
        /// </summary>
        public FarmItemInstance SelectedInstance => selectedItemId >= 0 ? items[selectedItemId] : null;

        public FarmItemInstance PreviousSelectedInstance =>
            previousSelectedItemId >= 0 ? items[previousSelectedItemId] : null;

        public int DraggingItemId => draggingItemId;
        public Vector2 BlockSize => blockSize;
        public Coordinate2D FarmSize => boundary.size;
        public FarmRegion Boundary => boundary;
        public Bounds FarmArea => FarmPathFinder.ToBounds(this, boundary);
        public ICollection<int> TemplateIds => templates.Keys;
        public ICollection<FarmItemInstance> Instances => items.Values;
        public ICollection<FarmRegion> FarmRegions => regions;

        public Transform Grid => gridParent;

        /// <summary>
        /// Uses the overlap state of the dragged item if there is one, and otherwise the selected
        /// item. It is false when nothing is selected.
        /// </summary>
        public bool CanApply => selectedItemId >= 0 ? !items[draggingItemId >= 0 ? draggingItemId : selectedItemId].OverlapState : false;
        public bool CreateMode => createMode;

        protected int serializedVersion = 2;

        [SerializeField] protected Vector2 blockSize = Vector2.one;

        protected readonly Dictionary<int, FarmItemInstance> items = new Dictionary<int, FarmItemInstance>();
        protected readonly Dictionary<int, FarmItemTemplate> templates = new Dictionary<int, FarmItemTemplate>();
        /// <summary>
        /// Counts committed items per template id. Create-mode items are added only on Apply, and
        /// OnRemove subtracts them again.
        /// </summary>
        protected readonly ItemCounter<int> createdItems = new ItemCounter<int>();
        protected readonly HashSet<FarmRegion> regions = new HashSet<FarmRegion>();
        /// <summary>
        /// Extra sources of overlap, consulted by HasOverlapped over a collection of cells.
        /// </summary>
        protected readonly HashSet<IFarmOverlapProvider> overlapProvider = new HashSet<IFarmOverlapProvider>();

        /// <summary>
        /// -1 means no item is being dragged, selected or remembered.
        /// </summary>
        [NonSerialized] protected int draggingItemId = -1;
        [NonSerialized] protected int selectedItemId = -1;
        [NonSerialized] protected int previousSelectedItemId = -1;

        /// <summary>
        /// Advances modulo 65535 and skips ids in use, so ids stay within 0..65534; for example,
        /// 65534 wraps to 0. It throws once 65535 items exist, because with no free id left the
        /// loop would never end.
        /// </summary>
        private int NextFreeId
        {
            get
            {
                if (items.Count >= 65535)
                    throw new IndexOutOfRangeException();
                while (items.ContainsKey(nextFreeItemId = (nextFreeItemId + 1) % 65535) == true)
                {
                }

                return nextFreeItemId;
            }
        }

        protected abstract string farmTemplatePath { get; }

        /// <summary>
        /// Holds every cell covered by a placed item. blockedCoordinates holds only the cells of
        /// templates that are not Passable.
        /// </summary>
        protected readonly HashSet<Coordinate2D> occupiedCoordinates = new HashSet<Coordinate2D>();
        protected readonly HashSet<Coordinate2D> blockedCoordinates = new HashSet<Coordinate2D>();

        public abstract string farmItemId { get; }

        [NonSerialized] protected bool shown = true;

        /// <summary>
        /// Load must run before the predefined loop, so that saved items are already counted and
        /// are not spawned a second time.
        /// </summary>
        protected virtual void Awake()
        {
            pool = ObjectPools.GameObjectPool.GetPool(farmItemId, farmItemBasePrefab);
            if (templateList != null)
            {
                foreach (var template in templateList)
                    templates[template.Id] = template;
            }

            // After this point, templates are looked up only through the dictionary.
            templateList = null;

            Load();
            if (predefinedItems != null)
            {
                foreach (var def in predefinedItems)
                {
                    if (createdItems.Contains(def.id))
                        continue;
                    Create(def.id, def.x, def.y, def.quadrant);
                }
            }

            // The base region (0, 0, width, height) is added every time, and the predefined
            // regions are merged into the same set.
            regions.Add(new FarmRegion(0, 0, width, height));
            if (predefinedRegions != null && predefinedRegions.Length > 0)
                regions.UnionWith(predefinedRegions);
            foreach (var mRegion in regions)
                SpawnGrid(mRegion);
            boundary = FarmRegion.Boundary(regions);
        }

        private void AddTemplate(FarmItemTemplate template)
        {
            // Add throws on a duplicate id, whereas Awake overwrites duplicates from templateList.
            templates.Add(template.Id, template);
        }

        /// <summary>
        /// Adds a region at runtime and draws its grid. The boundary is then set to the region
        /// passed in.
        /// </summary>
        protected void CreateRegion(FarmRegion region)
        {
            regions.Add(region);
            SpawnGrid(region);
            UpdateBoundaries(region);
        }

        /// <summary>
        /// Listeners on OnAreaExtended fire only when the boundary changes, unless forceTrigger is
        /// set.
        /// </summary>
        protected void UpdateBoundaries(FarmRegion newRegion, bool forceTrigger = false)
        {
            if (!forceTrigger && newRegion.Equals(boundary))
                return;
            boundary = newRegion;
            OnAreaExtended?.Invoke();
        }

        /// <summary>
        /// Ignored while a placement, selection or drag is active. Otherwise a new item is spawned
        /// at the center cell in create mode.
        /// </summary>
        public virtual void Create(int templateId)
        {
            if (createMode || selectedItemId >= 0 || draggingItemId >= 0)
                return;
            Create(templateId, -1, centerX, centerY, 0, true);
        }

        /// <summary>
        /// Places an item at once, outside create mode, so it is counted immediately.
        /// </summary>
        public FarmItemInstance Create(int templateId, int x, int y, int quadrant)
        {
            return Create(templateId, -1, x, y, quadrant, false);
        }

        /// <summary>
        /// Returns null for an unknown template. With id &lt; 0 a fresh id is allocated and the
        /// createMode argument applies; a given id, such as one restored by Load, always places
        /// directly. An existing entry with the same id is overwritten in items.
        /// </summary>
        public virtual FarmItemInstance Create(int templateId, int id, int x, int y, int quadrant, bool createMode)
        {
            var template = GetTemplate(templateId);
            if (!template)
                return null;
            var gameObject = poolUnused ? pool.Rent() : Instantiate(farmItemBasePrefab);
            var instance = gameObject.GetComponent<FarmItemInstance>();
            if (id < 0)
            {
                this.createMode = createMode;
                id = NextFreeId;
            }
            else
                this.createMode = false;

            // Init runs before the instance is stored in items.
            instance.Init(this, template, id, x, y, quadrant);
            items[id] = instance;
            if (this.createMode)
            {
                purchaseMode = true;
                // The selection must be set before StartDrag, because StartDrag tests
                // SelectedInstance.Draggable.
                selectedItemId = id;
                OnSelectedItemChanged.Invoke(id);
                StartDrag(id);
            }
            else
                createdItems.Add(templateId, 1);

            return instance;
        }

        protected virtual FarmItemTemplate GetTemplate(int templateId)
        {
            return Helper.GetOrDefault(templates, templateId, null, true);
        }

        public void RegisterOverlapProvider(IFarmOverlapProvider provider) =>
            this.overlapProvider.Add(provider);

        public void UnregisterOverlapProvider(IFarmOverlapProvider provider) =>
            this.overlapProvider.Remove(provider);

        /// <summary>
        /// Refused during a drag or a purchase. Passing -1 clears the selection, while
        /// previousSelectedItemId keeps the last non-negative id.
        /// </summary>
        public virtual bool SelectItem(int instanceId)
        {
            if (draggingItemId >= 0 || purchaseMode)
                return false;
            selectedItemId = instanceId;
            if (instanceId >= 0)
                previousSelectedItemId = instanceId;
            OnSelectedItemChanged.Invoke(instanceId);
            return true;
        }

        public void Rotate(int rotate)
        {
            // Short-circuiting keeps SelectedInstance from being read when nothing is selected.
            // The same guard is used by the other selection actions.
            if (selectedItemId < 0 || !SelectedInstance.Draggable)
                return;
            SelectedInstance.Rotate(rotate);
        }

        public void RotateRelative(int rotate)
        {
            if (selectedItemId < 0 || !SelectedInstance.Draggable)
                return;
            SelectedInstance.RotateRelative(rotate);
        }

        public void Move()
        {
            if (selectedItemId < 0 || !SelectedInstance.Draggable)
                return;
            StartDrag(selectedItemId);
            return;
        }

        /// <summary>
        /// StopDrag runs only when the instance's Apply returns true. A pending new item is counted
        /// under its template id, and Save runs whenever the guard passes.
        /// </summary>
        public virtual void Apply()
        {
            if (selectedItemId < 0 || !SelectedInstance.Draggable)
                return;
            if (SelectedInstance.Apply())
                StopDrag();
            if (createMode)
            {
                createMode = false;
                createdItems.Add(SelectedInstance.Template.Id, 1);
            }

            Save();
        }

        /// <summary>
        /// StopDrag runs first while the selection is still valid, because it reads
        /// SelectedInstance. A placed item is only reverted; a pending new item is also removed and
        /// the selection is cleared.
        /// </summary>
        public void Revert()
        {
            if (selectedItemId < 0 || !SelectedInstance.Draggable)
                return;
            StopDrag();
            var instance = items[selectedItemId];
            instance.Revert();
            if (!createMode)
                return;
            createMode = false;
            instance.Remove();
            SelectItem(-1);
            Save();
        }

        /// <summary>
        /// A pending new item can be removed even if its template is not Removable. The drag is
        /// cleared directly, so OnEndDragged is not raised.
        /// </summary>
        public void Remove()
        {
            if (selectedItemId < 0 || (!SelectedInstance.Removable && !createMode))
                return;
            draggingItemId = -1;
            items[selectedItemId].Remove();
            selectedItemId = -1;
            if (createMode)
                createMode = false;
            purchaseMode = false;
        }

        public void TriggerShowAll(bool shown)
        {
            // Stored before the instances are updated.
            this.shown = shown;
            foreach (var instance in items.Values)
                instance.TriggerShow(shown);
        }

        public static void GetCoordinateArea(FarmItemTemplate obj, Coordinate2D coord, int quadrant, out Coordinate2D pos1,
            out Coordinate2D pos2)
        {
            var area = GetCoordinateArea(obj, coord, quadrant);
            pos1 = area.min;
            pos2 = area.max;
        }

        /// <summary>
        /// Brings any quadrant into 0..3 (for example, -1 gives (-1 % 4 + 4) % 4 = 3), and odd
        /// quadrants swap width and depth. With Width 4, Depth 2, quadrant 1 and coord (10,10),
        /// size is (2,4) and the region starts at (9,8) with size 2x4.
        /// </summary>
        public static FarmRegion GetCoordinateArea(FarmItemTemplate obj, Coordinate2D coord, int quadrant)
        {
            var normalized = (quadrant % 4 + 4) % 4;
            var size = normalized % 2 == 0
                ? new Coordinate2D(obj.Width, obj.Depth)
                : new Coordinate2D(obj.Depth, obj.Width);
            var pos0 = coord - size / 2;
            return new FarmRegion(pos0.x, pos0.y, size.x, size.y);
        }

        public static IEnumerable<Coordinate2D> GetCoordinateGrid(FarmItemTemplate obj, Coordinate2D coord,
            int quadrant)
        {
            var region = GetCoordinateArea(obj, coord, quadrant);
            return Coordinate2D.FillGrids(region);
        }


        /// <summary>
        /// A cell outside every region counts as overlapped. When boundaryCheck is false, each
        /// region's Expand(1) is tested instead. checkAsBypass tests only blocked cells, so cells
        /// of passable items do not count.
        /// </summary>
        public bool HasOverlapped(Coordinate2D coord, bool boundaryCheck = true, bool checkAsBypass = false)
        {
            if (boundaryCheck)
            {
                if (!regions.Any(region => region.Contains(coord)))
                    return true;
            }
            else
            {
                if (!regions.Any(region => region.Expand(1).Contains(coord)))
                    return true;
            }

            if (checkAsBypass)
                return blockedCoordinates.Contains(coord);
            return occupiedCoordinates.Contains(coord);
        }

        /// <summary>
        /// True if any cell of the footprint lies outside all regions, is already occupied, or is
        /// reported by a provider.
        /// </summary>
        public bool HasOverlapped(FarmItemTemplate obj, Coordinate2D coord, int quadrant)
        {
            var region = GetCoordinateArea(obj, coord, quadrant);
            var coords = new HashSet<Coordinate2D>(Coordinate2D.FillGrids(region));
            return !coords.All(c => regions.Any(r => r.Contains(c))) ||
                   occupiedCoordinates.Overlaps(coords) ||
                   HasOverlapped(coords);
        }

        /// <summary>
        /// Returns on the first provider and cell pair that reports an overlap.
        /// </summary>
        protected bool HasOverlapped(ICollection<Coordinate2D> coord)
        {
            foreach (var provider in overlapProvider)
            foreach (var crd in coord)
                if (provider.IsOverlap(crd, this))
                    return true;
            return false;
        }

        /// <summary>
        /// Put and Pop must receive the same template, coord and quadrant, so that the same cells
        /// are added and then removed.
        /// </summary>
        public void PutCoordinates(FarmItemTemplate obj, Coordinate2D coord, int quadrant)
        {
            var coords = new HashSet<Coordinate2D>(GetCoordinateGrid(obj, coord, quadrant));
            occupiedCoordinates.UnionWith(coords);
            if (!obj.Passable)
                blockedCoordinates.UnionWith(coords);
        }

        public void PopCoordinates(FarmItemTemplate obj, Coordinate2D coord, int quadrant)
        {
            var coords = new HashSet<Coordinate2D>(GetCoordinateGrid(obj, coord, quadrant));
            occupiedCoordinates.ExceptWith(coords);
            if (!obj.Passable)
                blockedCoordinates.ExceptWith(coords);
        }

        public IEnumerable<Coordinate2D> OccupiedCoords => occupiedCoordinates;


        /// <summary>
        /// The Draggable test is made on the selected instance, not on instanceId, so the selection
        /// must already point at a draggable item. The call does nothing if a drag is already
        /// active.
        /// </summary>
        public void StartDrag(int instanceId)
        {
            if (draggingItemId != -1 || !SelectedInstance.Draggable)
                return;
            draggingItemId = instanceId;

            OnStartDragged.Invoke();
        }

        public void StopDrag()
        {
            if (draggingItemId == -1 || !SelectedInstance.Draggable)
                return;
            draggingItemId = -1;
            OnEndDragged.Invoke();
        }

        /// <summary>
        /// The drag and selection are cleared before the item leaves the dictionary, because both
        /// read items by id. The count is decreased only outside create mode. Save runs even when
        /// the id is unknown.
        /// </summary>
        public void OnRemove(int id)
        {
            if (draggingItemId == id)
                StopDrag();
            if (selectedItemId == id)
                SelectItem(-1);
            FarmItemInstance instance;
            if (items.TryGetValue(id, out instance))
            {
                if (!createMode)
                    createdItems.Add(instance.Template.Id, -1);
                if (poolUnused)
                    pool.Return(instance.gameObject);
                else
                    Destroy(instance.gameObject);
                items.Remove(id);
            }
            Save();
            
        }

        /// <summary>
        /// Empty hooks for persistence. Load runs in Awake; Save runs after Apply, Revert and
        /// OnRemove.
        /// </summary>
        public virtual void Save()
        {
        }

        protected virtual void Load()
        {
        }

        public void OnDisable()
        {
            // Clearing the selection goes through SelectItem, so it is refused during a drag or a
            // purchase.
            SelectItem(-1);
            OnEnableChanged.Invoke();
        }

        public void OnEnable()
        {
            OnEnableChanged.Invoke();
        }

        public FarmItemInstance GetInstance(int instanceId)
        {
            items.TryGetValue(instanceId, out var instance);
            return instance;
        }

        public FarmItemInstance FindInstance(int templateId)
        {
            // Returns the first match and skips destroyed instances through Unity's bool
            // conversion.
            return items.Values.FirstOrDefault(instance => instance && instance.Template.Id == templateId);
        }

        public FarmItemInstance FindInstance(FarmItemTemplate template)
        {
            return items.Values.FirstOrDefault(instance => instance && instance.Template.Id == template.Id);
        }

        public bool HasItem(int templateId) => createdItems.Contains(templateId);

        /// <summary>
        /// Reads the count of committed items for the template.
        /// </summary>
        public int CountItem(int templateId) => createdItems[templateId];


        /// <summary>
        /// The texture is scaled to repeat once per cell. The grid is placed at the center of the
        /// region's bounds, shifted by half a block. Its scale is the bounds size divided by 10,
        /// plus one on the y axis.
        /// </summary>
        protected void SpawnGrid(FarmRegion region)
        {
            var gridObject = Instantiate(gridPrefab);
            gridObject.SetActive(true);
            var size = region.size;
            var farmRenderer = gridObject.GetComponent<Renderer>();
            farmRenderer.material.mainTextureScale = new Vector2(size.x, size.y);
            var farmTransform = gridObject.transform;
            var farmArea = FarmPathFinder.ToBounds(this, region);
            farmTransform.SetParent(gridParent, false);
            farmTransform.position = farmArea.center + new Vector3(blockSize.x / 2f, 0, blockSize.y / 2f);
            farmTransform.localScale = farmArea.size / 10f + Vector3.up;
        }
    }

    /// <summary>
    /// A UnityEvent that carries an instance id.
    /// </summary>
    public class ItemChangeEvent : UnityEvent<int>
    {
    }
}
