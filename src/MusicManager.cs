/*
 * Plays game audio in response to MVC notifications. Start begins the background music and
 * restores the saved mute state, Mute and MuteWithButton switch all audio on or off and persist
 * the choice, and OnNotification maps each game event to a clip on soundSource. Jump sounds work
 * in two steps: a jump event starts the held clip, and a jumpup event stops it and plays one of
 * four random jump clips.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using thelab.mvc;

public class MusicManager : Controller<TeldefenApp>
{
    public AudioListener audioListener;
    
    public AudioSource musicSource;
    
    public AudioSource musicLoopSource;
    
    public AudioSource soundSource;
    public AudioClip[] musicLoop;    
    public AudioClip music;

    public AudioClip winsound;

    public AudioClip jumpHold; 
    
    public AudioClip jump1;
    
    public AudioClip jump2;

    public AudioClip jump3;

    public AudioClip jump4; 
    
    public AudioClip bombDead1;
    
    public AudioClip bombDead2;
    
    public AudioClip laserDead1;
    
    public AudioClip laserDead2;

    public AudioClip lost;
    
    public AudioClip newlevelsound;

    public AudioClip boostSlow;
    
    public AudioClip boostRewind;

    public AudioClip boostEraser;

    public AudioClip jumpOnSuper;
    
    public AudioClip jumpOnReflector;
    
    public AudioClip jumpOnFreeze;
    
    public AudioClip jumpOnSpeed;
    
    public AudioClip jumpOnMagnet;
    
    /// <summary>
    /// PlayerPrefs key that holds 1 when muted and 0 otherwise; a missing key means unmuted.
    /// </summary>
    public const string PP_MUTE = "musicMute";

    public SwipeSpriteButton soundIcon;

    private bool isMusicOn = true;
    private bool isSoundOn = true;

    // Use this for initialization
    void Start()
    {
        musicSource.clip = music;
        musicSource.Play();
        // Applied after Play, so a saved mute pauses the music that has just started.
        if (PlayerPrefs.GetInt(PP_MUTE, 0) == 1)
            Mute(true);
    }

    IEnumerator PlayMusic()
    {
        musicLoopSource.loop = true;
        int i = Random.Range(0, musicLoop.Length);
        musicLoopSource.clip = musicLoop[i];
        musicLoopSource.Play();
        yield return null;
    }

    public void Mute(bool muteOn)
    {
        // AudioListener.pause is static and pauses the game's audio as a whole rather than one
        // source.
        AudioListener.pause = muteOn;
        soundIcon.Change(muteOn);
        PlayerPrefs.SetInt(PP_MUTE, muteOn?1:0);
        isMusicOn = !muteOn;
    }

    public void MuteWithButton()
    {
        // Toggles: while music is on, isMusicOn is true, so Mute(true) silences it; the next press
        // passes false and restores sound.
        Mute(isMusicOn);
    }
    /// <summary>
    /// The case strings must equal the Events values that senders use.
    /// </summary>
    public override void OnNotification(string p_event, Object p_target, params object[] p_data)
    {
        switch (p_event)
        {          
            case "win":
                soundSource.PlayOneShot(winsound);
                break;
            case "ground":
                // p_data[0] must be the GameObject landed on; its tag picks the clip, and other
                // tags, such as plain circles, play nothing.
                switch ((p_data[0] as GameObject).tag)
                {
                    case "superCircles":
                       soundSource.PlayOneShot(jumpOnSuper);
                        break;
                    case "freezeCircles":
                        soundSource.PlayOneShot(jumpOnFreeze);
                        break;
                    case "speedCircles":
                        soundSource.PlayOneShot(jumpOnSpeed);
                        break;
                    
                }
                break;
                
            case "magnet":
                soundSource.PlayOneShot(jumpOnMagnet);
                break;
            case "reflectorTouched":
                soundSource.PlayOneShot(jumpOnReflector);
                break;
            case "jump":
                // Plays through clip rather than PlayOneShot so that the Stop call on jumpup can
                // cut the held sound.
                soundSource.clip = jumpHold;
                soundSource.Play();
                break;

            case "jumpup":
                soundSource.Stop();
                // Integer Random.Range excludes its maximum, so this yields 0 to 3, one value per
                // jump clip.
                switch(UnityEngine.Random.Range(0,4))
                {
                     case 0:
                        soundSource.PlayOneShot(jump1);
                    break;
                       case 1:
                        soundSource.PlayOneShot(jump2);
                    break;
                       case 2:
                        soundSource.PlayOneShot(jump3);
                    break; 
                         case 3:
                        soundSource.PlayOneShot(jump4);
                    break;
                    }
            break;
            case "hitenemy":

                // Here p_data[0] is a tag string, compared with the bomb and laser tag values; any
                // other enemy plays nothing.
                var nameOfEnemy = (string)p_data[0];
                if (nameOfEnemy == "bombs")
                {
                    switch (UnityEngine.Random.Range(0, 2))
                    {
                        case 0:
                            soundSource.PlayOneShot(bombDead1);
                            break;
                        case 1:
                            soundSource.PlayOneShot(bombDead2);
                            break;
                    }
                }

                else if (nameOfEnemy == "lasers")
                {
                    switch (UnityEngine.Random.Range(0, 2))
                    {
                        case 0:
                            soundSource.PlayOneShot(laserDead1);
                            break;
                        case 1:
                            soundSource.PlayOneShot(laserDead2);
                            break;
                    }
                }
                break;
            case "lost":
                // Stops any held jump sound before the losing clip plays.
                soundSource.Stop();
                soundSource.PlayOneShot(lost);
                break;
            // Of the boost events, only rewind start, erase and slow start have sounds here.
            case "rewindStart":
                soundSource.PlayOneShot(boostRewind);
                break;
            case "erase":
                soundSource.PlayOneShot(boostEraser);
                break;
            case "slowStart":
                soundSource.PlayOneShot(boostSlow);
                break;
        }
    }

    
}
