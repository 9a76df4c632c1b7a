/*
 * Data asset, made from the Quests create menu, holding one quest's settings for the quest code to
 * read.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "QuestData", menuName = "Quests", order = 1)]
public class QuestObject : ScriptableObject
{

	public QuestManager.QuestType Type;
	public string Title;
	public string Decription;
	public int Quantity;
	public int Experience;
	public int numberOfButtons;
	public int SinceWhatLevelIsAvailable;
}
