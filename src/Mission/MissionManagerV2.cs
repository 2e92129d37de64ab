using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Missions, second version: deals three missions from the catalogue, keeps which are completed
/// in PlayerPrefs and counts the open ones during every run.
/// </summary>
public class MissionManagerV2 : Singleton<MissionManagerV2>
{
    #region Variables
    /// <summary>
    /// The catalogue missions are dealt from.
    /// </summary>
    public List<Mission.Mission> Missions = new List<Mission.Mission>();

    /// <summary>
    /// Indexed by category, as MissionManager's: 0 distance, 1 destroy, 2 collect, 3 time.
    /// </summary>
    public Sprite[] CategorySprites;

    /// <summary>
    /// The slots MissionTarget.BinderIndex picks from, made in Awake in this order:
    /// 0-8 distance (MissionTravelDistance, ...InAir, ...InRoad, ...Offroad, ...InToxicZone,
    /// ...WithoutHit, ...WithoutHitInRoad, ...WithoutHitOffroad, ...WithoutHitInToxicZone),
    /// 9-14 time (MissionSecondsElapsedInRoad, ...Offroad, ...InToxicZone, ...WithoutHit,
    /// ...WithoutHitInRoad, ...WithoutHitOffroad), then from 15 one MissionDestroyEnemy per
    /// EnemyManager.Enemy from DeathBuggy up to CommonB (15 + the enemy's value).
    /// </summary>
    private readonly List<IMissionBinder> binders = new List<IMissionBinder>();
    private readonly List<MissionManager.QuestCategory> binderCategories = new List<MissionManager.QuestCategory>();

    private readonly int[] missionIds = new int[3];
    private readonly Mission.MissionStatus[] missionStatus = new Mission.MissionStatus[3];

    private bool running = false;
    #endregion

    #region Init
    public void Awake()
    {
        _instance = this;
        CreateBinders();
        LoadMissions();
    }

    protected void OnEnable()
    {
        Mission.MissionStatus.MissionCompleted += OnMissionCompleted;
    }

    protected void OnDisable()
    {
        Mission.MissionStatus.MissionCompleted -= OnMissionCompleted;
    }

    protected void OnDestroy()
    {
        StopRun();
    }

    private void CreateBinders()
    {
        AddBinder(gameObject.AddComponent<MissionTravelDistance>(), MissionManager.QuestCategory.Distance);
        AddBinder(gameObject.AddComponent<MissionTravelDistanceInAir>(), MissionManager.QuestCategory.Distance);
        AddBinder(gameObject.AddComponent<MissionTravelDistanceInRoad>(), MissionManager.QuestCategory.Distance);
        AddBinder(gameObject.AddComponent<MissionTravelDistanceOffroad>(), MissionManager.QuestCategory.Distance);
        AddBinder(gameObject.AddComponent<MissionTravelDistanceInToxicZone>(), MissionManager.QuestCategory.Distance);
        AddBinder(gameObject.AddComponent<MissionTravelDistanceWithoutHit>(), MissionManager.QuestCategory.Distance);
        AddBinder(gameObject.AddComponent<MissionTravelDistanceWithoutHitInRoad>(), MissionManager.QuestCategory.Distance);
        AddBinder(gameObject.AddComponent<MissionTravelDistanceWithoutHitOffroad>(), MissionManager.QuestCategory.Distance);
        AddBinder(gameObject.AddComponent<MissionTravelDistanceWithoutHitInToxicZone>(), MissionManager.QuestCategory.Distance);
        AddBinder(gameObject.AddComponent<MissionSecondsElapsedInRoad>(), MissionManager.QuestCategory.Time);
        AddBinder(gameObject.AddComponent<MissionSecondsElapsedOffroad>(), MissionManager.QuestCategory.Time);
        AddBinder(gameObject.AddComponent<MissionSecondsElapsedInToxicZone>(), MissionManager.QuestCategory.Time);
        AddBinder(gameObject.AddComponent<MissionSecondsElapsedWithoutHit>(), MissionManager.QuestCategory.Time);
        AddBinder(gameObject.AddComponent<MissionSecondsElapsedWithoutHitInRoad>(), MissionManager.QuestCategory.Time);
        AddBinder(gameObject.AddComponent<MissionSecondsElapsedWithoutHitOffroad>(), MissionManager.QuestCategory.Time);

        // MissionTargetEnemy names every enemy before Motorbike.
        for (int enemy = 0; enemy < (int)EnemyManager.Enemy.Motorbike; enemy++)
        {
            MissionDestroyEnemy binder = new MissionDestroyEnemy();
            binder.TargetEnemy = (EnemyManager.Enemy)enemy;
            AddBinder(binder, MissionManager.QuestCategory.Destroy);
        }
    }

    private void AddBinder(IMissionBinder binder, MissionManager.QuestCategory category)
    {
        binders.Add(binder);
        binderCategories.Add(category);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Open missions count only while a run is During; each run starts them again from zero.
    /// </summary>
    protected void Update()
    {
        bool during = GameManager.gameStatus == GameManager.GameStatus.During;

        if (during && !running)
        {
            StartRun();
        }
        else if (!during && running)
        {
            StopRun();
        }
    }

    private void StartRun()
    {
        running = true;

        for (int i = 0; i < 3; i++)
        {
            if (missionStatus[i].Completed)
            {
                continue;
            }

            Mission.Mission mission = Missions[missionIds[i]];
            missionStatus[i] = new Mission.MissionStatus(mission, binders, false);

            // Arena missions count only in the Arena.
            if (!mission.forArena || GameManager.LoadedGameScene == GameManager.GameScene.Arena)
            {
                missionStatus[i].Bind();
            }
        }
    }

    private void StopRun()
    {
        running = false;

        for (int i = 0; i < 3; i++)
        {
            if (missionStatus[i] != null)
            {
                missionStatus[i].Unbind();
            }
        }
    }

    /// <summary>
    /// Saved missions are kept unless a slot is missing or all three are completed; then three
    /// new ones are dealt.
    /// </summary>
    private void LoadMissions()
    {
        bool allCompleted = true;

        for (int i = 0; i < 3; i++)
        {
            if (!PlayerPrefs.HasKey("Missions2Id" + i) || PlayerPrefs.GetInt("Missions2Id" + i) >= Missions.Count)
            {
                DealMissions();
                return;
            }

            missionIds[i] = PlayerPrefs.GetInt("Missions2Id" + i);
            bool completed = PlayerPrefs.GetInt("Missions2Completed" + i) == 1;
            missionStatus[i] = new Mission.MissionStatus(Missions[missionIds[i]], binders, completed);
            allCompleted &= completed;
        }

        if (allCompleted)
        {
            DealMissions();
        }
    }

    /// <summary>
    /// Three different catalogue missions while the catalogue has them; they start counting with
    /// the next run.
    /// </summary>
    private void DealMissions()
    {
        List<int> pool = new List<int>();

        for (int i = 0; i < 3; i++)
        {
            if (pool.Count == 0)
            {
                for (int id = 0; id < Missions.Count; id++)
                {
                    pool.Add(id);
                }
            }

            int pick = Random.Range(0, pool.Count);
            missionIds[i] = pool[pick];
            pool.RemoveAt(pick);

            if (missionStatus[i] != null)
            {
                missionStatus[i].Unbind();
            }
            missionStatus[i] = new Mission.MissionStatus(Missions[missionIds[i]], binders, false);
        }

        SaveMissions();
    }

    private void SaveMissions()
    {
        for (int i = 0; i < 3; i++)
        {
            PlayerPrefs.SetInt("Missions2Id" + i, missionIds[i]);
            PlayerPrefs.SetInt("Missions2Completed" + i, missionStatus[i].Completed ? 1 : 0);
        }
    }

    private void OnMissionCompleted(Mission.MissionStatus status)
    {
        int index = System.Array.IndexOf(missionStatus, status);
        if (index < 0)
        {
            return;
        }

        SaveMissions();

        if (missionStatus[0].Completed && missionStatus[1].Completed && missionStatus[2].Completed)
        {
            DealMissions();
        }
    }

    public Mission.MissionStatus GetMissionStatus(int index)
    {
        return missionStatus[index];
    }

    /// <summary>
    /// The category sprite of the mission's first target.
    /// </summary>
    public Sprite GetMissionSprite(int index)
    {
        int binderIndex = missionStatus[index].Mission.Targets[0].BinderIndex;
        return CategorySprites[(int)binderCategories[binderIndex]];
    }
    #endregion
}
