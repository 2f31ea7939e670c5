// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent, UnityEventBase) (engine not available here).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    // Listeners come in two kinds, as in Unity:
    // - "persistent" ones (what the Inspector / a scene or prefab layout wires): a (target, method, arg) triple.
    //   Add them with AddPersistentListener(target, method, arg) and read them through PersistentListeners.
    //   When invoked: a method without parameters is called as is; with one parameter it gets `arg` (converted
    //   to the parameter type) when arg is not null, else the event's own arguments (Unity's dynamic call).
    //   A destroyed target is skipped. Instantiate copies only these: make a new event of the same type
    //   (Activator.CreateInstance(evt.GetType())) and re-add each triple with the target mapped into the copy.
    // - runtime ones (AddListener/RemoveListener delegates): not copied by Instantiate, as in Unity.
    // Invoke calls the persistent listeners first, then the runtime ones (a snapshot, so a listener may remove itself).
    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<(Object target, MethodInfo method, object arg)> persistent = new List<(Object, MethodInfo, object)>();
        readonly List<Delegate> runtime = new List<Delegate>();

        public IList<(Object target, MethodInfo method, object arg)> PersistentListeners { get { return persistent; } }

        public void AddPersistentListener(Object target, MethodInfo method, object arg)
        {
            persistent.Add((target, method, arg));
        }

        public void RemoveAllListeners() { runtime.Clear(); }

        protected void AddCall(Delegate call) { if (call != null) runtime.Add(call); }
        protected void RemoveCall(Delegate call) { runtime.RemoveAll(d => d.Equals(call)); }

        protected List<Delegate> PrepareInvoke(object[] args)
        {
            foreach (var p in persistent.ToArray())
            {
                if (p.method == null || (p.target is Object && p.target == null && !p.method.IsStatic)) continue;
                var ps = p.method.GetParameters();
                object[] callArgs;
                if (ps.Length == 0) callArgs = null;
                else if (ps.Length == 1 && p.arg != null) callArgs = new[] { Convert(p.arg, ps[0].ParameterType) };
                else if (ps.Length == args.Length) callArgs = args;
                else continue;
                try { p.method.Invoke(p.method.IsStatic ? null : p.target, callArgs); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            return new List<Delegate>(runtime);
        }

        static object Convert(object value, Type type)
        {
            if (type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return Enum.Parse(type, value.ToString());
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke()
        {
            foreach (var d in PrepareInvoke(new object[0])) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0)
        {
            foreach (var d in PrepareInvoke(new object[] { arg0 })) ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var d in PrepareInvoke(new object[] { arg0, arg1 })) ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var d in PrepareInvoke(new object[] { arg0, arg1, arg2 })) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (var d in PrepareInvoke(new object[] { arg0, arg1, arg2, arg3 })) ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3);
        }
    }
}
