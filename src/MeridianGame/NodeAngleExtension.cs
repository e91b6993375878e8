/*
 * Converts the angle and direction enums into the step rotation, grid offsets, opposite side and
 * z-axis rotations that Node and Wave use. Each conversion is a fixed switch, and any value
 * outside the four listed cases gets a neutral fallback.
 */
using UnityEngine;

namespace MeridianGame
{
    public static class NodeAngleExtension
    {
        // 角度回転の固定テーブル（Identity→CW_90→CW_180→CW_270→Identity）
        private static readonly Quaternion identity = Quaternion.identity;
        /// <summary>
        /// Clockwise steps are negative z angles: Euler(0, 0, -90) turns +y to +x, so on a y-up
        /// view the node turns right.
        /// </summary>
        private static readonly Quaternion q90 = Quaternion.Euler(0f, 0f, -90f);
        private static readonly Quaternion q180 = Quaternion.Euler(0f, 0f, -180f);
        private static readonly Quaternion q270 = Quaternion.Euler(0f, 0f, -270f);

        /// <summary>
        /// Four calls return the starting value; an unlisted value is returned unchanged.
        /// </summary>
        public static NodeAngle Rotate90(this NodeAngle angle)
        {
            switch (angle)
            {
                // Identity->CW_90 CW_90->CW_180
                // CW_180->CW_270 CW_270->Identity
                case NodeAngle.Identity: return NodeAngle.CW_90;
                case NodeAngle.CW_90: return NodeAngle.CW_180;
                case NodeAngle.CW_180: return NodeAngle.CW_270;
                case NodeAngle.CW_270: return NodeAngle.Identity;
                default: return angle;
            }
        }

        /// <summary>
        /// Visual rotation for an angle; TryRotate slerps between the values from before and after
        /// Rotate90.
        /// </summary>
        public static Quaternion GetQuaternion(this NodeAngle angle)
        {
            switch(angle)
            {
                case NodeAngle.Identity: return identity;
                case NodeAngle.CW_90: return q90;
                case NodeAngle.CW_180: return q180;
                case NodeAngle.CW_270: return q270;
                default: return Quaternion.identity;
            }
        }
    }


    public static class WaveDirectionExtension
    {
        /// <summary>
        /// Each rotation turns +y to point its way, e.g. right maps (0, 1) to (1, 0), matching the
        /// offsets from GetVectorAsTarget.
        /// </summary>
        private static readonly Quaternion up = Quaternion.identity;
        private static readonly Quaternion right = Quaternion.Euler(0, 0, -90f);
        private static readonly Quaternion down = Quaternion.Euler(0, 0, -180f);
        private static readonly Quaternion left = Quaternion.Euler(0, 0, -270f);

        /// <summary>
        /// Offset from a cell to its neighbour on side dir, e.g. (x, y) plus Right gives (x + 1,
        /// y); CreateNewWave uses it to find the launch target.
        /// </summary>
        public static Vector2Int GetVectorAsTarget(this WaveDirection dir)
        {
            switch (dir)
            {
                case WaveDirection.Up: return Vector2Int.up;
                case WaveDirection.Down: return Vector2Int.down;
                case WaveDirection.Left: return Vector2Int.left;
                case WaveDirection.Right: return Vector2Int.right;
                default: return Vector2Int.zero;
            }
        }

        /// <summary>
        /// Step taken by a pulse that entered through side dir, e.g. Up gives (0, -1) since it came
        /// from above moving down.
        /// </summary>
        public static Vector2Int GetVectorAsFrom(this WaveDirection dir)
        {
            switch (dir)
            {
                case WaveDirection.Up: return Vector2Int.down;
                case WaveDirection.Down: return Vector2Int.up;
                case WaveDirection.Left: return Vector2Int.right;
                case WaveDirection.Right: return Vector2Int.left;
                default: return Vector2Int.zero;
            }
        }

        public static Quaternion GetQuaternionAsTarget(this WaveDirection dir)
        {
            switch (dir)
            {
                case WaveDirection.Up: return up;
                case WaveDirection.Down: return down;
                case WaveDirection.Left: return left;
                case WaveDirection.Right: return right;
                default: return Quaternion.identity;
            }
        }

        /// <summary>
        /// Rotation facing the travel of a pulse that entered through side dir, which is the
        /// opposite side's rotation: entering from Up faces down.
        /// </summary>
        public static Quaternion GetQuaternionAsFrom(this WaveDirection dir)
        {
            switch (dir)
            {
                case WaveDirection.Up: return down;
                case WaveDirection.Down: return up;
                case WaveDirection.Left: return right;
                case WaveDirection.Right: return left;
                default: return Quaternion.identity;
            }
        }

        public static WaveDirection GetOpposite(this WaveDirection dir)
        {
            switch (dir)
            {
                case WaveDirection.Up: return WaveDirection.Down;
                case WaveDirection.Down: return WaveDirection.Up;
                case WaveDirection.Left: return WaveDirection.Right;
                case WaveDirection.Right: return WaveDirection.Left;
                default: return WaveDirection.Up; // fallback
            }
        }
    }



}
