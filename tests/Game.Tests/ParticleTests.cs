/*
 * Checks that the particle manager serves some effects from a per-type pool and lets one-shot
 * effects destroy themselves. It boots to the pre-start menu, spawns one effect of each kind and
 * runs the engine loop forward.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ParticleTests
    {
        [Fact]
        public void PooledParticlesPlayAndReturnAndOneShotsDestroyThemselves()
        {
            Boot.ToPreStart();
            var pm = ParticleManager.Instance;
            var at = new Vector3(5, 1, 5);
            pm.NewParticle(ParticleManager.Type.DamageExplosion, at);
            pm.NewParticle(ParticleManager.Type.CarBigExplosion, at);
            EngineLoop.Frame();
            var pooled = pm.particlePoolObj[ParticleManager.Type.DamageExplosion];
            // The pool for this type is empty after one frame because its only object was taken to
            // play the first effect.
            Assert.Empty(pooled);
            var big = Object.FindObjectOfType<ParticleSystemAutoDestroy>();
            Assert.True(big.GetComponent<ParticleSystem>().isPlaying);

            // After 3.5 s the one-shot effect's object is destroyed, so Unity's null check on it
            // fails. Two more seconds bring the pooled one back inactive, and the next call moves
            // it to the new point and shows it.
            EngineLoop.Run(3.5f);
            Assert.False(big);
            EngineLoop.Run(2f);
            var back = Assert.Single(pooled);
            Assert.False(back.activeSelf);
            pm.NewParticle(ParticleManager.Type.DamageExplosion, at);
            Assert.True(back.activeSelf);
            Assert.Equal(at, back.transform.position);
        }
    }
}
