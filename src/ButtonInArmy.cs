using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using OnQuestChoose = OnStatChange;
using Lean;
using DG.Tweening;

/// <summary>
/// A map button that idles with random hops, saltos and flips inside the min and max bounds, and
/// can show a quest or hunger bubble.
/// </summary>
public class ButtonInArmy : MonoBehaviour {
    public     float    velocity;
    public     float    rotateVelocity;
    public     float    jumpPower;
    public     float    jumpVelocity;
    public     float    jumpDistance;
    private    float    time;
    private    float    angle;
    private    bool     move;
    [HideInInspector]
    public  float       minX;
    [HideInInspector]
    public  float       maxX;
    [HideInInspector]
    public  float       minY;
    [HideInInspector]
    public  float       maxY;
    public  float       minZ;
    public  float       maxZ;
    private bool        swipe;
	private Vector3     startPos;
	private float       totalTime;
    private SpriteRenderer inS;
    private SpriteRenderer outS;
    public  LayerMask   layerMaskDecor;
    private bool        _simulating;
    public  GameObject  bubble;
    public  GameObject  button;
    public  SpriteRenderer bubbleIcon;
    public  ParticleSystem hungryParticle;
    [HideInInspector]
    public  Button      buttonB;
    private bool        active;
    public  bool        dontMove;
    [HideInInspector]
    public bool         isHungry;

    public ButtonInArmy() {
        return;
    }

    private void Awake() {
        this.outS = base.GetComponent<SpriteRenderer>();
        // The first child must carry the inner SpriteRenderer and the button field must hold a
        // Button, or the colour and click setup fail.
        SpriteRenderer inside = base.transform.GetChild(0).GetComponent<SpriteRenderer>();
        this.inS = inside;
        this.buttonB = this.button.GetComponent<Button>();
        return;
    }

    private void Init() {
        this.StartCoroutine(this.Spawn());
        return;
    }

    /// <summary>
    /// Pushes the button sideways one unit at a time, in a random direction, until the line from
    /// its position to itself hits no decor.
    /// </summary>
    private IEnumerator Spawn() {
        Vector3 pos = this.transform.position;
        float deltaX = -1f;
        if(UnityEngine.Random.value > 0.5f) {
                deltaX = deltaX * -1f;
        }
        while(this.HaveCollision(this.transform.position)) {
            pos.x = pos.x + deltaX;
            this.transform.position = pos;
        }
        // Waits one frame after the shift before fixing depth and starting the idle cycle.
        yield return null;
        this.SetZAccordingToY();
        this.Simulate();
    }

    private void ShowQuest() {
        // Only buttons that still own an unopened quest reappear when the quest manager reports a
        // quest done.
        if(this.active) {
                this.bubble.SetActive(true);
            this.button.SetActive(true);
        }
        return;
    }

    private void HideQuest() {
        this.bubble.SetActive(false);
        this.button.SetActive(false);
        return;
    }

    public void InitAsHungry(Sprite s) {
		this.isHungry = true;
        this.bubbleIcon.sprite = s;
        this.bubbleIcon.transform.localScale = Vector3.one;
        // Hungry buttons stop all motion and keep the bubble up with no clickable button.
        this.KillSim();
        this.dontMove = true;
        this.bubble.SetActive(true);
        return;
    }

    public void InitQuest(QuestItem q) {
		this.active = true;
        q.ButtonInArmy = base.transform;
        // Each call adds another listener; clicking freezes the button, opens the quest and hides
        // the bubble until ShowQuest is allowed again.
        this.buttonB.onClick.AddListener(delegate ()  {
            this.KillSim();
            this.dontMove = true;
            q.ShowQuest();
            this.bubble.SetActive(false);
            this.button.SetActive(false);
            this.active = false;
        });
        this.ShowQuest();
        return;
    }

    public void InitQuest(TravelQuestItem q) {
		this.active = true;
        q.ButtonInArmy = base.transform;
        // Travel quest buttons are frozen at once, unlike normal quest buttons, which keep hopping
        // until clicked.
        this.dontMove = true;
        this.buttonB.onClick.AddListener(delegate ()  {
            this.KillSim();
            this.dontMove = true;
            q.ShowQuest();
            this.bubble.SetActive(false);
            this.button.SetActive(false);
            this.active = false;
        });
        this.ShowQuest();
        return;
    }

    public void InitWithColor(Color  insideC,  Color outsideC) {
        this.inS.color = insideC;
        this.outS.color = outsideC;
        this.Init();
        return;
    }

    public void InitWithSprite(Sprite s) {
        this.inS.gameObject.SetActive(false);
        this.outS.sprite = s;
        this.Init();
        return;
    }

    protected virtual void OnDisable() {
        LeanTouch.OnFingerSet -= new Action<LeanFinger>(this.OnFingerSet);
        LeanTouch.OnFingerUp -= new Action<LeanFinger>(this.OnFingerUp);
        LeanTouch.OnFingerDown -= new Action<LeanFinger>(this.OnFingerDown);
        LeanTouch.OnFingerDrag -= new Action<LeanFinger>(this.OnFingerDrag);
        if (QuestManager.Instance != null) {
            QuestManager.Instance.OnQuestChoose -= new OnQuestChoose(this.HideQuest);
            QuestManager.Instance.OnQuestDone -= new OnQuestChoose(this.ShowQuest);
        }
        return;
    }

    public void OnFingerDrag(LeanFinger finger) {
        return;
    }

    public void OnFingerDown(LeanFinger finger) {
        return;
    }

    public void OnFingerSet(LeanFinger finger) {
        return;
    }

    public void OnFingerUp(LeanFinger finger) {
        return;
    }

    // Methods
    private void Move(Vector3 pos) {
        pos = new Vector3(pos.x, pos.y, this.transform.position.z);
        // A blocked target leaves the position and the time counter unchanged.
        if(this.HaveCollision(pos)) {
            return;
        }
        // Lerp runs on x and y only, so z becomes zero; time over totalTime goes from 0 to 1
        // across the move.
        this.transform.position = Vector2.Lerp(this.startPos, pos, this.time / this.totalTime);
        this.transform.Rotate(Vector3.forward * this.rotateVelocity);
        this.time = this.time + Time.deltaTime;
        return;
    }

    protected virtual void OnEnable() {
        LeanTouch.OnFingerSet += new Action<LeanFinger>(this.OnFingerSet);
        LeanTouch.OnFingerUp += new Action<LeanFinger>(this.OnFingerUp);
        LeanTouch.OnFingerDown += new Action<LeanFinger>(this.OnFingerDown);
        LeanTouch.OnFingerDrag += new Action<LeanFinger>(this.OnFingerDrag);
        // These two are added here and removed in OnDisable.
        QuestManager.Instance.OnQuestChoose += new OnQuestChoose(this.HideQuest);
        QuestManager.Instance.OnQuestDone += new OnQuestChoose(this.ShowQuest);
        return;
    }

    private void KillSim() {
        this._simulating = false;
        // Stopping by name only reaches coroutines started by name, which is why SimulateJump is
        // started with a string.
        this.StopCoroutine("SimulateJump");
        this.transform.DOKill(false);
        return;
    }

    private void Simulate() {
        if(this.dontMove) {
            return;
        }
        // Each tick has a 20% chance to act: half of those do a salto or flip, half jump to a
        // random spot; otherwise it waits 0.5 to 4 s and retries.
        if(!this.move && UnityEngine.Random.value > 0.8f) {
            this.KillSim();
            if(UnityEngine.Random.value > 0.5f) {
                this.StartCoroutine(this.SimulateFun());
                return;
            }
            Vector3 randomPos = this.GetRandomPos();
            this._simulating = true;
            this.StartCoroutine("SimulateJump", randomPos);
        } else {
            this.StartCoroutine(this.WaitForSimulation());
        }
        return;
    }

    private Vector3 GetRandomPos() {
        // Offsets are 0.3 to 1 unit each way with a random sign, then clamped to the bounds; a
        // button at an edge can stay on that edge.
        float offsetX = UnityEngine.Random.Range(0.3f, 1f);
        if(UnityEngine.Random.value > 0.5f) {
                offsetX = offsetX * -1f;
        }
        float offsetY = UnityEngine.Random.Range(0.3f, 1f);
        if(UnityEngine.Random.value > 0.5f) {
                offsetY = offsetY * -1f;
        }
        Vector3 randomPos = new Vector2(this.transform.position.x + offsetX, this.transform.position.y + offsetY);
        if(randomPos.x > this.maxX) {
                randomPos.x = this.maxX;
        }
        if(randomPos.x < this.minX) {
                randomPos.x = this.minX;
        }
        if(randomPos.y < this.minY) {
                randomPos.y = this.minY;
        }
        if(randomPos.y > this.maxY) {
                randomPos.y = this.maxY;
        }
        // This sets depth for the current position, not for the returned one.
        this.SetZAccordingToY();
        return randomPos;
    }

    private IEnumerator WaitForSimulation() {
        while(this.move) {
            yield return null;
        }
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 4f));
        this.Simulate();
    }

    private IEnumerator SimulateFun() {
        if(UnityEngine.Random.value > 0.5f) {
            yield return this.AnimationSalto();
        } else {
            yield return this.AnimationFlip();
        }
		this.StartCoroutine(this.WaitForSimulation());
    }

    private IEnumerator AnimationSalto() {
        Vector3 maxYPos = this.transform.position;
        maxYPos.y += this.jumpPower*2;
        // The salto is skipped when decor lies within twice the jump height above.
        if(this.HaveCollision(maxYPos)) {
            yield break;
        }
        Sequence sequence = DOTween.Sequence().Append(this.transform.DOJump(this.transform.position, this.jumpPower*2, 1, 0.8f, false)).Insert(0, this.transform.DORotate(Vector3.forward * 360f, 0.7f, RotateMode.FastBeyond360)).SetEase(Ease.InSine);
        yield return new WaitForSeconds(0.8f);
    }

    private IEnumerator AnimationFlip() {
        Sequence sequence = DOTween.Sequence().Insert(0, this.transform.DORotate(Vector3.up * 360f, 2f, RotateMode.FastBeyond360)).SetEase(Ease.InOutBack);
        yield return new WaitForSeconds(2f);
    }

    private IEnumerator SimulateJump(Vector3 pos) {
        // Keeps picking new targets until one has a clear line; the loop ends early if the
        // simulation is killed.
        while(this._simulating && this.HaveCollision(pos)) {
            pos = this.GetRandomPos();
            yield return null;
        }
        pos = new Vector3(pos.x, pos.y, this.transform.position.z);
        this.startPos = this.transform.position;
        float distance = Vector2.Distance(this.startPos, pos);
        // Duration grows with distance, e.g. 2 units at a jumpVelocity of 4 take 0.5 s; hops are
        // whole jumpDistance steps, so a move shorter than jumpDistance makes zero hops.
        this.totalTime = distance / this.jumpVelocity;
        int jumps = ((int)(distance / this.jumpDistance));
        Sequence jumpSequence = DOTween.Sequence().Append(this.transform.DOJump(pos, this.jumpPower, jumps, this.totalTime, false)).SetEase(Ease.Linear);
        // Z follows y every tween frame so lower buttons draw in front.
        jumpSequence.OnUpdate(delegate ()  {
            this.SetZAccordingToY();
        });
        float elapsed = 0f;
        // The wait follows the tween length but ends early if move is set.
        while(elapsed <= this.totalTime && !this.move) {
            elapsed = elapsed + Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        this.SetZAccordingToY();
        if(this.move) {
            DOTween.Kill(this.transform.position, false);
        }
        this.StartCoroutine(this.WaitForSimulation());
    }

    private bool HaveCollision(Vector3 pos) {
        Vector3 position = this.transform.position;
        if(Physics2D.Linecast(position, pos, this.layerMaskDecor).collider != null) {
            return true;
        }
        return false;
    }

    public void Travel(int dir) {
        this.KillSim();
        this.dontMove = true;
        Vector3 vector3 = new Vector3(20f * dir, 0f, this.transform.position.z);
        float distance = Vector2.Distance(this.transform.position, vector3);
        this.totalTime = distance / this.jumpVelocity;
        // One hop is added so even a short travel bounces at least once; the target is 20 units
        // left or right on the line y equals zero.
        int jumps = ((int)(distance / this.jumpDistance)) + 1;
        this.transform.DOJump(vector3, this.jumpPower, jumps, this.totalTime, false);
        return;
    }

    private void SetZAccordingToY() {
        Vector3 position = this.transform.position;
        // Z equals y, so depth order follows screen height.
        position.z = position.y;
        this.transform.position = position;
        return;
    }

}
