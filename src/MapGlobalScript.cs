/*
 * Holds parallax factors and swipe speeds behind a lazy singleton; Instance creates a new
 * GameObject with this component when none is cached, and its fields then start at zero.
 */
using UnityEngine;

public class MapGlobalScript : MonoBehaviour {
	private static MapGlobalScript _instance;
	public static MapGlobalScript Instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject ();
				go.name = "Constants";
				_instance = go.AddComponent<MapGlobalScript> ();
			}
			return _instance;
		}
	}

	public float layer1M;
	public float layer2M;
	public float layer3M;
	public float layer4M;
	public float LevelsM;
	private bool swiping;
	public float SwipingSpeed;
	public float AnimatingSpeed;
	void Start () {
		
	}

	void Update () {
		
	}
}
