/// <summary>
/// Global static settings read across scripts; raceScene.startRace sets the volume and blur level.
/// </summary>
public static class config
{
    public static float _sSEvol;
    public static int _voiceType, _gMotionBlur;
    public static bool _usingDebug;
}
