// Plain stand-in for the AdColony video ad plugin, written for this project's scripts; not that
// plugin's code. No video is fetched or played: a zone has a video once Configure has named it, and
// ShowVideoAd logs the ad and calls OnVideoFinished at once.
using System.Collections.Generic;
using UnityEngine;

public enum ADCVideoZoneType
{
    None,
    Interstitial,
    V4VC,
}

public class AdColony
{
    public delegate void VideoFinishedDelegate(bool adShown);

    public static VideoFinishedDelegate OnVideoFinished;

    private static readonly List<string> zones = new List<string>();

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
        zones.Clear();
        zones.AddRange(zoneIds);
    }

    public static bool IsVideoAvailable(string zoneId)
    {
        return zones.Contains(zoneId);
    }

    public static void ShowVideoAd(string zoneId)
    {
        bool shown = IsVideoAvailable(zoneId);
        Debug.Log(shown ? "AdColony: video ad shown in zone " + zoneId : "AdColony: no video in zone " + zoneId);
        if (OnVideoFinished != null) OnVideoFinished(shown);
    }
}
