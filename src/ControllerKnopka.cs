/*
 * Moves the player character, which orbits the current circle and leaps off it. While grounded it
 * is parented to a circle, and LateUpdate rotates it around rotatePoint at the model's
 * rotateVelocity, scaled by multiplier. "jump" stops the orbit and flips the direction; "jumpup"
 * unparents it, enables gravity and pushes it outward from the circle's center. A collision with a
 * circle tag calls setOnGround and broadcasts "ground". Lasers and bombs freeze the body and
 * broadcast "hitenemy", while superCircles make it ignore collisions between layers 9 and 10 for a
 * number of landings. twisted records the 180° turn of SpiderForGamePlay made in flight under
 * inverted gravity, and every landing or reset turns it back first.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GAF.Core;
using thelab.mvc;
using UnityEngine;


public class ControllerKnopka : Controller<TeldefenApp>
{
	//object rotating around 
	public Transform rotatePoint;
    private CircleCollider2D _col; 

    private Rigidbody2D rigidBody;
    public SpriteRenderer _sprite1;
    public TrailRenderer trail;
	
	/// <summary>
	/// ±1; flipped on every jump, so consecutive circles are orbited in opposite directions, and it
	/// also picks the body's flipX on landing.
	/// </summary>
	private int rotateDir = 1;

	[HideInInspector]
	public bool isRotating = false;
	[HideInInspector]
	public bool isJumping = false;
	public bool isDead = false;

	private Vector3 StartPos;
	/// <summary>
	/// SpeedRotatingMultiplier on speedCircles, otherwise 1.
	/// </summary>
	private float multiplier;
	public bool isImmortal = false;
	public bool  wasImmortal = false;
	/// <summary>
	/// Number of "ground" notifications that immortality lasts; see the "ground" case for how it
	/// counts down and resets.
	/// </summary>
	public int immortalStep = 2;

	Vector3 lastPos;

    //particles
	public ParticleSystem reflectorParticle;


	//win particles
	public ParticleSystem winParticleKonfetti;
	public ParticleSystem winParticleStars;
	public GameObject winSprite;
	public GAFBakedMovieClip winClip;

	public GameObject SpiderForGamePlay;

	public Animator animatorBody;

	public SpriteRenderer spriteBody;

	/// <summary>
	/// Set by JumpUp for most launch directions; while it is false, LateUpdate keeps the character
	/// upright in flight.
	/// </summary>
	private bool lockRotatingInAir = false;

	private bool twisted = false;

	private ActionCamera actionCamera;
	public JumpHelper jumpHelper;
	
	/// <summary>
	/// Either this or jumpHelperTutor makes Update draw the trajectory preview.
	/// </summary>
	private bool jumpHelperActive = false;
	private bool jumpHelperTutor = false;

	private Vector3 _scale;

	/// <summary>
	/// While true, Update draws no trajectory preview and TotalAngleOfDot stops growing.
	/// </summary>
	private bool winRotating = false;
	
	/// <summary>
	/// Requires an ActionCamera on the main camera plus a CircleCollider2D and a Rigidbody2D on
	/// this object.
	/// </summary>
	void Awake () {
		twisted = false;
		actionCamera = Camera.main.GetComponent<ActionCamera>();
		
		lastPos = transform.position;
		_col = GetComponent<CircleCollider2D>();
		rigidBody = gameObject.GetComponent<Rigidbody2D>();
		StartPos = transform.position;
	}

	/// <summary>
	/// Resets the character for a new run and lands it on the model's first circle.
	/// </summary>
	void Init()
	{
		if (twisted)
		{
			SpiderForGamePlay.transform.Rotate(Vector3.forward * (-180));
			twisted = false;
		}
		
		_sprite1.enabled = true;
		multiplier = 1;
		rigidBody.isKinematic = false;
		setOnGround(app.model.firstCircle);
		isDead = false;
	}

	public override void OnNotification(string p_event, Object p_target, params object[] p_data)
	{
		switch (p_event)
		{
			case "start_new_level":
				if (isImmortal)
					MakeMortalAgain();
				
							
				if (twisted)
				{
					SpiderForGamePlay.transform.Rotate(Vector3.forward * (-180));
					twisted = false;
				}
				_sprite1.enabled =false;
				_col.enabled = true;
				
				break;
			case "start":
				JumpHelperOff();
				JumpHelperSetTutorMode();
				trail.Clear();
				winSprite.SetActive(false);
				if (isImmortal)
				{
					MakeMortalAgain();
					wasImmortal = true;
				}
				Init();
				break;
			case "jump":
				Jump(); 
				break;
			case "jumpup":
				JumpUp();
				
				break;
			case "hitenemy":
				
				if (twisted)
				{
					SpiderForGamePlay.transform.Rotate(Vector3.forward * (-180));
					twisted=false;
				}
				break;
			case "ground":
				
				if (twisted)
				{
					SpiderForGamePlay.transform.Rotate(Vector3.forward * (-180));
					twisted=false;
				}
				// Example: immortal with step 2, the first landing leaves 1 and the second 0,
				// which ends immortality. The next landing gives −1, and the one after gives −2,
				// which wraps to 2.
				if (immortalStep < 1)
				{
					immortalStep--;
					if (immortalStep < -1) immortalStep = 2;
				} 
				if (isImmortal)
				{
					immortalStep--;
					if (immortalStep == 0) MakeMortalAgain();
				}


				break;
			case "rewindStart": 
				if (twisted)
				{
					SpiderForGamePlay.transform.Rotate(Vector3.forward * (-180));
					twisted = false;
				}
				// p_data[1] is the rewind position as a Vector2 and p_data[0] the circle to land
				// on.
				gameObject.transform.position = (Vector2)p_data[1];
				setOnGround((GameObject) p_data[0]);
				break;
			case "ghost":
				GhostFall();
				break;
			case "win":
				StartCoroutine(WinAnimation());
				break;
			case "gravityChange":
				actionCamera.GravityChange(app.model.isGravityUpsideDown);
				break;
		}
	}





	void OnCollisionEnter2D (Collision2D other)
	{ 
		switch (other.gameObject.tag)
		{

			case "speedCircles":
				reflectorParticle.Play();
				setOnGround(other.gameObject);
				Notify("ground", other.gameObject);
				break;
			case "circles":
			case "freezeCircles":
			case "magnetCircles":
				setOnGround(other.gameObject);
				Notify("ground", other.gameObject);
				break;
			case "superCircles": 
				setOnGround(other.gameObject);
				Notify("ground", other.gameObject);
				MakeImmortal();
                break;

			// laser and other things that kill main character
			case "lasers":
				// Stops all motion and makes the body kinematic so it hangs in place for the laser
				// animation.
				rigidBody.velocity = Vector2.zero;
				rigidBody.angularVelocity = 0f;
				rigidBody.isKinematic = true;

				animatorBody.SetTrigger("Laser");
				animatorBody.SetBool("Ground",false);
				
				Notify("hitenemy", other.gameObject.tag); 
				break;
			case "bombs":
				rigidBody.isKinematic = true;
				// The sprite stays hidden until Init or MakeMortalAgain re-enables it.
				_sprite1.enabled = false;
				Notify("hitenemy", other.gameObject.tag); 
				break;
			case "reflectors":
				
				
				
				Notify("reflectorTouched");
				
				reflectorParticle.Play();
				break;
				
		}



	}


	/// <summary>
	/// Clearing isRotating halts the orbit in LateUpdate, so the character waits in place for
	/// "jumpup".
	/// </summary>
	void Jump()
	{
		JumpHelperOff();
		actionCamera.StartZooming(transform);
		 _scale = gameObject.transform.lossyScale;
		rotateDir *= -1;

		isRotating = false;
		animatorBody.SetBool("Jump", true);
		animatorBody.SetBool("Ground", false);
	}

	

	/// <summary>
	/// Launch direction is the unit vector from the circle's center to the character. A y component
	/// above 0.85 (within about 32° of straight up) or below −0.85 counts as vertical, anything
	/// else as sideways. Under inverted gravity the visual is turned 180° and twisted set. The "Up"
	/// and "Down" flags swap accordingly.
	/// </summary>
	void JumpUp()
	{
		animatorBody.SetBool("Jump", false);
		
		isJumping = true;
		gameObject.transform.SetParent(app.model.currentLevelItemsObject.transform);
		rigidBody.freezeRotation = false;
		
		// Set after unparenting so the circle's scale no longer applies.
		gameObject.transform.localScale = Vector3.one * 0.6f;
		
		rigidBody.gravityScale = 1;

		Vector3 tempVec = -rotatePoint.position + gameObject.transform.position;
		tempVec.Normalize();
		if (tempVec.y > 0.85f)
		{
			if (!app.model.isGravityUpsideDown)
			{
				lockRotatingInAir = true;
				animatorBody.SetBool("Up", true);
				
			}
			else
			{
				SpiderForGamePlay.transform.Rotate(Vector3.forward * (180));
				twisted = true;
				animatorBody.SetBool("Down", true);
				
			}
		}
		else if (tempVec.y < -0.85f)
		{
			if (app.model.isGravityUpsideDown)
			{
				animatorBody.SetBool("Up", true);
				SpiderForGamePlay.transform.Rotate(Vector3.forward * (180));
				twisted = true;
				
			}
			else
			{
				animatorBody.SetBool("Down", true);
				lockRotatingInAir = true;
			}
		}
		else
		{
			if (app.model.isGravityUpsideDown)
			{
				SpiderForGamePlay.transform.Rotate(Vector3.forward * (180));
				twisted = true;
				
			}
			animatorBody.SetBool("Right", true);
			
			lockRotatingInAir = true;

		}
		rigidBody.AddForce(tempVec * app.model.ForceOfJump);
		
	}

	/// <summary>
	/// Resets the animator flags, faces the body by rotateDir and stops physics (no gravity,
	/// velocity or rotation). It then parents the character to the circle and records it as
	/// rotatePoint and the model's currentCircle.
	/// </summary>
	void setOnGround(GameObject circle)
	{

		if (twisted)
		{
			SpiderForGamePlay.transform.Rotate(Vector3.forward * (-180));
			twisted = false;
		}
		actionCamera.StopZooming();
        
		animatorBody.SetBool("Ground",true);
		animatorBody.SetBool("Jump", false);
		animatorBody.SetBool("Up", false);
		animatorBody.SetBool("Right", false);
		animatorBody.SetBool("Down", false);
		
		if (rotateDir < 0)
		{
			spriteBody.flipX = false;
		}
		else
		{
			spriteBody.flipX = true;
		}
		
		lockRotatingInAir = false;
		// Fetched here as well in case it has not been cached yet.
		if(rigidBody == null)
			rigidBody = GetComponent<Rigidbody2D>();
		rigidBody.freezeRotation = true;
		
		isJumping = false;

		rigidBody.gravityScale = 0;
		rigidBody.velocity = Vector2.zero;
		rigidBody.rotation = 0;
		rotatePoint = circle.transform;
		app.model.currentCircle = circle;

		gameObject.transform.SetParent(circle.transform);
		isRotating = true;
		


		if (circle.tag == "speedCircles")
		{
			multiplier = app.model.SpeedRotatingMultiplier;
		}
		else
		{
			multiplier = 1;
		}
		

		Vector2 r = -rotatePoint.position + gameObject.transform.position;
		r.Normalize();
	
		
		// Turns the character so its up axis points away from the center, e.g. sitting right of
		// the center r = (1,0) gives atan2 0° and a rotation of −90°.
		float currentAngle = Mathf.Atan2(r.y,r.x) * Mathf.Rad2Deg - 90;
	
		Quaternion g = transform.rotation;
		g.eulerAngles = Vector3.forward * currentAngle;
		transform.rotation = g;
		
	
	}

	/// <summary>
	/// Drops the character under gravity, with no launch force and no animator change.
	/// </summary>
	void GhostFall()
	{
		isRotating = false;
		isJumping = true;
		gameObject.transform.SetParent(app.model.currentLevelItemsObject.transform);
		gameObject.transform.localScale = Vector3.one * 0.6f;
		rigidBody.gravityScale = 1;
	}

	//immortal mode we pass throuth some enemies   
	void MakeImmortal()
	{
		SetImmortalStep(2);
	}

	public void SetImmortalStep(int step)
	{
		isImmortal = true;
		// Per the comment, layers 9 and 10 are the lasers and the character.
		Physics2D.IgnoreLayerCollision (9, 10, true); //ignoring laser and main character collider
		immortalStep = step;
		StartCoroutine(ImmortalAnimation());
	}
	
	/// <summary>
	/// Alternates the sprite alpha between 0.25 and 1 every 0.1 s; each pass ends at alpha 1, so
	/// the loop stops fully opaque.
	/// </summary>
	IEnumerator ImmortalAnimation()
	{
		while (isImmortal)
		{
			Vector4 color = _sprite1.color;
			color.w = 0.25f;
			_sprite1.color = color;
			yield return new WaitForSeconds(0.1f);
			color.w = 1f;
			_sprite1.color = color;
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	public void MakeMortalAgain()
	{
		DOTween.Kill(_sprite1);
		_sprite1.enabled =true;
		Physics2D.IgnoreLayerCollision(9, 10, false); 
		isImmortal = false;
	}
	
	
	

	
	

	

	

	/// <summary>
	/// The preview uses the same outward direction that JumpUp would launch along.
	/// </summary>
	void Update(){
	    
	    if (jumpHelperActive || jumpHelperTutor)
	    {
		    if (!app.model.Pause && !winRotating && isRotating)
		    {
			    Vector3 tempVec = -rotatePoint.position + gameObject.transform.position;
			    tempVec.Normalize();
			    jumpHelper.SimulateTrajectory(tempVec);
		    }
	    }
	}

    void LateUpdate()
    {
	    // Draws the path in the Scene view, each segment kept for 1000 s.
	    Debug.DrawLine(lastPos, transform.position, Color.white, 1000);
	    lastPos = transform.position;

	    if (app.model.Pause)
	    {
		    return;
	    }
		
	    if ( isRotating ){
	    
		    // Degrees per second, e.g. rotateVelocity 90 with multiplier 2 gives 180°/s;
		    // TotalAngleOfDot counts without the multiplier.
		    gameObject.transform.RotateAround(rotatePoint.position, Vector3.forward*rotateDir, app.model.rotateVelocity*Time.deltaTime*multiplier);
		    if (!winRotating)
		    {
			    app.model.TotalAngleOfDot += app.model.rotateVelocity * Time.deltaTime;
		    }
			    
	    }
	    else if (isJumping)
	    { 


		    Vector2 temp = rigidBody.velocity;
		    float currentAngle = Mathf.Atan2(temp.y,temp.x) * Mathf.Rad2Deg - 90; 

		  // Zero velocity, or velocity pointing straight right, gives atan2 0 and so exactly −90,
		  // which skips the rest.
		  if(currentAngle == -90f) return; // больше не летит, т.к. запущена анимация приземления зомби
		    
		    if (currentAngle < 0)
		    {
			    currentAngle += 360;
		    }
		    
		    Quaternion rot = transform.rotation;
		    float currentAngle2 = rot.eulerAngles.z;
		    float deltaAngle = currentAngle - currentAngle2;

		    if (deltaAngle < -3f)
		    {
			    deltaAngle = -3f;
		    }

		    if (deltaAngle > 3f)
		    {
			    deltaAngle = 3f;
		    }

		    if (!lockRotatingInAir)
		    {
			    rot.eulerAngles = Vector3.zero;
			    transform.rotation = rot;
		    }

		    temp.Normalize();
		    // Any downward velocity switches the animator to "Down".
		    if (temp.y < 0)
		    {
			    animatorBody.SetBool("Down", true);
		    }
	    }
    }

	/// <summary>
	/// Clears the lock so LateUpdate turns the character upright for the rest of the flight.
	/// </summary>
	public void RotateAtJumpRight()
	{
		
		lockRotatingInAir = false;
	}

	public void JumpHelperOn()
	{
		jumpHelperActive = true;
	}
	
	public void JumpHelperOff()
	{
		jumpHelper.Clear();
		jumpHelperActive = false;
	}

	/// <summary>
	/// Levels up to 6 always show the preview: full opacity up to 3, then 0.2 + 1 − maxLevel/6,
	/// giving about 0.53 at 4, 0.37 at 5 and 0.2 at 6. Later levels show it only after
	/// JumpHelperOn.
	/// </summary>
	private void JumpHelperSetTutorMode()
	{
		if (Constants.Instance.maxLevel <= 6)
		{
			
			jumpHelperTutor = true;
			if (Constants.Instance.maxLevel > 3)
			{
				jumpHelper.SetOpacity(0.2f+(1-(Constants.Instance.maxLevel/6f)));
			}
			else
			{
				jumpHelper.SetOpacity(1f);
			}
		}
		else
		{
			jumpHelper.SetOpacity(1f);
			jumpHelperTutor = false;
		}
	}


	IEnumerator WinAnimation()
	{
		jumpHelper.Clear();
		_col.enabled = false;
		Notify("pause");
		winRotating = true;
		app.controller.ui.FadeBlur(true,null,6);
		actionCamera.ResetCamera();
		actionCamera.ZoomCamera(3,0.5f,rotatePoint.position,false);
		actionCamera.ZoomBg(Vector3.one * 1.2f, 0.5f);
        winParticleKonfetti.Play();
		
		// The saved speed is restored at the end; meanwhile the orbit runs at 150.
		float rotateVelocity = app.model.rotateVelocity;
		app.model.rotateVelocity = 150;
		float time = 0f;
		
		
		
		
		// rotation.z is the quaternion component sin(θ/2), so this compares that value times
		// Rad2Deg with 4, which for small angles means roughly θ over 8°; the loop waits until the
		// orbit brings the character near the top of the circle.
		if (gameObject.transform.rotation.z * Mathf.Rad2Deg > 0)
		{
			rotateDir = -1;
		}
		else
		{
			rotateDir = 1;
		}

		while (Mathf.Abs(gameObject.transform.rotation.z * Mathf.Rad2Deg) > 4)
		{
			yield return new WaitForFixedUpdate();
			time += Time.fixedDeltaTime;
		}

		isRotating = false;
		// Waits out the rest of 0.5 s, e.g. reaching the top after 0.3 s waits 0.2 s more, and
		// after 0.7 s waits none.
		time = 0.5f - time < 0 ? 0: (0.5f - time);
		yield return new WaitForSeconds(time);
		SpiderForGamePlay.SetActive(false);
		winParticleStars.Play();
		winSprite.SetActive(true);
		winClip.play();

		Quaternion rot = gameObject.transform.rotation;
		rot.eulerAngles = Vector3.zero;
		gameObject.transform.rotation = rot;
		
		// The win UI appears only after the whole win clip has played.
		yield return new WaitForSeconds(winClip.duration());
		app.controller.ui.ShowWinAnim();
		winRotating = false;
		actionCamera.ResetCamera();
		
		
		app.model.rotateVelocity = rotateVelocity;

	}  
}
