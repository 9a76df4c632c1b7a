/*
 * Swaps a scene item from its Before object to its After object. SetAfter turns off the mask,
 * hides Before and shows After, allowing either one to be null. SetAfterWithAnim then snaps
 * objectToScale to 0.7, waits 0.7 s, grows it to 1.1 over 0.7 s and settles it to 1 over 0.5 s.
 * objectToScale defaults to After's transform.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RecoveryItem : MonoBehaviour {
    public GameObject Before;
    public GameObject After;
    public Mask mask;
    public Transform objectToScale;

    private void Start() {
        if((objectToScale == null) && (After != null)) {
            objectToScale = After.transform;
        }
    }

    public void SetAfter() {
        if(mask != null) {
            mask.enabled = false;
        }
        if((Before == null) && (After == null)) {
                return;
        }
        if(Before != null) {
            Before.SetActive(false);
        }
        if(After != null) {
            After.SetActive(true);
        }
    }

    public void SetAfterWithAnim() {
        SetAfter();
        DOTween.Sequence().Append(objectToScale.DOScale(Vector3.one * 0.7f, 0f)).AppendInterval(0.7f).Append(objectToScale.DOScale(Vector3.one * 1.1f, 0.7f)).Append(objectToScale.DOScale(Vector3.one * 1f, 0.5f));
    }

}
