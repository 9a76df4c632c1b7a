/*
 * Draws a jagged line from this object to the target while zapping is on, rebuilding it every
 * frame. Zap starts a coroutine that recomputes the LineRenderer points, and StopZap ends that
 * coroutine, which leaves a single vertex behind.
 */
using UnityEngine;
using System.Collections;
public class Lightning : MonoBehaviour {
  public GameObject targets;
  private LineRenderer lineRend;
  private bool isZapping = false;
  private float arcLength = 1;
  private float arcVariation = 1;
  private float inaccuracy = 0.4f;
  private float timeOfZap = 0.25f;
  void Start () {
    lineRend = gameObject.GetComponent<LineRenderer>();
    // A single vertex draws nothing, so no line shows until a zap begins.
    lineRend.SetVertexCount(1);
  }

  public void Zap () {
    isZapping = true;
    StartCoroutine (AnimateLightning (targets));
  }

  public void StopZap () {
    isZapping = false;
  }

 IEnumerator AnimateLightning (GameObject target) {
    while (isZapping) {
      Vector3 lastPoint = transform.position;
      int i = 1;
      lineRend.SetPosition(0, transform.position);
        // Adds points one step at a time until the last point is within 1 unit of the target; with
        // arcLength and arcVariation both 1, each step is exactly 1 unit long.
        while (Vector3.Distance(target.transform.position, lastPoint) > 1f) {

          lineRend.SetVertexCount(i + 1);

          Vector3 newPoint = target.transform.position - lastPoint;
          newPoint.Normalize();
          newPoint = Randomize(newPoint, inaccuracy);
          newPoint *= Random.Range(arcLength * arcVariation, arcLength);
          newPoint += lastPoint;

          lineRend.SetPosition(i, newPoint);

          i++;

          lastPoint = newPoint;
        }

          // The final vertex is pinned to the target itself, so the line always ends on it.
          lineRend.SetVertexCount(i + 1);
          lineRend.SetPosition(i, target.transform.position);
      yield return null;
    }
    lineRend.SetVertexCount(1);
  }

  /// <summary>
  /// Adds up to ±0.5 × deviation on each axis, then renormalizes, so only the direction changes.
  /// </summary>
  Vector3 Randomize (Vector3 newVector, float deviation) {
    newVector += new Vector3(
      Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f)
    ) * deviation;
    newVector.Normalize();
    return newVector;
  }
}
