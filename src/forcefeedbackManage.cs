/// <summary>
/// Holds a single static float, _powOneshot, that is shared between scripts.
/// </summary>
public static class forcefeedbackManage
{
    public static float _powOneshot;
}
