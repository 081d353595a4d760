using System.Collections.Generic;
using UnityEngine;

// Pools the pet effects by name (TorbenoEffectEmitter); a new one is made from Resources "Particle/<name>".
// Recycled effects wait stopped and inactive under the manager, which outlives scenes.
public class TorbenoParticleManager : MonoBehaviour
{
    private static TorbenoParticleManager _instance;
    private readonly Dictionary<string, Stack<ParticleSystem>> pool = new Dictionary<string, Stack<ParticleSystem>>();

    public static TorbenoParticleManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("TorbenoParticleManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TorbenoParticleManager>();
            }
            return _instance;
        }
    }

    public static ParticleSystem GetParticle(string name)
    {
        Stack<ParticleSystem> free;
        if (Instance.pool.TryGetValue(name, out free) && free.Count > 0)
        {
            var ps = free.Pop();
            ps.gameObject.SetActive(true);
            return ps;
        }
        var particle = Instantiate(Resources.Load<ParticleSystem>("Particle/" + name));
        particle.name = name;
        return particle;
    }

    // An effect destroyed with its pet (its locator is under the pet) has nothing to give back.
    public void recycle(string name, ParticleSystem ps)
    {
        if (ps == null) return;
        Stack<ParticleSystem> free;
        if (!pool.TryGetValue(name, out free)) pool[name] = free = new Stack<ParticleSystem>();
        ps.Stop();
        ps.transform.SetParent(transform, false);
        ps.gameObject.SetActive(false);
        free.Push(ps);
    }
}
