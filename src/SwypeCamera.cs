using System;
using UnityEngine;
using Lean;
using DG.Tweening;

/// <summary>
/// Pans the camera on x by swipe, with an inertia glide on release and scripted moves that block
/// swipes until they finish.
/// </summary>
public class SwypeCamera : MonoBehaviour {
    public float Xmultiplayer;
    public float XanimationMult;
    public float timeAnimation;
    public float minX;
    public float maxX;
    public float SwypeVelocityForQuest;
    private float blendDelta;
    public bool swyping;
    private bool swypeEnabled;

    public SwypeCamera() {
        this.swypeEnabled = true;
        return;
    }

    public void OnFingerDrag(LeanFinger finger) {
        if(this.swypeEnabled) {
            this.Swype(finger.SwipeDelta.x);
        }
        return;
    }

    public void OnFingerUp(LeanFinger finger) {
        if(this.swypeEnabled) {
            this.FingerUp();
        }
        return;
    }

    public void OnFingerDown(LeanFinger finger) {
        if(this.swypeEnabled) {
            this.FingerDown();
        }
        return;
    }

    protected virtual void OnEnable() {
        LeanTouch.OnFingerDrag += new Action<LeanFinger>(this.OnFingerDrag);
        LeanTouch.OnFingerUp += new Action<LeanFinger>(this.OnFingerUp);
        LeanTouch.OnFingerDown += new Action<LeanFinger>(this.OnFingerDown);
        return;
    }

    protected virtual void OnDisable() {
        LeanTouch.OnFingerDrag -= new Action<LeanFinger>(this.OnFingerDrag);
        LeanTouch.OnFingerUp -= new Action<LeanFinger>(this.OnFingerUp);
        LeanTouch.OnFingerDown -= new Action<LeanFinger>(this.OnFingerDown);
        return;
    }

    // Methods
    private void Swype(float deltaX) {
        Vector3 position = this.transform.position;
        // The swipe delta is scaled and clamped to minX and maxX; the last delta is kept for the
        // release glide.
        position.x = position.x + (deltaX*this.Xmultiplayer);
        if(position.x < this.minX) {
                position.x = this.minX;
        }
        if(position.x > this.maxX) {
                position.x = this.maxX;
        }
        this.transform.position = position;
        this.blendDelta = deltaX;
        return;
    }

    public void SwypeToX(float x) {
        // Swipes stay off until the tween completes; if it is killed first, swyping stays true and
        // swipes stay off.
        this.swypeEnabled = false;
        this.swyping = true;
        Vector3 target = this.transform.position;
        target.x = x;
        if(target.x < this.minX) {
                target.x = this.minX;
        }
        if(target.x > this.maxX) {
                target.x = this.maxX;
        }
        // Distance to the clamped target, so the move keeps its speed. E.g. 10 units at speed 5
        // take 2 s.
        float distance = Mathf.Abs(this.transform.position.x - target.x);
        float duration = distance / this.SwypeVelocityForQuest;
        this.transform.DOMoveX(target.x, duration, false).OnComplete(delegate ()  {
            this.swypeEnabled = true;
            this.swyping = false;
            return;
        });
        return;
    }

    public void SwypeToX(float x, float time) {
        this.swypeEnabled = false;
        this.swyping = true;
        Vector3 target = this.transform.position;
        target.x = x;
        if(target.x < this.minX) {
                target.x = this.minX;
        }
        if(target.x > this.maxX) {
                target.x = this.maxX;
        }
        this.transform.DOMoveX(target.x, time, false).OnComplete(delegate ()  {
            this.swypeEnabled = true;
            this.swyping = false;
            return;
        });
        return;
    }

    private void FingerUp() {
        // Glide distance is the last frame's delta times XanimationMult; a finger lifted without
        // moving leaves zero.
        float targetX = this.transform.position.x + (this.blendDelta*this.XanimationMult);
        float duration = this.timeAnimation;
        if(targetX < this.minX) {
            // Duration is scaled by the share of the glide left before the bound.
            duration = duration * ((this.minX - this.transform.position.x) / (targetX - this.transform.position.x));
            targetX = this.minX;
        }
        if(targetX > this.maxX) {
            duration = duration * ((this.maxX - this.transform.position.x) / (targetX - this.transform.position.x));
            targetX = this.maxX;
        }
        this.transform.DOMoveX(targetX, duration, false);
        return;
    }

    private void FingerDown() {
        // A new touch stops any glide or scripted move still running.
        this.transform.DOKill(false);
        this.blendDelta = 0f;
        return;
    }

}
