/*
 * Plays the game's part: a frame for each triple SCENE BODY RADIUS, printing the near clips, then
 * the add-on's end.
 */
using System;
using System.Globalization;
using UnityEngine;

Game.Start();
for (var i = 0; i + 2 < args.Length; i += 3)
{
    Game.Frame(args[i], args[i + 1], double.Parse(args[i + 2], CultureInfo.InvariantCulture));
    Print(args[i] + " " + args[i + 1]);
}

Game.Addon.SendMessage("OnDisable");
Game.Addon.SendMessage("OnDestroy");
Print("end");

void Print(string head)
{
    foreach (var cam in Camera.allCameras)
        head += ", " + cam.name + " " + cam.nearClipPlane.ToString(CultureInfo.InvariantCulture);
    Console.WriteLine(head);
}

/// <summary>Shared with the tests, which make the cameras once.</summary>
public static class Game
{
    public static readonly Camera Scaled = new GameObject("Camera ScaledSpace").AddComponent<Camera>();
    public static readonly Camera Planetarium = new GameObject("PlanetariumCamera").AddComponent<Camera>();
    private static readonly PlanetariumCamera fetch = Planetarium.gameObject.AddComponent<PlanetariumCamera>();
    public static GameObject Addon;

    public static void Start()
    {
        Addon = new GameObject("MatroschkaSmallMoonMapCamera");
        Addon.AddComponent<MatroschkaSmallMoonMapCamera>();
    }

    /// <summary>Puts the body in view as the scene says, then runs a frame as the engine does.</summary>
    public static void Frame(string scene, string name, double radius)
    {
        var body = new CelestialBody { bodyName = name, Radius = radius };
        HighLogic.LoadedScene = scene == "trackstation" ? GameScenes.TRACKSTATION : GameScenes.FLIGHT;
        MapView.MapIsEnabled = scene == "map";
        FlightGlobals.ActiveVessel = new Vessel { mainBody = body };
        fetch.target = scene == "trackstation"
            ? new MapObject { celestialBody = body }
            : new MapObject { vessel = FlightGlobals.ActiveVessel };
        Addon.SendMessage("LateUpdate");
        foreach (var cam in Camera.allCameras)
            Camera.onPreCull(cam);
    }
}
