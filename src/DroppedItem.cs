/*
 * Defines the shared base for a dropped item that a manager shows and then sends to the inventory.
 * Data and an end callback arrive through SetData. Show starts the item's appearance, and
 * ToInventory moves it to its target. Reset returns it to the hidden state. Subclasses and the
 * manager read and write the state field, and subclasses use it to decide whether Show or
 * ToInventory should act. The two tweens are kept in fields so that KillAllTween can stop them
 * together.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;

public abstract class DroppedItem:MonoBehaviour
{
    private DropItemData _data;
    private DropItemMgr.DroppedItemState _state;
    private DropItemMgr _mgr;
    protected IDropItemMgr _displayUI;
    public AnimationCurve tweenCurve;

    public Tweener dropTween;
    public Tweener inveTween;
    private OnDroppedItemEnd _endCallback;

    public IDropItemMgr DisplayUI {
        get {
            return _displayUI;
        }
    }

    public DropItemMgr mgr {
        get {
            return _mgr;
        }
        set {
            _mgr = value;
        }
    }

    public DropItemMgr.DroppedItemState state {
        get {
            return _state;
        }
        set {
            _state = value;
        }
    }

    public DropItemData data {
        set { 
            _data = value;
        }
    }

    public OnDroppedItemEnd EndCallback
    {
        get { return _endCallback; }
        set { _endCallback = value; }
    }

    /// <summary>
    /// Returns the stored data only when it is of type T, and null otherwise, so asking for the
    /// wrong subclass yields null rather than an exception.
    /// </summary>
    public T GetData<T>() where T : DropItemData
    {
        if (_data is T)
        {
            return _data as T;
        }
        else
        {
            return null;
        }
    }
    

    public abstract void Reset ();

    public abstract void SetData(DropItemData d,OnDroppedItemEnd callback);

    public abstract void Show(Vector3 relateAnimPos, Vector3 worldPos);   
    public abstract void ToInventory();

    /// <summary>
    /// Each stored tween is killed without running its OnComplete, and its field is cleared. DOKill
    /// then stops any other tweens still targeting the transform.
    /// </summary>
    public void KillAllTween()
    {
        if (dropTween != null)
        {
            dropTween.Kill();
            dropTween = null;
        }

        if (inveTween != null)
        {
            inveTween.Kill();
            inveTween = null;
        }

        transform.DOKill();
    }

    void OnDestroy()
    {
        KillAllTween();
    }

}
