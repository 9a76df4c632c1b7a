/*
 * Represents one day slot of the daily bonus panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardItem : MonoBehaviour {

    public enum Condition { used, unused, current }
    public Image rect, angle;
    public GameObject number, check;
    public ParticleSystem particle;

	/// <summary>
	/// Always applies both colors. Only the used state also swaps the day number for the check
	/// mark, so current and unused change color alone.
	/// </summary>
	public void SetActive(Condition c, Color angleColor, Color rectColor)
    {
        rect.color = rectColor;
        angle.color = angleColor;
        switch (c)
        {
            case Condition.used:
                {
                    number.SetActive(false);
                    check.SetActive(true);
                    break;
                }
        }
    }
}
