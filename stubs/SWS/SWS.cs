// Stand-in for Simple Waypoint System: a splineMove moves its object along its PathManager's waypoints at
// its speed (units a second, scaled time), with its loop type; Pause, Resume, Stop and ResetToStart. A
// Linear path goes straight from waypoint to waypoint; a CatmullRom one on a smooth curve through them.
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace SWS
{
    public class PathManager : MonoBehaviour
    {
        public Transform[] waypoints = new Transform[0];
        public bool drawCurved = true;
    }

    public static class WaypointManager
    {
        public static readonly Dictionary<string, PathManager> Paths = new Dictionary<string, PathManager>();

        public static void AddPath(GameObject path)
        {
            var manager = path.GetComponent<PathManager>();
            if (Paths.ContainsKey(path.name)) Debug.Log("Called AddPath() but a path with name " + path.name + " already exists. Overwriting.");
            Paths[path.name] = manager;
        }
    }

    public class splineMove : MonoBehaviour
    {
        public enum LoopType { none, loop, pingPong, random, yoyo }

        public PathManager pathContainer;
        public PathMode pathMode = PathMode.Full3D;
        public PathType pathType = PathType.CatmullRom;
        public float speed = 5f;
        public LoopType loopType = LoopType.none;
        public int startPoint;
        public int currentPoint;
        public bool reverse;
        public bool moving, paused;
        float pauseLeft;
        int direction = 1;
        float segmentDone;

        public void StartMove()
        {
            if (pathContainer == null || pathContainer.waypoints.Length == 0) return;
            currentPoint = System.Math.Max(0, System.Math.Min(startPoint, pathContainer.waypoints.Length - 1));
            transform.position = pathContainer.waypoints[currentPoint].position;
            direction = reverse ? -1 : 1;
            segmentDone = 0;
            moving = true;
            paused = false;
        }

        public void Stop() { moving = false; paused = false; }

        public void ResetToStart()
        {
            Stop();
            currentPoint = 0;
            segmentDone = 0;
            if (pathContainer != null && pathContainer.waypoints.Length > startPoint)
                transform.position = pathContainer.waypoints[startPoint].position;
        }

        public void Pause(float seconds = 0f) { paused = true; pauseLeft = seconds; }
        public void Resume() { paused = false; }

        void Update()
        {
            if (!moving || pathContainer == null) return;
            if (paused)
            {
                if (pauseLeft <= 0) return;
                pauseLeft -= Time.deltaTime;
                if (pauseLeft > 0) return;
                paused = false;
            }
            var points = pathContainer.waypoints;
            float step = speed * Time.deltaTime;
            while (step > 0 && moving)
            {
                int next = currentPoint + direction;
                if (next < 0 || next >= points.Length)
                {
                    if (!Loop(points)) return;
                    continue;
                }
                var target = points[next].position;
                // Progress on a curved stretch is counted against the straight distance between
                // its two waypoints, so the object does not keep the set speed along the curve
                // itself, unlike SWS, whose tween does.
                if (pathType == PathType.CatmullRom)
                {
                    float length = Vector3.Distance(points[currentPoint].position, target);
                    if ((1 - segmentDone) * length > step)
                    {
                        segmentDone += step / length;
                        transform.position = Curve(points, next, segmentDone);
                        return;
                    }
                    step -= (1 - segmentDone) * length;
                    segmentDone = 0;
                    transform.position = target;
                    currentPoint = next;
                    continue;
                }
                float dist = Vector3.Distance(transform.position, target);
                if (dist > step)
                {
                    transform.position += (target - transform.position) * (step / dist);
                    return;
                }
                transform.position = target;
                step -= dist;
                currentPoint = next;
            }
        }

        /// <summary>The Catmull-Rom curve from the current waypoint to the next at t, shaped by the waypoints on either side.</summary>
        Vector3 Curve(Transform[] points, int next, float t)
        {
            Vector3 P(int i) => points[System.Math.Max(0, System.Math.Min(i, points.Length - 1))].position;
            Vector3 p0 = P(currentPoint - direction), p1 = P(currentPoint), p2 = P(next), p3 = P(next + direction);
            return 0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (t * t) + (3 * p1 - p0 - 3 * p2 + p3) * (t * t * t));
        }

        /// <summary>At the end of the path: stop, start again from the first point, or turn back.</summary>
        bool Loop(Transform[] points)
        {
            // The random loop type falls to the default branch here and stops at the end of the
            // path, unlike SWS, where it goes on to waypoints picked at random.
            switch (loopType)
            {
                case LoopType.loop:
                    currentPoint = direction > 0 ? 0 : points.Length - 1;
                    transform.position = points[currentPoint].position;
                    return points.Length > 1;
                case LoopType.pingPong:
                case LoopType.yoyo:
                    direction = -direction;
                    return points.Length > 1;
                default:
                    moving = false;
                    return false;
            }
        }
    }
}
