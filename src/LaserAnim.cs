using UnityEngine;
using DG.Tweening;

/// <summary>
/// Each enable plays a short flash: the sprite shrinks from one tenth of its saved scale to nothing
/// while fading in over 0.1 s, then turns invisible.
/// </summary>
public class LaserAnim : MonoBehaviour {
    private Vector3 _scale;
    private SpriteRenderer _sprite;

    public LaserAnim() {
        return;
    }

    // Methods
    private void Init() {
        this._scale = this.gameObject.transform.localScale;
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        this._sprite = spriteRenderer;
        return;
    }

    private void OnEnable() {
        // A zero saved scale means Init has not run yet, so the first enable captures the scene
        // scale and the renderer once.
        if(this._scale == Vector3.zero) {
                this.Init();
        }
        this.gameObject.transform.localScale = this._scale * 0.1f;
        Color color = this._sprite.color;
        color.a = 0f;
        this._sprite.color = color;
        // Fade back to zero is appended after the 0.3 s shrink, so it lands when the scale reaches
        // zero.
        DG.Tweening.Sequence sequence = DOTween.Sequence().Append(this.gameObject.transform.DOScale(Vector3.zero, 0.3f)).Insert(0f, this._sprite.DOFade(1f, 0.1f)).Append(this._sprite.DOFade(0f, 0f));
        return;
    }

}
