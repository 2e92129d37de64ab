/*
 * Provides scene-wide particle effects from prefab fields, routing each request by the Type enum.
 * NewParticle takes an object from RequestParticle, poses it, optionally parents it and activates
 * it. RequestParticle reuses an object from that type's queue or instantiates the prefab; with
 * autoDestroy it schedules RecycleParticle to deactivate the object and requeue it five seconds
 * later. Wheel and car smoke effects are instead instantiated fresh on every call and returned as
 * their ParticleSystem. Awake must run before any request so the shared parent and the queues
 * exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleManager : Singleton<ParticleManager>
{
    /// <summary>
    /// Static, so every instance shares one parent; Awake creates the "ParticlesPool" object only
    /// when none exists, and new and recycled particles are kept under it.
    /// </summary>
    public static Transform particlesParent;
    public Transform particlePool;
    public int[] particlesToInstantiate;

    public GameObject pDamageExplosion;
    public GameObject pDamageExplosionAlt;
    public GameObject pCarExplosion;
    public GameObject pCarBigExplosion;
    public GameObject pDamageSmoke;
    public GameObject pDamageWhiteSmoke;
    public GameObject pDamageFallout;
    public GameObject pLaserDamage;
    public GameObject pEmpDamage;
    public GameObject pFlameDamage;
    public GameObject pWaterDamage;
    public GameObject pBushExplosion;
    public GameObject pFenceExplosion;
    public GameObject pEmpExplosion;
    public GameObject pHomoExplosion;
    public GameObject pCarSand;
    public GameObject pCarPerpetualSand;
    public GameObject pCarTrails;
    public GameObject pCarWhiteSmoke;
    public GameObject pCarBlackSmoke;
    public GameObject pCarDeathSmoke;
    public GameObject pCarFalloutSmoke;
    public GameObject pCarFalloutSmokeSnow;
    public GameObject pCarSnow;
    public GameObject pCarPerpetualSnow;

    /// <summary>
    /// Scratch reference shared by NewParticle, WheelParticles and SmokeParticles; it holds only
    /// the latest object and is overwritten on each call.
    /// </summary>
    GameObject _particle;
    GameObject requestedParticle;
    /// <summary>
    /// One FIFO queue of inactive, reusable objects per pooled Type. A queue only receives objects
    /// that RecycleParticle returns, so each type starts empty and fills as effects expire.
    /// </summary>
    public Dictionary<Type, Queue<GameObject>> particlePoolObj = new Dictionary<Type, Queue<GameObject>>();
    bool particleExist = false;

    /// <summary>
    /// Twenty-three kinds: the fourteen seeded in CreateParticlePool go through NewParticle and
    /// RequestParticle, and the other nine sand, snow, trail and car smoke kinds are served by
    /// WheelParticles or SmokeParticles.
    /// </summary>
    public enum Type
	{
        DamageExplosion, DamageExplosionAlt, CarExplosion, CarBigExplosion, EmpExplosion, DamageLaser, DamageSmoke, DamageWhiteSmoke,
        DamageEmp, DamageFallout, DamageFence, DamageFlamethrower, DamageWater, CarSand, CarPerpetualSand, CarTrails, CarWhiteSmoke,
        CarBlackSmoke, CarDeathSmoke, CarFalloutSmoke, HomoExplosion, CarSnow, CarPerpetualSnow
    };


    #region Monobehaviour Functions
    /// <summary>
    /// The pool parent is created before CreateParticlePool so anything pooled later has somewhere
    /// to live.
    /// </summary>
    protected void Awake()
    {
        _instance = this;
        if (particlesParent == null)
            particlesParent = new GameObject("ParticlesPool").transform;
        CreateParticlePool();
	}
    #endregion

    #region Crafting Engine Functions
    /// <summary>
    /// Seeds an empty queue for each of the fourteen pooled types. Dictionary.Add throws on a key
    /// already present, so this runs once per instance, from Awake.
    /// </summary>
    void CreateParticlePool()
    {
        particlePoolObj.Add(Type.DamageExplosion, new Queue<GameObject>());
        particlePoolObj.Add(Type.DamageExplosionAlt, new Queue<GameObject>());
        particlePoolObj.Add(Type.CarExplosion, new Queue<GameObject>());
        particlePoolObj.Add(Type.CarBigExplosion, new Queue<GameObject>());
        particlePoolObj.Add(Type.EmpExplosion, new Queue<GameObject>());
        particlePoolObj.Add(Type.HomoExplosion, new Queue<GameObject>());
        particlePoolObj.Add(Type.DamageFlamethrower, new Queue<GameObject>());
        particlePoolObj.Add(Type.DamageLaser, new Queue<GameObject>());
        particlePoolObj.Add(Type.DamageFallout, new Queue<GameObject>());
        particlePoolObj.Add(Type.DamageEmp, new Queue<GameObject>());
        particlePoolObj.Add(Type.DamageSmoke, new Queue<GameObject>());
        particlePoolObj.Add(Type.DamageWhiteSmoke, new Queue<GameObject>());
        particlePoolObj.Add(Type.DamageFence, new Queue<GameObject>());
        particlePoolObj.Add(Type.DamageWater, new Queue<GameObject>());
    }

    /// <summary>
    /// Gets an object from RequestParticle and places it at position. The switch sets its rotation,
    /// either identity or 270 degrees about X, and gives DamageExplosionAlt, CarExplosion and
    /// DamageWater a uniform scale of 3, 4 and 2. Parenting comes after placement with
    /// worldPositionStays true, so the effect keeps the given world position and then follows the
    /// parent. Activation is last, so the object is never shown at a stale pose.
    /// </summary>
    public void NewParticle(Type particle, Vector3 position, GameObject parent = null, bool autoDestroy = true)
    {
        _particle = RequestParticle(particle, autoDestroy);
        switch (particle)
        {
            case Type.DamageExplosion:
                _particle.transform.position = position;
                _particle.transform.rotation = Quaternion.identity;
                break;
            case Type.DamageExplosionAlt:
                _particle.transform.position = position;
                _particle.transform.rotation = Quaternion.Euler(new Vector3(270, 0f, 0f));
                _particle.transform.localScale = new Vector3(3f, 3f, 3f);                
                break;
            case Type.CarExplosion:
                _particle.transform.position = position;
                _particle.transform.rotation = Quaternion.Euler(new Vector3(270, 0f, 0f));
                _particle.transform.localScale = new Vector3(4f, 4f, 4f);
                break;
            case Type.CarBigExplosion:
                _particle.transform.position = position;
                _particle.transform.rotation = Quaternion.identity;
                break;
            case Type.EmpExplosion:
                _particle.transform.position = position;
                _particle.transform.rotation = Quaternion.Euler(new Vector3(270, 0f, 0f));
                break;
            case Type.HomoExplosion:
                _particle.transform.position = position;
                _particle.transform.rotation = Quaternion.Euler(new Vector3(270, 0f, 0f));
                break;
            case Type.DamageFlamethrower:
                _particle.transform.position = position;
                _particle.transform.rotation = Quaternion.Euler(new Vector3(270, 0f, 0f));
                break;
            case Type.DamageLaser:
                _particle.transform.position = position;
                _particle.transform.rotation = Quaternion.identity;
                break;
            case Type.DamageFallout:
                _particle.transform.position = position;
                _particle.transform.rotation = Quaternion.identity;
                break;
            case Type.DamageEmp:
                _particle.transform.position = position;
                _particle.transform.rotation = Quaternion.identity;
                break;
            case Type.DamageSmoke:
                _particle.transform.position = position;
                _particle.transform.rotation = Quaternion.Euler(new Vector3(270, 0f, 0f));
                break;
            case Type.DamageWhiteSmoke:
                _particle.transform.position = position;
                _particle.transform.rotation = Quaternion.Euler(new Vector3(270, 0f, 0f));
                break;
            case Type.DamageFence:
                _particle.transform.position = position;
                _particle.transform.rotation = Quaternion.Euler(new Vector3(270, 0f, 0f));
                break;
            case Type.DamageWater:
                _particle.transform.position = position;
                _particle.transform.rotation = Quaternion.Euler(new Vector3(270, 0f, 0f));
                _particle.transform.localScale = new Vector3(2, 2, 2);
                break;
        }

        // A pooled object attached here is moved back under particlesParent by RecycleParticle
        // when it expires.
        if (parent)
        {
            _particle.transform.SetParent(parent.transform, true);
        }
        _particle.SetActive(true);
    }

    /// <summary>
    /// Called whenever a particle is reuested for one of the pools. Returns a reference to an available particle, 
    /// if there are no available particles it instantiates a new one
    /// </summary>
    /// <param name="type">Particle type.</param>
    /// <returns>The particle.</returns>
    public GameObject RequestParticle(Type type, bool autoDestroy)
    {
        // Stays null when the type has no queue, which tells the autoDestroy branch below to
        // create one.
        Queue<GameObject> gameObjects;
        // An existing but empty queue falls through to instantiation. Example: the first two
        // DamageExplosion requests both instantiate the prefab. Five seconds later both are
        // queued, and a third request dequeues the first one created.
        if (particlePoolObj.TryGetValue(type, out gameObjects) && gameObjects.Count > 0)
        {
            requestedParticle = gameObjects.Dequeue();
        }
        else
        {
            switch (type)
            {
                case Type.DamageExplosion:
                    requestedParticle = Instantiate(pDamageExplosion, Vector3.zero, Quaternion.identity);
                    break;
                case Type.DamageExplosionAlt:
                    requestedParticle = Instantiate(pDamageExplosionAlt, Vector3.zero, Quaternion.identity);
                    break;
                case Type.CarExplosion:
                    requestedParticle = Instantiate(pCarExplosion, Vector3.zero, Quaternion.identity);
                    break;
                case Type.CarBigExplosion:
                    requestedParticle = Instantiate(pCarBigExplosion, Vector3.zero, Quaternion.identity);
                    break;
                case Type.EmpExplosion:
                    requestedParticle = Instantiate(pEmpExplosion, Vector3.zero, Quaternion.identity);
                    break;
                case Type.HomoExplosion:
                    requestedParticle = Instantiate(pHomoExplosion, Vector3.zero, Quaternion.identity);
                    break;
                case Type.DamageFlamethrower:
                    requestedParticle = Instantiate(pFlameDamage, Vector3.zero, Quaternion.identity);
                    break;
                case Type.DamageLaser:
                    requestedParticle = Instantiate(pLaserDamage, Vector3.zero, Quaternion.identity);
                    break;
                case Type.DamageFallout:
                    requestedParticle = Instantiate(pDamageFallout, Vector3.zero, Quaternion.identity);
                    break;
                case Type.DamageEmp:
                    requestedParticle = Instantiate(pEmpDamage, Vector3.zero, Quaternion.identity);
                    break;
                case Type.DamageSmoke:
                    requestedParticle = Instantiate(pDamageSmoke, Vector3.zero, Quaternion.identity);
                    break;
                case Type.DamageWhiteSmoke:
                    requestedParticle = Instantiate(pDamageWhiteSmoke, Vector3.zero, Quaternion.identity);
                    break;
                case Type.DamageFence:
                    requestedParticle = Instantiate(pFenceExplosion, Vector3.zero, Quaternion.identity);
                    break;
                case Type.DamageWater:
                    requestedParticle = Instantiate(pWaterDamage, Vector3.zero, Quaternion.identity);
                    break;
            }
        }

        if (requestedParticle != null)
        {
            requestedParticle.transform.SetParent(particlesParent);
            // Without autoDestroy no recycle is scheduled, so the object never returns to the pool
            // and the caller owns its lifetime.
            if (autoDestroy)
            {
                // Creates and registers a queue for a type CreateParticlePool did not seed, so the
                // recycle below has a queue to return the object to.
                if (gameObjects == null)
                {
                    gameObjects = new Queue<GameObject>();
                    particlePoolObj.Add(type, gameObjects);                    
                }

                // Every autoDestroy request, reused objects included, schedules its own return
                // after a fixed 5 seconds of scaled game time, regardless of how long the effect
                // itself runs.
                StartCoroutine(RecycleParticle(requestedParticle, gameObjects, 5.0f));
            }
        }

        return requestedParticle;
    }

    /// <summary>
    /// Waits lenght seconds, then deactivates the object, moves it back under particlesParent and
    /// enqueues it for reuse.
    /// </summary>
    IEnumerator RecycleParticle(GameObject particleObject, Queue<GameObject> queue, float lenght)
    {
        yield return new WaitForSeconds(lenght);
        // A Unity object destroyed in the meantime, for example along with a parent it was
        // attached to, compares equal to null and is dropped instead of pooled.
        if (particleObject != null)
        {
            particleObject.SetActive(false);
            particleObject.transform.SetParent(particlesParent);
            queue.Enqueue(particleObject);
        }
    }
    #endregion

    #region Sets up the particles that are going to be attached to the wheels
    /// <summary>
    /// Instantiates a new wheel effect on every call, with no pooling or recycling, and returns its
    /// ParticleSystem component, or null if the prefab has none.
    /// </summary>
    public ParticleSystem WheelParticles(Type particle, GameObject parent)
    {
        switch(particle)
        {
            case Type.CarSand:
                _particle = Instantiate(pCarSand, Vector3.zero, Quaternion.identity);
                break;
            case Type.CarPerpetualSand:
                _particle = Instantiate(pCarPerpetualSand, Vector3.zero, Quaternion.identity);
                break;
            case Type.CarTrails:
                _particle = Instantiate(pCarTrails, Vector3.zero, Quaternion.identity);
                break;
            case Type.CarPerpetualSnow:
                _particle = Instantiate(pCarPerpetualSnow, Vector3.zero, Quaternion.identity);
                break;
            case Type.CarSnow:
                _particle = Instantiate(pCarSnow, Vector3.zero, Quaternion.identity);
                break;
        }

        if (parent)
        {
            // worldPositionStays true keeps the instance at the world origin where it was created,
            // so its local offset under parent depends on where the parent is.
            _particle.transform.SetParent(parent.transform, true);
        }
        else
        {
            _particle.transform.SetParent(particlesParent);
        }

        _particle.SetActive(true);
        return _particle.GetComponent<ParticleSystem>();
    }
    #endregion

    #region Sets up the particles that are going to be attached to the Car
    /// <summary>
    /// Like WheelParticles, each call creates a new object the caller is responsible for. Smoke
    /// kinds are tilted 270 degrees about X, and trails keep identity rotation.
    /// </summary>
    public ParticleSystem SmokeParticles(Type particle, GameObject parent)
    {
        switch (particle)
        {
            case Type.CarWhiteSmoke:
                _particle = Instantiate(pCarWhiteSmoke, Vector3.zero, Quaternion.Euler(new Vector3(270, 0f, 0f)));
                break;
            case Type.CarBlackSmoke:
                _particle = Instantiate(pCarBlackSmoke, Vector3.zero, Quaternion.Euler(new Vector3(270, 0f, 0f)));
                break;
            case Type.CarDeathSmoke:
                _particle = Instantiate(pCarDeathSmoke, Vector3.zero, Quaternion.Euler(new Vector3(270, 0f, 0f)));
                break;
            case Type.CarTrails:
                _particle = Instantiate(pCarTrails, Vector3.zero, Quaternion.identity);
                break;
            case Type.CarFalloutSmoke:
                // Fallout smoke uses its snow prefab when the loaded scene is Winter or Arena, and
                // the regular prefab in any other scene.
                if (GameManager.LoadedGameScene == GameManager.GameScene.Winter || GameManager.LoadedGameScene == GameManager.GameScene.Arena)
                {
                    _particle = Instantiate(pCarFalloutSmokeSnow, Vector3.zero, Quaternion.Euler(new Vector3(270, 0f, 0f)));
                }
                else
                {
                    _particle = Instantiate(pCarFalloutSmoke, Vector3.zero, Quaternion.Euler(new Vector3(270, 0f, 0f)));
                }
                break;
        }

        if (parent)
        {
            // worldPositionStays false turns the origin position and the 270-degree tilt into
            // local values, so the smoke sits at the parent's pivot and turns with it.
            _particle.transform.SetParent(parent.transform, false);
        }
        else
        {
            _particle.transform.SetParent(particlesParent);
        }

        _particle.SetActive(true);
        return _particle.GetComponent<ParticleSystem>();
    }
    #endregion
}
