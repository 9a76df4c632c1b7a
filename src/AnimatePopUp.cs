/*
 * Slides a panel in and out vertically with a one-second DOTween. Init runs lazily on the first
 * Enable or Disable and records the resting anchored position, which every Enable tweens back to.
 */
using UnityEngine;
using DG.Tweening;

public class AnimatePopUp : MonoBehaviour {

    private Vector2 _startAnchoredPos;

    private RectTransform _pos;

    public bool GoFromUp = true;

    private Canvas canvas;

	void Init()
    {
        _pos = GetComponent<RectTransform>();
        _startAnchoredPos = _pos.anchoredPosition;

        canvas = GetComponentInParent<Canvas>();
    }

    public void Enable()
    {
        if (_pos == null)
            Init();
        // Jumps to a y equal to the rect height (400 for a 400-high panel) or its negative, then
        // tweens down or up to the recorded y.
        if (GoFromUp)
            _pos.anchoredPosition = new Vector2(_pos.anchoredPosition.x, _pos.rect.height);
        else
            _pos.anchoredPosition = new Vector2(_pos.anchoredPosition.x, -_pos.rect.height);
        _pos.DOAnchorPosY(_startAnchoredPos.y, 1);

        
    }

    public void Disable()
    {
        if (_pos == null)
            Init();
        if (GoFromUp)
            _pos.DOAnchorPosY(_pos.rect.height, 1);
        else
            _pos.DOAnchorPosY(-_pos.rect.height, 1);
    }
}
