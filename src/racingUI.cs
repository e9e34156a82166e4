/// <summary>
/// A static message number and target name that any script can set.
/// </summary>
public static class racingUI
{
    public static int _mesNumber;
    public static string _mesTargetName;
}
