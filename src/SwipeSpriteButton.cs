using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The sound button's icon: one sprite while sound is on, another while it is muted.
/// </summary>
public class SwipeSpriteButton : MonoBehaviour
{
    public Image icon;
    public Sprite onSprite, mutedSprite;

    public void Change(bool muted)
    {
        icon.sprite = muted ? mutedSprite : onSprite;
    }
}
