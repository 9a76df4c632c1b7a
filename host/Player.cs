// Does the Unity player's part for the game's scripts: a fresh world, the build settings, the frame loop
// and the typed commands of a player (see the README). Tests drive it the same way the console does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Drives one world at a time through the same text commands a console gives. Everything
    /// printed is kept in Lines, whether or not it is echoed.
    /// </summary>
    public class Player
    {
        public readonly List<string> Lines = new List<string>();
        readonly bool _echo;

        /// <summary>A new world: no objects, no tweens, statics as at a process start, PlayerPrefs read again.</summary>
        public Player(bool echo = true)
        {
            _echo = echo;
            ResetWorld();
            // ResetWorld clears every settable static delegate field in the engine's assembly, so
            // the output hook is set only after it.
            Engine.Output = Print;
            // Registered after the reset so that the reset cannot undo the registrations.
            Scenes.Register();
        }

        /// <summary>
        /// Statics are reset in two ways: delegate fields by reflection here, and everything else
        /// by the explicit Reset and Clear calls below.
        /// </summary>
        static void ResetWorld()
        {
            foreach (var asm in new[] { typeof(Engine).Assembly, typeof(Constants).Assembly })
                foreach (var type in asm.GetTypes())
                {
                    // Static fields of an open generic type cannot be read or set through
                    // reflection, so those types are skipped.
                    if (type.ContainsGenericParameters) continue;
                    // Const and readonly fields are left alone; only writable delegate-typed
                    // statics are set to null.
                    foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!f.IsLiteral && !f.IsInitOnly && typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
                }
            Engine.Reset();
            SceneManager.Reset();
            Resources.Clear();
            DG.Tweening.DOTween.Clear();
            IronSource.Reset();
            Facebook.Unity.LocalGraph.Reset();
            Assets.SimpleAndroidNotifications.NotificationManager.Pending.Clear();
            SWS.WaypointManager.Paths.Clear();
            UnityEngine.Purchasing.Store.PayNextPurchases(0);
            AudioListener.pause = false;
            PlayerPrefs.Reload();
        }

        public void Print(string line)
        {
            Lines.Add(line);
            // Echo affects only the console; Lines always gets the line.
            if (_echo) Console.WriteLine(line);
        }

        /// <summary>Loads the first scene (a name or a build index) and runs its first frame.</summary>
        public void Start(string scene)
        {
            SceneManager.LoadNow(scene);
            Frame();
        }

        /// <summary>
        /// Input ends after the engine's frame, so the pointer state set before a frame holds for
        /// all of it.
        /// </summary>
        public void Frame()
        {
            Engine.Frame();
            Input.EndFrame();
        }

        /// <summary>The end of input: OnApplicationQuit to every script, every object disabled and destroyed, then PlayerPrefs saved.</summary>
        public void Quit()
        {
            // Quit runs first so that prefs written by quit handlers are in the save.
            Engine.Quit();
            PlayerPrefs.Save();
        }

        /// <summary>
        /// A failing command is logged, not thrown, so a script keeps running. A
        /// TargetInvocationException is unwrapped to the exception the invoked method threw.
        /// </summary>
        public void Run(string command)
        {
            try { Command(command); }
            catch (Exception e) { Engine.LogException(e is TargetInvocationException t ? t.InnerException : e); }
        }

        void Command(string command)
        {
            // Runs of spaces are allowed; only the space character separates words.
            var words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # do nothing and run no frame.
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            // Rest keeps inner spaces, so a path with spaces survives: "click  Main Menu/Play "
            // gives "Main Menu/Play".
            string rest = words.Length > 1 ? command.Trim().Substring(words[0].Length).Trim() : "";
            switch (words[0])
            {
                case "wait":
                    // Seconds at 60 frames each: "wait 0.5" runs 30 frames and "wait 0.01" runs 1.
                    // Wait, screen, tree and unknown commands skip the closing frame.
                    int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60);
                    for (int i = 0; i < frames; i++) Frame();
                    return;
                case "screen": Screen(); return;
                case "tree": Tree(rest); return;
                // A disabled or non-interactable button prints a note instead of firing.
                case "click":
                    WithObject(rest, go =>
                    {
                        var button = go.GetComponent<Button>();
                        if (button == null) Print("no button on " + rest);
                        else if (!button.interactable || !button.enabled) Print("button " + rest + " is not interactable");
                        else button.onClick.Invoke();
                    });
                    break;
                case "press":
                    // Handlers are called directly with a blank event and no raycast, on every
                    // component of the object that implements them.
                    WithObject(rest, go => { foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData()); });
                    break;
                case "release":
                    WithObject(rest, go => { foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(new PointerEventData()); });
                    break;
                // Down for one frame; the release is seen in the closing frame below, so a tap
                // takes two frames.
                case "tap":
                    var at = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                    Input.SetPointer(true, at);
                    Frame();
                    Input.SetPointer(false, at);
                    break;
                case "swipe":
                    Swipe(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
                case "hit":
                    Hit(words[1], words[2]);
                    break;
                case "event":
                    // Uses single words, so the object path here cannot contain spaces.
                    WithObject(words[1], go =>
                    {
                        // Animation events reach only the components of an object that an Animator plays.
                        bool sent = false;
                        if (go.GetComponent<Animator>() != null)
                            foreach (var c in go.GetComponents<MonoBehaviour>()) sent |= Engine.Send(c, words[2]);
                        if (!sent) Print("no animation event " + words[2] + " on " + words[1]);
                    });
                    break;
                // Only the exact word "on" means true.
                case "pause": Engine.SendToAll("OnApplicationPause", words[1] == "on"); break;
                case "focus": Engine.SendToAll("OnApplicationFocus", words[1] == "on"); break;
                case "load": SceneManager.LoadScene(rest); break;
                default: Print("unknown command: " + words[0]); return;
            }
            // Every acting command ends with one frame so its effects run.
            Frame();
        }

        void WithObject(string path, Action<GameObject> act)
        {
            var go = Find(path);
            if (go == null) Print("no such object: " + path);
            else act(go);
        }

        /// <summary>
        /// An object's name, or names joined by / from a root (or, failing that, from the first active
        /// object with the first name); the first active match counts.
        /// </summary>
        public GameObject Find(string path)
        {
            var names = path.Split('/');
            // Only active roots count; several roots with the same name are all kept as starts.
            var starts = Engine.Roots().Where(r => r.name == names[0] && r.activeInHierarchy).Select(r => r.transform).ToList();
            // The fallback is depth-first and stops at the first root that has a hit, so it yields
            // at most one start.
            if (starts.Count == 0)
                foreach (var root in Engine.Roots())
                {
                    var hit = Search(root.transform, names[0]);
                    if (hit != null) { starts.Add(hit); break; }
                }
            foreach (var start in starts)
            {
                var found = start;
                foreach (var n in names.Skip(1))
                {
                    // Only the first active child with the name is followed, with no backtracking:
                    // for "A/B/C" where the first B lacks C, this start fails even if a later B
                    // has C.
                    found = Children(found).FirstOrDefault(t => t.name == n && t.gameObject.activeInHierarchy);
                    if (found == null) break;
                }
                if (found != null) return found.gameObject;
            }
            return null;
        }

        static IEnumerable<Transform> Children(Transform t)
        {
            for (int i = 0; i < t.childCount; i++) yield return t.GetChild(i);
        }

        static Transform Search(Transform t, string name)
        {
            // An inactive object hides its whole subtree.
            if (!t.gameObject.activeInHierarchy) return null;
            if (t.name == name) return t;
            foreach (var c in Children(t))
            {
                var hit = Search(c, name);
                if (hit != null) return hit;
            }
            return null;
        }

        /// <summary>
        /// The full path from the root, in the form Find accepts.
        /// </summary>
        public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        /// <summary>
        /// Lists the enabled Texts of active objects, and the objects whose Animator has "Open"
        /// set.
        /// </summary>
        void Screen()
        {
            foreach (var root in Engine.Roots())
                foreach (var t in Walk(root.transform))
                {
                    var text = t.GetComponent<Text>();
                    if (text != null && text.enabled) Print(PathOf(t) + ": " + text.text);
                    var anim = t.GetComponent<Animator>();
                    if (anim != null && anim.GetBool("Open")) Print("open: " + PathOf(t));
                }
        }

        static IEnumerable<Transform> Walk(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) yield break;
            yield return t;
            foreach (var c in Children(t))
                foreach (var x in Walk(c)) yield return x;
        }

        void Tree(string path)
        {
            // An empty path means all roots; a path Find cannot resolve becomes a single null
            // entry, reported below.
            var roots = string.IsNullOrEmpty(path) ? Engine.Roots().Select(r => r.transform) : new[] { Find(path)?.transform };
            foreach (var root in roots)
            {
                if (root == null) { Print("no such object: " + path); return; }
                // Position is shown only for a named object.
                if (!string.IsNullOrEmpty(path)) Print(root.name + " at " + root.position);
                TreeLines(root, 0);
            }
        }

        void TreeLines(Transform t, int depth)
        {
            if (!t.gameObject.activeInHierarchy) return;
            // Transform is left out because every object has one.
            var comps = t.gameObject.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name);
            // Two spaces per depth level.
            Print(new string(' ', depth * 2) + t.name + " [" + string.Join(", ", comps) + "]");
            foreach (var c in Children(t)) TreeLines(c, depth + 1);
        }

        /// <summary>The finger rests for 0.2 s, drags over 10 frames, then lifts.</summary>
        void Swipe(float dx, float dy)
        {
            // Starts at the screen centre.
            var start = new Vector2(Camera.ScreenWidth / 2f, Camera.ScreenHeight / 2f);
            // 12 frames at 60 per second is the 0.2 s rest.
            for (int i = 0; i < 12; i++)
            {
                Input.SetPointer(true, start);
                Frame();
            }
            const int steps = 10;
            for (int i = 1; i <= steps; i++)
            {
                // Step i is i/10 of the way, so dx = 100 gives 10, 20 … 100, and step 10 lands on
                // the end point.
                Input.SetPointer(true, start + new Vector2(dx, dy) * (i / (float)steps));
                Frame();
            }
            // The frame that sees the lift is the closing frame in Command.
            Input.SetPointer(false, start + new Vector2(dx, dy));
        }

        void Hit(string pathA, string pathB)
        {
            var a = Find(pathA);
            var b = Find(pathB);
            // Only the first missing path is reported.
            if (a == null || b == null) { Print("no such object: " + (a == null ? pathA : pathB)); return; }
            // Ignored layer pairs and objects without an enabled collider get no callback at all.
            if (Physics2D.GetIgnoreLayerCollision(a.layer, b.layer)) { Print("hit ignored: layers " + a.layer + " and " + b.layer); return; }
            if (!a.GetComponents<Collider2D>().Any(c => c.enabled) || !b.GetComponents<Collider2D>().Any(c => c.enabled)) { Print("hit ignored: no enabled collider"); return; }
            // Touch may move a and change its velocity before either callback, so both handlers
            // see the settled state.
            var point = Touch(a, b);
            // a is told first, then b, with the same point.
            Collide(a, b, point);
            Collide(b, a, point);
        }

        /// <summary>
        /// Where the two touch. A moving body that hits a round collider is put against its edge, on
        /// the side it came from, as the contact would leave it; one that hits a box bounces off it.
        /// </summary>
        static Vector2 Touch(GameObject a, GameObject b)
        {
            var round = b.GetComponent<CircleCollider2D>();
            var body = a.GetComponent<Rigidbody2D>();
            var box = b.GetComponent<BoxCollider2D>();
            // A box takes precedence when b also has a circle. A kinematic body is not bounced and
            // falls through to the circle check.
            if (box != null && body != null && !body.isKinematic) return Bounce(a, body, b, box);
            // Without a circle on b or a body on a, nothing moves and the point is the midpoint.
            if (round == null || body == null) return (a.transform.position + b.transform.position) / 2f;
            Vector2 centre = b.transform.position;
            var dir = (Vector2)a.transform.position - centre;
            // Coincident centres would give a zero direction, so straight up is used.
            if (dir == Vector2.zero) dir = Vector2.up;
            dir.Normalize();
            // Only the x scale counts: radius 0.5 at scale -2 gives an edge of 1.
            float edge = round.radius * Math.Abs(b.transform.lossyScale.x);
            var own = a.GetComponent<CircleCollider2D>();
            // Adding a's own circle radius leaves the two circles just touching; the returned
            // point stays on b's edge.
            float reach = edge + (own != null ? own.radius * Math.Abs(a.transform.lossyScale.x) : 0);
            a.transform.position = new Vector3(centre.x + dir.x * reach, centre.y + dir.y * reach, a.transform.position.z);
            return centre + dir * edge;
        }

        /// <summary>
        /// The body is put against the face of the box on its side (in the box's turned frame), and its
        /// velocity, if it goes into that face, is reflected off it.
        /// </summary>
        static Vector2 Bounce(GameObject a, Rigidbody2D body, GameObject b, BoxCollider2D box)
        {
            var rot = b.transform.rotation;
            var scale = b.transform.lossyScale;
            // Half extents in world units: size 2×1 at scale 3 gives 3 and 1.5.
            float halfX = box.size.x * Math.Abs(scale.x) / 2, halfY = box.size.y * Math.Abs(scale.y) / 2;
            // a's offset in the box's unrotated frame.
            Vector2 local = Quaternion.Inverse(rot) * (a.transform.position - b.transform.position);
            var own = a.GetComponent<CircleCollider2D>();
            float reach = own != null ? own.radius * Math.Abs(a.transform.lossyScale.x) : 0;
            // Compares the offsets relative to the half extents: (2, 1) against (3, 1.5) is 0.67
            // against 0.67, and a tie picks the top or bottom face.
            bool side = Math.Abs(local.x) / halfX > Math.Abs(local.y) / halfY;
            // A zero coordinate counts as positive.
            Vector2 normal = side ? new Vector2(local.x < 0 ? -1 : 1, 0) : new Vector2(0, local.y < 0 ? -1 : 1);
            // The other coordinate is clamped so the point stays on the face.
            Vector2 face = side ? new Vector2(normal.x * halfX, Math.Clamp(local.y, -halfY, halfY)) : new Vector2(Math.Clamp(local.x, -halfX, halfX), normal.y * halfY);
            Vector2 n = rot * (Vector3)normal;
            Vector2 point = b.transform.position + rot * (Vector3)face;
            a.transform.position = new Vector3(point.x + n.x * reach, point.y + n.y * reach, a.transform.position.z);
            // The velocity component along the outward normal; a negative value means moving into
            // the face.
            float into = body.velocity.x * n.x + body.velocity.y * n.y;
            // Reflects only when moving in: (0, -4) against normal (0, 1) becomes (0, 4). Moving
            // away is left unchanged.
            if (into < 0) body.velocity -= n * (2 * into);
            return point;
        }

        static void Collide(GameObject self, GameObject other, Vector2 point)
        {
            var collision = new Collision2D
            {
                gameObject = other,
                collider = other.GetComponent<Collider2D>(),
                contacts = new[] { new ContactPoint2D { point = point } }
            };
            // Every MonoBehaviour on self gets the single-contact collision.
            foreach (var c in self.GetComponents<MonoBehaviour>()) Engine.Send(c, "OnCollisionEnter2D", collision);
        }
    }
}
