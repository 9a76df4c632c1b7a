/*
 * Fills the win screen with one warrior icon per recruitable item of the finished level and keeps
 * lifetime recruit counts in PlayerPrefs. OnEnable does this only when the model's level number
 * differs from the last one handled. It loads the saved counters, lets GrabArmy and InstWarrior
 * colour the icons and add to the counters, starts AnimateShowing to reveal the icons one by one,
 * and saves the counters through RememberNewWarriors. Levels played before show their warriors at
 * 0.1 alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecruitsWinPanel : MonoBehaviour
{
    public ModelTeldefen model;
    public ControllerTeldefen controller;
    
    public Sprite[] headSprites;
    private Sprite defaultHead;
    
    public Image[] warriors;
    private ParticleSystem[] particles;

    private int _currentW;

    private int[][] circleColors;
    private int[] numberOfTypes;
    private int numberOfLevel;
    
    private bool _isUsed;


    // Use this for initialization
    void Awake()
    {
       // particles[i] belongs to warriors[i]; AnimateShowing relies on the two arrays sharing
       // indices.
       particles = new ParticleSystem[warriors.Length];
        for(int i = 0; i < warriors.Length; i++)
        {
            particles[i] = warriors[i].GetComponentInChildren<ParticleSystem>();
        }
        
    }

    void OnEnable()
    {
        if (defaultHead == null)
        {
            // Captured before InstWarrior swaps any head sprite, so circle warriors can get the
            // original head back.
            defaultHead = warriors[0].sprite;
        }

        // numberOfLevel starts at 0, and re-enabling the panel for the same level repeats nothing.
        if (model.currentLevelItems != null && numberOfLevel != model.currrentNumberOfLevel)
        {
            numberOfLevel = model.currrentNumberOfLevel;
            // Keys are the level number followed by played, so level 7 uses 7played; only the
            // first win sets _isUsed to false.
            if (!PlayerPrefs.HasKey(numberOfLevel+"played"))
            {
                PlayerPrefs.SetInt(numberOfLevel+"played", 1);
                _isUsed = false;
            }
            else
            {
                _isUsed = true;
            }
            // Indexed by EnumTypeOfObject values; only the seven recruit types are loaded and
            // saved, each under its enum name.
            numberOfTypes = new int[100];
            numberOfTypes[(int) EnumTypeOfObject.Freeze] = PlayerPrefs.GetInt(	EnumTypeOfObject.Freeze.ToString());
            numberOfTypes[(int) EnumTypeOfObject.SpeedCircle] = PlayerPrefs.GetInt(	EnumTypeOfObject.SpeedCircle.ToString());
            numberOfTypes[(int) EnumTypeOfObject.SuperCircle] = PlayerPrefs.GetInt(EnumTypeOfObject.SuperCircle.ToString());
            numberOfTypes[(int) EnumTypeOfObject.Magnet] = PlayerPrefs.GetInt(EnumTypeOfObject.Magnet.ToString());
            numberOfTypes[(int) EnumTypeOfObject.Gravitron] = PlayerPrefs.GetInt(EnumTypeOfObject.Gravitron.ToString());
            numberOfTypes[(int) EnumTypeOfObject.Ghost] = PlayerPrefs.GetInt(EnumTypeOfObject.Ghost.ToString());
            numberOfTypes[(int) EnumTypeOfObject.ButtonLaser] = PlayerPrefs.GetInt(EnumTypeOfObject.ButtonLaser.ToString());

            var length = model.colorsOfMapIn.Length;
            circleColors = new int[length][];
            for (int i = 0; i < length; i++)
            {
                circleColors[i] = new int[3];
                for (int j = 0; j < 3; j++)
                {
                    // Keys join Circle, the map index and the colour index, so map 1, colour 2
                    // reads Circle12.
                    circleColors[i][j] = PlayerPrefs.GetInt(EnumTypeOfObject.Circle.ToString() + i.ToString() +j.ToString());
                }   
            }
            
            
            
            GrabArmy();
            StartCoroutine(AnimateShowing());
            // Counters are saved right after GrabArmy has added this level's items, whether or not
            // _isUsed is true.
            RememberNewWarriors();
        }

    }

    private void GrabArmy()
    {
        _currentW = 0;
        foreach(var c in model.currentLevelItems)
        {
            var type = c.GetComponent<TypeOfObject>();
            // Bombs, lasers, reflectors and the ball are skipped. The number of other items must not
            // exceed warriors.Length.
            if(type.type != EnumTypeOfObject.Bomb && type.type != EnumTypeOfObject.Laser
                && type.type != EnumTypeOfObject.Reflector && type.type != EnumTypeOfObject.Knopka)
            {
                InstWarrior(type);
                _currentW++;
            }
        }

        // All warriors start hidden; AnimateShowing later activates the first _currentW of them.
        for(int i = 0; i < warriors.Length; i++)
        {
            warriors[i].gameObject.SetActive(false);
        }
    }

    private void InstWarrior(TypeOfObject t)
    {

        // Child 0 is the inner circle image, which is shown only for circle items.
        GameObject w = warriors[_currentW].transform.GetChild(0).gameObject;
        if (t.type == EnumTypeOfObject.Circle || t.type == EnumTypeOfObject.FirstCircle)
        {
            var number = model.currentNumberOfMap;

            // Map numbers past the colour tables reuse the last entry: with 5 entries, map 7 uses
            // entry 4.
            if(model.colorsOfMapIn.Length <= number)
                number = model.colorsOfMapIn.Length-1;
            if (_isUsed)
            {
                // The inner colour goes to the child and the outer colour to the warrior frame;
                // when the level's played key already existed, both are dimmed to 0.1 alpha.
                var color = model.colorsOfMapIn[number].colors[t.indexOfColor];
                color.a = 0.1f;
                w.GetComponent<Image>().color = color;
                color = model.colorsOfMapOut[number].colors[t.indexOfColor];
                color.a = 0.1f;
                warriors[_currentW].color =color;
            }
            else
            {
                w.GetComponent<Image>().color = model.colorsOfMapIn[number].colors[t.indexOfColor];
                warriors[_currentW].color =model.colorsOfMapOut[number].colors[t.indexOfColor];
            }
            
            w.SetActive(true);
            // Counts one more recruit of this colour on this map, indexed by the clamped map
            // number.
            circleColors[number][t.indexOfColor]++;
            warriors[_currentW].sprite = defaultHead;
        }
        else
        {
            numberOfTypes[(int)t.type]++;
            // headSprites starts at Freeze, so Freeze uses headSprites[0]. Non-circle warrior
            // types need a value of at least Freeze's.
            warriors[_currentW].sprite = headSprites[(int) t.type - (int) EnumTypeOfObject.Freeze];
            // Non-circle warriors show only their head sprite, tinted white.
            w.SetActive(false);
            var color = Color.white;
            if (_isUsed)
            {
                color.a = 0.1f;                
                warriors[_currentW].color = color ;
            }
            else
            {
                color.a = 1f;
                warriors[_currentW].color = color;
            }
        }
    }

    void OnDisable()
    {
        StopCoroutine("AnimateShowing");
    }
    
    IEnumerator AnimateShowing()

    {
        // Icons appear 1.1 s after the panel opens and 0.2 s apart; with three warriors, they show
        // at 1.1, 1.3 and 1.5 s.
        yield return new WaitForSeconds(1.1f);
        for(int i =0; i < _currentW; i++)
        {
            
            warriors[i].gameObject.SetActive(true);
            particles[i].Play();
           
            yield return new WaitForSeconds(0.2f);
        }
      
    }

    private void RememberNewWarriors()
    {
        // Writes back the same keys OnEnable read, so counts accumulate across levels.
        PlayerPrefs.SetInt(	EnumTypeOfObject.Freeze.ToString(), numberOfTypes[(int) EnumTypeOfObject.Freeze]);
        PlayerPrefs.SetInt(	EnumTypeOfObject.SpeedCircle.ToString(), numberOfTypes[(int) EnumTypeOfObject.SpeedCircle]);
        PlayerPrefs.SetInt(EnumTypeOfObject.SuperCircle.ToString(), numberOfTypes[(int) EnumTypeOfObject.SuperCircle]);
        PlayerPrefs.SetInt(EnumTypeOfObject.Magnet.ToString(), numberOfTypes[(int) EnumTypeOfObject.Magnet]);
        PlayerPrefs.SetInt(EnumTypeOfObject.Gravitron.ToString(), numberOfTypes[(int) EnumTypeOfObject.Gravitron]);
        PlayerPrefs.SetInt(EnumTypeOfObject.Ghost.ToString(), numberOfTypes[(int) EnumTypeOfObject.Ghost]);
        PlayerPrefs.SetInt(EnumTypeOfObject.ButtonLaser.ToString(), numberOfTypes[(int) EnumTypeOfObject.ButtonLaser]);
        
        var length = model.colorsOfMapIn.Length;
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                PlayerPrefs.SetInt(EnumTypeOfObject.Circle.ToString()+i.ToString()+j.ToString(), circleColors[i][j]);
            }   
        }
    }

}
