/*
 * Base for clickable quest targets; subclasses override Init and SetClicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectFindObject : MonoBehaviour {

    public Button button;

    public virtual void OnClick()
    {
    }
    public virtual void Init(bool used) { }
    public virtual void SetClicked() { }
}
