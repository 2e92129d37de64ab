/*
 * Keeps three active mission slots drawn from the quest catalogue, stores their catalogue ids and
 * completion flags in PlayerPrefs, and redraws them once GameParams.secondsForMissionsRefresh
 * seconds pass after the stored start time. Awake runs LoadQuests and then Reload, which checks
 * the timer, clears lost flags, refills empty slots, rebuilds the display queue and saves. During
 * play, DecreaseCounter and LoseCounter move slots toward completion or loss. Completion pays the
 * prize and raises a weighted TotalMissionsCompleted. That total sets the difficulty mix of the
 * next draw, and finishing all three pays a bonus once per period.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Analytics;

[System.Serializable]
public class MissionManager : Singleton<MissionManager>
{

    #region Variables

    /// <summary>
    /// Catalogue entry set in the inspector; counter is the goal amount, copied into both goal and
    /// counter of an active slot.
    /// </summary>
    [System.Serializable]
    public class Quest
    {
        public QuestType type;                          // Type of Mission
        public int counter;                             // Counter of mission
        public int prize;                               // Prize of mission
        public QuestDifficulty difficulty;              // Difficulty of mission

    }

    /// <summary>
    /// Active slot state: counter counts down from goal to zero, and id indexes the quest
    /// catalogue.
    /// </summary>
    [System.Serializable]
    public class ActQuest
    {
        public int id;
        public QuestType type;
        public int counter;
        public int prize;
        public int goal;
        public bool completed;
        public bool lost;
        public QuestDifficulty difficulty;
    }

    /// <summary>
    /// Display snapshot of one slot, rebuilt by RefreshQuestQueue.
    /// </summary>
    [System.Serializable]
    public class QuestQueue
    {
        public int missionIndex;
        public string missionText;
        public int missionPrize;
        public Sprite missionIcon;
    }

    /// <summary>
    /// None marks an empty slot, which CheckAndResetQuests refills.
    /// </summary>
    public enum QuestType
    {
        None,
        CollectOil,
        GetBarrelExplosion,
        DestroyEnemy,
        DestroyObject,
        Distance,
        DistanceWithoutHit,
        Time,
        TimeWithoutHit,
        DestroyDeathbuggy,
        DestroyDeath2buggy,
        DestroyBossfoot,
        DestroyFirewall,
        DestroySoundbarrier,
        DestroyGargantua,
        DestroyPeacebringer,
        DestroyLeviathan
    }

    public enum QuestDifficulty
    {
        Easy,
        Medium,
        Difficult
    }

    /// <summary>
    /// The values' order indexes questCategorySprite, so that array must list sprites as Distance,
    /// Destroy, Collect, Time.
    /// </summary>
    public enum QuestCategory
    {
        Distance,
        Destroy,
        Collect,
        Time
    }

    /// <summary>
    /// Saved MissionId values are indexes into this array, so reordering it changes what stored ids
    /// refer to.
    /// </summary>
    public Quest[] quest;
    /// <summary>
    /// Every method addresses slots 0 to 2 directly.
    /// </summary>
    public ActQuest[] actQuest = new ActQuest[3];

    public List<QuestQueue> questQueue = new List<QuestQueue>();

    public Sprite[] questCategorySprite;

    private int randomQuestId;
    private int rQuestId;

    // Date time
    private DateTime currentDate;
    /// <summary>
    /// Cached copy of the weighted TotalMissionsCompleted read by GetQuestDifficulty.
    /// </summary>
    private int totalMissionsCompleted;

    /// <summary>
    /// Rebuilt from scratch on each GetQuestDifficulty call.
    /// </summary>
    [SerializeField]
    private List<QuestDifficulty> questDifficultyPool;
    /// <summary>
    /// Seconds left until the next redraw, set by CheckForMissionsReset.
    /// </summary>
    public float timeForMissionsRegen;

    // Entries per difficulty in the difficulty pool
    private int easyMissions;
    private int mediumMissions;
    private int hardMissions;

    #endregion


    #region Init

    public void Awake()
    {
        _instance = this;

        Init();

    }
	
    /// <summary>
    /// Initializes this instance.
    /// Checks missions reset.
    /// Loads quests.
    /// </summary>
    public void Init()
    {
        // LoadQuests must run first because Reload's checks read the slot data it fills; with no
        // saved ids it draws three new missions.
        LoadQuests();
        Reload();
    }

    public void Reload()
    {
        // On first run this writes the period start time, so the parses in SetCurrentDate and
        // GetTimeDifference have a stored value.
        if (!PlayerPrefs.HasKey("sysStringMissions"))
        {
            SetDate();
        }

        SetCurrentDate();

        // May replace all three slots and restart the period before the slot checks below run.
        CheckForMissionsReset();


        CheckForLostQuests();
        // Runs after any redraw, so it only refills slots still typed None.
        CheckAndResetQuests();

        // The queue is rebuilt from the final slot state, and saving afterwards keeps any new
        // draws across restarts.
        RefreshQuestQueue();
        SaveQuests();
    }

    #endregion


    #region Methods


    /// <summary>
    /// Checks of uncompleted and unlost quests and restores their counter
    /// </summary>
    void CheckAndResetQuests()
    {

        for (int i = 0; i < 3; i++)
        {
            // An empty slot always gets an Easy quest, whatever the player's level.
            if (actQuest[i].type == QuestType.None)
                GetRandomQuest(i, QuestDifficulty.Easy);
            // Uncompleted quests restart their countdown from goal, so progress made before a
            // Reload is discarded.
            if (!actQuest[i].completed)
                actQuest[i].counter = actQuest[i].goal;
            if (actQuest[i].lost)
                actQuest[i].lost = false;

        }
    }

    /// <summary>
    /// Checks lost quests and restores the bool lost
    /// </summary>
    void CheckForLostQuests()
    {

        for (int i = 0; i < 3; i++)
            if (actQuest[i].lost)
            {
                actQuest[i].lost = false;
            }
    }

    /// <summary>
    /// Pays at most once per period: the QuestCompletionBonus flag is set here and cleared only in
    /// CheckForMissionsReset.
    /// </summary>
    public void CheckForCompletionBonus(float delay)
    {
        if (PlayerPrefs.GetInt("QuestCompletionBonus") == 1)
        {
            return;
        }

        if (actQuest[0].completed && actQuest[1].completed && actQuest[2].completed)
        {
            // Example: prizes 100, 150 and 200 give 450 × 1.2 = 540.
            int bonusPrize = Mathf.RoundToInt((actQuest[0].prize + actQuest[1].prize + actQuest[2].prize) * 1.2f);
            GameManager.Instance.playerCash += bonusPrize;
            PlayerPrefs.SetInt("QuestCompletionBonus", 1);

            // After delay seconds, MissionModal restarts the panel, so the bonus message replaces
            // any banner still showing.
            Utils.CallDelayCoroutine(() => {
                if (MissionsModal.Instance)
                {
                    MissionsModal.Instance.MissionModal("Missions/New Missions".Localized(), bonusPrize, false);
                }
                SfxManager.Instance.PlaySFXAt(SfxManager.Type.SlotPresentExplosion, 1.0f, Vector3.zero);
            }, delay);

            Analytics.CustomEvent("Missions", new Dictionary<string, object>
            {
                { "Completion Bonus", true },
            });
        }
    }

    /// <summary>
    /// None falls to the default and counts as Distance, so an empty slot keeps Distance quests out
    /// of the other slots during GetRandomQuest.
    /// </summary>
    public QuestCategory GetQuestCategory(QuestType type)
    {
        switch (type)
        {
            case QuestType.Distance:
            case QuestType.DistanceWithoutHit:
                return QuestCategory.Distance;

            case QuestType.GetBarrelExplosion:
            case QuestType.DestroyEnemy:
            case QuestType.DestroyObject:
            case QuestType.DestroyDeathbuggy:
            case QuestType.DestroyDeath2buggy:
            case QuestType.DestroyBossfoot:
            case QuestType.DestroyFirewall:
            case QuestType.DestroySoundbarrier:
            case QuestType.DestroyGargantua:
            case QuestType.DestroyPeacebringer:
            case QuestType.DestroyLeviathan:
                return QuestCategory.Destroy;

            case QuestType.CollectOil:
                return QuestCategory.Collect;

            case QuestType.Time:
            case QuestType.TimeWithoutHit:
                return QuestCategory.Time;

            default:
                return QuestCategory.Distance;
        }
    }

    /// <summary>
    /// Uses RQuest() to find a new random mission
    /// </summary>
    /// <param name="index"></param>
    void GetRandomQuest(int index, QuestDifficulty difficulty)
    {
        // Rerolls until the drawn quest's category differs from both other slots. The loop has no
        // attempt limit, so the catalogue must hold a quest of this difficulty in a category the
        // other two leave free.
        randomQuestId = RQuest(difficulty);

        switch (index)
        {
            case 0:
                // Example: if slots 1 and 2 are Distance and Destroy, slot 0 only accepts a
                // Collect or Time quest.
                while (GetQuestCategory(actQuest[1].type) == GetQuestCategory(quest[randomQuestId].type) || GetQuestCategory(actQuest[2].type) == GetQuestCategory(quest[randomQuestId].type))
                {
                    randomQuestId = RQuest(difficulty);
                }
                break;
            case 1:
                while (GetQuestCategory(actQuest[0].type) == GetQuestCategory(quest[randomQuestId].type) || GetQuestCategory(actQuest[2].type) == GetQuestCategory(quest[randomQuestId].type))
                {
                    randomQuestId = RQuest(difficulty);
                }
                break;
            case 2:
                while (GetQuestCategory(actQuest[0].type) == GetQuestCategory(quest[randomQuestId].type) || GetQuestCategory(actQuest[1].type) == GetQuestCategory(quest[randomQuestId].type))
                {
                    randomQuestId = RQuest(difficulty);
                }
                break;
        }


        // Copies the catalogue entry and resets both flags, so the slot starts fresh with counter
        // equal to goal.
        actQuest[index].id = randomQuestId;
        actQuest[index].type = quest[randomQuestId].type;
        actQuest[index].counter = quest[randomQuestId].counter;
        actQuest[index].prize = quest[randomQuestId].prize;
        actQuest[index].goal = quest[randomQuestId].counter;
        actQuest[index].difficulty = quest[randomQuestId].difficulty;
        actQuest[index].completed = false;
        actQuest[index].lost = false;
    }

    /// <summary>
    /// Case when the user remains without missions. Find a new random mission and save the id in memory
    /// </summary>
    /// <param name="difficulty"></param>
    /// <returns></returns>
    int RQuest(QuestDifficulty difficulty)
    {
        // Draws random indexes until one has the requested difficulty; with no entry of that
        // difficulty in the catalogue the loop never ends.
        rQuestId = UnityEngine.Random.Range(0, quest.Length);

        while (quest[rQuestId].difficulty != difficulty)
        {
            rQuestId = UnityEngine.Random.Range(0, quest.Length);
        }

        return rQuestId;
    }

    /// <summary>
    /// Loads quests
    /// </summary>
    void LoadQuests()
    {


        // Only the id and completion flag are read back; type, prize, goal and difficulty come
        // from the catalogue.
        for (int i = 0; i < 3; i++)
        {
            if (!PlayerPrefs.HasKey("MissionId" + i))
            {

                // GetNewMissions fills all three slots, and the break stops later saved keys from
                // overwriting them.
                GetNewMissions();
                break;
            }

            int id = PlayerPrefs.GetInt("MissionId" + i);
            bool completed = Convert.ToBoolean(PlayerPrefs.GetInt("MissionCompleted" + i));

            actQuest[i].id = id;
            actQuest[i].type = quest[id].type;
            // The counter restarts at goal, so progress is never restored from storage.
            actQuest[i].counter = quest[id].counter;
            actQuest[i].prize = quest[id].prize;
            actQuest[i].goal = quest[id].counter;
            actQuest[i].difficulty = quest[id].difficulty;
            actQuest[i].completed = completed;
            actQuest[i].lost = false;
        }



    }

    /// <summary>
    /// Saves quests on PlayerPrefs
    /// </summary>
    void SaveQuests()
    {
        // Only the id and completion flag per slot are stored; LoadQuests rebuilds the rest from
        // quest.
        for (int i = 0; i < 3; i++)
        {
            PlayerPrefs.SetInt("MissionId" + i, actQuest[i].id);
            PlayerPrefs.SetInt("MissionCompleted" + i, Convert.ToInt32(actQuest[i].completed));
        }
    }

    /// <summary>
    /// The localized template's "{0}" is replaced by the goal, e.g. goal 5 in "Collect {0} oil"
    /// gives "Collect 5 oil". Type None returns an empty string.
    /// </summary>
    public string GetMissionText(int index)
    {
        string missionText = string.Empty;
        switch (actQuest[index].type) // in base al l'indice in cui si trova
        {
            case QuestType.CollectOil:
                missionText = "Missions/Collect Oil".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
            case QuestType.GetBarrelExplosion:
                missionText = "Missions/Get Barrel Explosion".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
            case QuestType.DestroyEnemy:
                missionText = "Missions/Destroy Enemy".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
            case QuestType.DestroyObject:
                missionText = "Missions/Destroy Object".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
            case QuestType.Distance:
                missionText = "Missions/Distance".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
            case QuestType.DistanceWithoutHit:
                missionText = "Missions/Distance Without Hit".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
            case QuestType.Time:
                missionText = "Missions/Time".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
            case QuestType.TimeWithoutHit:
                missionText = "Missions/Time Without Hit".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
            case QuestType.DestroyDeathbuggy:
                missionText = "Missions/Destroy Deathbuggy".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
            case QuestType.DestroyDeath2buggy:
                missionText = "Missions/Destroy Death2buggy".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
            case QuestType.DestroyBossfoot:
                missionText = "Missions/Destroy Bossfoot".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
            case QuestType.DestroyFirewall:
                missionText = "Missions/Destroy Firewall".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
            case QuestType.DestroySoundbarrier:
                missionText = "Missions/Destroy Soundbarrier".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
            case QuestType.DestroyGargantua:
                missionText = "Missions/Destroy Gargantua".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
            case QuestType.DestroyPeacebringer:
                missionText = "Missions/Destroy Peacebringer".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
            case QuestType.DestroyLeviathan:
                missionText = "Missions/Destroy Leviathan".Localized().Replace("{0}", actQuest[index].goal.ToString());
                break;
        }
        return missionText;
    }

    /// <summary>
    /// Casts the category to an index into questCategorySprite; type None returns null.
    /// </summary>
    public Sprite GetMissionIcon(int index)
    {
        switch (actQuest[index].type)
        {
            case QuestType.Distance:
            case QuestType.DistanceWithoutHit:
                {
                    return questCategorySprite[(int)QuestCategory.Distance];
                }
            case QuestType.DestroyEnemy:
            case QuestType.DestroyObject:
            case QuestType.DestroyDeathbuggy:
            case QuestType.DestroyDeath2buggy:
            case QuestType.DestroyBossfoot:
            case QuestType.DestroyFirewall:
            case QuestType.DestroySoundbarrier:
            case QuestType.DestroyGargantua:
            case QuestType.DestroyPeacebringer:
            case QuestType.DestroyLeviathan:
                {
                    return questCategorySprite[(int)QuestCategory.Destroy];
                }
            case QuestType.CollectOil:
            case QuestType.GetBarrelExplosion:
                {
                    return questCategorySprite[(int)QuestCategory.Collect];
                }
            case QuestType.Time:
            case QuestType.TimeWithoutHit:
                {
                    return questCategorySprite[(int)QuestCategory.Time];
                }
        }
        return null;
    }

    /// <summary>
    /// Shows nothing if no MissionsModal instance exists.
    /// </summary>
    void MsgMission(int index, bool lost)
    {
        if (MissionsModal.Instance)
        {
            MissionsModal.Instance.MissionModal(this.GetMissionText(index), actQuest[index].prize, lost);
        }
    }

    /// <summary>
    /// Each call counts one event toward every unfinished slot of that type that is not lost.
    /// </summary>
    public void DecreaseCounter(QuestType questType)
    {
        // One slot of the type is reduced per slot, so two open slots of the same type both
        // advance on one call.
        for (int i = 0; i < 3; i++)
        {
            if (!actQuest[i].completed && !actQuest[i].lost && actQuest[i].type == questType)
            {
                DecreaseMissionCounter(i);
            }
        }
    }

    /// <summary>
    /// Fails every open DistanceWithoutHit or TimeWithoutHit slot and leaves other types alone.
    /// Lost or completed slots are skipped, so the failure message appears only once.
    /// </summary>
    public void LoseCounter(QuestType questType)
    {
        for (int i = 0; i < 3; i++)
        {
            if (!actQuest[i].lost && !actQuest[i].completed)
                if (actQuest[i].type == QuestType.DistanceWithoutHit || actQuest[i].type == QuestType.TimeWithoutHit)
                {
                    LoseMission(i);
                }
        }
    }

    /// <summary>
    /// Method called to decrease mission counter when the user do events
    /// </summary>
    /// <param name="index"></param>
    private void DecreaseMissionCounter(int index)
    {
        // Example: goal 3 gives counter 3; three events bring it to 0, which completes the slot.
        // DecreaseCounter skips completed slots, so completion fires only once.
        actQuest[index].counter--;
        if (actQuest[index].counter < 1)
        {
            MissionCompleted(index);

        }
    }

    /// <summary>
    /// Method called when the user lose
    /// </summary>
    /// <param name="index"></param>
    private void LoseMission(int index)
    {
        // The flag is set in any game state, and it keeps DecreaseCounter, LoseCounter and
        // WinMission off the slot until Reload clears it.
        actQuest[index].lost = true;
        if (GameManager.gameStatus == GameManager.GameStatus.During)
            MsgMission(index, lost: true);
    }

    /// <summary>
    /// Method called when the user finished the mission and earn the prize
    /// </summary>
    /// <param name="index"></param>
    private void MissionCompleted(int index)
    {
        // The banner and oil animation appear only during play, but the prize and level count
        // below apply in any state.
        if (GameManager.gameStatus == GameManager.GameStatus.During)
        {
            MsgMission(index, lost: false);
            if (OilDrop.Instance)
            {
                OilDrop.Instance.OilDropAnimation();
            }
        }

        actQuest[index].completed = true;

        // The tally adds the difficulty's weight, not 1 per mission. Example: completing a Medium
        // and then a Difficult quest adds 2 + 3 = 5.
        GameManager.Instance.playerCash += actQuest[index].prize;
        switch (actQuest[index].difficulty)
        {
            case QuestDifficulty.Easy:          PlayerPrefs.SetInt("TotalMissionsCompleted", PlayerPrefs.GetInt("TotalMissionsCompleted") + 1); break;
            case QuestDifficulty.Medium:        PlayerPrefs.SetInt("TotalMissionsCompleted", PlayerPrefs.GetInt("TotalMissionsCompleted") + 2); break;
            case QuestDifficulty.Difficult:     PlayerPrefs.SetInt("TotalMissionsCompleted", PlayerPrefs.GetInt("TotalMissionsCompleted") + 3); break;
        }

        // Runs after the completed flag is set, so finishing the third slot qualifies for the
        // bonus.
        CheckForCompletionBonus(3f);

        // userLevel is read after the increment and includes this mission.
        Analytics.CustomEvent("MissionCompleted", new Dictionary<string, object>
        {
            { "missionType",     actQuest[index].difficulty.ToString()},
            { "missionGoal",     actQuest[index].goal},
            { "missionId",       actQuest[index].id},
            { "userLevel",       PlayerPrefs.GetInt("TotalMissionsCompleted")}
        });
    }

    /// <summary>
    /// Method called when you have win the race
    /// </summary>
    /// <param name="index"></param>
    public void WinMission(int index)
    {
        // Marks the slot completed without paying the prize or changing TotalMissionsCompleted.
        if (!actQuest[index].lost)
        {
            actQuest[index].completed = true;
        }
    }

    /// <summary>
    /// Find 3 missions to assegn to playing user
    /// </summary>
    private void GetNewMissions()
    {

        // Slots are filled in order 0 to 2. Slot 0 is checked against the old quests still in
        // slots 1 and 2, and each later slot is checked against the new ones. All three categories
        // end up distinct.
        QuestDifficulty[] questDifficultiesArray = GetQuestDifficulty();

        for (int i = 0; i < 3; i++)
        {
            GetRandomQuest(i, questDifficultiesArray[i]);
        }

    }

    /// <summary>
    /// Calculate mission difficulty for current user
    /// </summary>
    /// <returns></returns>
    private QuestDifficulty[] GetQuestDifficulty()
    {
        // Tiers are chosen by the weighted total. Example: a total of 12 falls in 10–14, giving 15
        // Easy, 8 Medium and 1 Difficult entries, a 24-entry pool.
        totalMissionsCompleted = PlayerPrefs.GetInt("TotalMissionsCompleted");

        if (totalMissionsCompleted >= 0 && totalMissionsCompleted < 3)
        {
            easyMissions = 20;
            mediumMissions = 1;
            hardMissions = 0;
        }
        else if (totalMissionsCompleted >= 3 && totalMissionsCompleted < 7)
        {
            easyMissions = 20;
            mediumMissions = 5;
            hardMissions = 0;
        }
        else if (totalMissionsCompleted >= 7 && totalMissionsCompleted < 10)
        {
            easyMissions = 18;
            mediumMissions = 6;
            hardMissions = 1;
        }
        else if (totalMissionsCompleted >= 10 && totalMissionsCompleted < 15)
        {
            easyMissions = 15;
            mediumMissions = 8;
            hardMissions = 1;
        }
        else if (totalMissionsCompleted >= 15 && totalMissionsCompleted < 19)
        {
            easyMissions = 8;
            mediumMissions = 15;
            hardMissions = 1;
        }
        else if (totalMissionsCompleted >= 19 && totalMissionsCompleted < 29)
        {
            easyMissions = 6;
            mediumMissions = 20;
            hardMissions = 2;
        }
        else if (totalMissionsCompleted >= 29 && totalMissionsCompleted < 40)
        {
            easyMissions = 4;
            mediumMissions = 30;
            hardMissions = 2;
        }
        else if (totalMissionsCompleted >= 40 && totalMissionsCompleted < 50)
        {
            easyMissions = 2;
            mediumMissions = 40;
            hardMissions = 2;
        }
        else if (totalMissionsCompleted >= 50 && totalMissionsCompleted < 60)
        {
            easyMissions = 1;
            mediumMissions = 50;
            hardMissions = 3;
        }
        else if (totalMissionsCompleted >= 60 && totalMissionsCompleted < 70)
        {
            easyMissions = 1;
            mediumMissions = 45;
            hardMissions = 4;
        }
        else if (totalMissionsCompleted >= 70 && totalMissionsCompleted < 80)
        {
            easyMissions = 1;
            mediumMissions = 40;
            hardMissions = 5;
        }
        else if (totalMissionsCompleted >= 80)
        {
            easyMissions = 1;
            mediumMissions = 30;
            hardMissions = 10;
        }

        questDifficultyPool = new List<QuestDifficulty>();

        if (easyMissions > 0)
        {
            for (int i = 0; i < easyMissions; i++)
            {
                questDifficultyPool.Add(QuestDifficulty.Easy);
            }
        }

        if (mediumMissions > 0)
        {
            for (int i = 0; i < mediumMissions; i++)
            {
                questDifficultyPool.Add(QuestDifficulty.Medium);
            }
        }

        if (hardMissions > 0)
        {
            for (int i = 0; i < hardMissions; i++)
            {
                questDifficultyPool.Add(QuestDifficulty.Difficult);
            }
        }

        questDifficultyPool.ListShuffle();

        // The first three entries after ListShuffle become the slot difficulties, so tiers with
        // more entries dominate. Every tier has at least 21 entries, so indexes 0 to 2 exist.
        return new QuestDifficulty[] { questDifficultyPool[0], questDifficultyPool[1], questDifficultyPool[2] };
    }

    /// <summary>
    /// Marks the mission as completed when the user watches a video
    /// </summary>
    /// <param name="index"></param>
    public void RegenerateMission(int index)
    {
        // No prize is paid. Saving at once keeps the flag across restarts, and the slot stays
        // completed until the next redraw.
        actQuest[index].completed = true;
        SaveQuests();
    }

    public List<QuestQueue> GetQuestQueue()
    {
        // Returns the live list; RefreshQuestQueue replaces it with a new object, so a reference
        // held earlier goes stale.
        return questQueue;
    }

    public void RefreshQuestQueue()
    {
        questQueue = new List<QuestQueue>();

        for (int i = 0; i < 3; i++)
        {
            QuestQueue newQuestQueue = new QuestQueue();
            newQuestQueue.missionIndex = i;
            newQuestQueue.missionText = GetMissionText(i);
            newQuestQueue.missionPrize = actQuest[i].prize;
            newQuestQueue.missionIcon = GetMissionIcon(i);

            questQueue.Add(newQuestQueue);
        }
    }

    /// <summary>
    /// Check if it's time to generate new missions
    /// </summary>
    void CheckForMissionsReset()
    {
        // Calculate how mutch time is passed
        timeForMissionsRegen = (float)(GameParams.secondsForMissionsRefresh - GetTimeDifference().TotalSeconds);

        // Example with a period of 86400: 3600 seconds elapsed leaves 82800 in
        // timeForMissionsRegen; 90000 elapsed triggers a redraw.
        if (GetTimeDifference().TotalSeconds > GameParams.secondsForMissionsRefresh)
        {
            Debug.Log("Nuove missioni");
            // Clears the per-period video and bonus flags, so both can be used again.
            PlayerPrefs.SetInt("WatchedVideoForMissions", 0);
            PlayerPrefs.SetInt("QuestCompletionBonus", 0);

            GetNewMissions();
            // The new period starts from now, not from the previous deadline.
            SetDate();
            timeForMissionsRegen = GameParams.secondsForMissionsRefresh;
        }
    }

    private void SetCurrentDate()
    {
        // GetTimeDifference repeats this lookup itself, so currentDate is only a cached copy.
        currentDate = UnbiasedTime.Instance.Now();
        long bin = Convert.ToInt64(PlayerPrefs.GetString("sysStringMissions"));
        DateTime oldDate = DateTime.FromBinary(bin);
    }

    /// <summary>
    /// Get difference between current setup date and set data
    /// </summary>
    private TimeSpan GetTimeDifference()
    {
        currentDate = UnbiasedTime.Instance.Now();
        long bin = Convert.ToInt64(PlayerPrefs.GetString("sysStringMissions"));
        DateTime oldDate = DateTime.FromBinary(bin);

        // Negative if the stored time lies after the current time.
        return currentDate.Subtract(oldDate);
    }

    /// <summary>
    /// Method to set Date
    /// </summary>
    private void SetDate()
    {
        // The time is stored as the text of DateTime.ToBinary, because PlayerPrefs has no long
        // type; GetTimeDifference parses it back with FromBinary.
        PlayerPrefs.SetString("sysStringMissions", UnbiasedTime.Instance.Now().ToBinary().ToString());

    }

    #endregion
}
