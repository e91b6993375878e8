/*
 * Holds double-precision x, y and z and converts them to a float UnityEngine.Vector3 by casting.
 */
using UnityEngine;

namespace Jaldalia
{
    public class Vector3
    {
        public double x;
        public double y;
        public double z;

        public UnityEngine.Vector3 ToVector3()
        {
            return new UnityEngine.Vector3((float) x, (float) y, (float) z);
        }
    }
}
