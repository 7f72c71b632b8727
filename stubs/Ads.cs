// Stand-in for the game's ad service: each call logs one line and shows nothing.
using UnityEngine;

public static class Ads
{
    public static void Config() => Debug.Log("Ads: config");
    public static void Interstitial() => Debug.Log("Ads: interstitial");
    public static void InterstitialGame() => Debug.Log("Ads: game interstitial");
}
