/*
 * Fills one map row of level circles from a level range, giving each a passed, current or locked
 * look from the progress in Constants, and wires open circles' buttons to start their level. Init
 * sets each circle up through LvlCircle.Init and may start MapTutorial on the first level.
 * loadLevel checks energy before recording the level and loading NewMain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;

public class LevelLine : MonoBehaviour {
	public GameObject BgMask;
	public GameObject LvlContainer;
	public GameObject skull;
	/// <summary>
	/// avaFBContainer and avaFB are indexed in parallel, so index n must exist in both.
	/// </summary>
	public GameObject[] avaFBContainer;
	public Image[] avaFB;
	// Use this for initialization
	public void Start () {
	}


	public void SetAvaFB(Sprite s, int n){
		avaFBContainer [n].SetActive (true);
		avaFB [n].sprite = s;
	}
	/// <summary>
	/// Fills lastLvlN - firstLvlN children: with first 1 and last 6, children 0 to 4 show levels 1
	/// to 5, and children from index 5 on are hidden below.
	/// </summary>
	public void Init(int firstLvlN, int lastLvlN, int numberOfLine, bool isBoss=false) {	
        if (Constants.Instance.numberOfStarsOnLevel == null)        
            Constants.Instance.Init();
        
		int numberOfChild = LvlContainer.transform.childCount;
		int i = firstLvlN;

		// The loop variable i is shared by every iteration, so each listener captures its own copy
		// (goToLvl).
		for (int currentChild = 0; i <= lastLvlN && currentChild < lastLvlN - firstLvlN; ++i, ++currentChild) {
			//Init lvlCircle
			GameObject child = LvlContainer.transform.GetChild(currentChild).gameObject;
			child.GetComponentInChildren<Text>().text = i.ToString();

			// Levels already passed use child 0 as the circle and hide child 1.
			if (Constants.Instance.lastPlayedLevel > i) {                
				GameObject passed = child.transform.GetChild (0).gameObject;
				child.transform.GetChild(1).gameObject.SetActive(false);
				var lvlCircle = passed.GetComponent<LvlCircle> ();
				lvlCircle.Init (i);
				lvlCircle.numberOfLine = numberOfLine;
				int goToLvl = i;
				var button = passed.GetComponent<Button>();
				button.onClick.AddListener (() => loadLevel (goToLvl, button));
			}
			else if (Constants.Instance.lastPlayedLevel == i || i == 1 ) {				

				// The current level, or level 1 when nothing is passed, uses child 2: shown at
				// once below level 5, otherwise only after the 0.8 s coroutine.
				if (i < 5) {
					child.transform.GetChild(2).gameObject.SetActive(true);
				}

				StartCoroutine(WaitAndSetAvaTrue(child.transform.GetChild(2).gameObject));
				child.transform.GetChild(0).gameObject.SetActive(false);               
                
                var obj = child.transform.GetChild(2).gameObject;
				int goToLvl = i;
				var button = obj.GetComponent<Button>();
				button.onClick.AddListener (() => loadLevel (goToLvl, button));
				var lvlCircle = obj.GetComponent<LvlCircle> ();
				lvlCircle.Init (i);
				lvlCircle.numberOfLine = numberOfLine;

                // The tutorial is given the circle's parent, the whole row child.
                if (Constants.Instance.lastPlayedLevel == 1)
                {
                    MapTutorial.Instance.LevelObj = obj.transform.parent.gameObject;
                    MapTutorial.Instance.FirstTutorial();
                }


			}else {
				// Locked levels hide the passed circle and get no click listener.
				child.transform.GetChild(0).gameObject.SetActive(false);
			}
		}

		for  ( int currentChild = lastLvlN-firstLvlN; currentChild < numberOfChild; ++currentChild )
		{
			var child = LvlContainer.transform.GetChild(currentChild).gameObject;	
			child.SetActive(false);
		}
	}


	IEnumerator WaitAndSetAvaTrue(GameObject g){
		yield return new WaitForSeconds (0.8f);
		g.SetActive (true);
	}
	public void loadLevel(int number, Button b)
    {
        // With no energy the level is not recorded and the button stays enabled.
        if (Constants.Instance.energy <= 0)
        {
            UIMapScript.Instance.ShowZeroEnergy();
        }
        else
        {
            // Disabling the clicked button stops a second click while the scene loads.
            if(b!=null)
                b.enabled = false;

            Constants.Instance.SetLevelAsLastEntered(number);
            Constants.Instance.currentLevel = number;
            LoadLevel();
        }
    }

    void LoadLevel()
    {
        UIMapScript.Instance.loadingScreen.SetActive(true);
        SceneManager.LoadSceneAsync("NewMain");
    }
}
