/*
 * Boots the game through the engine loop and checks timing: the intro shows one logo, then the
 * other, and only afterwards loads build scene 1. It also checks that a car pushed past the
 * forward scene border reappears at the back border plus the offset within a single frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void IntroShowsBothLogosThenLoadsTheMainScene()
        {
            Boot.Start();
            var intro = Object.FindObjectOfType<IntroScreen>();
            EngineLoop.Run(1f);
            Assert.True(intro.logoMMImg.enabled);
            Assert.False(intro.logoGameImg.enabled);

            // Runs add up. After 1 + 2.5 = 3.5 s the second logo shows and scene 1 is still
            // unloaded. After another 3.5 s (7 s in all) it is loaded.
            EngineLoop.Run(2.5f);
            Assert.False(intro.logoMMImg.enabled);
            Assert.True(intro.logoGameImg.enabled);
            Assert.False(SceneManager.GetSceneByBuildIndex(1).isLoaded);

            EngineLoop.Run(3.5f);
            Assert.True(SceneManager.GetSceneByBuildIndex(1).isLoaded);
        }

        [Fact]
        public void SceneBordersWrapTheCarThroughDefaultPUpdate()
        {
            Boot.ToPreStart();
            var borders = Object.FindObjectOfType<SceneBorders>();
            var car = CarScript.Instance.transform;
            // Puts the car one unit beyond the forward border at x 0 and keeps its height, so one
            // frame's update has to wrap it.
            car.position = new Vector3(0, car.position.y, borders.Forward.position.z + 1);
            EngineLoop.Frame();
            Assert.Equal(borders.Back.position.z + borders.Offset, car.position.z, 1);
        }
    }
}
