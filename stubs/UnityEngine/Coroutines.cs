// A stand-in for Unity's coroutines and yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waiting;
        float waitUntil;
        int resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            if (owner.destroyed || !owner.gameObject.activeInHierarchy) { done = true; return false; }
            switch (waiting)
            {
                case WaitForEndOfFrame _: return Engine.phase == 1;
                case WaitForSeconds _: return Engine.phase == 0 && Time.time >= waitUntil - 1e-5f;
                case WaitForSecondsRealtime _: return Engine.phase == 0 && Time.unscaledTime >= waitUntil - 1e-5f;
                case Coroutine c: return Engine.phase == 0 && c.done;
                case AsyncOperation op: return Engine.phase == 0 && op.isDone;
                default: return Engine.phase == 0 && Time.frameCount >= resumeFrame;
            }
        }

        internal void Step()
        {
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (System.Exception e)
                {
                    // This stub logs only the exception's type and message as an error and ends
                    // the coroutine; Unity also ends it, but logs the exception itself with its
                    // stack trace.
                    Debug.LogError(e.GetType().Name + ": " + e.Message + " in coroutine of " + owner.GetType().Name);
                    done = true;
                    return;
                }
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waiting = y;
                resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                if (y is WaitForSecondsRealtime r) waitUntil = Time.unscaledTime + r.seconds;
                return;
            }
            done = true;
        }
    }
}
