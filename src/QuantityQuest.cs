/*
 * Relies entirely on QuestItem's behavior, adding no members or overrides.
 */
using UnityEngine;

public class QuantityQuest : QuestItem
{


	
}
