/*
 * Plays a two-logo splash using a timer in Update. Three seconds after Start, the first logo is
 * swapped for the game logo. After another three seconds, the Main scene is loaded and the timer
 * stops.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IntroScreen : MonoBehaviour
{
    public GameObject canvas;
    public GameObject _camera;

    public Image logoGameImg, logoMMImg, bgImg;
    public Color mmBg;
    public Color gameBg;

    public AudioSource logoSfx;
    private Sequence introSequence;
    private bool checkSplashScreen;

    [Range(0f, 5f)]
    public float fadeInTime;
    [Range(0f, 5f)]
    public float stayTime;
    [Range(0f, 5f)]
    public float fadeOutTime;

    public string level;
    float changeTimer = 0f;
    bool startTimer = false;
    float changeChrono = 3;
    private Color active = new Color(1f, 1f, 1f, 1f);
    private Color inactive = new Color(1f, 1f, 1f, 0f);

    void Awake()
    {
        logoMMImg.enabled = true;
        logoGameImg.enabled = false;
    }

    void Start()
    {
        startTimer = true;
    }

    void Update()
    {
        if(startTimer)
        {
            if(changeTimer < changeChrono)
            {
                changeTimer += Time.deltaTime;
            }
            else if(!logoGameImg.enabled && logoMMImg.enabled)
            {
                logoMMImg.enabled = false;
                logoGameImg.enabled = true;
                changeTimer = 0f;
            }
            else if(logoGameImg.enabled && !logoMMImg.enabled)
            {
                SceneManager.LoadScene((int)GameManager.GameScene.Main);
                startTimer = false;
            }
        }
    }
}
