/*
 * Bobs this object's local position between originial and target forever, each leg taking duration
 * seconds with sine easing.
 */
using DG.Tweening;
using UnityEngine;

public class GymPointerAnim : MonoBehaviour {

    private Tweener tween;
    [SerializeField] Vector3 target = new Vector3(0, 2, 0);
    [SerializeField] Vector3 originial = new Vector3(0, 3, 0);

    [SerializeField] float duration = 1;

    private void Start() {

        StartMove();
    }

    private void StartMove() {

        GoingDown();
    }

    private void GoingDown() {
        // Each leg's OnComplete starts the opposite leg, which keeps the loop going.
        tween = transform.DOLocalMove(target, duration).SetEase(Ease.InOutSine).OnComplete(GoingUp);
    }

    private void GoingUp() {
        tween = transform.DOLocalMove(originial, duration).SetEase(Ease.InOutSine).OnComplete(GoingDown);
    }

    private void Update () {
	}

    /// <summary>
    /// Kill(false) skips the complete callback, so the next leg is never started and the chain
    /// stops.
    /// </summary>
    private void OnDestroy() {
        if (tween != null) {
            tween.Kill(false);
        }
    }
}
