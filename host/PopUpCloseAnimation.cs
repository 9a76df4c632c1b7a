// The popups' animator controller, which the scene would hold: when a popup's "Open" goes off, its
// closing animation runs for 0.3 s, and the state's exit raises "UIPopUpEndCloseAnim@animator-exit"
// through the application, as thelab.mvc's animator notifications do. A panel whose opening animation
// has events (the win panel's InitStars and AnimateStars) gets the first when "Open" goes on and the
// second once it is shown (0.5 s), on the panel's components, as animation events are.
using thelab.mvc;
using UnityEngine;

namespace Host
{
    public class PopUpCloseAnimation : MonoBehaviour
    {
        const float CloseTime = 0.3f;
        const float ShowTime = 0.5f;
        public string OpenEvent, ShownEvent;
        bool _open;
        float _closing = -1;
        float _showing = -1;

        void Update()
        {
            bool open = GetComponent<Animator>().GetBool("Open");
            if (_open && !open) _closing = CloseTime;
            if (!_open && open && OpenEvent != null) { Raise(OpenEvent); _showing = ShowTime; }
            _open = open;
            if (_showing >= 0)
            {
                _showing -= Time.unscaledDeltaTime;
                if (_showing < 0) Raise(ShownEvent);
            }
            if (_closing < 0) return;
            _closing -= Time.unscaledDeltaTime;
            if (_closing < 0) FindObjectOfType<BaseApplication>()?.Notify("UIPopUpEndCloseAnim@animator-exit", GetComponent<Animator>());
        }

        void Raise(string animationEvent)
        {
            foreach (var c in GetComponents<MonoBehaviour>()) Engine.Send(c, animationEvent);
        }
    }
}
