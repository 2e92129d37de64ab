// Stand-in for UnityEngine's Object.Instantiate: deep copy of a GameObject hierarchy (engine core, see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly HashSet<Type> s_EngineBases = new HashSet<Type> { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Transform), typeof(Object), typeof(object) };

        public static Object Instantiate(Object original, Transform parent, bool hasPose, Vector3 pos, Quaternion rot, bool worldSpace)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var c = original.CloneShallow();
                c.name = original.name + "(Clone)";
                return c;
            }
            EngineLoop.Suspend();
            try
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var copy = Shell(src, map);
                foreach (var kv in map.ToArray())
                    if (kv.Key is Component sc) CopyFields(sc, kv.Value, sc.GetType(), map, true);
                copy.name = src.name + "(Clone)";
                var t = copy.m_Transform;
                if (parent != null)
                {
                    t.m_Parent = parent; parent.m_Children.Add(t);
                    if (!hasPose && worldSpace) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
                }
                if (hasPose) { t.position = pos; t.rotation = rot; }
                EngineLoop.Refresh(copy);
                return original is GameObject ? copy : (Object)map[original];
            }
            finally { EngineLoop.Resume(); }
        }

        static GameObject Shell(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            map[src] = go;
            go.m_ActiveSelf = src.m_ActiveSelf; go.layer = src.layer; go.tag = src.tag; go.isStatic = src.isStatic; go.hideFlags = src.hideFlags;
            if (src.m_Transform is RectTransform) go.AddComponent(typeof(RectTransform));
            var st = src.m_Transform; var nt = go.m_Transform;
            nt.m_LocalPosition = st.m_LocalPosition; nt.m_LocalRotation = st.m_LocalRotation; nt.m_LocalScale = st.m_LocalScale;
            map[st] = nt;
            foreach (var c in src.m_Components)
            {
                if (c == st) continue;
                var nc = Component.Create(c.GetType(), go);
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in st.m_Children)
            {
                var cc = Shell(ch.gameObject, map);
                cc.m_Transform.m_Parent = nt;
                nt.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, bool component)
        {
            // Every instance field is copied, including private fields without SerializeField and
            // NonSerialized ones, so the clone carries over runtime state such as timers; Unity's
            // Instantiate copies only serialized fields and leaves the rest at the fresh
            // instance's initial values.
            for (var t = type; t != null && !(component && s_EngineBases.Contains(t)) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsLiteral || (component && f.IsInitOnly)) continue;
                    if (TryCopy(f.GetValue(src), map, out var v)) f.SetValue(dst, v);
                }
        }

        // false: leave the fresh instance's own value (types the engine does not serialize, e.g. Dictionary)
        static bool TryCopy(object v, Dictionary<object, object> map, out object result)
        {
            result = v;
            if (v == null) return true;
            if (v is Object uo) { result = map.TryGetValue(uo, out var m) ? m : uo; return true; }
            // Delegates, events included, come out null in this stub, while Unity does not
            // serialize them and leaves the fresh instance's own value.
            if (v is Delegate) { result = null; return true; }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return true;
            if (t.IsValueType && (t.Assembly == typeof(object).Assembly || t.Assembly == typeof(Object).Assembly)) return true;
            // A plain object reached twice stays one shared object in the copy, while Unity's
            // default serialization, without SerializeReference, gives each field its own separate
            // copy.
            if (!t.IsValueType && map.TryGetValue(v, out var done)) { result = done; return true; }
            if (t.IsArray)
            {
                var a = (Array)v;
                if (a.Rank != 1) { result = a.Clone(); return true; }
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) if (TryCopy(a.GetValue(i), map, out var e)) na.SetValue(e, i);
                result = na; return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)v;
                var nl = (IList)Activator.CreateInstance(t, l.Count);
                map[v] = nl;
                foreach (var e in l) nl.Add(TryCopy(e, map, out var ne) ? ne : e);
                result = nl; return true;
            }
            if (t.IsValueType)
            {
                object box = v; // already a boxed copy
                CopyFields(v, box, t, map, false);
                result = box; return true;
            }
            if (t.Assembly == typeof(object).Assembly || !t.IsDefined(typeof(SerializableAttribute), false)) return false;
            object n;
            try { n = Activator.CreateInstance(t, true); } catch { n = RuntimeHelpers.GetUninitializedObject(t); }
            map[v] = n;
            CopyFields(v, n, t, map, false);
            result = n; return true;
        }
    }
}
