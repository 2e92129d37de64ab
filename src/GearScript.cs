/*
 * Mounts one piece of gear onto the player's car and runs its per-frame behaviour. Start attaches
 * the object to a car socket; for contact gear it also adds the gear's protection and damage to
 * the car's stats. Fire, drop and trigger gear are placed at a socket and then driven by PUpdate,
 * which is registered with DefaultPUpdate while the component is enabled. Fire and drop gear cycle
 * through a Search, Cooling and Firing state machine keyed on the distance to the closest enemy,
 * with fireRateTimer, shotRateTimer and cooldownTimer as shared clocks. EMP and Nuclear act only
 * when TriggerEmp or TriggerNuclear is called.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public partial class GearScript : MonoBehaviour, IPUpdate
{
    /// <summary>
    /// Projectile component of the most recent rocket, looked up right after spawning so its
    /// damage, speed and target layer can be set.
    /// </summary>
    private GearMoveTowardsPlayer rocket;

    /// <summary>
    /// Set in Awake, so when several gear objects exist it refers to the one that woke last.
    /// </summary>
    public static GearScript Instance { get; private set; }

    /// <summary>
    /// Chooses which branch of AttachSockets and PUpdate runs. Contact only changes car stats at
    /// attach time, Fire and Drop run the targeting state machine, and Trigger runs Nitro's cycle
    /// or waits for the public trigger calls.
    /// </summary>
    public enum Category
    {
        Contact,
        Drop,
        Fire,
        Trigger
    };

    /// <summary>
    /// Selects per-weapon behaviour inside each category's branch. Values not named in a switch
    /// fall to its default case; for example, Shotgun fires with the default hit-scan explosion
    /// particle.
    /// </summary>
    public enum SubCategory
    {
        NA,

        Laser,
        RPGLauncher,
        SniperRifle,
        Flamethrower,

        Oil,
        Fallout,
        Smoke,
        Mines,
        Barrel,

        EMP,
        Nitro,
        SMG,
        Shotgun,
        Nuclear,
        Waterlauncher,
        NytroLauncher,
        HeavyMetal,
        NailsRain
    };

    public enum GearDamageType
    {
        NA,
        Contact,
        PerSecond,
        Hit,
        HitArea,
        HitContactArea,
        Electrical
    };

    /// <summary>
    /// Only SingleShot, OneSec, ThreeSecs, FourSecs, FiveSecs and EightSecs map to a firing window
    /// in AttachSockets; every other rate leaves _gearRate at zero.
    /// </summary>
    public enum GearRate
    {
        NA,
        Permanent,
        SingleShot,
        Continuous,
        OneSec,
        ThreeSecs,
        FiveSecs,
        FourSecs,
        EightSecs
    };

    public enum GearSocketPos
    {
        NA,
        Front,
        SideL,
        SideR,
        Rear,
        Center,
        Top
    };

    public Category category;
    public SubCategory subCategory;
    public GearDamageType gearDamageType;
    public GearRate gearRate;
    public GearSocketPos gearSocketPos;

    /// <summary>
    /// For contact gear it is added to the car's base damage, for fire gear it is dealt per raycast
    /// hit, and for drop gear it is copied onto each spawned hazard.
    /// </summary>
    public float damage;
    public int protection;
    /// <summary>
    /// Half the engagement range; Start doubles it into _distance.
    /// </summary>
    public int distance;

    /// <summary>
    /// Engagement range and raycast length, equal to distance × 2, so distance 20 means enemies
    /// within 40 units are engaged.
    /// </summary>
    private float _distance;
    /// <summary>
    /// Total spread, in degrees, over which the fireBullets rays fan out around the direction to
    /// the target.
    /// </summary>
    public int fireRadius;
    public int fireBullets;
    /// <summary>
    /// When true a volley uses RaycastAll and damages every enemy car along the ray; otherwise only
    /// the first collider hit counts.
    /// </summary>
    public bool penetrate;
    /// <summary>
    /// Copied onto each spawned drop or barrel.
    /// </summary>
    public float persistence;

    public float projectileSpeed;

    public bool smokeDuringCooldown;
    /// <summary>
    /// Seconds spent in Cooling before the next Firing phase; the second particle appears during
    /// its last second.
    /// </summary>
    public float cooldown;

    public float stunTime;

    public AudioSource sound;
    public GameObject particle;
    public GameObject secondParticle;

    public GameObject target;
    public Vector3 lastTargetPos;
    public Transform targetTransform;
    private GameObject[] targets;
    private Transform[] targetsTransform;

    private CarScript car;
    private Transform carSocketPos;
    private Transform _gearSocketPos;

    private Vector3 sideSocketL;
    private Vector3 sideSocketR;

    private float _distanceFromCar;
    /// <summary>
    /// Current state of the targeting cycle. Search looks for the closest enemy, and coming within
    /// _distance moves it to Cooling. Cooling hands over to Firing once cooldownTimer passes
    /// cooldown, and leaving range returns it to Search.
    /// </summary>
    public FireSequence fireSequence = FireSequence.Search;
    public enum FireSequence { Search, Firing, Cooling };
    /// <summary>
    /// Length in seconds of one Firing phase, measured by fireRateTimer. It stays zero for non-fire
    /// gear and unmapped rates, which ends Firing on its first frame.
    /// </summary>
    private float _gearRate;
    public float fireRateTimer = 0f;
    /// <summary>
    /// Counts time inside Firing; a hit-scan volley goes out whenever it passes 1, so at most one
    /// volley per second.
    /// </summary>
    public float shotRateTimer = 0f;
    public float cooldownTimer = 0f;
    private float ricochetTimer;

    private float shotAngle;
    private Vector3 castFrom;
    private Vector3 raycastDir;
    private Quaternion spreadAngle;
    private RaycastHit[] hits;
    private RaycastHit hit;
    private Vector3 _dir;
    /// <summary>
    /// Marks that a Firing phase's one-time start effects (laser flash, sniper line, flame or water
    /// start) have run; Cooling clears it.
    /// </summary>
    private bool shotOnce;
    private bool playSfxOnce = false;
    private bool playLaserSoundOnce = false;
    private bool playNitroSoundOnce = false;

    /// <summary>
    /// Seconds used for the laser and sniper line fades and for the sniper's fade timer.
    /// </summary>
    private float laserFade = 0.4f;
    private float enemyCarMass;

    /// <summary>
    /// Raises raycast origins and rocket spawn points 0.75 units above the gear.
    /// </summary>
    private Vector3 adjustment = new Vector3(0f, 0.75f, 0f);
    /// <summary>
    /// Side offsets for the two barrels; they are rotated by the gear's rotation so each points out
    /// from its side of the car.
    /// </summary>
    private Vector3 adjustmentL = new Vector3(-2f, 0f, 0f);
    private Vector3 adjustmentR = new Vector3(2f, 0f, 0f);
    private Vector3 adjustmentOil = new Vector3(0f, 0.01f, 0f);
    private Vector3 firePosition;
    public Vector3 lastFireDestination;
    private EnemyCar targetEnemyScript;

    private bool empTriggered;
    private bool nuclearTriggered;

    private bool flamethrowerActive;
    private bool waterLauncherActive;

    //For laser gear
    private Tween fadeTween;
    /// <summary>
    /// Laser and Nytro draw their beam with this renderer, taken from the main particle.
    /// </summary>
    private LineRenderer lineRenderer;

    //For the sniper rifle's line
    private LineRenderer secondLineRenderer;

    public GameObject optionalParticle;
    [HideInInspector]
    public bool heavyMetalActivated;

    //For Sniper Rifle
    private bool _shooting;
    private float _fadeTimer;

    /// <summary>
    /// Caches line renderers from the two effect objects when present; the sniper's line comes from
    /// the second one.
    /// </summary>
    private void Awake()
    {
        Instance = this;

        if (particle != null)
        {
            lineRenderer = particle.GetComponent<LineRenderer>();
        }

        if (secondParticle != null)
        {
            secondLineRenderer = secondParticle.GetComponent<LineRenderer>();
        }
    }

    /// <summary>
    /// One-time setup. AttachSockets reads CarScript.Instance, so the car must already exist when
    /// this runs.
    /// </summary>
    private void Start()
    {
        _distance = distance * 2;

        AttachSockets();

        // These subcategories start with an effect hidden; PUpdate shows it when Firing or Cooling
        // calls for it.
        if (subCategory == SubCategory.Laser || subCategory == SubCategory.NytroLauncher)
        {
            HideSecondParticle();
        }

        if (subCategory == SubCategory.Flamethrower)
        {
            HideParticle();
        }

        if (subCategory == SubCategory.Waterlauncher)
        {
            HideParticle();
        }
        
        if (subCategory == SubCategory.SniperRifle)
        {
            HideParticle();
        }

        if (subCategory == SubCategory.SMG)
        {
            HideParticle();
        }

        if (subCategory == SubCategory.HeavyMetal)
        {
            // Runs after AttachSockets, so the car resistance read here already includes any
            // contact-gear protection that call added. With carResistance 50 and protectionFactor
            // 5, protection grows by 10.
            CarScript car = Singleton<GameManager>.Instance.activeCar.GetComponent<CarScript>();
            protection += car.carResistance / GetComponent<HeavyMetal>().protectionFactor;
        }
    }

    protected void OnEnable()
    {
        // Registers with DefaultPUpdate so PUpdate runs while enabled; OnDisable removes it, so a
        // disabled gear does no per-frame work.
        DefaultPUpdate.AddDynamicPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveDynamicPUpdate(this);
    }

    /// <summary>
    /// Resolves the car socket from gearSocketPos, then places the gear according to its category
    /// and applies its stats or firing window.
    /// </summary>
    private void AttachSockets()
    {
        car = CarScript.Instance;

        // Each position takes the car socket of the same name. With NA, carSocketPos stays
        // unset, and every category then uses it.
        switch (gearSocketPos)
        {
            case GearSocketPos.Front:
                carSocketPos = car.sockets[(int)CarScript.Sockets.FrontSocket];
                break;
            case GearSocketPos.SideL:
                carSocketPos = car.sockets[(int)CarScript.Sockets.SideSocketL];
                break;
            case GearSocketPos.SideR:
                carSocketPos = car.sockets[(int)CarScript.Sockets.SideSocketR];
                break;
            case GearSocketPos.Rear:
                carSocketPos = car.sockets[(int)CarScript.Sockets.RearSocket];
                break;
            case GearSocketPos.Center:
                carSocketPos = car.sockets[(int)CarScript.Sockets.CenterSocket];
                break;
            case GearSocketPos.Top:
                carSocketPos = car.sockets[(int)CarScript.Sockets.TopSocket];
                break;
        }

        switch (category)
        {
            case Category.Contact:
                // Child 0 is the gear's mounting point; AttachContactGear uses its local offset
                // and angles.
                _gearSocketPos = transform.GetChild(0).transform;
                // Only positive values change the car, so zero or negative protection or damage
                // leaves its stats as they are.
                if (protection > 0)
                {
                    CarScript.Instance.carResistance += protection;
                }
                if (damage > 0)
                {
                    CarScript.Instance.carBaseDamage += damage;
                }
                AttachContactGear();
                break;
            case Category.Fire:
                AttachFireWeapon();

                // Maps the rate to the Firing window in seconds. For example, ThreeSecs gives 3,
                // so Firing lasts until fireRateTimer passes 3.
                switch (gearRate)
                {
                    case GearRate.SingleShot:
                        _gearRate = 0.5f;
                        break;
                    case GearRate.OneSec:
                        _gearRate = 1f;
                        break;
                    case GearRate.ThreeSecs:
                        _gearRate = 3f;
                        break;
                    case GearRate.FourSecs:
                        _gearRate = 4f;
                        break;
                    case GearRate.FiveSecs:
                        _gearRate = 5f;
                        break;
                    case GearRate.EightSecs:
                        _gearRate = 8f;
                        break;
                }

                if (subCategory == SubCategory.Laser || subCategory == SubCategory.NytroLauncher)
                {
                    // The second effect of these weapons sits at the rear socket rather than at
                    // the gear's own socket.
                    secondParticle.transform.position = car.sockets[(int)CarScript.Sockets.RearSocket].position;
                }

                break;
            case Category.Drop:
                AttachFireWeapon();
                break;
            case Category.Trigger:
                AttachFireWeapon();
                break;
        }
    }

    /// <summary>
    /// Parents the gear under its socket without keeping its old world pose, then lines it up with
    /// the mount child.
    /// </summary>
    private void AttachContactGear()
    {
        transform.SetParent(carSocketPos, false);
        // Subtracting the mount child's local offset from the socket's world position lines the
        // mount point up with the socket. For example, a socket at (0,1,2) and an offset of
        // (0,0,0.5) give (0,1,1.5).
        transform.position = carSocketPos.transform.position - _gearSocketPos.transform.localPosition;

        // A negative local z is mirrored to positive, so after this the gear's local z is never
        // below zero.
        if (transform.localPosition.z < 0)
        {
            Vector3 current = transform.localPosition;
            transform.localPosition = new Vector3(current.x, current.y, current.z * -1);
        }

        // Rotation is copied from the mount child, and scale is reset to one after parenting.
        transform.localEulerAngles = transform.GetChild(0).localEulerAngles;
        transform.localScale = Vector3.one;
    }

    private void AttachFireWeapon()
    {
        // Fire, drop and trigger gear all sit under SocketsParent and are moved onto their
        // socket's world position.
        transform.SetParent(car.SocketsParent, false);
        transform.position = carSocketPos.transform.position;
    }

    /// <summary>
    /// Asks EnemyManager for the closest enemy. With no enemy the target is cleared and the cycle
    /// falls back to Search.
    /// </summary>
    private void FindClosestTarget()
    {
        targetEnemyScript = Singleton<EnemyManager>.Instance.ClosestEnemyFromPlayer();

        if (targetEnemyScript != null)
        {
            target = targetEnemyScript.gameObject;
        }
        else
        {
            fireSequence = FireSequence.Search;
            target = null;
        }
    }

    /// <summary>
    /// Retargets only when the tracked enemy script reports IsDead.
    /// </summary>
    private void CheckIfTargetIsDead()
    {
        if (targetEnemyScript != null && targetEnemyScript.IsDead)
        {
            FindClosestTarget();
        }
    }

    /// <summary>
    /// Coroutine that shows the main particle for the rate's duration, hides it, waits cooldown
    /// and, unless the rate is SingleShot, starts itself again. Rates other than OneSec, ThreeSecs
    /// and FiveSecs get no wait, so the particle is switched off in the same frame it was switched
    /// on.
    /// </summary>
    private System.Collections.IEnumerator FireAnimation()
    {
        particle.SetActive(true);

        switch (gearRate)
        {
            case GearRate.OneSec: yield return new WaitForSeconds(1); break;
            case GearRate.ThreeSecs: yield return new WaitForSeconds(3); break;
            case GearRate.FiveSecs: yield return new WaitForSeconds(5); break;
        }

        particle.SetActive(false);

        yield return new WaitForSeconds(cooldown);

        if (gearRate != GearRate.SingleShot)
        {
            StartCoroutine(FireAnimation());
        }
    }

    /// <summary>
    /// Per-frame driver called through IPUpdate. It first refreshes the target positions and then
    /// runs the branch for the gear's category; all branches share fireSequence and the three
    /// timers.
    /// </summary>
    public void PUpdate()
    {
        // Outside active play, both effects are hidden on every call and no timer advances.
        if (GameManager.gameStatus != GameManager.GameStatus.During)
        {
            HideParticle();
            HideSecondParticle();
            return;
        }

        if (target)
        {
            lastTargetPos = target.transform.position;

            // While the fade tween is playing, lastFireDestination is held so the fading line
            // stays where the shot landed; otherwise it follows the target every frame.
            if (fadeTween == null)
            {
                lastFireDestination = target.transform.position;
            }
            else if (!fadeTween.IsPlaying())
            {
                lastFireDestination = target.transform.position;
            }
        }        

        #region FIRE
        if (category == Category.Fire)
        {
            if (target)
            {
                // The range check drives the state. Within _distance, Search moves to Cooling
                // rather than straight to Firing; out of range, Firing or Cooling drop back to
                // Search.
                _distanceFromCar = (transform.position - target.transform.position).magnitude;

                if (_distanceFromCar < _distance)
                {
                    if (fireSequence == FireSequence.Search)
                    {
                        fireSequence = FireSequence.Cooling;
                    }
                }
                else
                {
                    if (fireSequence == FireSequence.Firing ||
                        fireSequence == FireSequence.Cooling)
                    {
                        fireSequence = FireSequence.Search;
                    }
                }
            }
            else
            {
                // Flamethrower keeps its particle as it is here, while other weapons hide theirs
                // while no target exists.
                FindClosestTarget();

                if (subCategory != SubCategory.Flamethrower)
                {
                    HideParticle();
                }
            }

            switch (fireSequence)
            {
                #region Search
                case FireSequence.Search:
                    // cooldownTimer keeps counting during Search, so time spent searching counts
                    // toward the cooldown. After a wait longer than cooldown, the first Cooling
                    // frame goes straight to Firing.
                    cooldownTimer += Time.deltaTime;

                    switch (subCategory)
                    {
                        case SubCategory.Laser:
                            SetAlpha(lineRenderer.material, 0f);
                            HideSecondParticle();
                            break;
                        case SubCategory.Flamethrower:
                            shotRateTimer = 0f;
                            break;
                        case SubCategory.Waterlauncher:
                            shotRateTimer = 0f;
                            break;
                        case SubCategory.RPGLauncher:
                            break;
                        case SubCategory.SniperRifle:
                            break;
                        case SubCategory.SMG:
                            HideParticle();
                            break;
                        default:
                            HideParticle();
                            break;
                    }

                    // Retargeting on every Search frame lets the gear switch to whichever enemy is
                    // now closest.
                    FindClosestTarget();

                    CheckIfTargetIsDead();

                    break;
                #endregion
                #region Firing
                case FireSequence.Firing:
                    fireRateTimer += Time.deltaTime;
                    shotRateTimer += Time.deltaTime;

                    CheckIfTargetIsDead();

                    // Random.Range with int bounds excludes 40, so the extra SMG sound has a 1 in
                    // 40 chance per Firing frame.
                    if (subCategory == SubCategory.SMG && Random.Range(0, 40) == 0)
                    {
                        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SMG, 0.1f, transform.position, true);
                    }

                    // A volley goes out when shotRateTimer passes 1. Cooling sets it to 0.99, so
                    // with a frame time above 0.01 s the first Firing frame already fires.
                    if (shotRateTimer > 1)
                    {
                        // RPG launchers are left out here; they spawn a projectile in the
                        // subcategory switch below instead.
                        if (target && subCategory != SubCategory.RPGLauncher)
                        {
                            switch (subCategory)
                            {
                                case SubCategory.Shotgun:
                                    Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Shotgun, 0.1f, transform.position, true);
                                    break;
                            }

                            // Each bullet is one ray, rotated about the vertical axis by its share
                            // of the spread.
                            for (int i = 0; i < fireBullets; i++)
                            {
                                // Both terms use integer division. fireRadius 30 with fireBullets
                                // 3 gives angles -15, -5 and 5. With fireBullets 0 the loop never
                                // runs, so its division is never reached.
                                shotAngle = -(fireRadius / 2) + (i * (fireRadius / fireBullets));

                                // The ray starts 0.75 units above the gear and aims at the target,
                                // with the spread rotation applied to that direction.
                                castFrom = transform.position + adjustment;
                                raycastDir = (target.transform.position - transform.position);
                                spreadAngle = Quaternion.AngleAxis(shotAngle, new Vector3(0, 1, 0));
                                _dir = spreadAngle * raycastDir;


                                if (!penetrate)
                                {
                                    // Only the first collider hit is considered. Its point becomes
                                    // lastFireDestination even when it is not an enemy car.
                                    if (Physics.Raycast(castFrom, _dir * _distance, out hit))
                                    {
                                        GameObject hittedTarget = null;
                                        GameObject go = hit.collider.gameObject;

                                        if (go.layer == GameLayers.EnemyCarsLayer.Value)
                                        {
                                            if (EnemyCar.GetCar(go, out EnemyCar car))
                                            {
                                                car.AddDamage(damage);
                                                // Sniper hits also stop the tracked target for one
                                                // second through StopEnemyCar.
                                                if (subCategory == SubCategory.SniperRifle)
                                                {
                                                    StopEnemyCar();
                                                }

                                                // Nytro hits on cars other than Man and Gargantua
                                                // switch that car into nitro mode.
                                                if (subCategory == SubCategory.NytroLauncher &&
                                                    car.carId != EnemyManager.Enemy.Man &&
                                                    car.carId != EnemyManager.Enemy.Gargantua)
                                                {
                                                    // nitroParticleCount guards the instantiation, so
                                                    // each car gets one nitro particle copy; later hits
                                                    // reuse it, found by the clone's name.
                                                    if (car.nitroParticleCount == 0)
                                                    {
                                                        GameObject nitroParticle = Instantiate(optionalParticle, car.transform);

                                                        //Deactivates nitro particle, configures duration & count updates.
                                                        ParticleSystem ps = nitroParticle.GetComponent<ParticleSystem>();
                                                        ps.Stop();
                                                        ParticleSystem.MainModule main = ps.main;
                                                        // The effect's duration comes from the NytroLauncher
                                                        // component on this same gear.
                                                        main.duration = GetComponent<NytroLauncher>().nitroTime;
                                                        car.nitroParticleCount++;
                                                    }

                                                    // Unity names an instance after its prefab with a
                                                    // (Clone) suffix, so this lookup only finds the
                                                    // effect when optionalParticle is named
                                                    // NitroParticle.
                                                    car.transform.Find("NitroParticle(Clone)").gameObject.SetActive(true);
                                                    car.transform.Find("NitroParticle(Clone)").GetComponent<ParticleSystem>().Play();
                                                    car.nitroEnabled = true;

                                                    // Zeroing fireRateTimer restarts the Firing window,
                                                    // so each Nytro hit keeps the launcher firing
                                                    // longer.
                                                    fireRateTimer = 0;
                                                    shotRateTimer = 1.5f;
                                                    fireSequence = FireSequence.Firing;

                                                    // Only Nytro hits pass the hit object to the
                                                    // particle manager; every other case passes null.
                                                    hittedTarget = go;
                                                }

                                            }

                                        }


                                        lastFireDestination = hit.point;

                                        #region Particle instantiate
                                        // The impact particle spawns at the hit point for every
                                        // volley ray, whether or not it struck an enemy car.
                                        switch (subCategory)
                                        {
                                            case SubCategory.Flamethrower:
                                                Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageFlamethrower, hit.point, hittedTarget);
                                                break;
                                            case SubCategory.Waterlauncher:
                                                Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageWater, hit.point, hittedTarget);
                                                break;
                                            case SubCategory.Laser:
                                                Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageSmoke, hit.point, hittedTarget);
                                                break;
                                            case SubCategory.NytroLauncher:
                                                //nothing yet.
                                                break;
                                            default:
                                                Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageExplosion, hit.point, hittedTarget);
                                                break;
                                        }
                                        #endregion
                                    }
                                }
                                else
                                {
                                    // RaycastAll returns every collider along the ray up to
                                    // _distance, and each enemy car among them takes the damage.
                                    // StopEnemyCar stops the tracked target, which is not
                                    // necessarily the car hit.
                                    hits = Physics.RaycastAll(castFrom, _dir, _distance);

                                    for (int n = 0; n < hits.Length; n++)
                                    {
                                        GameObject go = hits[n].collider.gameObject;
                                        if (go.layer == GameLayers.EnemyCarsLayer.Value)
                                        {
                                            if (EnemyCar.GetCar(go, out EnemyCar car))
                                            {
                                                car.AddDamage(damage);
                                                StopEnemyCar();
                                            }

                                        }
                                        // An explosion particle appears at every hit point,
                                        // including hits on non-enemy colliders.
                                        Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageExplosion, hits[n].point, null);
                                    }
                                }

                            }
                        }

                        // Resetting here gives one volley per second of Firing, counted from this
                        // frame.
                        shotRateTimer = 0f;
                    }

                    // When the Firing window passes _gearRate, the gear enters Cooling with
                    // cooldownTimer cleared and shotRateTimer primed to 0.99, so the next Firing
                    // phase opens with a volley.
                    if (fireRateTimer > _gearRate)
                    {
                        cooldownTimer = 0f;

                        shotRateTimer = 0.99f;
                        fireSequence = FireSequence.Cooling;
                    }

                    switch (subCategory)
                    {
                        #region Laser
                        // The beam flashes once per Firing phase: its alpha jumps to 1 and DOTween
                        // fades it to 0 over laserFade. PUpdate's opening checks use this tween to
                        // freeze lastFireDestination.
                        case SubCategory.Laser:
                            ShowParticle();
                            HideSecondParticle();

                            if (!shotOnce)
                            {
                                SetAlpha(lineRenderer.material, 1f);
                                fadeTween = lineRenderer.material.DOFade(0f, laserFade);

                                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Laser, 0.5f, transform.position, true);

                                playLaserSoundOnce = false;
                                shotOnce = true;
                            }
                            break;
                        #endregion
                        #region RPG
                        case SubCategory.RPGLauncher:
                            // The spawn point leads the car by a tenth of its velocity; for
                            // example, 30 units/s forward puts it 3 units ahead.
                            firePosition = transform.position + car.Rigidbody.velocity / 10f;
                            GameObject rpg = Instantiate(particle, firePosition + adjustment, Quaternion.identity);
                            // Looking at the target's x and z at the spawn height keeps the rocket
                            // level.
                            rpg.transform.LookAt(new Vector3(lastTargetPos.x, transform.position.y + (adjustment.y), lastTargetPos.z));

                            //Activates particle on last angle
                            rpg.SetActive(true);

                            //Sets damage & speed
                            GearMoveTowardsPlayer.GMTPRef.TryGetValue(rpg, out rocket);
                            // rocket holds the GMTPRef entry for the spawned object, and damage,
                            // speed and the enemy-car layer are written to it.
                            rocket.damage = damage;
                            rocket.speed = projectileSpeed;

                            rocket.TargetLayer = GameLayers.EnemyCarsLayer.Value;

                            // A speed above 1.6 picks the Oneofivemm sound; slower projectiles use
                            // the RPG sound.
                            if (projectileSpeed > 1.6f)
                            {
                                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Oneofivemm, 1f, transform.position);
                            }
                            else
                            {
                                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.RPG, 0.3f, transform.position);
                            }
                            // One rocket per Firing phase: the launcher moves to Cooling in the
                            // same frame it fires.
                            cooldownTimer = 0f;

                            shotRateTimer = 0.99f;
                            fireSequence = FireSequence.Cooling;
                            break;
                        #endregion
                        #region Sniper Rifle
                        case SubCategory.SniperRifle:
                            if (!_shooting) // Fade Timer
                            {
                                // While the line still has some alpha, _fadeTimer counts up to
                                // laserFade. After that, a DOTween fade is started with From,
                                // which animates from the given alpha back to the material's
                                // current one.
                                if (secondLineRenderer.material.color.a > 0f)
                                {
                                    if (_fadeTimer < laserFade)
                                    {
                                        _fadeTimer += Time.deltaTime;
                                    }
                                    else
                                    {
                                        fadeTween = secondLineRenderer.material.DOFade(0f, laserFade).From();
                                    }
                                }
                            }

                            // Once per Firing phase, the effect is switched off and on and the
                            // shot sound plays. The line's alpha tweens from 1 back to its current
                            // value, and UnlockableManager's sniperDestroy count goes up by one.
                            if (!shotOnce)
                            {
                                _shooting = true;

                                HideParticle();
                                ShowParticle();

                                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Sniper, 0.5f, transform.position, true);

                                fadeTween = secondLineRenderer.material.DOFade(1f, laserFade).From();
                                Singleton<UnlockableManager>.Instance.sniperDestroy += 1;

                                shotOnce = true;
                                _fadeTimer = 0f;
                                _shooting = false;
                            }

                            // The gear turns to face the target on every Firing frame.
                            if (target != null)
                            {
                                transform.LookAt(target.transform.position);
                            }
                            break;
                        #endregion
                        #region Flamethrower
                        case SubCategory.Flamethrower:
                            // On the first Firing frame the sound plays, and an already visible
                            // effect is hidden and then shown, so it is re-enabled rather than
                            // left running. The gear then tracks the target.
                            if (!shotOnce)
                            {
                                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Flamethrower, 0.5f, transform.position, true);

                                if (particle.activeSelf)
                                {
                                    HideParticle();
                                }

                                ShowParticle();
                                shotOnce = true;
                            }

                            if (target != null)
                            {
                                transform.LookAt(target.transform.position);
                            }
                            break;
                        #endregion
                        #region Waterlauncher
                        case SubCategory.Waterlauncher:
                            // Same start-up as the flamethrower, with the water sound at a lower
                            // volume.
                            if (!shotOnce)
                            {
                                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Waterlauncher, 0.33f, transform.position, true);

                                if (particle.activeSelf)
                                {
                                    HideParticle();
                                }

                                ShowParticle();
                                shotOnce = true;
                            }

                            if (target != null)
                            {
                                transform.LookAt(target.transform.position);
                            }
                            break;
                        #endregion
                        // Other weapons keep their particle visible for the whole Firing phase and
                        // face the target.
                        default:
                            ShowParticle();
                            if (target != null)
                            {
                                transform.LookAt(target.transform.position);
                            }
                            break;
                    }
                    break;
                #endregion
                #region Cooling
                case FireSequence.Cooling:
                    cooldownTimer += Time.deltaTime;
                    CheckIfTargetIsDead();

                    // Once cooldownTimer passes cooldown, fireRateTimer restarts and Firing
                    // begins.
                    if (cooldownTimer > (cooldown))
                    {
                        fireRateTimer = 0f;
                        fireSequence = FireSequence.Firing;
                    }

                    // The second effect appears in the last second of cooldown; with cooldown 5 it
                    // shows from 4 s on. With cooldown below 1 it shows from the first Cooling
                    // frame.
                    if (cooldownTimer > (cooldown) - 1)
                    {
                        ShowSecondParticle();
                    }

                    switch (subCategory)
                    {
                        case SubCategory.Laser:
                            SetAlpha(lineRenderer.material, 0f);
                            break;
                        case SubCategory.RPGLauncher:
                            break;
                        // The sniper retargets on every Cooling frame, so each shot goes at the
                        // enemy that is currently closest.
                        case SubCategory.SniperRifle:
                            FindClosestTarget();
                            break;
                        case SubCategory.Flamethrower:
                            break;
                        case SubCategory.Waterlauncher:
                            break;
                        case SubCategory.SMG:
                            HideParticle();
                            break;
                        default:
                            HideParticle();
                            break;
                    }

                    // Clearing shotOnce here lets the next Firing phase run its one-time effects
                    // again.
                    shotOnce = false;
                    playSfxOnce = false;
                    break;
                    #endregion
            }

            // Line renderers run from the car's centre to lastFireDestination. They are updated on
            // every frame a target exists, whatever the state.
            if (target)
            {
                if (subCategory == SubCategory.SniperRifle ||
                    subCategory == SubCategory.Laser ||
                    subCategory == SubCategory.NytroLauncher)
                {
                    switch (subCategory)
                    {
                        case SubCategory.SniperRifle:
                            secondLineRenderer.SetPosition(0, car.transform.position);

                            if (!penetrate)
                            {
                                secondLineRenderer.SetPosition(1, lastFireDestination);
                            }
                            else
                            {
                                // A penetrating sniper line reaches the full range along the last
                                // volley's direction instead of ending at a hit.
                                secondLineRenderer.SetPosition(1, castFrom + _dir.normalized * _distance);
                            }

                            break;
                        case SubCategory.Laser:
                            lineRenderer.SetPosition(0, car.transform.position);
                            lineRenderer.SetPosition(1, lastFireDestination);
                            break;
                        case SubCategory.NytroLauncher:
                            // Man and Gargantua get no Nytro line, matching the cars the Nytro hit
                            // skips.
                            if (target.GetComponent<EnemyCar>().carId != EnemyManager.Enemy.Man &&
                                target.GetComponent<EnemyCar>().carId != EnemyManager.Enemy.Gargantua)
                            {
                                lineRenderer.SetPosition(0, car.transform.position);
                                lineRenderer.SetPosition(1, lastFireDestination);
                            }
                            break;
                    }
                }
            }
        }
        #endregion

        #region DROP
        // Uses the same range and state rules as fire gear, but Firing drops one hazard and goes
        // straight back to Cooling. Hazards therefore appear once per cooldown while an enemy is
        // in range.
        if (category == Category.Drop)
        {
            if (target != null)
            {
                _distanceFromCar = (transform.position - target.transform.position).magnitude;

                if (_distanceFromCar < _distance)
                {
                    if (fireSequence == FireSequence.Search)
                    {
                        fireSequence = FireSequence.Cooling;
                    }
                }
                else
                {
                    if (fireSequence == FireSequence.Firing ||
                        fireSequence == FireSequence.Cooling)
                    {
                        fireSequence = FireSequence.Search;
                    }
                }
            }
            else
            {
                FindClosestTarget();
            }

            switch (fireSequence)
            {
                case FireSequence.Search:
                    // As with fire gear, time spent searching counts toward the first cooldown.
                    cooldownTimer += Time.deltaTime;
                    FindClosestTarget();
                    break;
                case FireSequence.Firing:
                    DropGear();
                    cooldownTimer = 0;
                    fireSequence = FireSequence.Cooling;
                    break;
                case FireSequence.Cooling:
                    cooldownTimer += Time.deltaTime;

                    if (cooldownTimer > (cooldown))
                    {
                        fireSequence = FireSequence.Firing;
                    }
                    break;
            }
        }
        #endregion

        #region TRIGGERS
        // EMP and Nuclear have no per-frame work; they act through TriggerEmp and TriggerNuclear.
        // Nitro runs its own cycle regardless of targets.
        if (category == Category.Trigger)
        {
            switch (subCategory)
            {
                case SubCategory.EMP:
                    break;
                case SubCategory.Nuclear:
                    break;
                case SubCategory.Nitro:
                    switch (fireSequence)
                    {
                        case FireSequence.Search:
                            // Nitro moves from Search to Cooling on its first frame, with no range
                            // check.
                            fireSequence = FireSequence.Cooling;
                            break;
                        case FireSequence.Firing:
                            ShowParticle();
                            fireRateTimer += Time.deltaTime;

                            // The boost sound waits until 0.7 s into the boost and plays once per
                            // boost.
                            if (!playNitroSoundOnce && fireRateTimer > 0.7f)
                            {
                                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Nitro, 0.5f, Vector3.zero, true);
                                playNitroSoundOnce = true;
                            }

                            // A boost lasts 3 s. Then nitro is turned off, ChangeSpeed applies
                            // that, and the cooldown restarts.
                            if (fireRateTimer > 3f)
                            {
                                CarScript.Instance.nitroEnabled = false;
                                CarScript.Instance.ChangeSpeed();

                                playNitroSoundOnce = false;

                                cooldownTimer = 0f;

                                fireSequence = FireSequence.Cooling;
                            }
                            break;
                        case FireSequence.Cooling: // This is where the Nitro booster is controlled and managed.
                            // Hiding and then showing in the same frame means the particle is
                            // visible only during the last second of cooldown; for example,
                            // cooldown 10 shows it from 9 s.
                            HideParticle();
                            cooldownTimer += Time.deltaTime;

                            if (cooldownTimer > cooldown - 1)
                            {
                                ShowParticle();
                            }

                            // At the end of cooldown nitro is enabled, and Firing's 3 s boost
                            // begins.
                            if (cooldownTimer > cooldown)
                            {
                                CarScript.Instance.nitroEnabled = true;
                                CarScript.Instance.ChangeSpeed();

                                fireRateTimer = 0;
                                fireSequence = FireSequence.Firing;
                            }
                            break;
                    }

                    break;
            }
        }
        #endregion
    }

    #region DROP GEAR
    /// <summary>
    /// Spawns the hazard for the drop subcategory from the particle prefab and configures it before
    /// activation. Barrels are handled entirely in their own case; every other case leaves a
    /// GearDrop in dropObj, which receives damage and persistence at the end.
    /// </summary>
    private void DropGear()
    {
        GameObject dropObj = null;
        GearDrop dropScript;
        switch (subCategory)
        {
            case SubCategory.Oil:
                // Oil is placed 0.01 units above the gear, rotated 90° about x, and set to move
                // randomly.
                dropObj = Instantiate(particle, transform.position + adjustmentOil, Quaternion.Euler(new Vector3(90, 270, 0)));
                dropScript = dropObj.GetComponent<GearDrop>();
                dropScript.randomMovement = true;
                dropScript.showSmoke = false;
                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Oil, 0.5f, Vector3.zero, true);
                break;
            case SubCategory.Fallout:
                dropObj = Instantiate(particle, transform.position, Quaternion.identity);
                dropScript = dropObj.GetComponent<GearDrop>();
                dropScript.damageOnly = true;
                dropScript.showSmoke = false;
                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Fallout, 0.5f, transform.position, true, false);
                break;
            case SubCategory.Smoke:
                dropObj = Instantiate(particle, transform.position, Quaternion.identity);
                dropScript = dropObj.GetComponent<GearDrop>();
                dropScript.randomMovement = false;
                dropScript.showSmoke = false;
                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Smoke, 0.25f, transform.position);
                break;
            case SubCategory.Mines:
                dropObj = Instantiate(particle, transform.position, Quaternion.identity);
                dropScript = dropObj.GetComponent<GearDrop>();
                dropScript.damageOnly = true;
                dropScript.explosion = true;
                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Mines, 0.5f, Vector3.zero, true, false);
                break;
            case SubCategory.Barrel:
                // Barrels launch from both side sockets, pushed 2 units outward along the gear's
                // rotation and thrown sideways at 10 units/s.
                sideSocketL = car.sockets[(int)CarScript.Sockets.SideSocketL].transform.position;
                sideSocketR = car.sockets[(int)CarScript.Sockets.SideSocketR].transform.position;

                GameObject leftBarrel = Instantiate(particle, sideSocketL + transform.rotation * adjustmentL, Quaternion.identity);
                GameObject rightBarrel = Instantiate(particle, sideSocketR + transform.rotation * adjustmentR, Quaternion.identity);

                leftBarrel.GetComponent<Rigidbody>().velocity = -transform.right * 10f;
                rightBarrel.GetComponent<Rigidbody>().velocity = transform.right * 10f;

                // Barrels use GearDropPhysics rather than GearDrop, so they get damage and
                // persistence here and skip the shared step below.
                leftBarrel.GetComponent<GearDropPhysics>().damage = damage;
                leftBarrel.GetComponent<GearDropPhysics>().persistence = persistence;
                rightBarrel.GetComponent<GearDropPhysics>().damage = damage;
                rightBarrel.GetComponent<GearDropPhysics>().persistence = persistence;

                leftBarrel.SetActive(true);
                rightBarrel.SetActive(true);
                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Nitroglycerin, 0.8f, Vector3.zero, true, true);
                break;
            case SubCategory.NailsRain:
                dropObj = Instantiate(particle, transform.position, Quaternion.identity);
                dropScript = dropObj.GetComponent<GearDrop>();
                dropScript.randomMovement = false;
                dropScript.showSmoke = false;
                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Spikes, 0.4f, Vector3.zero, true, false);
                break;
            default:
                dropObj = Instantiate(particle, transform.position, Quaternion.identity);
                dropScript = dropObj.GetComponent<GearDrop>();
                dropScript.randomMovement = false;
                dropScript.showSmoke = true;
                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Spikes, 0.4f, Vector3.zero, true, false);
                break;
        }

        // Activation comes after damage and persistence are set, so the drop starts with its final
        // values.
        if (subCategory != SubCategory.Barrel)
        {
            dropScript = dropObj.GetComponent<GearDrop>();
            dropScript.damage = damage;
            dropScript.persistence = persistence;

            dropObj.SetActive(true);
        }
    }
    #endregion

    #region Particles
    /// <summary>
    /// Only changes the active state when it differs. The SMG's sound is unmuted together with its
    /// effect and muted again in HideParticle.
    /// </summary>
    private void ShowParticle()
    {
        if (particle)
        {
            if (!particle.activeSelf)
            {
                particle.SetActive(true);
            }
            if (subCategory == SubCategory.SMG)
            {
                sound.mute = false;
            }
        }
    }

    private void HideParticle()
    {
        if (particle)
        {
            if (particle.activeSelf)
            {
                particle.SetActive(false);
            }
            if (subCategory == SubCategory.SMG)
            {
                sound.mute = true;
            }
        }
    }

    private void ShowSecondParticle()
    {
        if (secondParticle && !secondParticle.activeSelf)
        {
            secondParticle.SetActive(true);
        }
    }

    private void HideSecondParticle()
    {
        if (secondParticle && secondParticle.activeSelf)
        {
            secondParticle.SetActive(false);
        }
    }
    #endregion

    //HELPERS
    private void StopEnemyCar()
    {
        // Acts on the tracked target rather than a car passed in, stopping it for one second.
        if (EnemyCar.GetCar(target, out EnemyCar car))
        {
            car.StopFor(1f);
        }
    }

    private void SetAlpha(Material material, float value)
    {
        // Color is a struct, so the modified copy must be written back to the material for the
        // change to apply.
        Color color = material.color;
        color.a = value;
        material.color = color;
    }    

    #region Scripted Treatment
    /// <summary>
    /// Hits every enemy car within 10 units with 60 damage, StopForDelayed(3, 0.5), cleared
    /// velocity and an outward impulse. Setting empTriggered blocks further use until ResetEmp.
    /// </summary>
    private void EMP()
    {
        Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.EmpExplosion, transform.position, null);
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Emp, 1f, transform.position, true);

        Collider[] hits = Physics.OverlapSphere(transform.position, 10f);
        for (int i = 0; i < hits.Length; i++)
        {
            GameObject go = hits[i].gameObject;
            if (go.layer == GameLayers.EnemyCarsLayer.Value && EnemyCar.GetCar(go, out EnemyCar car))
            {
                // carDistance is the distance to the car, and dir has that same length. So the push
                // magnitude is 300000·d/(1+d). For example, d=4 gives 240000 and d=9 gives 270000,
                // so nearer cars are pushed less and a car at the centre is not pushed at all.
                float carDistance = (transform.position - hits[i].transform.position).magnitude;
                Vector3 dir = (go.transform.position - transform.position);
                Vector3 pushVector = dir * (300000 / (1 + carDistance));

                Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageEmp, hits[i].transform.position, null);
                car.AddDamage(60);
                car.StopForDelayed(3, 0.5f);
                // Velocity is zeroed first, so the impulse alone sets the push.
                car.Rigidbody.velocity = Vector3.zero;
                car.Rigidbody.AddForce(pushVector, ForceMode.Impulse);
            }
        }

        empTriggered = true;
    }

    private void Nuclear()
    {
        // Shakes and flashes the camera and slows time, then hits every enemy car within 15 units.
        Singleton<CameraScript>.Instance.CameraShake();
        Singleton<CameraScript>.Instance.CameraFlash();

        // Time runs at 0.08 speed with a 0.0015 s physics step; this method does not restore
        // either value.
        Time.timeScale = 0.08f;
        Time.fixedDeltaTime = 0.0015f;

        Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarBigExplosion, transform.position, null);
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.GargantuaExplosion, 0.2f, transform.position, true);

        Collider[] hits = Physics.OverlapSphere(transform.position, 15f);
        foreach (var hit in hits)
        {
            GameObject go = hit.gameObject;
            if (go.layer == GameLayers.EnemyCarsLayer.Value && EnemyCar.GetCar(go, out EnemyCar car))
            {
                Vector3 dir = (go.transform.position - transform.position);
                // The push grows linearly with distance: a car 5 units away gets an impulse of
                // 15,000,000 along dir, and one 10 units away gets twice that.
                Vector3 pushVector = dir * (3000000);

                // Gargantua is pushed but takes no damage.
                if (car.carId != EnemyManager.Enemy.Gargantua)
                {
                    car.AddDamage(200);
                }

                car.Rigidbody.velocity = Vector3.zero;
                car.Rigidbody.AddForce(pushVector, ForceMode.Impulse);
            }
        }

        nuclearTriggered = true;
    }
    #endregion

    #region TRIGGERS PUBlIC
    /// <summary>
    /// Returns true only for an EMP gear that has not fired since the last ResetEmp. In that case
    /// it fires and sets the car's BustedSensor timer to -5.
    /// </summary>
    public bool TriggerEmp()
    {
        if (subCategory == SubCategory.EMP)
        {
            if (!empTriggered)
            {
                EMP();

                CarScript.Instance.BustedSensor.SetTimer(-5);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Fires the nuclear blast once until ResetEmp clears nuclearTriggered; other gear ignore the
    /// call.
    /// </summary>
    public void TriggerNuclear()
    {
        if (subCategory == SubCategory.Nuclear)
        {
            if (!nuclearTriggered)
            {
                Nuclear();
            }
        }
    }

    /// <summary>
    /// Re-arms both one-shot triggers, EMP and Nuclear.
    /// </summary>
    public void ResetEmp()
    {
        empTriggered = false;
        nuclearTriggered = false;
    }
    #endregion

    private void OnTriggerEnter(Collider collider)
    {
        // An enemy car entering this gear's trigger collider spawns an explosion particle at the
        // gear's position; no damage is applied here.
        if (collider.gameObject.layer == GameLayers.EnemyCarsLayer.Value)
        {
            Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageExplosion, transform.position, null);
        }
    }
}
