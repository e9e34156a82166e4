/*
 * Static flash, shake and noise switches, with a shake position and magnitude shared globally.
 */
using UnityEngine;

public static class camFlash
{
    public static bool _flashSw, _shakeSw, _noiseSw;
    public static Vector3 _shakePos;
    public static float _shakeMagnitude;
}
