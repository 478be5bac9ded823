// Stand-in for the Unity engine's physics: linecasts against box colliders, and rigidbodies that move by
// their velocities. No gravity on rigidbodies and no contact solver.
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// The nearest collider on an active object whose surface the segment enters, triggers included;
        /// none that the segment starts inside.
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (GameObject gameObject in Host.objects.Where(o => o.activeInHierarchy))
                foreach (Collider collider in gameObject.components.OfType<Collider>())
                    if (collider.Enter(start, end, out float enter, out Vector3 normal) && enter < nearest)
                    {
                        nearest = enter;
                        hitInfo = new RaycastHit { point = start + (end - start) * enter, normal = normal, collider = collider };
                    }
            return nearest < float.MaxValue;
        }

        /// Applies the forces added since the last step, then moves and turns each rigidbody by its
        /// velocities, after each round of FixedUpdate.
        internal static void Step(float deltaTime)
        {
            foreach (GameObject gameObject in Host.objects.Where(o => o.activeInHierarchy))
                foreach (Rigidbody body in gameObject.components.OfType<Rigidbody>())
                {
                    body.velocity += body.velocityChange;
                    body.angularVelocity += body.angularVelocityChange;
                    body.velocityChange = body.angularVelocityChange = Vector3.zero;
                    body.transform.position += body.velocity * deltaTime;
                    body.transform.rotation = Quaternion.AngleAxis(body.angularVelocity.magnitude * deltaTime * Mathf.Rad2Deg, body.angularVelocity) * body.transform.rotation;
                }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider collider;

        /// The rigidbody's, when the collider has one, else the collider's.
        public Transform transform => rigidbody ? rigidbody.transform : collider.transform;

        /// On the collider's object or a parent.
        public Rigidbody rigidbody
        {
            get
            {
                for (Transform t = collider.transform; t; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody body)
                        return body;
                return null;
            }
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;

        /// The fraction of the segment at which it enters the collider's surface, and the surface normal there.
        internal virtual bool Enter(Vector3 start, Vector3 end, out float enter, out Vector3 normal)
        {
            enter = 0;
            normal = Vector3.zero;
            return false;
        }
    }

    /// The Quad primitive's collider: nothing hits it.
    public class MeshCollider : Collider
    {
    }

    /// A box of size around center, placed, turned and scaled by its transform.
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool Enter(Vector3 start, Vector3 end, out float enter, out Vector3 normal)
        {
            Vector3 a = transform.InverseTransformPoint(start) - center, d = transform.InverseTransformPoint(end) - center - a;
            float exit = 1;
            int face = -1;
            enter = 0;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float half = size[i] * 0.5f;
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (Mathf.Abs(a[i]) > half)
                        return false;
                    continue;
                }
                float t1 = (-half - a[i]) / d[i], t2 = (half - a[i]) / d[i];
                if (System.Math.Min(t1, t2) > enter)
                {
                    enter = System.Math.Min(t1, t2);
                    face = i;
                }
                exit = System.Math.Min(exit, System.Math.Max(t1, t2));
                if (enter > exit)
                    return false;
            }
            if (face < 0) //starts inside
                return false;
            Vector3 axis = face == 0 ? Vector3.right : face == 1 ? Vector3.up : Vector3.forward;
            normal = (transform.rotation * axis * -Mathf.Sign(d[face])).normalized;
            return true;
        }
    }

    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        // Forces wait for the next physics step.
        internal Vector3 velocityChange, angularVelocityChange;

        public Vector3 worldCenterOfMass => transform.position;

        /// From the BoxCollider's world size, in the body's own axes.
        public Vector3 inertiaTensor
        {
            get
            {
                BoxCollider box = GetComponent<BoxCollider>();
                Vector3 s = box ? Vector3.Scale(box.size, transform.lossyScale) : Vector3.one;
                return mass / 12 * new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y);
            }
        }

        /// At the next step, changes velocity, and angularVelocity through (position - centre of mass) x force over the inertia tensor.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            bool massless = mode == ForceMode.Acceleration || mode == ForceMode.VelocityChange;
            float scale = (mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1) / (massless ? 1 : mass);
            velocityChange += force * scale;
            Quaternion turn = transform.rotation;
            Vector3 torque = Quaternion.Inverse(turn) * Vector3.Cross(position - worldCenterOfMass, force) * scale * mass, inertia = inertiaTensor;
            angularVelocityChange += turn * new Vector3(torque.x / inertia.x, torque.y / inertia.y, torque.z / inertia.z);
        }
    }
}
