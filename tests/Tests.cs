/*
 * xUnit builds a new Tests instance for each fact, so each fact adds a fresh add-on through Start
 * and sends it OnDestroy in Dispose. The two cameras are static and outlive single tests, so their
 * near clips are reset to 0.3 first. Each fact drives Frame with a scene, body name and radius,
 * then checks the clips the add-on leaves.
 */
using System;
using UnityEngine;
using Xunit;
using static Game;

public sealed class Tests : IDisposable
{
    public Tests()
    {
        Start();
        Scaled.nearClipPlane = 0.3f;
        Planetarium.nearClipPlane = 0.3f;
    }

    public void Dispose()
    {
        Addon.SendMessage("OnDestroy");
    }

    [Fact]
    public void MapAndTrackingStationLowerBothCameras()
    {
        Frame("trackstation", "MMPico", 6000);
        Assert.Equal(0.005f, Planetarium.nearClipPlane);
        Assert.Equal(0.005f, Scaled.nearClipPlane);
        Frame("map", "MMFemto", 3000);
        Assert.Equal(0.0025f, Planetarium.nearClipPlane);
        Assert.Equal(0.0025f, Scaled.nearClipPlane);
    }

    [Fact]
    public void FlightLowersScaledSpaceCamera()
    {
        Frame("flight", "MMNano", 6000);
        Assert.Equal(0.005f, Scaled.nearClipPlane);
    }

    [Fact]
    public void DisablingRestoresAndStopsListening()
    {
        Frame("flight", "MMFips", 6000);
        Addon.SendMessage("OnDisable");
        Assert.Equal(0.3f, Scaled.nearClipPlane);
        Camera.onPreCull?.Invoke(Scaled);
        Assert.Equal(0.3f, Scaled.nearClipPlane);
    }

    [Fact]
    public void NearClipIsFlooredAndNeverAboveOriginal()
    {
        Scaled.nearClipPlane = 0.001f;
        Frame("flight", "MMPico", 0.001);
        // At radius 0.001 the expected clip is the 0.000001 floor. Then at radius 6000, which
        // gives 0.005 in the other facts, the clip stays at the 0.001 it started with.
        Assert.Equal(0.000001f, Scaled.nearClipPlane);
        Frame("flight", "MMPico", 6000);
        Assert.Equal(0.001f, Scaled.nearClipPlane);
    }

    [Fact]
    public void OtherBodyRestoresOnlyWhatWasLowered()
    {
        var other = new GameObject("Other").AddComponent<Camera>();
        Frame("map", "MMPico", 6000);
        Assert.Equal(0.3f, other.nearClipPlane);
        Scaled.nearClipPlane = 0.2f;
        Frame("map", "Kerbin", 6000);
        Assert.Equal(0.2f, Scaled.nearClipPlane);
        Assert.Equal(0.3f, Planetarium.nearClipPlane);
    }
}
