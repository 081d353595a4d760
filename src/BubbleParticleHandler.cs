/*
 * Tracks the bubble amount on each child that has a collider and a particle system. Start
 * registers each such child at zero with its particle cap at zero. addBubble raises the child's
 * count by distance, capped at MAX_PARTICLE, and uses the rounded count as the particle cap.
 * IsBathEnough checks whether the total reaches a fifth of capacity; boooommmmmmmm flings live
 * bubbles outward, resetAllBubble zeroes everything, and cleanBubble stops every system.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BubbleParticleHandler : MonoBehaviour
{
    private const int MAX_PARTICLE = 20;

    /// <summary>
    /// Key: child object; value: its running bubble count, from 0 to MAX_PARTICLE.
    /// </summary>
    private Dictionary<GameObject, float> objList = new Dictionary<GameObject, float>();

    // Use this for initialization
    void Start()
    {
        Collider[] colliders = this.GetComponentsInChildren<Collider>();
        foreach (Collider collider in colliders)
        {
            objList.Add(collider.gameObject, 0);
            ParticleSystem ps = collider.gameObject.GetComponent<ParticleSystem>();
            // Each collider object is expected to carry a ParticleSystem. Its cap starts at zero,
            // so nothing shows until addBubble raises it.
            ps.maxParticles = 0;
        }

        Helper.ForEachChildren(gameObject, (go) =>
        {
            go.layer = 12;
        });
    }

    public void addBubble(GameObject obj,float distance)
    {
        // Objects not registered in Start are ignored.
        if (!objList.ContainsKey(obj))
            return;

        // Example: a count of 5 with distance 3 gives 5 + 6.6 = 11.6, so the cap becomes 12. A
        // count of 9 with distance 6 gives 22.2, clamped to 20.
        objList[obj] = Mathf.Min(MAX_PARTICLE, objList[obj]+(distance*2.2f));
        obj.GetComponent<ParticleSystem>().maxParticles = Mathf.RoundToInt(objList[obj]);
        // Starts the system the first time bubbles are added; later calls only raise the cap.
        if (!obj.GetComponent<ParticleSystem>().isPlaying)
            obj.GetComponent<ParticleSystem>().Play(true);
    }

    public void boooommmmmmmm()
    {
        foreach (GameObject obj in objList.Keys)
        {
            ParticleSystem ps = obj.GetComponent<ParticleSystem>();
            // An emission rate of 0 stops new bubbles, and Play keeps the system running so
            // existing ones keep moving.
            ps.emissionRate = 0;
            ps.Play();
            // GetParticles returns how many particles it copied, and only that many are changed
            // and written back.
            ParticleSystem.Particle[] array = new ParticleSystem.Particle[ps.particleCount + 1];
            int live = ps.GetParticles(array);
            for (int i = 0; i < live; i++)
            {
                // Velocity is multiplied by 15 and the remaining lifetime is capped at 0.8 s, so
                // the bubbles fly off and vanish quickly.
                array[i].velocity = array[i].velocity * 15;
                array[i].lifetime = Mathf.Min(array[i].lifetime, 0.8f);
            }
            ps.SetParticles(array, live);

        }
    }

    public bool IsBathEnough
    {
        get
        {
            float totalBubbles = 0.0f;
            float totalBubbleLimit = 0.0f;
            foreach (float val in objList.Values)
            {
                totalBubbles += val;
                totalBubbleLimit += MAX_PARTICLE;
            }

            // Example: three objects give a limit of 60. A total of 11 is 0.18, which returns
            // false; a total of 12 is 0.2, which returns true.
            if (totalBubbles / totalBubbleLimit < 0.2f)
                return false;
            return true;
        }
    }

    public void resetAllBubble()
    {
        // Iterates over a copy, because assigning through the indexer while enumerating the
        // dictionary itself invalidates the enumerator.
        foreach (var kv in objList.ToList())
        {
            objList[kv.Key] = 0;
            ParticleSystem ps = kv.Key.GetComponent<ParticleSystem>();
            ps.maxParticles = 0;
            // Restores the emission rate that boooommmmmmmm set to 0.
            ps.emissionRate = 1;
        }
    }

    public void cleanBubble()
    {
        foreach (GameObject obj in objList.Keys)
        {
            ParticleSystem ps = obj.GetComponent<ParticleSystem>();
            ps.Stop();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
