/*
 * Component holding one float, _damage, for other scripts to set or read.
 */
using UnityEngine;

public class particleRateControler : MonoBehaviour
{
    public float _damage;
}
