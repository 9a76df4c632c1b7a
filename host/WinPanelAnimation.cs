// The win panel's opening animation, which the scene would hold: when its "Open" goes on, the
// animation event InitStars is raised at once and AnimateStars once the panel is shown (0.5 s), on
// the panel's components, as the animation's events are.
using UnityEngine;

namespace Host
{
    public class WinPanelAnimation : MonoBehaviour
    {
        const float ShowTime = 0.5f;
        bool _open;
        float _showing = -1;

        void Update()
        {
            bool open = GetComponent<Animator>().GetBool("Open");
            if (open && !_open) { Raise("InitStars"); _showing = ShowTime; }
            _open = open;
            if (_showing < 0) return;
            _showing -= Time.unscaledDeltaTime;
            if (_showing < 0) Raise("AnimateStars");
        }

        void Raise(string animationEvent)
        {
            foreach (var c in GetComponents<MonoBehaviour>()) Engine.Send(c, animationEvent);
        }
    }
}
