// The level item prefabs under Resources/Items/<Type> (TypeOfObject's names), built in code with blank
// art: the ball, the circles of each kind, bombs, lasers and reflectors, with the tags, layers and
// colliders that the game's collision code switches on.
using System;
using UnityEngine;
using static Host.Build;

namespace Host
{
    static partial class Scenes
    {
        /// <summary>
        /// Registers a lazy factory for the path. The first call that yields an object stores it in
        /// the captured local `made`, and every later call returns that same GameObject, so `build`
        /// normally runs once per path. Nothing is built when the prefab is registered.
        /// </summary>
        static void Prefab(string path, Func<GameObject> build)
        {
            GameObject made = null;
            Resources.Register(path, () => made ?? (made = Engine.BuildAsset(build)));
        }

        /// <summary>
        /// Registers one lazy prefab per item type under "Items/" plus the type's name constant.
        /// The first, plain, speed, super and freeze circles pass face = true. Magnet, gravitron,
        /// ghost and laser button pass false. Speed, super, freeze and magnet circles get their own
        /// tags; the rest share "circles", so collision code that switches on tags treats those
        /// alike.
        /// </summary>
        static void RegisterItems()
        {
            Prefab("Items/" + TypeOfObject.BALL, Ball);
            Prefab("Items/" + TypeOfObject.FIRST_CIRCLE, () => Circle(TypeOfObject.FIRST_CIRCLE, EnumTypeOfObject.FirstCircle, "circles", true));
            Prefab("Items/" + TypeOfObject.CIRCLE, () => Circle(TypeOfObject.CIRCLE, EnumTypeOfObject.Circle, "circles", true));
            Prefab("Items/" + TypeOfObject.SPEED_CIRCLE, () => Circle(TypeOfObject.SPEED_CIRCLE, EnumTypeOfObject.SpeedCircle, "speedCircles", true));
            Prefab("Items/" + TypeOfObject.SUPER_CIRCLE, () => Circle(TypeOfObject.SUPER_CIRCLE, EnumTypeOfObject.SuperCircle, "superCircles", true));
            Prefab("Items/" + TypeOfObject.FREEZE, () =>
            {
                var go = Circle(TypeOfObject.FREEZE, EnumTypeOfObject.Freeze, "freezeCircles", true);
                // The freeze circle is an ordinary face circle with FreezeCircle added on top. Its
                // two colours are a light blue (0.5, 0.8, 1) for frozen and white for unfrozen,
                // and both are set before Fill(f) runs.
                var f = go.AddComponent<FreezeCircle>();
                f.freeze = new Color(0.5f, 0.8f, 1f, 1f);
                f.unfreeze = Color.white;
                Fill(f);
                return go;
            });
            Prefab("Items/" + TypeOfObject.MAGNET, () => { var go = Circle(TypeOfObject.MAGNET, EnumTypeOfObject.Magnet, "magnetCircles", false); go.AddComponent<Magnet>(); return go; });
            Prefab("Items/" + TypeOfObject.GRAVITRON, () => { var go = Circle(TypeOfObject.GRAVITRON, EnumTypeOfObject.Gravitron, "circles", false); go.AddComponent<Gravitron>(); return go; });
            Prefab("Items/" + TypeOfObject.GHOST, () => { var go = Circle(TypeOfObject.GHOST, EnumTypeOfObject.Ghost, "circles", false); go.AddComponent<Ghost>(); return go; });
            Prefab("Items/" + TypeOfObject.BUTTONLASER, () => { var go = Circle(TypeOfObject.BUTTONLASER, EnumTypeOfObject.ButtonLaser, "circles", false); go.AddComponent<LaserButton>(); return go; });
            Prefab("Items/" + TypeOfObject.BOMB, Bomb);
            Prefab("Items/" + TypeOfObject.LASER, Laser);
            Prefab("Items/" + TypeOfObject.REFLECTOR, Reflector);
        }

        /// <summary>
        /// Every prefab in this file gets its single TypeOfObject through this helper. The returned
        /// component is not used by any caller shown here.
        /// </summary>
        static TypeOfObject Item(GameObject go, EnumTypeOfObject type)
        {
            var t = go.AddComponent<TypeOfObject>();
            t.type = type;
            return t;
        }

        /// <summary>A circle of radius 0.5; child 0 is the white flash. Face circles have eyes and a mouth.</summary>
        static GameObject Circle(string name, EnumTypeOfObject type, string tag, bool face)
        {
            var go = new GameObject(name) { tag = tag };
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<CircleCollider2D>().radius = 0.5f;
            // WhiteBg is created before any other child, which is why it ends up as child 0.
            Go("WhiteBg", go.transform).AddComponent<SpriteRenderer>();
            Item(go, type);
            var c = go.AddComponent<ControllerCircle>();
            c.defaultScale = Vector3.one;
            // Both sprite and spriteOut point at the root's own SpriteRenderer, not at the WhiteBg
            // child.
            c.sprite = go.GetComponent<SpriteRenderer>();
            c.spriteOut = c.sprite;
            Fill(c);
            // This runs after Fill(c), so for faceless circles spriteIn ends up null whatever Fill
            // assigned.
            if (!face) c.spriteIn = null;
            // Both eye highlights must already be set by Fill; a null here would throw during the
            // build.
            c.blikEye1.SetActive(false);
            c.blikEye2.SetActive(false);
            return go;
        }

        static GameObject Ball()
        {
            // The ball is the only item given a Rigidbody2D, and it is placed on layer 10. Its
            // collider has a radius of 0.15, against 0.5 for circles.
            var go = new GameObject(TypeOfObject.BALL) { tag = "ball", layer = 10 };
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<CircleCollider2D>().radius = 0.15f;
            go.AddComponent<Rigidbody2D>();
            Item(go, EnumTypeOfObject.Knopka);
            var k = go.AddComponent<ControllerKnopka>();
            // The Spider child carries both the body Animator and the body SpriteRenderer.
            var spider = Go("Spider", go.transform);
            k.SpiderForGamePlay = spider;
            k.animatorBody = spider.AddComponent<Animator>();
            k.spriteBody = spider.AddComponent<SpriteRenderer>();
            var helper = Go("JumpHelper", go.transform);
            k.jumpHelper = helper.AddComponent<JumpHelper>();
            k.jumpHelper.line = helper.AddComponent<LineRenderer>();
            // The line's material uses a shader that is looked up by name when the prefab is
            // built.
            k.jumpHelper.line.material = new Material(Shader.Find("JumpHelper"));
            k.winClip = Go("WinClip", go.transform).AddComponent<GAF.Core.GAFBakedMovieClip>();
            Fill(k);
            return go;
        }

        static GameObject Bomb()
        {
            // The bomb's LineRenderer sits on the root, and its particles sit on a separate Burst
            // child.
            var go = new GameObject(TypeOfObject.BOMB) { tag = "bombs" };
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<CircleCollider2D>().radius = 0.3f;
            go.AddComponent<LineRenderer>();
            Go("Burst", go.transform).AddComponent<ParticleSystem>();
            Item(go, EnumTypeOfObject.Bomb);
            go.AddComponent<Bomb>();
            return go;
        }

        /// <summary>
        /// Child 0 is the beam (its collider, line and sparks); children 1 and 2 are the two ends, each
        /// with a small collider tagged as a laser point.
        /// </summary>
        static GameObject Laser()
        {
            // The root, tagged "Laser", has no collider of its own. Hits come from the beam (tag
            // "lasers", layer 9) and from the two laserPoint colliders.
            var go = new GameObject(TypeOfObject.LASER) { tag = "Laser" };
            Item(go, EnumTypeOfObject.Laser);
            // The beam must be created before the ends so that it is child 0 and End1 and End2 are
            // children 1 and 2.
            var beam = Go("Beam", go.transform);
            beam.tag = "lasers";
            beam.layer = 9;
            beam.AddComponent<LineRenderer>();
            beam.AddComponent<BoxCollider2D>();
            Go("Sparks", beam.transform).AddComponent<ParticleSystem>();
            // The laser component lives on the beam, while Pos1 and Pos2 are the beam's siblings
            // under the root, not its children.
            var l = beam.AddComponent<laser>();
            l.Pos1 = LaserEnd("End1", go.transform);
            l.Pos2 = LaserEnd("End2", go.transform);
            l.width = 0.1f;
            return go;
        }

        /// <summary>
        /// Returns the end's transform, not the tagged Point grandchild that holds the 0.15
        /// collider.
        /// </summary>
        static Transform LaserEnd(string name, Transform parent)
        {
            var end = Go(name, parent);
            var point = Go("Point", end.transform);
            point.tag = "laserPoint";
            point.AddComponent<CircleCollider2D>().radius = 0.15f;
            return end.transform;
        }

        static GameObject Reflector()
        {
            var go = new GameObject(TypeOfObject.REFLECTOR) { tag = "reflectors" };
            // With a scale of 0.2, the 5 × 1 box becomes a collider of 1 × 0.2 in world units.
            go.transform.localScale = Vector3.one * 0.2f;
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<BoxCollider2D>().size = new Vector2(5, 1);
            Item(go, EnumTypeOfObject.Reflector);
            go.AddComponent<Reflector>();
            return go;
        }
    }
}
