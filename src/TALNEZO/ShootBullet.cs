/*
 * Pooled projectile that moves forward at 200 units per second. It stops and returns to the pool
 * on hitting a layer 8 collider, or after 10 seconds. Callers reuse it in the order Reset, Init,
 * then SetExceptionTags, as ShootThrower does. Tags set by Init take damage, and tags set by
 * SetExceptionTags are passed through.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
namespace TALNEZO
{
    public class ShootBullet : MonoBehaviour
    {
        const float speed = 200;
        [SerializeField] ParticleSystem norPS;
        float _damage;
        bool _hit;
        List<string> _targetTag = new List<string>();
        List<string> _exceptionTag = new List<string>();
        float _lifeTime = 10;
        // Use this for initialization
        void Start()
        {

        }

        public void Reset()
        {
            _hit = false;
            _lifeTime = 10;
            norPS.gameObject.SetActive(true);
        }

        public void Init(float damage, params string[] targetTags)
        {
            _damage = damage;
            // Replaces the previous tag list, so tags from an earlier use of a pooled bullet do
            // not carry over.
            _targetTag = targetTags.ToList<string>();
        }
        public void SetExceptionTags(params string[] exTags)
        {
            _exceptionTag = exTags.ToList<string>();
        }
        void OnTriggerEnter(Collider col)
        {
            // Exception tags are checked first, so they pass through even on layer 8.
            if (_exceptionTag.Contains(col.tag)) return;
            // Any layer 8 collider stops the bullet; only colliders with a target tag also take
            // damage.
            if (col.gameObject.layer == 8)
            {
                if (_targetTag.Contains(col.tag))
                {
                    var target = col.GetComponent<ShootBaseObj>();
                    // The target-tagged object must carry a ShootBaseObj. Already-dead targets are
                    // not hit again, and overkill is clamped to zero by the CurrentHp setter.
                    if (target.CurrentHp > 0)
                    {
                        target.CurrentHp -= _damage;
                    }
                }
                _hit = true;
                norPS.gameObject.SetActive(false);
                // The effect is spawned after the push but still uses this transform's position,
                // which is where the hit happened.
                ShootObjectPool.instance.PushObject("Prefab/TALNEZO/KeepAttack/Bullet", gameObject);
                SpawnHitEffect(col.tag);
            }
        }

        void SpawnHitEffect(string tag)
        {
            // Defender hits get blood, Tower and Floor hits get a ground effect, and other tags
            // get none.
            if (string.Equals(tag, "Defender"))
            {
                var obj = ShootObjectPool.instance.PopPoolObject("Prefab/TALNEZO/KeepAttack/BloodHit");
                obj.transform.position = transform.position;
            }
            else if (string.Equals(tag, "Tower") || string.Equals(tag, "Floor"))
            {
                var obj = ShootObjectPool.instance.PopPoolObject("Prefab/TALNEZO/KeepAttack/GroundHit");
                obj.transform.position = transform.position;
            }
        }

        void Update()
        {
            // After a hit the bullet stops moving until Reset clears _hit.
            if (ShootMgr.instance.GameRunning && _hit == false)
            {
                transform.Translate(Vector3.forward * speed * Time.deltaTime);
                _lifeTime -= Time.deltaTime;
                // With 10 seconds of life and speed 200, an unhit bullet travels about 2000 units
                // before it is returned.
                if (_lifeTime <= 0)
                {
                    ShootObjectPool.instance.PushObject("Prefab/TALNEZO/KeepAttack/Bullet", gameObject);
                }

            }

        }
    }
}
