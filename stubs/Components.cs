// Stand-in for Unity's UnityEngine components: physics, animation, rendering, camera and sound keep their values; nothing moves, is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public RigidbodyConstraints constraints;
        public void AddForce(Vector3 force) => velocity += force * Time.fixedDeltaTime;
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
    }

    public struct ContactPoint
    {
        public Vector3 normal;
    }

    /// <summary>What the host reports of a contact: the other object and the contact's normal.</summary>
    public class Collision
    {
        readonly ContactPoint contact;

        public Collision(GameObject other, Vector3 normal)
        {
            gameObject = other;
            contact.normal = normal;
        }

        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
        public ContactPoint GetContact(int index) => contact;
    }

    public class Animator : Component
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; } = true;
        public void Stop() => isPlaying = false;
    }

    public class Material : Object
    {
        public Color color = new Color(1f, 1f, 1f);
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    /// <summary>A top-down orthographic view centred on the camera's x and z.</summary>
    public class Camera : Component
    {
        public float orthographicSize = 5f, aspect = 1f;

        public static Camera main => Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / (2f * orthographicSize * aspect) + 0.5f, (position.z - c.z) / (2f * orthographicSize) + 0.5f, c.y - position.y);
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f, pitch = 1f;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }
}
