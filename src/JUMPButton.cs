using UnityEngine;
using UnityEngine.EventSystems;
using thelab.mvc;

/// <summary>
/// Forwards the jump button's press and release to the controller.
/// </summary>
public class JUMPButton : View<TeldefenApp>, IPointerDownHandler, IPointerUpHandler  {

    /// <summary>
    /// Raises the pointer down event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnPointerDown(PointerEventData eventData) {
        app.controller.JUMPCLICKED();
    }

    public void OnPointerUp(PointerEventData eventData) {
        app.controller.JUMPCLICKEDUp();
    }
}
