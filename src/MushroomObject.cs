/*
 * Hides non-targets at once. A clicked target pops up, shrinks to nothing and deactivates, and its
 * button is disabled.
 */
using UnityEngine;
using DG.Tweening;

public class MushRoomObject : ObjectFindObject
{
    public ParticleSystem particle;

    public override void Init(bool used)
    {
        if (!used)
        {
            gameObject.SetActive(false);
        }
    }

    public override void SetClicked()
    {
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
