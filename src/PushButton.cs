/*
 * When the button is clicked, it sets the panel's Animator bool "Open" to false and destroys the
 * panel 0.7 s later, leaving time for the closing animation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
public class PushButton : MonoBehaviour
{
    public Animator panel;

    private Button but;
    // Start is called before the first frame update
    void Start()
    {
        but = GetComponent<Button>();
        
        // OkToNotify is public, so it can also be called directly.
        but.onClick.AddListener(()=>OkToNotify());
    }

    public void OkToNotify()
    {
        StartCoroutine(DestroyPanelInTime());
        panel.SetBool("Open", false);
    }

    IEnumerator DestroyPanelInTime()
    {
        yield return new WaitForSeconds(0.7f);
        Destroy(panel.gameObject);
    }

}
