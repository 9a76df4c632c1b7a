/*
 * Sends "laserButton" on each ball collision, and the controller toggles the model's laser-off
 * flag for it.
 */
using UnityEngine;
using thelab.mvc;

public class LaserButton : View<TeldefenApp> {

	void Start () {
	
	}
	
    void OnCollisionEnter2D(Collision2D other) {
        switch (other.gameObject.tag) {
            case "ball": {
                Notify("laserButton");
                break;
            }
        }
    }
}
