// Stand-in for the Unity engine's Quaternion: only the members that the project, its tests and the
// example use.
using System;

namespace UnityEngine
{
    public struct Quaternion
    {
        private const float DEG_TO_RAD = (float)(Math.PI / 180);

        public float x;
        public float y;
        public float z;
        public float w;

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>
        /// Degrees, turned about z first, then x, then y. Read back, each angle is in 0..360.
        /// </summary>
        public Vector3 eulerAngles
        {
            set
            {
                System.Numerics.Quaternion q = System.Numerics.Quaternion.CreateFromYawPitchRoll(value.y * DEG_TO_RAD, value.x * DEG_TO_RAD, value.z * DEG_TO_RAD);
                x = q.X;
                y = q.Y;
                z = q.Z;
                w = q.W;
            }
            get
            {
                float sinX = Math.Clamp(2 * (w * x - y * z), -1F, 1F);
                float angleY;
                float angleZ;
                if (Math.Abs(sinX) > 0.99999F)
                {
                    // Facing straight up or down, y and z turn about the same axis, so z is taken as 0.
                    angleY = MathF.Atan2(Math.Sign(sinX) * 2 * (x * y - z * w), 1 - 2 * (y * y + z * z));
                    angleZ = 0;
                }
                else
                {
                    angleY = MathF.Atan2(2 * (x * z + y * w), 1 - 2 * (x * x + y * y));
                    angleZ = MathF.Atan2(2 * (x * y + z * w), 1 - 2 * (x * x + z * z));
                }
                return new Vector3(Degrees(MathF.Asin(sinX)), Degrees(angleY), Degrees(angleZ));
            }
        }

        private static float Degrees(float radians)
        {
            return (radians / DEG_TO_RAD % 360 + 360) % 360;
        }
    }
}
