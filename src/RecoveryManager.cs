/*
 * Restores the recovery items of every level up to a given level, either instantly or with a
 * camera pan, a particle burst and a scale pop.
 */
using System;
using System.Collections;
using UnityEngine;

public class RecoveryManager : MonoBehaviour {
    public LevelInfo[]  levelInfo;
    public ParticleSystem particle;
    public SwypeCamera cameraWithSwype;
    public ArmyTutorial tutor;
    private int         curLevel;
    private bool firstSetLevel;

    /// <summary>
    /// Pans the camera to x and waits for the pan to finish. It then moves the particle effect to
    /// that x and plays it alongside the item's pop, and tells the tutorial 2.1 s later.
    /// </summary>
    private IEnumerator ShowBuilding(float x, RecoveryItem item) {
        cameraWithSwype.SwypeToX(x);
        while(cameraWithSwype.swyping) {
            yield return null;
        }
        Vector3 position = particle.transform.position;
        position.x = x;
        particle.transform.position = position;
        particle.Play();
        item.SetAfterWithAnim();
        yield return new WaitForSeconds(2.1f);
        tutor.NewLevelAnimationEnded();
    }

    private void Start() {
    }

    /// <summary>
    /// Walks levels from curLevel up to level, exclusive. With start true, every item switches
    /// instantly. Otherwise only the first item of each level animates, because firstSetLevel is
    /// set after it and cleared at the end of each level. For example, going from 0 to 2 animates
    /// the first item of levels 0 and 1, and both coroutines start at once. A level at or below
    /// curLevel only updates curLevel.
    /// </summary>
    public void SetLevel(int level, bool start = false) {
        for(int levelIndex = curLevel; levelIndex < level; levelIndex++) {
            foreach(RecoveryItem item in levelInfo[levelIndex].itemsToRecover) {
                if(start || firstSetLevel) {
                    item.SetAfter();
                } else {
                    firstSetLevel = true;
                    StartCoroutine(ShowBuilding(item.transform.position.x, item));
                }
            }
            firstSetLevel = false;
        }
        firstSetLevel = false;
        curLevel = level;
    }

    [Serializable]
    public class LevelInfo {
        public RecoveryItem[] itemsToRecover;

    }

}
