// Stand-in for the Unity engine (UnityEngine), not the engine: bodies, lights, sound and contacts.
// A body moves by its velocity each frame and by the two force calls; no gravity, no collision
// detection: the host delivers contacts with SendMessage.
namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag;
        public bool isKinematic;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity += force / mass * (mode == ForceMode.Impulse ? 1f : Time.deltaTime);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode = ForceMode.Force)
        {
            Vector3 away = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
            if (away.magnitude <= explosionRadius)
            {
                AddForce(away.normalized * explosionForce * (1f - away.magnitude / explosionRadius), mode);
            }
        }
    }

    public class Collider : Component { }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class Light : Behaviour
    {
        public float intensity = 1f, range = 10f;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
    }
}
