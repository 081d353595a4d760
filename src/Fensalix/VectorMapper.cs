using UnityEngine;

// Maps between a point on the ground plane (Vector2 x, y) and the world (Vector3 x, z).
public static class VectorMapper
{
    public static Vector3 ToXZ(this Vector2 v, float y = 0f)
    {
        return new Vector3(v.x, y, v.y);
    }

    public static Vector2 FromXZ(Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }
}
