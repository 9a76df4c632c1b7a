/*
 * Sends "gravityChange" on each ball collision, and the controller flips 2D and 3D gravity for it.
 */
using UnityEngine;
using thelab.mvc;

public class Gravitron : View<TeldefenApp> {

	void Start () {
	
	}
	
	void OnCollisionEnter2D (Collision2D other) {
        switch (other.gameObject.tag) {
            case "ball": {
                Notify("gravityChange");
                break;
            }
		}
	}
}
