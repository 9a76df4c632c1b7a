/// <summary>
/// Event names and GameObject tags. Listeners such as MusicManager compare against the literal
/// strings, so changing a value here means changing those literals and the editor tags too. MAGNET
/// is sent by Magnet. TAGBOMB and TAGLASER also serve as the "hitenemy" payload.
/// </summary>
public class Events
{
    
    /// <summary>
    /// Use this STARTING new Level, to create new objects in it, avatar hero etc.
    /// </summary>
    public const string START_NEW_LEVEL = "start_new_level";

    /// <summary>
    /// Use this for STARTING GAME;
    /// </summary>
    public const string START = "start";
 
    /// <summary>
    /// Use this action for initializing current level (map)
    /// </summary>
    public const string INIT_LEVEL = "initLevel";

    /// <summary>
    /// Use this for animating 
    /// </summary>
    public const string ANIMATION = "animaton";

    /// <summary>
    /// Use this for restarting GAME CYCLE after player won
    /// </summary>
    public const string PLAY = "play";
    
    /// <summary>
    /// Use this for rotating locomotives in move in level.
    /// </summary>
    public const string ROTATE = "rotate";

    /// <summary>
    /// Use this for activating jumping action, when the player is on the ground and he can jump.
    /// </summary>
    public const string JUMP = "jump";
    
    /// <summary>
    /// use this for notification for everybody, when player jumps up;
    /// </summary>
    public const string JUMPUP = "jumpup";
    
    /// <summary>
    /// Use this for notification for everybody, when player in the air;
    /// </summary>
    public const string AIR = "air";
    
    /// <summary>
    /// Use this for notification for everybody, when player on the ground;
    /// </summary>
    public const string GROUND = "ground";

    /// <summary>
    /// Use this for Pause;
    /// </summary>
    public const string PAUSE = "pause";
    
    /// <summary>
    /// Use this for Unpause;
    /// </summary>
    public const string UNPAUSE = "unpause";
    
    /// <summary>
    /// Use this for showing Losing Screen;
    /// </summary>
    public const string LOST = "lost";
    
    /// <summary>
    /// Use this for showing Win Screen;
    /// </summary>
    public const string WIN = "win";
    
    /// <summary>
    /// Use this for getting a message from deadzone
    /// </summary>
    public const string HITENEMY = "hitenemy";
    
    /// <summary>
    /// Use this after LOSING
    /// </summary>
    public const string RESTART = "restart";
    
    /// <summary>
    /// Use this for killing circle when ball cross it
    /// </summary>
    public const string KILLCIRCLE = "killcircle";
    
    /// <summary>
    /// Use this for Freeze the LOCOMOTIVE
    /// </summary>
    public const string FREEZE = "freeze";

    /// <summary>
    /// Use this for UNfreezing the LOCOMOTIVE
    /// </summary>
    public const string UNFREEZE = "unfreeze";
    
    /// <summary>
    /// Use this for ACTIVATING BoostRewind
    /// </summary>
    public const string REWIND_BOOST = "rewindBoost";
    
    /// <summary>
    /// Use this for START REWIND
    /// </summary>
    public const string REWIND_START = "rewindStart";

    /// <summary>
    /// MusicManager reacts only to REWIND_START, so this event plays no sound.
    /// </summary>
    public const string REWIND = "rewind";
    /// <summary>
    /// Use this for FINISHING REWIND
    /// </summary>
    public const string REWIND_OFF = "rewindOff";

    /// <summary>
    /// Use this for slowing TIME, BoostSlow
    /// </summary>
    public const string SLOW_START = "slowStart";
    
    /// <summary>
    /// Use this for disabling BOOST SLOW
    /// </summary>
    public const string SLOWDISABLE = "slowDis";
    
    /// <summary>
    /// Use this for FINISHING BOOST SLOW
    /// </summary>
    public const string SLOWENABLE = "slowEn";
    
    /// <summary>
    /// Use this for erasing bombs in LEVEL
    /// </summary>
    public const string ERASE = "erase";
    
    /// <summary>
    /// Use this for turning on Magnetic Force
    /// </summary>
    public const string MAGNET = "magnet";

    
    /// <summary>
    /// MusicManager has no case for this, so it is silent.
    /// </summary>
    public const string GRAVITYCHANGE = "gravityChange";
    
    /// <summary>
    /// MusicManager plays jumpOnReflector for this event.
    /// </summary>
    public const string REFLECTORTOUCHED = "reflectorTouched";
    
    /// <summary>
    /// No sound is tied to this event in MusicManager.
    /// </summary>
    public const string GHOST = "ghost";

    /// <summary>
    /// No sound is tied to this event in MusicManager.
    /// </summary>
    public const string LASER_BUTTON = "laserButton";
    
     /// <summary>
    /// Use this for setting to gameObject Tag circles. 
    /// </summary>
    public const string TAGCIRCLE = "circles";

    /// <summary>
    /// Use this for setting to gameObject Tag Freeze circles;
    /// </summary>
    public const string TAGFREEZECIRCLE = "freezeCircles";

    /// <summary>
    /// Use this for setting to gameObject Tag Magnet Circle;
    /// </summary>
    public const string TAGMAGNETCIRCLE = "magnetCircles";

    /// <summary>
    /// Use this for setting to gameObject Tag Super Circle;
    /// </summary>
    public const string TAGSUPERCIRCLE = "superCircles";
    
    /// <summary>
    /// Use this for setting to gameObject Tag Speed Circle;
    /// </summary>
    public const string TAGSPEEDCIRCLE = "speedCircles";

    /// <summary>
    /// Use this for setting to gameObject Tag Laser;
    /// </summary>
    public const string TAGLASER = "lasers";
    
    /// <summary>
    /// Use this for setting to gameObject Tag Bomb;
    /// </summary>
    public const string TAGBOMB = "bombs";

    /// <summary>
    /// Use this for setting to gameObject Tag Reflector;
    /// </summary>
    public const string TAGREFLECTOR = "reflectors";
    
   
}

/// <summary>
/// GameObject tags that collision code switches on.
/// </summary>
public static class Tags
{
    /// <summary>
    /// The ball's tag, as Magnet and ControllerCircle compare it.
    /// </summary>
    public const string BALL = "ball";
}
