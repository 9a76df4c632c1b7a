/*
 * Runs the level lifecycle for the game. It builds each level from an XML resource into inactive
 * objects, shows them one by one with their start animations, and then opens play. During play it
 * reacts to notifications such as erase, ground, gravity flips, win and lost, and it polls the
 * dot's position against a death box. The state it shares with the other components lives in
 * app.model. A new level goes through Start or RestartLevel, then StartNewLevel, Init and
 * ParseLevelAndInstantiate, in that order. A restart goes through InitLevel and reuses the objects
 * that already exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using thelab.mvc;

public class ControllerTeldefen : Controller<TeldefenApp> {

    public RewindBoostInfo rewindInfo;
    public LevelHandler levelHandler;
    public UIController ui;
    /// <summary>
    /// Circles still to clear in this level. It is reset from the model's count, lowered by erasing
    /// a circle or by RemoveOneCircle, and CheckForEndGame sends "win" once it is zero or less.
    /// </summary>
    public int _numberOfCirclesInLevel;
    /// <summary>
    /// Corner of the death box. With normal gravity the dot dies when x is below this x, when x is
    /// above maxPosOfDead.x, or when y is below this y.
    /// </summary>
    public Vector2 minPosOfDead;
    /// <summary>
    /// With gravity upside down, this y is the edge the dot may not rise past, and minPosOfDead.y
    /// is ignored.
    /// </summary>
    public Vector2 maxPosOfDead;
    private Vector2 _gravity;
    /// <summary>
    /// Set only when a press is accepted, so that a release sends "jumpup" only after a press that
    /// sent "jump".
    /// </summary>
    private bool JumpClicked;

	void Start () {
        _gravity = Physics2D.gravity;
        if (Constants.Instance == null) {
            Constants.Instance.Init();

        } 

        if (levelHandler.TestMode) {
            app.model.currrentNumberOfLevel = levelHandler.LevelNumber;
        }
        // This notification reaches this class's OnNotification, which starts StartNewLevel, and
        // it also reaches other listeners such as EraserBoostInfo.
        Notify("start_new_level");
        // The death check polls forever, every 0.1 seconds, for as long as this component lives.
        StartCoroutine(checkIfDead());
    }

    /// <summary>
    /// The isDead guard makes sure "lost" is sent only once per death. Example with minPosOfDead
    /// (-5,-6) and maxPosOfDead (5,6): a dot at (0,-7) dies under normal gravity but not upside
    /// down, and a dot at (0,7) dies only upside down.
    /// </summary>
    IEnumerator checkIfDead () {
        while (true) {
            if (app.model.dot != null) {
                Vector3 pos = app.model.dot.transform.position;
                if (app.model.isGravityUpsideDown == false) {
                    if (pos.x < minPosOfDead.x || pos.y < minPosOfDead.y || pos.x > maxPosOfDead.x) {
                        if (app.model.dot.isDead == false) {
                            app.model.dot.isDead = true;
                            Notify("lost");
                        }
                    }
                }
                else {
                    if (pos.x < minPosOfDead.x || pos.y > maxPosOfDead.y || pos.x > maxPosOfDead.x) {
                        if (app.model.dot.isDead == false) {
                            app.model.dot.isDead = true;
                            Notify("lost");
                        }
                    }
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Handles the events that the views and controllers send through Notify; the payload in p_data
    /// depends on the event.
    /// </summary>
    public override void OnNotification(string p_event, Object p_target, params object[] p_data) {
        switch (p_event) {
            case "start_new_level": {
                StartCoroutine(StartNewLevel());
                break;
            }
            case "start": {
                app.model.TotalAngleOfDot = 0;
                break;
            }
            case "jump": {
                break;
            }
            // Landing on ground is when a cleared level becomes a win.
            case "ground": {
                CheckForEndGame();

            }
                break;
            case "erase": {
                // EraserBoostInfo sends 1 only for circle tags, so only erased circles lower the
                // remaining count.
                if ((int)p_data[0] == 1) {
                    _numberOfCirclesInLevel--;
                    CheckForEndGame();
                }
                break;
            }
                
            // Flips the sign of y for both the 2D and the 3D physics gravity. The Vector2 given to
            // Physics.gravity converts to a Vector3 with z set to 0.
            case "gravityChange": {
                app.model.isGravityUpsideDown = !app.model.isGravityUpsideDown;
                Physics2D.gravity = new Vector2(Physics2D.gravity.x, Physics2D.gravity.y * -1);
                Physics.gravity = new Vector2(Physics.gravity.x, Physics.gravity.y * -1);
                break;
            }
            case "win": {
                app.model.GameInProgress = false;
                app.model.isFreeze = false;
                app.model.isLaserOff = false;
                // A win records this level with Constants and logs it with a third argument of 1.
                Constants.Instance.ChangeMaxLevel(app.model.currrentNumberOfLevel);
                WinRateLogger.SetLevelInfo(app.model.currrentNumberOfLevel, 1, 1);
                break;
            }
            case "hitenemy": {
                // A laser hit leads to "lost" after a fixed 0.5 seconds, and any other enemy after
                // the model's bomb animation time.
                if ((string)p_data[0] == "lasers") {
                    StartCoroutine(WaitAndLostLaser());
                }
                else {
                    StartCoroutine(WaitAndLostBomb());
                }
                
                break;
            }
            case "lost": {
                app.model.GameInProgress = false;
                // Losing costs one energy, and the main camera is pushed back to depth -3 until a
                // restart sets it to 1.
                Constants.Instance.ChangeEnergy(-1, false);
                Camera.main.depth = -3;
                app.model.isFreeze = false;
                app.model.isLaserOff = false;
                break;
            }
            case "freeze": {
                app.model.isFreeze = !app.model.isFreeze;
                break;
            }
            case "laserButton": {
                app.model.isLaserOff = !app.model.isLaserOff;
                break;
            }
            case "restart": {
                app.model.isFreeze = false;
                app.model.isLaserOff = false;
                // A restart is logged with 0 where a win logs 1, and then the level is rebuilt
                // from the objects already present.
                WinRateLogger.SetLevelInfo(app.model.currrentNumberOfLevel, 1, 0);
                Restart();
                Camera.main.depth = 1;
                break;
            }
            case "rewindStart": {
                // Recounts the remaining circles from the ControllerCircle components under the
                // current items container, minus one.
                _numberOfCirclesInLevel = app.model.currentLevelItemsObject.transform.GetComponentsInChildren<ControllerCircle>().Length - 1;
                break;
                
            }
            default:
                break;
        }
    }

    private IEnumerator WaitAndLostBomb() {
        yield return new WaitForSeconds(app.model.timeAnimationBomb);
        Notify("lost");
    }

    private IEnumerator WaitAndLostLaser() {
        yield return new WaitForSeconds(0.5f);
        Notify("lost");
    }

    public void JUMPCLICKED() {
        // A jump press is accepted only while the dot is rotating, the game is in progress and
        // nothing is paused.
        if (app.model.dot.isRotating && app.model.GameInProgress && app.model.Pause == false) {
            JumpClicked = true;
            Notify("jump");
        }
    }

    public void JUMPCLICKEDUp()
    {
        // A release needs the dot not to be jumping yet, as well as an accepted press.
        if (app.model.GameInProgress && app.model.Pause == false && app.model.dot.isJumping == false && JumpClicked) {
            JumpClicked = false;
            Notify("jumpup");
        }
    }

    public void RestartLevel()
    {
        StartCoroutine(StartNewLevel());
    }

    /// <summary>
    /// Init destroys the old items and parses the new level into inactive objects. After a 0.3
    /// second wait, each item is activated and its AnimateStart coroutine is awaited in turn, so
    /// the items appear one after another. Only then are "start" and GameInProgress set.
    /// </summary>
    IEnumerator StartNewLevel()
    {
        Init();

        if (!Constants.Instance.IsLevelPlayed(app.model.currrentNumberOfLevel) ) {
            Constants.Instance.SetLevelAsLastPlayed(app.model.currrentNumberOfLevel);
        }
        _numberOfCirclesInLevel = app.model.numberOfCirclesInLevel;
        app.model.currentCircle = app.model.firstCircle;
        yield return new WaitForSeconds(0.3f);
        foreach (GameObject go in app.model.currentLevelItems) {
            // Skips entries that are null or already destroyed.
            if (go) {
                go.SetActive(true);
                yield return StartCoroutine(go.GetComponent<TypeOfObject>().AnimateStart());
            }
            
        }
        if (app.model.isFreeze) {
            app.model.isFreeze = false;
        }
        Notify("start");
        app.model.GameInProgress = true;

        yield return null;
    }

    /// <summary>
    /// Only the listed items are destroyed here; the gravity and freeze state is reset before the
    /// next level is parsed.
    /// </summary>
    private void Init() {
        foreach (GameObject item in app.model.currentLevelItems) {
            Destroy(item);
        }
        // Gravity is restored to normal before a new level, because it stays flipped across levels
        // otherwise, also across scenes, where the model's flag is lost and only the gravity tells.
        if (app.model.isGravityUpsideDown || Physics2D.gravity.y > 0) {
            Physics2D.gravity = new Vector2(Physics2D.gravity.x, Physics2D.gravity.y * -1);
            Physics.gravity = new Vector2(Physics.gravity.x, Physics.gravity.y * -1);
            app.model.isGravityUpsideDown = false;
        }
        if (app.model.isFreeze) {
            app.model.isFreeze = false;
        }
        // Test mode takes its level number from the LevelHandler, and normal play takes it from
        // Constants.
        app.model.currrentNumberOfLevel = levelHandler.TestMode ? levelHandler.LevelNumber : Constants.Instance.currentLevel;

        app.model.currentLevelItems = ParseLevelAndInstantiate(app.model.currrentNumberOfLevel);
        
    }

    /// <summary>
    /// The restart path keeps the parsed objects. It reactivates every item, which brings back the
    /// objects that erasing turned off, resets the circle count and the current circle, and turns
    /// gravity back to normal if it was flipped.
    /// </summary>
    private void InitLevel() {
        _numberOfCirclesInLevel = app.model.numberOfCirclesInLevel;
        app.model.currentCircle = app.model.firstCircle;
        foreach (GameObject go in app.model.currentLevelItems) {
            go.SetActive(true);
        }
        Notify("start");
        app.model.GameInProgress = true;
        app.model.isLaserOff = false;
        if (app.model.isGravityUpsideDown) {
            Physics2D.gravity = new Vector2(Physics2D.gravity.x, Physics2D.gravity.y * -1);
            Physics.gravity = new Vector2(Physics.gravity.x, Physics.gravity.y * -1);
            app.model.isGravityUpsideDown = false;
        }
    }

    void Restart()
    {
        InitLevel();
    }

    public void RemoveOneCircle() {
        _numberOfCirclesInLevel--;
    }

    void CheckForEndGame()
    {
        // Uses less-than-or-equal, so a count pushed below zero by extra decrements still wins.
        if (_numberOfCirclesInLevel <= 0) {
            Notify("win");
        }
            
    }

    public void Pause() {
        Debug.Log("pause");
        app.model.Pause = true;
        Notify("pause");
    }

    public void UnPause() {
        Debug.Log("unpause");

        app.model.Pause = false;
        Notify("unpause");
    }


    /// <summary>
    /// Builds one level. The result is a list of inactive objects, all parented under a new
    /// container that is stored as currentLevelItemsObject. Each circle-like type gets a running
    /// index, and the model's circle total is set along the way.
    /// </summary>
    private List<GameObject> ParseLevelAndInstantiate(int levelNumber) {

        // Integer division: level 7 with levelsBetweenBgs of 5 gives map 1.
        app.model.currentNumberOfMap = levelNumber / app.model.levelsBetweenBgs;

        GameObject itemsObject = new GameObject();
        app.model.currentLevelItemsObject = itemsObject;
        itemsObject.transform.SetParent(transform);
        app.model.numberOfCirclesInLevel = 0;

        List<GameObject> createdItems = new List<GameObject>();

        string lvlNumber = "/lvl" + levelNumber;
        string path = "NewLevels";
        // Level 7 loads the resource "NewLevels/lvl7".
        TextAsset xmlasset = (TextAsset)Resources.Load(path + lvlNumber);

        XmlDocument xmldoc = new XmlDocument();
        // With no resolver, external entities and references in the XML are not fetched.
        xmldoc.XmlResolver = null;
        xmldoc.LoadXml(xmlasset.text);

        // Every Item needs Type, Name and Transform.Position nodes. The other nodes are optional
        // or apply only to some types.
        XmlNodeList itemList = xmldoc.DocumentElement.SelectNodes("//Items/Item");
        foreach (XmlNode item in itemList) {
            string type = item.SelectSingleNode("Type").InnerText;
            EnumTypeOfObject typeInEnum = TypeOfObject.getType(type);

            GameObject finalObject = TypeOfObject.getObject(type);
            finalObject = Instantiate(finalObject, finalObject.transform.position, finalObject.transform.rotation);

            TypeOfObject itemType = finalObject.GetComponent<TypeOfObject>();

            if (typeInEnum == EnumTypeOfObject.Knopka) {
                app.model.dot = finalObject.GetComponent<ControllerKnopka>();
            }

            // These types count toward clearing the level. Items of these types in the order
            // Circle, Freeze, Circle get the indices 0, 1 and 2, and the total becomes 3.
            if (typeInEnum == EnumTypeOfObject.Circle || typeInEnum == EnumTypeOfObject.Freeze || typeInEnum == EnumTypeOfObject.SpeedCircle || typeInEnum == EnumTypeOfObject.SuperCircle || typeInEnum == EnumTypeOfObject.Magnet || typeInEnum == EnumTypeOfObject.Gravitron || typeInEnum == EnumTypeOfObject.Ghost || typeInEnum == EnumTypeOfObject.ButtonLaser) {
                itemType.numberOfCircle = app.model.numberOfCirclesInLevel;
                app.model.numberOfCirclesInLevel++;
            }
            // The first circle is not counted, and its collider is disabled.
            if (typeInEnum == EnumTypeOfObject.FirstCircle) {
                app.model.firstCircle = finalObject;
                finalObject.GetComponent<CircleCollider2D>().enabled = false;
            }

            if (typeInEnum == EnumTypeOfObject.Reflector) {
                if (item.SelectNodes("ReflectorRot").Count > 0) {
                    finalObject.transform.Rotate(getVector3(item.SelectSingleNode("ReflectorRot").InnerText));
                }
            }

            if (typeInEnum == EnumTypeOfObject.Laser) {
                Vector3 start = getVector3(item.SelectSingleNode("LaserPos1").InnerText);
                Vector3 end = getVector3(item.SelectSingleNode("LaserPos2").InnerText);
                // The laser body sits midway between its ends, and children 1 and 2 are the end
                // points. Ends at (0,0,0) and (4,2,0) put it at (2,1,0).
                finalObject.transform.position = Vector3.Lerp(start, end, 0.5f);
                finalObject.transform.GetChild(1).transform.position = getVector3(item.SelectSingleNode("LaserPos1").InnerText);
                finalObject.transform.GetChild(2).transform.position = getVector3(item.SelectSingleNode("LaserPos2").InnerText);
            }

            // Adds a Rotate component around the given centre. The velocity is read with a decimal
            // point, and the direction is read as an integer.
            if (item.SelectNodes("CenterOfRotating").Count > 0) {
                Rotate addComponent = finalObject.AddComponent<Rotate>();
                addComponent.centerOfRotating = getVector3(item.SelectSingleNode("CenterOfRotating").InnerText);
                addComponent.rotateVelocity = float.Parse(item.SelectSingleNode("RotateVelocity").InnerText, CultureInfo.InvariantCulture);
                addComponent.rotateDir = int.Parse(item.SelectSingleNode("RotateDir").InnerText);
            }

            if (item.SelectNodes("Waypoints").Count > 0) {
                SWS.splineMove sws = finalObject.AddComponent<SWS.splineMove>();
                // The i-th Waypoints node must contain a child named "Waypoint" followed by i.
                XmlNodeList waypoints = item.SelectNodes("Waypoints");

                // The path manager object is not parented under the level container. It is
                // registered with WaypointManager.
                GameObject pathManagerGo = new GameObject();
                SWS.PathManager pathManager = pathManagerGo.AddComponent<SWS.PathManager>();
                pathManagerGo.name = "pathManager";
                Transform[] transforms = new Transform[waypoints.Count];

                for (int i = 0; i < waypoints.Count; i++) {
                    XmlNode point = waypoints.Item(i);
                    GameObject waypoint = new GameObject();
                    waypoint.name = "Waypoint " + i;
                    waypoint.transform.position = getVector3(point.SelectSingleNode("Waypoint" + i).InnerText);
                    waypoint.transform.SetParent(pathManagerGo.transform);
                    transforms[i] = waypoint.transform;
                }
                pathManager.waypoints = transforms;
                SWS.WaypointManager.AddPath(pathManagerGo);
                
                sws.pathContainer = pathManager;
                sws.pathMode = DG.Tweening.PathMode.Ignore;
                sws.speed = float.Parse(item.SelectSingleNode("Speed").InnerText, CultureInfo.InvariantCulture);

                // A Loop value not in this list leaves the splineMove loop type at its default.
                string loop = item.SelectSingleNode("Loop").InnerText;
                if (loop == "yoyo") {
                    sws.loopType = SWS.splineMove.LoopType.yoyo;
                }
                else if (loop == "none") {
                    sws.loopType = SWS.splineMove.LoopType.none;
                }
                else if (loop == "pingPong") {
                    sws.loopType = SWS.splineMove.LoopType.pingPong;
                }
                else if (loop == "loop") {
                    sws.loopType = SWS.splineMove.LoopType.loop;
                }

                if (item.SelectNodes("StartPoint").Count > 0) {
                    sws.startPoint = int.Parse(item.SelectSingleNode("StartPoint").InnerText);
                }

                if (item.SelectNodes("drawCurved").Count > 0) {
                    int curved = int.Parse(item.SelectSingleNode("drawCurved").InnerText);
                    // A drawCurved of 1 draws the path curved; any other number draws it straight
                    // and makes the movement linear.
                    if (curved == 1) {
                        pathManager.drawCurved = true;
                    }
                    else {
                        pathManager.drawCurved = false;
                        sws.pathType = DG.Tweening.PathType.Linear;
                    }
                }

            }

            finalObject.name = item.SelectSingleNode("Name").InnerText;
            Vector3 position = getVector3(item.SelectSingleNode("Transform.Position").InnerText);

            // Lasers keep the midpoint computed above and ignore Transform.Position.
            if (typeInEnum == EnumTypeOfObject.Laser) {
                position = finalObject.transform.position;
            }

            finalObject.transform.position = position;
            
            // StartPos is recorded before Init is called on the item.
            itemType.StartPos = position;
            itemType.Init();
            finalObject.transform.SetParent(itemsObject.transform);

            // Items stay inactive until StartNewLevel or InitLevel activates them.
            finalObject.SetActive(false);

            createdItems.Add(finalObject);
        }

        return createdItems;
    }

    /// <summary>
    /// Parses text like "(1.5,2,0)": the first and last characters are dropped, then the rest is
    /// split on commas. The numbers are read with a decimal point, whatever the device's culture.
    /// </summary>
    public Vector3 getVector3(string rString) {
        // Text with fewer than three comma-separated parts throws at the index access.
        string[] temp = rString.Substring(1, rString.Length - 2).Split(',');
        float x = float.Parse(temp[0], CultureInfo.InvariantCulture);
        float y = float.Parse(temp[1], CultureInfo.InvariantCulture);
        float z = float.Parse(temp[2], CultureInfo.InvariantCulture);
        return new Vector3(x, y, z);
    }
}
