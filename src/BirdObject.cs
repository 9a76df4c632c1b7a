using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// A bird placed at a random spawn point that does one salto when clicked and then stops taking
/// clicks.
/// </summary>
public class BirdObject : ObjectFindObject {
    public Transform[] spawnPoints;
    public Transform _transform;
    private bool animating;

    public BirdObject() {
        return;
    }

    private void Start() {
        int spawnIndex = UnityEngine.Random.Range(0, this.spawnPoints.Length);
        this._transform.position = this.spawnPoints[spawnIndex].position;
        return;
    }

    public override void Init(bool used) {
        return;
    }

    public override void SetClicked() {
        this.AnimationJump();
        this.button.enabled = false;
        return;
    }

    public void AnimationJump() {
        // Guards overlapping clicks until the jump sequence completes.
        if(this.animating) {
            return;
        }
        this.animating = true;
        DG.Tweening.Sequence jumpSequence = DOTween.Sequence().Append(this._transform.DOJump(this._transform.position, 1.5f, 1, 0.8f, false)).Insert(0, this._transform.DORotate(Vector3.forward * 360f, 0.7f, RotateMode.FastBeyond360)).SetEase(Ease.InSine);
        jumpSequence.OnComplete(delegate ()  {
            this.animating = false;
        });
        return;
    }

}
