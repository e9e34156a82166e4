/// <summary>
/// Holds one static flag, _shiftVirusTrigger, that any script can set or read.
/// </summary>
public static class ModPlayerParameter
{
    public static bool _shiftVirusTrigger;
}
