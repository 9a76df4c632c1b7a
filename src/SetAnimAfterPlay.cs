using System;
using UnityEngine;
using GAF.Core;
using GAFInternal.Core;

public class SetAnimAfterPlay : MonoBehaviour {
    public GameObject gToSet;
    public GAFBakedMovieClip clipToPlay;

    public SetAnimAfterPlay() {
        return;
    }

    // Methods
    public void SetAfterAnim() {
        // The target is shown before play so the clip is visible from its first frame; this object
        // then hides itself.
        this.gToSet.SetActive(true);
        this.clipToPlay.play();
        // The handler is added on every call, so repeated calls stack Stop handlers on the same
        // clip.
        this.clipToPlay.on_stop_play += new Action<IGAFMovieClip>(this.Stop);
        this.gameObject.SetActive(false);
        return;
    }

    private void SetStaticSpoody() {
        Texture2D texture = (Texture2D)Resources.Load("spoodyRope");
        Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, (float)texture.width, (float)texture.height), new Vector2());
        return;
    }

    /// <summary>
    /// Runs when the clip stops and hides the object shown by SetAfterAnim.
    /// </summary>
    private void Stop(IGAFMovieClip c) {
        this.gToSet.SetActive(false);
        return;
    }

}
