/*
 * Exercises both mission systems: the daily quests of MissionManager, saved under MissionId and
 * completion keys and renewed after GameParams.secondsForMissionsRefresh, and the second catalogue
 * of MissionManagerV2, shown on the start panel and moved by driving, hits and kills. Prefs writes
 * the chosen mission ids to a fresh file before boot, so each fact starts with known missions.
 * Prizes are checked as changes in player cash, and MissionsModal's text and images show which
 * mission last finished or failed.
 */
using System;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using Q = MissionManager.QuestType;

namespace Game.Tests
{
    public class MissionTests
    {
        /// <summary>A prefs file holding these ints, for a boot that finds them saved.</summary>
        static string Prefs(params (string key, int value)[] ints)
        {
            // Points PlayerPrefs at a new file first, so the ints land there, and returns that
            // path for Boot.ToPreStart.
            PlayerPrefs.FilePath = Boot.NewPrefsPath();
            foreach (var (key, value) in ints) PlayerPrefs.SetInt(key, value);
            return PlayerPrefs.FilePath;
        }

        static int[] Ids() { return MissionManager.Instance.actQuest.Select(q => q.id).ToArray(); }

        [Fact]
        public void DailyMissionsAreDealtSavedAndRenewedAfterTheirPeriod()
        {
            string path = Boot.NewPrefsPath();
            Boot.ToPreStart(path);
            var mm = MissionManager.Instance;
            // The three active quests come from three different categories.
            Assert.Equal(3, mm.actQuest.Select(q => mm.GetQuestCategory(q.type)).Distinct().Count());
            // "TotalMissionsCompleted" 0 draws from 20 easy and 1 medium.
            Assert.DoesNotContain(mm.actQuest, q => q.difficulty == MissionManager.QuestDifficulty.Difficult);
            var ids = Ids();
            mm.RegenerateMission(0);
            PlayerPrefs.SetInt("WatchedVideoForMissions", 1);
            PlayerPrefs.SetInt("QuestCompletionBonus", 1);

            // Rebooting within the period keeps the quest ids read before RegenerateMission and
            // reads quest 0 as completed.
            Boot.ToPreStart(path);
            Assert.Equal(ids, Ids());
            Assert.True(MissionManager.Instance.actQuest[0].completed);

            // Moving the unbiased clock 60 s past the refresh period makes the boot renew the
            // missions and clear both flags; the finally block restores real time for later facts.
            UnbiasedTime.Offset = TimeSpan.FromSeconds(GameParams.secondsForMissionsRefresh + 60);
            try { Boot.ToPreStart(path); }
            finally { UnbiasedTime.Offset = TimeSpan.Zero; }
            Assert.False(MissionManager.Instance.actQuest[0].completed);
            Assert.Equal(0, PlayerPrefs.GetInt("WatchedVideoForMissions"));
            Assert.Equal(0, PlayerPrefs.GetInt("QuestCompletionBonus"));
        }

        [Fact]
        public void DailyMissionCountersPayLoseAndPayTheBonusOnce()
        {
            // Catalogue ids (MainScene.Quests): 5 easy distance without hit (200, 30), 10 medium
            // destroy enemy (6, 60), 0 easy collect oil (20, 20).
            Boot.ToPreStart(Prefs(("MissionId0", 5), ("MissionId1", 10), ("MissionId2", 0)));
            var mm = MissionManager.Instance;
            var modal = MissionsModal.Instance;
            InGameScreen.Instance.StartGame();
            int cash = GameManager.Instance.playerCash;

            // Losing a counter marks quest 0 lost and shows the failed banner with its text.
            mm.LoseCounter(Q.None);
            Assert.True(mm.actQuest[0].lost);
            Assert.True(modal.imgFailed.activeSelf);
            Assert.Equal("TRAVEL 200 M WITHOUT GETTING HIT", modal.completedMissionText.text);

            // Five kills leave the medium quest one short of its target of 6; the sixth completes
            // it and pays 60.
            for (int i = 0; i < 5; i++) mm.DecreaseCounter(Q.DestroyEnemy);
            Assert.False(mm.actQuest[1].completed);
            mm.DecreaseCounter(Q.DestroyEnemy);
            Assert.True(mm.actQuest[1].completed);
            Assert.Equal(cash + 60, GameManager.Instance.playerCash);
            Assert.Equal(2, PlayerPrefs.GetInt("TotalMissionsCompleted"));
            Assert.True(modal.imgCompleted.activeSelf);
            Assert.Equal("60", modal.completedMissionPrizeText.text);

            // Twenty oil pickups complete the third quest, raising the prize total to 80.
            for (int i = 0; i < 20; i++) mm.DecreaseCounter(Q.CollectOil);
            // The lost mission counts nothing more in this run; the next one (Reload) starts it again.
            for (int i = 0; i < 200; i++) mm.DecreaseCounter(Q.DistanceWithoutHit);
            Assert.False(mm.actQuest[0].completed);
            Assert.Equal(cash + 80, GameManager.Instance.playerCash);
            mm.Reload();
            for (int i = 0; i < 200; i++) mm.DecreaseCounter(Q.DistanceWithoutHit);
            // Prizes 30 + 60 + 20, and 120% of them once: round(132).
            Assert.Equal(cash + 110 + 132, GameManager.Instance.playerCash);
            // A second bonus check pays nothing, because the bonus is paid only once.
            mm.CheckForCompletionBonus(0);
            Assert.Equal(cash + 110 + 132, GameManager.Instance.playerCash);
            // After 3.2 s the modal moves on to announce new missions along with the bonus.
            Boot.Run(3.2f);
            Assert.Equal("NEW MISSIONS", modal.completedMissionText.text);
            Assert.Equal("132", modal.completedMissionPrizeText.text);
        }

        [Fact]
        public void StartPanelListsTheOpenMissionsThenHides()
        {
            // Second catalogue (MainScene.Missions): 4 seconds on road (done), 0 distance 100, 6 three Deathbuggies.
            Boot.ToPreStart(Prefs(("Missions2Id0", 4), ("Missions2Completed0", 1), ("Missions2Id1", 0), ("Missions2Id2", 6)));
            var panel = UnityEngine.Object.FindObjectOfType<StartMissionsManager>();
            var sprites = MissionManagerV2.Instance.CategorySprites;
            // After 3 s the panel lists only the two open missions, and the completed slot is left
            // empty with a transparent group.
            Boot.Run(3f);
            Assert.Equal(new[] { "TRAVEL 100 M", "DESTROY 3 DEATHBUGGY", "" }, panel.missionsText.Select(t => t.text));
            Assert.Equal(new[] { "20", "30", "" }, panel.missionsPrize.Select(t => t.text));
            Assert.Equal(new[] { sprites[0], sprites[1], null }, panel.missionsIconsImg.Select(i => i.sprite));
            Assert.Equal(0f, panel.missionsCanvasGroup[2].alpha);
            Assert.True(panel.gameObject.activeSelf);
            // A further 8.5 s, 11.5 s in all, hides the panel.
            Boot.Run(8.5f);
            Assert.False(panel.gameObject.activeSelf);
        }

        [Fact]
        public void DrivingHitsAndKillsMoveTheSecondMissions()
        {
            // 0 distance 100 (prize 20), 3 distance 40 without hit, 6 three Deathbuggies (prize 30).
            Boot.ToPreStart(Prefs(("Missions2Id0", 0), ("Missions2Id1", 3), ("Missions2Id2", 6)));
            var v2 = MissionManagerV2.Instance;
            var modal = MissionsModal.Instance;
            InGameScreen.Instance.StartGame();
            // One frame passes after starting so the run is live before cash is read.
            EngineLoop.Frame();
            int cash = GameManager.Instance.playerCash;

            // An enemy's mine on the car is a hit: the mission without hit fails.
            var car = CarScript.Instance;
            // The mine is built in code with damage, persistence and a trigger collider, so
            // delivering its trigger to the car counts as a hit.
            var mine = new GameObject("Mine").AddComponent<EnemyGearDrop>();
            mine.damage = 5;
            mine.persistence = 5;
            var mineCollider = mine.gameObject.AddComponent<BoxCollider>();
            mineCollider.isTrigger = true;
            Physics.DeliverTrigger(mineCollider, car.GetComponent<Collider>());
            Assert.True(modal.imgFailed.activeSelf);
            Assert.Equal("TRAVEL 40 M WITHOUT GETTING HIT", modal.completedMissionText.text);

            // The car's status updates reach MissionTravelDistance.OnCarStatusUpdate.
            // (Cash drops the car drives over pay too, so the prize is counted from the frame before.)
            Assert.True(GameScenes.RunUntil(() => { cash = GameManager.Instance.playerCash; EngineLoop.Frame();
                return v2.GetMissionStatus(0).Completed; }, 60f));
            Assert.False(v2.GetMissionStatus(1).Completed);
            Assert.Equal(cash + 20, GameManager.Instance.playerCash);
            Assert.True(modal.imgCompleted.activeSelf);
            Assert.Equal("TRAVEL 100 M", modal.completedMissionText.text);
            // The banner's sequence slides the mask in and out over time.
            Assert.Equal(-717f, modal.maskTransform.anchoredPosition.x, 0);
            Boot.Run(0.6f);
            Assert.Equal(0f, modal.maskTransform.anchoredPosition.x, 0);
            Boot.Run(0.5f); // the container rises from 0.5 to 1 s
            Assert.Equal(45f, modal.containerTransform.anchoredPosition.y, 0);
            Boot.Run(2.5f);
            Assert.Equal(-717f * 1.5f, modal.maskTransform.anchoredPosition.x, 0);

            // Three Deathbuggies destroyed complete the third mission.
            for (int kill = 0; kill < 3; kill++)
            {
                // Each kill spawns a Deathbuggy, waits up to 10 s for a live one, records cash and
                // then destroys it, so the last kill's cash change is the 30 prize.
                EnemyManager.Instance.SpawnEnemy(EnemyManager.Enemy.DeathBuggy);
                EnemyCar enemy = null;
                Assert.True(GameScenes.RunUntil(() => (enemy = UnityEngine.Object.FindObjectsOfType<EnemyCar>()
                    .FirstOrDefault(e => e.carId == EnemyManager.Enemy.DeathBuggy && !e.IsDead)) != null, 10f));
                cash = GameManager.Instance.playerCash;
                enemy.AddDamage(10000);
            }
            Assert.True(v2.GetMissionStatus(2).Completed);
            Assert.Equal(cash + 30, GameManager.Instance.playerCash);
            Assert.Equal("DESTROY 3 DEATHBUGGY", modal.completedMissionText.text);
        }
    }
}
