/*
 * Shows per-type counts: Set writes "x " plus the quantity into every configured label whose type
 * matches, so 5 gives "x 5"; a type with no matching label changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmyStats : MonoBehaviour
{


	[System.Serializable]
	public class TextType
	{
		public Text text;
		public EnumTypeOfObject type;
	}

	public TextType[] texts;

	void Start()
	{

	}

	public void Set(EnumTypeOfObject type, int quantity)
	{
		foreach (var text in texts)
		{
			if (text.type == type)
			{
				text.text.text = "x " + quantity;
			}
		}

	}
}
