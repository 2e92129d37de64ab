/*
 * Runs one enemy car: it tracks damage and health, drives engine sound and smoke, reacts to
 * collisions, pools and blasts, and explodes once damage reaches its limit. Unity calls Awake,
 * then OnEnable, then Start, which sets up sound and effects and ends by calling Init, the method
 * that resets every per-life value. While enabled, the car sits in a static registry keyed by its
 * GameObject and is ticked through PUpdate from DefaultPUpdate instead of Update. All damage goes
 * through SetDamage. It updates health and smoke, raises OnCarDamaged and, at the limit, calls
 * Explode. Explode awards score, raises CarDestroyed and starts DestroyCar, which for most types
 * hands the car to EnemyManager.RecycleCar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class EnemyCar : MonoBehaviour, IPUpdate
{
    /// <summary>
    /// Signature of the static CarDestroyed event, raised from Explode with the type of the car
    /// that died.
    /// </summary>
    public delegate void CarDestroyedHandler(EnemyManager.Enemy car);

    /// <summary>
    /// Signature of EnemyTypeApproached, raised on each PUpdate while alive with this car's type
    /// and its squared distance to the player car.
    /// </summary>
    public delegate void CarApproachHandler(EnemyManager.Enemy car, float sqrDistance);

    /// <summary>
    /// Signature of OnCarDamaged: damage is the change from the previous CarDamage, not the new
    /// total, so it is negative when damage is lowered.
    /// </summary>
    public delegate void OnCarDamagedHandler(bool friendlyFire, float damage);

    /// <summary>
    /// Optional attached gear objects, shown by Init and hidden by Explode; either may be left
    /// unassigned.
    /// </summary>
    public GameObject _enemyGear;
    public GameObject _secondEnemyGear;
    /// <summary>
    /// Counts the acid pool volumes the car overlaps, so leaving one of two overlapping pools does
    /// not end acid damage.
    /// </summary>
    private int acidPoolsCounter;

    /// <summary>
    /// Seconds spent in acid since the last tick; AcidPool applies damage and resets it whenever it
    /// passes one second.
    /// </summary>
    [HideInInspector] public float acidPoolTimer;

    /// <summary>
    /// Velocity magnitude refreshed by PUpdate while alive; it drives engine pitch.
    /// </summary>
    [HideInInspector] public float actualSpeed;

    [AssignAutomatically(AssignAutomatically.SearchIn.This)]
    public CarAIControl CarAIControl;

    [AssignAutomatically(AssignAutomatically.SearchIn.This)]
    public CarController CarController;

    #region Variables

    /// <summary>
    /// Shared material captured in Awake and restored by Init after Explode swapped in the exploded
    /// material.
    /// </summary>
    private Material carDefaultMaterial;

    /// <summary>
    /// Type of this car; it selects the engine clip and explosion style and indexes CarScore, so
    /// its integer value must be a valid index there.
    /// </summary>
    [HideInInspector] public EnemyManager.Enemy carId;

    /// <summary>
    /// When set, hits against the Default or Undestructable layers damage this car.
    /// </summary>
    public bool DamageWithWall;

    /// <summary>
    /// Damage capacity copied into CarMaxDamage by Init; deadly acid also uses three times this
    /// value.
    /// </summary>
    public int CarResistance;
    /// <summary>
    /// Speed that CarThrust sets along the car's forward direction.
    /// </summary>
    public int CarStartThrust;

    [AssignAutomatically(AssignAutomatically.SearchIn.This)]
    public Collider Collider;

    /// <summary>
    /// When set, no shown method changes Rigidbody.constraints: CarStart, CarStop, StopForSeconds,
    /// OnCollisionStay and the PUpdate release all check it.
    /// </summary>
    public bool DisableConstraintChanges;
    private AudioSource engineSound;

    /// <summary>
    /// Allows damage from collisions outside the player, wall and terrain layers, and lets a
    /// Gargantua take hits from other enemy cars.
    /// </summary>
    public bool FriendlyFire = true;

    /// <summary>
    /// Fraction of capacity left, set to 1 by Init; SetDamage recomputes it only while the game
    /// status is During.
    /// </summary>
    public float health;
    private int icePoolsCounter;
    /// <summary>
    /// Score added to playerScore when a car explodes, indexed by the integer value of carId; it
    /// has 14 entries, so valid indices are 0 to 13.
    /// </summary>
    private static int[] CarScore = {55, 105, 90, 105, 110, 160, 55, 320, 0, 5, 0, 10, 10, 20};
    private bool insideAcidPool;
    /// <summary>
    /// When set, SetDamage returns at once, including the zero-damage reset made by Init.
    /// </summary>
    public bool Invulnerabile;

    /// <summary>
    /// True from Awake until Init, and again after Explode or OnDisable; PUpdate skips its
    /// alive-only work while it is set.
    /// </summary>
    public bool IsDead;
    /// <summary>
    /// Pitch bounds chosen per type in Start and interpolated by speed in PUpdate.
    /// </summary>
    private float maxPitch;
    private float minPitch;

    /// <summary>
    /// Angular drag saved by ReduceAdherence so it can be restored after a slip.
    /// </summary>
    [HideInInspector] public float oldAngularDrag;
    private ParticleSystem particles;

    [AssignAutomatically(AssignAutomatically.SearchIn.Children, "CarMesh")]
    public Renderer Renderer;

    /// <summary>
    /// Seconds the wheels have reported disabled while the AI is active; PUpdate destroys the car
    /// after 1.5 s of this.
    /// </summary>
    private float reverseCarTimer;

    [AssignAutomatically(AssignAutomatically.SearchIn.This)]
    public Rigidbody Rigidbody;

    /// <summary>
    /// Static, so every subscriber hears about every enemy car that explodes.
    /// </summary>
    public static event CarDestroyedHandler CarDestroyed;

    public static event CarApproachHandler EnemyTypeApproached;

    /// <summary>
    /// Raised by SetDamage at the limit, by a Deadly collision, and by a Deadly acid pool when the
    /// game status is Finish.
    /// </summary>
    public event Action OnDeath;

    /// <summary>
    /// Raised at the very end of Init, after every reset has been applied.
    /// </summary>
    public event Action OnInit;

    public event OnCarDamagedHandler OnCarDamaged;

    private float soundCounter;
    /// <summary>
    /// Time the constraints have been set without a break.
    /// </summary>
    private float stopForSecondsTimer;

    //Time after calling teleport
    protected float teleportTimer;

    /// <summary>
    /// Total damage so far. SetDamage replaces it, and EnterInAcidPool also adds to it directly
    /// without the health and event updates.
    /// </summary>
    public float CarDamage { get; private set; }
    /// <summary>
    /// Capacity set from CarResistance in Init and used as the divisor for health. If CarResistance
    /// is zero, the zero damage written by Init already meets the limit, so during play the car
    /// explodes straight away.
    /// </summary>
    public int CarMaxDamage { get; protected set; }

    /// <summary>
    /// Seconds left of StunFor; when it runs out, PUpdate sets MaxSpeedMultiplier back to 1.
    /// </summary>
    public float stunnedTimer;
    /// <summary>
    /// While set, NitroSpeedController ramps speed and torque. It clears itself once top speed is
    /// back at normalSpeed.
    /// </summary>
    public bool nitroEnabled;

    /// <summary>
    /// Upper targets the nitro ramp climbs towards while the nitro particle emits.
    /// </summary>
    [HideInInspector] public float nitroSpeed;

    [HideInInspector] public float nitroTorque;

    /// <summary>
    /// Controller values captured in Awake, before any nitro change; ramps and resets return to
    /// them.
    /// </summary>
    [HideInInspector] public float normalSpeed;

    [HideInInspector] public float normalTorque;

    private float targetSpeed;
    private float targetTorque;

    /// <summary>
    /// Decremented when a nitro particle is destroyed and zeroed by ResetNitroController.
    /// </summary>
    [HideInInspector] public int nitroParticleCount;
    private ParticleSystem n2oParticle;

    /// <summary>
    /// Enabled cars keyed by their GameObject, filled in OnEnable and emptied in OnDisable, so
    /// collision code can map a collider's object to its EnemyCar. Dictionary.Add throws on a
    /// duplicate key, so each enable must be matched by a disable.
    /// </summary>
    private static readonly Dictionary<GameObject, EnemyCar> activeCars = new Dictionary<GameObject, EnemyCar>(16);

    /// <summary>
    /// Smoke systems created once in Start; their emission is switched on and off instead of being
    /// created again.
    /// </summary>
    protected ParticleSystem whiteSmokeParticle;
    protected ParticleSystem blackSmokeParticle;
    protected ParticleSystem deathSmokeParticle;

    /// <summary>
    /// Scene whose wheel effect is installed. It starts as Main, so SetLevelEffect builds nothing
    /// in Main and builds on the first enable in any other scene.
    /// </summary>
    protected GameManager.GameScene loadedEffectScene = GameManager.GameScene.Main;

    #endregion

    #region Methods

    /// <summary>
    /// Marks the car dead so PUpdate does nothing until Init runs, and captures normal speed and
    /// torque before any nitro change.
    /// </summary>
    protected void Awake()
    {
        carDefaultMaterial = Renderer.sharedMaterial;

        IsDead = true;

        // Registers this car with the NytroLauncher when that is the active gear.
        if (Singleton<GameManager>.Instance.activeGear.GetComponent<NytroLauncher>() != null)
        {
            Singleton<GameManager>.Instance.activeGear.GetComponent<NytroLauncher>().SetUp(this);
        }

        normalSpeed = CarController.m_Topspeed;
        normalTorque = CarController.m_FullTorqueOverAllWheels;
    }

    /// <summary>
    /// Per-frame tick from DefaultPUpdate while enabled. Only living cars run the stun countdown,
    /// constraint release, sound cooldown, engine pitch, stuck check, acid damage and approach
    /// event. Teleport checks and the nitro ramp also run after death.
    /// </summary>
    public void PUpdate()
    {
        if (IsDead == false)
        {
            if (stunnedTimer > 0f)
            {
                stunnedTimer -= Time.deltaTime;

                if (stunnedTimer <= 0f)
                {
                    CarController.MaxSpeedMultiplier = 1f;
                }
            }

            // The timer only counts while constraints are set and changes are allowed; any frame
            // without constraints resets it.
            if (DisableConstraintChanges == false && Rigidbody.constraints != RigidbodyConstraints.None)
            {
                stopForSecondsTimer += Time.deltaTime;

                // Constraints set by CarStop or collisions are cleared after more than one second
                // has passed in this state.
                if (stopForSecondsTimer > 1f)
                {
                    Rigidbody.constraints = RigidbodyConstraints.None;
                }
            }
            else
            {
                stopForSecondsTimer = 0f;
            }

            // Caps just past one second. OnCollisionEnter plays crash sounds only after this
            // passes 1, so a car is silent on impact for its first second alive.
            if (soundCounter <= 1f)
            {
                soundCounter += Time.deltaTime;
            }

            actualSpeed = Rigidbody.velocity.magnitude;

            if (engineSound)
            {
                // Mathf.Lerp clamps its factor, so pitch moves from minPitch at rest to maxPitch
                // at 36 units per second and stays there; for example 18 with bounds 0.2 and 0.6
                // gives 0.4.
                engineSound.pitch = Mathf.Lerp(minPitch, maxPitch, actualSpeed / 36f);
            }

            // Counts while the controller reports its wheels disabled but the AI is still enabled.
            if (CarController.WheelsEnabled == false && CarAIControl.enabled)
            {
                reverseCarTimer += Time.deltaTime;
            }
            else
            {
                reverseCarTimer = 0f;
            }

            // Each frame past 1.5 s adds 999 damage, so even a large capacity is reached in a few
            // frames; a capacity of 1500 takes two.
            if (reverseCarTimer > 1.5f)
            {
                AddDamage(999, true);
            }

            if (insideAcidPool)
            {
                AcidPool();
            }

            // Sent every frame; listeners compare the squared distance themselves.
            if (EnemyTypeApproached != null)
            {
                EnemyTypeApproached(carId, (transform.position - CarScript.Instance.transform.position).sqrMagnitude);
            }
        }
        else
        {
            soundCounter = 0f;
            reverseCarTimer = 0f;
        }

        // Distance requests are limited by teleportTimer to one every 5 s, while the out-of-bounds
        // request below forces its way through.
        if (TeleportCar)
        {
            if (teleportTimer > 0f)
            {
                teleportTimer -= Time.deltaTime;
            }

            Vector3 enemyPosition = transform.position;
            float sqrDistance = (enemyPosition - CarScript.Instance.transform.position).sqrMagnitude;
            // Comparing squares avoids a square root: a TeleportDistance of 120 gives a threshold
            // of 14400.
            float teleportSqrDistance = TeleportDistance * TeleportDistance;

            if (sqrDistance > teleportSqrDistance)
            {
                RequestTeleport();
            }

            // out of bounds
            if (enemyPosition.y < -10f || enemyPosition.y > 30)
            {
                RequestTeleport(true);
            }
        }

        // The nitro ramp only runs when the active gear's subcategory is NytroLauncher.
        if (Singleton<GameManager>.Instance.activeGear.GetComponent<GearScript>() != null &&
            Singleton<GameManager>.Instance.activeGear.GetComponent<GearScript>().subCategory == GearScript.SubCategory.NytroLauncher
        )
        {
            NitroSpeedController();
        }
    }

    /// <summary>
    /// Moves top speed and torque by Time.deltaTime each frame, which is one unit per second,
    /// towards the nitro targets while the nitro particle emits and back to normal afterwards.
    /// Going from 100 to 110 takes ten seconds. When top speed is back at normalSpeed, the particle
    /// child is destroyed and nitro is switched off.
    /// </summary>
    public void NitroSpeedController()
    {
        var gearScript = Singleton<GameManager>.Instance.activeGear.gameObject.GetComponent<GearScript>();

        // Instances are found by the prefab name plus the "(Clone)" suffix that Unity gives
        // instantiated copies.
        if (transform.Find(gearScript.optionalParticle.gameObject.name + "(Clone)") != null)
        {
            n2oParticle = transform.Find(gearScript.optionalParticle.gameObject.name + "(Clone)").GetComponent<ParticleSystem>();
        }

        if (nitroEnabled)
        {
            if (transform.Find(n2oParticle.name).GetComponent<ParticleSystem>().isEmitting)
            {
                //Increassing acceleration
                if (CarController.m_Topspeed < nitroSpeed)
                {
                    CarController.m_Topspeed += Time.deltaTime;
                    if (CarController.m_Topspeed > nitroSpeed)
                    {
                        CarController.m_Topspeed = nitroSpeed;
                    }
                }

                //Increassing torque
                if (CarController.m_FullTorqueOverAllWheels < nitroTorque)
                {
                    CarController.m_FullTorqueOverAllWheels += Time.deltaTime;
                    if (CarController.m_FullTorqueOverAllWheels > nitroTorque)
                    {
                        CarController.m_FullTorqueOverAllWheels = nitroTorque;
                    }
                }
            }
            else
            {
                //Decreassing acceleration
                if (CarController.m_Topspeed > normalSpeed)
                {
                    CarController.m_Topspeed -= Time.deltaTime;
                    if (CarController.m_Topspeed < normalSpeed)
                    {
                        CarController.m_Topspeed = normalSpeed;
                    }
                }

                //Decreassing torque
                if (CarController.m_FullTorqueOverAllWheels > normalTorque)
                {
                    CarController.m_FullTorqueOverAllWheels -= Time.deltaTime;
                    if (CarController.m_FullTorqueOverAllWheels < normalTorque)
                    {
                        CarController.m_FullTorqueOverAllWheels = normalTorque;
                    }
                }

                //Destroy n2o particle
                if (CarController.m_Topspeed == normalSpeed)
                {
                    DestroyImmediate(transform.Find(n2oParticle.name).gameObject);
                    nitroParticleCount--;
                    nitroEnabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Called from Init. It removes any leftover nitro particle child and, when the NytroLauncher
    /// gear is active, restores the normal controller values and registers with the launcher again.
    /// </summary>
    public void ResetNitroController()
    {
        if (Singleton<GameManager>.Instance.activeGear.gameObject.GetComponent<GearScript>() != null)
        {
            var gearScript = Singleton<GameManager>.Instance.activeGear.gameObject.GetComponent<GearScript>();

            if (gearScript.optionalParticle != null && transform.Find(gearScript.optionalParticle.gameObject.name + "(Clone)") != null)
            {
                n2oParticle = transform.Find(gearScript.optionalParticle.gameObject.name + "(Clone)").GetComponent<ParticleSystem>();

                DestroyImmediate(transform.Find(n2oParticle.name).gameObject);
            }
        }

        //Reset nytro launcher if equipped
        if (Singleton<GameManager>.Instance.activeGear.GetComponent<GearScript>() != null &&
             Singleton<GameManager>.Instance.activeGear.GetComponent<GearScript>().subCategory == GearScript.SubCategory.NytroLauncher
        )
        {
            //Reset speed and torque
            CarController.m_Topspeed = normalSpeed;
            CarController.m_FullTorqueOverAllWheels = normalTorque;

            //Reset default activeGear to prevent n2o reseting not to n2o after respawn
            if (Singleton<GameManager>.Instance.activeGear.GetComponent<NytroLauncher>() != null)
            {
                Singleton<GameManager>.Instance.activeGear.GetComponent<NytroLauncher>().SetUp(this);
            }

            //Reset n2o
            nitroParticleCount = 0;
            nitroEnabled = false;
        }
    }

    /// <summary>
    /// Returns false for any object that is not an enabled enemy car, including child objects of
    /// one.
    /// </summary>
    public static bool GetCar(GameObject go, out EnemyCar script)
    {
        return activeCars.TryGetValue(go, out script);
    }

    /// <summary>
    /// Subtracts the same offset from every registered car's position, so all enemies move
    /// together.
    /// </summary>
    public static void MoveAllCars(Vector3 offset)
    {
        foreach (KeyValuePair<GameObject, EnemyCar> activeCar in activeCars)
        {
            activeCar.Value.transform.position -= offset;
        }
    }

    /// <summary>
    /// On the first enable, Start has not run yet, so engineSound is still null and only later
    /// enables restart the sound here.
    /// </summary>
    protected void OnEnable()
    {
        activeCars.Add(gameObject, this);

        DefaultPUpdate.AddDynamicPUpdate(this);

        SetLevelEffect();
        if (engineSound != null)
        {
            engineSound.Play();
        }
    }

    /// <summary>
    /// Unregisters the car and marks it dead, so a disabled car is never looked up or ticked.
    /// </summary>
    protected void OnDisable()
    {
        activeCars.Remove(gameObject);

        DefaultPUpdate.RemoveDynamicPUpdate(this);

        IsDead = true;

        if (engineSound != null)
        {
            engineSound.Stop();
        }
    }

    /// <summary>
    /// Runs once, after the first OnEnable. The smoke systems must exist before Init switches them
    /// off. Types not listed keep the clip already on the AudioSource, and their pitch bounds stay
    /// at the default of zero.
    /// </summary>
    protected void Start()
    {
        whiteSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarWhiteSmoke, gameObject);
        blackSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarBlackSmoke, gameObject);
        deathSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarDeathSmoke, gameObject);
        engineSound = GetComponent<AudioSource>();
        switch (carId)
        {
            case EnemyManager.Enemy.DeathBuggy:
            case EnemyManager.Enemy.FireWall:
            case EnemyManager.Enemy.DeathBuggyAlt:
            case EnemyManager.Enemy.CommonA:
            case EnemyManager.Enemy.CommonB:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[3];
                minPitch = 0.2f;
                maxPitch = 0.6f;
                break;
            case EnemyManager.Enemy.BossFoot:
            case EnemyManager.Enemy.GiftCar:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[14];
                minPitch = 0.2f;
                maxPitch = 0.7f;
                break;
            case EnemyManager.Enemy.SoundBarrier:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[5];
                minPitch = 0.4f;
                maxPitch = 0.9f;
                break;
            case EnemyManager.Enemy.PeaceBringer:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[10];
                minPitch = 0.3f;
                maxPitch = 0.7f;
                break;
            case EnemyManager.Enemy.Leviathan:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[19];
                minPitch = 0.3f;
                maxPitch = 0.7f;
                break;
        }

        engineSound.volume = 0.1f;
        engineSound.maxDistance = 500f;
        engineSound.loop = true;
        engineSound.Play();

        // Runs last, so the sound and effects set up above are ready to be reset.
        Init();
    }

    /// <summary>
    /// Starts a life. CarMaxDamage is set before SetDamage so health uses the new capacity. During
    /// play, the zero-damage call raises OnCarDamaged with minus the old total, so a previous total
    /// of 80 reports -80.
    /// </summary>
    public void Init()
    {
        if (Singleton<GameManager>.Instance.activeGear.GetComponent<GearScript>() != null &&
            Singleton<GameManager>.Instance.activeGear.GetComponent<GearScript>().subCategory == GearScript.SubCategory.NailsRain
        )
        {
            // The NailsRain gear starts the looping sparkle cleanup.
            StartCoroutine(CheckForSparkles());
        }

        CarAIControl.SetTarget(Singleton<EnemyManager>.Instance.GetRandomSocket());
        IsDead = false;
        CarMaxDamage = CarResistance;
        SetDamage(0, true);
        // Set directly because SetDamage only recomputes health during play.
        health = 1;
        ResetNitroController();
        reverseCarTimer = 0f;

        ShowParticleSystem(whiteSmokeParticle, false);
        ShowParticleSystem(blackSmokeParticle, false);
        // Clears and stops the death smoke left over from the previous explosion.
        PlayParticleSystem(deathSmokeParticle, false);

        if (_enemyGear)
        {
            _enemyGear.SetActive(true);
        }

        if (_secondEnemyGear)
        {
            _secondEnemyGear.SetActive(true);
        }

        Renderer.sharedMaterial = carDefaultMaterial;

        insideAcidPool = false;
        icePoolsCounter = 0;
        acidPoolsCounter = 0;
        // Grip and AI flags are reset so slips, ice and confusion from the last life do not carry
        // over.
        CarController.SetGrip(true);
        CarAIControl.confused = false;
        CarAIControl.randomMovement = false;

        CarStart();

        if (OnInit != null)
        {
            OnInit();
        }
    }

    /// <summary>
    /// Releases all constraints unless DisableConstraintChanges is set.
    /// </summary>
    public void CarStart()
    {
        if (DisableConstraintChanges == false)
        {
            Rigidbody.constraints = RigidbodyConstraints.None;
        }
    }

    /// <summary>
    /// Freezes vertical position and X and Z rotation, so the car can only slide on the ground
    /// plane and turn on Y. PUpdate releases this after more than one second.
    /// </summary>
    public void CarStop()
    {
        if (DisableConstraintChanges == false)
        {
            Rigidbody.constraints = RigidbodyConstraints.FreezePositionY |
                                    RigidbodyConstraints.FreezeRotationX |
                                    RigidbodyConstraints.FreezeRotationZ;
        }
    }

    /// <summary>
    /// Replaces the total rather than adding to it. With CarMaxDamage 100, a total of 60 gives
    /// health 0.4 and white smoke, 80 gives 0.2 and black smoke, and 100 explodes. Outside During,
    /// only the total is stored.
    /// </summary>
    public void SetDamage(float damage, bool friendlyFire)
    {
        if (Invulnerabile)
        {
            return;
        }

        float damageDealt = damage - CarDamage;
        CarDamage = damage;

        if (GameManager.gameStatus == GameManager.GameStatus.During)
        {
            // CarDamage is a float, so this is float division even though CarMaxDamage is an int.
            health = (CarMaxDamage - CarDamage) / CarMaxDamage;

            if (health < 0.5f)
            {
                ShowParticleSystem(whiteSmokeParticle, true);
            }

            if (health < 0.25f)
            {
                ShowParticleSystem(whiteSmokeParticle, false);
                ShowParticleSystem(blackSmokeParticle, true);
            }

            // Explode acts only the first time, but OnDeath is raised on every call that finds the
            // total at or past the limit.
            if (CarDamage >= CarMaxDamage)
            {
                ShowParticleSystem(blackSmokeParticle, false);

                CarStop();
                Explode();

                if (OnDeath != null)
                {
                    OnDeath();
                }
            }

            if (OnCarDamaged != null)
            {
                OnCarDamaged(friendlyFire, damageDealt);
            }
        }
    }

    /// <summary>
    /// Adds to the current total through SetDamage; without a flag, the hit does not count as
    /// friendly fire.
    /// </summary>
    public void AddDamage(float damage, bool friendlyFire = false)
    {
        SetDamage(CarDamage + damage, friendlyFire);
    }

    /// <summary>
    /// Only switches emission, so particles already alive finish and the system keeps playing.
    /// </summary>
    public void ShowParticleSystem(ParticleSystem ps, bool show)
    {
        if (ps != null)
        {
            if (show)
            {
                ParticleSystem.EmissionModule emissionModule = ps.emission;

                emissionModule.enabled = true;
            }
            else
            {
                ParticleSystem.EmissionModule emissionModule = ps.emission;

                emissionModule.enabled = false;
            }
        }
    }

    /// <summary>
    /// Clears live particles before stopping, so hiding is immediate instead of waiting for them to
    /// fade.
    /// </summary>
    public void PlayParticleSystem(ParticleSystem ps, bool play)
    {
        if (ps != null)
        {
            if (play)
            {
                ps.Play();
            }
            else
            {
                ps.Clear();
                ps.Stop();
            }
        }
    }

    /// <summary>
    /// Acts once per life thanks to the IsDead guard. A Gargantua runs an area blast, Man uses its
    /// own particle and no death smoke, and every other type gets the standard car explosion and
    /// sound.
    /// </summary>
    public void Explode()
    {
        if (IsDead == false)
        {
            CarController.SetGrip(true);

            if (carId == EnemyManager.Enemy.Gargantua)
            {
                GargantuaExplosion();
            }
            else if (carId == EnemyManager.Enemy.Man)
            {
                Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.HomoExplosion, transform.position);
            }
            else
            {
                Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarExplosion, transform.position, gameObject);

                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, transform.position);
            }

            Renderer.sharedMaterial = Singleton<GameManager>.Instance.explodedMaterial;

            if (carId != EnemyManager.Enemy.Man)
            {
                PlayParticleSystem(deathSmokeParticle, true);
            }

            if (_enemyGear)
            {
                _enemyGear.SetActive(false);
            }

            if (_secondEnemyGear)
            {
                _secondEnemyGear.SetActive(false);
            }

            Singleton<GameManager>.Instance.playerScore += CarScore[(int) carId];

            if (CarDestroyed != null)
            {
                CarDestroyed(carId);
            }

            Singleton<UnlockableManager>.Instance.EnemyDestructionTrigger((int) carId);

            // Set after the events, so CarDestroyed listeners still see the car as alive.
            IsDead = true;

            StartCoroutine(DestroyCar(this));

            // Arena kills are counted only during play and only for cars that were not inside
            // acid.
            if (GameManager.LoadedGameScene == GameManager.GameScene.Arena &&
                GameManager.gameStatus == GameManager.GameStatus.During &&
                insideAcidPool == false
            )
            {
                Singleton<Arena>.Instance.kills++;

                if (Singleton<Arena>.Instance.enemiesSpawnFactor == Arena.SpawnFactor.ByKills)
                {
                    Singleton<ArenaKillManager>.Instance.KillManager();
                }
            }
        }
    }

    /// <summary>
    /// Hides the collider and mesh at once, except for a Gargantua. It then waits the explosion
    /// duration plus this car's death smoke duration before recycling; 2 s plus 3 s gives 5 s.
    /// GiftCar and Gargantua are not recycled.
    /// </summary>
    public IEnumerator DestroyCar(EnemyCar car)
    {
        if (car.carId != EnemyManager.Enemy.Gargantua)
        {
            car.GetComponent<Collider>().enabled = false;
            car.Renderer.gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(Singleton<ParticleManager>.Instance.pCarExplosion.GetComponent<ParticleSystem>().main.duration);

        yield return new WaitForSeconds(deathSmokeParticle.main.duration);

        if (car.carId != EnemyManager.Enemy.GiftCar && car.carId != EnemyManager.Enemy.Gargantua)
        {
            Singleton<EnemyManager>.Instance.RecycleCar(car);
        }
    }

    /// <summary>
    /// A later call replaces both the timer and the multiplier of an earlier one.
    /// </summary>
    public void StunFor(float time, float maxSpeedMultiplier = 0.5f)
    {
        CarController.MaxSpeedMultiplier = maxSpeedMultiplier;
        stunnedTimer = time;
    }

    public void StopFor(float seconds)
    {
        if (IsDead == false)
        {
            StartCoroutine(StopForSeconds(seconds));
        }
    }

    /// <summary>
    /// Whether the car is alive is checked when the delay ends, not when this is called.
    /// </summary>
    public void StopForDelayed(float seconds, float delay)
    {
        Utils.CallDelayCoroutine(() =>
        {
            if (IsDead == false)
            {
                StartCoroutine(StopForSeconds(seconds));
            }
        }, delay);
    }

    /// <summary>
    /// A slip also turns on random movement and zeroes angular drag for 2 s. randomMovement stays
    /// on until a call without slip or the next Init.
    /// </summary>
    public void ChangeDir(float seconds, bool slip)
    {
        if (IsDead == false)
        {
            if (slip)
            {
                CarAIControl.randomMovement = true;
                StartCoroutine(ReduceAdherence(2));
            }
            else
            {
                CarAIControl.randomMovement = false;
            }

            StartCoroutine(ChangeDirection(seconds));
        }
    }

    /// <summary>
    /// Freezes vertical position and X rotation only, leaving Z rotation free unlike CarStop. For
    /// stops longer than one second, PUpdate's release clears the constraints after about one
    /// second.
    /// </summary>
    public IEnumerator StopForSeconds(float seconds)
    {
        if (IsDead == false && DisableConstraintChanges == false)
        {
            Rigidbody.constraints = RigidbodyConstraints.FreezePositionY |
                                    RigidbodyConstraints.FreezeRotationX;
        }

        yield return new WaitForSeconds(seconds);

        if (IsDead == false && DisableConstraintChanges == false)
        {
            Rigidbody.constraints = RigidbodyConstraints.None;
        }
    }

    /// <summary>
    /// If calls overlap, the first to finish clears confused for all of them.
    /// </summary>
    public IEnumerator ChangeDirection(float seconds)
    {
        CarAIControl.confused = true;

        yield return new WaitForSeconds(seconds);

        CarAIControl.confused = false;
    }

    public IEnumerator ReduceAdherence(float seconds)
    {
        // The current drag is saved here and restored after the wait; a slip that starts while
        // an earlier one has it at zero keeps the saved drag.
        if (Rigidbody.angularDrag != 0) oldAngularDrag = Rigidbody.angularDrag;

        Rigidbody.angularDrag = 0;

        yield return new WaitForSeconds(seconds);

        Rigidbody.angularDrag = oldAngularDrag;
    }

    /// <summary>
    /// A Gargantua takes a flat 80 per hit from the player car or, with FriendlyFire, from enemy
    /// cars, in addition to the general damage below. Any collision after the game finishes blows
    /// it up.
    /// </summary>
    protected void OnCollisionEnter(Collision collision)
    {
        int layer = collision.collider.gameObject.layer;

        if (carId == EnemyManager.Enemy.Gargantua)
        {
            if (layer == GameLayers.CarsLayer.Value ||
                (FriendlyFire && layer == GameLayers.EnemyCarsLayer.Value)
            )
            {
                AddDamage(80, layer == GameLayers.EnemyCarsLayer.Value);
            }

            if (GameManager.gameStatus == GameManager.GameStatus.Finish)
            {
                Explode();
            }
        }

        if (GameManager.gameStatus == GameManager.GameStatus.During &&
            layer != GameLayers.TerrainRampLayer.Value &&
            layer != GameLayers.TerrainLayer.Value &&
            layer != GameLayers.TerrainWalkLayer.Value
        )
        {
            // Other masses are scaled by 1/1000, and 1 is used without a rigidbody. At impact
            // speed 20, carBaseDamage 10, mass 1500 and impactMultiplier 1, the damage is round(30
            // × 1.5) = 45.
            float carMass;

            if (collision.collider.attachedRigidbody)
            {
                carMass = collision.collider.attachedRigidbody.mass / 1000f;
            }
            else
            {
                carMass = 1;
            }

            if (layer == GameLayers.CarsLayer.Value)
            {
                AddDamage(Mathf.RoundToInt((collision.relativeVelocity.magnitude + CarScript.Instance.carBaseDamage) * carMass *
                                           GameParams.impactMultiplier), false);

                // A slow player car pins this car with CarStop instead of knocking it along.
                if (CarScript.Instance.actualSpeed < 10f)
                {
                    CarStop();
                }
            }
            else if (layer == GameLayers.DefaultLayer.Value || layer == GameLayers.UndestructableLayer.Value)
            {
                if (DamageWithWall)
                {
                    AddDamage(Mathf.RoundToInt(collision.relativeVelocity.magnitude * carMass * GameParams.impactMultiplier), true);
                }
            }
            else
            {
                if (FriendlyFire)
                {
                    AddDamage(Mathf.RoundToInt(collision.relativeVelocity.magnitude * carMass * GameParams.impactMultiplier), true);
                }
            }

            // Impacts faster than 35 use the big crash sound at lower volume.
            if (soundCounter > 1f)
            {
                if (collision.relativeVelocity.magnitude > 35f)
                {
                    Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.BigCrash, 0.25f, transform.position);
                }
                else
                {
                    Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Crash, 0.5f, transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Freezes vertical position and X rotation on every physics step of contact with a slow player
    /// car. A Deadly-tagged collider destroys a living car.
    /// </summary>
    protected void OnCollisionStay(Collision collision)
    {
        int layer = collision.collider.gameObject.layer;

        if (IsDead == false && layer == GameLayers.CarsLayer.Value && CarScript.Instance.actualSpeed < 10f && DisableConstraintChanges == false)
        {
            Rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX;
        }

        if (collision.collider.tag == "Deadly" && IsDead == false)
        {
            CarStop();
            Explode();

            if (OnDeath != null)
            {
                OnDeath();
            }
        }
    }

    /// <summary>
    /// Impulse of 7500 from the explosive's position with radius 10 and no upward lift.
    /// </summary>
    public void ExplosiveTriggered(Explosive explosive)
    {
        AddDamage(GameParams.barrelDamage, false);
        Rigidbody.AddExplosionForce(7500, explosive.transform.position, 10, 0, ForceMode.Impulse);
    }

    /// <summary>
    /// The first entry sets the tick damage. GameParams.acidPoolDamage is a shared static, so this
    /// also changes the tick for every other car in acid. A Deadly pool sets it to three times this
    /// car's resistance, for example 300 for 100, and adds it to CarDamage at once.
    /// </summary>
    public void EnterInAcidPool(AcidPool acidPool)
    {
        acidPoolsCounter++;

        if (!insideAcidPool)
        {
            if (acidPool.tag == "Deadly")
            {
                CarStop();

                GameParams.acidPoolDamage = CarResistance * 3;

                CarDamage += GameParams.acidPoolDamage;

                // During play, the next AcidPool tick goes through SetDamage, which finds the
                // total over the limit and explodes the car within about a second.
                if (GameManager.gameStatus == GameManager.GameStatus.Finish)
                {
                    CarStop();
                    Explode();

                    if (OnDeath != null)
                    {
                        OnDeath();
                    }
                }
            }
            else
            {
                GameParams.acidPoolDamage = 5;
            }

            if (acidPool.fire)
            {
                Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageFlamethrower, transform.position, gameObject);
            }
            else
            {
                Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageWhiteSmoke, transform.position, gameObject);
            }

            insideAcidPool = true;
        }
    }

    /// <summary>
    /// Clamped at zero, so an exit without a matching entry cannot leave the counter negative.
    /// </summary>
    public void ExitAcidPool(AcidPool acidPool)
    {
        acidPoolsCounter--;

        if (acidPoolsCounter <= 0)
        {
            acidPoolsCounter = 0;
            insideAcidPool = false;
        }
    }

    /// <summary>
    /// Checks a 15-unit sphere. Other enemy cars take 20 damage, a Gargantua taking none, and every
    /// enemy car gets an outward impulse of 50000. The player adds 20 to GameManager.carDamage.
    /// Only colliders whose own GameObject is a registered car count, once per matching collider.
    /// </summary>
    private void GargantuaExplosion()
    {
        Collider[] cols = Physics.OverlapSphere(transform.position, 15);

        Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarBigExplosion, transform.position);

        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.GargantuaExplosion, 0.2f, transform.position, true);

        for (int i = 0; i < cols.Length; ++i)
        {
            GameObject car = cols[i].gameObject;
            int carLayer = car.layer;

            if (carLayer == GameLayers.EnemyCarsLayer.Value && car != gameObject)
            {
                if (GetCar(car, out var enemyCar))
                {
                    if (enemyCar.carId != EnemyManager.Enemy.Gargantua)
                    {
                        enemyCar.AddDamage(20, true);
                    }

                    var forceDir = car.transform.position - transform.position;
                    var force = forceDir.normalized * 50000;
                    enemyCar.Rigidbody.AddForce(force, ForceMode.Impulse);
                }
            }
            else if (carLayer == GameLayers.CarsLayer.Value && CarScript.GetCar(car, out var playerCar))
            {
                Singleton<GameManager>.Instance.carDamage += 20f;
                playerCar.OnHit();
                var forceDir = car.transform.position - transform.position;
                var force = forceDir.normalized * 50000;
                playerCar.Rigidbody.AddForce(force, ForceMode.Impulse);
            }
        }
    }

    /// <summary>
    /// Damages once per second spent in acid; the timer is not reset on exit, so partial seconds
    /// carry over.
    /// </summary>
    private void AcidPool()
    {
        acidPoolTimer += Time.deltaTime;

        if (acidPoolTimer > 1)
        {
            AddDamage(GameParams.acidPoolDamage, true);
            acidPoolTimer = 0f;
        }
    }

    /// <summary>
    /// Replaces the current velocity rather than adding to it.
    /// </summary>
    public void CarThrust()
    {
        Rigidbody.velocity = transform.forward * CarStartThrust;
    }

    /// <summary>
    /// Each request, forced or not, restarts the 5 s lockout used by distance requests.
    /// </summary>
    public void RequestTeleport(bool forceTeleport = false)
    {
        if (teleportTimer <= 0 || forceTeleport)
        {
            teleportTimer = 5f;

            Singleton<EnemyManager>.Instance.RequestTeleport(this);
        }
    }

    #region Parameters

    public float MinTeleportRequestTime = 5f;

    /// <summary>
    /// When cleared, PUpdate makes no teleport requests at all.
    /// </summary>
    public bool TeleportCar = true;

    /// <summary>
    /// Distance from the player car beyond which a teleport is requested.
    /// </summary>
    public float TeleportDistance = 120;

    /// <summary>
    /// When cleared, SetLevelEffect creates no wheel particle.
    /// </summary>
    public bool UseParticles = true;

    #endregion

    #region Road type

    /// <summary>
    /// Grip is removed on the first overlapping ice pool only, and the counter tracks the rest.
    /// </summary>
    public void EnterIcePool(IcePool icePool)
    {
        if (icePoolsCounter == 0)
        {
            CarController.SetGrip(false);
        }

        icePoolsCounter++;
    }

    /// <summary>
    /// Grip returns when the last pool is left; the counter is clamped at zero.
    /// </summary>
    public void ExitIcePool(IcePool icePool)
    {
        icePoolsCounter--;

        if (icePoolsCounter <= 0)
        {
            icePoolsCounter = 0;
            CarController.SetGrip(true);
        }
    }

    #endregion

    /// <summary>
    /// After each damage-explosion duration, this removes a finished sparkle clone under the car
    /// and starts itself again. Unity stops it when the object is deactivated, and Init starts it
    /// again.
    /// </summary>
    private IEnumerator CheckForSparkles()
    {
        GameObject sparkleGO = Singleton<ParticleManager>.Instance.pDamageExplosion.gameObject;

        yield return new WaitForSeconds(Singleton<ParticleManager>.Instance.pDamageExplosion.GetComponent<ParticleSystem>().main.duration);

        if (transform.Find(sparkleGO.name + "(Clone)") != null && !transform.Find(sparkleGO.name + "(Clone)").GetComponent<ParticleSystem>().isEmitting)
        {
            Destroy(transform.Find(sparkleGO.name + "(Clone)").gameObject);
        }

        StartCoroutine(CheckForSparkles());
    }

    /// <summary>
    /// Rebuilds only when the scene differs from the one last built for. It replaces the wheel
    /// particle and points every wheel's skid particles and trail prefab at the new effects.
    /// </summary>
    private void SetLevelEffect()
    {
        if (GameManager.LoadedGameScene != loadedEffectScene)
        {
            loadedEffectScene = GameManager.LoadedGameScene;

            if (particles != null)
            {
                Destroy(particles.gameObject);
            }

            if (UseParticles)
            {
                ParticleManager.Type effectType;
                switch (loadedEffectScene)
                {
                    case GameManager.GameScene.Desert:
                        effectType = ParticleManager.Type.CarSand;
                        break;
                    case GameManager.GameScene.Winter:
                        effectType = ParticleManager.Type.CarSnow;
                        break;
                    case GameManager.GameScene.Arena:
                        effectType = ParticleManager.Type.CarSand;
                        break;
                    case GameManager.GameScene.Diekar:
                        effectType = ParticleManager.Type.CarSand;
                        break;
                    case GameManager.GameScene.Clean:
                        effectType = ParticleManager.Type.CarSnow;
                        break;
                    default:
                        effectType = ParticleManager.Type.CarSand;
                        break;
                }

                particles = Singleton<ParticleManager>.Instance.WheelParticles(effectType, gameObject);

                // The new particle is moved to the car's origin.
                if (particles.gameObject.transform.localPosition != new Vector3(0, 0, 0))
                {
                    particles.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                }
            }

            if (CarController.m_WheelColliders != null)
            {
                for (int i = 0; i < CarController.m_WheelColliders.Length; i++)
                {
                    WheelCollider wheelCollider = CarController.m_WheelColliders[i];

                    if (wheelCollider != null)
                    {
                        WheelEffects wheelEffects = wheelCollider.GetComponent<WheelEffects>();
                        if (wheelEffects != null)
                        {
                            wheelEffects.skidParticles = particles;
                            wheelEffects.SkidTrailPrefab = Singleton<ParticleManager>.Instance.pCarTrails.transform;
                        }
                    }
                }
            }
        }
    }

    #endregion
}
