using System;

// Rewarded video ads. The ad network is not part of this build: no ad is ever ready, and an ad
// asked for anyway finishes unwatched.
public class UnityAdsMgr
{
    public static readonly UnityAdsMgr instance = new UnityAdsMgr();

    public void Init()
    {
    }

    public bool isReady()
    {
        return false;
    }

    public void ShowRewardedAd(Action<bool> finished)
    {
        finished(false);
    }
}
