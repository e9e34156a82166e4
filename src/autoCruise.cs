/*
 * Component holding one flag, _forceReturnFlag, with no behaviour of its own.
 */
using UnityEngine;

public class autoCruise : MonoBehaviour
{
    public bool _forceReturnFlag;
}
