/*
 * Periodically stuns enemy cars that overlap this gear's trigger. Trigger callbacks collect the
 * touching cars during each physics step. Update fires the effect every EmitTime seconds and
 * switches the particle emission off again once ParticlesPlayTime has run out.
 */
using UnityEngine;
using System.Collections.Generic;

public class StunnerGear : Gear
{
    public float EmitTime = 5f;
    public float StunTime = 1f;
    public float MaxSpeedMultiplier = 0.5f;
    public float ParticlesPlayTime = 1f;
    public bool RandomDirection;
    public bool Slip;
    public AudioClip AudioClip;
    public ParticleSystem Particles;

    /// <summary>
    /// timer counts toward the next emission; particlesTimer counts down the remaining particle
    /// play time.
    /// </summary>
    private float timer, particlesTimer;
    private readonly List<EnemyCar> collidingCars = new List<EnemyCar>(10);

    protected void Update()
    {
        timer += Time.deltaTime;
        if (timer > EmitTime)
        {
            // Subtracting, rather than resetting to zero, keeps the overshoot so emissions don't
            // drift: with EmitTime 5, a timer of 5.02 leaves 0.02.
            timer -= EmitTime;
            EmitEffect();
        }
        if (particlesTimer > 0f && Particles != null)
        {
            particlesTimer -= Time.deltaTime;
            if (particlesTimer <= 0f)
            {
                var emission = Particles.emission;
                emission.enabled = false;
            }
        }
    }

    protected void FixedUpdate()
    {
        // Unity runs FixedUpdate before that step's trigger callbacks, so clearing here leaves
        // only the cars from the latest physics step.
        collidingCars.Clear();
    }

    private void EmitEffect()
    {
        if (Particles != null)
        {
            var emission = Particles.emission;
            emission.enabled = true;
            particlesTimer = ParticlesPlayTime;
        }
        if (AudioClip != null)
        {
            AudioManager.Instance.PlaySFX(AudioClip, 1f);
        }
        // A car reported by several of its colliders appears once per report and is handled that
        // many times.
        foreach (var car in collidingCars)
        {
            
            car.StunFor(StunTime, 0.5f);
            if (RandomDirection)
            {
                // Only runs when RandomDirection is set; Slip is passed through.
                car.ChangeDir(StunTime,Slip);
            }
        }
    }

    protected void OnTriggerStay(Collider collider)
    {
        // The layer check runs before the costlier car lookup.
        if (collider.gameObject.layer == GameLayers.EnemyCarsLayer.Value)
        {
            EnemyCar car;
            if (EnemyCar.GetCar(collider.gameObject, out car))
            {
                collidingCars.Add(car);
            }
        }
    }
}
