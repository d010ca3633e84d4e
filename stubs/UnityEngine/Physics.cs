// Stand-in for Unity, not Unity: physics kept to upright boxes. A body falls, is damped and is pushed
// out of solid boxes; a trigger box sends OnTriggerEnter; a ray finds the nearest box. Host.cs steps it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public float linearDamping;
        public Vector3 linearVelocity;
        private Vector3 impulse;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        // As in Unity, the velocity changes at the next physics step, not at once
        public void AddForce(Vector3 force, ForceMode mode) => impulse += force;

        internal void Step(float dt, List<BoxCollider> boxes)
        {
            linearVelocity += impulse / mass + Physics.gravity * dt;
            impulse = Vector3.zero;
            linearVelocity *= 1 - linearDamping * dt;
            transform.position += linearVelocity * dt;

            BoxCollider own = GetComponent<BoxCollider>();
            if (own == null)
                return;
            foreach (BoxCollider box in boxes.Where(b => b.gameObject != gameObject && !b.isTrigger && Physics.Overlap(own, b)))
            {
                // out along the axis of least overlap; the velocity into the box goes
                int axis = 0;
                float depth = float.MaxValue, sign = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (box.max[i] - own.min[i] < depth) { depth = box.max[i] - own.min[i]; axis = i; sign = 1; }
                    if (own.max[i] - box.min[i] < depth) { depth = own.max[i] - box.min[i]; axis = i; sign = -1; }
                }
                transform.position[axis] += sign * depth;
                if (linearVelocity[axis] * sign < 0)
                    linearVelocity[axis] = 0;
            }
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
    }

    // Stays upright at its transform's position
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal Vector3 min => transform.position + center - size / 2;
        internal Vector3 max => transform.position + center + size / 2;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // The nearest box along the ray, triggers included; a box that the ray starts in, or on, is not hit
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            direction = direction.normalized;
            float best = maxDistance;
            foreach (BoxCollider box in Host.Components<BoxCollider>())
            {
                float near = 0, far = float.PositiveInfinity;
                bool inside = true;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    inside &= origin[i] >= box.min[i] && origin[i] <= box.max[i];
                    if (Math.Abs(direction[i]) < 1e-7f)
                    {
                        if (origin[i] < box.min[i] || origin[i] > box.max[i])
                            far = -1;
                        continue;
                    }
                    float t1 = (box.min[i] - origin[i]) / direction[i], t2 = (box.max[i] - origin[i]) / direction[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (!inside && near <= far && near <= best)
                {
                    best = near;
                    hitInfo = new RaycastHit { point = origin + direction * near, collider = box };
                }
            }
            return hitInfo.collider != null;
        }

        internal static bool Overlap(BoxCollider a, BoxCollider b)
        {
            for (int i = 0; i < 3; i++)
                if (a.min[i] >= b.max[i] || a.max[i] <= b.min[i])
                    return false;
            return true;
        }
    }
}
