/*
 * Plain data that a bullet carries: type, power, owner, side, fault flags, mass and start
 * velocity.
 */
using UnityEngine;

public class bulletSystem : MonoBehaviour
{
    public int _wepType, _wepPow;
    public PhotonPlayer _owner;
    public bool _myBullet, _isGrenade, _errBst, _errDam, _errOr;
    public float _mass;
    public Vector3 _startVec;
}
