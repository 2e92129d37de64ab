// Blank placeholders for the game's art: sprites, clips, materials, meshes, UI pieces.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Blank
    {
        public static GameObject UI(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public static Image UIImage(string name, Transform parent)
        {
            var image = UI(name, parent).AddComponent<Image>();
            image.sprite = Sprite(name);
            return image;
        }

        public static Text UIText(string name, Transform parent)
        {
            return UI(name, parent).AddComponent<Text>();
        }

        public static Button UIButton(string name, Transform parent)
        {
            var go = UI(name, parent);
            go.AddComponent<Image>();
            return go.AddComponent<Button>();
        }

        public static Sprite Sprite(string name) { return new Sprite(name); }
        public static AudioClip Clip(string name) { return new AudioClip(name); }
        public static Material Material(string name) { return new Material(name); }
        public static Mesh Mesh(string name) { return new Mesh(name); }
    }
}
