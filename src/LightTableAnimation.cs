/*
 * Flickers a lamp forever: lit for 3 to 10 s, dim for 0.5 to 1 s, briefly lit, briefly dim, then
 * repeats until the object is disabled or destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LightTableAnimation : MonoBehaviour {
	public Image Bulb;
	public GameObject lamp;
	public GameObject Mask;
	private float _alpha2;

	// Use this for initialization
	void Start () {
		StartCoroutine (AnimateFade ());
	}

	IEnumerator AnimateFade(){
		while (true) {
			lamp.SetActive (true);
			Mask.SetActive (true);
			SetColor (Bulb, 1);
			yield return new WaitForSeconds (Random.Range (3f, 10f));

			lamp.SetActive (false);
			Mask.SetActive (false);
			SetColor (Bulb, 0.5f);
			yield return new WaitForSeconds (Random.Range (0.5f, 1));

			lamp.SetActive (true);
			Mask.SetActive (true);
			SetColor (Bulb, 1);
			yield return new WaitForSeconds (Random.Range (0.4f, 0.9f));

			lamp.SetActive (false);
			Mask.SetActive (false);
			SetColor (Bulb, 0.5f);
			yield return new WaitForSeconds (Random.Range (0.2f, 0.5f));
		}
	}

	/// <summary>
	/// Image.color is a struct, so it is copied, changed and assigned back.
	/// </summary>
	void SetColor(Image im, float a){
		var t = im.color;
		t.a = a;
		im.color = t;
	}
}
