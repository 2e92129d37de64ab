/*
 * Runs a creature that hunts the player's car through a state machine that starts in Wait on
 * enable. PFixedUpdate runs the current state's step, while PUpdate refreshes the NavMeshAgent
 * destination and mutes audio on the result screen. With enough player stars and an active area
 * trigger, it moves from Wait to Following and steers its Rigidbody by force. When the target is
 * slow and close, it goes through PreparingAttack, BeginAttacking and Attacking, then follows
 * again. SetStatus sets up components, sounds and particles for each state.
 */
using Ralrivel.Maintenance;
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;
using System;

public class Worm : MonoBehaviour, IPUpdate, IPFixedUpdate
{
    public static Worm instance;

    public NavMeshAgent Agent;
    public AudioSource TrailClip;
    public AudioSource AttackClip;
    public DeadlyTrigger DeadlyTrigger;
    public Rigidbody Rigidbody;
    public CapsuleCollider Collider;
    public Animator Graphics;
    public ParticleSystem TrailParticles;
    public ParticleSystem AreaParticles;

    public int StairsRequiredToSpawn = 3;
    public float AreaParticlesDuration = 1;
    public List<AreaTrigger> AreaTriggers = new List<AreaTrigger>();



    public float RendererLowerPosition = -5;
    public float RendererHigherPosition = 5;

    public float AttackArea = 5;
    public float AttackMinSpeed = 5;
    public float AttackMinDistance = 20;
    public float Force = 10f;

    public float GetNewTargetTime = 3;
    public float TargetArea = 10;

    public float PrepareAttackTime = 1;
    public float AttackTime = 1;
    public float EndAttackTime = 4;
    public float ReloadAttackTime = 5;
    /// <summary>
    /// Counts down each state's duration in fixed steps; timer, by contrast, only paces destination
    /// refreshes while following.
    /// </summary>
    private float statusTimer;


    [HideInInspector]
    public Rigidbody target;

    [HideInInspector] 
    public enum Status
    {
        Following,
        PreparingAttack,
        BeginAttacking,
        Attacking,
        Wait,
    }
    
    private Status status;
    private float timer;

    public static event Action KaijuAttack;
    public  delegate void EnemyCarDestroyedHandler(EnemyManager.Enemy car);
    public static event EnemyCarDestroyedHandler CarDestroyed;
    public void Start()
    {
        instance = this;
    }

    protected void OnEnable()
    {
        SetStatus(Status.Wait);
        ReloadScreen.OnLevelReload += ReloadScreenOnOnLevelReload;
        DefaultPUpdate.AddDynamicPUpdate(this);
        DefaultPUpdate.AddDynamicPFixedUpdate(this);
        DeadlyTrigger.EnemyCarDestroyed +=   OnEnemyCarDestroyed;
    }

    protected void OnDisable()
    {
        ReloadScreen.OnLevelReload -= ReloadScreenOnOnLevelReload;
        DefaultPUpdate.RemoveDynamicPUpdate(this);
        DefaultPUpdate.RemoveDynamicPFixedUpdate(this);
        DeadlyTrigger.EnemyCarDestroyed -= OnEnemyCarDestroyed;
    }

    /// <summary>
    /// Re-raises DeadlyTrigger's event as a static one, so listeners need no reference to the
    /// trigger.
    /// </summary>
    private void OnEnemyCarDestroyed(EnemyManager.Enemy car)
    {
        if (CarDestroyed != null)
        {
            CarDestroyed(car);
        }
    }

    private void ReloadScreenOnOnLevelReload()
    {
        SetStatus(Status.Wait);
    }

    public void PFixedUpdate()
    {
        UpdatePhysics();
    }


     void GetTarget()
    {
        var car = CarScript.Instance;
        if (car != null)
        {
            target = car.GetComponent<Rigidbody>();
        }
    }

    public void PUpdate()
    {

        if (status == Status.Following)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                // Every GetNewTargetTime seconds the destination is reset to the target; in
                // between it is reset only when the target is more than TargetArea from it.
                timer = GetNewTargetTime;

                if (target != null) Agent.SetDestination(target.position);
            }
            else if (target != null)
            {
                if ((target.position - Agent.destination).magnitude > TargetArea)
                    Agent.SetDestination(target.position);
            }
        }

        if (ScreenManager.Instance.currentScreen.screenType == GameScreens.Result)
        {
            TrailClip.mute = true;
            AttackClip.mute = true;
        }
        else
        {
            TrailClip.mute = false;
            AttackClip.mute = false;
        }
    }

    private void UpdatePhysics()
    {
        // Looks up the target each physics step until the player's car exists; until then no state
        // runs, not even Wait.
        if (target == null)
        {
            GetTarget();
        }

        if (target == null)
            return;


        switch (status)
        {
            case Status.Following:
                FollowTarget(); break;
            case Status.PreparingAttack:
                PrepareAttack(); break;
            case Status.BeginAttacking:
                Attack(); break;
            case Status.Attacking:
                EndAttack(); break;
            // Returns rather than breaks, so the agent and particle placement below are skipped
            // while waiting.
            case Status.Wait:
                Wait(); 
                return;
        }



        // Drops the agent transform's local x and z, keeping only its local height.
        Agent.transform.localPosition = Agent.transform.localPosition.y * Vector3.up;

        RaycastHit hit;
        const int mask = 34816;
        // Probes the ground from 6 units above, reaching 40 down; on a miss the trail particles
        // sit at the worm's own position.
        if (Physics.Raycast(transform.position + Vector3.up * 6, Vector3.down, out hit, 40, mask))
        {
            Vector3 pos = transform.position;
            pos.y = hit.point.y;
            TrailParticles.transform.position = pos;
        }
        else
        {
            TrailParticles.transform.position = transform.position;
        }

    }

    private void Wait()
    {
        if(GameManager.Instance.playerStars < StairsRequiredToSpawn)
            return;

        for (var i = 0; i < AreaTriggers.Count; i++)
        {
            if (AreaTriggers[i].AreaTriggered)
            {
                // Beyond 120 units it tries to teleport ahead of the player but stays in Wait; if
                // it lands within range, a later step switches to Following.
                if ((transform.position - CarScript.Instance.transform.position).magnitude > 120)
                {
                    TryTeleport();
                }
                else
                {
                    SetStatus(Status.Following);
                }
            }
        }
    }

    protected void FollowTarget()
    {
        if (statusTimer > 0)
        {
            statusTimer -= Time.fixedDeltaTime;
        }

        bool triggered = false;
        for (var i = 0; i < AreaTriggers.Count; i++)
        {
            if (AreaTriggers[i].AreaTriggered)
            {
                triggered = true;
                break;
            }
        }

       // Stops chasing beyond 200 units, so between 120 and 200 it keeps following once started.
       if(!triggered || (transform.position - CarScript.Instance.transform.position).magnitude > 200)
       {
            SetStatus(Status.Wait);
            return;
       }
       

        Vector3 averageVelocity = Agent.desiredVelocity;

        float distanceFromCurrentDestination = (transform.position - Agent.destination).magnitude;
        // Blends by distance to the destination: 3 units or less uses only the target's velocity,
        // 6 gives half of each, and 9 or more uses only the agent's.
        float lerp = (distanceFromCurrentDestination - 3) / 6;
        lerp = Mathf.Clamp01(lerp);
        averageVelocity = Vector3.Lerp(target.velocity, averageVelocity, lerp);
        averageVelocity.y = 0f;

        // Raises slow horizontal velocities to 5; a zero vector stays zero, since its normalized
        // form is zero.
        if (averageVelocity.magnitude < 5)
            averageVelocity = averageVelocity.normalized * 5;

        //za kolik chci zrychlit ve vodorovne rovine
        Vector3 velocity = Rigidbody.velocity;
        velocity.y = 0;
        Vector3 deltaV = (averageVelocity - velocity);

        // Force that would reach the wanted velocity in one fixed step, capped at Force; e.g. mass
        // 100, change 2 and step 0.02 give 10000, cut to 10.
        Vector3 addForce = Rigidbody.mass * deltaV / Time.fixedDeltaTime;
        Vector3 maxForce = Mathf.Min(addForce.magnitude, Force) * addForce.normalized;
        Rigidbody.AddForce(maxForce, ForceMode.Force);

        // An attack needs ReloadAttackTime to have run out since following began, a target slower
        // than AttackMinSpeed and a distance under AttackMinDistance.
        if (statusTimer <= 0)
            if (target.velocity.magnitude < AttackMinSpeed)
            {
                //novy status
                if ((transform.position - target.position).magnitude < AttackMinDistance)
                    SetStatus(Status.PreparingAttack);
            }
    }

    protected void PrepareAttack()
    {
        statusTimer -= Time.fixedDeltaTime;
        if (statusTimer <= 0f)
        {
            SetStatus(Status.BeginAttacking);
        }

        // Runs after SetStatus, so on the switching step the volume uses the new AttackTime.
        TrailClip.volume = statusTimer / PrepareAttackTime;
    }

    protected void Attack()
    {
       
        statusTimer -= Time.fixedDeltaTime;
        if (statusTimer <= 0f)
        {
            if (KaijuAttack != null)
            {
                KaijuAttack();
            }

            SetStatus(Status.Attacking);
           
        }
    }

    protected void EndAttack()
    {
        statusTimer -= Time.fixedDeltaTime;

        // The ratio falls from 1 to 0, so the sine rises and falls once. Tripled and clamped, it
        // holds the top position for most of the time: with EndAttackTime 4, the rise ends near
        // 0.43 s and the fall starts near 3.57 s.
        float sin = Mathf.Sin(Mathf.PI * (statusTimer /EndAttackTime));
        sin = Mathf.Clamp01(sin * 3);
        Graphics.transform.localPosition = Vector3.up * Mathf.Lerp(RendererLowerPosition, RendererHigherPosition, sin);
        
        if (statusTimer <= 0)
            SetStatus(Status.Following);
    }


    public void SetStatus(Status newStatus)
    {

        // Each switch first resets to a hidden, kinematic, harmless state with no particles; each
        // case below enables only what its state needs.
        Rigidbody.isKinematic = true;
        Collider.isTrigger = true;
        Graphics.gameObject.SetActive(false);
        DeadlyTrigger.TriggerEnabled = false;
        ShowParticleSystem(AreaParticles, false);
        ShowParticleSystem(TrailParticles, false);
        status = newStatus;

        switch (status)
        {
            case Status.Following:
                AttackClip.Stop();
                TrailClip.Play();
                TrailClip.volume = 1;
                statusTimer = ReloadAttackTime;
                Rigidbody.isKinematic = false;
                Collider.isTrigger = false;
                ShowParticleSystem(TrailParticles,true );

                break;
            case Status.PreparingAttack:
                statusTimer = PrepareAttackTime;
                break;
            case Status.BeginAttacking:
                CameraScript.Instance.CameraShake(1,0,2,0);
                statusTimer = AttackTime;
                // Jumps to the target's position at this moment, so the strike lands where the car
                // was when preparation ended.
                transform.position = target.position;
                ShowParticleSystem(AreaParticles, true);
                AreaParticles.Play();
                break;
            case Status.Attacking:
                TrailClip.Stop();
                AttackClip.Play();
                statusTimer = EndAttackTime;
                // Starts at the lower position so EndAttack can raise it.
                Graphics.transform.localPosition = Vector3.up * RendererLowerPosition;
                Graphics.gameObject.SetActive(true);
                DeadlyTrigger.TriggerEnabled = true;
                ShowParticleSystem(AreaParticles, true);
                break;
            case Status.Wait:
                TrailClip.Stop();
                AttackClip.Stop();
                break;

        }

    }

    public void ShowParticleSystem(ParticleSystem ps, bool show)
    {
        if (ps != null)
        {
            if (show)
            {
                var emission = ps.emission;
                emission.enabled = true;
            }
            else
            {
                var emission = ps.emission;
                emission.enabled = false;
            }
        }
    }


    protected bool TryTeleport()
    {
        // Aims 92 units ahead along the car's facing and asks EnemyManager for a walkable spot for
        // that point. The move is refused if an undestructable-layer collider lies within 20 units
        // of the spot.
        var car = CarScript.Instance.transform;
        Vector3 point = car.position + car.forward*92;

        Vector3 pos;
        Quaternion rot;
        if (EnemyManager.Instance.WalkablePointToSpawn(point, car, out pos, out rot))
        {
            if(!Physics.CheckSphere(pos,20, GameLayers.UndestructableLayer.Mask))
            {
                transform.position = pos;
                return true;
            }
           
        }
        return false;
    }

}
