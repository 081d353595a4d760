using UnityEngine;

namespace TALNEZO
{
    /// <summary>
    /// The player's view. While the game runs it fires a bullet along its forward at a fixed rate;
    /// the bullets hurt Defender-tagged colliders only.
    /// </summary>
    public class ShootPlayer : ShootBaseObj
    {
        const float fireInterval = 0.5f;
        const float bulletDamage = 10;
        /// <summary>
        /// Speed along forward; bats lead their aim by it.
        /// </summary>
        public float Velocity;
        float _fireTimer;

        public override void OnHpChanged(float point)
        {
            ShootMgr.instance.OnPlayerHpChanged(CurrentHp);
        }

        public override void OnUpdate()
        {
            _fireTimer += Time.deltaTime;
            if (_fireTimer < fireInterval)
            {
                return;
            }
            _fireTimer = 0;
            var obj = ShootObjectPool.instance.PopPoolObject(ShootDef.PLAYER_BULLET_PATH);
            obj.transform.position = transform.position;
            obj.transform.rotation = transform.rotation;
            var bullet = obj.GetComponent<ShootBullet>();
            bullet.Reset();
            bullet.Init(bulletDamage, "Defender");
            bullet.SetExceptionTags("Player", "Tower");
        }
    }
}
