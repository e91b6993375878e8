// Stand-in for Unity's 2D physics (Unity engine): trigger messages between overlapping 2D colliders' bounds, no forces.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>World-space box around the collider (rotation is not applied).</summary>
        internal virtual Rect WorldBounds()
        {
            Vector3 p = transform.position;
            return new Rect(p.x + offset.x, p.y + offset.y, 0, 0);
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];

        internal override Rect WorldBounds()
        {
            Vector3 p = transform.position, s = transform.lossyScale;
            float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
            foreach (Vector2 v in points)
            {
                float x = p.x + (v.x + offset.x) * s.x, y = p.y + (v.y + offset.y) * s.y;
                xMin = Mathf.Min(xMin, x); xMax = Mathf.Max(xMax, x);
                yMin = Mathf.Min(yMin, y); yMax = Mathf.Max(yMax, y);
            }
            return points.Length == 0 ? base.WorldBounds() : Rect.MinMaxRect(xMin, yMin, xMax, yMax);
        }
    }

    /// <summary>
    /// Once a frame, after FixedUpdate: each pair of active 2D colliders, one of them a trigger, whose
    /// bounds overlap gets OnTriggerEnter2D (new pair), OnTriggerStay2D (still overlapping) or
    /// OnTriggerExit2D (no longer), sent to the scripts on both objects with the other collider.
    /// </summary>
    internal static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Step()
        {
            List<Collider2D> all = new List<Collider2D>();
            foreach (Object o in StandIn.FindObjects(typeof(Collider2D), false, false))
                if (((Collider2D)o).enabled) all.Add((Collider2D)o);
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && all[i].gameObject != all[j].gameObject && all[i].WorldBounds().Overlaps(all[j].WorldBounds()))
                        now.Add((all[i], all[j]));
            foreach (var pair in now)
                Send(pair, s_Touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in s_Touching)
                if (!now.Contains(pair) && pair.Item1 != null && pair.Item2 != null)
                    Send(pair, "OnTriggerExit2D");
            s_Touching = now;
        }

        internal static void Clear() { s_Touching.Clear(); }

        static void Send((Collider2D, Collider2D) pair, string message)
        {
            Send(pair.Item1, pair.Item2, message);
            Send(pair.Item2, pair.Item1, message);
        }

        static void Send(Collider2D self, Collider2D other, string message)
        {
            if (self == null || other == null) return;
            foreach (MonoBehaviour mb in self.GetComponents<MonoBehaviour>())
            {
                System.Reflection.MethodInfo m = StandIn.FindMethod(mb.GetType(), message);
                if (m == null || m.GetParameters().Length != 1 || !mb.enabled) continue;
                try { m.Invoke(mb, new object[] { other }); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); }
            }
        }
    }
}
