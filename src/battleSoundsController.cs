/*
 * Holds a machine's three sound sources; photonSender.sendSe plays the two damage ones.
 */
using UnityEngine;

public class battleSoundsController : MonoBehaviour
{
    public AudioSource _breakSnd, _damage, _damageLarge;
}
