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
    private int[][]                  circleColors;
    private int[]                    numberOfTypes;
    private int                      _currentLocation;
    public int                       _totalNumberOfArmy;
    [Header("UI")]
    public GameObject                loadingScreen;
    public ArmyStats                 armyStat;
    private int                      findQ;
    public List<ButtonInArmy>        buttons;
    private List<KeyValuePair<EnumTypeOfObject, int>> numberOfButtonsOfTypes;

    public ArmyManager() {
        return;
    }

    private void Start() {
        this.numberOfButtonsOfTypes = new List<KeyValuePair<EnumTypeOfObject, int>>();
        this.buttons = new List<ButtonInArmy>();
        this.GetAllArmy();
        int count = this._totalNumberOfArmy;
        // At most 150 buttons are made however large the stored army is.
        count = (count > 150) ? 150 : count;
        float x = 0f;
        float y = 0f;
        float z = 0f;
        for(int i = 0; i < count; i++) {
            x = UnityEngine.Random.Range(this.minX, this.maxX);
            y = UnityEngine.Random.Range(this.minY, this.maxY);
            // Each button sits 0.01 further toward the camera so later ones draw in front.
            z = z - 0.01f;
            this.SetButton(new Vector3(x, y, z));
        }
        QuestManager.Instance.Init();
        this.SetArmySlider();
        this.questCollectButtons.Init();
        return;
    }

    private void SetButton(Vector3 xy) {
        GameObject buttonObject = UnityEngine.Object.Instantiate<GameObject>(this.prefabButton, this.armyContainer);
        buttonObject.transform.position = xy;
        int typesCount = this.numberOfButtonsOfTypes.Count;
        // A type is picked with equal chance among types with any left, not weighted by count;
        // emptied types are removed. Empty lists throw.
        int typeIndex = UnityEngine.Random.Range(0, typesCount);
        EnumTypeOfObject type = this.numberOfButtonsOfTypes[typeIndex].Key;
        int left = this.numberOfButtonsOfTypes[typeIndex].Value;
        left = left - 1;
        this.numberOfButtonsOfTypes[typeIndex] = new KeyValuePair<EnumTypeOfObject, int>(type, left);
        if(this.numberOfButtonsOfTypes[typeIndex].Value <= 0) {
            this.numberOfButtonsOfTypes.RemoveAt(typeIndex);
        }
        Sprite sprite = null;
        Color insideColor = Color.black;
        Color outsideColor = Color.black;
        if(type == EnumTypeOfObject.Freeze) {
            sprite = this.fr;
        } else if(type == EnumTypeOfObject.SpeedCircle) {
            sprite = this.sp;
        } else if(type == EnumTypeOfObject.SuperCircle) {
            sprite = this.su;
        } else if(type == EnumTypeOfObject.Magnet) {
            sprite = this.ma;
        } else if(type == EnumTypeOfObject.Gravitron) {
            sprite = this.gr;
        } else if(type == EnumTypeOfObject.Ghost) {
            sprite = this.gh;
        } else if(type == EnumTypeOfObject.ButtonLaser) {
            sprite = this.bu;
        } else {
            bool found = false;
            // Circle colours are used in map, then colour order, so the first non-empty slot is
            // spent first.
            for(int map = 0; map < 9; map++) {
                for(int colorIndex = 0; colorIndex < 3; colorIndex++) {
                    if(this.circleColors[map][colorIndex] > 0) {
                        this.circleColors[map][colorIndex] = this.circleColors[map][colorIndex] - 1;
                        outsideColor = this.colorsOfMapOut[map].colors[colorIndex];
                        insideColor = this.colorsOfMapIn[map].colors[colorIndex];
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
        this.buttons.Add(armyButton);
        armyButton.maxX = this.maxX;
        armyButton.maxY = this.maxY;
        armyButton.minX = this.minX;
        armyButton.minY = this.minY;
        if(sprite != null) {
            armyButton.InitWithSprite(sprite);
        } else {
            armyButton.InitWithColor(insideColor, outsideColor);
        }
        return;
    }

    private int SetArmyStat(EnumTypeOfObject type) {
        // The type name is the stored key; a missing key reads as 0.
        this.numberOfTypes[(int)type] = PlayerPrefs.GetInt(type.ToString());
        if(this.numberOfTypes[(int)type] > 0) {
            this.numberOfButtonsOfTypes.Add(new KeyValuePair<EnumTypeOfObject, int>(type, this.numberOfTypes[(int)type]));
        }
        this.armyStat.Set(type, this.numberOfTypes[(int)type]);
        return this.numberOfTypes[(int)type];
    }

    private void GetAllArmy() {
        int total = 0;
        // Assumes the enum values run 0 to count minus one, so each can index this array.
        this.numberOfTypes = new int[Enum.GetNames(typeof(EnumTypeOfObject)).Length];
        for(int typeIndex = 0; typeIndex < this.numberOfTypes.Length; typeIndex++) {
            total = total + this.SetArmyStat((EnumTypeOfObject)typeIndex);
        }
        int mapsCount = 9;
        this.circleColors = new int[mapsCount][];
        int circles = 0;
        for(int map = 0; map < mapsCount; map++) {
            this.circleColors[map] = new int[3];
            for(int colorIndex = 0; colorIndex < 3; colorIndex++) {
                // Keys are Circle plus map and colour digits, e.g. map 2, colour 1 gives Circle21.
                this.circleColors[map][colorIndex] = PlayerPrefs.GetInt(EnumTypeOfObject.Circle.ToString() + map.ToString() + colorIndex.ToString());
                total = total + this.circleColors[map][colorIndex];
                circles = circles + this.circleColors[map][colorIndex];
            }
        }
        this.armyStat.Set(EnumTypeOfObject.Circle, circles);
        // Like the other types, Circle takes buttons only when there are some.
        if(circles > 0)
            this.numberOfButtonsOfTypes.Add(new KeyValuePair<EnumTypeOfObject, int>(EnumTypeOfObject.Circle, circles));
        this._totalNumberOfArmy = total;
        return;
    }

    private void SetArmySlider() {
        return;
    }

    private IEnumerator BossLoad() {
        AsyncOperation operation = SceneManager.LoadSceneAsync("!ClickerBoss/ClickerBoss");
        while(!operation.isDone) {
            yield return null;
        }
    }

    public void GoToMenu() {
        AsyncOperation operation = SceneManager.LoadSceneAsync("Map");
        this.loadingScreen.SetActive(true);
        return;
    }

    public void ShowLoadingScreen() {
        this.loadingScreen.SetActive(true);
        return;
    }

    [Serializable]
    public class ColorOfMap {
        public Color[] colors;

        public ColorOfMap() {
            return;
        }
    }

}
