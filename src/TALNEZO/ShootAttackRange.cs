/*
 * Tracks whether the owning character's current target is inside this trigger volume. Enter and
 * stay set the character's TargetInRange flag, and exit clears it. CheckAttack reads that flag
 * when deciding to attack.
 */
using UnityEngine;

namespace TALNEZO
{
    [RequireComponent(typeof(Collider))]
    public class ShootAttackRange : MonoBehaviour
    {
        [SerializeField] ShootCharacterBaseObj _character;
        Collider _col;
        // Use this for initialization
        void Awake()
        {
            if (_character == null)
            {
                // Without a serialized character, the component is taken from the parent, so this
                // object must sit under the character in the hierarchy.
                _character = transform.parent.GetComponent<ShootCharacterBaseObj>();
            }
            _col = transform.GetComponent<Collider>();
        }

        public void ChangeColliderSize(float radius)
        {
            // Only a SphereCollider can be resized; other collider types keep their size.
            if (_col is SphereCollider)
            {
                (_col as SphereCollider).radius = radius;
            }
        }

        void OnTriggerEnter(Collider col)
        {
            CheckInRange(col);
        }

        void OnTriggerStay(Collider col)
        {
            // Re-checking on stay sets the flag for a target assigned while it is already inside,
            // which would never raise a fresh enter.
            CheckInRange(col);
        }

        void OnTriggerExit(Collider col)
        {
            // With a target, only that target leaving clears the flag; with no target, any
            // collider leaving clears it.
            if (_character.Target != null)
            {
                if (col.gameObject == _character.Target.gameObject)
                {
                    _character.TargetInRange = false;
                }
            }
            else
            {
                _character.TargetInRange = false;
            }
        }

        void CheckInRange(Collider col)
        {
            if (_character.Target != null)
            {
                if (col.gameObject == _character.Target.gameObject)
                {
                    _character.TargetInRange = true;
                }
            }
        }
    }
}
