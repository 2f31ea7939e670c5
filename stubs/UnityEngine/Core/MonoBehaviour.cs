// Stand-in for Unity's UnityEngine.MonoBehaviour, coroutines and yield instructions (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout = true;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value != null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
            return e == null ? null : StartCoroutine(e, methodName);
        }
        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, methodName);
            Engine.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(c => c.owner == this && c.root == routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(c => c.owner == this && c.method == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(c => c.owner == this); }

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = -1f }); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate }); }
        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
        public bool IsInvoking() { return Engine.invokes.Exists(i => i.owner == this); }
        public bool IsInvoking(string methodName) { return Engine.invokes.Exists(i => i.owner == this && i.method == methodName); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    // Subclasses (web requests, scene loads) report completion with SetDone(); `completed` then fires.
    public class AsyncOperation : YieldInstruction
    {
        bool done;
        float prog;
        Action<AsyncOperation> onCompleted;
        internal static readonly HashSet<AsyncOperation> pending = new HashSet<AsyncOperation>();   // the frame loop lets real time pass meanwhile
        public AsyncOperation() { lock (pending) pending.Add(this); }
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : prog; } protected internal set { prog = value; } }
        public bool allowSceneActivation = true;
        public int priority;
        public event Action<AsyncOperation> completed
        {
            add { if (done) value(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }
        protected internal void SetDone()
        {
            if (done) return;
            done = true;
            lock (pending) pending.Remove(this);
            var c = onCompleted; onCompleted = null;
            c?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string method;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        float resumeAt;
        int advancedFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            this.owner = owner; root = routine; this.method = method;
            stack.Push(routine);
        }

        internal void Stop() { done = true; stack.Clear(); waitingOn = null; }

        internal void Advance()
        {
            advancedFrame = Time.frameCount;
            waitingOn = null;
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.Report(e); Stop(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator e2 && !(y is CustomYieldInstruction)) { stack.Push(e2); continue; }
                waitingOn = y;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
            done = true;
        }

        // True when the wait is over for this phase of the frame (endOfFrame: after LateUpdate).
        internal bool Ready(bool endOfFrame)
        {
            var y = waitingOn;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || advancedFrame >= Time.frameCount) return false;
            if (y == null) return true;
            if (y is WaitForSeconds) return Time.time >= resumeAt - 1e-4f;
            if (y is Coroutine c) return c.done;
            if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (y is AsyncOperation op) return op.isDone;
            var p = y.GetType().GetProperty("keepWaiting") ?? y.GetType().GetProperty("isDone");
            if (p != null && p.PropertyType == typeof(bool)) return ((bool)p.GetValue(y)) == (p.Name == "isDone");
            return true;
        }

        // Waiting on I/O (a web request, a download, a load): the frame loop lets real time pass.
        internal bool WaitsOnIO
        {
            get
            {
                var y = waitingOn;
                return y != null && !(y is YieldInstruction && !(y is AsyncOperation)) && !(y is WaitUntil) && !(y is WaitWhile)
                    && !(y is WaitForSecondsRealtime) && !(y is ValueType) && !(y is Coroutine);
            }
        }
    }
}
