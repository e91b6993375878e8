// Stand-in for Unity's physics types (Unity engine): colliders hold values, a raycast meets the nearest BoxCollider (axis-aligned), layers are named numbers.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Transform transform { get; set; }
    }

    public static class Physics
    {
        /// <summary>
        /// Passes mask -1, so layer 2 ("Ignore Raycast") is hit too, while Unity's default mask,
        /// Physics.DefaultRaycastLayers, leaves that layer out.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, -1); }

        /// <summary>The nearest active BoxCollider on a layer in the mask that the ray meets within maxDistance (boxes are axis-aligned).</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float best = maxDistance;
            bool hit = false;
            foreach (Object o in StandIn.FindObjects(typeof(BoxCollider), false, false))
            {
                BoxCollider box = (BoxCollider)o;
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Vector3 lo = box.transform.position + box.center - box.size * 0.5f, hi = lo + box.size;
                float[] o3 = { origin.x, origin.y, origin.z }, d3 = { direction.x, direction.y, direction.z }, min = { lo.x, lo.y, lo.z }, max = { hi.x, hi.y, hi.z };
                // near starts at 0, so a ray that starts inside a box hits it at the ray's origin,
                // while Unity does not report a collider that a ray starts inside.
                float near = 0, far = best;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (Mathf.Approximately(d3[i], 0)) { if (o3[i] < min[i] || o3[i] > max[i]) near = far + 1; continue; }
                    float t1 = (min[i] - o3[i]) / d3[i], t2 = (max[i] - o3[i]) / d3[i];
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                if (near > far) continue;
                best = near;
                hit = true;
                hitInfo.point = origin + direction * near;
                hitInfo.transform = box.transform;
            }
            return hit;
        }
    }

    public class Collider : Behaviour { }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    /// <summary>Layer numbers by name: Unity's built-in ones, then project layers numbered from 8 as they are first named.</summary>
    public struct LayerMask
    {
        static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName)
        {
            lock (s_Names)
            {
                // A name not seen before gets a new number here, up to 31, while Unity returns -1
                // for a layer not set in the project.
                if (string.IsNullOrEmpty(layerName)) return -1;
                int i = s_Names.IndexOf(layerName);
                if (i >= 0) return i;
                if (s_Names.Count >= 32) return -1;
                s_Names.Add(layerName);
                return s_Names.Count - 1;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}
