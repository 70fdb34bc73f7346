// Stand-in for Unity's engine: the frame loop (host side), time, coroutines, input, camera, log, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Host-side frame loop; in Unity the player does this.</summary>
    public static class Engine
    {
        internal class Timed { public MonoBehaviour owner; public string method; public double due; public long seq; }

        const double Eps = 1e-4;
        internal static readonly List<GameObject> sceneObjects = new();
        internal static readonly List<MonoBehaviour> behaviours = new();
        internal static readonly List<Object> pendingDestroy = new();
        internal static readonly List<Timed> invokes = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static long frame, seq;
        internal static double now;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t is not null && m is null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0 && !x.IsGenericMethodDefinition);
            return methods[(type, name)] = m;
        }

        // Engine-sent calls log exceptions and go on with the frame, as Unity does.
        static void Send(MonoBehaviour b, string name)
        {
            var m = FindMethod(b.GetType(), name);
            if (m is null) return;
            try { m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.Log(e); }
        }

        static bool Live(MonoBehaviour b) => b && !b.gameObject.isPrefab && b.gameObject.activeInHierarchy;

        public static void Step()
        {
            frame++;
            now = frame * (double)Time.deltaTime;
            Time.time = (float)now;
            SceneManager.ApplyPendingLoad();
            ApplyDestroys();
            foreach (var b in behaviours.ToArray())
                if (!b.started && Live(b)) { b.started = true; Send(b, "Start"); }
            foreach (var b in behaviours.ToArray())
                if (b.started && Live(b)) Send(b, "Update");
            var dueInvokes = invokes.Where(i => i.due <= now + Eps).OrderBy(i => i.due).ThenBy(i => i.seq).ToList();
            invokes.RemoveAll(dueInvokes.Contains);
            foreach (var i in dueInvokes)
                if (i.owner)
                {
                    if (FindMethod(i.owner.GetType(), i.method) is null) Debug.Log("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                    else Send(i.owner, i.method);
                }
            foreach (var c in coroutines.Where(c => frame >= c.frame && c.resumeAt <= now + Eps).ToList())
            {
                // Unity stops a behaviour's coroutines when it is destroyed or its object is deactivated.
                if (c.owner && c.owner.gameObject.activeInHierarchy && Advance(c)) continue;
                coroutines.Remove(c);
            }
            ApplyDestroys();
        }

        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Ceiling(Math.Round(seconds / (double)Time.deltaTime, 4));
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Runs one step of a coroutine; false when it has finished.</summary>
        internal static bool Advance(Coroutine c)
        {
            try { if (!c.routine.MoveNext()) return false; }
            catch (Exception e) { Debug.Log(e); return false; }
            c.frame = frame + 1;
            c.resumeAt = c.routine.Current is WaitForSeconds w ? now + w.seconds : 0;
            return true;
        }

        static void ApplyDestroys()
        {
            var list = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (var o in list) DestroyNow(o);
            behaviours.RemoveAll(b => b.IsDead);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.IsDead) return;
            if (o is GameObject g)
            {
                foreach (var child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                g.transform.SetParent(null, false);
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
                sceneObjects.Remove(g);
            }
            else if (o is Transform) Debug.Log("Destroying the transform component is not allowed.");
            else
            {
                o.destroyed = true;
                (o as Component)?.gameObject.components.Remove((Component)o);
            }
        }

        internal static void DestroyScene()
        {
            foreach (var g in sceneObjects.ToArray()) DestroyNow(g);
            behaviours.RemoveAll(b => b.IsDead);
            invokes.RemoveAll(i => !i.owner);
            coroutines.RemoveAll(c => !c.owner);
        }

        /// <summary>Takes a root object and its children out of the scene: no Start, no Update, survives loads.</summary>
        public static void MakePrefab(GameObject go)
        {
            go.transform.SetParent(null, true);
            void Mark(GameObject g)
            {
                g.isPrefab = true;
                sceneObjects.Remove(g);
                behaviours.RemoveAll(b => ReferenceEquals(b.gameObject, g));
                foreach (Transform child in g.transform) Mark(child.gameObject);
            }
            Mark(go);
        }

        /// <summary>For tests: empties the scene and every pending thing; prefabs and registered scenes stay.</summary>
        public static void Reset()
        {
            SceneManager.pending = null;
            pendingDestroy.Clear();
            DestroyScene();
            invokes.Clear();
            coroutines.Clear();
            Input.Clear();
        }
    }

    public static class Time
    {
        /// <summary>
        /// Here deltaTime is fixed at 0.02 seconds for every frame, unlike Unity, where it is the
        /// measured length of the last frame, so Time.time grows by exactly 0.02 per Step.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal long frame;
        internal double resumeAt;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Input
    {
        static readonly HashSet<int> buttonsDown = new();
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// A button stays down from SetMouseButtonDown(button, true) until the host calls it with
        /// false or Reset clears it, unlike Unity, where GetMouseButtonDown is true only in the
        /// frame the button was pressed.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
        /// <summary>Host-side: says whether a mouse button went down this frame.</summary>
        public static void SetMouseButtonDown(int button, bool down)
        {
            if (down) buttonsDown.Add(button); else buttonsDown.Remove(button);
        }
        internal static void Clear() { buttonsDown.Clear(); mousePosition = Vector3.zero; }
    }

    public class Camera : Component
    {
        static Camera mainCamera;
        public static Camera main
        {
            get
            {
                // With no camera, this stub builds one on first use, unlike Unity, whose
                // Camera.main is null when no enabled camera is tagged MainCamera.
                if (mainCamera is null)
                {
                    mainCamera = new Camera();
                    new GameObject("Main Camera", false).Attach(mainCamera);
                }
                return mainCamera;
            }
        }
        // Screen and world share coordinates in this stand-in.
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message?.ToString() ?? "Null");
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects() => name != SceneManager.activeName ? new GameObject[0]
            : Engine.sceneObjects.Where(g => g && g.transform.parent is null).ToArray();
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new();
        internal static string activeName = "";
        internal static string pending;

        /// <summary>Host-side: registers the code that builds a scene.</summary>
        public static void RegisterScene(string name, Action build) => builders[name] = build;

        public static void LoadScene(string name)
        {
            // An unknown scene name throws here, unlike Unity, which logs an error and loads
            // nothing.
            if (name is null || !builders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded: it is not registered.");
            pending = name;
        }

        public static Scene GetActiveScene() => new Scene { name = activeName };

        internal static void ApplyPendingLoad()
        {
            if (pending is null) return;
            string name = pending;
            pending = null;
            Engine.DestroyScene();
            activeName = name;
            builders[name]();
        }
    }
}
