// Stand-in for the Unity engine (UnityEngine): simulated time, frames and coroutines. The host moves
// time on with Time.Step, which plays frames: each runs every Update and every coroutine that is due.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        // A frame length that a float holds exactly, so simulated time adds up without rounding and
        // a wait never ends early.
        const float frame = 1f / 16;

        public static float time { get; private set; }

        /// <summary>Plays frames until the given simulated seconds have passed.</summary>
        public static void Step(float seconds)
        {
            for (float end = time + seconds; time < end - frame / 2;)
            {
                time += frame;
                foreach (var b in Component.InScene().OfType<MonoBehaviour>())
                {
                    if (b.enabled && b.awoken && b.gameObject.activeInHierarchy) GameObject.Send(b, "Update");
                }
                Coroutine.RunDue();
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public class WaitForEndOfFrame { }

    public class Coroutine
    {
        static readonly List<Coroutine> running = new();
        MonoBehaviour owner;
        IEnumerator routine;
        float resumeAt;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            if (c.Next()) running.Add(c);
            return c;
        }

        internal static void StopAll(MonoBehaviour owner) => running.RemoveAll(c => c.owner == owner);

        internal static void RunDue()
        {
            foreach (var c in running.ToArray())
            {
                // A destroyed or deactivated owner stops its coroutines, as in Unity.
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) running.Remove(c);
                else if (c.Due() && !c.Next()) running.Remove(c);
            }
        }

        bool Due() => routine.Current switch
        {
            WaitForSeconds => Time.time >= resumeAt - 1e-4f,
            WaitUntil w => w.predicate(),
            _ => true,
        };

        bool Next()
        {
            if (!routine.MoveNext()) return false;
            if (routine.Current is WaitForSeconds w) resumeAt = Time.time + w.seconds;
            return true;
        }
    }
}
