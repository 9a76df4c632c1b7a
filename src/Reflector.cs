/*
 * When the ball hits, the reflector pulses from its 0.2 base scale up to 0.3 in 0.1 s, then back
 * down over 0.3 s.
 */
using DG.Tweening;
using UnityEngine;

public class Reflector : MonoBehaviour
{
	private Vector3 _scale;
	
    // Use this for initialization
    void Start ()
	{
		_scale = Vector3.one * 0.2f;
	}
	
	
    void OnCollisionEnter2D(Collision2D other)
	{
		switch (other.gameObject.tag)
		{
			case "ball":
				DOTween.Sequence().
					Append(transform.DOScale(1.5f*_scale, 0.1f)).
					Append(transform.DOScale(1f*_scale, 0.3f));
				
		
				break;

		}	
	}
}
