/*
 * Holds the Inspector-assigned transforms where each particle effect on the model is anchored, and
 * exposes them through read-only properties. AnimatorController.initParticle passes them to
 * TorbenoEffectEmitter.InitParticle. ExecuteInEditMode makes its lifecycle methods run in the
 * editor as well, though Awake and OnEnable are empty.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TorbenoEffectLocator : FENSALIXBaseObject
{
    /// <summary>
    /// A field left unassigned reads as null, and InitParticle then skips the effect that uses it.
    /// </summary>
    [SerializeField]
    private Transform locAert;
    [SerializeField]
    private Transform locSweat;
    [SerializeField]
    private Transform locSleep;
    [SerializeField]
    private Transform locSleepBuble;
    [SerializeField]
    private Transform locAngry;
    [SerializeField]
    private Transform locTear;
    [SerializeField]
    private Transform locEat;
    [SerializeField]
    private Transform locLaugh;
    [SerializeField]
    private Transform locBathFinish;
    [SerializeField]
    private Transform locFly;
    [SerializeField]
    private Transform locHeal;
    [SerializeField]
    private Transform locHeart;

    private void Awake()
    {
    }

    #region Properties
    public Transform LocAert
    {
        get { return locAert; }
    }

    public Transform LocSweat
    {
        get { return locSweat; }
    }

    public Transform LocSleep
    {
        get { return locSleep; }
    }

    public Transform LocSleepBuble
    {
        get { return locSleepBuble; }
    }

    public Transform LocAngry
    {
        get { return locAngry; }
    }

    public Transform LocTear
    {
        get { return locTear; }
    }

    public Transform LocEat
    {
        get { return locEat; }
    }

    public Transform LocLaugh
    {
        get { return locLaugh; }
    }

    public Transform LocBathFinish
    {
        get { return locBathFinish; }
    }

    public Transform LocFly
    {
        get { return locFly; }
    }

    public Transform LocHeal
    {
        get { return locHeal; }
    }

    public Transform LocHeart
    {
        get { return locHeart; }
    }
    #endregion

    private void OnEnable()
    {
    }
}
