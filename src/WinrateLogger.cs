/*
 * Keeps per-level play and win totals in PlayerPrefs under "level"+n and "levelwin"+n.
 * SetLevelInfo adds to the stored totals, and GetLevelInfo turns them into one text line per
 * level.
 */
using UnityEngine;

public class WinRateLogger {
	public static string[] GetLevelInfo(int numberOfLevels)
	{
		// The array is sized n+1 so level i sits at index i; index 0 stays null.
		string[] levelInfo = new string[numberOfLevels+1];
		for (int i = 1; i <= numberOfLevels; i++)
		{
			levelInfo[i] = "Level: " + i + "Total played: " + PlayerPrefs.GetInt("level" + i) + " win: " + PlayerPrefs.GetInt("levelwin" + i);
		} 

		return levelInfo;
	}

	public static void SetLevelInfo(int number, int tries, int wins)
	{
		int newTries = PlayerPrefs.GetInt("level" + number);
		newTries = newTries + tries;
		PlayerPrefs.SetInt("level"+number,newTries);

		int newWin = PlayerPrefs.GetInt("levelwin" + number);
		newWin = newWin + wins;
		PlayerPrefs.SetInt("levelwin" + number, newWin);
	}
}
