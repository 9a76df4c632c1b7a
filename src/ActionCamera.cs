/*
 * Moves and zooms an orthographic camera together with a background transform, using DOTween
 * sequences and a follow coroutine. Start records the camera's size and position and the
 * background's scale and position as the home state that ResetCamera snaps back to. StartZooming
 * follows a target every physics step while shrinking the view, and StopZooming ends that loop and
 * tweens back home. Sequences are tagged "cam" or "bg" so ResetCamera can rewind them.
 * GravityChange sets a flag that makes the next positioned zoom end with a background rotation.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class ActionCamera : MonoBehaviour
{
    private Camera _cam;
    private float startCameraSize;
    private Vector3 startCameraPos;
    private Transform _transform;

    public float velocityOfZoom;
    public float velocityOfTranslate;
    public float minZoom;
    public float minDistanceToTranslate;
    private bool _zooming;
    private bool flip;

    public Vector2 maxPos;
    public Vector2 minPos;

    public Transform bg;
    private Vector3 startScaleBg;
    private Vector3 startPosBg;
    public float velocityOfBgScale;
    public float velocityOfBgTranslate;
    private bool _isGravityUpsideDown;

    void Start()
    {
        _cam = GetComponent<Camera>();
        _transform = transform;
        startCameraSize = _cam.orthographicSize;
        startCameraPos = _transform.position;
        startScaleBg = bg.localScale;
        startPosBg = bg.position;
    }

    public void ZoomCamera(float size, float time, bool resetAfter = false)
    {
        var sequence = DOTween.Sequence()
            .Append(_cam.DOOrthoSize(size, time));
        if (resetAfter)
            sequence.OnComplete(() => { ResetCamera(); });
        sequence.id = "cam";
    }

    public void ZoomBg(Vector3 scale, float time)
    {
        var sequence = DOTween.Sequence()
            .Append(bg.DOScale(scale, time));
        sequence.id = "bg";
    }

    public void ZoomCamera(float size, float time, Vector3 pos, bool resetAfter = false)
    {
        // Keeps the camera's starting depth, so the move changes only x and y.
        pos.z = startCameraPos.z;
        var sequence = DOTween.Sequence()
            .Append(_cam.DOOrthoSize(size, time))
            .Insert(0, transform.DOMove(pos, time, false));
        if (resetAfter)
            sequence.OnComplete(() => { ResetCamera(); });
        // This completion callback runs Flip only when GravityChange was called before this zoom,
        // after the reset when one is asked for.
        if (flip)
            sequence.OnComplete(() => { if (resetAfter) ResetCamera(); Flip(); });
        sequence.id = "cam";
    }

    public void ZoomBg(Vector3 scale, float time, Vector3 pos)
    {
        var sequence = DOTween.Sequence()
            .Append(bg.DOScale(scale, time))
            .Insert(0, bg.DOMove(pos, time, false));

        sequence.id = "bg";
    }

    public void StartZooming(Transform target)
    {
        _zooming = true;
        StartCoroutine(Zooming(target));
    }

    /// <summary>
    /// Each pass moves toward the target at velocityOfTranslate units per second, and holds an axis
    /// still once it is within minDistanceToTranslate; for example, speed 2 with a fixed step of
    /// 0.02 moves 0.04 units per pass. The background moves by the same step scaled by
    /// velocityOfBgTranslate over velocityOfTranslate. View size and background scale shrink until
    /// the size reaches minZoom, and the last step can overshoot it by up to one step.
    /// </summary>
    private IEnumerator Zooming(Transform target)
    {
        while (_zooming)
        {
            var pos = target.position;
            pos.z = startCameraPos.z;
            var direction = pos - _transform.position;
            direction.Normalize();

            var step = direction*velocityOfTranslate*Time.fixedDeltaTime;
            if (minDistanceToTranslate > Mathf.Abs(_transform.position.x - pos.x))
                step.x = 0;
            if (minDistanceToTranslate > Mathf.Abs(_transform.position.y - pos.y))
                step.y = 0;
            _transform.position += step;
            bg.Translate(step/velocityOfTranslate*velocityOfBgTranslate);
            if (_cam.orthographicSize > minZoom)
            {
                _cam.orthographicSize -= velocityOfZoom*Time.fixedDeltaTime;
                var bgScale = bg.localScale;
                bgScale -= velocityOfBgScale*Time.fixedDeltaTime*Vector3.one;
                bg.localScale = bgScale;
            }
            // Waiting for the fixed update gives one pass per physics step, matching the
            // fixedDeltaTime used above.
            yield return new WaitForFixedUpdate();
        }
    }

    public void StopZooming()
    {
        _zooming = false;
        ResetCameraWithAnim();
    }

    void ResetCameraWithAnim()
    {
        ZoomCamera(startCameraSize, .5f, startCameraPos, true);
        ZoomBg(startScaleBg, .5f, startPosBg);
    }

    /// <summary>
    /// Rewinding the tagged sequences stops them from moving anything further. The fields are then
    /// set directly, so the final state is exactly the recorded start.
    /// </summary>
    public void ResetCamera()
    {
        DOTween.Rewind("cam");
        DOTween.Rewind("bg");
        
        _cam.orthographicSize = startCameraSize;
        _cam.transform.position = startCameraPos;
        bg.position = startPosBg;
        bg.localScale = startScaleBg;
    }

    public void Shake()
    {
        // The shake tween has no id, so ResetCamera does not rewind it. Its completion snaps
        // everything home, which also ends any "cam" or "bg" tween still running.
        _cam.DOShakePosition(.3f, 0.05f, 5, 90).OnComplete(()=> { ResetCamera(); });
    }

    public void StopRotating()
    {
        flip = false;
    }

    public void GravityChange(bool isGravityUpsideDown)
    {
        flip = true;
        _isGravityUpsideDown = isGravityUpsideDown;
    }

    /// <summary>
    /// Over the first half second the background grows to 1.5, then shrinks back to scale one, not
    /// to the recorded start scale. Meanwhile it rotates for one second to 180 degrees when gravity
    /// is upside down, or to 0 otherwise. Completion clears flip so later zooms do not flip again.
    /// </summary>
    private void Flip()
    {
        var sequence = DOTween.Sequence();
        sequence.Append(bg.DOScale(Vector3.one*1.5f, .5f))
            .Insert(0f, bg.DORotate(Vector3.forward*(_isGravityUpsideDown ? 180 : 0), 1f))
            .Insert(.5f, bg.DOScale(Vector3.one, .5f));
        sequence.OnComplete(() => { StopRotating(); });
    }
}
