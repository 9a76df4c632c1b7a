/*
 * Shows one of two objects depending on whether a rewarded video can be shown for placementName.
 * The check runs on enable and again each time AdManager raises onVideoAdAvailable. The handler is
 * removed on disable, so a disabled object stops reacting.
 */
using UnityEngine;

public class AdSetActive : MonoBehaviour {

    public GameObject AdIsAvailable, AdIsNOTAvailable;

    public string placementName;

	void Start () {
	
	}

    void OnEnable()
    {
        AdManager.onVideoAdAvailable += Set;
        Set();
    }

    void OnDisable()
    {
        AdManager.onVideoAdAvailable -= Set;
    }

    void Set()
    {
        bool success = IronSource.Agent.isRewardedVideoAvailable();
        bool isCapped = IronSource.Agent.isRewardedVideoPlacementCapped(placementName);
        Debug.Log(isCapped + "isCapped");
        // The video counts as available only when one is loaded and the placement is not capped.
        // Either object may be left unassigned.
        if (success)
            if (isCapped == true)
                success = false;

        if (AdIsAvailable != null)
            AdIsAvailable.SetActive(success);
        if (AdIsNOTAvailable != null)
            AdIsNOTAvailable.SetActive(!success);
    }
	

}
