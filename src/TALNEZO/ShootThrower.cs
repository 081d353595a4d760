/*
 * Thrower defender that attacks by firing a pooled bullet from its weapon toward the target
 * instead of damaging it directly. The bullet deals the Attack value to Player-tagged colliders
 * and passes through Defender and Tower colliders.
 */
using UnityEngine;

namespace TALNEZO
{
    public class ShootThrower : ShootDefender
    {
        public override void DamageTarget()
        {
            var obj = ShootObjectPool.instance.PopPoolObject("Prefab/TALNEZO/KeepAttack/Bullet");
            obj.transform.position = Weapon.transform.position;
            obj.transform.LookAt(Target.transform.position);
            var bullet = obj.GetComponent<ShootBullet>();
            // Reset clears the pooled bullet's hit state before Init and the exception tags set it
            // up for this shot.
            bullet.Reset();
            bullet.Init(StaticData.Attack, new string[] { "Player" });
            bullet.SetExceptionTags(new string[] { "Defender", "Tower" });
        }
    }

}
