/*
 * A plain stand-in for the game's and its engine's (Unity) API, holding only the members that the
 * add-on, the example and the tests call. Neither host is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Empty here; in Unity this keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.name = name;
            component.gameObject = this;
            components.Add(component);
            Call(component, "Awake");
            Call(component, "OnEnable");
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SendMessage(string methodName)
        {
            foreach (var component in components)
                Call(component, methodName);
        }

        private static void Call(Component component, string methodName)
        {
            var method = component.GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
                method.Invoke(component, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Camera : Component
    {
        /// <summary>
        /// Cameras join in the constructor and are never removed; Unity's allCameras lists only
        /// enabled cameras.
        /// </summary>
        public static readonly List<Camera> allCameras = new List<Camera>();

        public static Action<Camera> onPreCull;

        public float nearClipPlane = 0.3f;

        public Camera()
        {
            allCameras.Add(this);
        }
    }

    public static class Mathf
    {
        public static float Min(float a, float b)
        {
            return Math.Min(a, b);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }

        public static bool Approximately(float a, float b)
        {
            // Unity also floors the tolerance at eight times float.Epsilon and compares with <, so
            // here a value tested against exactly zero matches only zero.
            return Math.Abs(a - b) <= 1e-6f * Math.Max(Math.Abs(a), Math.Abs(b));
        }
    }

    public class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order)
        {
        }
    }
}

public class KSPAddon : Attribute
{
    public enum Startup
    {
        Instantly
    }

    public KSPAddon(Startup startup, bool once)
    {
    }
}

public enum GameScenes
{
    FLIGHT,
    TRACKSTATION
}

public static class HighLogic
{
    public static GameScenes LoadedScene;

    public static bool LoadedSceneIsFlight
    {
        get { return LoadedScene == GameScenes.FLIGHT; }
    }
}

public static class MapView
{
    public static bool MapIsEnabled;
}

public static class FlightGlobals
{
    public static Vessel ActiveVessel;
}

public class CelestialBody
{
    public string bodyName;
    public double Radius;
}

public class Vessel
{
    public CelestialBody mainBody;
}

public class MapObject
{
    public CelestialBody celestialBody;
    public Vessel vessel;
}

public class PlanetariumCamera : UnityEngine.MonoBehaviour
{
    public static PlanetariumCamera fetch;
    public MapObject target;

    private void Awake()
    {
        fetch = this;
    }
}
