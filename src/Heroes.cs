using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shows as many children as PlayerPrefs records as saved and picks the mother's pose from the
/// RecentlySaved flag. It then loops forever, making the visible children jump one by one.
/// </summary>
public class Heroes : MonoBehaviour
{
    public GameObject[] childs;
    public GameObject mother_sad;
    public GameObject mother_fun;
    public GameObject mother_mysli;
    public GameObject Spoody;
    
    

    private bool jumping;

    // Use this for initialization
    void Start()
    {
        var numberOfChildsSaved = PlayerPrefs.GetInt("NumberOfSavedChildren", 0);
        var isRecentlySaved = PlayerPrefs.GetInt("RecentlySaved", 0) != 0;

        
        
        // Always touches exactly seven entries, so childs needs at least seven elements.
        for (int i = 0; i < 7; i++)
        {
            childs[i].SetActive(i < numberOfChildsSaved);
        }

        mother_sad.SetActive(!isRecentlySaved);
        mother_mysli.SetActive(!isRecentlySaved);
        mother_fun.SetActive(isRecentlySaved);

        StartCoroutine("Simulate", numberOfChildsSaved);
    }

    // Update is called once per frame
    void Update()
    {
       
    }

    /// <summary>
    /// Starts a new pass of Jump whenever none is running, so the jumping repeats with no end.
    /// </summary>
    IEnumerator Simulate(int n)
    {
        while (true)
        {
            if (!jumping)
            {
                jumping = true;
                StartCoroutine("Jump", n);
            }

            yield return null;
        }
    }

    IEnumerator Jump(int n)
    {
        for (int i = 0; i < n; ++i)
        {
            // The int overload of Random.Range excludes its max, so the wait is 1 or 2 seconds.
            // With n of 0, Jump returns at once and a new pass starts every frame.
            yield return new WaitForSeconds(Random.Range(1, 3) * 1f);
            // Jumps in place: one hop of height 0.5 lasting 1.5 s, back to the same position.
            childs[i].transform.DOJump(childs[i].transform.position, 0.5f, 1, 1.5f);
        }

        StopCoroutine("Jump");
        jumping = false;
    }
}
