/*
 * Returns a pooled hit effect to the pool under objectKey once its particle system has stopped
 * playing.
 */
using UnityEngine;

namespace TALNEZO
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ShootHitParticle : MonoBehaviour
    {
        ParticleSystem _particle;
        /// <summary>
        /// Must match the pool key the effect was popped with, such as the BloodHit or GroundHit
        /// path.
        /// </summary>
        [SerializeField] string objectKey;
        void Awake()
        {
            _particle = GetComponent<ParticleSystem>();
        }
        // Use this for initialization
        void Start()
        {

        }
        void Update()
        {
            if (gameObject.activeInHierarchy && _particle.isStopped)
            {
                ShootObjectPool.instance.PushObject(objectKey, gameObject);
            }
        }
    }
}
