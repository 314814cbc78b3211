// A stand-in for the Unity engine, not the engine: objects, components, scripts and what they show and play.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour script)
            {
                Engine.unstarted.Add(script);
            }
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// Here SetActive only logs. The object's scripts keep getting Update and FindObjectOfType
        /// still finds them, unlike Unity, where an inactive object's scripts stop and are skipped.
        /// </summary>
        public void SetActive(bool value) => Engine.Log(name, value ? "shown" : "hidden");

        internal void Send(string method, params object[] args)
        {
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToArray())
            {
                script.Send(method, args);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() where T : class => GetComponent<T>() ?? Engine.objects
            .Where(o => o.transform.parent == transform)
            .Select(o => o.transform.GetComponentInChildren<T>())
            .FirstOrDefault(c => c != null);

        public T GetComponentInParent<T>() where T : class => GetComponent<T>() ?? transform.parent?.GetComponentInParent<T>();

        internal void Log(string what) => Engine.Log(gameObject.name, what);
    }

    public class Transform : Component
    {
        public Vector3 position;
        /// <summary>
        /// Parent is a plain field in this stub, so a child's position never follows its parent. In
        /// Unity, moving a parent moves its children.
        /// </summary>
        public Transform parent;
    }

    public class MonoBehaviour : Component
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // Calls a method by name, private ones too, as the engine does for Start, Update and messages.
        internal object Send(string method, params object[] args) =>
            GetType().GetMethod(method, Any)?.Invoke(this, Any | BindingFlags.DoNotWrapExceptions, null, args, null);

        public void StartCoroutine(string methodName, object value = null) =>
            Engine.Start(new Routine(this, (IEnumerator)Send(methodName, value == null ? [] : [value]), true));

        public void StopAllCoroutines() => Engine.routines.ForEach(r => r.dead |= r.owner == this && r.stoppable);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.Start(new Routine(this, Repeat(methodName, time, repeatRate), false));

        IEnumerator Repeat(string methodName, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            while (true)
            {
                Send(methodName);
                yield return new WaitForSeconds(repeatRate);
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    /// <summary>A circle that reports overlaps to the scripts on its object.</summary>
    public class Collider2D : Component
    {
        public float radius = 0.5f;
    }

    public class Animator : Component
    {
        readonly Dictionary<string, float> floats = new();

        public void SetTrigger(string name) => Log("trigger " + name);

        public void SetBool(string name, bool value) => Log($"{name} {value}");

        public void SetFloat(string name, float value)
        {
            if (floats.GetValueOrDefault(name) != value)
            {
                floats[name] = value;
                Log($"{name} {value}");
            }
        }
    }

    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { set => Log("sprite " + value.name); }
    }

    public class AudioSource : Component
    {
        float level = 1;
        AudioClip current;

        public float volume { get => level; set => level = Math.Clamp(value, 0, 1); }
        public float pitch { set => Log($"pitch {value:0.00}"); }
        public AudioClip clip { get => current; set { current = value; Log("clip " + (value?.name ?? "none")); } }

        public void Play() => Log("plays " + clip?.name);

        public void Pause() => Log("pauses");

        public void Stop() => Log("stops");

        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Log("plays once " + clip.name);
    }

    public record struct Vector2(float x, float y)
    {
        public float sqrMagnitude => x * x + y * y;

        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);

        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    }

    public record struct Vector3(float x, float y, float z);

    public static class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);
    }

    public static class Random
    {
        static System.Random numbers = new();

        public static void InitState(int seed) => numbers = new System.Random(seed);

        public static int Range(int minInclusive, int maxExclusive) => numbers.Next(minInclusive, maxExclusive);

        /// <summary>
        /// NextDouble stays below 1, so this stub never returns maxInclusive. Unity's float Range
        /// can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)numbers.NextDouble() * (maxInclusive - minInclusive);
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        float current;

        /// <summary>
        /// This stub sets the value without clamping, unlike Unity's Slider, which keeps value
        /// between minValue and maxValue (0 and 1 by default).
        /// </summary>
        public float value { get => current; set { current = value; Log("value " + value); } }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text { set => Log("text " + value); }
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        /// <summary>What the host hands a script for an action: performed with a value, or canceled.</summary>
        public readonly record struct CallbackContext(bool performed, Vector2 value)
        {
            /// <summary>
            /// Unity also has a started phase, so there canceled is not simply the negation of
            /// performed.
            /// </summary>
            public bool canceled => !performed;

            public T ReadValue<T>() => (T)(object)value;
        }
    }
}
