/*
 * Moves either container to the end of its parent's children, which in Unity UI draws it above its
 * siblings, and can deactivate its own object.
 */
using UnityEngine;

public class SetAsLastSubling : MonoBehaviour
{

	public Transform container1;
	public Transform container2;

	public void SetAsLast1()
	{
		container1.SetAsLastSibling();
	}

	public void SetAsLast2()
	{
		container2.SetAsLastSibling();
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}

}
