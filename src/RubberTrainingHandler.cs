/*
 * Plays a named particle system on a user's animator when use starts and stops it on reset, only
 * for animators listed in donkuAnims.
 */
using UnityEngine;

public class RubberTrainingHandler : FarmFacilityHandler
{
    public string particleSystemName = string.Empty;

    public override void OnUse(AnimatorController anim)
    {
        base.OnUse(anim);
        if (donkuAnims.Contains(anim))
            anim.PlayParticleSystem(particleSystemName);
    }

    public override void OnReset(AnimatorController anim)
    {
        // Particles stop before the base reset runs.
        if (donkuAnims.Contains(anim))
            anim.StopParticleSystem(particleSystemName);
        base.OnReset(anim);
    }
}
