using UnityEngine;

/// <summary>
/// Opens one animated panel at a time: the new panel is activated with "Open" set, and the one
/// open before gets "Open" cleared. The caller sets the sibling order.
/// </summary>
public class ScreenManager : MonoBehaviour
{
    const string OpenParameter = "Open";

    private Animator _open;
    private Animator _closed;

    public void OpenPanel(Animator anim)
    {
        if (_open == anim)
            return;

        anim.gameObject.SetActive(true);
        CloseCurrent();
        _open = anim;
        _open.SetBool(OpenParameter, true);
    }

    void CloseCurrent()
    {
        if (_open == null)
            return;

        _open.SetBool(OpenParameter, false);
        _closed = _open;
        _open = null;
    }

    /// <summary>
    /// Called when a popup's close animation has ended: the panel closed last is deactivated,
    /// unless it was opened again meanwhile.
    /// </summary>
    public void DisablePopUp()
    {
        if (_closed != null && _closed != _open)
        {
            _closed.gameObject.SetActive(false);
        }
        _closed = null;
    }
}
