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

    public RecoveryManager() {
        return;
    }

    private IEnumerator ShowBuilding(float x, RecoveryItem item) {
        this.cameraWithSwype.SwypeToX(x);
        // The building effect waits until the camera pan ends.
        while(this.cameraWithSwype.swyping) {
            yield return null;
        }
        Vector3 position = this.particle.transform.position;
        position.x = x;
        this.particle.transform.position = position;
        this.particle.Play();
        item.SetAfterWithAnim();
        // Roughly covers the 1.9 s scale animation before the tutorial is told it ended.
        yield return new WaitForSeconds(2.1f);
        this.tutor.NewLevelAnimationEnded();
    }

    private void Start() {
        return;
    }

    // Methods
    public void SetLevel(int level, bool start = false) {
        // Every level between the current one and the target is applied once; lower targets change
        // nothing but curLevel.
        for(int levelIndex = this.curLevel; levelIndex < level; levelIndex++) {
            foreach(RecoveryItem item in this.levelInfo[levelIndex].itemsToRecover) {
                // Within a level only the first item pans the camera and animates; the rest switch
                // instantly. A start call switches everything.
                if(start || this.firstSetLevel) {
                    item.SetAfter();
                } else {
                    this.firstSetLevel = true;
                    this.StartCoroutine(this.ShowBuilding(item.transform.position.x, item));
                }
            }
            this.firstSetLevel = false;
        }
        this.firstSetLevel = false;
        this.curLevel = level;
        return;
    }

    [Serializable]
    public class LevelInfo {
        public RecoveryItem[] itemsToRecover;

        public LevelInfo() {
            return;
        }
    }

}
