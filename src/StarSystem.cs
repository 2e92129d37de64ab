/*
 * Shows a HUD row of star objects and a fill bar sized from GameManager.Instance.playerStars.
 * UpdateStars resizes the panel and turns on the star at the given index. While the object is
 * active, it also flashes the whole group three times with an alert sound each time. Enabling the
 * object hides every star and shows index 0 again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StarSystem : MonoBehaviour
{
    public GameObject[] starObj;
    public RectTransform starPanelTrans;
    public Image barImg;

    public Color activeColor = new Color(1, 1, 1, 1f);
    public Color inactiveColor = new Color(1, 1, 1, 0);



    private CanvasGroup _canvasGroup;

    private float panelHeight = 40f;
    private float panelSize = 50f;


    private float skullAlertVolume = 0.25f;

    void Awake()
    {
        barImg.fillAmount = 0;

        for (int i = 0; i < starObj.Length; i++)
        {
            starObj[i].SetActive(false);
        }

        _canvasGroup = GetComponent<CanvasGroup>();

        Instance = this;
    }

    public static StarSystem Instance
    {
        get;
        private set;
    }

    protected void OnEnable()
    {
        StopAllCoroutines();

        for (int i = 0; i < starObj.Length; i++)
        {
            starObj[i].SetActive(false);
        }

        UpdateStars(0);
    }

    /// <summary>
    /// star is used as an index into starObj, so it must be below starObj.Length. Earlier stars are
    /// not hidden, and stopping the coroutines first restarts a flash that is already running.
    /// </summary>
    public void UpdateStars(int star)
    {
        ResizePanel();
        starObj[star].SetActive(true);

        if (isActiveAndEnabled)
        {
            StopAllCoroutines();
            StartCoroutine(FlashStars());
        }

    }


    public void ResizePanel()
    {
        // For playerStars 4 the bar is 0.25 full and the panel is 50 * (4 / 2 + 1) = 150 wide.
        barImg.fillAmount = (GameManager.Instance.playerStars + 1) * 0.05f;
        starPanelTrans.sizeDelta = new Vector2(panelSize * (GameManager.Instance.playerStars / 2 + 1), panelHeight);
    }

    /// <summary>
    /// Alpha alternates in 0.3 s steps, about 1.5 s in all, and each sound is played in 2D at a
    /// quarter volume.
    /// </summary>
    private IEnumerator FlashStars()
    {

        _canvasGroup.alpha = 0;
        yield return new WaitForSeconds(0.3f);
        _canvasGroup.alpha = 1;
        SfxManager.Instance.PlaySFXAt(SfxManager.Type.SkullAlert, skullAlertVolume, Vector3.zero, true, false);

        yield return new WaitForSeconds(0.3f);
        _canvasGroup.alpha = 0;
        yield return new WaitForSeconds(0.3f);
        _canvasGroup.alpha = 1;
        SfxManager.Instance.PlaySFXAt(SfxManager.Type.SkullAlert, skullAlertVolume, Vector3.zero, true, false);

        yield return new WaitForSeconds(0.3f);
        _canvasGroup.alpha = 0;
        yield return new WaitForSeconds(0.3f);
        _canvasGroup.alpha = 1;
        SfxManager.Instance.PlaySFXAt(SfxManager.Type.SkullAlert, skullAlertVolume, Vector3.zero, true, false);
    }

}
