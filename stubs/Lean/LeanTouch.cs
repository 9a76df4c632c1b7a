// Stand-in for Lean Touch (old API, namespace Lean): a LeanTouch component in the scene polls Input each
// frame and raises the static finger events; the host's tap and swipe commands move the pointer.
using System;
using UnityEngine;

namespace Lean
{
    public class LeanFinger
    {
        public Vector2 StartScreenPosition, LastScreenPosition, ScreenPosition;
        public Vector2 SwipeDelta => ScreenPosition - StartScreenPosition;
        public Vector2 ScreenDelta => ScreenPosition - LastScreenPosition;
    }

    public class LeanTouch : MonoBehaviour
    {
        public static Action<LeanFinger> OnFingerDown, OnFingerUp, OnFingerDrag, OnFingerSet;
        LeanFinger m_Finger;

        void Update()
        {
            var pos = (Vector2)Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                m_Finger = new LeanFinger { StartScreenPosition = pos, LastScreenPosition = pos, ScreenPosition = pos };
                OnFingerDown?.Invoke(m_Finger);
            }
            if (m_Finger == null) return;
            m_Finger.LastScreenPosition = m_Finger.ScreenPosition;
            m_Finger.ScreenPosition = pos;
            if (Input.GetMouseButton(0))
            {
                OnFingerSet?.Invoke(m_Finger);
                if (m_Finger.ScreenDelta != Vector2.zero) OnFingerDrag?.Invoke(m_Finger);
            }
            if (Input.GetMouseButtonUp(0))
            {
                OnFingerUp?.Invoke(m_Finger);
                m_Finger = null;
            }
        }
    }
}
