// Stand-in for UnityEngine's Font, FontStyle, TextAnchor, TextMesh, TextAsset and Resources
// (engine module, see README). Resources answers from a registry the host fills with
// Resources.Register(path, asset); a path nobody registered loads null, as a missing asset does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public class Font : Object
    {
        public Font() { }
        /// <summary>Host: a blank font with a name.</summary>
        public Font(string name) { this.name = name; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public Color color { get; set; } = Color.white;
        public bool richText { get; set; } = true;
    }

    public class TextAsset : Object
    {
        byte[] m_Bytes = new byte[0];
        public TextAsset() { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => (byte[])m_Bytes.Clone();
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, List<Object>> assets = new Dictionary<string, List<Object>>();

        static string Key(string path)
        {
            path = path.Replace('\\', '/').Trim('/');
            int dot = path.LastIndexOf('.');
            return dot > path.LastIndexOf('/') ? path.Substring(0, dot) : path;
        }

        /// <summary>Host: makes an asset loadable under its Resources path (extension optional).</summary>
        public static void Register(string path, Object asset)
        {
            string k = Key(path);
            if (!assets.TryGetValue(k, out var list)) assets[k] = list = new List<Object>();
            list.Remove(asset);
            list.Insert(0, asset);
        }

        /// <summary>Host: forgets every registered asset.</summary>
        public static void Clear() => assets.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
            => assets.TryGetValue(Key(path), out var list) ? list.FirstOrDefault(a => a && systemTypeInstance.IsInstanceOfType(a)) : null;
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>Every registered asset of the type at the path or in folders below it.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string k = Key(path);
            return assets.Where(p => k.Length == 0 || p.Key == k || p.Key.StartsWith(k + "/"))
                         .SelectMany(p => p.Value).Where(a => a && systemTypeInstance.IsInstanceOfType(a)).ToArray();
        }
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }

        public static void UnloadAsset(Object assetToUnload) { }
    }
}
