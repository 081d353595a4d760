/*
 * Keeps named particle effects attached to locator transforms and switches their emission.
 * InitParticle takes a system from TorbenoParticleManager, parents it at the locator's origin and
 * leaves it emitting or not. Emit, EmitOneShot and StopEmit look the name up and toggle emission
 * on that system's hierarchy. OnDestroy hands every system back to the manager under its name.
 */
using System.Collections.Generic;
using UnityEngine;

public class TorbenoEffectEmitter : MonoBehaviour
{
    private Dictionary<string, ParticleSystem> effects = new Dictionary<string, ParticleSystem>();

    public void InitParticle(string name, Transform parent, bool enable = false)
    {
        // With a null parent the effect isn't registered, and later Emit or StopEmit calls for
        // that name do nothing.
        if (parent != null)
        {
            var particle = TorbenoParticleManager.GetParticle(name);
            // Dictionary.Add throws on a duplicate key, so each name can be initialised only once
            // per emitter.
            effects.Add(name, particle);
            // Parenting without keeping world position, then zeroing the local position and
            // rotation, puts the effect exactly on the locator.
            particle.transform.SetParent(parent.transform, false);
            particle.transform.localPosition = Vector3.zero;
            particle.transform.localRotation = Quaternion.Euler(Vector3.zero);
            if (enable)
            {
                PlayParticleSystem(particle.transform);
            }
            else
            {
                StopParticleSystem(particle.transform);
            }
        }
    }

    private void OnDestroy()
    {
        foreach (var key in effects.Keys)
        {
            TorbenoParticleManager.Instance.recycle(key, effects[key]);
        }
        effects.Clear();
    }

    public void Emit(string name)
    {
        ParticleSystem p;
        // Unknown names are ignored.
        if (effects.TryGetValue(name, out p))
            PlayParticleSystem(p.transform);
    }

    public void EmitOneShot(string name)
    {
        ParticleSystem p;
        if (effects.TryGetValue(name, out p))
            OneTimePlayParticleSystem(p.transform);
    }

    public void StopEmit(string name)
    {
        ParticleSystem p;
        if (effects.TryGetValue(name, out p))
            StopParticleSystem(p.transform);
    }

    private static void PlayParticleSystem(Transform t)
    {
        Helper.SetEnableEmission(t.GetComponent<ParticleSystem>(), true);
        t.GetComponent<ParticleSystem>().Play();

        // GetComponentsInChildren also returns the root's own system, so the root is enabled and
        // played again inside the loop.
        var pss = t.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem part in pss)
        {
            Helper.SetEnableEmission(part, true);
            part.Play();
        }
    }


    private static void OneTimePlayParticleSystem(Transform t)
    {
        var pss = t.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem part in pss)
        {
            Helper.SetEnableEmission(part, true);
            part.Play();
        }
    }


    private static void StopParticleSystem(Transform t)
    {
        // Only emission is turned off, without Stop, so live particles finish their lifetime; Emit
        // turns emission back on.
        var pss = t.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem part in pss)
        {
            Helper.SetEnableEmission(part, false);
        }
    }
}
