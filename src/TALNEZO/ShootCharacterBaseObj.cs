/*
 * Character base that runs attack, animation sampling and movement in that order each running
 * frame. CheckAttack fires the Animator's Attack trigger when the cooldown allows, the target is
 * in range and no attack is running. CheckAnimatorCurrentState turns the Animator's current state
 * into State. A change of State calls OnAnimStateChange, which ends IsAttacking once the attack
 * animation finishes. Move turns toward the target and walks until TargetInRange is set, by
 * ShootAttackRange or a subclass. Init must run before the first update, since CheckAttack and
 * Move read the static data.
 */
using UnityEngine;
namespace TALNEZO
{
    public class ShootCharacterBaseObj : ShootBaseObj
    {
        [SerializeField] ShootAnimatorMgr _animMgr;
        [SerializeField] ShootWeaponBase _weapon;
        [SerializeField] ShootAttackRange _attackRange;
        ShootBaseObj _target;
        /// <summary>
        /// Read from the Animator each frame; written through State so changes reach
        /// OnAnimStateChange.
        /// </summary>
        ShootDef.AnimatorState _state;
        int _id;
        ShootObjStaticData _data;
        bool _targetInRange;
        bool _isAttacking;
        float _attackTimer;
        bool _allowAttack = true;
        public ShootDef.AnimatorState State
        {
            get { return _state; }
            set
            {
                // Repeated writes of the same state are ignored, so handlers run once per actual
                // change.
                if (_state != value)
                {
                    var last = _state;
                    _state = value;
                    OnAnimStateChange(last, _state);
                }
            }
        }

        public ShootAnimatorMgr AnimMgr
        {
            get { return _animMgr; }
        }

        public ShootWeaponBase Weapon
        {
            get
            {
                return _weapon;

            }
            set
            {
                _weapon = value;
            }
        }

        public bool IsAttacking
        {
            get { return _isAttacking; }
            set
            {
                _isAttacking = value;
            }
        }

        public bool TargetInRange
        {
            get { return _targetInRange; }
            set
            {
                _targetInRange = value;
            }
        }

        public bool AllowAttack
        {
            get { return _allowAttack; }
            set
            {
                _allowAttack = value;
            }
        }
        public ShootObjStaticData StaticData
        {
            get { return _data; }
            set { _data = value; }
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public ShootBaseObj Target
        {
            get { return _target; }
            set { _target = value; }
        }

        public ShootAttackRange AttackRange { get { return _attackRange; } }

        public void ChangeAttackRangeRadius(float radius)
        {
            if (_attackRange != null)
            {
                _attackRange.ChangeColliderSize(radius);
            }
        }

        public void Init(ShootObjStaticData data)
        {
            StaticData = data;
            CurrentHp = data.HP;
            // Written to the field directly, so no state-change handler runs during Init;
            // IsAttacking is reset explicitly below instead.
            _state = ShootDef.AnimatorState.Idle;
            AnimMgr.SetBool(ShootAnimatorMgr.AnimParamBool.Move, false);
            _attackTimer = 0;
            _targetInRange = false;
            _allowAttack = true;
            _isAttacking = false;
            // The attack collider is sized from the data's AttackRange; this has no effect if no
            // range component is assigned or it is not a sphere.
            ChangeAttackRangeRadius(StaticData.AttackRange);
        }

        public virtual void DamageTarget()
        {
            // Damage is dealt only while this character is alive, and Target must be set.
            if (CurrentHp > 0)
            {
                Target.CurrentHp -= StaticData.Attack;
            }
        }

        void CheckAnimatorCurrentState()
        {
            if (_animMgr == null) return;
            // Only base layer 0 is sampled.
            var animatorinfo = _animMgr.mAnimator.GetCurrentAnimatorStateInfo(0);
            // Only states named "Idle", "Attack" and "move" are recognised; any other state leaves
            // State as it was. While the Animator is transitioning out of one, the matching End
            // state is used.
            if (animatorinfo.IsName("Idle"))
            {
                if (_animMgr.mAnimator.IsInTransition(0))
                {
                    State = ShootDef.AnimatorState.IdleEnd;
                }
                else
                {
                    State = ShootDef.AnimatorState.Idle;
                }
            }

            if (animatorinfo.IsName("Attack"))
            {
                if (_animMgr.mAnimator.IsInTransition(0))
                {
                    State = ShootDef.AnimatorState.AttackEnd;
                }
                else
                {
                    State = ShootDef.AnimatorState.Attacking;
                }
            }

            if (animatorinfo.IsName("move"))
            {
                if (_animMgr.mAnimator.IsInTransition(0))
                {
                    State = ShootDef.AnimatorState.MovingEnd;
                }
                else
                {
                    State = ShootDef.AnimatorState.Moving;
                }
            }
        }

        public virtual void OnAnimStateChange(ShootDef.AnimatorState last, ShootDef.AnimatorState current)
        {
            // Leaving AttackEnd for any state means the attack animation has finished, so a new
            // attack may start.
            if (last == ShootDef.AnimatorState.AttackEnd)
            {
                IsAttacking = false;
            }
        }

        void CheckAttack()
        {
            if (_allowAttack == false)
            {
                return;
            }
            // A positive AttackSpeed is the cooldown in seconds. The timer keeps counting while
            // out of range: with AttackSpeed 1.5 and the timer at 2.0 when the target enters, the
            // attack fires at once and the timer restarts from 0.
            if (_data.AttackSpeed > 0)
            {
                _attackTimer += Time.deltaTime;
                if (_attackTimer >= _data.AttackSpeed && TargetInRange && IsAttacking == false)
                {
                    _animMgr.SetTrigger(ShootAnimatorMgr.AnimParamTrigger.Attack);
                    IsAttacking = true;
                    _attackTimer = 0;
                }
            }
            else
            {
                //single shoot
                if (TargetInRange && IsAttacking == false)
                {
                    // A zero or negative AttackSpeed means a single attack; attacking stays
                    // disabled until Init sets AllowAttack again.
                    _allowAttack = false;
                    IsAttacking = true;
                    _animMgr.SetTrigger(ShootAnimatorMgr.AnimParamTrigger.Attack);
                }
            }

        }

        public virtual void LookAtTarget()
        {
            Vector3 targetPostition = _target.transform.position;
            transform.LookAt(targetPostition);
            // Pitch is zeroed so the character turns only around the vertical axis and does not
            // tilt toward a higher or lower target.
            transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
        }

        public override void OnUpdate()
        {
            // Attack runs first, so a newly fired attack sets IsAttacking and Move skips turning
            // and walking in that same frame.
            CheckAttack();
            CheckAnimatorCurrentState();
            Move();
        }

        public virtual void Move()
        {
            // The character neither turns nor walks while an attack is running or when it has no
            // target.
            if (IsAttacking == false && _target != null)
            {
                LookAtTarget();
                if (!TargetInRange)
                {
                    transform.Translate(Vector3.forward * StaticData.MoveSpeed * Time.deltaTime);
                    AnimMgr.SetBool(ShootAnimatorMgr.AnimParamBool.Move, true);
                }
                else
                {
                    AnimMgr.SetBool(ShootAnimatorMgr.AnimParamBool.Move, false);
                }
            }
        }
    }

}
