/*
 * Collects reflection and stack-trace helpers. A nested class caches common Type objects that the
 * member-merging code compares against. Two methods scan the assembly that declares T for its
 * concrete subclasses, and two read the call stack to name callers. One method merges several
 * objects of a class into a single target and resets members whose values disagree, and extension
 * methods copy one component's state onto another, including onto a newly added component.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class GReflections
{
    /// <summary>
    /// Holds Type objects built once by the static constructor, so SetPublicMembersInCommon can
    /// pick a branch with plain == comparisons.
    /// </summary>
    public static class Types
    {
        public static Type Int { get; private set; }
        public static Type Uint { get; private set; }
        public static Type Float { get; private set; }
        public static Type Bool { get; private set; }
        public static Type String { get; private set; }
        public static Type Enum { get; private set; }
        public static Type UnityObject { get; private set; }
        public static Type UnityColor { get; private set; }
        public static Type UnityMonobehaviour { get; private set; }
        public static Type Vector2 { get; private set; }
        public static Type Vector3 { get; private set; }
        public static Type Vector4 { get; private set; }

        static Types()
        {
            Types.Int = typeof(int);
            Types.Uint = typeof(uint);
            Types.Float = typeof(float);
            Types.Bool = typeof(bool);
            Types.String = typeof(string);
            Types.Enum = typeof(System.Enum);
            Types.UnityObject = typeof(UnityEngine.Object);
            Types.UnityColor = typeof(UnityEngine.Color);
            Types.UnityMonobehaviour = typeof(UnityEngine.MonoBehaviour);
            Types.Vector2 = typeof(UnityEngine.Vector2);
            Types.Vector3 = typeof(UnityEngine.Vector3);
            Types.Vector4 = typeof(UnityEngine.Vector4);
        }
    }

    /// <summary>
    /// Only the assembly that declares T is scanned, and T itself is included when it is a concrete
    /// class, since IsAssignableFrom is true for a type and itself. Each key is the full type name,
    /// and each value appends a comma and the assembly full name, the assembly-qualified form that
    /// Type.GetType accepts. For a subclass Game.Bar the key is Game.Bar and the value is Game.Bar
    /// followed by that assembly name.
    /// </summary>
    public static void GetInheritingClassesNames<T>(out KeyValuePair<string, string>[] classes, bool ignoreAbstract = true) where T : class
    {
        Type typeofT = typeof(T);
        classes = typeofT.Assembly.GetTypes().Where((Type t) =>
        {
            // With ignoreAbstract set to false, abstract classes also pass the filter.
            return t.IsClass && (!ignoreAbstract || !t.IsAbstract) && !t.IsInterface && typeofT.IsAssignableFrom(t);
        }).Select<Type, KeyValuePair<string, string>>((Type s) =>
        {
            return new KeyValuePair<string, string>(s.ToString(), s.ToString() + ", " + typeofT.Assembly.FullName);
        }).ToArray<KeyValuePair<string, string>>();
    }

    /// <summary>
    /// Uses the same filter as above, but T has no class constraint, so an interface may be passed
    /// and the classes that implement it are returned.
    /// </summary>
    public static Type[] GetInheritingClasses<T>(bool ignoreAbstract = true)
    {
        Type typeofT = typeof(T);
        return (from t in typeofT.Assembly.GetTypes()
                where t.IsClass && (!ignoreAbstract || !t.IsAbstract) && !t.IsInterface && typeofT.IsAssignableFrom(t)
                select t).ToArray<Type>();
    }

    /// <summary>
    /// stackTraceSteps is clamped to at least 1 and at most FrameCount minus 1. For example, if A
    /// calls B, B calls C and C calls this with 3, the result is CallerLog: A() -&gt; B() -&gt;
    /// C(), with each name prefixed by its full declaring type and a dot.
    /// </summary>
    public static string GetCallerLog(int stackTraceSteps = 1)
    {
        if (stackTraceSteps < 1)
            stackTraceSteps = 1;

        StackTrace stackTrace = new StackTrace();
        // Caps the count so the highest index read, stackTraceSteps, is at most the last frame.
        if (stackTraceSteps >= stackTrace.FrameCount)
            stackTraceSteps = stackTrace.FrameCount - 1;

        var sb = new StringBuilder();
        sb.Append("CallerLog: ");

        // Frame 0 is this method, so the callers are frames 1 to stackTraceSteps. Frames are pushed
        // nearest first and popped last, which reverses them so the oldest caller prints first.
        Stack<StackFrame> callerFrames = new Stack<StackFrame>();
        for (int i = 1; i <= stackTraceSteps; i++)
            callerFrames.Push(stackTrace.GetFrame(i));

        while (callerFrames.Count > 0)
        {
            StackFrame sf = callerFrames.Pop();
            MethodBase mb = sf.GetMethod();
            // Appending a Type writes its ToString, which is the namespace-qualified name, unlike
            // GetMethodName, which uses the short Name.
            sb.Append(mb.DeclaringType);
            sb.Append(".");
            sb.Append(mb.Name);
            sb.Append("()");
            if (callerFrames.Count > 0)
                sb.Append(" -> ");
        }

        return sb.ToString();
    }

    /// <summary>
    /// upwardSteps counts frames from this method, so 0 names GetMethodName itself and 1 names its
    /// caller. StackTrace.GetFrame gives null past the end of the trace, which yields the literal
    /// Null.
    /// </summary>
    public static string GetMethodName(int upwardSteps = 1, bool includeClassType = true)
    {
        StackTrace stackTrace = new StackTrace();
        StackFrame sf = stackTrace.GetFrame(upwardSteps);
        if (sf != null)
        {
            var sb = new StringBuilder();
            if (includeClassType)
            {
                Type t = sf.GetMethod().DeclaringType;
                if (t != null)
                    sb.Append(t.Name);
                // The dot is appended even when there is no declaring type, which gives a name
                // such as .Method.
                sb.Append(".");
            }

            sb.Append(sf.GetMethod().Name);

            return sb.ToString();
        }

        return "Null";
    }

    /// <summary>
    /// Establece las variables públicas del tipo en itemTOSet a aquellas comunes a todos los elementos del array, en caso de estar varios iguales toma el del array.
    /// </summary>
    public static void SetPublicMembersInCommon<T>(ref T itemToSet, T[] items, ref List<string> differentMembers) where T : class
    {
        // Nothing is done if either argument is null. items must hold at least one element,
        // because items[0] is read for every qualifying member.
        if(itemToSet != null && items != null)
        {
            Type typeofT = typeof(T);
            // Without binding flags these calls return only public members, static ones included.
            // The field loop drops statics, but the property loop keeps any property it can read
            // and write.
            FieldInfo[] campos = typeofT.GetFields();
            PropertyInfo[] propiedades = typeofT.GetProperties();

            foreach(PropertyInfo prop in propiedades)
            {
                if(prop.CanRead && prop.CanWrite)
                {
                    // Each qualifying member is first copied from items[0], and later items are
                    // compared with that copied value. The first mismatch resets the member,
                    // records its name and stops the scan. For example, an int property valued 2,
                    // 2, 5 is copied as 2, matches the second item, differs at the third, and ends
                    // as 0 with its name added.
                    var valorRetardatario = prop.GetValue(items [0], null);
                    prop.SetValue(itemToSet, valorRetardatario, null);

                    Type tipo = prop.PropertyType;

                    for (int i = 1; i < items.Length; i++)
                    {
                        T item = items [i];
                        // Only bool, enum, float, int, string, uint and Color members are
                        // compared; a member of any other type keeps items[0]'s value without a
                        // check.
                        if (tipo == Types.Bool)
                        {
                            if ((bool)prop.GetValue(item, null) != (bool)prop.GetValue(itemToSet, null))
                            {
                                // Passing null for a value-type property makes reflection supply
                                // its default value, so a differing bool becomes false, an enum
                                // becomes its zero value and a float becomes 0.
                                prop.SetValue(itemToSet, null , null);
                                // differentMembers may be null. When a list is given it only
                                // grows, so names from earlier calls stay in it.
                                if(differentMembers != null)
                                    differentMembers.Add(prop.Name);
                                break;
                            }
                        }
                        else if (tipo.IsEnum)
                        {
                            Enum enumSrc = (Enum)prop.GetValue(item, null);
                            Enum enumDst = (Enum)prop.GetValue(itemToSet, null);

                            if (!enumSrc.Equals(enumDst))
                            {
                                prop.SetValue(itemToSet, null , null);
                                if(differentMembers != null)
                                    differentMembers.Add(prop.Name);
                                break;
                            }
                        }
                        else if (tipo == Types.Float)
                        {
                            // Mathf.Approximately treats floats within a tiny relative tolerance
                            // as equal, so rounding noise does not count as a difference.
                            if (!Mathf.Approximately((float)prop.GetValue(item, null), (float)prop.GetValue(itemToSet, null)))
                            {
                                prop.SetValue(itemToSet, null , null);
                                if(differentMembers != null)
                                    differentMembers.Add(prop.Name);
                                break;
                            }
                        }
                        else if (tipo == Types.Int)
                        {
                            if ((int)prop.GetValue(item, null) != (int)prop.GetValue(itemToSet, null))
                            {
                                prop.SetValue(itemToSet, 0 , null);
                                if(differentMembers != null)
                                    differentMembers.Add(prop.Name);
                                break;
                            }
                        }
                        else if (tipo == Types.String)
                        {
                            if ((string)prop.GetValue(item, null) != (string)prop.GetValue(itemToSet, null))
                            {
                                prop.SetValue(itemToSet, null , null);
                                if(differentMembers != null)
                                    differentMembers.Add(prop.Name);
                                break;
                            }
                        }
                        else if (tipo == Types.Uint)
                        {
                            if ((uint)prop.GetValue(item, null) != (uint)prop.GetValue(itemToSet, null))
                            {
                                prop.SetValue(itemToSet, 0u , null);
                                if(differentMembers != null)
                                    differentMembers.Add(prop.Name);
                                break;
                            }
                        }
                        else if(tipo == Types.UnityColor)
                        {
                            if((Color)prop.GetValue(item, null) != (Color)prop.GetValue(itemToSet, null))
                            {
                                // A differing Color becomes white, not the default all-zero
                                // colour.
                                prop.SetValue(itemToSet, Color.white , null);
                                if(differentMembers != null)
                                    differentMembers.Add(prop.Name);
                                break;
                            }
                        }
                    }
                }
            }
            // Fields follow the same rules, except that the scan starts at items[0] itself and
            // differing bools and floats are set with an explicit false and 0f.
            foreach (FieldInfo field in campos)
            {
                if (field.IsPublic && !field.IsStatic)
                {
                    var valorRetardatario = field.GetValue(items [0]);
                    field.SetValue(itemToSet, valorRetardatario);

                    Type tipo = field.FieldType;

                    foreach (T item in items)
                    {
                        if (tipo == Types.Bool)
                        {
                            if ((bool)field.GetValue(item) != (bool)field.GetValue(itemToSet))
                            {
                                field.SetValue(itemToSet, false);
                                if(differentMembers != null)
                                    differentMembers.Add(field.Name);
                                break;
                            }
                        }
                        else if (tipo.IsEnum)
                        {
                            Enum enumSrc = (Enum)field.GetValue(item);
                            Enum enumDst = (Enum)field.GetValue(itemToSet);

                            if (!enumSrc.Equals(enumDst))
                            {
                                field.SetValue(itemToSet, null);
                                if(differentMembers != null)
                                    differentMembers.Add(field.Name);
                                break;
                            }
                        }
                        else if (tipo == Types.Float)
                        {
                            if (!Mathf.Approximately((float)field.GetValue(item), (float)field.GetValue(itemToSet)))
                            {
                                field.SetValue(itemToSet, 0f);
                                if(differentMembers != null)
                                    differentMembers.Add(field.Name);
                                break;
                            }
                        }
                        else if (tipo == Types.Int)
                        {
                            if ((int)field.GetValue(item) != (int)field.GetValue(itemToSet))
                            {
                                field.SetValue(itemToSet, 0);
                                if(differentMembers != null)
                                    differentMembers.Add(field.Name);
                                break;
                            }
                        }
                        else if (tipo == Types.String)
                        {
                            if ((string)field.GetValue(item) != (string)field.GetValue(itemToSet))
                            {
                                field.SetValue(itemToSet, null);
                                if(differentMembers != null)
                                    differentMembers.Add(field.Name);
                                break;
                            }
                        }
                        else if (tipo == Types.Uint)
                        {
                            if ((uint)field.GetValue(item) != (uint)field.GetValue(itemToSet))
                            {
                                field.SetValue(itemToSet, 0u);
                                if(differentMembers != null)
                                    differentMembers.Add(field.Name);
                                break;
                            }
                        }
                        else if(tipo == Types.UnityColor)
                        {
                            if((Color)field.GetValue(item) != (Color)field.GetValue(itemToSet))
                            {
                                field.SetValue(itemToSet, Color.white);
                                if(differentMembers != null)
                                    differentMembers.Add(field.Name);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies every writable instance property and every instance field, public or not, from other
    /// onto component and returns component; the exact runtime types must match.
    /// </summary>
    public static T GetCopyOf<T>(this T component, T other) where T : Component
    {
        Type type = component.GetType();
        // On a runtime type mismatch the error is logged, nothing is copied and null is returned,
        // so chained callers receive null.
        if (type != other.GetType())
        {
            Debug.LogError("Type mis-match " + type + " -> " + other.GetType());
            return null;
        }

        // BindingFlags.Default is zero and adds nothing. Public and NonPublic combined with
        // Instance reach private instance members too.
        BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Default;
        PropertyInfo[] pinfos = type.GetProperties(flags);
        foreach (var pinfo in pinfos)
        {
            // Read-only properties are skipped. An exception from a getter or setter, such as
            // reading an indexed property with no index, is logged and the loop moves on.
            if (pinfo.CanWrite)
                { 
                try
                {
                    pinfo.SetValue(component, pinfo.GetValue(other, null), null);
                }
                catch
                {
                    Debug.LogError("Cant copy element of type " + pinfo.PropertyType);
                }
            }
        }

        FieldInfo[] campos = type.GetFields(flags);
        foreach(FieldInfo field in campos)
        {
            // Fields are copied without a try, so one failing field stops the copy. Reference-type
            // values are assigned as they are, so both components then point to the same objects.
            // Auto-property backing fields are private fields, so they are copied again here.
            field.SetValue(component, field.GetValue(other));
        }

        return component;
    }

    public static T AddComponent<T>(this GameObject go, T toAdd) where T : Component
    {
        // Adds a component of the compile-time type T and copies toAdd onto it. If toAdd is a
        // subclass of T, the runtime types differ and GetCopyOf returns null, leaving the added
        // component in place.
        return go.AddComponent<T>().GetCopyOf(toAdd);
    }

    public static Component AddComponent(this GameObject go, Component toAdd)
    {
        // Uses toAdd's runtime type, so the type check in GetCopyOf matches whenever AddComponent
        // succeeds.
        return go.AddComponent(toAdd.GetType()).GetCopyOf(toAdd);
    }

}
