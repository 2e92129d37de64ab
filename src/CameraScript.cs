/*
 * Keeps the camera on the player's car. While the game status is Start it slowly orbits the car
 * and records where it is. Once play begins it eases from that spot to an offset that grows with
 * the car's speed, then follows that offset each tick. PUpdate runs through DefaultPUpdate only
 * while the object is enabled. Shake tweens write cameraShakeAmount, which PUpdate reads as
 * horizontal jitter, and scene-change events choose which weather mesh ResetCamera and SetCamera
 * fade in and out.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class CameraScript : Singleton<CameraScript>, IPUpdate
{
	public Camera _camera;
	public GameObject car;
	[HideInInspector]
	public Rigidbody carRigidbody;
	public Vector3 test;
	public float LerpTime = 0.5f;
	protected Vector3 lastStartPosition;
	protected Quaternion lastStartRotation;
	protected float lerpTimer = 0f;
	public float distance;
	float currentDistance;
	float startDistance;

	public float cameraShakeAmount;
	public bool cameraShakeEnabled;
	public bool debugMode;
	/// <summary>
	/// Camera offset from the car, rebuilt by Init and every PUpdate: z is positive in Arena and
	/// negative elsewhere, so at distance 100 it is (66.7, 100, -66.7) outside Arena.
	/// </summary>
	Vector3 adjustment = new Vector3(25, 50, -25);

	public GameObject lightFlash;
	public CanvasGroup lightFlashCanvas;

	protected MeshRenderer activeEffect;
	public MeshRenderer Sandstorm;
	public MeshRenderer Snowstorm;

	UnityEngine.SceneManagement.Scene[] _currentScenes;

	DG.Tweening.Tweener shake;

	/// <summary>
	/// Extra follow distance per unit of speed: at speed 20, distance = 30 + 20 * 0.75 = 45.
	/// </summary>
	readonly float distMultiplier = 0.75f;

	protected void Awake()
	{
		_instance = this;
		ModalPause.ResumeGame += StopShake;
	}

	protected void Start()
	{
		Init();
		_currentScenes = SceneManager.GetAllScenes();
	}

	protected void OnEnable()
	{
		DefaultPUpdate.AddConstantPUpdate(this);
	}

	protected void OnDisable()
	{
		DefaultPUpdate.RemoveConstantPUpdate(this);
	}

	protected void OnDestroy()
	{
		ModalPause.ResumeGame -= StopShake;
		GameManager.WillChangeScene -= SetActiveScene;
	}

	public void Init()
	{
		// Init runs again on each ResetCamera; removing first keeps one subscription.
		GameManager.WillChangeScene -= SetActiveScene;
		GameManager.WillChangeScene += SetActiveScene;
		// Both start at 100, so after Init the follow distance lerps down from 100 toward the
		// speed-based value.
		startDistance = 100;
		currentDistance = 100;

		if (GameManager.LoadedGameScene == GameManager.GameScene.Arena)
			adjustment = new Vector3(currentDistance / 1.5f, currentDistance, currentDistance / 1.5f);
		else
			adjustment = new Vector3(currentDistance / 1.5f, currentDistance, -currentDistance / 1.5f);

		// With no car, the subscription and distances are still set but the camera is not placed.
		if (CarScript.Instance == null)
		{
			return;
		}

		car = CarScript.Instance.gameObject;
		carRigidbody = CarScript.Instance.Rigidbody;
		_camera.transform.position = car.transform.position + adjustment;

		transform.LookAt(car.transform.position);
	}

	public void PUpdate()
	{
		if (CarScript.Instance == null)
		{
			return;
		}
		car = CarScript.Instance.gameObject;

		Quaternion targetRot = transform.rotation;
		Vector3 targetPos = transform.position;

		switch (GameManager.gameStatus)
		{
			case GameManager.GameStatus.Start:
				// Orbits at 2 degrees per second and records the offset and rotation each frame,
				// so the blend after Start begins where the orbit stopped.
				lerpTimer = 0;
				transform.RotateAround(car.transform.position, -Vector3.up, 2 * Time.deltaTime);

				lastStartPosition = transform.position - car.transform.position;
				lastStartRotation = transform.rotation;
				break;
			default:

				if (debugMode == false)
					distance = 30 + carRigidbody.velocity.magnitude * distMultiplier;
				else
					distance = 100 + carRigidbody.velocity.magnitude * distMultiplier;

				// Covers 5% of the gap each call, so the smoothing speed depends on frame rate.
				currentDistance = Mathf.Lerp(currentDistance, distance, 0.05f);

				if (GameManager.LoadedGameScene == GameManager.GameScene.Arena)
					adjustment = new Vector3(currentDistance / 1.5f, currentDistance, currentDistance / 1.5f);
				else
					adjustment = new Vector3(currentDistance / 1.5f, currentDistance, -currentDistance / 1.5f);

				// Outside this height band targetPos stays at the camera's own position, so the
				// camera holds still while the car is far below or above.
				if (car.transform.position.y > -10 && car.transform.position.y < 40)
				{
					targetPos = car.transform.position + adjustment;
					targetRot = Quaternion.LookRotation(car.transform.position - targetPos);
				}

				if (cameraShakeAmount > 0)
					cameraShakeEnabled = true;
				else
					cameraShakeEnabled = false;

				// Jitter applies only during the During status, even if a shake tween is still
				// running.
				if (cameraShakeEnabled && GameManager.gameStatus == GameManager.GameStatus.During)
					targetPos += new Vector3(Random.Range(-cameraShakeAmount, cameraShakeAmount), 0, Random.Range(-cameraShakeAmount, cameraShakeAmount));

				if (lerpTimer < LerpTime)
				{
					// The square root front-loads the blend: with LerpTime 0.5, at 0.25 s
					// normalized is 0.5 and the blend factor is about 0.71.
					lerpTimer = Mathf.Clamp(lerpTimer + Time.deltaTime, 0, LerpTime);
					float normalized = lerpTimer / LerpTime;

					transform.position = Vector3.Slerp(lastStartPosition + car.transform.position, targetPos, Mathf.Sqrt(normalized));
					transform.rotation = Quaternion.LookRotation(car.transform.position - transform.position);
				}
				else
				{
					transform.position = targetPos;
					transform.rotation = targetRot;
				}
				break;
		}
	}

	public void SetCamera()
	{
		// Fades the shared material, so every renderer using it fades, and disables the renderer
		// after 2 seconds.
		activeEffect.sharedMaterial.DOFade(0f, 2f).SetEase(Ease.InOutSine).OnComplete(() => activeEffect.enabled = false);
	}

	public void ResetCamera()
	{
		// Otherwise activeEffect is only set when WillChangeScene fires.
		if (activeEffect == null)
		{
			SetActiveScene(GameManager.LoadedGameScene);
		}

		activeEffect.sharedMaterial.color = new Color(1, 1, 1, 1);
		activeEffect.enabled = true;
		Init();
	}

	//Shake
	public void CameraShake()
    {
        StopShake();

        // Unscaled update keeps the shake decaying from 6 to 0 even while timeScale is 0.
        shake = DOTween.To(x => cameraShakeAmount = x, 6f, 0f, 2.25f)
            .SetDelay(0.25f)
            .SetUpdate(true);
    }

    public void CameraShake(float start, float end, float time, float delay)
    {
        StopShake();

        shake = DOTween.To(x => cameraShakeAmount = x, start, end, time).SetDelay(delay).SetUpdate(true);
    }

    public void StopShake()
    {
        if (shake != null)
        {
            // Kill(false) leaves the last tweened value in place, so the amount is zeroed by hand.
            shake.Kill(false);
            cameraShakeAmount = 0;
            shake = null;
        }
    }

	//FLASH
	public void CameraFlash()
	{
		lightFlash.SetActive(true);
		lightFlashCanvas.alpha = 1;
		lightFlashCanvas.DOFade(0, 2).SetUpdate(true).SetDelay(0.1f).OnComplete(() => lightFlash.SetActive(false));
	}
	protected void SetActiveScene(GameManager.GameScene scene)
	{
		// Neither mesh is re-enabled here; ResetCamera enables the chosen one, and a scene not
		// listed leaves activeEffect unchanged.
		Sandstorm.enabled = false;
		Snowstorm.enabled = false;

		switch (scene)
		{
			case GameManager.GameScene.Desert:
				activeEffect = Sandstorm;
				break;
			case GameManager.GameScene.Winter:
				activeEffect = Snowstorm;
				break;
			case GameManager.GameScene.Arena:
				activeEffect = Sandstorm;
				break;
			case GameManager.GameScene.Diekar:
				activeEffect = Sandstorm;
				break;
			case GameManager.GameScene.Clean:
				activeEffect = Snowstorm;
				break;
		}
	}
}
