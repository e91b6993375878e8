// Stand-in for Unity's physics types (Unity engine): colliders hold values, raycasts hit nothing, layers are named numbers.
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
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        { hitInfo = default(RaycastHit); return false; }
    }

    public class Collider2D : Behaviour { }

    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];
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
