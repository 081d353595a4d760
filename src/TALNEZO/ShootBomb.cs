/*
 * Pooled bat bomb. It falls at a constant 14 units per second until it touches a Floor or Player
 * collider, then explodes. The explosion hides the mesh, shows the particle effect and grows the
 * sphere collider toward radius 4 over 0.2 seconds. It then waits for the particle duration and
 * returns itself to the pool. Reset must be called after popping it from the pool, as
 * ShootBat.CreateBomb does.
 */
using System.Collections;
using UnityEngine;

namespace TALNEZO
{
    public class ShootBomb : ShootWeaponBase
    {
        const float gravity = 14f;
        const float explosionTime = 0.2f;
        const float exploseRadius = 4f;
        bool _isExplose;
        float _currentExploseTime;
        float _colRadius;
        [SerializeField] MeshRenderer render;
        [SerializeField] ParticleSystem explosePS;
        SphereCollider _col;
        bool _fall = true;
        public override void OnAwake()
        {
            base.OnAwake();
            ActiveCollider(true);
            _col = mCollider as SphereCollider;
            // The starting radius is kept so Reset can shrink the collider back after an explosion
            // grew it.
            _colRadius = _col.radius;
        }

        public void Reset()
        {
            _currentExploseTime = 0;
            _fall = true;
            _isExplose = false;
            render.enabled = true;
            explosePS.gameObject.SetActive(false);
            _col.radius = _colRadius;
        }

        void OnTriggerEnter(Collider col)
        {
            if (col.CompareTag("Floor") || col.CompareTag("Player"))
            {
                _fall = false;
                // Explose sets _isExplose before the check below, so a direct hit on the player
                // damages in the same call.
                Explose();
            }

            // A player entering the growing collider during the explosion window is also damaged,
            // through the bat's DamageTarget.
            if (col.CompareTag("Player") && _isExplose)
            {
                parent.DamageTarget();
            }
        }

        void OnTriggerExit(Collider col)
        {

        }
        void Explose()
        {
            render.enabled = false;
            _isExplose = true;
            explosePS.gameObject.SetActive(true);
        }

        IEnumerator WaitPush()
        {
            yield return new WaitForSeconds(explosePS.duration);
            ShootObjectPool.instance.PushObject("Prefab/TALNEZO/KeepAttack/Bomb", gameObject);
        }

        void Update()
        {
            if (ShootMgr.instance.GameRunning)
            {
                if (_fall)
                {
                    transform.position += Vector3.down * gravity * Time.deltaTime;
                }
                else
                {
                    if (_isExplose)
                    {
                        if (_currentExploseTime < explosionTime)
                        {

                            _currentExploseTime += Time.deltaTime;
                            // The radius is lerped from its current value with a rising fraction.
                            // With radius 0.5 and a 0.05 s frame, the fraction is 0.25 and the
                            // radius becomes 1.375. At a fraction of 1 it reaches 4.
                            _col.radius = Mathf.Lerp(_col.radius, 4f, _currentExploseTime / explosionTime);
                        }
                        else
                        {
                            // The flag is cleared so the return-to-pool coroutine starts only
                            // once.
                            _isExplose = false;
                            StartCoroutine(WaitPush());
                        }
                    }
                }
            }
        }
    }
}
