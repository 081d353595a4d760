/*
 * Drives the Animator on this object. Enum-based bool and trigger requests become Animator
 * parameter names, and AttackHit passes on to the serialized character's DamageTarget. Each frame
 * the object's local position is lifted from its starting point by half of the Animator's
 * "yOffset" float.
 */
using UnityEngine;

namespace TALNEZO
{
    [RequireComponent(typeof(Animator))]
    public class ShootAnimatorMgr : MonoBehaviour
    {
        public enum AnimParamBool
        {
            Move = 0,
        }

        public enum AnimParamTrigger
        {
            Attack = 0,
        }

        [SerializeField] ShootCharacterBaseObj character;
        Animator _animator;
        public Animator mAnimator { get { return _animator; } }
        Vector3 originalPos;
        void Awake()
        {
            _animator = GetComponent<Animator>();
        }
        // Use this for initialization
        void Start()
        {
            // Captured once in Start; Update rebuilds localPosition from this every frame, so
            // other changes to localPosition are overwritten.
            originalPos = transform.localPosition;
        }

        public float GetOffsetY()
        {
            return _animator.GetFloat("yOffset");
        }

        public void SetBool(AnimParamBool p, bool b)
        {
            // Only Move maps to an Animator parameter ("isMove"); any other value does nothing.
            if (p == AnimParamBool.Move)
            {
                _animator.SetBool("isMove", b);
            }
        }

        public void SetTrigger(AnimParamTrigger p)
        {
            if (p == AnimParamTrigger.Attack)
            {
                _animator.SetTrigger("Attack");
            }
        }

        public void StartAttack()
        {

        }

        public void EndAttack()
        {

        }

        public void AttackHit()
        {
            character.DamageTarget();
        }

        // Update is called once per frame
        void Update()
        {
            // The offset is halved and applied along up, so a yOffset of 2 places the object 1
            // unit above originalPos, and 0 returns it to originalPos.
            transform.localPosition = originalPos + (GetOffsetY() * (Vector3.up * 0.5f));
        }
    }
}
