/*
 * Shows four pet need bars (hungry, energy, cleaness, happiness) as image heights and hides them
 * again after a few seconds. Callers store values with setValue and then call show. show draws
 * them through updateValue only when coming from hidden, and updateValue schedules dismiss five
 * seconds later. dismiss cancels that scheduled call and sets the state back to hidden.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class DonkuStatusLayer : DonkuSubLayer {
    /// <summary>
    /// Height of a full bar in UI units. Values are multiplied by it, so 1 fills the bar, 0.4 gives
    /// 50 and 0 leaves it empty.
    /// </summary>
    private const float maxHeight = 125;

    private DonkuUIDef.ShowingState curShowingState;

    private Image imgHungry;
    private Image imgEnergy;
    private Image imgCleaness;
    private Image imgHappiness;

    private float _hungry;
    private float _energy;
    private float _cleaness;
    private float _happiness;

    private Tween tweener;

    private void Awake() {
        this.imgHungry = this.GetComp<Image>("Container/Hungry");
        this.imgEnergy = this.GetComp<Image>("Container/Energy");
        this.imgCleaness = this.GetComp<Image>("Container/Cleaness");
        this.imgHappiness = this.GetComp<Image>("Container/Happiness");
    }

    public override void onSceneLoaded(Dictionary<string, object> data) {

    }

    // Use this for initialization
    void Start() {

    }

    /// <summary>
    /// Only stores the values; the bars do not change until updateValue runs.
    /// </summary>
    public void setValue(float hungry, float energy, float cleaness, float happiness) {
        this._hungry = hungry;
        this._energy = energy;
        this._cleaness = cleaness;
        this._happiness = happiness;
    }

    public void updateValue() {
        // Heights are set to zero first so every update grows the bars from the bottom over 0.3 s
        // instead of tweening from their old height.
        this.imgHungry.rectTransform.sizeDelta = new Vector2(this.imgHungry.rectTransform.rect.size.x, 0);
        this.imgEnergy.rectTransform.sizeDelta = new Vector2(this.imgHungry.rectTransform.rect.size.x, 0);
        this.imgCleaness.rectTransform.sizeDelta = new Vector2(this.imgHungry.rectTransform.rect.size.x, 0);
        this.imgHappiness.rectTransform.sizeDelta = new Vector2(this.imgHungry.rectTransform.rect.size.x, 0);
        this.imgHungry.rectTransform.DOSizeDelta(new Vector2(this.imgHungry.rectTransform.rect.size.x, maxHeight * this._hungry), 0.3f, false);
        this.imgEnergy.rectTransform.DOSizeDelta(new Vector2(this.imgEnergy.rectTransform.rect.size.x, maxHeight * this._energy), 0.3f, false);
        this.imgCleaness.rectTransform.DOSizeDelta(new Vector2(this.imgCleaness.rectTransform.rect.size.x, maxHeight * this._cleaness), 0.3f, false);
        this.imgHappiness.rectTransform.DOSizeDelta(new Vector2(this.imgHappiness.rectTransform.rect.size.x, maxHeight * this._happiness), 0.3f, false);
        // Kept so dismiss can cancel the auto-close; the true argument counts the five seconds in
        // real time, whatever Time.timeScale is.
        this.tweener = DOVirtual.DelayedCall(5, () => { this.dismiss(); }, true);
    }

    public override void show() {
        // When the state is already show or showing, the bars are not redrawn; only the state is
        // set.
        if (this.curShowingState == DonkuUIDef.ShowingState.hidden) {
            this.gameObject.SetActive(true);
            this.updateValue();
        }
        this.curShowingState = DonkuUIDef.ShowingState.show;
    }

    public override void dismiss() {
        if (this.tweener != null) {
            this.tweener.Kill();
            this.tweener = null;
        }
        // The object is deactivated only if it was visible or appearing, but the state becomes
        // hidden in every case, so the next show redraws.
        if (this.curShowingState == DonkuUIDef.ShowingState.show || this.curShowingState == DonkuUIDef.ShowingState.showing) {
            this.gameObject.SetActive(false);
        }
        this.curShowingState = DonkuUIDef.ShowingState.hidden;
    }

    /// <summary>
    /// Setting this changes the state without activating or deactivating the object, so it also
    /// decides whether the next show redraws.
    /// </summary>
    public DonkuUIDef.ShowingState CurShowingState
    {
        get
        {
            return this.curShowingState;
        }
        set
        {
            this.curShowingState = value;
        }
    }

    void Update() {

    }




}
