using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RecoveryItem : MonoBehaviour {
    public GameObject Before;
    public GameObject After;
    public Mask mask;
    public Transform objectToScale;

    public RecoveryItem() {
        return;
    }

    private void Start() {
        // Without an explicit target the After object is the one scaled.
        if((this.objectToScale == null) && (this.After != null)) {
            this.objectToScale = this.After.transform;
        }
        return;
    }

    public void SetAfter() {
        if(this.mask != null) {
            this.mask.enabled = false;
        }
        // Mask is turned off before this check, so it is disabled even when both objects are null.
        if((this.Before == null) && (this.After == null)) {
                return;
        }
        if(this.Before != null) {
            this.Before.SetActive(false);
        }
        if(this.After != null) {
            this.After.SetActive(true);
        }
        return;
    }

    public void SetAfterWithAnim() {
        this.SetAfter();
        // Jumps to 0.7 at once, holds 0.7 s, grows to 1.1 over 0.7 s and settles to 1 over 0.5 s,
        // 1.9 s in all.
        DOTween.Sequence().Append(this.objectToScale.DOScale(Vector3.one * 0.7f, 0f)).AppendInterval(0.7f).Append(this.objectToScale.DOScale(Vector3.one * 1.1f, 0.7f)).Append(this.objectToScale.DOScale(Vector3.one * 1f, 0.5f));
        return;
    }

}
