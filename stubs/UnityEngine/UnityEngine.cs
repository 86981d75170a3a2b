// Stand-in for the Unity engine, which is not rebuilt here: only the members the launcher calls, plus
// the little that runs components as the engine does (AddComponent, then Awake, Start, Update each
// frame and OnDisable, called by name). Debug lines and text set on text components go to the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        private readonly List<MonoBehaviour> _components = new List<MonoBehaviour>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public string name { get; set; }

        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// Creates the component on this object and calls its Awake, as the engine does.
        /// </summary>
        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T();
            component.gameObject = this;
            _components.Add(component);
            PlayerLoop.Register(component);
            component.SendMessage("Awake");
            return component;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            activeSelf = value;
            if (!value)
            {
                foreach (var component in _components)
                {
                    component.SendMessage("OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour
    {
        internal bool started;

        public GameObject gameObject { get; internal set; }

        /// <summary>
        /// Calls the named message method of the component, public or private, when it has one.
        /// </summary>
        public void SendMessage(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            method?.Invoke(this, null);
        }
    }

    /// <summary>
    /// The engine's frame loop: Start once before a component's first frame, then Update each frame,
    /// for the components whose object is active.
    /// </summary>
    public static class PlayerLoop
    {
        private static readonly List<MonoBehaviour> Components = new List<MonoBehaviour>();

        internal static void Register(MonoBehaviour component)
        {
            lock (Components)
            {
                Components.Add(component);
            }
        }

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            MonoBehaviour[] components;
            lock (Components)
            {
                components = Components.ToArray();
            }
            foreach (var component in components)
            {
                if (!component.gameObject.activeSelf)
                {
                    continue;
                }
                if (!component.started)
                {
                    component.started = true;
                    component.SendMessage("Start");
                }
                component.SendMessage("Update");
            }
        }

        /// <summary>
        /// Disables and forgets every component, as unloading the scene does.
        /// </summary>
        public static void Clear()
        {
            MonoBehaviour[] components;
            lock (Components)
            {
                components = Components.ToArray();
                Components.Clear();
            }
            foreach (var component in components)
            {
                component.SendMessage("OnDisable");
            }
        }
    }

    public static class Application
    {
        public static string version { get; set; } = "1.0.0";

        public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Launcher_Data");

        /// <summary>
        /// Set by Quit; a host that starts the application again in the same process clears it.
        /// </summary>
        public static bool isQuitting { get; set; }

        public static void Quit()
        {
            isQuitting = true;
            Debug.Log("Application.Quit");
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        private static readonly object Gate = new object();

        public static void Log(object message)
        {
            Write(message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: " + exception);
        }

        private static void Write(object message)
        {
            lock (Gate)
            {
                Console.WriteLine(message);
            }
        }
    }
}

namespace UnityEngine.Events
{
    /// <summary>
    /// The scene wires no listeners here, so invoking it does nothing.
    /// </summary>
    public class UnityEvent
    {
        public void Invoke()
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The build index of the last scene asked for, or -1 while the first scene runs.
        /// </summary>
        public static int loadedSceneIndex { get; private set; } = -1;

        public static void LoadScene(int sceneBuildIndex)
        {
            loadedSceneIndex = sceneBuildIndex;
            Debug.Log("SceneManager.LoadScene " + sceneBuildIndex);
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Imported by the launcher's scripts; nothing of it is called.
    /// </summary>
    public class Button : MonoBehaviour
    {
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : MonoBehaviour
    {
        private string _text = string.Empty;

        public string text
        {
            get { return _text; }
            set
            {
                _text = value;
                Debug.Log("[" + gameObject?.name + "] " + value);
            }
        }
    }
}
