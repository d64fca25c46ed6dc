// Stand-in for the Unity engine: the player loop (Awake, OnEnable, OnDisable, Start, Update, coroutines,
// OnApplicationQuit) and EngineHost, the host-side entry that only this stand-in has. Not Unity's code.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>
    /// What the host does in Unity's place: press and release keys, run frames, quit. Not a Unity API.
    /// </summary>
    public static class EngineHost
    {
        public static void PressKey(KeyCode key)
        {
            if (Input.held.Add(key))
                Input.down.Add(key);
        }

        public static void ReleaseKey(KeyCode key) => Input.held.Remove(key);

        /// <summary>
        /// One frame: Start for components not yet started, Update for every active component in
        /// DefaultExecutionOrder, then the coroutines waiting for the end of the frame.
        /// </summary>
        public static void RunFrame(float deltaTime = 0.02f)
        {
            Time.deltaTime = deltaTime;
            foreach (var behaviour in Engine.Live())
                if (behaviour.enabledNow && !behaviour.started)
                {
                    behaviour.started = true;
                    Engine.Call(behaviour, "Start");
                }
            foreach (var behaviour in Engine.Live())
                if (behaviour.enabledNow && behaviour.started)
                    Engine.Call(behaviour, "Update");
            var waiting = Engine.endOfFrame.ToList();
            Engine.endOfFrame.Clear();
            waiting.ForEach(Engine.Step);
            Input.down.Clear();
        }

        /// <summary>
        /// OnApplicationQuit for every active component, then the scene, the keys, the coroutines and the
        /// in-memory PlayerPrefs end, so the next start begins empty.
        /// </summary>
        public static void Quit()
        {
            foreach (var behaviour in Engine.Live())
                Engine.Call(behaviour, "OnApplicationQuit");
            foreach (var root in Engine.objects.Where(o => o.parentObject == null).ToList())
                root.DestroyTree();
            Input.held.Clear();
            Input.down.Clear();
            Engine.endOfFrame.Clear();
            PlayerPrefs.ints.Clear();
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<IEnumerator> endOfFrame = new List<IEnumerator>();

        /// <summary>The enabled MonoBehaviours in DefaultExecutionOrder, scene order within one order.</summary>
        internal static List<MonoBehaviour> Live() => objects.SelectMany(o => o.components.OfType<MonoBehaviour>())
            .Where(b => b.enabledNow)
            .OrderBy(b => b.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0).ToList();

        /// <summary>
        /// Brings an object and its children in line with activeInHierarchy: Awake once and OnEnable when a
        /// component becomes active, OnDisable when it stops being active.
        /// </summary>
        internal static void Activate(GameObject gameObject)
        {
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (gameObject.activeInHierarchy && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
                // Read again: Awake may have deactivated the object.
                bool active = gameObject.activeInHierarchy;
                if (active && !behaviour.enabledNow)
                {
                    behaviour.enabledNow = true;
                    Call(behaviour, "OnEnable");
                }
                else if (!active && behaviour.enabledNow)
                {
                    behaviour.enabledNow = false;
                    Call(behaviour, "OnDisable");
                }
            }
            foreach (var child in gameObject.children.ToList())
                Activate(child);
        }

        /// <summary>Runs a coroutine to its next yield; a yielded step resumes at the end of the frame.</summary>
        internal static void Step(IEnumerator routine)
        {
            if (routine.MoveNext())
                endOfFrame.Add(routine);
        }

        /// <summary>Calls the component's own method of that name, private ones and those of base classes too.</summary>
        internal static void Call(MonoBehaviour behaviour, string method)
        {
            for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var found = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                if (found == null)
                    continue;
                try
                {
                    found.Invoke(behaviour, null);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return;
            }
        }
    }
}
