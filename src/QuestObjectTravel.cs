/*
 * Data asset for one travel quest. TravelQuestItem turns TimeInHoursToTravel into seconds, shows
 * image as the helper icon and awards Experience on close, while QuestManager.Init draws
 * NumberOfWarriorsToLeave extra buttons for it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "QuestDataTravel", menuName = "QuestTravel")]
public class QuestObjectTravel : ScriptableObject
{

	//TravelQuestObject
	public QuestManager.QuestType Type;
	public string Title;
	public string Decription;
	//TravelQuestLogic
	public float TimeInHoursToTravel;
	public int NumberOfWarriorsToLeave;
	//TravelQuestManageHelper
	public int Experience;
	public Sprite image;
}
