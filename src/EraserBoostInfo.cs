/*
 * Runs the eraser boost. A click spends one boost, except on level 16, which needs none. It then
 * pauses the game, hides the boost button, starts a wobble on the erasable items and sets erasing,
 * so that Update calls Erase every frame. The first tap or click on an erasable collider shrinks
 * that object away in a tween sequence tagged "eraser" and sends "erase", and EndOfErase then
 * stops the wobble and unpauses. The sequences are not auto-killed, so a restart can rewind them;
 * a new level kills them.
 */
using UnityEngine;
using System.Collections;
using thelab.mvc;
using DG.Tweening;

public class EraserBoostInfo : Controller<TeldefenApp> {
    private bool erasing;
    public Animator Shop;
    private bool endOfErase;
    /// <summary>
    /// Shown when no eraser boosts are left, so that the player can see that a click opens the
    /// shop.
    /// </summary>
    public GameObject Plus;
    private bool isAnimating;

    public override void OnNotification(string p_event, Object p_target, params object[] p_data) {
        switch (p_event) {
            case "start_new_level": {
                // The last level's erase sequences are kept only for its restarts.
                DOTween.Kill("eraser");
                break;
            }
            case "start": {
                CheckQuantityBoost();
                break;
            }
            case "jump": {
                break;
            }
            case "restart": {
                // Rewinding returns erased objects to their scale before the sequence; the
                // controller's restart reactivates them.
                DOTween.Rewind("eraser", true);
                break;
            }
            default:
                break;
        }
    }

    public void CheckQuantityBoost() {
        if (Constants.Instance.eraserBoost <= 0) {
            Plus.SetActive(true);
        }
        else {
            Plus.SetActive(false);
        }
    }

    public void EraserClicked() {
        if (app.model.GameInProgress) {
            // On level 16 the eraser spends no boost and never opens the shop, and it also sends
            // "EraserBoostButtonClicked".
            if (app.model.currrentNumberOfLevel == 16) {
                Notify("EraserBoostButtonClicked");
                app.controller.Pause();
                app.controller.ui.EraserBoost.SetActive(false);

                erasing = true;
                StartCoroutine(AnimateEraser());
            }
            else {
                if (Constants.Instance.eraserBoost > 0) {
                    Constants.Instance.ChangeEraserBoost(-1);

                    app.controller.ui.UpdateBoostInfo();
                    app.controller.Pause();
                    app.controller.ui.EraserBoost.SetActive(false);

                    erasing = true;
                    StartCoroutine(AnimateEraser());
                }
                else {
                    // With no boosts left, the click opens the shop panel instead of erasing.
                    app.controller.ui.ShowPanel(Shop);
                }
            }
           
         }
    }
    

    /// <summary>
    /// Clears erasing at once, so that later frames cannot erase a second object. The button comes
    /// back and the game unpauses only after 0.2 seconds.
    /// </summary>
    IEnumerator EndOfErase() {
        StopAnimation();
        erasing = false;
        yield return new WaitForSeconds(0.2f);
        app.controller.ui.EraserBoost.SetActive(true);
        endOfErase = true;
        app.controller.UnPause();
    }

    /// <summary>
    /// Runs each frame while erasing, and touch input takes precedence over the mouse. The
    /// ball and the current circle cannot be erased. A laser beam maps to its parent and a laser
    /// end point to its grandparent, so the whole laser goes.
    /// </summary>
    public void Erase() {
        if (Input.touchCount > 0) {
            // A raycast with a zero direction returns the collider found at the touched point.
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position), Vector2.zero);
            if (hit.collider) {
                if (hit.collider.tag != "ball" && hit.collider.gameObject != app.model.currentCircle) {
                    GameObject toDelete = hit.collider.gameObject;
                    if(hit.collider.tag == "lasers") {
                        toDelete = hit.collider.transform.parent.gameObject;
                    }
                    else if (hit.collider.tag == "laserPoint") {
                        toDelete = hit.collider.transform.parent.parent.gameObject;
                    }


                    // Grows the object to 1.2 times its scale over 0.3 seconds, shrinks it to 0.3
                    // times its scale over 0.2 seconds, then deactivates it. Both targets come
                    // from the scale at this moment, so a scale of 1 goes to 1.2 and then to 0.3.
                    Sequence seq = DOTween.Sequence().SetId("eraser").SetAutoKill(false);
                    seq.Append(toDelete.transform.DOScale(toDelete.transform.localScale * 1.2f, 0.3f))
                        .Append(toDelete.transform.DOScale(toDelete.transform.localScale * 0.3f, 0.2f))
                        .AppendCallback(delegate { toDelete.SetActive(false); });

                    // Only these circle tags send 1, which the controller counts as a cleared
                    // circle. Every other object sends 0.
                    if (hit.collider.tag == "circles" || hit.collider.tag == "speedCircles" || hit.collider.tag == "superCircles" || hit.collider.tag == "freezeCircles" || hit.collider.tag == "magnetCircles") {
                        Notify("erase", 1, toDelete);
                    }
                    else {
                        Notify("erase", 0, toDelete);
                    }
                    
                    StartCoroutine(EndOfErase());
                }
            }
        }
        else if (Input.GetMouseButtonDown(0)) {
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
            if (hit.collider) {
                if (hit.collider.tag != "ball" && hit.collider.gameObject != app.model.currentCircle) {
                    GameObject toDelete = hit.collider.gameObject;
                    if (hit.collider.tag == "lasers") {
                        toDelete = hit.collider.transform.parent.gameObject;
                    }
                    else if (hit.collider.tag == "laserPoint") {
                        toDelete = hit.collider.transform.parent.parent.gameObject;
                    }
                    Sequence seq = DOTween.Sequence().SetId("eraser").SetAutoKill(false);
                    seq.Append(toDelete.transform.DOScale(toDelete.transform.localScale * 1.2f, 0.3f))
                        .Append(toDelete.transform.DOScale(toDelete.transform.localScale * 0.3f, 0.2f))
                        .AppendCallback(delegate { toDelete.SetActive(false); });

                    if (hit.collider.tag == "circles" || hit.collider.tag == "speedCircles" || hit.collider.tag == "superCircles" || hit.collider.tag == "freezeCircles" || hit.collider.tag == "magnetCircles") {
                        Notify("erase", 1, toDelete);
                    }
                    else {
                        Notify("erase", 0, toDelete);
                    }

                    StartCoroutine(EndOfErase());
                }
            }
        }
    }

    private void Update() {
        if (erasing) {
            Erase(); 
        }
    }

    /// <summary>
    /// Every 0.2 seconds, until StopAnimation clears isAnimating, each item except the ball and the
    /// current circle gets a punch rotation of plus and then minus 15 degrees. An item tagged
    /// "Laser" wobbles each of its children instead.
    /// </summary>
    IEnumerator AnimateEraser() {
        isAnimating = true;
        while (isAnimating) {
            foreach (GameObject go in app.model.currentLevelItems) {
                if (go.tag != "ball" && go != app.model.currentCircle) {

                    if (go.tag == "Laser") {
                        for (int i = 0; i < go.transform.childCount; i++) {
                            GameObject child = go.transform.GetChild(i).gameObject;
                            Sequence seq = DOTween.Sequence();
                            seq.Append(child.transform.DOPunchRotation(Vector3.forward*15, 0.1f, 5, 1))
                                .Append(child.transform.DOPunchRotation(Vector3.forward * -15, 0.1f, 5, 1));
                        }
                    }
                    else {
                        Sequence seq = DOTween.Sequence();
                        seq.Append(go.transform.DOPunchRotation(Vector3.forward * 15, 0.1f, 5, 1))
                                .Append(go.transform.DOPunchRotation(Vector3.forward * -15, 0.1f, 5, 1));
                    }
                 }
            }
            yield return new WaitForSeconds(0.2f);
        }
        
    }

    void StopAnimation() {
        isAnimating = false;
        
    }
}
