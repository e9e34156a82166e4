/*
 * Gives a scene object integer health, which a bomb blast lowers in the tests.
 */
using UnityEngine;

public class breakableObject : MonoBehaviour
{
    public int _currentHealth;
}
