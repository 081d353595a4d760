/*
 * While in use, fires the facility animator's "click" trigger at random intervals between minDelay
 * and maxDelay, and fires timeTriggerName on every user's animator. OnUse starts the loop and
 * OnReset stops it.
 */
using System.Collections;
using UnityEngine;

class TriggerAnimationFacility : FarmFacilityHandler
{
    Coroutine usingCoroutine;
    [SerializeField] string timeTriggerName = "isBuildingBricksFall";
    [SerializeField] float minDelay = 1f;
    [SerializeField] float maxDelay = 5f;

    public override void OnUse(AnimatorController anim)
    {
        base.OnUse(anim);
        usingCoroutine = StartCoroutine(Using());
    }

    public override void OnReset(AnimatorController anim)
    {
        base.OnReset(anim);
        if (usingCoroutine != null)
        {
            StopCoroutine(usingCoroutine);
            usingCoroutine = null;
        }
    }

    IEnumerator Using()
    {
        facilityAnimator.SetTrigger("click");
        StartCoroutine(UsingSubCoroutine());
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(minDelay, maxDelay));
            // Ends the loop if a reset cleared the handle during the wait.
            if (usingCoroutine == null)
                break;
            
            facilityAnimator.SetTrigger("click");
            if(!string.IsNullOrEmpty(timeTriggerName))
                foreach (var donkuAnim in donkuAnims)
                    donkuAnim.SetAnimatorTrigger(timeTriggerName);
            StartCoroutine(UsingSubCoroutine());
        }
    }

    /// <summary>
    /// Hook started with each click; by default it does nothing.
    /// </summary>
    protected virtual IEnumerator UsingSubCoroutine()
    {
        yield break;
    }
}
