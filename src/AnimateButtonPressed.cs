/*
 * Gives a UI element a pressed look: on pointer down its RectTransform moves by posY on the Y axis
 * and its Shadow is turned off, and on pointer up both are undone. The isBack flag pairs each
 * shift with one reverse shift, so repeated downs, or an up without a down, never make the
 * position drift.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class AnimateButtonPressed : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public float posY;
    public RectTransform _animatedTarget;
    private Image _imageTarget;
    public Shadow _imageT;
    private Sprite _backImg;
    private bool isClicked;
    private bool isBack = true;

    /// <summary>
    /// Falls back to this object's RectTransform and Shadow when none was set in the Inspector.
    /// </summary>
    void Start()
    {
        if (_animatedTarget == null)
            _animatedTarget = GetComponent<RectTransform>();
        if (_imageT != null)
            return;
        if (_imageTarget == null)
            _imageT = GetComponent<Shadow>();       
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        AnimateExit();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (isBack)
        {
            Animate();
            isBack = false;
        }
    }

    void Animate()
    {
        // Example: a posY of -4 moves y from 10 to 6 while pressed, and AnimateExit subtracts the
        // same amount to bring it back to 10.
        var newPos = _animatedTarget.anchoredPosition;
        newPos.y += posY;
        _animatedTarget.anchoredPosition = newPos;
        if (_imageTarget != null)
            _imageTarget.enabled = false;
        else if (_imageT != null)
            _imageT.enabled = false;
    }

    void AnimateExit()
    {
        if (!isBack)
        {
            isBack = true;
            var newPos = _animatedTarget.anchoredPosition;
            newPos.y -= posY;
            _animatedTarget.anchoredPosition = newPos;
            if (_imageTarget != null)
                _imageTarget.enabled = true;
            else if (_imageT != null)
                _imageT.enabled = true;
        }
    }

}
