// A stand-in for the Unity engine, not the engine: the host's frame loop, scenes, coroutines and 2D triggers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        const float Step = 0.02f; // 50 frames a second
        static long frame;
        static readonly HashSet<(Collider2D, Collider2D)> touching = new();
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<MonoBehaviour> unstarted = new();
        internal static readonly List<Routine> routines = new();

        /// <summary>The scenes in build order, each as the code that builds it.</summary>
        public static readonly List<Action> scenes = new();
        /// <summary>Where what the screen and speakers would show goes, a line each.</summary>
        public static TextWriter output = Console.Out;
        public static double time => frame * (double)Step;

        /// <summary>Runs the given simulated seconds, frame by frame.</summary>
        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / Step); n > 0; n--)
            {
                frame++;
                while (unstarted.Count > 0)
                {
                    MonoBehaviour script = unstarted[0];
                    unstarted.RemoveAt(0);
                    script.Send("Start");
                }
                Each("FixedUpdate");
                Physics();
                Each("Update");
                foreach (Routine routine in routines.ToArray())
                {
                    if (!routine.dead && routine.due <= time + 1e-6)
                    {
                        routine.Step();
                    }
                }
                routines.RemoveAll(r => r.dead);
            }
        }

        internal static void Log(string name, string what) => output.WriteLine($"{time:0.00} {name}: {what}");

        internal static void Start(Routine routine)
        {
            routines.Add(routine);
            routine.Step();
        }

        internal static void Load(Action scene)
        {
            routines.ForEach(r => r.dead = true);
            routines.Clear();
            objects.Clear();
            unstarted.Clear();
            touching.Clear();
            scene();
        }

        static void Each(string method)
        {
            foreach (GameObject obj in objects.ToArray())
            {
                obj.Send(method);
            }
        }

        // Moves every Rigidbody2D, then tells both sides of each pair of circles that starts or stops overlapping.
        static void Physics()
        {
            List<Component> parts = objects.SelectMany(o => o.components).ToList();
            foreach (Rigidbody2D body in parts.OfType<Rigidbody2D>())
            {
                Vector3 p = body.transform.position;
                // No gravity is applied, so a body moves only by its own velocity, unlike a Unity
                // Rigidbody2D, which falls by default.
                body.transform.position = new Vector2(p.x + body.velocity.x * Step, p.y + body.velocity.y * Step);
            }
            List<Collider2D> colliders = parts.OfType<Collider2D>().ToList();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null)
                    {
                        continue;
                    }
                    Vector3 p = a.transform.position, q = b.transform.position;
                    float reach = a.radius + b.radius;
                    bool overlap = new Vector2(p.x - q.x, p.y - q.y).sqrMagnitude < reach * reach;
                    if (overlap ? touching.Add((a, b)) : touching.Remove((a, b)))
                    {
                        string message = overlap ? "OnTriggerEnter2D" : "OnTriggerExit2D";
                        a.gameObject.Send(message, b);
                        b.gameObject.Send(message, a);
                    }
                }
            }
        }
    }

    // A coroutine or a repeating invoke: resumed when due, until it ends or is stopped.
    internal class Routine(MonoBehaviour owner, IEnumerator steps, bool stoppable)
    {
        public readonly MonoBehaviour owner = owner;
        public readonly bool stoppable = stoppable;
        public double due;
        public bool dead;

        public void Step()
        {
            if (!steps.MoveNext())
            {
                dead = true;
                return;
            }
            // null waits for the next frame
            due = Engine.time + (steps.Current is WaitForSeconds wait ? wait.seconds : 0.01);
        }
    }

    public record WaitForSeconds(float seconds);
}

namespace UnityEngine.SceneManagement
{
    public record struct Scene(int buildIndex);

    public static class SceneManager
    {
        static int active;

        public static Scene GetActiveScene() => new(active);

        public static void LoadScene(int sceneBuildIndex)
        {
            active = sceneBuildIndex;
            // The scene is built at once in this stub and its scripts start on the next Run frame.
            // Unity instead finishes the load in the next frame.
            Engine.Load(Engine.scenes[sceneBuildIndex]);
        }
    }
}
