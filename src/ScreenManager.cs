using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens one animated panel at a time: the new panel is activated with "Open" set, and the one
/// open before gets "Open" cleared. The caller sets the sibling order. Closed panels are
/// deactivated once a close animation has ended.
/// </summary>
public class ScreenManager : MonoBehaviour
{
    const string OpenParameter = "Open";

    private Animator _open;
    private readonly List<Animator> _closed = new List<Animator>();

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
        _closed.Add(_open);
        _open = null;
    }

    /// <summary>
    /// Called when a popup's close animation has ended: every panel closed since is deactivated,
    /// unless it was opened again meanwhile.
    /// </summary>
    public void DisablePopUp()
    {
        foreach (var panel in _closed)
        {
            if (panel != null && !panel.GetBool(OpenParameter))
            {
                panel.gameObject.SetActive(false);
            }
        }
        _closed.Clear();
    }
}
