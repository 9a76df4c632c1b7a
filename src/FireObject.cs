/*
 * A target whose particles are stopped until it is clicked; non-targets keep them playing.
 */
using UnityEngine;
using DG.Tweening;

public class FireObject : ObjectFindObject
{
    public ParticleSystem particle;

    public override void Init(bool used)
    {
        if (used)
        {
            particle.Stop();
        }
        else
        {
            particle.Play();
        }
    }

    public override void SetClicked()
    {
        // The button is disabled after the punch, so each fire counts once.
        transform.DOPunchScale(Vector3.one * 0.1f, 0.3f, 10);
        particle.Play();
        button.enabled = false;
    }
}
