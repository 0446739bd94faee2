// Stand-in for the Unity engine (not Unity's code): rigidbodies that move by their velocity and
// gravity, axis-aligned box colliders with trigger enters, Raycast against the boxes, and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;

        // A force over one physics step, on a mass of 1.
        public void AddForce(Vector3 force)
        {
            velocity += force * Time.fixedDeltaTime;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    // Axis-aligned at its object's position; rotation and scale are not applied.
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal Vector3 min { get { return transform.position + center - size * 0.5f; } }
        internal Vector3 max { get { return transform.position + center + size * 0.5f; } }
    }

    public static class Physics
    {
        private static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        private static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        // As in Unity, a box that the ray starts in is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 d = direction.normalized;
            foreach (BoxCollider box in Boxes())
            {
                Vector3 min = box.min, max = box.max;
                bool inside = origin.x >= min.x && origin.x <= max.x && origin.y >= min.y && origin.y <= max.y && origin.z >= min.z && origin.z <= max.z;
                if ((layerMask & (1 << box.gameObject.layer)) != 0 && !inside)
                {
                    float near = 0, far = maxDistance;
                    if (Slab(origin.x, d.x, min.x, max.x, ref near, ref far) && Slab(origin.y, d.y, min.y, max.y, ref near, ref far)
                        && Slab(origin.z, d.z, min.z, max.z, ref near, ref far))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal static void Simulate()
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.useGravity)
                {
                    body.velocity += gravity * Time.fixedDeltaTime;
                }
                body.transform.position += body.velocity * Time.fixedDeltaTime;
            }
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            BoxCollider[] boxes = Boxes();
            for (int i = 0; i < boxes.Length; i++)
            {
                for (int j = i + 1; j < boxes.Length; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    var pair = new KeyValuePair<Collider, Collider>(a, b);
                    // Unlike Unity, a trigger event here needs no Rigidbody on either collider,
                    // and no OnTriggerStay or OnTriggerExit is ever sent; the boxes never push
                    // each other apart.
                    if ((a.isTrigger || b.isTrigger) && Overlap(a, b) && now.Add(pair) && !touching.Contains(pair))
                    {
                        Enter(a, b);
                        Enter(b, a);
                    }
                }
            }
            touching = now;
        }

        internal static void Clear()
        {
            touching.Clear();
        }

        private static BoxCollider[] Boxes()
        {
            return Array.FindAll(Object.FindObjectsOfType<BoxCollider>(), box => box.enabled);
        }

        private static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            return aMin.x <= bMax.x && bMin.x <= aMax.x && aMin.y <= bMax.y && bMin.y <= aMax.y && aMin.z <= bMax.z && bMin.z <= aMax.z;
        }

        // Sent to the collider's object and to the object of its nearest Rigidbody above it.
        private static void Enter(Collider self, Collider other)
        {
            Send(self.gameObject, other);
            Rigidbody body = self.GetComponentInParent<Rigidbody>();
            if (body != null && body.gameObject != self.gameObject)
            {
                Send(body.gameObject, other);
            }
        }

        private static void Send(GameObject target, Collider other)
        {
            foreach (Component component in target.components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    Engine.Call(behaviour, "OnTriggerEnter", other);
                }
            }
        }

        private static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(direction) < 1e-8f)
            {
                return origin >= min && origin <= max;
            }
            float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };

        // Unity's built-in layers, and numbers from 8 up to new names.
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a name not defined in its tag manager; here a new name takes
            // the next number, so with the five built-in names the first new one gets 5 + 3 = 8
            // and the next gets 9.
            if (!layers.TryGetValue(layerName, out int layer))
            {
                layer = layers.Count + 3;
                layers[layerName] = layer;
            }
            return layer;
        }
    }
}
