/*
 * Holds per-weapon energy, heat and fire-request values; raceScene gives each machine two of
 * these.
 */
using UnityEngine;

public class weaponSystem : MonoBehaviour
{
    public float _currentEnergy, _currentHeat, _wepFireHeat;
    public bool _requetFire;
}
