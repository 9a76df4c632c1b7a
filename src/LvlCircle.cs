/*
 * Sets up one map level circle from saved progress: records its transform in Constants when it is
 * the current or last entered level, and shows one to three star objects for other levels. Map
 * later reads those transforms to find where to scroll.
 */
using UnityEngine;

public class LvlCircle : MonoBehaviour {
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;

	public int numberOfLine;
    /// <summary>
    /// Constants is initialised on first use if its star table is null.
    /// </summary>
    public void Init(int lvlNumber)
    {

        if (Constants.Instance.numberOfStarsOnLevel == null)
            Constants.Instance.Init();

        // The current level shows no stars; its transform marks where the map's current position
        // is.
        if (Constants.Instance.lastPlayedLevel == lvlNumber)
        {
            Constants.Instance.MapCurrentLvlPos = transform;
        }
        else
        {
            if (Constants.Instance.lastEnteredLevel == lvlNumber)
            {
                Constants.Instance.MapLastLvlPos = transform;
            }
            int numberOfStars = Constants.Instance.GetStarsOnLevel(lvlNumber);
            // A star count of 0 or above 3 shows none; stars are only ever activated here, never
            // hidden.
            switch (numberOfStars)
            {
                case 1:
                    star1.SetActive(true);
                    break;
                case 2:
                    star1.SetActive(true);
                    star2.SetActive(true);
                    break;
                case 3:
                    star1.SetActive(true);
                    star2.SetActive(true);
                    star3.SetActive(true);
                    break;
                default:
                    break;

            }
        }
    }
}
