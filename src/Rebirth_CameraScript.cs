/*
 * Keeps the camera above and diagonally off CarScript.Instance, pulling back as the car speeds up.
 * Each frame it sets a target distance from the car's speed and eases toward it. It then places
 * the camera at an offset scaled from that distance, looking at the car. Until the lerp timer
 * reaches LerpTime, it slides in from an offset kept relative to the car instead of snapping. Init
 * and ResetCamera reset the distance and snap to the car if one exists.
 */
using UnityEngine;

public class Rebirth_CameraScript : Singleton<Rebirth_CameraScript>
{
    #region Defines

    public Camera _camera;
    public GameObject car = null;
    public bool debugMode = false;

    protected MeshRenderer activeEffect = null;
    public string SceneName = string.Empty;

    #region Camera and Following Cam Angles
    //Camera and Following cam Angles
    public Vector3 test = new Vector3();

    Vector3 adjustment = new Vector3(25f, 50, -25);
    float startDistance;
    public float distance;
    float currentDistance;
    /// <summary>
    /// Extra distance per unit of car speed.
    /// </summary>
    readonly float distMultiplier = 0.75f;
    #endregion

    #region Camera Shake

    //Camera Shake
    public float cameraShakeAmount = 0;
    public bool cameraShakeEnabled = false;
    #endregion

    #region Cached
    [HideInInspector]
    public Rigidbody carRigidbody;

    #endregion

    #endregion

    #region Lerping Camera about track
    protected Vector3 lastStartPosition;
    protected Quaternion lastStartRotation;

    protected float lerpTimer = 0;
    public float LerpTime = 0.5f;

    #endregion

    #region Unity Methods

    protected void Awake()
    {
        _instance = this;
    }

    protected void Start()
    {
        Init();
    }

    public void Init()
    {
        startDistance = 100f;
        currentDistance = 100;

        adjustment = new Vector3(startDistance / 1.5f, startDistance, -startDistance / 1.5f);


        // With no car yet, the offset is still set but the camera is not moved.
        if (CarScript.Instance == null) return;

        car = CarScript.Instance.gameObject;
        carRigidbody = CarScript.Instance.Rigidbody;

        _camera.transform.position = car.transform.position + adjustment;
        transform.LookAt(car.transform.position);
    }

    public void Update()
    {
        if (CarScript.Instance == null) return;

        car = CarScript.Instance.gameObject;
        carRigidbody = CarScript.Instance.Rigidbody;

        Quaternion rot = transform.rotation;
        Vector3 pos = transform.position;

        if (!debugMode)
        {
            // Example: at speed 20 the target is 30 + 15 = 45.
            distance = 30 + carRigidbody.velocity.magnitude * distMultiplier;
        }
        else
        {
            distance = 100 + carRigidbody.velocity.magnitude * distMultiplier;
        }

        // Moves 5% of the remaining gap each frame, so going from 100 toward 45 the first frame
        // gives 97.25.
        currentDistance = Mathf.Lerp(currentDistance, distance, 0.05f);

        adjustment = new Vector3(currentDistance / 1.5f, currentDistance, currentDistance / 1.5f);

        // Outside heights -10 to 40 the target stays the camera's current pose, so it holds still
        // while the car is far below or above.
        if (car.transform.position.y > -10)
        {
            if (car.transform.position.y < 40)
            {
                pos = car.transform.position + adjustment;
                rot = Quaternion.LookRotation(car.transform.position - pos);
            }
        }

        if (cameraShakeAmount > 0)
        {
            cameraShakeEnabled = true;
        }
        else
        {
            cameraShakeEnabled = false;
        }

        if (lerpTimer < LerpTime)
        {
            lerpTimer = Mathf.Clamp(lerpTimer + Time.deltaTime, 0, LerpTime);
            float perc = lerpTimer / LerpTime;

            // The square root front-loads the move: a quarter of the way through the time, the
            // camera is halfway along.
            transform.position = Vector3.Slerp(lastStartPosition + car.transform.position, pos, Mathf.Sqrt(perc));
            transform.rotation = Quaternion.LookRotation(car.transform.position - transform.position);
        }
        else
        {
            transform.position = pos;
            transform.rotation = rot;
        }
    }
    #endregion

    #region EasingMount
    #endregion

    #region Camera Position, Angles and Modes

    public void SetCamera()
    {

    }

    #endregion

    #region Reset

    public void ResetCamera()
    {
        // Changes the shared material, so every renderer using it turns white and opaque.
        activeEffect.sharedMaterial.color = new Color(1f, 1f, 1f, 1f);
        activeEffect.enabled = true;

        Init();
    }
    #endregion

    #region Camera Shake

    public void CameraShake()
    {
        StopShake();
    }

    public void CameraShake(float start, float end, float time, float delay)
    {
        StopShake();
    }

    public void StopShake()
    {
    }
    #endregion

    public void CameraFlash()
    {
    }
}
