// Stand-in for UnityEngine.Events (engine module, see README): UnityAction and UnityEvent with
// working runtime listeners (AddListener, RemoveListener, RemoveAllListeners, Invoke).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Always 0, since this stub has no listeners set up in the Inspector; Unity counts those
        /// persistent listeners.
        /// </summary>
        public int GetPersistentEventCount() => 0;
    }

    /// <summary>Listeners run in the order added; removing or adding during Invoke affects the next Invoke.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (UnityAction c in calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> c in calls.ToArray()) c(arg0, arg1); }
    }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    /// <summary>Stand-in for UnityEngine.Assertions.Assert: a failed check throws AssertionException.</summary>
    public static class Assert
    {
        static void Fail(string message, string userMessage) => throw new AssertionException(message, userMessage);
        /// <summary>
        /// These checks always run here; Unity's Assert methods are compiled out when
        /// UNITY_ASSERTIONS is not defined.
        /// </summary>
        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
        public static void IsNull(object value, string message = null) { if (!(value == null || (value is Object o && !o))) Fail($"Value was not Null: {value}", message); }
        public static void IsNotNull(object value, string message = null) { if (value == null || (value is Object o && !o)) Fail("Value was Null", message); }
        public static void AreEqual<T>(T expected, T actual, string message = null) { if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail($"Values are not equal.\nExpected: {expected} == {actual}", message); }
        public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail($"Values are equal.\nExpected: {expected} != {actual}", message); }
    }
}
