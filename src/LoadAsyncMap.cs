/*
 * Drives a sideways-scrolling parallax level map in a Unity UI. LeanTouch drags feed Swype, which
 * moves helperRect and five cameras by the swipe times each layer's factor (layer1M to layer4M,
 * LevelsM). On release, FingerUp carries the motion on with DOTween tweens, clamped at both ends
 * of the map. The map is split into sections whose widths are in `width`, and only the current
 * section and one neighbour are live, each as four layer clones loaded from Resources by
 * InstantLayers. checkMap, run after each drag step and every 0.1 s during tweens, loads the
 * neighbour being approached and swaps it in once the view crosses into it. Init must run once
 * first, building the level lines and placing the view on the player's level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class LoadAsyncMap : MonoBehaviour {
	/// <summary>
	/// Width of each map section in helperRect units, indexed by section number; Init sums it to
	/// find the section under the view, and the last index is loaded as "Map/Rambo".
	/// </summary>
	public float[] width;
	public GameObject mapContainer;
	/// <summary>
	/// Its anchoredPosition.x is the scroll position that every section and compass check reads; it
	/// stays at or below 0, moving by swipe times layer4M.
	/// </summary>
	public RectTransform helperRect;
	private RectTransform _currentMapObj;
	private RectTransform _lastMapObj;
	/// <summary>
	/// Layers of the loaded neighbour section, or null when none is loaded; every Destroy of them
	/// also nulls all four, so a null check on lastLayer1 stands for the set.
	/// </summary>
	private RectTransform lastLayer1;
	private RectTransform lastLayer2;
	private RectTransform lastLayer3;
	private RectTransform lastLayer4;
	/// <summary>
	/// Layers of the section the view is in; checkMap swaps them with the lastLayer set when the
	/// view crosses into the neighbour.
	/// </summary>
	private RectTransform currentLayer1;
	private RectTransform currentLayer2;
	private RectTransform currentLayer3;
	private RectTransform currentLayer4;
	/// <summary>
	/// Index into width of the section under the view; _lastMap is the neighbour's index, one above
	/// or below it.
	/// </summary>
	public int _currentMap;
	public int _lastMap;
	/// <summary>
	/// Mark which neighbour side has already been requested, so checkMap starts one load per
	/// crossing of the section's midpoint; both are cleared when sections swap.
	/// </summary>
	private bool wasInstPrev = false;
	private bool wasInstNext = false;
	public int numberOfMaps;
	/// <summary>
	/// Last raw drag delta, which FingerUp uses as the fling amount.
	/// </summary>
	private float blendDelta;
	/// <summary>
	/// Left edge of the current section as a non-positive helperRect x, equal to minus the widths
	/// of all earlier sections; with widths 2000 and 3000 and current section 2 it is -5000.
	/// </summary>
	public float _currentPosOfMap;

	private static LoadAsyncMap _instance;
	public static LoadAsyncMap Instance {
		get {
			// Found once in the scene and cached; stays null if no LoadAsyncMap exists.
			if (_instance == null) {
				_instance = FindObjectOfType<LoadAsyncMap>();
			}
			return _instance;
		}
	}

	public RectTransform Levels;
	public Transform lastTochka;
	public GameObject levelContainer;
	public GameObject levelLinePrefab;
	public GameObject levelLinePrefab2;
	public GameObject levelLinePrefab3;
	public RectTransform loadingMask;
	public RectTransform layer1;
	public RectTransform layer2;
	public RectTransform layer3;
	public RectTransform layer4;

	[Header("CamerasMode")]
	public Transform camera1;
	[Header("CamerasMode")]
	public Transform camera2;
	[Header("CamerasMode")]
	public Transform camera3;
	[Header("CamerasMode")]
	public Transform camera4;
	[Header("CamerasMode")]
	public Transform cameraLevel;
	public Transform layer1Container;
	public Transform layer2Container;
	public Transform layer3Container;
	public Transform layer4Container;
	public float cameraMultiplier;

	[Header("BlockButtons")]
	public Image BlockButtons;
	public float MaxSwipDeltaToDisableButtons;

	[Header("Parameters")]
	public float layer1M;
	[Header("Parameters")]
	public float layer2M;
	[Header("Parameters")]
	public float layer3M;
	[Header("Parameters")]
	public float layer4M;
	[Header("Parameters")]
	public float LevelsM;
	private bool swiping;
	public float SwipingSpeed;
	public float AnimatingSpeed;

	public float loadingDistance;
	public float minDeltaToAnimate;
	public Kompas kompas;

	private float posOfAva;

	[Header("FaceBook")]
	public Image[] imagesAvas;
	public RectTransform[] Avas;
	private FacebookManager fb;
	private int _curIndexOfAva;
	void Start() {
		fb = FindObjectOfType<FacebookManager>();

		// On the first run at level 1 with no stored flag, only the flag is saved and Init is not
		// called here.
		if (Constants.Instance.maxLevel == 1 && !PlayerPrefs.HasKey ("PP_MOVIESHOWN")) {
			PlayerPrefs.SetInt ("PP_MOVIESHOWN", 1);
		} else {
			Init ();
		}
	}

	/// <summary>
	/// Each call uses one avatar slot; once imagesAvas is exhausted further pictures are ignored.
	/// Two levels share a line, levels 1 and 2 on line 0, so level 7 or 8 lands on line 3, which
	/// is odd and gets offset 1.
	/// </summary>
	public void SetAva(Texture2D pic, int maxlvl){
		if (imagesAvas.Length > _curIndexOfAva) {
			// The sprite covers the whole texture with its pivot at the (0,0) corner.
			Sprite sp = Sprite.Create (pic, new Rect (0f, 0f, pic.width, pic.height), new Vector2());
			_curIndexOfAva++;
			int n = (maxlvl - 1) / 2;
			int offset = 0;
			if(n % 2 == 1){
				offset = 1;
			}
			levelLines [n].SetAvaFB (sp, offset);
		}
	}
	private bool _init;
	List<LevelLine> levelLines;

	private bool _isInstantedLayers;
	/// <summary>
	/// Loads prefab path s, clones its four children into the four layer containers at x = pos, and
	/// stores them as the current or the last set. _isInstantedLayers is false while the load is
	/// pending, which the loading screen waits on.
	/// </summary>
	IEnumerator InstantLayers(string s, float pos, bool isPrev, bool current = false) {
		_isInstantedLayers = false;
		ResourceRequest request = Resources.LoadAsync (s);
		yield return request;

		_isInstantedLayers = true;

		GameObject map = request.asset as GameObject;

		// Child order is reversed: child 3 goes to layer1 and child 0 to layer4.
		GameObject glayer1 = map.transform.GetChild (3).gameObject;
		GameObject glayer2 = map.transform.GetChild (2).gameObject;
		GameObject glayer3 = map.transform.GetChild (1).gameObject;
		GameObject glayer4 = map.transform.GetChild (0).gameObject;

		RectTransform rlayer1 = Instantiate (glayer1, layer1Container).GetComponent<RectTransform>();
		RectTransform rlayer2 = Instantiate (glayer2, layer2Container).GetComponent<RectTransform>();
		RectTransform rlayer3 = Instantiate (glayer3, layer3Container).GetComponent<RectTransform>();
		RectTransform rlayer4 = Instantiate (glayer4, layer4Container).GetComponent<RectTransform>();

        // A previous section's clones go to the front of each container's sibling order.
        if (isPrev) {
            rlayer1.transform.SetAsFirstSibling();
            rlayer2.transform.SetAsFirstSibling();
            rlayer3.transform.SetAsFirstSibling();
            rlayer4.transform.SetAsFirstSibling();
        }
			rlayer1.transform.localScale = Vector3.one;
			rlayer2.transform.localScale = Vector3.one;
			rlayer3.transform.localScale = Vector3.one;
			rlayer4.transform.localScale = Vector3.one;

			// All four layers share one anchored position; the parallax comes from the cameras
			// moving at different rates.
			Vector2 p = rlayer1.anchoredPosition;
			p.x = pos;
			p.y = 0;
			rlayer1.anchoredPosition = p;
			rlayer2.anchoredPosition = p;
			rlayer3.anchoredPosition = p;
			rlayer4.anchoredPosition = p;
			if (current) {
				currentLayer1 = rlayer1;
				currentLayer2 = rlayer2;
				currentLayer3 = rlayer3;
				currentLayer4 = rlayer4;
			} else {
				lastLayer1 = rlayer1;
				lastLayer2 = rlayer2;
				lastLayer3 = rlayer3;
				lastLayer4 = rlayer4;
			}
	}

	/// <summary>
	/// Runs its body only once because of the _init guard.
	/// </summary>
	private void Init(){
		if (!_init) {
			levelLines = new List<LevelLine>();
			_init = true;
			_currentMap = 0;

			// Swype and checkMap compare against this count, not against width.Length.
			numberOfMaps = 8;
			int totalLvl = Constants.Instance.totalNumberOfLevels;

			// Rounds up the number of lines by the circle count in the first prefab's child 1; 25
			// levels at 2 per line gives 12 plus 1, so 13 lines.
			int numberOflines = totalLvl / levelLinePrefab.transform.GetChild (1).childCount;
			if(totalLvl % levelLinePrefab.transform.GetChild (1).childCount > 0){
				numberOflines++;
			}

			int i = 1;
			for (int k = 0; k < numberOflines; k++) {
				// The int overload returns 0, 1 or 2; 0 keeps the first prefab.
				int which = Random.Range (0, 3);
				GameObject prefab = levelLinePrefab;
				switch (which) {
				case 1:
					{
						prefab = levelLinePrefab2;
                        break;
					}
				case 2:
					{
						prefab = levelLinePrefab3;
                        break;
					}
				}
				GameObject go = Instantiate (prefab, levelContainer.transform);
				LevelLine lvlLine = go.GetComponent<LevelLine> ();
				levelLines.Add (lvlLine);
				go.transform.localScale = Vector3.one;
					int off = 2;
				if ( k == (numberOflines-1) && totalLvl % 2 > 0) {
					off = 1;
                }
					lvlLine.Init (k * 2 + 1, k * 2 + off + 1, k + 1,false);
			}
			// Keeps lastTochka after all the new lines.
			lastTochka.SetAsLastSibling ();
			Transform lastlvl = Constants.Instance.MapLastLvlPos;
			Transform currentlvl = Constants.Instance.MapCurrentLvlPos;

			if (lastlvl != null || currentlvl != null) {
				float s = 0f;
				posOfAva = -2048 * (currentlvl.GetComponent<LvlCircle>().numberOfLine - 1)
					- (currentlvl.parent.GetComponent<RectTransform>().anchoredPosition.x ) / 2;
				// The start point s is the last played level if known, otherwise the current one.
				if (lastlvl == null) {
					s = posOfAva;
				} else {
					s = -2048 * (lastlvl.GetComponent<LvlCircle>().numberOfLine - 1) 
						- (lastlvl.parent.GetComponent<RectTransform>().anchoredPosition.x) / 2;
                }
				// Dividing by LevelsM turns the offset into swipe units, so that it scales into
				// helperRect and each camera the same way Swype does.
				s = s / LevelsM;
				posOfAva = posOfAva / LevelsM;
					Vector3 g = helperRect.anchoredPosition;
				g.x += s * layer4M;
				helperRect.anchoredPosition = g;
				camera1.Translate (Vector3.right * s * layer1M * cameraMultiplier);
				camera2.Translate (Vector3.right * s * layer2M * cameraMultiplier);
				camera3.Translate (Vector3.right * s * layer3M * cameraMultiplier);
				camera4.Translate (Vector3.right * s * layer4M * cameraMultiplier);
				cameraLevel.transform.Translate (Vector3.right * s * LevelsM * cameraMultiplier);
			}
				
			float w = 0f;
			_currentMap = -1;
			// Sums widths until the total passes -x. With widths 2000, 3000 and x = -2500, the
			// loop ends at section 1 with w = 5000, which the next line cuts to 2000, the
			// left-edge offset.
			while (helperRect.anchoredPosition.x <= -w) {
				_currentMap++;
				w += width [_currentMap];
			}
			w -= width [_currentMap];
			// With a section before this one, the next side is marked requested, and checkMap's
			// prev-side branch stays open.
			if (_currentMap > 0) {
				wasInstNext = true;
			}
			wasInstPrev = false;

			if (lastLayer1 != null) {
				Destroy (lastLayer1.gameObject);
				Destroy (lastLayer2.gameObject);
				Destroy (lastLayer3.gameObject);
				Destroy (lastLayer4.gameObject);
				lastLayer1 = null;
				lastLayer2 = null;
				lastLayer3 = null;
				lastLayer4 = null;
			}
			_lastMap = 0;

			_currentPosOfMap += w * -1f;
			// Stays up until one of the loads started below completes, since all of them share the
			// _isInstantedLayers flag.
			StartCoroutine(ShowAndHideLoadingScreenAtStartMap());
				// In the final section only Rambo is loaded. Elsewhere, the previous section is
				// also loaded when the view is in the first half of the current one (x above its
				// midpoint), and the next one otherwise.
				if (_currentMap == width.Length - 1) {
					StartCoroutine (InstantLayers ("Map/Rambo", _currentPosOfMap * -1f, true, true));
				} else {
					StartCoroutine (InstantLayers ("Map/Map" + _currentMap, _currentPosOfMap * -1f, true, true));
					if (helperRect.anchoredPosition.x > _currentPosOfMap - width [_currentMap] / 2 && _currentMap > 0) {
						_lastMap = _currentMap - 1;
						StartCoroutine (InstantLayers ("Map/Map" + (_currentMap - 1), _currentPosOfMap * -1f + width [_currentMap], false));
					} else if (helperRect.anchoredPosition.x < _currentPosOfMap + width [_currentMap] / 2) {
						_lastMap = _currentMap + 1;
						// The final section, next to this one, has its own name.
						StartCoroutine (InstantLayers (_currentMap + 1 == width.Length - 1 ? "Map/Rambo" : "Map/Map" + (_currentMap + 1), _currentPosOfMap * -1f + width [_currentMap], false));
					} 
				}
			// With both positions known, the view is tweened for 3 s from the last played level
			// toward the avatar. delta is forced negative, so the tween always scrolls onward, and
			// the polling is restarted so sections load along the way.
			if (lastlvl != null && currentlvl != null) {
				Constants.Instance.SetLevelAsLastEntered(Constants.Instance.lastPlayedLevel);
				float trPos = -2048 * (lastlvl.GetComponent<LvlCircle>().numberOfLine - 1) 
					- (lastlvl.parent.GetComponent<RectTransform>().anchoredPosition.x ) / 2;
				
				float ypo = posOfAva * LevelsM;
				float delta = -Mathf.Abs(trPos - ypo) / LevelsM;
				float dTime = 3f;
				helperRect.DOAnchorPosX (helperRect.anchoredPosition.x + delta * layer4M, dTime, false);
				camera1.DOMoveX (camera1.position.x + delta * layer1M * cameraMultiplier, dTime);
				camera2.DOMoveX (camera2.position.x + delta * layer2M * cameraMultiplier, dTime);
				camera3.DOMoveX (camera3.position.x + delta * layer3M * cameraMultiplier, dTime);
				camera4.DOMoveX (camera4.position.x + delta * layer4M * cameraMultiplier, dTime);
				cameraLevel.DOMoveX (cameraLevel.position.x + delta * LevelsM * cameraMultiplier, dTime);
				if (checkForNewPart != null) {
					StopCoroutine (checkForNewPart);
				}
				checkForNewPart = StartCoroutine (checkForNewMapPartDuringAnim (dTime));
			}
		}
	}

	/// <summary>
	/// Handle of the single polling coroutine; each starter stops the old one first.
	/// </summary>
	Coroutine checkForNewPart;

	private IEnumerator ShowAndHideLoadingScreenAtStartMap(){
		UIMapScript.Instance.loadingScreen.SetActive(true);

		while (_isInstantedLayers == false) {
			yield return null;
		}
		UIMapScript.Instance.loadingScreen.SetActive(false);

    }

	/// <summary>
	/// Midpoint of the two positions minus 500: (0, 2000) gives 500.
	/// </summary>
	private float GetNextPosPlusDelta(float current, float currentPlus1){
		return ((currentPlus1 - current) / 2) + current - 500;
	}

	private float GetPrevPosPlusDelta(float current, float currentMinus1){
		// current cancels out, leaving half of currentMinus1 plus 500: 2000 gives 1500.
		return ((current - (current - currentMinus1)) / 2) + 500;
	}

	/// <summary>
	/// Tweens to absolute positions derived from posOfAva, unlike FingerUp's relative offsets.
	/// </summary>
	public void GoToAva(){
		float delta = posOfAva;
		Debug.Log ("GO TO AVA" + delta);
		float time = 2f;
		helperRect.DOAnchorPosX (delta * layer4M, time, false);
		camera1.DOMoveX (delta * layer1M * cameraMultiplier, time);
		camera2.DOMoveX (delta * layer2M * cameraMultiplier, time);
		camera3.DOMoveX (delta * layer3M * cameraMultiplier, time);
		camera4.DOMoveX (delta * layer4M * cameraMultiplier, time);
		cameraLevel.DOMoveX (delta * LevelsM * cameraMultiplier, time);
		if (checkForNewPart != null) {
			StopCoroutine (checkForNewPart);
		}
		checkForNewPart = StartCoroutine (checkForNewMapPartDuringAnim (time));
	}

	private void checkMap(){
		// Once the view moves above the current section's midpoint, the neighbour is dropped and
		// the previous section is loaded.
		if (_currentMap > 0 && !wasInstPrev) {
			if (helperRect.anchoredPosition.x > _currentPosOfMap - width [_currentMap] / 2) {
				wasInstPrev = true;
                wasInstNext = false;
                if (lastLayer1 != null) {
					Destroy (lastLayer1.gameObject);
					Destroy (lastLayer2.gameObject);
					Destroy (lastLayer3.gameObject);
					Destroy (lastLayer4.gameObject);
					lastLayer1 = null;
					lastLayer2 = null;
					lastLayer3 = null;
					lastLayer4 = null;
				}
				_lastMap = _currentMap - 1;
				StartCoroutine(InstantLayers("Map/Map" + (_currentMap - 1), (_currentPosOfMap - width[_lastMap] * -1f) * -1f, true));

			}
		}
		// Once the view moves below the midpoint, the neighbour is dropped and the next section is
		// loaded, which is Rambo when this is index numberOfMaps - 1.
		if (_currentMap < numberOfMaps && !wasInstNext) {
			if (helperRect.anchoredPosition.x < _currentPosOfMap - width [_currentMap] / 2) {
				wasInstNext = true;
                wasInstPrev = false;
                if (lastLayer1 != null) {
					Destroy (lastLayer1.gameObject);
					Destroy (lastLayer2.gameObject);
					Destroy (lastLayer3.gameObject);
					Destroy (lastLayer4.gameObject);
					lastLayer1 = null;
					lastLayer2 = null;
					lastLayer3 = null;
					lastLayer4 = null;
				}
				_lastMap = _currentMap + 1;
				if (_currentMap == numberOfMaps - 1) {
					StartCoroutine(InstantLayers ("Map/Rambo", (_currentPosOfMap + width [_currentMap] * -1f) * -1f, false));
				} else {
					StartCoroutine (InstantLayers ("Map/Map" + (_currentMap + 1), (_currentPosOfMap + width [_currentMap] * -1f) * -1f, false));
				}
			}
		}

		if (_lastMap <= numberOfMaps && _lastMap >= 0) {
			if (_currentMap <= _lastMap) {
				// Forward swap happens halfway into the next section: with _currentPosOfMap -2000,
				// current width 3000 and next width 4000, it happens below -7000, and
				// _currentPosOfMap becomes -5000.
				if (helperRect.anchoredPosition.x < _currentPosOfMap - width [_lastMap] / 2 - width [_currentMap]) {
					wasInstNext = false;
					wasInstPrev = false;
					_currentPosOfMap += width [_currentMap] * -1f;
					RectTransform t = currentLayer1;
					currentLayer1 = lastLayer1;
					lastLayer1 = t;
					t = currentLayer2;
					currentLayer2 = lastLayer2;
					lastLayer2 = t;
					t = currentLayer3;
					currentLayer3 = lastLayer3;
					lastLayer3 = t;
					t = currentLayer4;
					currentLayer4 = lastLayer4;
					lastLayer4 = t;
					int lay = _currentMap;
					_currentMap = _lastMap;
					_lastMap = lay;

					// After the swap, the old current layers sit in the last set and are
					// destroyed, so only the new current section stays until the next midpoint
					// crossing.
					if (lastLayer1 != null) {
						Destroy (lastLayer1.gameObject);
						Destroy (lastLayer2.gameObject);
						Destroy (lastLayer3.gameObject);
						Destroy (lastLayer4.gameObject);
						lastLayer1 = null;
						lastLayer2 = null;
						lastLayer3 = null;
						lastLayer4 = null;
					}
				}
			} else {
				// Backward swap happens halfway back into the previous section: with
				// _currentPosOfMap -5000 and a previous width of 3000, it happens above -3500, and
				// _currentPosOfMap becomes -2000.
				if (helperRect.anchoredPosition.x > _currentPosOfMap + width [_lastMap] / 2) {
					wasInstNext = false;
					wasInstPrev = false;
					_currentPosOfMap -= width [_lastMap] * -1f;
					RectTransform t = currentLayer1;
					currentLayer1 = lastLayer1;
					lastLayer1 = t;
					t = currentLayer2;
					currentLayer2 = lastLayer2;
					lastLayer2 = t;
					t = currentLayer3;
					currentLayer3 = lastLayer3;
					lastLayer3 = t;
					t = currentLayer4;
					currentLayer4 = lastLayer4;
					lastLayer4 = t;
					int lay = _currentMap;
					_currentMap = _lastMap;
					_lastMap = lay;

					if (lastLayer1 != null) {
						Destroy (lastLayer1.gameObject);
						Destroy (lastLayer2.gameObject);
						Destroy (lastLayer3.gameObject);
						Destroy (lastLayer4.gameObject);
						lastLayer1 = null;
						lastLayer2 = null;
						lastLayer3 = null;
						lastLayer4 = null;
					}
				}
			}
		}

		if (Constants.Instance.MapCurrentLvlPos != null) {
			// The compass runs while the avatar is more than 500 units from the view on
			// helperRect's scale; the flag is true when the avatar lies at a larger x.
			if (Mathf.Abs(posOfAva * layer4M - helperRect.anchoredPosition.x) > 500f) {
				if (!kompas.inited) {
					kompas.gameObject.SetActive (true);
                }
				if (posOfAva * layer4M - helperRect.anchoredPosition.x > 0) {
					kompas.Init (Constants.Instance.MapCurrentLvlPos.parent, true);
				} else {
					kompas.Init (Constants.Instance.MapCurrentLvlPos.parent, false);
                }
			} else {
				if (kompas.inited) {
					kompas.Stop ();
				}
			}
		}
	}

	private void Swype(float delta){
		// Fast drags enable raycasts on the BlockButtons image, and slow ones disable them.
		if (Mathf.Abs (delta) > MaxSwipDeltaToDisableButtons) {
			BlockButtons.raycastTarget = true;
		} else {
			BlockButtons.raycastTarget = false;
        }

		if (helperRect.anchoredPosition.x + delta < 0) {
			if (_currentMap == numberOfMaps - 1) {
				// In the final section, delta is recomputed so that after the SwipingSpeed and
				// layer4M scaling below, the move stops 1500 units short of the section's far
				// edge.
				if (helperRect.anchoredPosition.x + delta * layer4M <= _currentPosOfMap + width[_currentMap] * -1 * 1f + 1500) {
					delta = (-helperRect.anchoredPosition.x + (_currentPosOfMap + width[_currentMap] * -1 * 1f) + 1500) / layer4M / Instance.SwipingSpeed;
					endOfMap = true;
                }else if(delta > 0 && endOfMap){
					endOfMap = false;
				}
			}
		}

		float swipe = delta;
		swipe *= Instance.SwipingSpeed;
		// The delta is recorded even before the hold is confirmed, but the map moves only once
		// fingerDown is set.
		blendDelta = delta;
		if (!fingerDown)
			return;
		Vector2 pos = helperRect.anchoredPosition;
		pos.x += swipe * layer4M;
		helperRect.anchoredPosition = pos;

		camera1.Translate (Vector3.right * swipe * layer1M * cameraMultiplier);
		camera2.Translate (Vector3.right * swipe * layer2M * cameraMultiplier);
		camera3.Translate (Vector3.right * swipe * layer3M * cameraMultiplier);
		camera4.Translate (Vector3.right * swipe * layer4M * cameraMultiplier);
		cameraLevel.transform.Translate (Vector3.right * swipe * LevelsM * cameraMultiplier);

		checkMap ();
	}

	private bool endOfMap = false;

	private void FingerUp(){
		// Running tweens are killed before the fling starts new ones, whichever way it goes.
		DOTween.Kill (helperRect.transform, false);
		DOTween.Kill (camera1, false);
		DOTween.Kill (camera2, false);
		DOTween.Kill (camera3, false);
		DOTween.Kill (camera4, false);
		DOTween.Kill (cameraLevel, false);

		float time = 3;
		float clamped = 0;
		// Small flings are dropped, so no tween starts.
		if (Mathf.Abs (blendDelta) < minDeltaToAnimate) {
			blendDelta = 0;
		}

		blendDelta = blendDelta * Instance.AnimatingSpeed;
		// A fling that would pass x = 0 is shortened to land exactly on 0, with its time scaled by
		// the same ratio: at x = -300, layer4M 1 and fling 600, it moves 300 over 1.5 s.
		if (helperRect.anchoredPosition.x + blendDelta * layer4M >= 0) {
			clamped = -helperRect.anchoredPosition.x / layer4M;
			time = time * clamped / blendDelta;
			blendDelta = clamped;
		}

		if (_currentMap == numberOfMaps - 1) {
			// The same shortening applies at the final section's limit, 1500 short of its far
			// edge.
			if (helperRect.anchoredPosition.x + blendDelta * layer4M <= _currentPosOfMap + width[_currentMap] * -1 * 1f + 1500) {
				clamped = -helperRect.anchoredPosition.x + (_currentPosOfMap + width[_currentMap] * -1 * 1f) + 1500;
				clamped /= layer4M;
				time = time * clamped / blendDelta;
				blendDelta = clamped;
			}
		}
			
		if (Mathf.Abs (blendDelta) > 0) {
			helperRect.DOAnchorPosX (helperRect.anchoredPosition.x + blendDelta * layer4M, time, false);
			camera1.DOMoveX (camera1.transform.position.x + blendDelta * layer1M * cameraMultiplier, time);
			camera2	.DOMoveX (camera2.transform.position.x + blendDelta * layer2M * cameraMultiplier, time);
			camera3	.DOMoveX (camera3.transform.position.x + blendDelta * layer3M * cameraMultiplier, time);
			camera4	.DOMoveX (camera4.transform.position.x + blendDelta * layer4M * cameraMultiplier, time);
			cameraLevel	.DOMoveX (cameraLevel.transform.position.x + blendDelta * LevelsM * cameraMultiplier, time);

			if (checkForNewPart != null) {
				StopCoroutine (checkForNewPart);
			}
			checkForNewPart = StartCoroutine (checkForNewMapPartDuringAnim (time));
		}
	}

	/// <summary>
	/// Runs checkMap at 0.1 s intervals until the summed Time.deltaTime reaches time.
	/// </summary>
	private IEnumerator checkForNewMapPartDuringAnim(float time){
		float timer = 0;
		while (timer < time) {
			timer += Time.deltaTime;
			checkMap ();
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Stops every running tween, so a held finger freezes the map where it is.
	/// </summary>
	private void FingerDown(){
		DOTween.Kill (helperRect.transform, false);
		DOTween.Kill(Levels.transform, false);
		DOTween.Kill (camera1, false);
		DOTween.Kill (camera2, false);
		DOTween.Kill (camera3, false);
		DOTween.Kill (camera4, false);
		DOTween.Kill (cameraLevel, false);

        KillAnim (layer1);
		KillAnim (layer2);
		KillAnim (layer3);
		KillAnim (layer4);
	}

	private bool StopSwype;
	public void SetStopSwype(bool active){
		// Inverted: passing true allows swiping.
		StopSwype = !active;
	}

	private float timeFingerDown;
	/// <summary>
	/// A finger must be held longer than this before drags move the map; shorter touches count as
	/// taps.
	/// </summary>
	private const float timeToDetectTap = 0.16f;
	private bool fingerDown;

	public void OnFingerDrag(Lean.LeanFinger finger){
		if (!StopSwype) {
			Swype (finger.SwipeDelta.x);
		}
	}
	public void OnFingerUp(Lean.LeanFinger finger){
		timeFingerDown = 0;
		fingerDown = false;
		if (!StopSwype) {
			FingerUp ();
		}
	}
	/// <summary>
	/// Called each frame while a finger is on screen; it resets BlockButtons and blendDelta, and
	/// the first frame past the tap time stops the tweens and sets fingerDown.
	/// </summary>
	private void OnFingerHeldDown(Lean.LeanFinger finger){
		BlockButtons.raycastTarget = false;
		blendDelta = 0;
		if (!StopSwype) {
			if (!fingerDown) {
				timeFingerDown += Time.deltaTime;
				if (timeFingerDown > timeToDetectTap) {
					FingerDown ();
					fingerDown = true;
				}
			}
		}
	}
	public void OnFingerDown(Lean.LeanFinger finger){
	}

	protected virtual void OnEnable()
	{
		// Subscribes to LeanTouch's static events; OnDisable removes the same handlers, so a
		// disabled map gets no callbacks.
		Lean.LeanTouch.OnFingerDrag += OnFingerDrag;
		Lean.LeanTouch.OnFingerUp += OnFingerUp;
		Lean.LeanTouch.OnFingerDown += OnFingerDown;
		Lean.LeanTouch.OnFingerSet += OnFingerHeldDown;
	}

	protected virtual void OnDisable()
	{
		Lean.LeanTouch.OnFingerDrag -= OnFingerDrag;
		Lean.LeanTouch.OnFingerUp -= OnFingerUp;
		Lean.LeanTouch.OnFingerDown -= OnFingerDown;
		Lean.LeanTouch.OnFingerSet -= OnFingerHeldDown;
	}

	void DoAnchPos(RectTransform r, float x, float time){
		// Tweens by x relative to the current anchored x.
		r.DOAnchorPosX (r.anchoredPosition.x + x, time);
	}

	void KillAnim(RectTransform r){
		DOTween.Kill (r.transform, false);
	}

	void MoveRectWithX(RectTransform r, float x){
		// Shifts by x at once, without a tween.
		Vector2 p = r.anchoredPosition;
		p.x += x;
		r.anchoredPosition = p;
	}
}
