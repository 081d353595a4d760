using UnityEngine;

namespace TALNEZO
{
    /// <summary>
    /// A unit's weapon. Hits are passed to the owning unit, which deals the damage.
    /// </summary>
    public class ShootWeaponBase : ShootBaseObj
    {
        protected Collider mCollider;
        ShootCharacterBaseObj _parent;

        /// <summary>
        /// A weapon that is part of its unit finds the unit above it; a dropped one (a bomb) is
        /// given its owner.
        /// </summary>
        public ShootCharacterBaseObj parent
        {
            get
            {
                if (_parent == null)
                {
                    _parent = GetComponentInParent<ShootCharacterBaseObj>();
                }
                return _parent;
            }
            set { _parent = value; }
        }

        public override void OnAwake()
        {
            mCollider = ColliderBody;
        }

        public virtual void ActiveCollider(bool active)
        {
            mCollider.enabled = active;
        }
    }
}
