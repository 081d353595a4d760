/*
 * A dropped item that, once shown, parents itself to the main camera and flies to its target
 * position over one second. On the way it scales to one and plays the "pick" sound. On arrival it
 * turns on the end particle, and three seconds later it destroys itself and invokes the end
 * callback. Reset returns it to a hidden, empty state for reuse.
 */
using UnityEngine;
using DG.Tweening;


public class GetFragmentItem : DroppedItem
{
    [SerializeField]
    private ParticleSystem endParticle;

    /// <summary>
    /// Never assigned or read in this class.
    /// </summary>
    Tweener scaleTween = null;

    // Use this for initialization
    void Start()
    {
        // The end particle starts hidden and is shown only when the flight ends.
        if (endParticle)
        {
            endParticle.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the object and clears data, callback and tweens, so SetData and a PRE_SHOW state must
    /// come before the next Show.
    /// </summary>
    public override void Reset()
    {
        gameObject.SetActive(false);
        if (endParticle)
        {
            endParticle.gameObject.SetActive(false);
        }

        data = null;
        EndCallback = null;
        state = DropItemMgr.DroppedItemState.HIDE;
        KillAllTween();
    }

    /// <summary>
    /// Only stores the data and callback; the state is not changed here.
    /// </summary>
    public override void SetData(DropItemData d, OnDroppedItemEnd callback)
    {
        data = d;
        EndCallback = callback;
    }

    public override void Show(Vector3 relateAnimPos, Vector3 worldPos)
    {
        // Calls are ignored unless the state is PRE_SHOW, so a second Show does not restart the
        // flight.
        if (state != DropItemMgr.DroppedItemState.PRE_SHOW) return;

        // After reparenting, localPosition is in camera space, which is the space ToInventory
        // tweens in.
        this.transform.SetParent(Camera.main.transform);
        gameObject.SetActive(true);
        state = DropItemMgr.DroppedItemState.STAYING;
        // note don not want to use the picked item's animation pos.
        // should use the camera's top center one
        ToInventory();
    }

    public override void ToInventory()
    {
        Vector3 start = transform.localPosition;
        // Arc height is one tenth of the straight distance, for example a distance of 5 gives a
        // height factor of 0.5 times the curve value.
        float distY = Vector3.Distance(start, GetData<DropItemData3D>().targetPos) / 10f;

        // Interpolates linearly from start to the target. The setter adds tweenCurve at the
        // current progress, times distY, to y, which gives the arc. The setter reads inveTween,
        // which this statement assigns before the tween's first update.
        inveTween = DOTween.To(() => start
                               , (v3) =>
                               {
                                   this.transform.localPosition = new Vector3(v3.x
                                                                   , v3.y + tweenCurve.Evaluate(inveTween.ElapsedPercentage()) * distY
                                                                   , v3.z);
                               }, GetData<DropItemData3D>().targetPos, 1f)
                               .SetEase(Ease.Linear)
                               .OnComplete(() =>

                                    {
                                        if (endParticle)
                                        {
                                            endParticle.gameObject.SetActive(true);
                                        }

                                        inveTween = null;
                                        KillThis();
                                    });

        // This scale tween runs alongside the flight and is not stored in any field.
        transform.DOScale(Vector3.one, 1f).SetEase(Ease.Linear);

        McAppController.instance.SEManager.PlaySE("pick");
    }

    void KillThis()
    {
        // The 3-second delay leaves the end particle time to play. Unity defers Destroy to the end
        // of the frame, so EndCallback still receives a live object.
        DOVirtual.DelayedCall(3f, () =>
        {
            Destroy(gameObject);
            EndCallback(this);
        });

    }

    // Update is called once per frame
    void Update()
    {

    }
}
