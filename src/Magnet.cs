using UnityEngine;
using thelab.mvc;

public class Magnet : View<TeldefenApp>
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	/// <summary>
	/// Only a collision with an object tagged "ball" raises "magnet", and it passes this object
	/// along.
	/// </summary>
	void OnCollisionEnter2D(Collision2D other)
	{
		switch (other.gameObject.tag)
		{
			case "ball":
				Notify("magnet", gameObject);
				break;

		}
	}
	
}
