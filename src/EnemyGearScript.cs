/*
 * Drives an enemy weapon frame by frame through PUpdate, which is registered only while the
 * component is enabled. The target defaults to the player car. Inside twice distance the weapon
 * loops Cooling then Firing, and outside it falls back to Search. What Firing does depends on
 * subCategory. Most types cast spread raycast volleys at the target, RPGLauncher spawns a
 * projectile copied from particle, and Mines instantiates particle as a mine. For most types
 * particle is the visible firing effect, while secondParticle is a warning shown in the last
 * second of cooldown.
 */
using UnityEngine;

public class EnemyGearScript : MonoBehaviour, IPUpdate
{
    public enum GearDamageType
    {
        NA,
        Contact,
        PerSecond,
        Hit,
        HitArea,
        HitContactArea,
        Electrical
    }
    public enum GearRate
    {
        NA,

        Permanent,
        SingleShot,
        Continuous,
        OneSec,
        ThreeSecs,
        FiveSecs
    }
    public enum SubCategory
    {
        NA,

        SMG,
        RPGLauncher,
        Flamethrower,
        Shotgun,
        Mines
    }
    public SubCategory subCategory;
    public GearDamageType gearDamageType;
    public GearRate gearRate;

    public float damage;
    public int distance;
    public float cooldown;
    /// <summary>
    /// Engagement range, set in Start to twice distance and compared each frame with the distance
    /// to the target.
    /// </summary>
    private float _distance;

    public int fireRadius,fireBullets;

    public bool penetrate;
    public float persistence;

    public AudioSource sound;

    public GameObject particle, secondParticle;

    public GameObject target;
    public Transform targetTransform;

    private GameObject[] targets;
    private Transform[] targetsTransform;

    private float laserFade = 0.4f;
    
    private GameObject car;

    private Transform carSocketPos;

    private Transform _gearSocketPos;

    /// <summary>
    /// Raises the ray origin and the RPG spawn point 0.75 units above the weapon's position.
    /// </summary>
    private Vector3 adjustment = new Vector3(0, 0.75f, 0);

    private Vector3 sideSocketL;
    private Vector3 sideSocketR;

    private float _distanceFromCar;

    public enum FireSequence
    {
        Search,
        Firing,
        Cooling
    }

    private EnemyGearScript.FireSequence fireSequence;

    private GearMoveTowardsPlayer rocket;

    /// <summary>
    /// Length of a Firing phase in seconds, taken from gearRate. NA, Permanent and Continuous leave
    /// it 0, so Firing ends on its first frame with a nonzero deltaTime.
    /// </summary>
    private float _gearRate;
    /// <summary>
    /// Time spent in the current Firing phase. shotRateTimer spaces volleys, and cooldownTimer
    /// times Cooling.
    /// </summary>
    private float fireRateTimer;
    private float shotRateTimer;
    private float cooldownTimer;
    private float shotAngle;
    private Vector3 castFrom;
    private Vector3 raycastDir;
    private Quaternion spreadAngle;
    private RaycastHit[] hits;
    private RaycastHit hit;
    private Vector3 _dir;
    private bool shotOnce;
    private float enemyCarMass;

    private EnemyCar _targetEnemyScript;

    private GameObject mine;

    protected void OnEnable()
    {
        DefaultPUpdate.AddDynamicPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveDynamicPUpdate(this);
    }

    protected void Start()
    {
        /* CALCULATIONS */

        _distance = distance * 2f;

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
            case GearRate.FiveSecs:
                _gearRate = 5f;
                break;
        }

        target = CarScript.Instance.gameObject;

        // HIDE SHOW PARTICLE

        if (subCategory == EnemyGearScript.SubCategory.Flamethrower)
        {
            HideParticle();
        }
        if (subCategory == EnemyGearScript.SubCategory.SMG)
        {
            HideParticle();
        }
        if (subCategory == EnemyGearScript.SubCategory.Shotgun)
        {
            HideParticle();
        }
    }
    
    public void PUpdate()
    {
        // Outside the During state both effects are hidden and nothing else runs, so timers and
        // the sequence stay where they were.
        if (GameManager.gameStatus != GameManager.GameStatus.During)
        {
            HideParticle();
            HideSecondParticle();
            return;
        }

        // Re-acquires the player car if the target has been destroyed.
        if (!target)
        {
            target = CarScript.Instance.gameObject;
        }

        if (target)
        {
            _distanceFromCar = (this.transform.position - this.target.transform.position).magnitude;
        }

        // Entering range from Search starts a fresh cooldown instead of firing at once. Leaving
        // range from Firing or Cooling drops back to Search.
        if (_distanceFromCar < _distance)
        {
            if (fireSequence == FireSequence.Search)
            {
                cooldownTimer = 0;
                fireSequence = FireSequence.Cooling;
            }
        }
        else
        {
            if (fireSequence == FireSequence.Firing || fireSequence == FireSequence.Cooling)
            {
                fireSequence = FireSequence.Search;
            }
        }

        switch (fireSequence)
        {
            case FireSequence.Search:
                cooldownTimer += Time.deltaTime;
                HideSecondParticle();

                switch (subCategory)
                {
                    case SubCategory.SMG:
                        HideParticle();
                        break;

                    case SubCategory.RPGLauncher:
                        break;

                    case SubCategory.Flamethrower:
                        HideParticle();
                        shotRateTimer = 0;
                        break;

                    default:
                        HideParticle();
                        break;
                }
                
                break;

            case FireSequence.Firing:

                // Drops one mine and switches to Cooling, but the rest of this case still runs for
                // this frame.
                if (subCategory == SubCategory.Mines)
                {
                    DropGear();
                    cooldownTimer = 0;
                    fireSequence = FireSequence.Cooling;
                }

                fireRateTimer += Time.deltaTime;
                shotRateTimer += Time.deltaTime;

                // At most one volley per second. Cooling leaves shotRateTimer at 1, so the first
                // volley fires on the first frame of Firing.
                if (shotRateTimer > 1f)
                {
                    // RPGLauncher fires no rays; its projectile is launched below.
                    if (target && subCategory != SubCategory.RPGLauncher)
                    {
                        switch (subCategory)
                        {
                            case SubCategory.SMG:
                                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SMG, 0.5f, transform.position, true, true);
                                break;

                            case SubCategory.Shotgun:
                                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Shotgun, 0.1f, transform.position, true, true);
                                break;

                            default:
                                break;
                        }

                        for (int i = 0; i < fireBullets; i++)
                        {
                            // In degrees, each pellet at the middle of its share of the spread. With
                            // fireRadius 30 and fireBullets 3, the offsets are -10, 0 and 10.
                            shotAngle = -fireRadius / 2f + (i + 0.5f) * fireRadius / fireBullets;

                            castFrom = transform.position + adjustment;
                            // The aim vector runs from the weapon to the target and is rotated
                            // about world up, so the spread is horizontal only.
                            raycastDir = target.transform.position - transform.position;

                            spreadAngle = Quaternion.AngleAxis(shotAngle, new Vector3(0, 1f, 0));
                            _dir = spreadAngle * raycastDir;

                            // Raycast takes this vector as a direction only and, with no
                            // maxDistance argument, casts without a length limit. Scaling by
                            // _distance therefore does not shorten the ray.
                            if (Physics.Raycast(castFrom, _dir * _distance, out hit))
                            {
                                GameObject go_hit;
                                // Only colliders tagged Player take damage. Any other hit still
                                // spawns an impact effect at the hit point, with no object passed.
                                if (hit.collider.gameObject.CompareTag("Player"))
                                {
                                    Singleton<GameManager>.Instance.carDamage += damage;
                                    CarScript.Instance.OnHit();
                                    go_hit = hit.collider.gameObject;
                                }
                                else
                                {
                                    go_hit = null;
                                }

                                switch (subCategory)
                                {
                                    case SubCategory.Flamethrower:
                                        Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageFlamethrower, hit.point, go_hit, true);
                                        break;

                                    default:
                                        Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageExplosion, hit.point, go_hit, true);
                                        break;
                                }
                            }
                        }
                    }

                    // Reset after each volley interval, including when no target exists or the
                    // weapon is an RPG.
                    shotRateTimer = 0;
                }

                // With ThreeSecs, Firing lasts just over three seconds, with a volley on its first
                // frame and then roughly once a second.
                if (fireRateTimer > _gearRate)
                {
                    cooldownTimer = 0;
                    shotRateTimer = 0;
                    fireSequence = FireSequence.Cooling;
                }
                
                switch (subCategory)
                {
                    // Fires one projectile per Firing phase and returns to Cooling in the same
                    // frame, so gearRate does not affect this type.
                    case SubCategory.RPGLauncher:
                        GameObject proj;
                        proj = Instantiate(particle, this.transform.position + adjustment, Quaternion.identity);
                        // Aims at the target's x and z at launch height, so the projectile starts
                        // level.
                        proj.transform.LookAt(new Vector3(target.transform.position.x, this.transform.position.y + adjustment.y, target.transform.position.z));
                        proj.SetActive(true);

                        // The projectile's script is looked up by its new instance in GMTPRef. It
                        // is then given this weapon's damage and told to hit the player cars
                        // layer.
                        GearMoveTowardsPlayer.GMTPRef.TryGetValue(proj, out rocket);
                        rocket.damage = damage;
                        rocket.TargetLayer = GameLayers.CarsLayer.Value;

                        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.RPG, 0.3f, transform.position, false, true);

                        cooldownTimer = 0;
                        shotRateTimer = 0;

                        fireSequence = FireSequence.Cooling;
                        break;

                    case SubCategory.Flamethrower:

                        // shotOnce makes the sound, the effect restart and the flametHit count
                        // happen once per Firing phase; Cooling clears it.
                        if (!shotOnce)
                        {
                            Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Flamethrower, 0.8f, transform.position, false, true);

                            // Hiding before showing restarts the flame effect when it is still
                            // active from an earlier phase.
                            if (particle.activeSelf) { HideParticle(); }
                            ShowParticle();

                            Singleton<UnlockableManager>.Instance.flametHit += 1;

                            shotOnce = true;
                        }

                        if (target != null)
                        {
                            this.transform.LookAt(target.transform.position);
                        }

                        break;

                    default:
                        // Other types keep the effect on and turn to face the target every frame
                        // while Firing.
                        ShowParticle();

                        if (this.transform != null)
                        {
                            this.transform.LookAt(target.transform.position);
                        }
                        break;
                }
                
                break;

            case FireSequence.Cooling:
                cooldownTimer += Time.deltaTime;

                // After cooldown seconds the weapon fires again, with the Firing timer reset.
                if (cooldownTimer > cooldown)
                {
                    fireRateTimer = 0;
                    shotRateTimer = 1f;

                    fireSequence = FireSequence.Firing;
                }

                // The warning effect shows during the last second of cooldown. With cooldown 4 it
                // appears after 3 seconds and hides as Firing starts.
                if (cooldownTimer > cooldown - 1f && fireSequence == FireSequence.Cooling)
                {
                    ShowSecondParticle();
                }
                else
                {
                    HideSecondParticle();
                }

                // RPGLauncher and Flamethrower leave particle untouched here, so a flame stays
                // visible through cooldown until Search or the end of play hides it.
                switch (subCategory)
                {
                    case SubCategory.SMG:
                        HideParticle();
                        break;

                    case SubCategory.RPGLauncher:
                        break;

                    case SubCategory.Flamethrower:
                        break;

                    default:
                        HideParticle();
                        break;
                }

                shotOnce = false;
                break;
        }
    }

    /// <summary>
    /// For SMG the sound source is unmuted with the effect and muted in HideParticle, so the gun is
    /// heard only while its effect shows.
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

    /// <summary>
    /// The activeSelf checks avoid calling SetActive every frame when the state has not changed.
    /// </summary>
    private void ShowSecondParticle()
    {
        if (secondParticle)
        {
            if (!secondParticle.activeSelf)
            {
                secondParticle.SetActive(true);
            }
        }
    }

    private void HideSecondParticle()
    {
        if (secondParticle)
        {
            if (secondParticle.activeSelf)
            {
                secondParticle.SetActive(false);
            }
        }
    }

    private void SetAlpha(Material material, float value)
    {
        Color matColor;
        matColor = material.color;
        matColor.a = value;
        material.color = matColor;
    }

    private void DropGear()
    {
        switch (subCategory)
        {
            case EnemyGearScript.SubCategory.Mines:
                if (particle != null)
                {
                    // Places the mine at the weapon's current position; the mine then acts on its
                    // own as a separate object.
                    mine = Instantiate(particle, this.transform.position, Quaternion.identity);

                    if (mine != null)
                    {
                        mine.name = "EnemyMine";
                        mine.SetActive(true);
                        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Mines, 0.25f, Vector3.zero, true, false);
                    }
                }
                break;
        }
    }
}
