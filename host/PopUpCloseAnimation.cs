// The popups' animator controller, which the scene would hold: when a popup's "Open" goes off, its
// closing animation runs for 0.3 s, and the state's exit raises "UIPopUpEndCloseAnim@animator-exit"
// through the application, as thelab.mvc's animator notifications do.
using thelab.mvc;
using UnityEngine;

namespace Host
{
    public class PopUpCloseAnimation : MonoBehaviour
    {
        const float CloseTime = 0.3f;
        bool _open;
        float _closing = -1;

        void Update()
        {
            bool open = GetComponent<Animator>().GetBool("Open");
            if (_open && !open) _closing = CloseTime;
            _open = open;
            if (_closing < 0) return;
            _closing -= Time.unscaledDeltaTime;
            if (_closing < 0) FindObjectOfType<BaseApplication>()?.Notify("UIPopUpEndCloseAnim@animator-exit", GetComponent<Animator>());
        }
    }
}
