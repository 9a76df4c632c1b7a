/*
 * Drives one army unit. ArmyManager colors it or gives it a sprite, then the unit steps clear of
 * decor colliders and runs a loop of idle waits, random jumps and tricks inside the bounds
 * ArmyManager gives it. Attaching a quest shows a bubble and button, and a click stops the loop
 * and hands control to the quest. QuestManager's choose and done events hide and re-show the quest
 * UI; they are subscribed in OnEnable and removed in OnDisable. z is kept equal to y for depth
 * ordering.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using OnQuestChoose = OnStatChange;
using Lean;
using DG.Tweening;

public class ButtonInArmy : MonoBehaviour {
    public     float    velocity;
    public     float    rotateVelocity;
    public     float    jumpPower;
    public     float    jumpVelocity;
    public     float    jumpDistance;
    private    float    time;
    private    float    angle;
    /// <summary>
    /// Checked by the idle loop: while it is true, WaitForSimulation holds and a running
    /// SimulateJump stops its frame loop early.
    /// </summary>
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
    /// <summary>
    /// True while SimulateJump may still search for a free target. KillSim clears it to end that
    /// search.
    /// </summary>
    private bool        _simulating;
    public  GameObject  bubble;
    public  GameObject  button;
    public  SpriteRenderer bubbleIcon;
    public  ParticleSystem hungryParticle;
    [HideInInspector]
    public  Button      buttonB;
    /// <summary>
    /// True while a quest is attached and not yet opened. ShowQuest reveals the bubble only in that
    /// state.
    /// </summary>
    private bool        active;
    public  bool        dontMove;
    [HideInInspector]
    public bool         isHungry;

    /// <summary>
    /// Expects the outside SpriteRenderer on this object and the inside one on child 0.
    /// </summary>
    private void Awake() {
        outS = GetComponent<SpriteRenderer>();
        SpriteRenderer inside = transform.GetChild(0).GetComponent<SpriteRenderer>();
        inS = inside;
        buttonB = button.GetComponent<Button>();
    }

    private void Init() {
        StartCoroutine(Spawn());
    }

    /// <summary>
    /// Steps the unit one unit at a time in a random direction (left or right) while HaveCollision
    /// reports decor at its current position. It then waits one frame before setting depth and
    /// starting the idle loop.
    /// </summary>
    private IEnumerator Spawn() {
        Vector3 pos = transform.position;
        float deltaX = -1f;
        if(UnityEngine.Random.value > 0.5f) {
                deltaX = deltaX * -1f;
        }
        while(HaveCollision(transform.position)) {
            pos.x = pos.x + deltaX;
            transform.position = pos;
        }
        yield return null;
        SetZAccordingToY();
        Simulate();
    }

    private void ShowQuest() {
        if(active) {
                bubble.SetActive(true);
            button.SetActive(true);
        }
    }

    private void HideQuest() {
        bubble.SetActive(false);
        button.SetActive(false);
    }

    /// <summary>
    /// Freezes the unit for good, since dontMove makes every later Simulate return, and shows the
    /// bubble with the given icon. It leaves active false, so QuestDone events never show the quest
    /// button.
    /// </summary>
    public void InitAsHungry(Sprite s) {
		isHungry = true;
        bubbleIcon.sprite = s;
        bubbleIcon.transform.localScale = Vector3.one;
        KillSim();
        dontMove = true;
        bubble.SetActive(true);
    }

    /// <summary>
    /// The click listener stops motion, opens the quest and clears active, so later ShowQuest calls
    /// do nothing. Listeners are added, not replaced, so a second InitQuest on the same unit would
    /// run both.
    /// </summary>
    public void InitQuest(QuestItem q) {
		active = true;
        q.ButtonInArmy = transform;
        buttonB.onClick.AddListener(delegate ()  {
            KillSim();
            dontMove = true;
            q.ShowQuest();
            bubble.SetActive(false);
            button.SetActive(false);
            active = false;
        });
        ShowQuest();
    }

    /// <summary>
    /// Like the QuestItem overload, but it freezes the unit at once instead of on click.
    /// </summary>
    public void InitQuest(TravelQuestItem q) {
		active = true;
        q.ButtonInArmy = transform;
        dontMove = true;
        buttonB.onClick.AddListener(delegate ()  {
            KillSim();
            dontMove = true;
            q.ShowQuest();
            bubble.SetActive(false);
            button.SetActive(false);
            active = false;
        });
        ShowQuest();
    }

    public void InitWithColor(Color  insideC,  Color outsideC) {
        inS.color = insideC;
        outS.color = outsideC;
        Init();
    }

    public void InitWithSprite(Sprite s) {
        inS.gameObject.SetActive(false);
        outS.sprite = s;
        Init();
    }

    protected virtual void OnDisable() {
        LeanTouch.OnFingerSet -= OnFingerSet;
        LeanTouch.OnFingerUp -= OnFingerUp;
        LeanTouch.OnFingerDown -= OnFingerDown;
        LeanTouch.OnFingerDrag -= OnFingerDrag;
        // The null check skips unsubscribing when no QuestManager instance exists.
        if (QuestManager.Instance != null) {
            QuestManager.Instance.OnQuestChoose -= HideQuest;
            QuestManager.Instance.OnQuestDone -= ShowQuest;
        }
    }

    public void OnFingerDrag(LeanFinger finger) {
    }

    public void OnFingerDown(LeanFinger finger) {
    }

    public void OnFingerSet(LeanFinger finger) {
    }

    public void OnFingerUp(LeanFinger finger) {
    }

    /// <summary>
    /// Moves one frame along a straight line from startPos toward pos by the fraction
    /// time/totalTime, spinning by rotateVelocity. It does nothing if decor lies in between. time
    /// is only ever advanced here.
    /// </summary>
    private void Move(Vector3 pos) {
        pos = new Vector3(pos.x, pos.y, transform.position.z);
        if(HaveCollision(pos)) {
            return;
        }
        transform.position = Vector2.Lerp(startPos, pos, time / totalTime);
        transform.Rotate(Vector3.forward * rotateVelocity);
        time = time + Time.deltaTime;
    }

    protected virtual void OnEnable() {
        LeanTouch.OnFingerSet += OnFingerSet;
        LeanTouch.OnFingerUp += OnFingerUp;
        LeanTouch.OnFingerDown += OnFingerDown;
        LeanTouch.OnFingerDrag += OnFingerDrag;
        // These two are added here and removed in OnDisable.
        QuestManager.Instance.OnQuestChoose += HideQuest;
        QuestManager.Instance.OnQuestDone += ShowQuest;
    }

    /// <summary>
    /// Ends a pending jump search and kills every tween on this transform. StopCoroutine by name
    /// works here because SimulateJump is started by name. WaitForSimulation is not stopped, so a
    /// pending one still calls Simulate later, which returns at once only if dontMove is set.
    /// </summary>
    private void KillSim() {
        _simulating = false;
        StopCoroutine("SimulateJump");
        transform.DOKill(false);
    }

    /// <summary>
    /// One tick of idle behaviour. When the unit is not moving, about 20% of ticks start an action,
    /// split evenly between a trick and a jump to a nearby point. The other ticks wait 0.5-4 s and
    /// try again. Every branch schedules the next tick, so the loop runs until dontMove is set.
    /// </summary>
    private void Simulate() {
        if(dontMove) {
            return;
        }
        if(!move && UnityEngine.Random.value > 0.8f) {
            KillSim();
            if(UnityEngine.Random.value > 0.5f) {
                StartCoroutine(SimulateFun());
                return;
            }
            Vector3 randomPos = GetRandomPos();
            _simulating = true;
            StartCoroutine("SimulateJump", randomPos);
        } else {
            StartCoroutine(WaitForSimulation());
        }
    }

    /// <summary>
    /// Offsets each axis by 0.3-1 unit in a random direction, then clamps to the bounds. For
    /// example, x 4.8 plus 0.5 with maxX 5 gives 5. The returned z is 0 because the point is built
    /// from a Vector2. SetZAccordingToY updates the unit's current position, not the returned
    /// point.
    /// </summary>
    private Vector3 GetRandomPos() {
        float offsetX = UnityEngine.Random.Range(0.3f, 1f);
        if(UnityEngine.Random.value > 0.5f) {
                offsetX = offsetX * -1f;
        }
        float offsetY = UnityEngine.Random.Range(0.3f, 1f);
        if(UnityEngine.Random.value > 0.5f) {
                offsetY = offsetY * -1f;
        }
        Vector3 randomPos = new Vector2(transform.position.x + offsetX, transform.position.y + offsetY);
        if(randomPos.x > maxX) {
                randomPos.x = maxX;
        }
        if(randomPos.x < minX) {
                randomPos.x = minX;
        }
        if(randomPos.y < minY) {
                randomPos.y = minY;
        }
        if(randomPos.y > maxY) {
                randomPos.y = maxY;
        }
        SetZAccordingToY();
        return randomPos;
    }

    private IEnumerator WaitForSimulation() {
        while(move) {
            yield return null;
        }
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 4f));
        Simulate();
    }

    /// <summary>
    /// Plays one of the two tricks with equal odds, then goes back to the wait loop.
    /// </summary>
    private IEnumerator SimulateFun() {
        if(UnityEngine.Random.value > 0.5f) {
            yield return AnimationSalto();
        } else {
            yield return AnimationFlip();
        }
		StartCoroutine(WaitForSimulation());
    }

    /// <summary>
    /// Skips the trick if decor lies between the unit and the top of the arc. Otherwise it jumps in
    /// place with twice jumpPower while spinning once around z, and waits the 0.8 s the jump lasts.
    /// </summary>
    private IEnumerator AnimationSalto() {
        Vector3 maxYPos = transform.position;
        maxYPos.y += jumpPower*2;
        if(HaveCollision(maxYPos)) {
            yield break;
        }
        DOTween.Sequence().Append(transform.DOJump(transform.position, jumpPower*2, 1, 0.8f, false)).Insert(0, transform.DORotate(Vector3.forward * 360f, 0.7f, RotateMode.FastBeyond360)).SetEase(Ease.InSine);
        yield return new WaitForSeconds(0.8f);
    }

    /// <summary>
    /// Spins once around the y axis over 2 s.
    /// </summary>
    private IEnumerator AnimationFlip() {
        DOTween.Sequence().Insert(0, transform.DORotate(Vector3.up * 360f, 2f, RotateMode.FastBeyond360)).SetEase(Ease.InOutBack);
        yield return new WaitForSeconds(2f);
    }

    /// <summary>
    /// While _simulating, a blocked target is replaced by a new random one each frame. The duration
    /// is distance / jumpVelocity and the hop count is distance / jumpDistance truncated. For
    /// example, distance 2.5 with jumpVelocity 1 and jumpDistance 1 gives 2.5 s and 2 hops, and any
    /// distance below jumpDistance gives 0 hops.
    /// </summary>
    private IEnumerator SimulateJump(Vector3 pos) {
        while(_simulating && HaveCollision(pos)) {
            pos = GetRandomPos();
            yield return null;
        }
        // Keeps the current depth for the target. The tween's OnUpdate then copies y into z every
        // frame.
        pos = new Vector3(pos.x, pos.y, transform.position.z);
        startPos = transform.position;
        float distance = Vector2.Distance(startPos, pos);
        totalTime = distance / jumpVelocity;
        int jumps = (int)(distance / jumpDistance);
        Sequence jumpSequence = DOTween.Sequence().Append(transform.DOJump(pos, jumpPower, jumps, totalTime, false)).SetEase(Ease.Linear);
        jumpSequence.OnUpdate(delegate ()  {
            SetZAccordingToY();
        });
        float elapsed = 0f;
        while(elapsed <= totalTime && !move) {
            elapsed = elapsed + Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        SetZAccordingToY();
        if(move) {
            DOTween.Kill(transform.position, false);
        }
        StartCoroutine(WaitForSimulation());
    }

    /// <summary>
    /// True when a 2D linecast from the current position to pos hits a collider on layerMaskDecor.
    /// </summary>
    private bool HaveCollision(Vector3 pos) {
        Vector3 position = transform.position;
        if(Physics2D.Linecast(position, pos, layerMaskDecor).collider != null) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stops idle behaviour and jumps to x = 20 * dir, y 0, with at least one hop. For example, dir
    /// -1 from (2, 0) gives distance 22; with jumpDistance 5 that is (int)4.4 + 1 = 5 hops.
    /// </summary>
    public void Travel(int dir) {
        KillSim();
        dontMove = true;
        Vector3 vector3 = new Vector3(20f * dir, 0f, transform.position.z);
        float distance = Vector2.Distance(transform.position, vector3);
        totalTime = distance / jumpVelocity;
        int jumps = (int)(distance / jumpDistance) + 1;
        transform.DOJump(vector3, jumpPower, jumps, totalTime, false);
    }

    /// <summary>
    /// Copies y into z. It runs after spawning, on every jump frame and after each jump.
    /// </summary>
    private void SetZAccordingToY() {
        Vector3 position = transform.position;
        position.z = position.y;
        transform.position = position;
    }

}
