/*
 * Reads the saved army counts from PlayerPrefs, reports them to ArmyStats and spawns up to 150
 * ButtonInArmy units at random points inside the min/max rectangle. GetAllArmy must run first. It
 * fills numberOfButtonsOfTypes with a remaining count per type, and circleColors with counts per
 * map and color. SetButton then draws from those pools and decrements them, so each spawned unit
 * uses up one saved unit. Special types get a fixed sprite, and other units get inside and outside
 * colors. Quests and the collect buttons are initialised only after every unit exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ArmyManager : MonoBehaviour {
    public GameObject                prefabButton;
    public Transform                 armyContainer;
    public float                     minX;
    public float                     minY;
    public float                     maxX;
    public float                     maxY;
    public float                     deltaX;
    public float                     deltaY;
    [Header("ValuesOfArmy")]
    public int[]                     numberOfArmiesPerLoc;
    public QuestCollectButtons       questCollectButtons;
    [Header("ColorsOfButtons")]
    public ColorOfMap[]              colorsOfMapIn;
    [Header("ColorsOfButtons")]
    public ColorOfMap[]              colorsOfMapOut;
    [Header("Sprites")]
    public Sprite                    fr;
    [Header("Sprites")]
    public Sprite                    sp;
    [Header("Sprites")]
    public Sprite                    su;
    [Header("Sprites")]
    public Sprite                    ma;
    [Header("Sprites")]
    public Sprite                    gr;
    [Header("Sprites")]
    public Sprite                    gh;
    [Header("Sprites")]
    public Sprite                    bu;
    public Sprite[]                  headSprites;
    /// <summary>
    /// Indexed [map][colorIndex] over 9 maps and 3 colors. Each cell is a remaining count of saved
    /// circles, and SetButton decrements it as it hands out colors.
    /// </summary>
    private int[][]                  circleColors;
    /// <summary>
    /// Saved count per EnumTypeOfObject, indexed by the enum's integer value. GetAllArmy casts each
    /// index from 0 to the enum's name count minus 1 back to the enum.
    /// </summary>
    private int[]                    numberOfTypes;
    private int                      _currentLocation;
    public int                       _totalNumberOfArmy;
    [Header("UI")]
    public GameObject                loadingScreen;
    public ArmyStats                 armyStat;
    private int                      findQ;
    public List<ButtonInArmy>        buttons;
    /// <summary>
    /// Types still owed units, each with its remaining count. An entry is removed when it reaches
    /// zero, so a random index only picks a type with units left.
    /// </summary>
    private List<KeyValuePair<EnumTypeOfObject, int>> numberOfButtonsOfTypes;

    private void Start() {
        numberOfButtonsOfTypes = new List<KeyValuePair<EnumTypeOfObject, int>>();
        buttons = new List<ButtonInArmy>();
        GetAllArmy();
        int count = _totalNumberOfArmy;
        // Caps the number of spawned units. For example, 230 saved units give 150 units, and the
        // leftover counts stay unused in the pools.
        count = (count > 150) ? 150 : count;
        float x = 0f;
        float y = 0f;
        float z = 0f;
        for(int i = 0; i < count; i++) {
            x = UnityEngine.Random.Range(minX, maxX);
            y = UnityEngine.Random.Range(minY, maxY);
            // Each unit starts 0.01 lower in z than the one before. ButtonInArmy.Spawn later
            // replaces z with y.
            z = z - 0.01f;
            SetButton(new Vector3(x, y, z));
        }
        QuestManager.Instance.Init();
        SetArmySlider();
        questCollectButtons.Init();
    }

    private void SetButton(Vector3 xy) {
        GameObject buttonObject = Instantiate(prefabButton, armyContainer);
        buttonObject.transform.position = xy;
        int typesCount = numberOfButtonsOfTypes.Count;
        // Picks uniformly among the remaining types, not weighted by their counts. For example, 1
        // Ghost and 50 circles give the Ghost a 1-in-2 chance on the first draw.
        int typeIndex = UnityEngine.Random.Range(0, typesCount);
        EnumTypeOfObject type = numberOfButtonsOfTypes[typeIndex].Key;
        int left = numberOfButtonsOfTypes[typeIndex].Value;
        left = left - 1;
        numberOfButtonsOfTypes[typeIndex] = new KeyValuePair<EnumTypeOfObject, int>(type, left);
        // A type whose count hits zero leaves the pool, so it can't be drawn again.
        if(numberOfButtonsOfTypes[typeIndex].Value <= 0) {
            numberOfButtonsOfTypes.RemoveAt(typeIndex);
        }
        Sprite sprite = null;
        Color insideColor = Color.black;
        Color outsideColor = Color.black;
        if(type == EnumTypeOfObject.Freeze) {
            sprite = fr;
        } else if(type == EnumTypeOfObject.SpeedCircle) {
            sprite = sp;
        } else if(type == EnumTypeOfObject.SuperCircle) {
            sprite = su;
        } else if(type == EnumTypeOfObject.Magnet) {
            sprite = ma;
        } else if(type == EnumTypeOfObject.Gravitron) {
            sprite = gr;
        } else if(type == EnumTypeOfObject.Ghost) {
            sprite = gh;
        } else if(type == EnumTypeOfObject.ButtonLaser) {
            sprite = bu;
        } else {
            // Scans maps 0-8 and colors 0-2 in order and takes the first cell with a count left,
            // so colors are handed out map by map, not at random. If no cell is left, both colors
            // stay black.
            bool found = false;
            for(int map = 0; map < 9; map++) {
                for(int colorIndex = 0; colorIndex < 3; colorIndex++) {
                    if(circleColors[map][colorIndex] > 0) {
                        circleColors[map][colorIndex] = circleColors[map][colorIndex] - 1;
                        outsideColor = colorsOfMapOut[map].colors[colorIndex];
                        insideColor = colorsOfMapIn[map].colors[colorIndex];
                        found = true;
                        break;
                    }
                }
                if(found) {
                    break;
                }
            }
        }
        ButtonInArmy armyButton = buttonObject.GetComponent<ButtonInArmy>();
        buttons.Add(armyButton);
        armyButton.maxX = maxX;
        armyButton.maxY = maxY;
        armyButton.minX = minX;
        armyButton.minY = minY;
        // A sprite was chosen only for the listed special types. Every other type is drawn with
        // the two colors.
        if(sprite != null) {
            armyButton.InitWithSprite(sprite);
        } else {
            armyButton.InitWithColor(insideColor, outsideColor);
        }
    }

    /// <summary>
    /// Loads one type's count from PlayerPrefs under the type's name (0 if absent). It adds the
    /// type to the spawn pool only when the count is positive, reports the count to armyStat and
    /// returns it for the total.
    /// </summary>
    private int SetArmyStat(EnumTypeOfObject type) {
        numberOfTypes[(int)type] = PlayerPrefs.GetInt(type.ToString());
        if(numberOfTypes[(int)type] > 0) {
            numberOfButtonsOfTypes.Add(new KeyValuePair<EnumTypeOfObject, int>(type, numberOfTypes[(int)type]));
        }
        armyStat.Set(type, numberOfTypes[(int)type]);
        return numberOfTypes[(int)type];
    }

    private void GetAllArmy() {
        int total = 0;
        numberOfTypes = new int[Enum.GetNames(typeof(EnumTypeOfObject)).Length];
        for(int typeIndex = 0; typeIndex < numberOfTypes.Length; typeIndex++) {
            total = total + SetArmyStat((EnumTypeOfObject)typeIndex);
        }
        // Circles are saved per map and color under the Circle name followed by the map and color
        // indices; for example, map 2 color 1 gives "Circle21". Their sum counts toward the total
        // and forms a single Circle pool entry.
        int mapsCount = 9;
        circleColors = new int[mapsCount][];
        int circles = 0;
        for(int map = 0; map < mapsCount; map++) {
            circleColors[map] = new int[3];
            for(int colorIndex = 0; colorIndex < 3; colorIndex++) {
                circleColors[map][colorIndex] = PlayerPrefs.GetInt(EnumTypeOfObject.Circle.ToString() + map.ToString() + colorIndex.ToString());
                total = total + circleColors[map][colorIndex];
                circles = circles + circleColors[map][colorIndex];
            }
        }
        armyStat.Set(EnumTypeOfObject.Circle, circles);
        // Like the other types, Circle takes buttons only when there are some.
        if(circles > 0)
            numberOfButtonsOfTypes.Add(new KeyValuePair<EnumTypeOfObject, int>(EnumTypeOfObject.Circle, circles));
        _totalNumberOfArmy = total;
    }

    private void SetArmySlider() {
    }

    /// <summary>
    /// Starts loading the boss scene asynchronously and yields every frame until loading is done.
    /// </summary>
    private IEnumerator BossLoad() {
        AsyncOperation operation = SceneManager.LoadSceneAsync("!ClickerBoss/ClickerBoss");
        while(!operation.isDone) {
            yield return null;
        }
    }

    /// <summary>
    /// Starts loading the Map scene without waiting for it and shows the loading screen in the
    /// meantime.
    /// </summary>
    public void GoToMenu() {
        SceneManager.LoadSceneAsync("Map");
        loadingScreen.SetActive(true);
    }

    public void ShowLoadingScreen() {
        loadingScreen.SetActive(true);
    }

    /// <summary>
    /// One entry per map. colors uses the same colorIndex 0-2 as circleColors; the In array gives
    /// the inside color and the Out array the outside color.
    /// </summary>
    [Serializable]
    public class ColorOfMap {
        public Color[] colors;

    }

}
