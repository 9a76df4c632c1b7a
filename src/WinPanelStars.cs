/*
 * Relays init and animation calls to one StarAppearence and can deactivate its own object.
 */
using UnityEngine;

public class WinPanelStars : MonoBehaviour
{
	public StarAppearence Star;
	
	void Start () {
		

	}

	public void AnimateStars()
	{
		Star.Anim();
	}

	public void InitStars()
	{
		Star.Init();
	}


	public void Disable()
	{
		gameObject.SetActive(false);
	}

}
