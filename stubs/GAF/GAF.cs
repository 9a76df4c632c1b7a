// Stand-in for GAF baked movie clips: play() runs the clip for its duration on scaled time and then raises
// on_stop_play.
using System;
using UnityEngine;

namespace GAFInternal.Core
{
    public interface IGAFMovieClip { }
}

namespace GAF.Core
{
    public class GAFBakedMovieClip : MonoBehaviour, GAFInternal.Core.IGAFMovieClip
    {
        public float clipDuration = 1f;
        public event Action<GAFInternal.Core.IGAFMovieClip> on_stop_play;
        float m_Left = -1;

        public float duration() => clipDuration;
        public void play()
        {
            Debug.Log("GAF play " + name);
            m_Left = clipDuration;
        }

        void Update()
        {
            if (m_Left < 0) return;
            m_Left -= Time.deltaTime;
            if (m_Left < 0) on_stop_play?.Invoke(this);
        }
    }
}
