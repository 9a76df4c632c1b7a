/*
 * Holds an inspector-set level number and test-mode flag, without behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class LevelHandler : MonoBehaviour {
	public int LevelNumber;
	public bool TestMode = false;
}
