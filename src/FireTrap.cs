/*
 * Cycles a fire trap through Off, TurningOn and On using a chain of coroutines. Each coroutine
 * waits its configured time, then calls ChangeState and starts the next one. ChangeState stores
 * the state, and TrapStateManager applies it to particle emission, the light, the collider and an
 * optional AcidPool. While On, Update advances a timer and samples the curve built in SetCurve to
 * scale the particles and set the light. OffState zeroes the timer and halts Update again. Start
 * needs GameManager's active car, and the Off state reads CarScript.Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireTrap : MonoBehaviour
{
    public enum TrapState
    {
        Off, TurningOn, On
    };

    CarScript _player;

    Collider _collider;
    AcidPool _pool;

    Keyframe[] _curveKeys;

    float timer;
    float _scaleParam;
    bool canUpdate = false;
    public TrapState state;
    
    public AnimationCurve curve;

    public float increaseDuratiuon, offTime, turningOnTime, onTime;

    public ParticleSystem[] fireParticles;
    public Light fireLight;

    // Start is called before the first frame update
    void Start()
    {
        _player = Singleton<GameManager>.Instance.activeCar.GetComponent<CarScript>();

        _collider = GetComponent<Collider>();
        _pool = GetComponent<AcidPool>();

        // Applies the Off settings immediately, so the collider and pool start disabled before the
        // first wait begins.
        ChangeState(TrapState.Off);

        StartCoroutine(OffState());
        
        SetCurve();
    }
    

    void SetCurve()
    {
        // The keys form a plateau. With onTime 5 and increaseDuratiuon 1, the keys are (0, 0.4),
        // (1, 1), (4, 1) and (5, 0.4): the value ramps up over one second, holds, then ramps down
        // by the end of On.
        curve.AddKey(new Keyframe(0, 0.4f));
        curve.AddKey(new Keyframe(increaseDuratiuon, 1));
        curve.AddKey(new Keyframe(onTime - increaseDuratiuon, 1));
        curve.AddKey(new Keyframe(onTime, 0.4f));

        _curveKeys = curve.keys;
    }

    // Update is called once per frame
    void Update()
    {
        if(!canUpdate)
            return;
        
        // The timer counts seconds since On began, because OffState zeroed it and Update was
        // halted until then.
        timer += Time.deltaTime;

        _scaleParam = curve.Evaluate(timer);
        // The light follows the curve times ten, so it ranges from 4 at 0.4 up to 10 at the
        // plateau.
        fireLight.intensity = curve.Evaluate(timer) * 10f;
        
        foreach (var ps in fireParticles)
        {
            ps.gameObject.transform.localScale = new Vector3(_scaleParam, _scaleParam, _scaleParam);
        }
    }

    IEnumerator OffState()
    {
        timer = 0f;
        canUpdate = false;
      
        yield return new WaitForSeconds(offTime);

        ChangeState(TrapState.TurningOn);
        StartCoroutine(TurningOnState());
    }

    IEnumerator TurningOnState()
    {
        yield return new WaitForSeconds(turningOnTime);
        
        ChangeState(TrapState.On);
        StartCoroutine(OnState());
    }

    IEnumerator OnState()
    {
        
        // Update starts sampling the curve now, from a timer that OffState left at zero.
        canUpdate = true;
        
        yield return new WaitForSeconds(onTime);

        ChangeState(TrapState.Off);
        StartCoroutine(OffState());
    }

    public void TrapStateManager()
    {

        switch (state)
        {
            case TrapState.Off:
                
                foreach (var ps in fireParticles)
                {
                    var emission = ps.emission;
                    emission.rateOverTime = 0;
                }

                if (fireLight != null)
                {
                    fireLight.intensity = 0f;
                }
  
                //Set bools
                _collider.enabled = false;
                
                if (_pool != null)
                {
                    // A car still inside the pool is released before the pool is disabled.
                    if (CarScript.Instance.insideAcidPool)
                    {
                        CarScript.Instance.ExitAcidPool(_pool);
                    }

                    _pool.enabled = false;
                }
                
                break;

            case TrapState.TurningOn:

                foreach (var ps in fireParticles)
                {
                    var emission = ps.emission;
                    emission.rateOverTime = 100;
                }

                // The timer is still zero here, so the light takes the curve's start value times
                // ten; with the keys from SetCurve that is 0.4 × 10 = 4.
                fireLight.intensity = curve.Evaluate(timer) * 10f;

                break;

            case TrapState.On:

                foreach (var ps in fireParticles)
                {
                    var emission = ps.emission;
                    emission.rateOverTime = 200;
                }

                //Set bools
                _collider.enabled = true;
                
                if (_pool != null)
                {
                    _pool.enabled = true;
                }

                break;
        }
    }

    /// <summary>
    /// Calling this from outside applies the chosen settings, but the coroutine chain keeps running
    /// and will switch states again on its own schedule.
    /// </summary>
    public void ChangeState(TrapState newState)
    {
        state = newState;
        TrapStateManager();
    }
}
