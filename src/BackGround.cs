/*
 * Swaps the background prefab when a new level belongs to a different group of levels. On
 * START_NEW_LEVEL, the zero-based level is divided by levelsBetweenBgs to get a group index. The
 * prefab named BGs[group] is then loaded from Resources/BackGrounds and replaces the current
 * child. currentBg holds the group shown, so a level in the same group changes nothing.
 */
using thelab.mvc;
using UnityEngine;

public class BackGround : Controller<TeldefenApp>
{
    public string[] BGs;

    int N;
    int Level;
    int currentBg;
    int lastBgChosen;

    // Use this for initialization
    void Start ()
    {
        // -2 never equals a group index, so the first START_NEW_LEVEL always loads a background.
        currentBg = -2;
        lastBgChosen = -1;
    }
	
	public override void OnNotification(string p_event, Object p_target, params object[] p_data)
    {
        switch (p_event)
        {
            case Events.START:
                transform.rotation = Quaternion.identity;
                break;

            case Events.START_NEW_LEVEL:
                Level = app.model.currrentNumberOfLevel - 1;
                N = app.model.levelsBetweenBgs;
                // Integer division; with levelsBetweenBgs 5, levels 1 to 5 give group 0 and level
                // 6 gives group 1. BGs needs an entry for every group reached.
                int q = Level / N;
                if (currentBg == q) return;
                else
                {
                    currentBg = q;
                    if (transform.childCount > 0)
                    {
                        // The old background is destroyed and unused resources are unloaded before
                        // the new prefab is loaded.
                        Destroy(transform.GetChild(0).gameObject);
                        Resources.UnloadUnusedAssets();
                    }
                    GameObject Prefab = (GameObject)Resources.Load("BackGrounds/" + BGs[q]);
                    RectTransform go = GameObject.Instantiate(Prefab, transform).GetComponent<RectTransform>();
                    go.transform.localScale = Vector3.one;
                    // Equal y offsets make sizeDelta.y zero, so the height equals the vertical
                    // anchor span. The next lines then zero the position, which removes the 500
                    // shift.
                    go.offsetMin = new Vector2(go.offsetMin.x, 500);
                    go.offsetMax = new Vector2(go.offsetMax.x, 500);
                    go.anchoredPosition3D = Vector3.zero;
                }
                break;
        }
    }

}
