/*
 * Shows a title-only banner HUD that fades in over one second, stays five seconds, then fades out
 * over one second and calls hideCallBack.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

class AchivementHUD : HUD {

    private Text txtTitle;
    private Text txtDesc;

    public override void Awake() {

        txtTitle = GetComp<Text>("Bg/Text");
        base.Awake();
    }

    public override void setContent(string title, string desc) {
        txtTitle.text = title;
    }

    public override void updateHUD() {

    }

    public override void show() {
        
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1.0f, 1).OnComplete(() => {
            // The true argument makes the delay ignore Time.timeScale, so a zero time scale does
            // not hold the banner open.
            DOVirtual.DelayedCall(5.0f, () => {
                dismiss();
            }, true); // 5초후 자동으로 종료되게.
        });
    }

    public override void dismiss() {
        canvasGroup.DOFade(0.0f, 1).OnComplete(() => {
            hideCallBack();
        });
    }
}
