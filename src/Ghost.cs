/*
 * When the ball hits it, fades its sprite to transparent over the model's GhostFade time and then
 * sends "ghost". The colour captured in Start is restored whenever the object is enabled again.
 */
using UnityEngine;
using thelab.mvc;
using DG.Tweening;

public class Ghost : View<TeldefenApp> {

    private SpriteRenderer sprite;
    private Color startColor;
    private bool init;

    void Start () {
        init = true;
        sprite = GetComponent<SpriteRenderer>();
        startColor = sprite.color;
	}
	
	void OnCollisionEnter2D(Collision2D other) {
        switch (other.gameObject.tag) {
            case "ball": {
                Fade();
                break;
            }
		}
	}

    void OnEnable() {
        // OnEnable runs before Start, so the first enable skips the restore, before the sprite and
        // its colour are known.
        if (init) {
            sprite.color = startColor;
        }
    }

    void Fade() {
        DOTween.Sequence().Append(sprite.DOFade(0, app.model.GhostFade)).AppendCallback(delegate { Notify("ghost"); }).SetId("ghost");
    }

}
