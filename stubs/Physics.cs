// Stand-in for the Unity engine, not Unity's code: plain-shape colliders, rays and rigidbodies.
// There is no collision response: bodies move by their velocity and gravity only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(origin, direction, out hitInfo, float.PositiveInfinity);
        }

        /// <summary>The nearest hit among enabled colliders in the mask; a collider that holds the origin
        /// is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            direction = direction.normalized;
            bool found = false;
            foreach (Collider collider in Colliders(layerMask))
                if (collider.Distance(origin) > 0 && collider.Raycast(origin, direction, out float distance) && distance <= maxDistance)
                {
                    maxDistance = distance;
                    found = true;
                    Vector3 point = origin + direction * distance;
                    hitInfo = new RaycastHit { point = point, normal = collider.Normal(point), collider = collider };
                }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider collider in Colliders(layerMask))
                if (collider.Distance(position) <= radius)
                    found.Add(collider);
            return found.ToArray();
        }

        static IEnumerable<Collider> Colliders(int _layerMask)
        {
            foreach (Collider collider in Engine.Live<Collider>())
                if (collider.enabled && (_layerMask & (1 << collider.gameObject.layer)) != 0)
                    yield return collider;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider collider;

        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(Engine.layers, layerName);
        }
    }

    /// <summary>A shape around a segment (a point for a sphere) in world space.</summary>
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center;

        internal abstract float Radius { get; }
        internal abstract float HalfLength { get; }

        Vector3 Bottom { get { return transform.position + transform.rotation * (center - Vector3.up * HalfLength); } }
        Vector3 Top { get { return transform.position + transform.rotation * (center + Vector3.up * HalfLength); } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t is object; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody body)
                        return body;
                return null;
            }
        }

        Vector3 ClosestOnSegment(Vector3 _point)
        {
            Vector3 a = Bottom, ab = Top - a;
            float t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(_point - a, ab) / ab.sqrMagnitude) : 0;
            return a + ab * t;
        }

        /// <summary>Distance from the point to the shape; 0 inside.</summary>
        internal float Distance(Vector3 _point)
        {
            return Math.Max(0, Vector3.Distance(_point, ClosestOnSegment(_point)) - Radius);
        }

        internal Vector3 Normal(Vector3 _surfacePoint)
        {
            return (_surfacePoint - ClosestOnSegment(_surfacePoint)).normalized;
        }

        /// <summary>Where a ray from outside first meets the shape: the end spheres and the side.</summary>
        internal bool Raycast(Vector3 _origin, Vector3 _direction, out float _distance)
        {
            _distance = float.PositiveInfinity;
            foreach (Vector3 end in new[] { Bottom, Top })
            {
                Vector3 m = _origin - end;
                float b = Vector3.Dot(m, _direction), c = m.sqrMagnitude - Radius * Radius, disc = b * b - c;
                if (disc >= 0 && -b - (float)Math.Sqrt(disc) >= 0)
                    _distance = Math.Min(_distance, -b - (float)Math.Sqrt(disc));
            }
            Vector3 axis = (Top - Bottom).normalized;
            if (axis.sqrMagnitude > 0)
            {
                Vector3 o = _origin - Bottom;
                Vector3 d = _direction - axis * Vector3.Dot(_direction, axis), op = o - axis * Vector3.Dot(o, axis);
                float a = d.sqrMagnitude, b = Vector3.Dot(op, d), c = op.sqrMagnitude - Radius * Radius, disc = b * b - a * c;
                if (a > 1e-8f && disc >= 0)
                {
                    float t = (-b - (float)Math.Sqrt(disc)) / a;
                    float along = Vector3.Dot(o + _direction * t, axis);
                    if (t >= 0 && along >= 0 && along <= 2 * HalfLength)
                        _distance = Math.Min(_distance, t);
                }
            }
            return !float.IsPositiveInfinity(_distance);
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Vector3 a = Bottom, b = Top;
            return new Vector3(
                Mathf.Clamp(position.x, Math.Min(a.x, b.x) - Radius, Math.Max(a.x, b.x) + Radius),
                Mathf.Clamp(position.y, Math.Min(a.y, b.y) - Radius, Math.Max(a.y, b.y) + Radius),
                Mathf.Clamp(position.z, Math.Min(a.z, b.z) - Radius, Math.Max(a.z, b.z) + Radius));
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override float Radius { get { return radius; } }
        internal override float HalfLength { get { return 0; } }
    }

    /// <summary>Upright along the object's up axis.</summary>
    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;

        internal override float Radius { get { return radius; } }
        internal override float HalfLength { get { return Math.Max(0, height / 2 - radius); } }
    }

    /// <summary>
    /// Only two modes exist in this stub; Unity also has Acceleration and VelocityChange.
    /// </summary>
    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;

        public Vector3 position { get { return transform.position; } }

        /// <summary>
        /// Moves the transform at once and leaves velocity untouched; Unity carries out
        /// MovePosition during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
                velocity += mode == ForceMode.Impulse ? force / mass : force * Time.fixedDeltaTime / mass;
        }

        /// <summary>Pushes away from the explosion, less with distance, none beyond the radius; the upwards
        /// modifier lowers the explosion's centre, so the push also lifts.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f)
        {
            float distance = Vector3.Distance(transform.position, explosionPosition);
            if (explosionRadius > 0 && distance > explosionRadius)
                return;
            float falloff = explosionRadius > 0 ? 1 - distance / explosionRadius : 1;
            Vector3 direction = (transform.position - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            AddForce(direction * explosionForce * falloff);
        }

        internal void Step()
        {
            if (isKinematic)
                return;
            if (useGravity)
                velocity += Physics.gravity * Time.fixedDeltaTime;
            transform.position += velocity * Time.fixedDeltaTime;
        }
    }
}
