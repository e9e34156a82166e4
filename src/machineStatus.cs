/*
 * Per-machine stats and state flags that other scripts read and write; getBackupStatus copies the
 * chosen form's maximum energy from its backup array.
 */
using UnityEngine;

public class machineStatus : MonoBehaviour
{
    public float _processingSpeed, _currentOrGage, _currentEnergy, _maxEnergy, _absorbEnergy;
    public int _currentHealth, _maxHealth, _maxHealthSub, _isBldAtk;
    public bool _enabledOverride, _jkrEnabled, _animOr, _animJkr, _lockBst, _lockLwep, _lockRwep, _currentyAutoDrive, _isSnipeMode, _isShifting;
    public float[] _rsParamBackupMain, _rsParamBackupSub;

    //  その形態のステータスをバックアップから取り出す（5番は最大エネルギー）
    public void getBackupStatus(bool isMain)
    {
        // An array with fewer than six entries throws here.
        float[] _backup = isMain ? _rsParamBackupMain : _rsParamBackupSub;
        _maxEnergy = _backup[5];
    }
}
