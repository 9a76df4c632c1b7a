/*
 * When the ball hits it, plays an expanding and fading colour burst and sends "freeze", which the
 * controller turns into a toggle of the model's freeze flag.
 */
using UnityEngine;
using thelab.mvc;
using DG.Tweening;

public class FreezeCircle : View<TeldefenApp> {
    public SpriteRenderer animatingSprite;
    public Color freeze;
    public Color unfreeze;
    public ParticleSystem pSys;

    void OnCollisionEnter2D(Collision2D other) {
        switch (other.gameObject.tag) {
            case "ball": {
                // The flag is read before "freeze" is sent, because that notification flips it.
                // Stop followed by Play restarts the particles.
                if (app.model.isFreeze == false) {
                    pSys.Stop();
                    pSys.Play();
                    Animate(freeze);
                }
				        else {					
                    Animate(unfreeze);
                }
                Notify("freeze");
                break;
            }
        }
    }

    void Animate(Color color) {
        animatingSprite.color = color;
        animatingSprite.gameObject.transform.localScale = Vector3.one;
        // Grows from scale 1 to 60 over 0.3 seconds, then fades to transparent over 0.1 seconds.
        DOTween.Sequence().Append(animatingSprite.gameObject.transform.DOScale(Vector3.one * 60, 0.3f)).Append(animatingSprite.DOFade(0, 0.1f));
    }
}
