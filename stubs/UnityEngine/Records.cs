// Stand-in for the Unity engine (not Unity's code): audio, particles, renderers, the camera, sprites
// and gizmos, as plain records. Nothing is heard or drawn.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float maxDistance = 500;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying then stays true until Stop, even after the point where a clip that doesn't
        /// loop would have ended in Unity.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
    }

    public class LineRenderer : Component
    {
        private readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public int pixelWidth = 1280;
        public int pixelHeight = 720;

        // A perspective projection: pixels from the bottom left, z the depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.rotation.Inverse() * (position - transform.position);
            float scale = pixelHeight * 0.5f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(pixelWidth * 0.5f + local.x / local.z * scale, pixelHeight * 0.5f + local.y / local.z * scale, local.z);
        }
    }

    public class Sprite : Object
    {
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
