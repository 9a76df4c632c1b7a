/*
 * Puts the bird at a random spawn point on start. When clicked, it disables its button and plays a
 * jump-and-spin in place.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class BirdObject : ObjectFindObject {
    public Transform[] spawnPoints;
    public Transform _transform;
    private bool animating;

    private void Start() {
        int spawnIndex = UnityEngine.Random.Range(0, spawnPoints.Length);
        _transform.position = spawnPoints[spawnIndex].position;
    }

    public override void Init(bool used) {
    }

    public override void SetClicked() {
        AnimationJump();
        button.enabled = false;
    }

    /// <summary>
    /// The animating flag drops repeat calls until the sequence's OnComplete clears it, so jumps
    /// never stack.
    /// </summary>
    public void AnimationJump() {
        if(animating) {
            return;
        }
        animating = true;
        DG.Tweening.Sequence jumpSequence = DOTween.Sequence().Append(_transform.DOJump(_transform.position, 1.5f, 1, 0.8f, false)).Insert(0, _transform.DORotate(Vector3.forward * 360f, 0.7f, RotateMode.FastBeyond360)).SetEase(Ease.InSine);
        jumpSequence.OnComplete(delegate ()  {
            animating = false;
        });
    }

}
