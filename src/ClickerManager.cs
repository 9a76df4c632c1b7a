/*
 * Tap-to-defeat minigame. Each key or mouse press lowers the boss's HP slider, while a coroutine
 * raises it on a timer. When the slider reaches 0, input stops, a flash plays, the closed panel is
 * swapped for the opened one, and the Map scene loads.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ClickerManager : MonoBehaviour
{
    public GameObject closedPanel;
    public GameObject openedPanel;

    public Image flash;
    public Image flashEnd;

    public Transform boss;
    
    public Slider sliderHP;

    /// <summary>
    /// RegenerateBoss adds 1 every 0.5 s, so the player must tap faster than 2 times a second to
    /// win.
    /// </summary>
    private const int numberOfTaps = 38;
    
    private bool clickerIsActive=true;
    // Start is called before the first frame update
    void Start()
    {
        // The slider starts full, and a Slider clamps its value to maxValue, so regeneration does
        // nothing until the first tap.
        sliderHP.maxValue = numberOfTaps;
        sliderHP.value = numberOfTaps;
        StartCoroutine(RegenerateBoss());
    }

    // Update is called once per frame
    void Update()
    {
        if (clickerIsActive && Input.anyKeyDown)
        {
            sliderHP.value--;
            
            boss.DOShakeScale(0.08f,0.05f,0);

            // Setting clickerIsActive to false also ends RegenerateBoss's loop at its next pass.
            if (sliderHP.value <= 0)
            {
                clickerIsActive = false;
                StartCoroutine(ShowWinAnimation());
            }
        }
    }

    IEnumerator RegenerateBoss()
    {
        while (clickerIsActive)
        {
            sliderHP.value++;
            boss.DOBlendableScaleBy(Vector3.one * 0,0.2f);
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Timeline: the flash fades in over 0.2 s and the panels swap. After another 1 s, flashEnd
    /// starts a 1 s fade to 0.4, and the scene load begins 0.5 s into that fade, so 1.7 s after the
    /// win.
    /// </summary>
    IEnumerator ShowWinAnimation()
    {
        flash.gameObject.SetActive(true);
        flash.DOFade(1,0.2f);
        yield return new WaitForSeconds(0.2f);
        
        closedPanel.SetActive(false);
        openedPanel.SetActive(true);
        
        flash.DOFade(0,0.2f);
        
        yield return new WaitForSeconds(1f);
        
        flashEnd.gameObject.SetActive(true);
        flashEnd.DOFade(0.4f,1f);
        
        yield return new WaitForSeconds(0.5f);
        
        SceneManager.LoadSceneAsync("Map");
    }
}
