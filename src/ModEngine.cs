/// <summary>
/// Static mod switches: whether a mod is running, and a hit absorption multiplier.
/// </summary>
public static class ModEngine
{
    public static bool _runningMod;
    public static float _hitAbsorptionMultiplier;
}
