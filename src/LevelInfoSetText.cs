/*
 * Fills a UI Text with the per-level info from WinRateLogger, for as many levels as there are
 * resources under NewLevels.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelInfoSetText : MonoBehaviour {
    private int numberOfLevels;
    private Text text;

    void Start () {
        int numberOfLevels = Resources.LoadAll("NewLevels").Length;
        text = GetComponent<Text>();
        text.text = string.Empty;
        string[] array = WinRateLogger.GetLevelInfo(numberOfLevels);
        // Reads the array in pairs, entries i-1 and i for i = 2, 4, and so on. Each pair becomes a
        // new line "a | b", and two spaces are put before the existing text on every pass.
        for(int i = 2; i <= array.Length; i += 2) {
            text.text = "  " + text.text + "\n" + array[i-1] + " | " + array[i];
        }
    }
}
