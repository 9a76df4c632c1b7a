/*
 * Draws the predicted jump arc with a LineRenderer, and it scrolls the line's shader offset every
 * frame. SimulateTrajectory samples projectile motion from this object's position, using
 * StartSpeed and the current 2D gravity, so the preview follows flipped gravity.
 */
using UnityEngine;
using System.Collections;
using thelab.mvc;
using System.Collections.Generic;
using UnityEngine.Serialization;


public class JumpHelper : MonoBehaviour {
    private bool active;
    [FormerlySerializedAs("Velocity")]
    public float offsetSpeed = 1f;

    [FormerlySerializedAs("StartSpeed")]
    public float StartSpeed = 4.4691095f;

    private float Velocity = 4.5f;

    public LayerMask layerMask;

    private float oldX;
    private float oldY;

    public LineRenderer line;

    private List<Vector3> points;


    

    void Start() {

        points = new List<Vector3>();

        StartCoroutine(ShaderAnimation());

    }

    /// <summary>
    /// The offset falls by deltaTime times offsetSpeed and wraps from below 1.2 back to 2, which is
    /// about a 0.8 second cycle when offsetSpeed is 1.
    /// </summary>
    IEnumerator ShaderAnimation() {
        float offset = 2;
        while (true) {
            offset = offset - (Time.deltaTime * offsetSpeed);
            if (offset < 1.2f) {
                offset = 2f;
            }
            line.material.SetFloat("_Offset", offset);
            yield return new WaitForEndOfFrame();
        }
    }

    public void SetOpacity(float val) {
        // Values above 1 are clamped to 1; lower values pass through unchanged.
        line.material.SetFloat("_Opacity", val > 1f ? 1f : val);
    }

    public void SimulateTrajectory(Vector2 direction) {
        line.positionCount = 0;

        float x = transform.position.x;
        float y = transform.position.y;
        oldX = x;
        oldY = y;

        // Samples t in steps of 0.1 while it stays below 1.5. With direction (1,0), StartSpeed
        // 4.47 and a gravity y of -9.81, the point at t=1 lies 4.47 to the right and 4.905 below
        // the start.
        for (float t = 0; t < 1.5f; t += 0.1f) {
            float newX = x + StartSpeed * direction.x * t;
            float newY = y + StartSpeed * direction.y * t + (Physics2D.gravity.y * t * t) / 2;
            Debug.DrawLine(new Vector3(oldX, oldY), new Vector3(newX, newY), Color.blue);

            points.Add(new Vector3(newX, newY, 0.0f));
            oldX = newX;
            oldY = newY;
        }

        line.enabled = true;
        line.positionCount = points.Count;
        line.SetPositions(points.ToArray());
        // The point list is reused across calls, so it is emptied after being copied into the
        // line.
        points.Clear();

    }

    public void Clear() {
        line.positionCount = 0;
        line.enabled = false;
    }
}
