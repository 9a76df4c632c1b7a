/*
 * Holds shared level state, tuning values, sprites, colour palettes and localisation tables as
 * inspector-set fields. Other classes read and write these fields directly; for example,
 * RecruitsWinPanel reads the level items, the level and map numbers, and both colour tables.
 */
using System;
using System.Collections.Generic;
using thelab.mvc;
using UnityEngine;

public class ModelTeldefen : Model<TeldefenApp>
{
    [Header("References Of Level")]
    public int currrentNumberOfLevel;

    public GameObject currentCircle;
    public GameObject firstCircle;

    [Header("Time Level Parameters")]
   
    public float timeAnimationBomb;
    public float timeOfDeadScreen;

    [Header("Ball Parameters")]
    
    public float ForceOfJump = 30f;

    public ControllerKnopka dot;
 
    /// <summary>
    /// Items of the current level; RecruitsWinPanel turns each one that is not a bomb, laser,
    /// reflector or Knopka into a warrior.
    /// </summary>
    public List<GameObject> currentLevelItems;
    public int numberOfCirclesInLevel;
    public GameObject currentLevelItemsObject;
    public int currentNumberOfMap;
    public int levelsBetweenBgs;

    public bool GameInProgress;
    public bool Pause;

    public Vector3 startPosOfBall;
    public float TotalAngleOfDot;
    public int StarsOnLevel;

    public bool isFreeze;
    public bool isGravityUpsideDown;
    public bool isLaserOff;
    public float rotateVelocity;

    public float SpeedRotatingMultiplier;

    public int NumberOfSuperJumps;


    [Header("Circle Colors")]
    public Sprite normalEyeSprite;

    [Header("Circle Colors")]
    public Sprite holdJumpEyeSprite;

    [Header("Circle Colors")]
    public Sprite normalMouthSprite;

    [Header("Circle Colors")]
    public Sprite holdMouthSprite;

    [Header("Circle Colors")]
    public Sprite jumpMouthSprite;

    public int numberOfSeconMap;
	[Serializable]
    public class ColorOfMap
    {
        public Color[] colors;
    }

    /// <summary>
    /// Indexed by map number, then by an item's indexOfColor. RecruitsWinPanel uses the last entry
    /// for map numbers past the end and keeps three saved counters per entry.
    /// </summary>
    public ColorOfMap[] colorsOfMapIn;
    public ColorOfMap[] colorsOfMapOut;

    [Header("Constants")]
    
    public float SpeedOfBombWithMagnet;
    public float GhostFade;

    public float NUMBER_OF_ROTATES_TO_GET_2STAR;
    public float NUMBER_OF_ROTATES_TO_GET_3STAR;

    [Header("Localization")]

    public CONST_STRING_MANAGER RUS;
    [Header("Localization")]
    public CONST_STRING_MANAGER ENG;
    public CONST_STRING_MANAGER LOCAL;
   

}
