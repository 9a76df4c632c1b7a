/*
 * Pans the camera horizontally within minX..maxX from LeanTouch drags and glides on after release;
 * other code can also pan it to a given x. During a scripted pan, touch input is ignored and
 * swyping stays true until the tween completes, which RecoveryManager polls. A finger down kills
 * any running glide.
 */
using System;
using UnityEngine;
using Lean;
using DG.Tweening;

public class SwypeCamera : MonoBehaviour {
    public float Xmultiplayer;
    public float XanimationMult;
    public float timeAnimation;
    public float minX;
    public float maxX;
    public float SwypeVelocityForQuest;
    /// <summary>
    /// Last drag delta in x. FingerUp scales it into the glide length, and FingerDown resets it to
    /// 0.
    /// </summary>
    private float blendDelta;
    public bool swyping;
    private bool swypeEnabled = true;

    public void OnFingerDrag(LeanFinger finger) {
        if(swypeEnabled) {
            Swype(finger.SwipeDelta.x);
        }
    }

    public void OnFingerUp(LeanFinger finger) {
        if(swypeEnabled) {
            FingerUp();
        }
    }

    public void OnFingerDown(LeanFinger finger) {
        if(swypeEnabled) {
            FingerDown();
        }
    }

    protected virtual void OnEnable() {
        LeanTouch.OnFingerDrag += OnFingerDrag;
        LeanTouch.OnFingerUp += OnFingerUp;
        LeanTouch.OnFingerDown += OnFingerDown;
    }

    protected virtual void OnDisable() {
        LeanTouch.OnFingerDrag -= OnFingerDrag;
        LeanTouch.OnFingerUp -= OnFingerUp;
        LeanTouch.OnFingerDown -= OnFingerDown;
    }

    /// <summary>
    /// Moves by deltaX * Xmultiplayer, clamped to the bounds. For example, delta 10 with multiplier
    /// -0.05 at x 1 gives 0.5.
    /// </summary>
    private void Swype(float deltaX) {
        Vector3 position = transform.position;
        position.x = position.x + (deltaX*Xmultiplayer);
        if(position.x < minX) {
                position.x = minX;
        }
        if(position.x > maxX) {
                position.x = maxX;
        }
        transform.position = position;
        blendDelta = deltaX;
    }

    public void SwypeToX(float x) {
        swypeEnabled = false;
        swyping = true;
        Vector3 target = transform.position;
        target.x = x;
        if(target.x < minX) {
                target.x = minX;
        }
        if(target.x > maxX) {
                target.x = maxX;
        }
        // Distance to the clamped target, so the move keeps its speed. E.g. 10 units at speed 5
        // take 2 s.
        float distance = Mathf.Abs(transform.position.x - target.x);
        float duration = distance / SwypeVelocityForQuest;
        transform.DOMoveX(target.x, duration, false).OnComplete(delegate ()  {
            swypeEnabled = true;
            swyping = false;
        });
    }

    /// <summary>
    /// Same as the other overload, but with a fixed duration whatever the distance.
    /// </summary>
    public void SwypeToX(float x, float time) {
        swypeEnabled = false;
        swyping = true;
        Vector3 target = transform.position;
        target.x = x;
        if(target.x < minX) {
                target.x = minX;
        }
        if(target.x > maxX) {
                target.x = maxX;
        }
        transform.DOMoveX(target.x, time, false).OnComplete(delegate ()  {
            swypeEnabled = true;
            swyping = false;
        });
    }

    /// <summary>
    /// Glides on by blendDelta * XanimationMult over timeAnimation. If that overshoots a bound, the
    /// target is clamped and the time cut in proportion. For example, x 2 with target 6 and maxX 4
    /// gives 4 in half of timeAnimation. A drag that ended with zero delta gives a zero-length
    /// glide.
    /// </summary>
    private void FingerUp() {
        float targetX = transform.position.x + (blendDelta*XanimationMult);
        float duration = timeAnimation;
        if(targetX < minX) {
            // Duration is scaled by the share of the glide left before the bound.
            duration = duration * ((minX - transform.position.x) / (targetX - transform.position.x));
            targetX = minX;
        }
        if(targetX > maxX) {
            duration = duration * ((maxX - transform.position.x) / (targetX - transform.position.x));
            targetX = maxX;
        }
        transform.DOMoveX(targetX, duration, false);
    }

    /// <summary>
    /// Touch input reaches this only while swypeEnabled is true, so it stops glides but never a
    /// scripted pan.
    /// </summary>
    private void FingerDown() {
        transform.DOKill(false);
        blendDelta = 0f;
    }

}
