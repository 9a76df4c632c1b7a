/*
 * SetAfterAnim shows gToSet and plays the baked GAF clip, then deactivates its own object. The
 * clip's stop event hides gToSet again.
 */
using System;
using UnityEngine;
using GAF.Core;
using GAFInternal.Core;

public class SetAnimAfterPlay : MonoBehaviour {
    public GameObject gToSet;
    public GAFBakedMovieClip clipToPlay;

    public void SetAfterAnim() {
        gToSet.SetActive(true);
        clipToPlay.play();
        clipToPlay.on_stop_play += Stop;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Loads the spoodyRope texture from Resources and builds a sprite covering the whole texture,
    /// with its pivot at the bottom-left corner.
    /// </summary>
    private void SetStaticSpoody() {
        Texture2D texture = (Texture2D)Resources.Load("spoodyRope");
        Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2());
    }

    private void Stop(IGAFMovieClip c) {
        gToSet.SetActive(false);
    }

}
