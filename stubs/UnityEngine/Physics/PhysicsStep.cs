// Part of the plain stand-in of the Unity engine: the host loop's physics step. Bodies move by their velocity, then
// the overlapping colliders (one of them on a Rigidbody) get OnTrigger* or OnCollision* Enter, Stay and Exit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        sealed class Touch { internal Collider a, b; internal bool trigger; }

        static readonly Dictionary<long, Touch> touching = new Dictionary<long, Touch>();

        // What the physics keeps between steps; for ResetModules.
        static void ResetPhysics()
        {
            touching.Clear();
            Physics.ignored.Clear();
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
        }

        internal static long PairKey(Collider a, Collider b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
        }

        static partial void StepPhysics()
        {
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is Rigidbody rb && !rb.destroyed) rb.Integrate(Time.fixedDeltaTime);

            Collider[] cols = Physics.Colliders(-1).ToArray();
            Bounds[] bounds = cols.Select(c => c.WorldBounds()).ToArray();
            Rigidbody[] bodies = cols.Select(c => c.Body()).ToArray();
            var now = new Dictionary<long, Touch>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ra == rb || !bounds[i].Intersects(bounds[j])) continue;
                    long key = PairKey(cols[i], cols[j]);
                    bool trigger = cols[i].isTrigger || cols[j].isTrigger;
                    // Collisions need a body that moves by physics; triggers any body.
                    if (Physics.ignored.Contains(key) || (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic))) continue;
                    now[key] = touching.TryGetValue(key, out Touch old) && old.trigger == trigger ? old : new Touch { a = cols[i], b = cols[j], trigger = trigger };
                }
            Touch[] ended = touching.Where(p => !now.TryGetValue(p.Key, out Touch t) || t != p.Value).Select(p => p.Value).ToArray();
            Touch[] begun = now.Where(p => !touching.TryGetValue(p.Key, out Touch t) || t != p.Value).Select(p => p.Value).ToArray();
            Touch[] staying = now.Values.Except(begun).ToArray();
            touching.Clear();
            foreach (var p in now) touching.Add(p.Key, p.Value);
            // As Unity, a collider that was disabled or destroyed sends no Exit.
            foreach (Touch t in ended) if (Live(t.a) && Live(t.b)) Notify(t, "Exit");
            foreach (Touch t in begun) Notify(t, "Enter");
            foreach (Touch t in staying) Notify(t, "Stay");
        }

        static bool Live(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

        static void Notify(Touch t, string phase)
        {
            string message = (t.trigger ? "OnTrigger" : "OnCollision") + phase;
            Notify(t.a, t.b, message, t.trigger, phase == "Exit");
            Notify(t.b, t.a, message, t.trigger, phase == "Exit");
        }

        // To the collider's object and, when it belongs to a body on a parent, to the body's object.
        static void Notify(Collider self, Collider other, string message, bool trigger, bool exit)
        {
            object arg = trigger ? (object)other : Collide(self, other, exit);
            Rigidbody rb = self.Body();
            SendToObject(self.gameObject, message, arg);
            if (rb != null && rb.gameObject != self.gameObject) SendToObject(rb.gameObject, message, arg);
        }

        // The contact is the middle of the boxes' overlap; its normal points to self along the axis of least overlap.
        static Collision Collide(Collider self, Collider other, bool exit)
        {
            Rigidbody sb = self.Body(), ob = other.Body();
            var col = new Collision
            {
                m_Collider = other, m_Rigidbody = ob, m_Contacts = new ContactPoint[0],
                m_RelativeVelocity = (ob != null ? ob.velocity : Vector3.zero) - (sb != null ? sb.velocity : Vector3.zero)
            };
            if (exit) return col;
            Bounds a = self.WorldBounds(), b = other.WorldBounds();
            Vector3 normal = Vector3.zero;
            int axis = 0;
            float least = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float depth = Math.Min(a.max[i] - b.min[i], b.max[i] - a.min[i]);
                if (depth < least) { least = depth; axis = i; }
            }
            normal[axis] = a.center[axis] >= b.center[axis] ? 1f : -1f;
            col.m_Contacts = new[] { new ContactPoint { m_Point = (Vector3.Max(a.min, b.min) + Vector3.Min(a.max, b.max)) * 0.5f, m_Normal = normal } };
            return col;
        }
    }
}
