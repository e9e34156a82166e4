/*
 * Holds the string part, weapon and colour codes of one machine, which raceScene.machine fills in.
 */
using UnityEngine;

public class machineBuildingData : MonoBehaviour
{
    public string _colorCode, _colorMain, _colorSub, _partsCodeMain, _partsCodeSub, _wepLCodeMain, _wepLCodeSub, _wepRCodeMain, _wepRCodeSub;
}
