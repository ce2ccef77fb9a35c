// Stand-in for the Unity engine (not Unity itself): MonoBehaviour, coroutines and their yield values.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Engine.FindMessage(GetType(), methodName);
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.stopped = true;
        }
    }

    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitingFor;
        internal int readyFrame;
        internal float readyTime;
        internal bool done;
        internal bool stopped;
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class WaitForFixedUpdate
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // A web request's operation (a WWW or a UnityWebRequest's): done from the frame after it was started.
    public class AsyncOperation
    {
        private readonly int doneFrame = Engine.NextFrame();

        public bool isDone { get { return Engine.frameCount >= doneFrame; } }
    }
}
