/*
 * Runs the player's car on top of the vehicle controller. It caches the controller, rigidbody,
 * renderer and smoke particles, and sets the engine volume and pitch range from the saved car id.
 * Each frame it updates pitch, the stall timer, acid damage, nitro easing, status events and the
 * walkable-area flag. Start runs Init and then CarStart; Init must follow Start's caching because
 * it uses the controller and renderer. CarStop freezes X and Z position, and CarUserControl sends
 * throttle only while constraints are None, so these two calls switch the car between driving and
 * held.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.Vehicles.Car;
using UnityEngine.AI;
using System;

[RequireComponent(typeof(AudioSource))]
public class CarScript : MonoBehaviour
{

    #region Defines

    /// <summary>
    /// Needs a Renderer, whose material Start keeps. Update sets this object's local Y to minus the
    /// controller's suspension distance every frame.
    /// </summary>
    public GameObject carMesh;
    private AudioSource engineSound = null;

    /// <summary>
    /// Registry of enabled cars keyed by their GameObject, so GetCar can map an object to its
    /// script. OnEnable adds the entry, OnDisable removes it, and enabling the car again overwrites
    /// it.
    /// </summary>
    private static Dictionary<GameObject, CarScript> activeCars = new Dictionary<GameObject, CarScript>(2);

    public int carResistance;

    [HideInInspector]
    public float carImpactMultiplier;

    [HideInInspector]
    public float carBaseDamage;

    [HideInInspector]
    public bool nitroEnabled = false;

    // Top speed and torque, as multiples of the originals, that the Nitro gear's boost aims at.
    public float nitroSpeedMultiplier = 1.5f;
    public float nitroTorqueMultiplier = 1.5f;
    /// <summary>
    /// Multipliers that ChangeSpeed sets and MoveToTargetParams applies every Update; 1 means the
    /// original values.
    /// </summary>
    float speedMultiplier = 1;
    float torqueMultiplier = 1;

    /// <summary>
    /// Recomputed each frame from the originals and the multipliers; Init resets them together with
    /// the controller values.
    /// </summary>
    private float targetSpeed;
    private float targetTorque;
    /// <summary>
    /// Read from the controller in Start before any change, so all later scaling and the pitch
    /// curve are relative to these.
    /// </summary>
    [HideInInspector] public float originalSpeed = 0;
    [HideInInspector] public float originalTorque = 0;

    #region Cached

    public Rigidbody Rigidbody;
    Renderer _renderer = null;
    protected ParticleSystem whiteSmokeParticle;
    protected ParticleSystem blackSmokeParticle;
    protected ParticleSystem deathSmokeParticle;
    protected ParticleSystem perpetualSandParticle;
    protected ParticleSystem falloutSmokeParticle;
    [HideInInspector]
    public float actualSpeed;

    Material _carMaterial = null;
    public CarController CarController = null;
    public CarUserControl CarUserControl = null;
    #endregion

    /// <summary>
    /// Local position that ResetTransform puts the car back to, with zero rotation.
    /// </summary>
    Vector3 startPosition = new Vector3(44.67f, 0.55f, 68.72f);
    Vector3 startRotation = Vector3.zero;

    #region Turbo

    float enemyCarVelocity;
    float enemyAngle;
    float carDamage;

    #endregion

    /// <summary>
    /// Car Status
    /// </summary>
    [HideInInspector]
    public bool isDead;

    /// <summary>
    /// Set by Init; Arena initialises a car that still lacks it.
    /// </summary>
    [HideInInspector]
    public bool initialized;

    /// <summary>
    /// True while the car runs for a game in progress: CarStart during GameStatus.During sets it,
    /// CarStop clears it. GameManager treats it as an error right after a level load.
    /// </summary>
    [HideInInspector]
    public bool started;

    /// <summary>
    /// Timer for being not moving
    /// </summary>
    [HideInInspector]
    public float carBlockedCounter;


    Vector3 playerTeleportVector;

    Vector3 explosionAdjustment = new Vector3(0, 1, 0);
    [HideInInspector]
    public Transform[] sockets;

    public Transform SocketsParent;

    [AssignAutomatically(AssignAutomatically.SearchIn.This, AssignAutomatically.SearchIn.Children)]
    public BustedSensor BustedSensor;

    bool contactGear = false;
    [HideInInspector] public bool insideAcidPool = false;
    float soundCounter = 0;
    float soundVolume = 0;
    float metersTraveled = 0;
    float secondsElapsed = 0;
    bool hasHit = false;

    float defaultVolume = 0.5f;
    float engineVolume;
    float minPitch;
    float maxPitch;
    float pitchMultiplier;
    int carStartThrust = 5;

    RaycastHit hit;

    public enum Sockets
    {
        FrontSocket, SideSocketL, SideSocketR, RearSocket, CenterSocket, TopSocket
    };

    public delegate void CarStatusUpdateHandler(CarStatusUpdateData data);
    public static event CarStatusUpdateHandler CarStatusUpdate;

    /// <summary>
    /// One object is reused for every CarStatusUpdate, so subscribers see its fields overwritten
    /// the next frame and must copy whatever they keep.
    /// </summary>
    CarStatusUpdateData carStatusUpdateData = new CarStatusUpdateData();

    /// <summary>
    /// Raised by OnHit only on the first hit, since nothing in this class clears hasHit.
    /// </summary>
    public static event Action Hit;

    public event Action CarStarted;
    public event Action CarStopped;

    public class CarStatusUpdateData
    {
        public int MetersTraveled = 0;
        public int SecondsElapsed = 0;
        public bool IsOffroad = false;
        public bool IsInToxicArea = false;
        public bool IsInAir = false;
        public bool hasHit = false;
    }

    #endregion

    #region Properties
    /// <summary>
    /// Points at the car whose Awake ran last; the camera follows this one.
    /// </summary>
    public static CarScript Instance { get; private set; }

    /// <summary>
    /// Returns false and a null script for an object not in the registry, such as a disabled car.
    /// </summary>
    public static bool GetCar(GameObject go, out CarScript script)
    {
        return activeCars.TryGetValue(go, out script);
    }
    #endregion

    #region Unity Methods

    protected void OnEnable()
    {
        activeCars[gameObject] = this;
    }

    protected void OnDisable()
    {
        activeCars.Remove(gameObject);
    }

    protected void OnDestroy()
    {
        engineSound.Stop();
    }

    /// <summary>
    /// Runs before Start, so the sockets and smoke particles exist before Init hides them.
    /// </summary>
    protected void Awake()
    {
        Instance = this;
        whiteSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarWhiteSmoke, gameObject);
        blackSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarBlackSmoke, gameObject);
        deathSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarDeathSmoke, gameObject);

        sockets = new Transform[6];

        if (SocketsParent == null)
        {
            SocketsParent = transform;
        }

        // Transform.Find returns null for a missing child, so the front, side and rear slots can
        // stay null; only the center and top slots are sure to be set.
        sockets[(int)Sockets.FrontSocket] = SocketsParent.Find("FrontSocket");
        sockets[(int)Sockets.SideSocketL] = SocketsParent.Find("SideSocketL");
        sockets[(int)Sockets.SideSocketR] = SocketsParent.Find("SideSocketR");
        sockets[(int)Sockets.RearSocket] = SocketsParent.Find("RearSocket");
        sockets[(int)Sockets.CenterSocket] = SocketsParent;
        sockets[(int)Sockets.TopSocket] = SocketsParent.Find("TopSocket");

        if (sockets[(int)Sockets.TopSocket] == null)
        {
            sockets[(int)Sockets.TopSocket] = transform;
        }
    }

    public void Start()
    {
        _renderer = carMesh.GetComponent<Renderer>();
        CarUserControl = GetComponent<CarUserControl>();
        CarController = GetComponent<CarController>();
        // Kept so Init can put this material back after another one has been assigned to the
        // renderer.
        _carMaterial = _renderer.material;
        originalSpeed = CarController.m_Topspeed;
        originalTorque = CarController.m_FullTorqueOverAllWheels;
        targetSpeed = originalSpeed;
        targetTorque = originalTorque;
        pitchMultiplier = targetSpeed;

        engineSound = GetComponent<AudioSource>();

        // Picks engine volume and pitch range by the saved ActiveCar id. Ids not listed use the
        // default: volume 0.5/1.5, about 0.33, and pitch from 0.5 to 1.5. Volumes scale
        // defaultVolume, so a factor of 1.2 gives 0.6.
        switch (PlayerPrefs.GetInt("ActiveCar"))
        {
            case 11:
            case 10:
            case 55:

                engineVolume = defaultVolume * 1.2f;
                minPitch = 0.6f;
                maxPitch = 1.7f;
                break;
            case 12:
            case 13:
                engineVolume = defaultVolume / 1.5f;
                minPitch = 0.6f;
                maxPitch = 2.0f;
                break;
            case 20:
            case 21:
                engineVolume = defaultVolume / 1.2f;
                minPitch = 1.15f;
                maxPitch = 2.1f;
                break;
            case 51:
            case 50:
                engineVolume = defaultVolume / 1.0f;
                minPitch = 0.5f;
                maxPitch = 0.9f;
                break;
            case 27:
            case 26:
            case 33:
            case 32:
                engineVolume = defaultVolume * 1.1f;
                minPitch = 0.8f;
                maxPitch = 3.0f;
                break;
            case 29:
            case 28:
            case 58:
                engineVolume = defaultVolume;
                minPitch = 0.5f;
                maxPitch = 1.4f;
                break;
            case 19:
            case 18:
                engineVolume = defaultVolume / 1.5f;
                minPitch = 0.4f;
                maxPitch = 1.5f;
                break;
            case 14:
            case 15:
                engineVolume = defaultVolume / 1.5f;
                minPitch = 0.7f;
                maxPitch = 1.8f;
                break;
            case 53:
            case 52:
                engineVolume = defaultVolume / 2.0f;
                minPitch = 0.8f;
                maxPitch = 1.3f;
                break;
            case 7:
            case 6:
            case 43:
            case 42:
                engineVolume = defaultVolume / 1.5f;
                minPitch = 0.4f;
                maxPitch = 2.5f;
                break;
            case 25:
            case 24:
            case 39:
            case 38:
                engineVolume = defaultVolume / 2.0f;
                minPitch = 1.0f;
                maxPitch = 4.0f;
                break;
            case 17:
            case 16:
            case 47:
            case 46:
                engineVolume = defaultVolume * 3.0f;
                minPitch = 0.4f;
                maxPitch = 1.1f;
                break;
            case 49:
            case 48:
                engineVolume = defaultVolume / 1.5f;
                minPitch = 1.0f;
                maxPitch = 1.8f;
                break;
            case 23:
            case 22:
                engineVolume = defaultVolume * 1.15f;
                minPitch = 0.2f;
                maxPitch = 0.7f;
                break;
            case 1:
            case 0:
            case 2:
            case 3:
            case 41:
            case 40:
            case 45:
            case 44:
                engineVolume = defaultVolume * 1.2f;
                minPitch = 0.2f;
                maxPitch = 0.75f;
                break;
            case 5:
            case 4:
            case 37:
            case 36:
                engineVolume = defaultVolume / 1.6f;
                minPitch = 0.05f;
                maxPitch = 0.5f;
                break;
            case 31:
            case 30:
            case 35:
            case 34:
                engineVolume = defaultVolume / 1.1f;
                minPitch = 0.5f;
                maxPitch = 1.45f;
                break;
            case 54:
                engineVolume = defaultVolume / 4.0f;
                minPitch = 0.7f;
                maxPitch = 1.2f;
                break;
            case 59:
                engineVolume = defaultVolume / 2.0f;
                minPitch = 1.5f;
                maxPitch = 3.0f;
                break;
            case 56:
            case 57:
                engineVolume = defaultVolume / 1.5f;
                minPitch = 1.0f;
                maxPitch = 1.8f;
                break;
            default:
                engineVolume = defaultVolume / 1.5f;
                minPitch = 0.5f;
                maxPitch = 1.5f;
                break;
        }

        engineSound.loop = true;
        engineSound.volume = engineVolume;
        // A spatial blend of 0 plays the engine as 2D sound, at the same level wherever the
        // listener is.
        engineSound.spatialBlend = 0f;
        engineSound.Play();

        // Init first stops and resets the car, then CarStart releases it with its forward push.
        Init();
        CarStart();
    }

    /// <summary>
    /// Sets brake torque from mass, top speed in metres per second and the mean radius of the first
    /// four wheel colliders. Example: mass 1500, 36 KPH (10 m/s) and radius 0.4 give
    /// 1500*10*0.4/1.5 = 4000.
    /// </summary>
    protected void SetBrakeTorque()
    {
        float radius = 0;
        for (int i = 0; i < 4; i++)
        {
            radius += CarController.m_WheelColliders[i].radius;
        }
        radius *= 0.25f;

        float topSpeed = originalSpeed;

        // Converts top speed to metres per second; other speed types pass through unchanged.
        switch (CarController.m_SpeedType)
        {
            case Rebirth_SpeedType.MPH:
                topSpeed /= 2.2369363f;
                break;
            case Rebirth_SpeedType.KPH:
                topSpeed /= 3.6f;
                break;
            default:
                break;
        }

        float brakeTorque = (Rigidbody.mass * topSpeed * radius) / 1.5f;
        Debug.Log("brto:" + brakeTorque);
        CarController.m_BrakeTorque = brakeTorque;
    }

    public void Update()
    {
        actualSpeed = Rigidbody.velocity.magnitude;
        soundCounter += Time.deltaTime;

        if (engineSound)
        {
            // Mathf.Lerp clamps its fraction, so pitch reaches maxPitch once speed reaches 40% of
            // originalSpeed. With originalSpeed 100, a speed of 20 gives the midpoint between
            // minPitch and maxPitch.
            engineSound.pitch = Mathf.Lerp(minPitch, maxPitch, actualSpeed / (originalSpeed / 2.5f));
        }

        // Counts how long speed has stayed under 5; any faster frame resets it to zero.
        if (actualSpeed < 5)
        {
            carBlockedCounter += Time.deltaTime;
        }
        else
        {
            carBlockedCounter = 0;
        }

        if (insideAcidPool)
        {
            AcidPool();
        }

        // Runs every frame, so nitro changes ease in and out instead of jumping.
        MoveToTargetParams(speedMultiplier, torqueMultiplier);

        UpdateEvents();
        UpdateIsInWalkableArea();

        carMesh.transform.localPosition = new Vector3(0, -CarController.suspensionsDistance, 0);
    }

    public bool IAWalkableArea { get; private set; }
    protected float walkableAreaTimer = 0;
    public float StopScoreTimeWhenInNonWalkableArea = 2f;
    protected void UpdateIsInWalkableArea()
    {
        Vector3 carPosition = transform.position;
        NavMeshHit hit;
        float mult = 1;
        // Casts straight down 10 units from the car's own position; a ray stopped short of its end
        // (no mesh under the car to trace on) counts as outside the walkable area.
        if (NavMesh.Raycast(carPosition, carPosition + Vector3.down * 10f, out hit, NavMesh.AllAreas))
        {
            mult = -1;
        }

        // The timer rises while the car is on the NavMesh and falls otherwise, so the flag flips
        // only after the car has stayed on one side long enough to cross zero.
        walkableAreaTimer += Time.deltaTime * mult;
        // With the default limit of 2, a car long on the mesh sits at +2. It must be off the mesh
        // for just over 2 seconds before the flag turns false, and coming back takes as long.
        walkableAreaTimer = Mathf.Clamp(walkableAreaTimer, -StopScoreTimeWhenInNonWalkableArea, StopScoreTimeWhenInNonWalkableArea);

        // Zero counts as walkable, so a fresh timer starts true.
        IAWalkableArea = walkableAreaTimer >= 0;
    }

    /// <summary>
    /// Reports distance and time as whole steps since the last report, not as totals. Only complete
    /// 5-unit distances and whole seconds are sent, and the remainders carry over.
    /// </summary>
    private void UpdateEvents()
    {
        metersTraveled += actualSpeed * Time.deltaTime;

        // Example: a remainder of 4 plus 3 units this frame gives 7, so 1 is reported and the
        // modulo below keeps 2.
        int metersTraveledInt = Mathf.FloorToInt(metersTraveled / 5);
        secondsElapsed += Time.deltaTime;

        int secondsElapsedInt = Mathf.FloorToInt(secondsElapsed);

        if (CarStatusUpdate != null)
        {
            carStatusUpdateData.MetersTraveled = metersTraveledInt;
            carStatusUpdateData.SecondsElapsed = secondsElapsedInt;
            // The car counts as in the air only when the controller reports all four wheels off
            // the ground.
            carStatusUpdateData.IsInAir = CarController.WheelsNotGrounded == 4;
            // The city area's triggers are its roads; outside all of them the car is offroad.
            var city = GameArea.GameAreas[(int)GameArea.Area.City];
            isOffroad = city != null && !Array.Exists(city.AreaTriggers, t => t.AreaTriggered);
            carStatusUpdateData.IsOffroad = isOffroad;
            carStatusUpdateData.IsInToxicArea = acidPoolsCounter > 0;
            carStatusUpdateData.hasHit = hasHit;
            CarStatusUpdate(carStatusUpdateData);
        }

        // These trims run even with no subscriber, so distance and time covered then are dropped,
        // not queued.
        metersTraveled %= 5;
        secondsElapsed = Mathf.Repeat(secondsElapsed, 1);
    }

    /// <summary>
    /// Restore defaults
    /// </summary>
    public void Init()
    {
        // CarStop runs first, so the car is frozen and muted while its state is reset; the caller
        // must start it again.
        CarStop();

        CarController.m_Topspeed = targetSpeed = originalSpeed;

        CarController.m_FullTorqueOverAllWheels = targetTorque = originalTorque;
        ShowParticleSystem(whiteSmokeParticle, false);
        ShowParticleSystem(blackSmokeParticle, false);
        // Stops and clears the death smoke so no leftover particles remain, unlike the other
        // systems, which only have their emission turned off.
        PlayParticleSystem(deathSmokeParticle, false);
        ShowParticleSystem(perpetualSandParticle, false);
        ShowParticleSystem(falloutSmokeParticle, false);
        _renderer.material = _carMaterial;
        carBlockedCounter = 0;
        insideAcidPool = false;
        // The counters are zeroed directly, without exit calls, so grip is restored explicitly
        // below.
        acidPoolsCounter = icePoolsCounter = 0;
        CarController.SetGrip(true);
        initialized = true;
    }

    public void CarStart()
    {
        if (CarStarted != null)
        {
            CarStarted();
        }

        engineSound.mute = false;

        isDead = false;
        // started is true only if the game is already running; a car started at any other time
        // stays not started.
        started = GameManager.gameStatus == GameManager.GameStatus.During;
        Rigidbody.velocity = Vector3.zero;

        ShowParticleSystem(perpetualSandParticle, true);

        // Lifting the constraints lets CarUserControl send throttle again.
        Rigidbody.constraints = RigidbodyConstraints.None;
        // CarThrust replaces the zeroed velocity with a push of 15 forward.
        CarThrust();
    }

    public void CarStop()
    {
        if (CarStopped != null)
        {
            CarStopped();
        }

        engineSound.mute = true;
        started = false;

        Rigidbody.velocity = Vector3.zero;
        ShowParticleSystem(perpetualSandParticle, false);
        // Y stays free, so a stopped car can still fall and settle but cannot slide sideways;
        // CarUserControl then sends steering only.
        Rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
    }

    public void ResetTransform()
    {
        Rigidbody.velocity = Vector3.zero;
        // Set in local space, so the reset point moves with the car's parent.
        transform.localPosition = startPosition;
        transform.localRotation = Quaternion.Euler(startRotation);
    }

    /// <summary>
    /// Only toggles emission, so particles already emitted live out their time; a null system is
    /// ignored.
    /// </summary>
    public void ShowParticleSystem(ParticleSystem ps, bool show)
    {
        if (ps != null)
        {
            if (show)
            {
                ParticleSystem.EmissionModule em = ps.emission;
                em.enabled = true;
            }
            else
            {
                ParticleSystem.EmissionModule em = ps.emission;
                em.enabled = false;
            }
        }
    }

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
                // Clear removes live particles at once, so stopping leaves nothing visible.
                ps.Clear();
                ps.Stop();
            }
        }
    }

    public void Explode()
    {
        // Force and smoke happen once; later calls only keep isDead set. The impulse is 5000 with
        // radius 5, centred on the car's own position.
        if (!isDead)
        {
            PlayParticleSystem(deathSmokeParticle, true);

            Rigidbody.AddExplosionForce(5000, transform.position, 5, 0, ForceMode.Impulse);
        }

        isDead = true;
    }

    float reverseCollisionTimer = 0;
    bool cheatPressed = false;

    bool isOffroad = false;

    public float dist;

    public void OnHit()
    {
        if (!hasHit)
        {
            if (Hit != null)
            {
                Hit();
            }
        }

        hasHit = true;
    }

    public void ShowWhiteSmoke()
    {
        ShowParticleSystem(whiteSmokeParticle, true);
    }

    public void HideWhiteSmoke()
    {
        ShowParticleSystem(whiteSmokeParticle, false);
    }

    public void ShowBlackSmoke()
    {
        ShowParticleSystem(blackSmokeParticle, true);
    }

    public void HideBlackSmoke()
    {
        ShowParticleSystem(blackSmokeParticle, false);
    }

    public void PlayDeathSmoke()
    {
        PlayParticleSystem(deathSmokeParticle, true);
    }

    float acidPoolTimer = 0;
    int acidPoolsCounter = 0;

    int icePoolsCounter = 0;

    private void AcidPool()
    {
        // Damage is added once the timer passes one second, and resetting to zero drops the
        // excess, so ticks come a little over a second apart.
        acidPoolTimer += Time.deltaTime;

        if (acidPoolTimer > 1f)
        {
            Singleton<GameManager>.Instance.carDamage += GameParams.acidPoolDamage;
            acidPoolTimer = 0;
        }
    }

    /// <summary>
    /// Aims top speed and torque at the nitro multiples while nitroEnabled, otherwise at the
    /// originals; Update moves them there gradually.
    /// </summary>
    public void ChangeSpeed()
    {
        speedMultiplier = nitroEnabled ? nitroSpeedMultiplier : 1;
        torqueMultiplier = nitroEnabled ? nitroTorqueMultiplier : 1;
    }

    /// <summary>
    /// The player's damage goes to GameManager.carDamage; the push matches an enemy car's.
    /// </summary>
    public void ExplosiveTriggered(Transform explosive)
    {
        Singleton<GameManager>.Instance.carDamage += GameParams.barrelDamage;
        Rigidbody.AddExplosionForce(7500, explosive.position, 10, 0, ForceMode.Impulse);
    }

    /// <summary>
    /// Pools may overlap: the first one entered starts the per-second acid damage (see AcidPool)
    /// and it stops when the last one is left.
    /// </summary>
    public void EnterInAcidPool(AcidPool acidPool)
    {
        // The counter rises for every pool, but the timer resets only on the first, so the first
        // damage comes after a full second inside.
        acidPoolsCounter++;

        if (!insideAcidPool)
        {
            acidPoolTimer = 0;
            insideAcidPool = true;
        }
    }

    public void ExitAcidPool(AcidPool acidPool)
    {
        acidPoolsCounter--;

        // The clamp stops an extra exit from driving the counter negative, so the next entry still
        // counts as the first.
        if (acidPoolsCounter <= 0)
        {
            acidPoolsCounter = 0;
            insideAcidPool = false;
        }
    }

    /// <summary>
    /// Grip is removed on the first ice pool entered and restored when the last one is left.
    /// </summary>
    public void EnterIcePool(IcePool icePool)
    {
        if (icePoolsCounter == 0)
        {
            CarController.SetGrip(false);
        }

        icePoolsCounter++;
    }

    public void ExitIcePool(IcePool icePool)
    {
        // Same clamp as the acid counter; grip returns when the count reaches zero.
        icePoolsCounter--;

        if (icePoolsCounter <= 0)
        {
            icePoolsCounter = 0;
            CarController.SetGrip(true);
        }
    }

    public void CarThrust()
    {
        // Overwrites the current velocity instead of adding to it, so the car leaves at 15 units a
        // second along its facing, whatever its earlier motion.
        Rigidbody.velocity = transform.forward * 15f;
    }

    /// <summary>
    /// Moves top speed toward its target by half the original per second, and torque by a fifth per
    /// second. Example with nitro at 1.5: top speed goes from 1x to 1.5x in 1 second and torque in
    /// 2.5 seconds; switching nitro off reverses at the same rates.
    /// </summary>
    void MoveToTargetParams(float speedScale = 1, float torqueScale = 1)
    {
        targetSpeed = originalSpeed * speedScale;
        targetTorque = originalTorque * torqueScale;

        float torqueStep = originalTorque * Time.deltaTime * 0.2f;
        float speedStep = originalSpeed * Time.deltaTime * 0.5f;
        CarController.m_Topspeed = Mathf.MoveTowards(CarController.m_Topspeed, targetSpeed, speedStep);
        CarController.m_FullTorqueOverAllWheels = Mathf.MoveTowards(CarController.m_FullTorqueOverAllWheels, targetTorque, torqueStep);
    }

    #endregion
}
