/*
 * Emits particles while the trampoline is in use: OnUse turns emission on, and the IsUsing setter
 * turns it off when use ends.
 */
using UnityEngine;

class TrampolineHandler : FarmFacilityHandler
{
    [SerializeField] ParticleSystem particles;

    public override bool IsUsing
    {
        protected set
        {
            base.IsUsing = value;
            if(!value)
            {
                particles.SetEnableEmission(false);
            }
        }

        get => base.IsUsing;
    }

    public override void OnUse(DonkuCommonBehavior donku)
    {
        base.OnUse(donku);
        particles.SetEnableEmission(true);
    }
}
