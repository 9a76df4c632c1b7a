/*
 * On every enable, shrinks the object from a tenth of its original scale to zero over 0.3 s while
 * fading it in over 0.1 s, then hides it at once. The original scale is captured on the first
 * enable, while _scale is still zero.
 */
using UnityEngine;
using DG.Tweening;

public class LaserAnim : MonoBehaviour {
    private Vector3 _scale;
    private SpriteRenderer _sprite;

    private void Init() {
        _scale = gameObject.transform.localScale;
        _sprite = GetComponent<SpriteRenderer>();
    }

    private void OnEnable() {
        if(_scale == Vector3.zero) {
                Init();
        }
        gameObject.transform.localScale = _scale * 0.1f;
        Color color = _sprite.color;
        color.a = 0f;
        _sprite.color = color;
        DOTween.Sequence().Append(gameObject.transform.DOScale(Vector3.zero, 0.3f)).Insert(0f, _sprite.DOFade(1f, 0.1f)).Append(_sprite.DOFade(0f, 0f));
    }

}
