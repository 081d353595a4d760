/*
 * Checks TorbenoEffectEmitter's particle pooling. An effect set up on a locator sits at the
 * locator's world position and stays off until Emit, and StopEmit turns it off again. After the
 * emitter is destroyed, the same ParticleSystem object goes to the next emitter that asks for that
 * effect name.
 */
using UnityEngine;
using Xunit;

// Loot and effects: the pets' pooled effects (the drop of a reward waits on McAppController, see the report).
public class DropTests
{
    [Fact]
    public void APetsEffectPlaysOnItsLocatorAndGoesBackToThePoolForTheNextPet()
    {
        var pet = new GameObject("pet");
        var loc = new GameObject("locSweat").transform;
        loc.SetParent(pet.transform, false);
        loc.localPosition = new Vector3(0, 2, 0);
        var emitter = pet.AddComponent<TorbenoEffectEmitter>();
        emitter.InitParticle("eff_sweat", loc);
        // InitParticle accepts a null locator; the tear effect is emitted but never checked.
        emitter.InitParticle("eff_tear", null);
        var sweat = loc.GetComponentInChildren<ParticleSystem>();
        // The locator sits 2 units above the pet, and the particle object must sit at the
        // locator's world position.
        Assert.Equal(loc.position, sweat.transform.position);
        Assert.False(sweat.emission.enabled);
        emitter.Emit("eff_sweat");
        emitter.Emit("eff_tear");
        Assert.True(sweat.emission.enabled && sweat.isPlaying);
        emitter.StopEmit("eff_sweat");
        Assert.False(sweat.emission.enabled);
        // Destroying the emitter, not the pet, must return its effects to the pool, which the
        // Assert.Same below checks.
        Object.DestroyImmediate(emitter);
        var next = new GameObject("pet2").AddComponent<TorbenoEffectEmitter>();
        next.InitParticle("eff_sweat", next.transform, true);
        Assert.Same(sweat, next.GetComponentInChildren<ParticleSystem>());
        // With the third argument true, the reused system comes back with emission enabled and
        // needs no Emit call.
        Assert.True(sweat.emission.enabled);
        // Both objects are destroyed at once so that they do not stay in the shared world after
        // this test.
        Object.DestroyImmediate(pet);
        Object.DestroyImmediate(next.gameObject);
    }
}
