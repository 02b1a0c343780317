using System;
using UnityEngine;

public static class QuaternionTool
{
    /// <summary>
    /// Blends each component along the shorter arc, then normalizes. t is not clamped.
    /// </summary>
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
    {
        // b and -b are the same rotation; blending toward the one nearer a keeps to the shorter arc.
        float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
        float x = a.x + (sign * b.x - a.x) * t;
        float y = a.y + (sign * b.y - a.y) * t;
        float z = a.z + (sign * b.z - a.z) * t;
        float w = a.w + (sign * b.w - a.w) * t;
        float length = MathF.Sqrt(x * x + y * y + z * z + w * w);
        return new Quaternion(x / length, y / length, z / length, w / length);
    }
}
