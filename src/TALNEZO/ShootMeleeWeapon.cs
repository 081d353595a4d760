/*
 * Melee weapon trigger that damages the owner's target once per contact with a Player-tagged
 * collider. It re-arms when the player leaves, or whenever the collider is switched on or off.
 */
using UnityEngine;

namespace TALNEZO
{
    public class ShootMeleeWeapon : ShootWeaponBase
    {
        bool _reset = true;
        public override void ActiveCollider(bool active)
        {
            base.ActiveCollider(active);
            _reset = true;
        }

        void OnTriggerEnter(Collider col)
        {
            if (col.CompareTag("Player"))
            {
                Debug.Log(gameObject.name + "OnTriggerEnter" + col.name);
                // Without this flag, staying in contact across frames could hit again; only the
                // first enter after re-arming deals damage.
                if (_reset)
                {
                    _reset = false;
                    parent.DamageTarget();
                }
            }
        }

        void OnTriggerExit(Collider col)
        {
            if (col.CompareTag("Player"))
            {
                Debug.Log(gameObject.name + "OnTriggerExit" + col.name);
                _reset = true;
            }
        }
    }

}
