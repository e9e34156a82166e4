/*
 * Race-wide static state; _otherPlayers starts empty, and the three _systemErrorAmounts entries
 * are what raceScene.report logs as fault shares.
 */
using UnityEngine;

public static class commonVariables
{
    public static GameObject[] _otherPlayers = new GameObject[0];
    public static bool _isPause, _enabledOverride, _preOverride, _uiDam, _uiHit, _useReverseshift, _alwaysRepaintMode;
    public static float _cv_raceStatus, _tatkTime, _rsProgress;
    public static int _jkrState, _raceMode;
    public static float[] _systemErrorAmounts = new float[3];
    public static string[] _astNames;
}
