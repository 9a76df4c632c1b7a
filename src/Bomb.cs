/*
 * Pulls a bomb toward a magnet target with a lightning effect, and hides the sprite behind
 * particles when a ball hits it. MAGNET starts AnimateMoving toward the given object's position
 * and zaps the Lightning component at it. JUMPUP, WIN and LOST clear magnetOn, which ends the
 * movement loop and stops the zap. LOST also shows the sprite again and clears the particles,
 * ready for a retry.
 */
using System.Collections;
using System.Collections.Generic;
using thelab.mvc;
using UnityEngine;

[RequireComponent(typeof(Lightning))]
public class Bomb : Controller<TeldefenApp>
{
    /// <summary>
    /// Loop condition for AnimateMoving. It stays true after the bomb arrives, so the zap continues
    /// until JUMPUP, WIN or LOST.
    /// </summary>
    private bool magnetOn;

    private ParticleSystem _pSys;
    private SpriteRenderer _sprite;

    private Lightning _light;

    // Use this for initialization
    void Start()
    {
        _sprite = GetComponent<SpriteRenderer>();
        _pSys = GetComponentInChildren<ParticleSystem>();
        _light = GetComponent<Lightning>();
    }

    public override void OnNotification(string p_event, Object p_target, params object[] p_data)
    {
        switch (p_event)
        {
            case Events.MAGNET:
                // The first data item must be a GameObject; the cast throws otherwise.
                var go = (GameObject)p_data[0];
                StartCoroutine("AnimateMoving", go.transform.position);
                _light.targets = go;
                _light.Zap();
                break;

            case Events.JUMPUP:
                if (magnetOn)
                {
                    magnetOn = false;
                    _light.StopZap();
                }
                break;

            case Events.WIN:
                if (magnetOn)
                {
                    magnetOn = false;
                    _light.StopZap();
                }
                break;

            case Events.LOST:
                if (magnetOn)
                {
                    magnetOn = false;
                    _light.StopZap();
                }
                // Skipped when Start found no SpriteRenderer.
                if (_sprite != null)
                {
                    _sprite.enabled = true;
                    _pSys.Stop();
                    _pSys.Clear();
                }
                break;
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        switch (other.gameObject.tag)
        {
            // Only objects tagged as balls trigger the burst.
            case Tags.BALL:
                _sprite.enabled = false;
                _pSys.Play();
                break;
        }
    }

    IEnumerator AnimateMoving(Vector3 pos)
    {
        magnetOn = true;
        Vector2 sPos = transform.position;
        float time = 0;
        float speed = app.model.SpeedOfBombWithMagnet;
        float dist = Vector2.Distance(sPos, pos);
        // Example: 6 units at speed 3 gives 2 s, so time / totalTime reaches 1 after 2 s;
        // Vector2.Lerp clamps past that.
        var totalTime = dist / speed;
        // Stops within 0.5 units of the target, or as soon as an event clears magnetOn.
        while (magnetOn && Vector2.Distance(transform.position, pos) > 0.5f)
        {
            transform.position = Vector2.Lerp(sPos, pos, time / totalTime);
            time += Time.deltaTime;
            yield return null;
        }
    }
}
