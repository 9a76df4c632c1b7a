/*
 * A target placed at random inside a range that keeps shaking until it is clicked, then grows,
 * shrinks away and deactivates. Non-targets hide their container.
 */
using UnityEngine;
using DG.Tweening;

public class FlyingObject : ObjectFindObject
{
    public ParticleSystem particle;
    private bool _used;

    public Transform container;
    public Vector2 minPosForRandom;
    public Vector2 maxPosForRandom;
    public override void Init(bool used)
    {
        _used = used;
        if (_used)
        {
            SetRandomPlace();
            SimulateFlying();
        }
        else
        {
            container.gameObject.SetActive(false);
        }
    }

    private void SetRandomPlace()
    {
        // X and y are random within the min and max vectors; z copies the container's world z into
        // its local position.
        container.localPosition = new Vector3(Random.Range(minPosForRandom.x, maxPosForRandom.x), Random.Range(minPosForRandom.y, maxPosForRandom.y), container.position.z);
    }

    private void SimulateFlying()
    {
        if (_used)
        {
            var s = DOTween.Sequence();
            // Restarts itself on completion for as long as _used stays true.
            s.Append(transform.DOShakePosition(1, 0.5f, 2, 90, false, true)).OnComplete(()=> {
                SimulateFlying();
            });
        }
    }

    public override void SetClicked()
    {
        // Clearing _used and killing the transform's tweens ends the shake loop before the vanish
        // animation.
        _used = false;
        DOTween.Kill(gameObject.transform);
        var s = DOTween.Sequence();
        s.Append(transform.DOScale(1.2f, 0.25f)).Append(transform.DOScale(0f, 0.7f)).OnComplete(()=> {
            SetDead();
        });
        particle.Play();
        button.enabled = false;
    }

    private void SetDead()
    {
        gameObject.SetActive(false);
    }
}
