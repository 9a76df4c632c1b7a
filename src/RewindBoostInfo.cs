/*
 * Saves the game state at each jump and puts it back when the player spends a rewind boost. On
 * "jump", RememberNewStep captures the circle left, the dot position, every level item position
 * and each moving spline's state, and AddNewStep commits these and the world flags to the live
 * fields; a later "ground" shows the rewind button. RewindBoostClicked spends a boost and runs
 * AnimateCameraEffect, which calls Rewind partway through the effect. Rewind restores items,
 * splines and flags, then RewindStart announces "rewindStart" and pops the restored circle off
 * circles, which works as a stack of circles jumped from.
 */
using thelab.mvc;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.Serialization;

public class RewindBoostInfo : Controller<TeldefenApp>
{
    public GameObject Plus;
    public GameObject rewindButton;
    public Animator Shop;

    /// <summary>
    /// Item positions from the last commit, in the order of app.model.currentLevelItems; Rewind
    /// writes them back by index, so each current item needs an entry here.
    /// </summary>
    private List<Vector2> _PosOfObjects;
    /// <summary>
    /// Circles jumped from, newest last; Rewind restores the last one and RewindStart removes it,
    /// so each rewind goes back one jump.
    /// </summary>
    public List<GameObject> circles;
    public List<GameObject> erasedObjects;
    [Header("Info")]
    public bool wasRestarted = true;
    private Vector2 positionOfDot;
    private List<int> _SplineCurrentPoints;

    private Transform dot;
    public bool wasRewinded;
    /// <summary>
    /// Counts landings after a restart, and once it passes 1 the restart phase ends. A new level
    /// sets it to 2, so the first landing makes it 3 and clears wasRestarted at once; starting from
    /// 0 it takes two landings.
    /// </summary>
    public int groundCircleCount = 0;
    private GameObject currentCircle;
    [FormerlySerializedAs("VHCr")]
    public CameraFilterPack_TV_VHS_Rewind vhsRewind;
    [FormerlySerializedAs("VHCt")]
    public CameraFilterPack_VHS_Tracking vhsTracking;
    private bool isRewindedGround;
    private bool _resetPath;

    private bool isSlowed;
    
    /// <summary>
    /// Set by a jump and cleared by a new level, a restart with data or a rewind; decides whether a
    /// landing offers the rewind or trims the history.
    /// </summary>
    private bool _readyToRewind = false;

    private void Start ()
    {
        _SplineCurrentPoints = new List<int>();
        erasedObjects = new List<GameObject>();
    }

    /// <summary>
    /// World flags at the last commit; Rewind compares each one with the model and sends the
    /// matching notification where they differ.
    /// </summary>
    private Step _lastStep;

    private GameObject _newCurrentCircle;
    private Vector3 _newPositionOfDot;
    private List<Vector2> _newPosOfObjects;
    private List<SplineInfo> _newSplines;
    private List<SplineInfo> _Splines;

    public override void OnNotification(string p_event, Object p_target, params object[] p_data)
    {
        switch (p_event)
        {
            case "start_new_level":
                app.controller.ui.RewindBoost.SetActive(false);
                groundCircleCount = 2;
                wasRestarted = true;
                _readyToRewind = false;
                break;
            case "start":
                CheckQuantityBoost();
                break;

            case "slowStart":
                isSlowed = true;
                break;
            case "erase":
                erasedObjects.Add((GameObject)p_data[1]);
                break;

            case "jump":
                isSlowed = false;
                app.controller.ui.RewindBoost.SetActive(false);
                RememberNewStep();
                AddNewStep();

                // During the restart phase only the newest circle is kept, dropping circles from
                // before the restart.
                if (wasRestarted)
                {
                    CleanCircles();
                }

                _readyToRewind = true;
                break;
            case "ground":

                if(wasRestarted)
                {
                    groundCircleCount++;
                }


                if (groundCircleCount > 1)
                {
                    wasRestarted = false;
                    groundCircleCount = 0;
                }

                // A landing after a recorded jump shows the rewind button; otherwise the button is
                // hidden and the history trimmed.
                if (_readyToRewind)
                {
                    app.controller.ui.RewindBoost.SetActive(true);
                }
                else
                {
                    app.controller.ui.RewindBoost.SetActive(false);
                    CleanCircles();
                }

                break;
            case "hitenemy":
                // Without RememberNewStep this recommits the pending snapshot from the last jump,
                // pushing its circle onto circles again and taking the world flags as the model
                // has them now.
                if(app.model.dot.isRotating)
                    AddNewStep();
                break;
            case "restart":
                // Only a restart that carries data hides the button and primes groundCircleCount;
                // a bare restart just marks the restart phase.
                if (p_data.Length > 0)
                {
                    app.controller.ui.RewindBoost.SetActive(false);
                    groundCircleCount = 2;
                    _readyToRewind = false;
                }

                wasRestarted = true;
                _resetPath = true;
                break;
        }
    }


    private void RememberNewStep()
    {
        _newSplines = new List<SplineInfo>();
        _newCurrentCircle = app.model.currentCircle;
        _newPositionOfDot = app.model.dot.transform.position;
        _newPosOfObjects = new List<Vector2>();
        for (int i = 0; i < app.model.currentLevelItems.Count; i++)
        {
            _newPosOfObjects.Add(app.model.currentLevelItems[i].transform.position);
            SWS.splineMove s = app.model.currentLevelItems[i].GetComponent<SWS.splineMove>();
            if (s != null)
            {
                // Stores one past currentPoint, the waypoint the mover heads to next;
                // SetTemporaryPath wraps it with a modulo.
                _newSplines.Add(new SplineInfo(s, app.model.currentLevelItems[i].transform.position, s.currentPoint + 1));
            }
        }
    }

    private void AddNewStep()
    {
        circles.Add(_newCurrentCircle);

        _Splines = _newSplines;
        positionOfDot = _newPositionOfDot;
        _PosOfObjects = _newPosOfObjects;


        _lastStep.isFreeze = app.model.isFreeze;
        _lastStep.isGravityUpsideDown = app.model.isGravityUpsideDown;
        _lastStep.isLaserOff = app.model.isLaserOff;
        _lastStep.isImmortal = app.model.dot.isImmortal;
        _lastStep.immortalStep = app.model.dot.immortalStep;

    }

    /// <summary>
    /// Clears erased objects and cuts circles down to its last entry, so [A, B, C] becomes [C]; if
    /// that last circle has been destroyed, the list ends up empty.
    /// </summary>
    private void CleanCircles()
    {
        erasedObjects.Clear();
        if (circles.Count > 0)
        {
            GameObject last = circles[circles.Count - 1];
            circles.Clear();
            if (last != null)
                circles.Add(last);
        }
    }

    public void CheckQuantityBoost()
    {
        if (Constants.Instance.rewindBoost <= 0)
            Plus.SetActive(true);
        else
            Plus.SetActive(false);
    }


    /// <summary>
    /// Needs a game in progress. With boosts but no circles nothing happens, not even the shop;
    /// otherwise the boost is spent before the effect starts.
    /// </summary>
    public void RewindBoostClicked()
    {
        if (app.model.GameInProgress == false)
            return;


        if (Constants.Instance.rewindBoost > 0)
        {
            if(circles.Count > 0)
            {

                app.controller.ui.RewindBoost.SetActive(false);

                Constants.Instance.ChangeRewindBoost(-1);
                CheckQuantityBoost();
                app.controller.ui.UpdateBoostInfo();

                StartCoroutine(AnimateCameraEffect());
            }

        }
        else
        {
            app.controller.ui.ShowPanel(Shop);
        }
    }

    private void Rewind()
    {
        DOTween.Kill("ghost");
        for (int i = 0; i < circles.Count; i++)
        {
            circles[i].SetActive(false);
        }
        for (int i = 0; i < erasedObjects.Count; i++)
        {
            erasedObjects[i].SetActive(false);
        }

        for (int i = 0; i < app.model.currentLevelItems.Count; i++)
        {
            app.model.currentLevelItems[i].transform.position = _PosOfObjects[i];
        }
        app.model.dot.transform.parent = transform;

        app.model.dot.gameObject.SetActive(true);

        // A slow started since the last jump is started again through SlowBoostInfo, which spends
        // no boost for it.
        if (isSlowed)
        {
            Notify("slowBoostClicked");
        }

        Debug.Log("immortalStep " + _lastStep.immortalStep + " " + _lastStep.isImmortal);

        if (_lastStep.isImmortal)
            app.model.dot.SetImmortalStep(_lastStep.immortalStep);
        else
            app.model.dot.MakeMortalAgain();


        // The restored circle is shown with its collider off; the type below comes from
        // app.model.currentCircle, not from this circle.
        GameObject currentCircle = circles[circles.Count - 1];
        currentCircle.SetActive(true);
        currentCircle.GetComponent<CircleCollider2D>().enabled = false;
        EnumTypeOfObject currentType = app.model.currentCircle.GetComponent<TypeOfObject>().type;

        // Laser button, freeze and gravity circles always send their notification; for other
        // circles each notification goes out only when the stored flag differs from the model, and
        // the stored flag then takes the model's value.
        if (currentType == EnumTypeOfObject.ButtonLaser)
        {
            _lastStep.isLaserOff = !app.model.isLaserOff;

            _lastStep.isLaserOff = app.model.isLaserOff;
            Notify("laserButton");
        }
        else if (_lastStep.isLaserOff != app.model.isLaserOff)
        {
            Notify("laserButton");
            _lastStep.isLaserOff = app.model.isLaserOff;
        }

        Debug.Log(currentType + "type");

        if (currentType == EnumTypeOfObject.Freeze)
        {
            _lastStep.isFreeze = !app.model.isFreeze;
            Notify("freeze");
        }
        else if (_lastStep.isFreeze != app.model.isFreeze)
        {
            Notify("freeze");
            _lastStep.isFreeze = app.model.isFreeze;
        }

        if (currentType == EnumTypeOfObject.Gravitron)
        {
            _lastStep.isGravityUpsideDown = !app.model.isGravityUpsideDown;
            _lastStep.isGravityUpsideDown = app.model.isGravityUpsideDown;
            Notify("gravityChange");
            
        }
        else if (_lastStep.isGravityUpsideDown != app.model.isGravityUpsideDown)
        {
            Notify("gravityChange");
            _lastStep.isGravityUpsideDown = app.model.isGravityUpsideDown;
        }

        if (app.model.isFreeze == false)
        {
            foreach (var i in _Splines)
                SetTemporaryPath(i);
        }

        
        RewindStart(currentCircle, positionOfDot);

    }

    /// <summary>
    /// Needs a non-empty circles list, which RewindBoostClicked checks; ends the restart phase and
    /// moves the last circle into currentCircle.
    /// </summary>
    private void RewindStart(GameObject circle, Vector2 dotPos)
    {
        Notify("rewindStart", circle, dotPos);
        wasRewinded = true;
        wasRestarted = false;
        groundCircleCount = 0;
        _readyToRewind = false;
        currentCircle = circles[circles.Count - 1];
        circles.RemoveAt(circles.Count - 1);
    }

    /// <summary>
    /// Stops the mover, puts it back at its saved position and tweens it at its own speed in a
    /// straight line to the saved next waypoint, then restarts the spline from there. With 5
    /// waypoints and a saved point of 5, 5 % 5 gives waypoint 0.
    /// </summary>
    private void SetTemporaryPath(SplineInfo s)
    {
        s.spline.Stop();
        s.spline.transform.position = s.curPos;

        TweenParams tp = new TweenParams();
        tp.SetSpeedBased();
        tp.SetEase(Ease.Linear);

        tp.OnComplete(delegate ()
        {
            s.spline.startPoint = s.nextSplinePoint % s.spline.pathContainer.waypoints.Length;
            s.spline.currentPoint = s.spline.startPoint;
            s.spline.StartMove();
        });

        s.spline.transform.DOMove(s.spline.pathContainer.waypoints[s.nextSplinePoint % s.spline.pathContainer.waypoints.Length].position, s.spline.speed).SetAs(tp);

    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so with Time.timeScale at 0.4 the 0.3-second wait lasts
    /// 0.75 real seconds.
    /// </summary>
    IEnumerator AnimateCameraEffect()
    {
        vhsTracking.enabled = true;
        yield return new WaitForSeconds(0.3f);
        Rewind();
        yield return new WaitForSeconds(0.1f);
        vhsTracking.enabled = false;
    }

    public class SplineInfo
    {
        public SWS.splineMove spline;
        public Vector3 curPos;
        public int nextSplinePoint;

        public SplineInfo(SWS.splineMove s, Vector3 pos, int point)
        {
            spline = s;
            curPos = pos;
            nextSplinePoint = point;
        }
    }

    struct Step
    {
        public bool isFreeze;
        public bool isGravityUpsideDown;
        public bool isLaserOff;
        public bool isImmortal;
        public int immortalStep;

    }
}
