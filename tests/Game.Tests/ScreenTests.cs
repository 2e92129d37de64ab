/*
 * Checks screen changes, the saved mute setting, music and pooled sound effects, the pause modal
 * and message banner, and the follow camera. One test boots twice with the same prefs path, so the
 * mute saved in the first boot is read by the second. The pause test subscribes to the static
 * ModalPause.ResumeGame and unsubscribes in finally, so no counting handler outlives it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ScreenTests
    {
        static ScreenManager Screens => ScreenManager.Instance;

        [Fact]
        public void ChangingScreensLeavesAndEntersThemAndModalBundleGetsItsIndex()
        {
            Boot.ToPreStart();
            var inGame = InGameScreen.Instance;
            Screens.ChangeScreen(GameScreens.Settings);
            // ChangeScreen records the screen left as previousScreen, deactivates it and activates
            // the new one.
            Assert.Equal((GameScreens.InGame, GameScreens.Settings), (Screens.previousScreen, Screens.currentScreen.screenType));
            Assert.False(inGame.gameObject.activeSelf);
            Assert.True(Object.FindObjectOfType<SettingsScreen>().gameObject.activeSelf);

            // Returning to the in-game screen applies the saved MuteOption, so the listener volume
            // drops to 0.
            PlayerPrefs.SetInt("MuteOption", 1);
            Screens.ChangeScreen(GameScreens.InGame);
            Assert.True(inGame.isActiveAndEnabled);
            Assert.Equal(0, AudioListener.volume); // job 20: the mute option

            // Opening the bundle modal with index 0 makes it the current modal; its price text is
            // the store price of bundle 0's id.
            Screens.OpenModal(ModalScreen.ModalScreens.ModalBundle, 0);
            var bundle = ModalBundle.Instance;
            Assert.Same(bundle, Screens.currentModal);
            Assert.Equal(0, bundle.bundleIndex);
            Assert.Equal(NativeOSManager.Instance.itemPricesByBundleId[BundleManager.Instance.bundle[0].bundleId], bundle.bundlePriceTxt.text);
        }

        [Fact]
        public void SettingsMuteSurvivesARestartAndBackClosesTheOverlayOfARun()
        {
            // A fresh prefs path, shared by both boots so the mute carries over.
            var path = Boot.NewPrefsPath();
            Boot.ToPreStart(path);
            Example.Program.RunSecond("OptionsButton");
            Example.Program.RunSecond("MuteToggle");
            // Muting sets the listener volume to 0, raises isMuted and saves MuteOption as 1.
            Assert.Equal((0f, true, 1), (AudioListener.volume, GameManager.isMuted, PlayerPrefs.GetInt("MuteOption")));
            Example.Program.RunSecond("SettingsBackButton");
            Assert.Equal(GameScreens.InGame, Screens.currentScreen.screenType);

            // Booting again on the same prefs restores the mute and the toggle. Going back from
            // settings during a run returns to InGame with the run still During.
            Boot.StartRun(path);
            Assert.True(GameManager.isMuted);
            InGameScreen.Instance.OpenOptionsScreen();
            var settings = Object.FindObjectOfType<SettingsScreen>();
            Assert.True(settings.muteToggle.isOn);
            Example.Program.RunSecond("SettingsBackButton");
            Assert.False(settings.gameObject.activeSelf);
            Assert.Equal((GameScreens.InGame, GameManager.GameStatus.During), (Screens.currentScreen.screenType, GameManager.gameStatus));
        }

        [Fact]
        public void MusicPlaysItsTrackAndPooledSfxReturnAfterTheClip()
        {
            Boot.ToPreStart();
            var music = MusicManager.Instance;
            music.PlayMusic(MusicManager.Track.Ingame);
            Assert.True(music.ingameMusic.isPlaying && !music.menuMusic.isPlaying && !music.endgameMusic.isPlaying);

            var sfx = SfxManager.Instance;
            var at = new Vector3(5, 1, 5);
            // Playing at half volume takes a source named TempAudio out of the pool and places it
            // at the point. After the clip's length plus 0.1 s, it is back in the pool and
            // inactive.
            sfx.PlaySFXAt(SfxManager.Type.Explosion, 0.5f, at);
            var source = Object.FindObjectsOfType<AudioSource>().Single(a => a.name == "TempAudio" && a.isPlaying && a.transform.position == at);
            Assert.DoesNotContain(source.gameObject, sfx.sfxPoolObj[SfxManager.Type.Explosion]);
            Boot.Run(source.clip.length + 0.1f);
            Assert.Contains(source.gameObject, sfx.sfxPoolObj[SfxManager.Type.Explosion]);
            Assert.False(source.gameObject.activeSelf);

            // The pooled source plays the clip chosen now, and returns after its length.
            sfx.explosions = new[] { new AudioClip("LongBlast", 3f) };
            sfx.PlaySFXAt(SfxManager.Type.Explosion, 0.5f, at);
            // The same source is reused with the new clip; 2 s into a 3 s clip it is still out of
            // the pool.
            Assert.Same(sfx.explosions[0], source.clip);
            Boot.Run(2f);
            Assert.DoesNotContain(source.gameObject, sfx.sfxPoolObj[SfxManager.Type.Explosion]);
        }

        [Fact]
        public void PauseButtonAndAppResumeOpenThePauseWhichResumesTime()
        {
            RunTests.StartRun();
            int resumed = 0;
            System.Action onResume = () => resumed++;
            ModalPause.ResumeGame += onResume;
            try
            {
                var screen = InGameScreen.Instance;
                // The pause button opens ModalPause and stops time.
                screen.driveInfo.transform.Find("PauseButton").GetComponent<Button>().onClick.Invoke();
                Assert.IsType<ModalPause>(Screens.currentModal);
                Assert.Equal(0, Time.timeScale);
                // The score is scaled to 2 here, so the check after resuming shows that resuming
                // resets it to 1.
                screen.scoreRectTransform.localScale = Vector3.one * 2;
                Screens.currentModal.transform.Find("ResumeButton").GetComponent<Button>().onClick.Invoke();
                Assert.Null(Screens.currentModal);
                Assert.Equal((1f, 1), (Time.timeScale, resumed));
                Assert.Equal(Vector3.one, screen.scoreRectTransform.localScale);

                // After a second the message shows upper-cased and fully opaque.
                ModalManager.Instance.ShowMessage("Well done");
                Boot.Run(1f);
                Assert.Equal("WELL DONE", ModalManager.Instance.messageTxt.text);
                Assert.Equal(1, ModalManager.Instance.messageAlpha.alpha);

                // Sending OnApplicationPause(false) to every object, as on an app resume, opens
                // the pause modal again.
                EngineLoop.SendToAll("OnApplicationPause", false);
                Assert.IsType<ModalPause>(Screens.currentModal);
            }
            finally { ModalPause.ResumeGame -= onResume; }
        }

        [Fact]
        public void CameraFollowsTheCarShakesAndResetsBehindIt()
        {
            RunTests.StartRun();
            var cam = CameraScript.Instance;
            var car = CarScript.Instance.transform;
            bool Behind() // the camera sits at (d / 1.5, d, -d / 1.5) from the car
            {
                Vector3 o = cam.transform.position - car.position;
                // With x = d / 1.5, the offset must have y = 1.5x and z = -x, each within 0.1; x >
                // 20 means d > 30.
                return o.x > 20 && Mathf.Abs(o.z + o.x) < 0.1f && Mathf.Abs(o.y - 1.5f * o.x) < 0.1f;
            }
            Vector3 from = car.position;
            Boot.Run(2f);
            Assert.True((car.position - from).magnitude > 20 && Behind());

            // The shake is still under way after 0.5 s; 2.5 s later it has decayed to exactly 0
            // and the camera is back behind the car.
            cam.CameraShake();
            Boot.Run(0.5f);
            Assert.True(cam.cameraShakeAmount > 0);
            Boot.Run(2.5f);
            Assert.True(cam.cameraShakeAmount == 0 && Behind());

            cam.ResetCamera();
            // ResetCamera puts the camera at d = 100, an offset of (66.67, 100, -66.67).
            Assert.True((cam.transform.position - car.position - new Vector3(100 / 1.5f, 100, -100 / 1.5f)).magnitude < 0.01f);
        }
    }
}
