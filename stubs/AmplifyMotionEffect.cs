// Stand-in for AmplifyMotionEffect, an outside motion-blur camera effect (a renderer), not rebuilt: only its switch.
using UnityEngine;

public class AmplifyMotionEffect : MonoBehaviour { }
