// Stand-in for the Unity engine, which cannot run here: only the members that the game's scripts,
// the example and the tests call. It runs frames, invokes, coroutines, prefs and a real HTTP GET.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    public static class Engine
    {
        internal static int frame;

        // One frame: each active behaviour runs its part of it, in the order of the scene.
        public static void Step(float seconds)
        {
            frame++;
            Time.time += Time.deltaTime = seconds * Time.timeScale;
            Behaviours().ForEach(behaviour => behaviour.Frame());
        }

        public static void DrawGizmos() => Behaviours().ForEach(behaviour => behaviour.Call("OnDrawGizmos"));

        static List<MonoBehaviour> Behaviours() =>
            GameObject.scene.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
    }

    public class GameObject
    {
        internal static List<GameObject> scene = new();
        internal List<Component> components = new();
        public string tag = "Untagged";
        public bool activeSelf = true;
        public Transform transform;

        public GameObject()
        {
            scene.Add(this);
            transform = AddComponent<Transform>();
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => scene.Where(o => o.activeSelf && o.tag == tag).ToArray();
    }

    public class Component { public GameObject gameObject; public Transform transform => gameObject.transform; }

    public class MonoBehaviour : Component
    {
        bool awoken;
        List<Invoke> invokes = new();
        List<(IEnumerator routine, int frame, float wake)> coroutines = new();

        // Awake and Start on the first frame, then Update, the due invokes and the due coroutines.
        internal void Frame()
        {
            // Awake runs here on the behaviour's first frame, together with Start; Unity calls
            // Awake when the object is created or loaded, before any Start.
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
                if (Call("Start") is IEnumerator start)
                    StartCoroutine(start);
            }
            Call("Update");
            foreach (var invoke in invokes.Where(i => i.next <= Time.time))
            {
                invoke.next += invoke.rate;
                Call(invoke.method);
            }
            foreach (var routine in coroutines.Where(c => c.frame < Engine.frame && c.wake <= Time.time).ToList())
            {
                coroutines.Remove(routine);
                StartCoroutine(routine.routine);
            }
        }

        internal object Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            invokes.Add(new Invoke { method = methodName, next = Time.time + time, rate = repeatRate });

        // Runs the routine to its next yield; Frame resumes it on a later frame.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                coroutines.Add((routine, Engine.frame, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
        }
    }

    internal class Invoke { public string method; public float next, rate; }

    public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.Euler(0, 0, 0);
        public Vector3 TransformDirection(Vector3 direction) => new(N.Vector3.Transform(direction.v, rotation.q));
    }

    public struct Vector3
    {
        internal N.Vector3 v;
        internal Vector3(N.Vector3 v) => this.v = v;
        public Vector3(float x, float y, float z) => v = new(x, y, z);
        public static Vector3 forward => new(0, 0, 1);
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 operator *(Vector3 a, float d) => new(a.v * d);
        public static Vector3 operator /(Vector3 a, float d) => new(a.v / d);
        public override string ToString() => $"({F(v.X)}, {F(v.Y)}, {F(v.Z)})";
        static string F(float value) => value.ToString("0.00;-0.00;0.00");
    }

    public struct Quaternion
    {
        internal N.Quaternion q;
        public static Quaternion Euler(float x, float y, float z) =>
            new() { q = N.Quaternion.CreateFromYawPitchRoll(y * MathF.PI / 180, x * MathF.PI / 180, z * MathF.PI / 180) };
    }

    public struct Matrix4x4
    {
        N.Matrix4x4 m;
        public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale) =>
            new() { m = N.Matrix4x4.CreateScale(scale.v) * N.Matrix4x4.CreateFromQuaternion(rotation.q) * N.Matrix4x4.CreateTranslation(position.v) };
        public override string ToString() => m.ToString();
    }

    public struct Color
    {
        N.Vector4 v;
        public Color(float r, float g, float b, float a) => v = new(r, g, b, a);
        public static Color white => new(1, 1, 1, 1);
        public static Color Lerp(Color a, Color b, float t) => new() { v = N.Vector4.Lerp(a.v, b.v, Math.Clamp(t, 0, 1)) };
        public override string ToString() => "RGBA" + v;
    }

    public static class Gizmos
    {
        public static Color color;
        public static Matrix4x4 matrix;
        public static void DrawRay(Vector3 from, Vector3 direction) => Debug.Log($"Gizmo {color} ray from {from} along {direction}");
        public static void DrawCube(Vector3 center, Vector3 size) => Debug.Log($"Gizmo {color} cube at {center} size {size} under {matrix}");
    }

    public static class Time { public static float deltaTime, time, timeScale = 1; }

    public static class Mathf
    {
        public static float MoveTowards(float current, float target, float maxDelta) =>
            Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
    }

    public static class Debug { public static void Log(object message) => Console.WriteLine(message); }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Prefs live only in this dictionary for the life of the process, while Unity saves them
        /// to disk between runs.
        /// </summary>
        static Dictionary<string, object> keys = new();
        public static bool HasKey(string key) => keys.ContainsKey(key);
        public static void DeleteKey(string key) => keys.Remove(key);
        public static void DeleteAll() => keys.Clear();
        public static int GetInt(string key, int defaultValue = 0) => (int)keys.GetValueOrDefault(key, defaultValue);
        public static string GetString(string key) => (string)keys.GetValueOrDefault(key, "");
        public static void SetInt(string key, int value) => keys[key] = value;
        public static void SetString(string key, string value) => keys[key] = value;
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int loadedLevel;

        public static void LoadLevel(int index)
        {
            loadedLevel = index;
            // Only empties the scene and records the index, at once; Unity replaces the scene with
            // the level's objects, and the load completes on a later frame.
            GameObject.scene.Clear();
            Debug.Log("Loaded level " + index);
        }
    }

    // Downloads the URL when constructed; WWW_HOST, when set, replaces its scheme and host.
    public class WWW
    {
        public string text = "";

        public WWW(string url)
        {
            var host = Environment.GetEnvironmentVariable("WWW_HOST");
            if (host != null)
                url = host + new Uri(url).PathAndQuery;
            // Blocks until the download ends and only logs a failure, leaving text empty; Unity's
            // WWW downloads in the background and reports failures through its error field.
            try { text = new HttpClient().GetStringAsync(url).GetAwaiter().GetResult(); }
            catch (Exception e) { Debug.Log(e.Message); }
        }
    }

    public class AudioSource : Component { public bool mute; }

    public static class AudioListener { public static float volume = 1; }

    public class Animator : Component
    {
        Dictionary<string, bool> bools = new();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }

    public class HideInInspector : Attribute { }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text = ""; public Color color = Color.white; }

    public class Image : Component { }

    public class Toggle : Component { public bool isOn = true; }
}

namespace UnityScript.Lang
{
    public static class UnityBuiltins { public static int parseInt(string value) => int.Parse(value); }
}
