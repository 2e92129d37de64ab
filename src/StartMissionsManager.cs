/*
 * Fills up to three slots with the missions that are not completed and animates them in a DOTween
 * sequence. A mask slides in, a container steps up one row at a time while each row's text
 * scrolls, then the panel slides out and everything resets. When the sequence finishes, the game
 * object is deactivated.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class StartMissionsManager : MonoBehaviour
{


    /// <summary>
    /// Horizontal distance that puts the mask fully off screen to the left.
    /// </summary>
    private const int maskWidth = 717;
    /// <summary>
    /// Vertical step of the container for each mission row.
    /// </summary>
    private const int missionHeight = 45;
    /// <summary>
    /// Time each mission stays in view before the next row moves in.
    /// </summary>
    private const float messageTime = 2.5f;
    private const float scrollTime = 1f;
    private const float animDuration = 0.5f;

    public RectTransform maskTransform;
    public RectTransform containerTransform;

    public Text[] missionsText;
    public Text[] missionsPrize;
    public RectTransform[] missionsTextRect;
    public ScrollRect[] ScrollRects;
    public Image[] missionsCompletedImg;
    public Image[] missionsIconsImg;
    public CanvasGroup[] missionsCanvasGroup;

    protected bool scrolling = false;


    private Ease easeType = Ease.OutCubic;
    private Ease scrollEase = Ease.Linear;

    public static StartMissionsManager Instance { get; private set; }

    protected void Awake()
    {
        Instance = this;
    }

    protected void OnDestroy()
    {
        DeactivateObject();
    }

    public void ShowMissions()
    {
        LoadMissionsText();
        StartAnimation();
    }
    /// <summary>
    /// Packs open missions into the first slots. For example, if mission 1 is completed, missions 0
    /// and 2 fill slots 0 and 1, and slot 2 is blanked.
    /// </summary>
    private void LoadMissionsText()
    {
        int pos = 0;

        for (int i = 0; i < 3; i++)
        {
            // i is the mission index and pos is the slot, so the two differ once a completed
            // mission is skipped.
            var status = MissionManagerV2.Instance.GetMissionStatus(i);

            if (!status.Completed)
            {


                missionsText[pos].text = status.Text.ToUpper();
                missionsPrize[pos].text = status.Mission.Prize.ToString();
                missionsIconsImg[pos].sprite = MissionManagerV2.Instance.GetMissionSprite(i);
                missionsCanvasGroup[pos].alpha = 1;
                missionsCompletedImg[pos].enabled = false;
                pos++;
            }
        }

        // Clears the slots that are left over so they do not show text from an earlier showing.
        for (; pos < 3; pos++)
        {
            missionsText[pos].text = string.Empty;
            missionsPrize[pos].text = string.Empty;
            missionsIconsImg[pos].sprite = null;
            missionsCanvasGroup[pos].alpha = 0;
            missionsCompletedImg[pos].enabled = false;
        }
    }

    private void StartAnimation()
    {
        Sequence sequence = DOTween.Sequence();

        MissionManagerV2 missionManager = MissionManagerV2.Instance;


        int openMissions = 3;
        for (int mission = 0; mission < 3; mission++)
        {
            if (missionManager.GetMissionStatus(mission).Completed)
            {
                openMissions--;
            }
        }

        // With nothing to show, it returns before the reset, so no tween starts and the object
        // stays active.
        if (openMissions == 0)
        {
            return;
        }

        ResetMissionPanel();

        AddShowPanel(sequence);

        // Runs openMissions + 1 steps. With 2 open missions the container moves to y 45, 90 and
        // 135 at 0.5 s, 3.0 s and 5.5 s.
        for (int index = 0; index <= openMissions; index++)
        {
            AddShowMission(sequence, index);
        }

        AddHidePanel(sequence, openMissions);
    }

    public void AddShowPanel(Sequence sequence)
    {
        float time = 0;

        Vector2 pos = new Vector2(0, 0);

        sequence.Insert(time, maskTransform.DOAnchorPos(pos, animDuration).SetEase(easeType));
    }

    public void AddShowMission(Sequence sequence, int mission)
    {
        // For mission 1 this gives 0.5 + 2.5 = 3.0 s and a target of y 90.
        float time = animDuration + (messageTime * mission);
        Vector2 pos = new Vector2(0, missionHeight * (mission + 1));

        sequence.Insert(time, containerTransform.DOAnchorPos(pos, animDuration).SetEase(easeType));
        // The index can go past the scroll rects, so a step without one only moves the container.
        if (mission < ScrollRects.Length)
        {
            // Scrolling starts once the container move has finished.
            time += animDuration;
            sequence.Insert(time, ScrollRects[mission].DOHorizontalNormalizedPos(1, scrollTime).SetEase(scrollEase));
        }
    }
    public void AddHidePanel(Sequence sequence, int missions)
    {
        // For 2 missions the panel slides out at 0.5 + 5 + 1 = 6.5 s.
        float time = animDuration + ((messageTime * missions) + 1f);

        Vector2 pos = new Vector2(-maskWidth, 0);

        sequence.Insert(time, maskTransform.DOAnchorPos(pos, animDuration).SetEase(easeType));

        // The container and scroll rects reset only after the mask has left the screen, so the
        // reset cannot be seen.
        time += animDuration;
        pos = new Vector2(0, missionHeight);

        sequence.Insert(time, containerTransform.DOAnchorPos(pos, animDuration));

        for (int i = 0; i < ScrollRects.Length; i++)
        {
            sequence.Insert(time, ScrollRects[i].DOHorizontalNormalizedPos(0, scrollTime));
        }

        // The object is deactivated only when the whole sequence completes.
        sequence.OnComplete(DeactivateObject);

    }

    public void DeactivateObject()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Puts everything in the same state AddHidePanel leaves it in, so the next showing starts from
    /// the same place.
    /// </summary>
    public void ResetMissionPanel()
    {
        maskTransform.anchoredPosition = new Vector2(-maskWidth, 0);
        for (int i = 0; i < ScrollRects.Length; i++)
        {
            ScrollRects[i].horizontalNormalizedPosition = 0;
        }
        containerTransform.anchoredPosition = new Vector2(0, missionHeight);
    }
}
