/*
 * Shows one of two side indicators. Init activates either the right or the left child, records it
 * and sets inited; Stop clears inited and deactivates the whole object.
 */
using UnityEngine;



public class Kompas : MonoBehaviour
{
    public GameObject kompasR, kompasL;
    private Transform currentKompas;
    public bool inited;

    public void Init(Transform target, bool isLeft)
    {
        inited = true;
        if (!isLeft)
        {
            kompasL.SetActive(false);
            kompasR.SetActive(true);
            currentKompas = kompasR.transform;            
        }
        else
        {
            kompasL.SetActive(true);
            kompasR.SetActive(false);
            currentKompas = kompasL.transform;            
        }
    }

    public void Stop()
    {
        inited = false;
        gameObject.SetActive(false);
    }

}
