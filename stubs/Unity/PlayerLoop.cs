// Stand-in for Unity's player loop and clock: Time, Input, KeyCode, plus the host-side
// PlayerLoop class (not a Unity API) that steps frames on a fixed clock, never the wall clock.
using System;
using System.Collections.Generic;
using System.Linq;
using ZenFulcrum.EmbeddedBrowser;

namespace UnityEngine
{
    /// <summary>
    /// Host-side driver of the stand-in player. Each Step is one frame of 0.05 s:
    /// due Invokes and delayed destroys, Start of new behaviours, Update, coroutines, then the
    /// destroys of the frame.
    /// </summary>
    public static class PlayerLoop
    {
        internal sealed class PendingInvoke
        {
            internal readonly MonoBehaviour Target;
            internal readonly string Method;
            internal readonly double Due;

            internal PendingInvoke(MonoBehaviour target, string method, double due)
            {
                Target = target;
                Method = method;
                Due = due;
            }
        }

        internal const float DeltaTime = 0.05f;
        internal static double s_Time;
        internal static int s_Frame;
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        /// <summary>Objects to destroy: due time, or -1 for the end of the current frame.</summary>
        private static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();

        internal static void QueueDestroy(Object obj, float seconds)
        {
            if (obj is null)
            {
                return;
            }
            if (obj is GameObject go && !go.m_InScene || obj is Component c && c.gameObject != null && !c.gameObject.m_InScene)
            {
                return;
            }
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, seconds > 0f ? s_Time + seconds : -1));
        }

        /// <summary>One frame.</summary>
        public static void Step()
        {
            s_Frame++;
            s_Time += DeltaTime;
            Input.BeginFrame();

            var due = s_Invokes.FindAll(i => i.Due <= s_Time + 1e-9);
            due.Sort((a, b) => a.Due.CompareTo(b.Due));
            foreach (PendingInvoke inv in due)
            {
                if (!s_Invokes.Remove(inv) || !inv.Target)
                {
                    continue;
                }
                if (!Lifecycle.Call(inv.Target, inv.Method))
                {
                    Debug.LogError("Trying to Invoke method: " + inv.Target.GetType().Name + "." + inv.Method + " couldn't be called.");
                }
            }
            for (int i = 0; i < s_Destroys.Count; i++)
            {
                if (s_Destroys[i].Value >= 0 && s_Destroys[i].Value <= s_Time + 1e-9)
                {
                    s_Destroys[i] = new KeyValuePair<Object, double>(s_Destroys[i].Key, -1);
                }
            }

            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            MonoBehaviour[] behaviours = s_Behaviours.ToArray();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.m_Destroyed && mb.m_EnabledState && !mb.m_Started)
                {
                    mb.m_Started = true;
                    Lifecycle.Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.m_Destroyed && mb.m_EnabledState && mb.m_Started)
                {
                    Lifecycle.Call(mb, "Update");
                }
            }

            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                co.Tick();
            }
            s_Coroutines.RemoveAll(co => co.m_Done);

            EndOfFrameDestroys();
            Input.EndFrame();
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>Steps frames for the given time on the stand-in clock.</summary>
        public static void RunFor(float seconds)
        {
            Step((int)Math.Ceiling(seconds / DeltaTime - 1e-6));
        }

        /// <summary>Steps frames until the condition holds or maxSeconds pass; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double end = s_Time + maxSeconds;
            while (!condition())
            {
                if (s_Time >= end - 1e-9)
                {
                    return false;
                }
                Step();
            }
            return true;
        }

        /// <summary>
        /// Like loading a new scene: destroys every scene object now but those kept by
        /// DontDestroyOnLoad, and clears timers, coroutines, keys and the clock.
        /// </summary>
        public static void Reset()
        {
            // OnDestroy may create objects (a singleton's Instance): a few passes catch those too.
            for (int pass = 0; pass < 5; pass++)
            {
                foreach (GameObject root in SceneGraph.Roots.Where(r => !SceneGraph.Kept.Contains(r)).ToArray())
                {
                    SceneGraph.DestroyNow(root);
                }
            }
            SceneGraph.Roots.RemoveAll(r => r.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            Input.Clear();
            Browser.ClearCookies();
            s_Time = 0;
            s_Frame = 0;
        }

        private static void EndOfFrameDestroys()
        {
            while (true)
            {
                int index = s_Destroys.FindIndex(d => d.Value < 0);
                if (index < 0)
                {
                    return;
                }
                Object obj = s_Destroys[index].Key;
                s_Destroys.RemoveAt(index);
                SceneGraph.DestroyNow(obj);
            }
        }
    }

    public static class Time
    {
        public static float time
        {
            get { return (float)PlayerLoop.s_Time; }
        }

        public static int frameCount
        {
            get { return PlayerLoop.s_Frame; }
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        KeypadEnter = 271,
    }

    public static class Input
    {
        private static HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        /// <summary>Host side: GetKeyDown(key) is true during the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            s_Pressed.Add(key);
        }

        internal static void BeginFrame()
        {
            s_Down = s_Pressed;
            s_Pressed = new HashSet<KeyCode>();
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
        }

        internal static void Clear()
        {
            s_Pressed.Clear();
            s_Down.Clear();
        }
    }
}
