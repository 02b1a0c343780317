using UnityEngine;

public static class Vector3Tool
{
    /// <summary>
    /// a + (b - a) * t on each axis. t is not clamped.
    /// </summary>
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }
}
