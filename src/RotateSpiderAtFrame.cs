/*
 * Forwards Set calls to RotateAtJumpRight on the assigned spider.
 */
using UnityEngine;

public class RotateSpiderAtFrame : MonoBehaviour {

    public ControllerKnopka spider;

    public void Set()
    {
        spider.RotateAtJumpRight();
    }
}
