/*
 * Setting _rebuildSw makes the next Update swap the previous part object for an empty one named
 * _partsCode and set _isComplete.
 */
using UnityEngine;

public class buildMachine : MonoBehaviour
{
    public string _partsCode;
    public bool _rebuildSw, _isComplete;

    GameObject _part;

    void Update()
    {
        if (_rebuildSw)
        {
            _rebuildSw = false;
            if (_part != null)
            {
                Destroy(_part);
            }
            //  パーツの形状データは未収録：コード名だけの空のパーツ
            _part = new GameObject(_partsCode);
            _isComplete = true;
        }
    }
}
