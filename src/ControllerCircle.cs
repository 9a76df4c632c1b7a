/*
 * Manages one circle platform: its face or sprite, its color and its reactions to the ball and to
 * game notifications. On "start" (or Start, whichever comes first) the circle initializes once,
 * picks a random color from the model's palette for the current map and shows the idle face. The
 * ball hitting the circle makes it current, with the "on" face and a bounce. While current, "jump"
 * squashes and shakes it; "jumpup" or "ghost" end the shake and broadcast "killcircle". On
 * "killcircle" the current or first circle swells, shrinks to zero, deactivates and tells the app
 * controller to remove one circle. Circles without spriteIn swap between normalSprite and
 * activeSprite instead of changing faces.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using thelab.mvc;
using UnityEngine;

public class ControllerCircle : Controller<TeldefenApp>
{
	/// <summary>
	/// Falls back to this object's SpriteRenderer in Init; it is only swapped between normalSprite
	/// and activeSprite on circles without a face.
	/// </summary>
	public SpriteRenderer sprite;

	public SpriteRenderer spriteIn;
	/// <summary>
	/// Overwritten in Init with this object's own SpriteRenderer, so any value set in the Inspector
	/// is replaced.
	/// </summary>
	public SpriteRenderer spriteOut;
	public SpriteRenderer blikIn;
	public SpriteRenderer eye1;
	public SpriteRenderer eye2;
	public SpriteRenderer mouth;
    public GameObject blikEye1;
    public GameObject blikEye2;

    public ParticleSystem particles;

    /// <summary>
    /// Renderer of child 0, flashed and pulsed when the ball lands.
    /// </summary>
    SpriteRenderer whiteBg;

	/// <summary>
	/// False when spriteIn is unassigned, which selects sprite swapping over SetSpriteMood.
	/// </summary>
	private bool _isCircle = true;

	[HideInInspector]
	public bool isCurrentCircle = false;
	
	/// <summary>
	/// True while the ball rides this circle; jump, jumpup, ghost, hitenemy and killcircle only act
	/// on it when set.
	/// </summary>
	private bool isCurrent = false;
	private bool isFirst = false;
	public Sprite normalSprite;
	public Sprite activeSprite;
	/// <summary>
	/// Set when the fade starts and cleared on "restart"; the fade's end callback deactivates the
	/// object only if it is still set.
	/// </summary>
	private bool isDeadAnimationGo = false;


	private Vector3 defaultScaleWhiteBg;
	/// <summary>
	/// Reapplied on every OnEnable and after each squash or shake, because AnimateFade leaves the
	/// scale at zero.
	/// </summary>
	public Vector3 defaultScale;

	private Vector3 lastPos;
	private bool wasCurrent = false;

	private CircleCollider2D _collider;



    void Start()
	{

		if (!init)
		{
			Init();
			init = true;
		}

    }

	private bool init;
    /// <summary>
    /// Keeps the AnimateEye loop running and stops idle mood from starting a second copy.
    /// </summary>
    private bool animateEye;
    private bool _isShaking = false;

    private void OnEnable()
    {
	    transform.localScale = defaultScale;
        
    }

    /// <summary>
    /// Needs a SpriteRenderer on child 0 and a TypeOfObject component; typeOfOb and spriteOut must
    /// be set before SetColor uses them.
    /// </summary>
    void Init()
	{
		spriteOut=GetComponent<SpriteRenderer>();
		_collider = GetComponent<CircleCollider2D>();
		if (sprite == null)
		{
			sprite = GetComponent<SpriteRenderer>();
		}

		whiteBg = transform.GetChild(0).GetComponent<SpriteRenderer>();
		defaultScaleWhiteBg = whiteBg.transform.localScale;

		typeOfOb = GetComponent<TypeOfObject>();
		if (typeOfOb.type == EnumTypeOfObject.FirstCircle)
			isFirst = true;
		
		if (spriteIn != null)
		{
			// The int overload excludes the upper bound, so the palette index is 0, 1 or 2.
			SetColor(UnityEngine.Random.Range(0, 3));
			SetSpriteMood(0);
		}
		else
		{
			_isCircle = false;
		}
	}

	void SetColor(int index)
	{
		int num=app.model.currentNumberOfMap;

		// Clamps the map number to the last palette, e.g. with 4 palettes map 6 uses palette 3.
		if (app.model.colorsOfMapIn.Length <= num)
		{
			num = app.model.colorsOfMapIn.Length - 1;
		}
		
		Color color = app.model.colorsOfMapIn[num].colors[index];
		// Only the particle color gets alpha 0.8; the sprite colors keep the palette's alpha.
		color.a = 0.8f;
		particles.startColor = color;
        spriteOut.color = app.model.colorsOfMapOut[num].colors[index];
        spriteIn.color = app.model.colorsOfMapIn[num].colors[index];
		blikIn.color = app.model.colorsOfMapIn[num].colors[index];
		typeOfOb.indexOfColor = index;
	}

	private TypeOfObject typeOfOb;

	/// <summary>
	/// 0 idle, 1 on, 2 jump start, 3 jump; other values change nothing. Only idle starts the blink
	/// coroutine and only "on" stops it; 2 and 3 leave it and the sparkles as they are.
	/// </summary>
	void SetSpriteMood(int type)
	{
		switch (type)
		{
			case 0: //idle
				mouth.sprite = null;
				eye1.sprite = app.model.normalEyeSprite;
				eye2.sprite = app.model.normalEyeSprite;
                blikEye1.SetActive(false);
                blikEye2.SetActive(false);
                if (!animateEye)
                {
	                animateEye = true;
	                // Started by name so the string form of StopCoroutine can stop it.
	                StartCoroutine("AnimateEye");
                }
				break;
			case 1: //on
				StopCoroutine("AnimateEye");
				particles.Play();
				animateEye = false;
				mouth.sprite = app.model.normalMouthSprite;
                eye1.sprite = app.model.normalEyeSprite;
                eye2.sprite = app.model.normalEyeSprite; 
                blikEye1.SetActive(true);
                blikEye2.SetActive(true);
                break;
            case 2 : //jump start
	            mouth.sprite = app.model.holdMouthSprite;
                eye1.sprite = app.model.holdJumpEyeSprite;
                eye2.sprite = app.model.holdJumpEyeSprite;
                break;
            case 3 :
	            mouth.sprite = app.model.jumpMouthSprite;
                eye1.sprite = app.model.normalEyeSprite;
                eye2.sprite = app.model.normalEyeSprite;
                break;
		}
	}

	private void OnDisable()
	{
		StopCoroutine("AnimateEye");
		// Clearing the flag lets the next idle mood start the blink loop again.
		animateEye = false;
	}

	/// <summary>
	/// Each cycle waits 10–120 s, grows both sparkles over 0.25 s, then after 1 s blinks one random
	/// eye (closed in 0.08 s, reopened from 0.2 s over 0.2 s), then after 1 s shrinks the sparkles
	/// over 0.3 s and hides them; the mouth is cleared unless the circle is current.
	/// </summary>
	IEnumerator AnimateEye()
	{
		while (animateEye)
		{
			yield return new WaitForSeconds(Random.Range(10f, 120f));

			SpriteRenderer eye = eye1;
			if (Random.value > 0.5f)
				eye = eye2;
			
			mouth.sprite = app.model.normalMouthSprite;
			blikEye1.transform.localScale=Vector3.zero;
            blikEye2.transform.localScale = Vector3.zero;
            blikEye1.SetActive(true);
            blikEye2.SetActive(true);
            blikEye1.transform.DOScale(1f,0.25f);
            blikEye2.transform.DOScale(1f, 0.25f);

            yield return new WaitForSeconds(1f);
			Sequence seq = DOTween.Sequence();
			seq.Append(eye.transform.DOScaleY(0f, 0.08f));
			seq.Insert(0.2f,eye.transform.DOScaleY(1f, 0.2f));

			yield return new WaitForSeconds(1f);
            blikEye1.transform.DOScaleY(0f, 0.3f);
            blikEye2.transform.DOScaleY(0f, 0.3f);
            yield return new WaitForSeconds(0.3f);

            blikEye1.SetActive(false);
            blikEye2.SetActive(false);
            blikEye1.transform.localScale = Vector3.one;
            blikEye2.transform.localScale = Vector3.one;
            if(!isCurrent)
				mouth.sprite = null;
		}
	}

	public override void OnNotification(string p_event, Object p_target, params object[] p_data)
	{
		switch (p_event)
		{
			case "start_new_level":
				break;
			case "start":

				// "start" can arrive before Start, so initialization happens on whichever runs
				// first.
				if (!init)
				{
					init = true;
					Init();
				}

				_collider.enabled = true;
				isCurrent = false;
				// The first circle begins current; idle followed by "on" leaves it with the "on"
				// face and no blink loop.
				if (isFirst)
				{
					if (_isCircle)
					{
						SetSpriteMood(0);
					}
					else
					{
						sprite.sprite = activeSprite;
					}
						
					if (_isCircle)
						SetSpriteMood(1);
					isCurrent = true;
				}
				else
				{
					if (_isCircle)
					{
						SetSpriteMood(0);
					}
					else
					{
						sprite.sprite = normalSprite;
					}
				}

				break;
			case "jump":
				lastPos = gameObject.transform.position;
				if (wasCurrent)
				{
					wasCurrent = false;
				}

				// Squashes to 90% over 0.1 s and shakes until "jumpup", "ghost", "hitenemy" or a
				// fade clears _isShaking.
				if (isCurrent)
				{
					if (_isCircle)
					{
						SetSpriteMood(2);
					}
					wasCurrent = true;
					_isShaking = true;
					_collider.enabled = false;
					Sequence seq = DOTween.Sequence();
					seq.Append(gameObject.transform.DOScale(defaultScale*0.9f, 0.1f));
					StartCoroutine(Shake());
				}

				break;
			case "jumpup":
				if (isCurrent)
				{
					_collider.enabled = false;
					_isShaking = false;
					gameObject.transform.localScale = defaultScale;
					if (_isCircle)
					{
						SetSpriteMood(3);
					}
					
					Notify("killcircle");
				}

				break;
			case "ghost":
				if (isCurrent)
				{
					_isShaking = false;
					gameObject.transform.localScale = defaultScale;
					Notify("killcircle");
				}
				break;
			case "win":

				break;
			// p_data[0] is the circle to rewind to: every circle drops current status, the
			// previously current one gets its collider and idle face back, and the matching one
			// becomes current with the "on" face.
			case "rewindStart":
				if (isCurrent)
				{
					if (_isCircle)
					{
						SetSpriteMood(0);
					}
					_collider.enabled = true;
				}

				isCurrent = false;
				if ((GameObject) p_data[0] == gameObject)
				{
					isCurrent = true;
					if (_isCircle)
					{
						SetSpriteMood(1);
					}
				}
					
				break;
			case "lost":

				break;
			case "restart":
				_collider.enabled = true;
				isDeadAnimationGo = false;
				break;
			case "killcircle":
				// The first circle fades on "killcircle" even when it is not current.
				if (isCurrent || isFirst)
				{
					
					isCurrent = false;
					AnimateFade();
				}

				break;
			case "hitenemy":
				if (isCurrent)
				{
					_isShaking = false;
					gameObject.transform.localScale = defaultScale;
				}

				break;
		}
	}

	/// <summary>
	/// Every 0.05 s starts a scale shake of strength 0.05, vibrato 10 and randomness 90; the loop
	/// ends at the next check after _isShaking is cleared.
	/// </summary>
	IEnumerator Shake()
	{
		while (_isShaking)
		{

			Sequence seq = DOTween.Sequence();
			seq.Append(gameObject.transform.DOShakeScale(0.05f,0.05f,10,90,true));
			yield return new WaitForSeconds(0.05f);
			

		}
		
		
	}

	void OnCollisionEnter2D(Collision2D other)
	{
		switch (other.gameObject.tag)
		{
			case "ball":
				// A ball already current here skips the effects but still keeps isCurrent set.
				if (!isCurrent)
				{
					
					if (_isCircle)
					{
						SetSpriteMood(1);
					}
					else
					{
						sprite.sprite = activeSprite;
					}
					
					// Background flashes at alpha 0.15 while scaling to 3× in 0.1 s and back in
					// 0.2 s; the collider stays off until "start", "restart" or "rewindStart"
					// re-enables it.
					Vector4 color = whiteBg.color;
					color.w = 0.15f;
					whiteBg.color = color;
					_collider.enabled = false;
					Sequence whiteSeq = DOTween.Sequence();
					whiteSeq.Append(
						whiteBg.transform.DOScale(defaultScaleWhiteBg * 3, 0.1f));
					whiteSeq.Append(
						whiteBg.transform.DOScale(defaultScaleWhiteBg, 0.2f));

					// Circle squashes to 70% in 0.05 s, then recovers over 0.25 s.
					Sequence seq = DOTween.Sequence();
					seq.Append(
						gameObject.transform.DOScale(defaultScale*0.7f, 0.05f));
					seq.Append(
						gameObject.transform.DOScale(defaultScale*1, 0.25f));
				}


				isCurrent = true;
				break;
		}

	}


	/// <summary>
	/// Kills every tween on this transform and those with id "ghost", so the shake and squash stop
	/// before the swell to 1.3× (0.1 s) and the shrink to zero (0.2 s).
	/// </summary>
	void AnimateFade()
	{

		_isShaking = false;
		gameObject.transform.DOKill();
		DOTween.Kill("ghost");
		Sequence seq = DOTween.Sequence();
		
		seq.Append(
			gameObject.transform.DOScale(defaultScale*1.3f, 0.1f));
		
		seq.Append(
			gameObject.transform.DOScale(defaultScale*0f, 0.2f));

		seq.AppendCallback(() =>
			{
				if (isDeadAnimationGo)
					gameObject.SetActive(false);
			});
		isDeadAnimationGo = true;

        // Called at once, not when the fade finishes.
        app.controller.RemoveOneCircle();

	}
}
