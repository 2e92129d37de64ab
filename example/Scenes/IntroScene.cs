// Scene 0: the intro, with the studio logo, the game logo and the background.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class IntroScene
    {
        public static void Build()
        {
            var camera = new GameObject("Camera", typeof(Camera));
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            var intro = new GameObject("IntroScreen").AddComponent<IntroScreen>();
            intro.canvas = canvas;
            intro._camera = camera;
            intro.bgImg = Blank.UIImage("Bg", canvas.transform);
            intro.logoMMImg = Blank.UIImage("StudioLogo", canvas.transform);
            intro.logoGameImg = Blank.UIImage("GameLogo", canvas.transform);
            intro.logoSfx = intro.gameObject.AddComponent<AudioSource>();
            intro.level = "Main";
        }
    }
}
