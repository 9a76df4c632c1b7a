/*
 * Defines a level object that remembers its start position and scale, can drive an optional
 * splineMove component along a waypoint path, and reacts to game notifications. Init must run
 * before AnimateStart and the "start" notification, because it captures the scale and the spline
 * start point that those later restore. OnNotification returns the object to its start on "start"
 * and pauses or resumes the spline for freeze and pause events, using app.model.isFreeze to
 * decide. The static getType, getString and getObject translate between string keys,
 * EnumTypeOfObject values and prefabs loaded from Resources under "Items/".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using thelab.mvc;
using UnityEngine;
using DG.Tweening;

public class TypeOfObject : Controller<TeldefenApp>
{
	/// <summary>
	/// Chooses the behaviour below: Knopka objects snap to StartPos instead of scaling in, and
	/// Laser objects turn their children 1 and 2 instead of the whole transform.
	/// </summary>
	public EnumTypeOfObject type;
	/// <summary>
	/// Position written back on "start", and for Knopka also in Init and AnimateStart.
	/// </summary>
	public Vector3 StartPos;
	/// <summary>
	/// Captured in Init; until then it is Vector3.zero, so AnimateStart would tween the object to
	/// zero size.
	/// </summary>
	Vector3 StartScale;
    bool isAnimate = true;

    /// <summary>
    /// String keys that getType and getString map to and from EnumTypeOfObject; BALL pairs with
    /// Knopka.
    /// </summary>
    public const string BALL = "Ball";
    public const string FIRST_CIRCLE = "FirstCircle";
    public const string CIRCLE = "Circle1";
    public const string BOMB = "Bomb";
    public const string LASER = "Laser";
    public const string FREEZE = "Circle-Freeze";
    public const string SPEED_CIRCLE = "SpeedCircle";
    public const string SUPER_CIRCLE = "SuperCircle";
    public const string REFLECTOR = "Reflector";
    public const string MAGNET = "Magnet";
    public const string GRAVITRON = "Gravitron";
    public const string GHOST = "Ghost";
    public const string BUTTONLASER = "ButtonLaser";

    SWS.splineMove _splineMove;
	Rotate _rotate;
	/// <summary>
	/// Waypoint index the spline started from, read in Init and written back on "start" so every
	/// restart begins at the same waypoint.
	/// </summary>
	int _splineStartPoint;
    public int numberOfCircle;
    /// <summary>
    /// Position recorded on each "jump" notification.
    /// </summary>
    Vector3 lastPos;

    /// <summary>
    /// Set by AnimateUpsideDown; on "start" a true value makes the object rotate back to zero.
    /// </summary>
    bool isUpsideDown;

    public int indexOfColor;


    /// <summary>
    /// Caches scale, the splineMove component (which may be absent, hence every later null check)
    /// and its start waypoint.
    /// </summary>
    public void Init()
	{
		StartScale = transform.localScale;
		_splineMove = GetComponent<SWS.splineMove>();
		if (_splineMove != null)
		{
			_splineStartPoint = _splineMove.startPoint;
		}

        if (type == EnumTypeOfObject.Knopka)
		{
			transform.position = StartPos;
		}
	}

	/// <summary>
	/// Knopka snaps to StartPos and waits one frame; other types start at zero scale and tween to
	/// StartScale over 0.2 s. The coroutine ends after 0.1 s, so a caller that waits on it resumes
	/// while the tween is still halfway.
	/// </summary>
	public IEnumerator AnimateStart()
	{
		if (type == EnumTypeOfObject.Knopka)
		{
			transform.position = StartPos;
            isAnimate = false;
            yield return null;
		}
		else
		{
            transform.localScale = Vector3.zero;
            isAnimate = false;
            transform.DOScale(StartScale, 0.2f);
            yield return new WaitForSeconds(0.1f);
        }
	}

    public override void OnNotification(string p_event, UnityEngine.Object p_target, params object[] p_data)
    {
        switch (p_event)
        {
            case "start_new_level":
                
                break;
            // startPoint and reverse are set before ResetToStart so the reset uses the captured
            // waypoint and forward direction, not wherever the last run stopped.
            case "start":
                transform.position = StartPos;
                if (_splineMove != null)
                {
                    _splineMove.startPoint = _splineStartPoint;
                    _splineMove.reverse = false;
                    _splineMove.ResetToStart();
                    _splineMove.StartMove();
                }

                if (isUpsideDown)
                {
                    // Laser turns its two children back over 0.2 s; other types snap back with a
                    // zero-length tween.
                    if (type == EnumTypeOfObject.Laser)
                    {
                        transform.GetChild(1).DORotate(Vector3.forward * 0, 0.2f);
                        transform.GetChild(2).DORotate(Vector3.forward * 0, 0.2f);
                    }
                    else
                    {
                        transform.DORotate(Vector3.forward * 0, 0);
                    }

                }
                break;
            case "freeze":
                // Reads the model flag at notification time: true pauses the spline, false resumes
                // it.
                if(app.model.isFreeze)
                {
                   if(_splineMove != null)
                   _splineMove.Pause();
                }
                else
                {
                  if (_splineMove != null)
                   _splineMove.Resume();
                }
                break;
            case "pause":
                if (_splineMove != null)
                    _splineMove.Pause();
                break;
            case "unpause":
                // A pause that ends while freeze is active leaves the spline paused until a
                // "freeze" notification arrives with isFreeze false.
                if (!app.model.isFreeze)
                {
                    if (_splineMove != null)
                        _splineMove.Resume();
                }
                break;
            case "gravityChange":

                break;
            case "jump":
                lastPos = gameObject.transform.position;
                break;
        }
    }

    /// <summary>
    /// Coroutine that swaps the path for a two-point path from newPoint to waypoint nextPoint,
    /// wrapped by modulo (6 waypoints, nextPoint 7 gives index 1). Once the object is within 0.1
    /// units of that waypoint, it restores the original waypoints, destroys the temporary point and
    /// restarts from that waypoint.
    /// </summary>
    IEnumerator SetTemporaryPath(SWS.splineMove spline, int nextPoint, Vector3 newPoint, bool isReversed)
    {
        var path = spline.pathContainer;
        var oldPoints = path.waypoints;

        // Index 0 is a new GameObject placed at newPoint as the start, and index 1 is the real
        // waypoint being joined.
        var newPoints = new Transform[2];
        if (!isReversed)
        {
            newPoints[1] = path.waypoints[nextPoint % path.waypoints.Length];
            newPoints[0] = new GameObject().transform;
            newPoints[0].position = newPoint;
        }
        else
        {
            newPoints[1] = path.waypoints[nextPoint % path.waypoints.Length];
            newPoints[0] = new GameObject().transform;
            newPoints[0].position = newPoint;
        }

        path.waypoints = newPoints;
        spline.pathContainer = path;
        spline.ResetToStart();
        spline.StartMove();

        // Vector2.Distance converts both positions to Vector2, so only x and y count toward the
        // 0.1 threshold.
        while (Vector2.Distance(spline.gameObject.transform.position, newPoints[1].position) > 0.1f)
            yield return null;

            spline.Stop();
        path.waypoints = oldPoints;
        Destroy(newPoints[0].gameObject);
        spline.StartMove();
        // Set after the old waypoints are back, so the modulo uses the original path length rather
        // than 2.
        spline.startPoint = nextPoint % path.waypoints.Length;
        spline.ResetToStart();
        spline.StartMove();
    }

    /// <summary>
    /// Follows app.model.isGravityUpsideDown. Laser children tween to an absolute 180 or 0 over 0.2
    /// s. Other types turn by a relative 180 through Rotate, but go back by tweening to an absolute
    /// 0.
    /// </summary>
    void AnimateUpsideDown()
    {


        if (app.model.isGravityUpsideDown)
        {
            if (type == EnumTypeOfObject.Laser)
            {
                transform.GetChild(1).DORotate(Vector3.forward * (180), 0.2f);
                transform.GetChild(2).DORotate(Vector3.forward * (180), 0.2f);
                isUpsideDown = true;
            }
            else
            {
                transform.Rotate(Vector3.forward * (180));
                isUpsideDown = true;
            }
            
        }
        else
        {
            if (type == EnumTypeOfObject.Laser)
            {
                transform.GetChild(1).DORotate(Vector3.forward * (0), 0.2f);
                transform.GetChild(2).DORotate(Vector3.forward * ( 0), 0.2f);
                isUpsideDown = false;
            }
            else
            {
                isUpsideDown = false;
                transform.DORotate(Vector3.forward * 0, 0.2f);
            }

        }
    }

	/// <summary>
	/// Any string that matches no key, including null, falls through to the Circle default; for
	/// example "Circle-Freeze" gives Freeze.
	/// </summary>
	public static EnumTypeOfObject getType(string s)
	{
		EnumTypeOfObject t = EnumTypeOfObject.Circle;
		switch (s) {
		case BALL:
			t = EnumTypeOfObject.Knopka;
			break;
            case FIRST_CIRCLE:
                t = EnumTypeOfObject.FirstCircle;
                break;
		case CIRCLE:
			t = EnumTypeOfObject.Circle;
			break;
		case BOMB:
			t = EnumTypeOfObject.Bomb;
			break;
		case LASER:
			t = EnumTypeOfObject.Laser;
			break;
		case FREEZE:
                t = EnumTypeOfObject.Freeze;
			break;
		case SPEED_CIRCLE:
			t = EnumTypeOfObject.SpeedCircle;
			break;
		case SUPER_CIRCLE:
			t = EnumTypeOfObject.SuperCircle;
			break;
		case REFLECTOR:
			t = EnumTypeOfObject.Reflector;
			break;
		case MAGNET:
			t = EnumTypeOfObject.Magnet;
			break;
		case GRAVITRON:
			t = EnumTypeOfObject.Gravitron;
			break;
		case GHOST:
			t = EnumTypeOfObject.Ghost;
			break;
            case BUTTONLASER:
                t = EnumTypeOfObject.ButtonLaser;
                break;
        }
		return t;
	}

	/// <summary>
	/// Inverse of getType; a type with no case here returns string.Empty.
	/// </summary>
	public string getString()
	{
		string s = string.Empty;
		switch (type) {
		case EnumTypeOfObject.Knopka:
			s = BALL;
			break;
		case EnumTypeOfObject.FirstCircle:
			s = FIRST_CIRCLE;
			break;
		case EnumTypeOfObject.Circle:
			s = CIRCLE;
			break;
		case EnumTypeOfObject.Laser:
			s = LASER;
			break;
		case EnumTypeOfObject.Bomb:
			s = BOMB;
			break;
		case EnumTypeOfObject.Freeze:
			s = FREEZE;
			break;
		case EnumTypeOfObject.SpeedCircle:
			s = SPEED_CIRCLE;
			break;
		case EnumTypeOfObject.SuperCircle:
			s = SUPER_CIRCLE;
			break;
		case EnumTypeOfObject.Reflector:
			s = REFLECTOR;
			break;
		case EnumTypeOfObject.Magnet:
			s = MAGNET;
			break;
		case EnumTypeOfObject.Gravitron:
			s = GRAVITRON;
			break;
		case EnumTypeOfObject.Ghost:
			s = GHOST;
			break;
            case EnumTypeOfObject.ButtonLaser:
                s = BUTTONLASER;
                break;
        }
		return s;
    }

	/// <summary>
	/// Resources.Load returns null when nothing exists at "Items/" plus t, and the as cast also
	/// gives null when the asset is not a GameObject.
	/// </summary>
	public static GameObject getObject(string t)
	{
		string path = "Items/" + t ;
		return Resources.Load(path) as GameObject;
	}
}
