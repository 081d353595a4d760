/*
 * Checks that SEManager's PlaySE starts the named clip while IsEnabled is true and leaves it not
 * playing once IsEnabled is false.
 */
using UnityEngine;
using Xunit;

public class AssetTests
{
    [Fact]
    public void SoundEffectPlaysItsClipAndStopsWhenTurnedOff()
    {
        var se = new GameObject("SE").AddComponent<SEManager>();
        se.IsEnabled = true;
        se.PlaySE("cancel");
        Assert.True(se.IsPlayingSE("cancel"));
        se.IsEnabled = false;
        se.PlaySE("cancel");
        Assert.False(se.IsPlayingSE("cancel"));
    }
}
