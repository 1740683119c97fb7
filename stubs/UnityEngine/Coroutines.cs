// Stands in for Unity's engine core: yield instructions and Coroutine, stepped by Engine frames on the engine clock.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        // Stand-in hook: a yielded instruction (e.g. an async operation) holds its coroutine while this is true.
        internal virtual bool Waiting => false;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// There is no rendering here: these resume in Engine's end phase, after Update, FixedUpdate
    /// and posted actions, and Ready checks them only then.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        float until = -1;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string method;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        double resumeAt;
        int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string method)
        {
            this.owner = owner; this.root = root; this.method = method;
            stack.Push(root);
        }

        internal bool Ready()
        {
            if (wait is WaitForEndOfFrame) return Engine.endPhase && Engine.frameCount >= frame;
            if (Engine.endPhase) return false;
            if (wait is Coroutine c) return c.done;
            if (wait is YieldInstruction y && y.Waiting) return false;
            return Engine.frameCount > frame && !(wait is WaitForSeconds && Engine.time < resumeAt - 1e-6);
        }

        // Runs to the next yield; a yielded IEnumerator (or CustomYieldInstruction) runs nested at once.
        internal void Step()
        {
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); done = true; return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator e) { stack.Push(e); continue; }
                wait = y;
                frame = Engine.frameCount;
                if (y is WaitForSeconds w) resumeAt = Engine.time + w.seconds;
                if (y is WaitForEndOfFrame && (!Engine.inFrame || Engine.endPhase)) frame++;
                return;
            }
            done = true;
        }
    }
}
