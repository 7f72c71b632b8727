public static class Constants
{
    // Static, so it survives scene loads: GranManager shows its interstitial once per app session.
    public static bool startedGame;
}
