/// <summary>
/// A single static switch, _forceHexEffect, that any script can read.
/// </summary>
public static class vanishHex
{
    public static bool _forceHexEffect;
}
