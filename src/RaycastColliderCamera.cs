/*
 * Routes each touch ray from the base camera into registered 3D and 2D colliders and their
 * callbacks. HandleTouch resets TouchHandled, raycasts the 3D world and then the 2D world, and
 * calls the hit callback of each registered collider it hits until one returns something other
 * than NonBlocked. With EnablePriority on, matching hits are first queued and then walked in
 * priority order. A StartTouch that reaches a collider with a drag callback arms that callback for
 * the touch id, and InvokeDragCallback then feeds it every later event of that touch until it
 * ends. The same targets are also exposed as an ICollection of components.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RaycastColliderCamera : RaycastCamera, ICollection<Component>
{
    /// <summary>
    /// Pairs a 3D hit callback with its priority and, during a touch, the hit that triggered it;
    /// CompareTo puts higher priority first and, on a tie, the nearer hit first.
    /// </summary>
    private struct PrioritizedHitHandler : IComparable<PrioritizedHitHandler>
    {
        public HitCallbackHandler callback;
        public int priority;
        public RaycastHit hit;

        public PrioritizedHitHandler(
            HitCallbackHandler callback)
        {
            this.callback = callback;
            priority = 0;
            // The hit starts empty and the stored entry never gets one; HandleTouch fills in a
            // copy of this struct for each raycast.
            hit = default(RaycastHit);
        }

        public PrioritizedHitHandler(
            HitCallbackHandler callback,
            int priority)
        {
            this.callback = callback;
            this.priority = priority;
            hit = default(RaycastHit);
        }

        public int CompareTo(PrioritizedHitHandler other)
        {
            // Negated so that larger priorities sort earlier: priorities 5 and 1 give -(1) = -1,
            // which places the 5 ahead.
            int result = -priority.CompareTo(other.priority);

            if (result == 0)
                result = hit.distance.CompareTo(other.hit.distance);

            return result;
        }
    }

    /// <summary>
    /// Same as PrioritizedHitHandler, but for Physics2D hits and 2D hit callbacks.
    /// </summary>
    private struct PrioritizedHitHandler2D : IComparable<PrioritizedHitHandler2D>
    {
        public HitCallbackHandler2D callback;
        public int priority;
        public RaycastHit2D hit;

        public PrioritizedHitHandler2D(
            HitCallbackHandler2D callback)
        {
            this.callback = callback;
            priority = 0;
            hit = default(RaycastHit2D);
        }

        public PrioritizedHitHandler2D(
            HitCallbackHandler2D callback,
            int priority)
        {
            this.callback = callback;
            this.priority = priority;
            hit = default(RaycastHit2D);
        }

        public int CompareTo(PrioritizedHitHandler2D other)
        {
            int result = -priority.CompareTo(other.priority);

            if (result == 0)
                result = hit.distance.CompareTo(other.hit.distance);

            return result;
        }
    }

    /// <summary>
    /// Registered 3D colliders; each entry holds only the hit callback and the priority.
    /// </summary>
    private readonly Dictionary<Collider, PrioritizedHitHandler>
            hitColliders = new Dictionary<Collider, PrioritizedHitHandler>();
    /// <summary>
    /// When true, hits are collected and ordered before any callback runs; when false, callbacks
    /// run in the order the raycast reports the hits.
    /// </summary>
    [SerializeField]
    private bool enablePriority;

    private readonly Dictionary<Collider2D, PrioritizedHitHandler2D>
            hitColliders2d = new Dictionary<Collider2D, PrioritizedHitHandler2D>();

    /// <summary>
    /// Drag callbacks keyed by collider; only colliders registered with a non-null drag callback
    /// appear here.
    /// </summary>
    private readonly Dictionary<Component, DragCallbackHandler>
            dragCallbacks = new Dictionary<Component, DragCallbackHandler>();
    /// <summary>
    /// Drag callbacks armed per touch id at StartTouch, and cleared when that touch reports
    /// EndTouch or NotTouching.
    /// </summary>
    private readonly Dictionary<int, HashSet<DragCallbackHandler>>
            activeDragCallbacks = new Dictionary<int, HashSet<DragCallbackHandler>>();

    /// <summary>
    /// First result other than NonBlocked from the latest HandleTouch; the 2D pass can overwrite a
    /// value set by the 3D pass.
    /// </summary>
    private TouchHandledState touchHandled;

    /// <summary>
    /// Reused raycast buffer, created lazily by Hits; hitsCount is how many slots the last raycast
    /// filled.
    /// </summary>
    private RaycastHit[] hits;
    private int hitsCount;
    /// <summary>
    /// Ordered work list for priority mode, cleared at the start of each 3D pass.
    /// </summary>
    private readonly List<PrioritizedHitHandler> queuedHandlers =
            new List<PrioritizedHitHandler>();

    private RaycastHit2D[] hits2d;
    private int hits2dCount;
    private readonly List<PrioritizedHitHandler2D> queuedHandlers2d =
            new List<PrioritizedHitHandler2D>();

    #region Interfaces implementation
    #region ICollection
    /// <summary>
    /// Registers a collider with no callbacks and priority 0. A component that is neither a
    /// Collider nor a Collider2D is ignored, and Unity's bool conversion also skips destroyed
    /// colliders.
    /// </summary>
    void ICollection<Component>.Add(Component item)
    {
        var collider = item as Collider;
        if (collider)
        {
            RegisterTarget(collider, null, null);
            return;
        }
        var collider2d = item as Collider2D;
        if (collider2d)
        {
            RegisterTarget(collider2d, null, null);
            return;
        }
    }

    /// <summary>
    /// Writes the same deduplicated set the enumerator yields, starting at arrayIndex.
    /// </summary>
    void ICollection<Component>.CopyTo(Component[] array, int arrayIndex)
    {
        foreach (Component component in this)
            array[arrayIndex++] = component;
    }

    bool ICollection<Component>.Remove(Component item)
    {
        // The drag callback is dropped for any component, but the return value reports only
        // whether a hit registration was removed.
        dragCallbacks.Remove(item);

        var collider = item as Collider;
        if (collider)
        {
            return hitColliders.Remove(collider);
        }
        var collider2d = item as Collider2D;
        if (collider2d)
        {
            return hitColliders2d.Remove(collider2d);
        }

        return false;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    bool ICollection<Component>.IsReadOnly
    {
        get { return false; }
    }
    #endregion
    #endregion

    #region Properties
    public bool EnablePriority
    {
        get { return enablePriority; }
        set { enablePriority = value; }
    }

    /// <summary>
    /// Valid only right after handling touches
    /// </summary>
    public TouchHandledState TouchHandled
    {
        get { return touchHandled; }
    }
    #endregion

    /// <summary>
    /// Default hit callback used when none is given, so every stored handler can be called without
    /// a null check; returning NonBlocked lets the touch go on to colliders behind it.
    /// </summary>
    private static TouchHandledState EmptyHitCallbackHandler(
            RaycastHit hit, int touchId, TouchState touchState)
    {
        return TouchHandledState.NonBlocked;
    }

    private static TouchHandledState EmptyHitCallbackHandler(
            RaycastHit2D hit, int touchId, TouchState touchState)
    {
        return TouchHandledState.NonBlocked;
    }

    #region Target registration
    /// <summary>
    /// Finds or adds the RaycastColliderCamera on the camera's GameObject and registers the
    /// collider there with priority 0.
    /// </summary>
    public static void RegisterTarget(
            Camera camera,
            Collider collider,
            HitCallbackHandler hitCallback = null,
            DragCallbackHandler dragCallback = null)
    {
        var raycastCamera = camera.gameObject.GetOrAddComponent<RaycastColliderCamera>();
        if (raycastCamera != null)
            raycastCamera.RegisterTarget(collider, hitCallback, dragCallback, 0);
    }

    public static void RegisterTarget(
            Camera camera,
            Collider2D collider,
            HitCallbackHandler2D hitCallback = null,
            DragCallbackHandler dragCallback = null)
    {
        var raycastCamera = camera.gameObject.GetOrAddComponent<RaycastColliderCamera>();
        if (raycastCamera != null)
            raycastCamera.RegisterTarget(collider, hitCallback, dragCallback, 0);
    }

    /// <summary>
    /// Registering the same collider again replaces its hit callback and priority, but keeps any
    /// earlier drag callback when dragCallback is null. A null collider throws.
    /// </summary>
    public void RegisterTarget(
            Collider collider,
            HitCallbackHandler hitCallback = null,
            DragCallbackHandler dragCallback = null,
            int priority = 0)
    {
        if (collider == null)
            throw new ArgumentNullException("collider");

        if (hitCallback == null)
            hitCallback = EmptyHitCallbackHandler;

        // The indexer is used rather than Add, so a second registration overwrites the entry
        // instead of throwing.
        hitColliders[collider] = new PrioritizedHitHandler(hitCallback, priority);

        if (dragCallback != null)
            dragCallbacks[collider] = dragCallback;
    }

    public void RegisterTarget(
            Collider2D collider,
            HitCallbackHandler2D hitCallback = null,
            DragCallbackHandler dragCallback = null,
            int priority = 0)
    {
        if (collider == null)
            throw new ArgumentNullException("collider");

        if (hitCallback == null)
            hitCallback = EmptyHitCallbackHandler;

        hitColliders2d[collider] = new PrioritizedHitHandler2D(hitCallback, priority);

        if (dragCallback != null)
            dragCallbacks[collider] = dragCallback;
    }

    /// <summary>
    /// Removing an unknown collider does nothing. Drag callbacks already armed for a touch in
    /// progress keep firing until that touch ends.
    /// </summary>
    public void UnregisterTarget(Collider collider)
    {
        if (collider == null)
            throw new ArgumentNullException("collider");

        hitColliders.Remove(collider);
        dragCallbacks.Remove(collider);
    }

    public void UnregisterTarget(Collider2D collider)
    {
        if (collider == null)
            throw new ArgumentNullException("collider");

        hitColliders2d.Remove(collider);
        dragCallbacks.Remove(collider);
    }

    public void Clear()
    {
        hitColliders.Clear();
        hitColliders2d.Clear();
        dragCallbacks.Clear();
    }

    /// <summary>
    /// A collider is looked up only in its own hit table; any other component falls back to the
    /// drag table.
    /// </summary>
    public bool Contains(Component item)
    {
        var collider = item as Collider;
        if (collider)
        {
            return hitColliders.ContainsKey(collider);
        }
        var collider2d = item as Collider2D;
        if (collider2d)
        {
            return hitColliders2d.ContainsKey(collider2d);
        }

        return dragCallbacks.ContainsKey(item);
    }

    /// <summary>
    /// A registered collider can sit in both the drag table and a hit table, so a set merges them
    /// and yields each one once. The set is built fresh, so changing targets while enumerating does
    /// not disturb it.
    /// </summary>
    public IEnumerator<Component> GetEnumerator()
    {
        var hashSet = new HashSet<Component>(dragCallbacks.Keys);
        hashSet.UnionWith(hitColliders.Keys.Cast<Component>());
        hashSet.UnionWith(hitColliders2d.Keys.Cast<Component>());

        return hashSet.GetEnumerator();
    }

    public void ClearTargets()
    {
        hitColliders.Clear();
        hitColliders2d.Clear();
        dragCallbacks.Clear();
    }

    /// <summary>
    /// Counts hit registrations only; every drag entry comes with a hit entry from RegisterTarget,
    /// so this matches the number of enumerated items.
    /// </summary>
    public int Count
    {
        get { return hitColliders.Count + hitColliders2d.Count; }
    }
    #endregion

    /// <summary>
    /// Runs after the base camera handling in a fixed order: 3D hits, then 2D hits, then drag
    /// callbacks. Because drag runs last, a drag callback armed by this StartTouch also receives
    /// the StartTouch itself.
    /// </summary>
    protected override void HandleTouch(
            Vector3 screenPoint,
            Ray castedRay,
            int touchId,
            TouchState state)
    {
        base.HandleTouch(screenPoint, castedRay, touchId, state);

        // Reset on every event so that TouchHandled reflects only this event.
        touchHandled = TouchHandledState.NonBlocked;

        HandleTouch(castedRay, touchId, state);
        HandleTouch2D(castedRay, touchId, state);
        InvokeDragCallback(screenPoint, castedRay, touchId, state);
    }

    #region Touch handling
    #region 3D
    private RaycastHit[] Hits
    {
        get
        {
            // Allocates ten slots the first time; Physics.RaycastNonAlloc fills at most the
            // array's length, so any hits beyond that are not reported.
            if (hits == null)
                hits = new RaycastHit[10];
            else if (hits.Length < hitsCount)
                Array.Resize(ref hits, hitsCount);

            return hits;
        }
    }

    private void HandleTouch(Ray ray, int touchId, TouchState state)
    {
        // Skips the physics query entirely when there are no 3D targets.
        if (hitColliders.Count <= 0)
            return;

        hitsCount = Physics.RaycastNonAlloc(ray, Hits);

        if (enablePriority)
            queuedHandlers.Clear();
        // Math.Min keeps the loop inside the buffer even if the count and the length disagree.
        for (int i = 0, n = Math.Min(hitsCount, Hits.Length); i < n; ++i)
        {
            RaycastHit hitInfo = Hits[i];
            PrioritizedHitHandler handler;
            // Hits on unregistered colliders are skipped and do not block the hits behind them.
            // TryGetValue returns a copy of the struct, so setting hit leaves the stored entry
            // unchanged.
            if (hitColliders.TryGetValue(hitInfo.collider, out handler))
            {
                handler.hit = hitInfo;

                if (enablePriority)
                    queuedHandlers.InsertInOrdered(handler);
                else
                {
                    // In unsorted mode the callback runs at once, and the loop stops at the first
                    // blocking result; later hits get no callback and arm no drag callback.
                    TouchHandledState handled = HandleTouch(handler, touchId, state);
                    if (handled != TouchHandledState.NonBlocked)
                    {
                        touchHandled = handled;
                        break;
                    }
                }
            }
        }
        if (!enablePriority)
            return;

        // In priority mode the ordered queue is walked, stopping at the first result other than
        // NonBlocked. Example: a far collider at priority 2 is called before a near one at
        // priority 0.
        foreach (PrioritizedHitHandler handler in queuedHandlers)
        {
            TouchHandledState handled = HandleTouch(handler, touchId, state);
            if (handled != TouchHandledState.NonBlocked)
            {
                touchHandled = handled;
                break;
            }
        }
    }

    private TouchHandledState HandleTouch(
            PrioritizedHitHandler handler,
            int touchId,
            TouchState state)
    {
        // Drag callbacks are armed only for colliders whose hit callback actually runs on
        // StartTouch, and they are armed before that callback runs.
        if (state == TouchState.StartTouch)
            RegisterDragCallback(touchId, handler.hit.collider);

        return handler.callback(handler.hit, touchId, state);
    }
    #endregion

    #region 2D
    /// <summary>
    /// 2D counterpart of Hits, also starting with ten slots.
    /// </summary>
    private RaycastHit2D[] Hits2d
    {
        get
        {
            if (hits2d == null)
                hits2d = new RaycastHit2D[10];
            else if (hits2d.Length < hitsCount)
                Array.Resize(ref hits2d, hitsCount);

            return hits2d;
        }
    }

    /// <summary>
    /// Same flow as the 3D HandleTouch, applied to the 2D registrations; it runs even when the 3D
    /// pass was blocked.
    /// </summary>
    private void HandleTouch2D(Ray ray, int touchId, TouchState state)
    {
        if (hitColliders2d.Count <= 0)
            return;

        // The 3D ray's origin and direction are passed as Vector2, so only their x and y take part
        // in the 2D query.
        hits2dCount = Physics2D.RaycastNonAlloc(
                ray.origin, ray.direction, Hits2d);

        if (enablePriority)
            queuedHandlers2d.Clear();
        for (int i = 0, n = Math.Min(hits2dCount, Hits2d.Length); i < n; ++i)
        {
            RaycastHit2D hitInfo = Hits2d[i];
            PrioritizedHitHandler2D handler;
            if (hitColliders2d.TryGetValue(hitInfo.collider, out handler))
            {
                handler.hit = hitInfo;

                if (enablePriority)
                    queuedHandlers2d.InsertInOrdered(handler);
                else
                {
                    TouchHandledState handled = HandleTouch2D(handler, touchId, state);
                    if (handled != TouchHandledState.NonBlocked)
                    {
                        touchHandled = handled;
                        break;
                    }
                }
            }
        }
        if (!enablePriority)
            return;

        foreach (PrioritizedHitHandler2D handler in queuedHandlers2d)
        {
            TouchHandledState handled = HandleTouch2D(handler, touchId, state);
            if (handled != TouchHandledState.NonBlocked)
            {
                touchHandled = handled;
                break;
            }
        }
    }

    private TouchHandledState HandleTouch2D(
            PrioritizedHitHandler2D handler,
            int touchId,
            TouchState state)
    {
        if (state == TouchState.StartTouch)
            RegisterDragCallback(touchId, handler.hit.collider);

        return handler.callback(handler.hit, touchId, state);
    }
    #endregion

    #region Drag
    /// <summary>
    /// Takes a Component so both collider kinds share the drag table; a collider without a drag
    /// callback arms nothing. Because the handlers are kept in a set, the same callback hit through
    /// two colliders is armed once.
    /// </summary>
    private void RegisterDragCallback(int touchId, Component collider)
    {
        DragCallbackHandler callback;
        if (dragCallbacks.TryGetValue(collider, out callback))
        {
            HashSet<DragCallbackHandler> handlers =
                    activeDragCallbacks.GetOrConstruct(touchId, true);
            handlers.Add(callback);
        }
    }

    /// <summary>
    /// Fires every armed callback for this touch, then drops the touch's set once it reports
    /// EndTouch or NotTouching, so the final event is still delivered.
    /// </summary>
    private void InvokeDragCallback(
            Vector3 screenPoint,
            Ray ray,
            int touchId,
            TouchState touchState)
    {
        HashSet<DragCallbackHandler> callbacks;
        if (!activeDragCallbacks.TryGetValue(touchId, out callbacks))
            return;

        foreach (DragCallbackHandler handler in callbacks)
            handler(screenPoint, ray, touchId, touchState);

        if (touchState == TouchState.EndTouch ||
            touchState == TouchState.NotTouching)
        {
            callbacks.Clear();
            activeDragCallbacks.Remove(touchId);
        }
    }
    #endregion
    #endregion
}
