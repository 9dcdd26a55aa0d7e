/*
 * Lowers a camera's near clip distance while the body in view is one of five named moons, and
 * restores it otherwise. The check runs every LateUpdate and again before each camera culls. In
 * the map or tracking station the body comes from the planetarium camera's target, and in flight
 * from the active vessel's main body. The first near clip seen for each camera is kept in
 * originals and the value written is kept in applied, so Restore undoes only this class's own
 * change.
 */
using System.Collections.Generic;
using UnityEngine;

[KSPAddon(KSPAddon.Startup.Instantly, true)]
[DefaultExecutionOrder(32000)]
public sealed class MatroschkaSmallMoonMapCamera : MonoBehaviour
{
    /// <summary>
    /// Holds the first near clip value seen for each camera until Restore clears it, so repeated
    /// lowering never overwrites the value to restore.
    /// </summary>
    private readonly Dictionary<Camera, float> originals =
        new Dictionary<Camera, float>();

    private readonly Dictionary<Camera, float> applied =
        new Dictionary<Camera, float>();

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void OnEnable()
    {
        Camera.onPreCull += BeforeCull;
    }

    /// <summary>
    /// Runs for every camera; UpdateCamera acts only on the scaled-space or planetarium camera.
    /// </summary>
    private void BeforeCull(Camera cam)
    {
        UpdateCamera(cam);
    }

    private void LateUpdate()
    {
        UpdateCamera(null);
    }

    private void UpdateCamera(Camera rendering)
    {
        var planetarium = PlanetariumCamera.fetch;
        var mapOpen = HighLogic.LoadedScene == GameScenes.TRACKSTATION
            || MapView.MapIsEnabled;

        CelestialBody body = null;
        if (mapOpen && planetarium != null && planetarium.target != null)
        {
            body = planetarium.target.celestialBody;
            if (body == null && planetarium.target.vessel != null)
                body = planetarium.target.vessel.mainBody;
        }

        if (!mapOpen && HighLogic.LoadedSceneIsFlight
            && FlightGlobals.ActiveVessel != null)
        {
            body = FlightGlobals.ActiveVessel.mainBody;
        }

        if (body == null || !IsSmallMoon(body.bodyName))
        {
            Restore();
            return;
        }

        // A pre-cull call for any other camera returns here without changing it.
        var cam = rendering;
        if (cam != null && cam.name != "Camera ScaledSpace"
            && (planetarium == null || cam != planetarium.GetComponent<Camera>()))
        {
            return;
        }

        if (cam == null && mapOpen && planetarium != null)
            cam = planetarium.GetComponent<Camera>();

        if (cam == null)
        {
            foreach (var candidate in Camera.allCameras)
            {
                if (candidate.name == "Camera ScaledSpace")
                {
                    cam = candidate;
                    break;
                }
            }
        }

        if (cam == null)
            return;

        if (!originals.ContainsKey(cam))
            originals.Add(cam, cam.nearClipPlane);

        // For example, a radius of 6000 gives 6000 / 6000 * 0.005 = 0.005; the result is floored
        // at 0.000001 and never exceeds the original.
        var near = Mathf.Min(originals[cam],
            Mathf.Max(0.000001f, (float)(body.Radius / 6000.0 * 0.005)));
        cam.nearClipPlane = near;
        applied[cam] = near;
    }

    private void Restore()
    {
        foreach (var entry in originals)
        {
            var cam = entry.Key;
            float current;
            // A camera is reverted only if its near clip still equals the value written here, so a
            // change made meanwhile by other code is kept.
            if (cam != null && applied.TryGetValue(cam, out current)
                && Mathf.Approximately(cam.nearClipPlane, current))
            {
                cam.nearClipPlane = entry.Value;
            }
        }

        // Clearing lets the next lowering record a fresh original.
        originals.Clear();
        applied.Clear();
    }

    private static bool IsSmallMoon(string name)
    {
        return name == "MMFips"
            || name == "MMPico"
            || name == "MMNano"
            || name == "MMAtto"
            || name == "MMFemto";
    }

    private void OnDestroy()
    {
        Camera.onPreCull -= BeforeCull;
        Restore();
    }

    /// <summary>
    /// Unsubscribing here matches the subscription in OnEnable, so a disabled component gets no
    /// pre-cull calls.
    /// </summary>
    private void OnDisable()
    {
        Camera.onPreCull -= BeforeCull;
        Restore();
    }
}
