/*
 * Makes a map face look alive: two endless coroutines blink eye2 every 5–15 seconds and wiggle the
 * mouth every 2–10 seconds with DOTween sequences.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MapFaceAnimation : MonoBehaviour
{
    public RectTransform eye1;
    public RectTransform eye2;
    public RectTransform mouth;
    // Use this for initialization
    void Start ()
    {
        StartCoroutine(AnimateEye());
        StartCoroutine(AnimateMouth());
    }

    IEnumerator AnimateEye()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(5f, 15f));
            // Squashes the eye shut in 0.08 s, then starting at 0.2 s reopens it over 0.2 s.
            DOTween.Sequence().
              Append(eye2.transform.DOScaleY(0, 0.08f)).
              Insert(0.2f, eye2.transform.DOScaleY(1, 0.2f));


        }
    }

    IEnumerator AnimateMouth()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(2f, 10f));
            // Punches the rotation 20 degrees about z for 1 s with 5 vibrations.
            DOTween.Sequence().
                Append(mouth.transform.DOPunchRotation(Vector3.forward*20, 1f, 5, 1f));
        }
    }

    // Update is called once per frame
    void Update ()
    {
		
    }
}
