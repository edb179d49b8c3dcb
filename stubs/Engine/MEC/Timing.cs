// Stand-in for MEC's Timing (outside code). A coroutine yields the time, in seconds of LocalTime,
// at which it wants its next step: 0 means the next frame, WaitForSeconds a later time. Steps run
// once a frame from the Update of one Timing object that is made on first use.
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace MovementEffects
{
    public class Timing : MonoBehaviour
    {
        private class Routine
        {
            public IEnumerator<float> m_pEnumerator;
            public string m_szTag;
            public float m_fResumeAt;
        }

        private static readonly Stopwatch s_pClock = Stopwatch.StartNew();
        private static Timing s_pInstance;
        private readonly List<Routine> m_lstRoutines = new List<Routine>();

        public static float LocalTime => (float)s_pClock.Elapsed.TotalSeconds;

        public static void RunCoroutine(IEnumerator<float> coroutine) => RunCoroutine(coroutine, null);

        /// <summary>Runs the first step at once.</summary>
        public static void RunCoroutine(IEnumerator<float> coroutine, string tag)
        {
            Routine pRoutine = new Routine { m_pEnumerator = coroutine, m_szTag = tag };
            if (!Step(pRoutine))
                return;
            if (s_pInstance == null)
                s_pInstance = new GameObject("Timing").AddComponent<Timing>();
            s_pInstance.m_lstRoutines.Add(pRoutine);
        }

        public static float WaitForSeconds(float waitTime) => LocalTime + waitTime;

        public static void KillCoroutines(string tag) => s_pInstance?.m_lstRoutines.RemoveAll(r => r.m_szTag == tag);

        private static bool Step(Routine pRoutine)
        {
            if (!pRoutine.m_pEnumerator.MoveNext())
                return false;
            pRoutine.m_fResumeAt = pRoutine.m_pEnumerator.Current;
            return true;
        }

        void Update()
        {
            foreach (Routine pRoutine in m_lstRoutines.ToArray())
                if (m_lstRoutines.Contains(pRoutine) && LocalTime >= pRoutine.m_fResumeAt && !Step(pRoutine))
                    m_lstRoutines.Remove(pRoutine);
        }
    }
}
