// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, coroutines stepped once a frame, yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float waitUntilTime;
        internal int startStep;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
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

    public class MonoBehaviour : Behaviour
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        static int stepCount;
        internal bool started;

        internal static void StopAll() { running.Clear(); }

        // Number of coroutines still running (for the host).
        public static int runningCoroutineCount { get { return running.Count; } }

        // Runs the routine up to its first yield now, then StepCoroutines resumes it once a frame.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine routine is null"); return null; }
            if (gameObject == null)
            {
                Debug.LogError("Coroutine couldn't be started because the MonoBehaviour was not added to a GameObject with AddComponent.");
                return null;
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = this, routine = routine, startStep = stepCount };
            co.stack.Push(routine);
            Advance(co);
            if (!co.done) running.Add(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            running.Remove(routine);
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in running.ToArray())
                if (co.owner == (object)this && co.routine == routine) StopCoroutine(co);
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in running.ToArray())
                if (co.owner == (object)this) StopCoroutine(co);
        }

        // Engine step, once a frame after Update: resumes each coroutine whose wait is over (one
        // started during this frame waits for the next), and runs the destroys that
        // Object.Destroy(obj, t) put off.
        public static void StepCoroutines()
        {
            Coroutine[] list = running.ToArray();
            int step = stepCount;
            foreach (Coroutine co in list)
            {
                if (co.done || co.startStep == step) continue;
                if (co.owner == null || co.owner.gameObject == null || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    running.Remove(co);
                    continue;
                }
                if (!Ready(co)) continue;
                Advance(co);
                if (co.done) running.Remove(co);
            }
            stepCount = step + 1;
            Object.RunDelayedDestroys();
        }

        // Engine frame for every active, enabled MonoBehaviour in the scene: Start once, then Update,
        // then LateUpdate, then StepCoroutines. A host that calls its own component's Update
        // directly uses StepCoroutines instead, not this.
        public static void RunFrame()
        {
            // No FixedUpdate is called in this frame, unlike Unity's player loop.
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject g in GameObject.scene.ToArray())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components) if (c is MonoBehaviour m) list.Add(m);
            foreach (MonoBehaviour m in list)
                if (!m.started && m.enabled && !m.destroyed) { m.started = true; Call(m, "Start"); }
            foreach (MonoBehaviour m in list) if (m.enabled && !m.destroyed) Call(m, "Update");
            foreach (MonoBehaviour m in list) if (m.enabled && !m.destroyed) Call(m, "LateUpdate");
            StepCoroutines();
        }

        static void Call(MonoBehaviour m, string method)
        {
            try { GameObject.CallMessage(m, method); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        static bool Ready(Coroutine co)
        {
            object w = co.waitFor;
            if (w is WWW www) return www.isDone;
            if (w is Coroutine c) return c.done;
            if (w is WaitForSeconds) return Time.time >= co.waitUntilTime;
            if (w is AsyncOperation op) return op.isDone;
            // WaitForEndOfFrame, WaitForFixedUpdate and null all land here and resume on the next
            // StepCoroutines, unlike Unity, which resumes WaitForEndOfFrame later in the same
            // frame and WaitForFixedUpdate after the next physics step.
            return true;
        }

        // Moves the coroutine on to its next yield; a yielded IEnumerator runs nested in its place.
        static void Advance(Coroutine co)
        {
            while (true)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = y;
                if (y is WaitForSeconds ws) co.waitUntilTime = Time.time + ws.seconds;
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
        /// <summary>
        /// Progress is only 0 or 1 here, and isDone starts true, while Unity reports fractional
        /// progress as a load goes on.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }
}
