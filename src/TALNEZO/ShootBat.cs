/*
 * Flying defender that moves to a point above and ahead of the player and drops a pooled bomb. The
 * attack begins when it comes within 1 unit of that point. The bomb is created once the Animator
 * reaches the attack state. After the attack animation finishes, the bat turns toward a yaw of 180
 * and flies forward. Once its distance to the player reaches suicideDistance, it reports its Id to
 * ShootMgr.
 */
using UnityEngine;

namespace TALNEZO
{
    public class ShootBat : ShootDefender
    {
        /// <summary>
        /// Compared against PlayerDistance while flying away.
        /// </summary>
        const float suicideDistance = 50;
        [SerializeField] Transform _bombLocator;
        public Vector3 targetPos;
        bool _flyAway;
        void Start()
        {
        }
        public override void DidInit()
        {
            base.DidInit();
            // DidInit runs at the end of Init, so a reused bat starts approaching again with its
            // bomb shown.
            _flyAway = false;
            _bombLocator.gameObject.SetActive(true);
        }
        public override void OnAnimStateChange(ShootDef.AnimatorState last, ShootDef.AnimatorState current)
        {
            base.OnAnimStateChange(last, current);
            // The State setter only reports changes, so one bomb is created each time the Animator
            // enters the attack state.
            if (current == ShootDef.AnimatorState.Attacking)
            {
                CreateBomb();
                _bombLocator.gameObject.SetActive(false);
            }
            else
            {
                // Leaving AttackEnd for any state starts the fly-away phase.
                if (last == ShootDef.AnimatorState.AttackEnd)
                {
                    _flyAway = true;
                }
            }
        }
        void CreateBomb()
        {
            var obj = ShootObjectPool.instance.PopPoolObject("Prefab/TALNEZO/KeepAttack/Bomb");
            obj.transform.position = _bombLocator.position;
            obj.transform.rotation = _bombLocator.rotation;
            obj.transform.localScale = _bombLocator.lossyScale;
            var bomb = obj.GetComponent<ShootBomb>();
            bomb.Reset();
            bomb.parent = this;
            // The bomb becomes this character's weapon, and its parent link routes player hits
            // back to DamageTarget.
            Weapon = bomb;
        }
        public override void DamageTarget()
        {
            base.DamageTarget();
        }
        public override void LookAtTarget()
        {
            // The aim point is 10 units up and 10 along world z from the player. A moving player
            // pushes it further along the player's forward: with Velocity 3 it is 3 units further
            // ahead.
            targetPos = ShootMgr.instance.Player.transform.position + new Vector3(0, 10, 10);
            if (ShootMgr.instance.Player.Velocity != 0)
            {
                targetPos += ShootMgr.instance.Player.transform.forward * ShootMgr.instance.Player.Velocity;
            }
            transform.LookAt(targetPos);
        }
        float TargetDistance()
        {
            return ShortCut.MagnitudeInVector2(transform.position, targetPos);
        }

        float PlayerDistance()
        {
            return ShortCut.MagnitudeInVector2(transform.position, ShootMgr.instance.Player.transform.position);
        }
        public override void OnUpdate()
        {
            base.OnUpdate();
        }

        public override void Move()
        {
            if (_flyAway)
            {
                transform.Translate(Vector3.forward * StaticData.MoveSpeed * Time.deltaTime);
                // The blend factor is deltaTime times 10, about 0.17 per frame at 60 fps, so the
                // turn settles within a fraction of a second.
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 180, 0), Time.deltaTime * 10f);
                AnimMgr.SetBool(ShootAnimatorMgr.AnimParamBool.Move, true);
                // This is the same kill report GetHurt makes when hit points reach zero.
                if (PlayerDistance() >= suicideDistance)
                {
                    // suicide
                    ShootMgr.instance.OnDefenderGotKill(Id);
                }
            }
            else
            {
                base.Move();
                float targetDist = TargetDistance();
                // Reaching the aim point counts as being in range. This lets CheckAttack fire,
                // since the bat uses distance to decide range.
                if (targetDist > -1f && targetDist < 1f)
                {
                    TargetInRange = true;
                }
            }
        }
    }
}
