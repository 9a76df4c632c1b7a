using DG.Tweening;
using UnityEngine;

/// <summary>
/// First-run hint on the map: a hand points at the first level's button (LevelObj) until that
/// level is opened.
/// </summary>
public class MapTutorial : MonoBehaviour
{
    public static MapTutorial Instance;

    /// <summary>
    /// Set by LevelLine to the level-1 button's parent.
    /// </summary>
    [HideInInspector]
    public GameObject LevelObj;

    public GameObject hand;

    void Awake()
    {
        Instance = this;
    }

    public void FirstTutorial()
    {
        hand.SetActive(true);
        hand.transform.position = LevelObj.transform.position;
        hand.transform.DOKill();
        hand.transform.DOPunchScale(Vector3.one * 0.2f, 1f);
    }
}
