/*
 * Runs the slow boost by setting Time.timeScale to 0.4 and back to 1. SlowClicked spends a boost,
 * except on level 11, and MakeSlow starts the slow and announces "slowStart"; "slowBoostClicked",
 * sent by RewindBoostInfo after a rewind, starts it without spending one. Reset, run on start,
 * win, loss and most landings, ends the slow and shows the button again.
 */
using thelab.mvc;
using UnityEngine;

public class SlowBoostInfo : Controller<TeldefenApp>
{
    private bool slowing;
    public Animator Shop;
    public GameObject Plus;
    /// <summary>
    /// Set by a rewind-started slow; while it is true, landings do not end the slow.
    /// </summary>
    private bool slowedByRewind;

    public ParticleSystem snowFlakesParticle;

    private void Start ()
    {
    }

    public override void OnNotification(string p_event, Object p_target, params object[] p_data)
    {
        switch (p_event)
        {
            case "start":
                CheckQuantityBoost();
                Reset();
                break;

            case "ground":
                if (!slowedByRewind)
                    Reset();
                break;
            case "lost":
                Reset();
                break;
            case "win":
                Reset();
                break;
            // While slowing, these notifications switch between slowed and normal speed without
            // ending the boost.
            case "slowEn":
                if(slowing)
                    Time.timeScale = 0.4f;
                break;
            case "slowDis":
                if(slowing)
                    Time.timeScale = 1;
                break;
            case "slowBoostClicked":
                slowing = true;
                slowedByRewind = true;
                Time.timeScale = 0.4f;
                app.controller.ui.SlowBoost.SetActive(false);
                Notify("slowStart");
                break;
        }
    }
	
    public void CheckQuantityBoost()
    {
        if (Constants.Instance.slowBoost <= 0)
            Plus.SetActive(true);
        else
            Plus.SetActive(false);
    }



    private void Reset()
    {
        if (slowing)
        {
            slowing = false;
            Time.timeScale = 1f;
            app.controller.ui.SlowBoost.SetActive(true);
        }
    }
    
    public void SlowClicked()
    {
        if (app.model.GameInProgress == false)
            return;
        // A slow already running spends no second boost.
        if (slowing)
            return;
        // Level 11 slows without checking or spending a boost.
        if (app.model.currrentNumberOfLevel == 11)
        {
            MakeSlow();
        }
        else
        {
            if (Constants.Instance.slowBoost > 0)
            { 
                Constants.Instance.ChangeSlowBoost(-1);
                CheckQuantityBoost();
                MakeSlow();
            }
            else
            {
                app.controller.ui.ShowPanel(Shop);
            }
        }
    }

    /// <summary>
    /// Unlike the rewind path, this also switches on the dot's jump helper.
    /// </summary>
    public void MakeSlow()
    {
        if (slowing)
            return;
        app.model.dot.JumpHelperOn();
        slowing = true;

        app.controller.ui.UpdateBoostInfo();

        Time.timeScale = 0.4f;
        app.controller.ui.SlowBoost.SetActive(false);
        Notify("slowStart");
    }
   
}
