/*
 * Draws a laser between Pos1 and Pos2 with a LineRenderer and keeps a BoxCollider2D along it. App
 * notifications start it, reset it after a loss and switch it with the laser button. Once started,
 * Update follows the two endpoints every frame. A ball hitting the collider plays particles at the
 * contact point and ends the width flicker.
 */
using UnityEngine;
using thelab.mvc;
using System.Collections;

public class laser : Controller<TeldefenApp>
{
    public float animationTime = 0.1f;
    private LineRenderer line;
    private BoxCollider2D collider;

    public Transform Pos1;
    public Transform Pos2;
    private Vector3 startPos;
    private Vector3 endPos;
    public float width;
    private bool ready;

    private bool dead;
    private ParticleSystem _pSys;

    void Start()
    {
        _pSys = GetComponentInChildren<ParticleSystem>();
        line = gameObject.GetComponent<LineRenderer>();
        collider = gameObject.GetComponent<BoxCollider2D>();
        _pSys.gameObject.SetActive(false);
    }

    public override void OnNotification(string p_event, Object p_target, params object[] p_data)
    {
        switch (p_event)
        {
            case "start":
                Init();
                // Init runs first because it caches the geometry and starts the flicker. The
                // collider is then enabled only when the laser is not switched off.
                collider.enabled = !app.model.isLaserOff;
                break;
            case "lost":
                dead = false;
                _pSys.gameObject.SetActive(false);
                break;
            case "laserButton":
                SetActiveWithButton(!app.model.isLaserOff);
                break;
            default: break;
        }
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        switch (other.gameObject.tag)
        {
            case "ball":
                // Setting dead ends the AnimateLaser loop at its next pass.
                dead = true;
                var p = other.contacts[0].point;
                _pSys.transform.position = p;
                _pSys.gameObject.SetActive(true);
                _pSys.Play();
                break;
        }
    }

    private void SetActiveWithButton(bool active)
    {
        dead = !active;
        collider.enabled = active;

        if (!active)
        {
            line.widthMultiplier = 0;
            // Stopping by name works because the coroutine was started by name.
            StopCoroutine("AnimateLaser");
        }
        else
        {
            line.widthMultiplier = width;
            StartCoroutine("AnimateLaser");
        }
    }

    void Update()
    {
        if (ready)
        {
            startPos = Pos1.position;
            endPos = Pos2.position;

            startPos.z = 1;
            endPos.z = 1;

            line.SetPosition(0, startPos);
            line.SetPosition(1, endPos);

            var vectCollider = (startPos + endPos) / 2;

            collider.transform.position = vectCollider;

            // The angle is the arctangent of |dy|/|dx|, negated when the line runs up-left or
            // down-right. Start (0,0) to end (2,2) gives 45 degrees; start (2,0) to end (0,2)
            // gives -45.
            float angle = Mathf.Abs(startPos.y - endPos.y) / Mathf.Abs(startPos.x - endPos.x);

            if (((startPos.y < endPos.y) && (startPos.x > endPos.x)) || ((endPos.y < startPos.y) && (endPos.x > startPos.x)))
            {
                angle *= -1;
            }

            angle = Mathf.Rad2Deg * Mathf.Atan(angle);

            var pos = gameObject.transform.eulerAngles;
            pos.z = angle;
            gameObject.transform.eulerAngles = pos;
        }
    }

    private void Init()
    {
        startPos = Pos1.position;
        endPos = Pos2.position;

        line.SetVertexCount(2);
        line.SetWidth(width, width);
        line.widthMultiplier = width;

        startPos.z = 0;
        endPos.z = 0;

        line.SetPosition(0, startPos);
        line.SetPosition(1, endPos);

        line.sortingLayerName = "front";
        line.sortingOrder = 5;

        var dist2 = Vector3.Distance(startPos, endPos);

        // The collider length is set only here, from the first distance between the endpoints.
        // Update moves and turns the collider but does not resize it.
        collider.size = new Vector3(dist2, 0.1f, 1);

        var vectCollider = (startPos + endPos) / 2;

        collider.transform.position = vectCollider;

        float angle = 90;

        // A vertical line uses a slope of 90, whose arctangent is about 89.4 degrees.
        if (startPos.x != endPos.x)
            angle = Mathf.Abs(startPos.y - endPos.y) / Mathf.Abs(startPos.x - endPos.x);

        if (((startPos.y < endPos.y) && (startPos.x > endPos.x)) || ((endPos.y < startPos.y) && (endPos.x > startPos.x)))
        {
            angle *= -1;
        }

        angle = Mathf.Rad2Deg * Mathf.Atan(angle);

        collider.transform.Rotate(0, 0, angle);

        StartCoroutine("AnimateLaser");

        ready = true;
    }

    private IEnumerator AnimateLaser()
    {
        while (!dead)
        {
            // Example: a width of 1 flickers between 0.85 and 1.15 every animationTime seconds.
            float randomDeltaWidth = UnityEngine.Random.Range(-width * 0.15f, width * 0.15f);

            line.SetWidth(width + randomDeltaWidth, width + randomDeltaWidth);

            yield return new WaitForSeconds(animationTime);
        }
    }
}
