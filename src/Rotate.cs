/*
 * Spins the object about a fixed point around the z axis each frame, at rotateVelocity degrees per
 * second scaled by frame time, and holds still while the game is not in progress, is frozen or is
 * paused.
 */
using UnityEngine;
using thelab.mvc;
using DG.Tweening;

public class Rotate : Controller<TeldefenApp>
{
    public Vector3 centerOfRotating;
    [Range(-1, 1)]
    public int rotateDir = 1;
    public float rotateVelocity;
    public bool _freeze = false;
   
    void LateUpdate()
    {
        if (!app.model.GameInProgress)
            return;
        if (app.model.isFreeze)
            return;
        if (app.model.Pause)
            return;

            gameObject.transform.RotateAround(centerOfRotating, Vector3.forward * rotateDir, rotateVelocity * Time.deltaTime);
    }

    public void Stop()
    {
        _freeze = true;
    }

    public void Play()
    {
        _freeze = false;
    }
}
