/*
 * Animates a button's main image on touch and forwards each touch to touchEventDelegate. A press
 * pops the image to 1.1 scale, and a release collapses it to zero and springs it back to 1, both
 * with elastic one-second tweens. Presses are sent as Began, releases as Ended and holds as
 * Stationary. currentState is set when a tween starts and cleared when it completes, which blocks
 * new presses in between. close and show tween the whole button's scale rather than the image.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class McButton : FENSALIXButtonBase
{
    public enum ButtonTouchAniType
    {
        SpriteSwap,
        Scale,
        Color,
        Custom
    }

    public delegate void OnButtonTouchEvent(FENSALIXButtonBase b, Vector2 pos, TouchPhase t);

    public OnButtonTouchEvent touchEventDelegate = null;

    enum AnimatingState
    {
        unknown,
        animatingStart,
        animatingRunning,
        animatingEnd,
    }

    /// <summary>
    /// While a scale tween runs, new presses are ignored. The state returns to unknown only when
    /// the tween completes.
    /// </summary>
    AnimatingState currentState = AnimatingState.unknown;

    public override void onTouchDown(Vector2 pos)
    {
        // The return comes before the delegate call, so a press during an animation is neither
        // animated nor reported.
        if (currentState != AnimatingState.unknown) {
            return;
        }
       ((RectTransform)imgMain.transform).DOScale(new Vector3(1.1f, 1.1f, 1), 1f).SetEase(Ease.OutElastic).OnStart(() =>
            {
                currentState = AnimatingState.animatingStart;
            }
        ).OnComplete(() =>
        {
            currentState = AnimatingState.unknown;
        });
        if (touchEventDelegate != null)
        {
            touchEventDelegate(this, pos, TouchPhase.Began);
        }
    }

    public override void onTouchUp(Vector2 pos)
    {
        // A release is always handled. Any running tween is killed first so two scale tweens never
        // drive the same transform, and the new tween's callbacks then manage currentState.
        if (currentState != AnimatingState.unknown) {
            imgMain.transform.DOKill();
        }        
        ((RectTransform)imgMain.transform).localScale = new Vector3(0f,0f,0f);
        ((RectTransform)imgMain.transform).DOScale(new Vector3(1f, 1f, 1), 1f).SetEase(Ease.OutElastic).OnStart(() =>
        {
            currentState = AnimatingState.animatingStart;
        }
        ).OnComplete(() =>
        {
            currentState = AnimatingState.unknown;
        });
        if (touchEventDelegate != null)
        {
            touchEventDelegate(this, pos, TouchPhase.Ended);
        }        
    }

    public override void onTouchHold()
    {
        if (touchEventDelegate != null)
        {
            // A hold has no position, so zero is passed and converted implicitly to Vector2.
            touchEventDelegate(this, Vector3.zero, TouchPhase.Stationary);
        }
    }

    public void close()
    {
       rectTransform.DOScale(new Vector3(0f,0f,0f), 1f).SetEase(Ease.OutElastic);
    }

    public void show()
    {
        rectTransform.DOScale(new Vector3(1f,1f,1f), 1f).SetEase(Ease.OutElastic);
    }


}
