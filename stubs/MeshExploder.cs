// Stand-in for MeshExploder, an outside mesh-explosion effect (a renderer), not rebuilt: it logs the explosion.
using UnityEngine;

public class MeshExploder : MonoBehaviour
{
    public void Explode(Transform target)
    {
        Debug.Log("MeshExploder: " + target.name + " explodes");
    }
}
