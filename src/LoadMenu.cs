/*
 * On start, loads either the Map or NewMain scene asynchronously according to isMap, and shows the
 * loading screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadMenu : MonoBehaviour {
	public GameObject loadingScreen;
	public Text loadingScreenText;
	public bool isMap;
	void Start () {
		GoToMenu ();
	}
	
	void Update () {
	
	}

	/// <summary>
	/// load map or main
	/// </summary>
	public void GoToMenu(){        
		string scene = null;
		if (isMap)
			scene = "Map"; 
		else
			scene = "NewMain";

		SceneManager.LoadSceneAsync(scene);
		loadingScreen.SetActive (true);
	}
}
