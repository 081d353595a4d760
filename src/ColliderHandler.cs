/*
 * Tracks which other colliders currently overlap this object's own colliders, and exposes them as
 * a read-only collection. It works in one of two modes. Normally the trigger callbacks add and
 * remove entries. In manual mode a coroutine instead rebuilds the set at the end of every frame
 * with box and sphere overlap queries. In both modes the colliders on this object and its children
 * are kept out of the result, so that set must be refreshed before tracking starts, which OnEnable
 * and the ManualCheck setter both do.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
internal class ColliderHandler : MonoBehaviour, ICollection<Collider>
{
    [SerializeField]
    private bool manualCheck;
    [SerializeField]
    private bool includeInactive;

    /// <summary>
    /// Colliders on this object and its children, as collected by UpdateAttachedColliders. They are
    /// left out of the results, and in manual mode they are the shapes that get queried.
    /// </summary>
    private readonly HashSet<Collider> attachedColliders = new HashSet<Collider>();
    /// <summary>
    /// The result set read by Count, IsTouching, Contains and enumeration.
    /// </summary>
    private readonly HashSet<Collider> touchingColliders = new HashSet<Collider>();

    [NonSerialized] private Coroutine manualCheckCoroutine;

    #region Implementation of ICollection<Collider>

    /// <summary>
    /// Reports read-only, and Add, Remove and Clear throw, because the set is only changed by the
    /// trigger callbacks or the polling coroutine.
    /// </summary>
    bool ICollection<Collider>.IsReadOnly => true;

    bool ICollection<Collider>.Contains(Collider item) => touchingColliders.Contains(item);

    void ICollection<Collider>.CopyTo(Collider[] array, int arrayIndex) => touchingColliders.CopyTo(array, arrayIndex);

    IEnumerator IEnumerable.GetEnumerator() => touchingColliders.GetEnumerator();

    void ICollection<Collider>.Add(Collider item) => throw new NotSupportedException();

    bool ICollection<Collider>.Remove(Collider item) => throw new NotSupportedException();
    
    void ICollection<Collider>.Clear() => throw new NotSupportedException();

    #endregion

    public bool ManualCheck
    {
        get => manualCheck;
        set
        {
            if (manualCheck == value)
                return;
            manualCheck = value;
            
            // Return if is not active or enabled.
            if (!isActiveAndEnabled)
                return;
            
            // Refreshes the attached colliders with the stored includeInactive choice before
            // switching modes. While the object is inactive only the flag is stored, and OnEnable
            // applies it later.
            UpdateAttachedColliders(includeInactive);
            if (manualCheck)
                StartManualCheck();
            else
                StopManualCheck();
        }
    }

    public int Count => touchingColliders.Count;

    public IEnumerator<Collider> GetEnumerator() => touchingColliders.GetEnumerator();

    public bool IsTouching(Collider collider) => touchingColliders.Contains(collider);

    public void UpdateAttachedColliders(bool includeInactive = false)
    {
        // Stores the choice so that later refreshes from OnEnable and the ManualCheck setter reuse
        // it.
        this.includeInactive = includeInactive;
        
        // Cleared first so that colliders removed from the hierarchy since the last call drop out.
        attachedColliders.Clear();

        var colliders = GetComponentsInChildren<Collider>(includeInactive);

        attachedColliders.UnionWith(colliders);
    }

    private void OnEnable()
    {
        UpdateAttachedColliders(includeInactive);
        
        StartManualCheck();
    }

    private void OnDisable()
    {
        StopManualCheck();
    }

    private void OnTriggerEnter(Collider other)
    {
        // In manual mode the polling coroutine owns the set, so trigger events are ignored to keep
        // the two sources from mixing.
        if (manualCheck)
            return;
        
        // Ignore attached colliders.
        if (attachedColliders.Contains(other))
            return;
        
        // Collision enter
        touchingColliders.Add(other);
    }

    private void OnTriggerExit(Collider other)
    {
        if (manualCheck)
            return;
        
        // Collision exit
        touchingColliders.Remove(other);
    }

    private void StartManualCheck()
    {
        if (!manualCheck)
            return;

        // The handle check keeps a second coroutine from starting, and coroutines cannot be
        // started on an inactive object.
        if (manualCheckCoroutine != null || !isActiveAndEnabled)
            return;
        
        manualCheckCoroutine = StartCoroutine(DoManualCheck());
    }

    private void StopManualCheck()
    {
        if (manualCheckCoroutine != null)
            StopCoroutine(manualCheckCoroutine);
        // Cleared so that StartManualCheck can start a new coroutine after the next enable.
        manualCheckCoroutine = null;
    }

    private IEnumerator DoManualCheck()
    {
        var waitForEndOfFrame = new WaitForEndOfFrame();
        // Shared result buffer of 10. Each query stores at most that many hits, so any further
        // overlaps for one shape are not seen that frame.
        Collider[] colliders = new Collider[10];
        int count = 0;
        
        while (true)
        {
            yield return waitForEndOfFrame;

            // The set is rebuilt from scratch each frame, so a collider that stopped overlapping
            // is simply not added again.
            touchingColliders.Clear();

            foreach (var collider in attachedColliders)
            {
                var otherTransform = collider.transform;
                // Only box and sphere colliders are queried; other collider types add nothing.
                if (collider is BoxCollider self1)
                {
                    // Half extents are half the box size, scaled per axis by the world scale. The
                    // local center offset is added directly to the world position.
                    count = Physics.OverlapBoxNonAlloc(self1.center + otherTransform.position,
                        Vector3.Scale(self1.size * 0.5f, otherTransform.lossyScale), colliders, otherTransform.rotation);
                    HandleColliders(ref colliders, count);
                }
                else if (collider is SphereCollider self2)
                {
                    // The radius is multiplied by the length of the world scale vector. At unit
                    // scale that length is about 1.732, so a radius of 0.5 queries about 0.866.
                    count = Physics.OverlapSphereNonAlloc(self2.center + otherTransform.position,
                        self2.radius * otherTransform.lossyScale.magnitude, colliders);
                    HandleColliders(ref colliders, count);
                }
            }

            // The queries also find the handler's own colliders, so they are removed here.
            touchingColliders.ExceptWith(attachedColliders);
        }
    }

    private void HandleColliders(ref Collider[] colliders, int count)
    {
        if (count > colliders.Length)
            Array.Resize(ref colliders, count);
            
        // Caps the copy at the buffer length so only filled entries are read.
        count = Math.Min(count, colliders.Length);
        for (int i = 0; i < count; ++i)
            touchingColliders.Add(colliders[i]);
    }
}
