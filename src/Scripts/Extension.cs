/*
 * Returns a copy of a vector with one component replaced; for example (1, 2, 3).NewY(5) gives (1,
 * 5, 3). The vector is passed by value, so the caller's original is unchanged.
 */
using UnityEngine;

public static class ClassExtensions
{
    public static Vector3 NewX(this Vector3 obj, float val)
    {
        return new Vector3(val, obj.y, obj.z);
    }
    public static Vector3 NewY(this Vector3 obj, float val)
    {
        return new Vector3(obj.x, val, obj.z);
    }
    public static Vector3 NewZ(this Vector3 obj, float val)
    {
        return new Vector3(obj.x, obj.y, val);
    }

    public static Vector2 NewX(this Vector2 obj, float val)
    {
        return new Vector2(val, obj.y);
    }
    public static Vector2 NewY(this Vector2 obj, float val)
    {
        return new Vector2(obj.x, val);
    }
}
