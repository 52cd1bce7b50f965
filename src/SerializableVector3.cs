using UnityEngine;

/// <summary>
/// A plain class copy of Vector3 for serializers that can't handle UnityEngine.Vector3.
/// </summary>
[System.Serializable]
public class SerializableVector3
{
    /// <summary>
    /// x component of the vector
    /// </summary>
    public float x;

    /// <summary>
    /// y component of the vector
    /// </summary>
    public float y;

    /// <summary>
    /// z component of the vector
    /// </summary>
    public float z;

    public SerializableVector3()
    {
        x = y = z = 0f;
    }

    /// <summary>
    /// Constructor of serializable vector
    /// </summary>
    public SerializableVector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    /// <summary>
    /// Constructor of serializable vector
    /// </summary>
    public SerializableVector3(Vector3 vector)
    {
        this.x = vector.x;
        this.y = vector.y;
        this.z = vector.z;
    }

    /// <summary>
    /// Conversion from UnityEngine.Vector3 to SerializableVector3 through type casts.
    /// </summary>
    public static explicit operator SerializableVector3(Vector3 original)
    {
        return new SerializableVector3(original);
    }

    /// <summary>
    /// The corresponding UnityEngine.Vector3.
    /// </summary>
    public Vector3 UnityVector3
    {
        get { return new Vector3(x, y, z); }
    }

    /// <summary>
    /// Shorthand for writing @Vector3(0, 0, 0).
    /// </summary>
    public static SerializableVector3 Zero
    {
        // Each access returns a new instance, so changing the result doesn't affect later calls.
        get { return new SerializableVector3(); }
    }

    /// <summary>
    /// Shorthand for writing @Vector3(1, 1, 1).
    /// </summary>
    public static SerializableVector3 One
    {
        get { return new SerializableVector3(1, 1, 1); }
    }

    /// <summary>
    /// Adds two vectors.
    /// </summary>
    public static SerializableVector3 operator +(SerializableVector3 a, SerializableVector3 b)
    {
        return new SerializableVector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    /// <summary>
    /// Subtracts one vector from another.
    /// </summary>
    public static SerializableVector3 operator -(SerializableVector3 a, SerializableVector3 b)
    {
        return new SerializableVector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    /// <summary>
    /// Multiplies two vectors.
    /// </summary>
    public static SerializableVector3 operator *(SerializableVector3 a, SerializableVector3 b)
    {
        return new SerializableVector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    /// <summary>
    /// Divides a vector by another vector
    /// </summary>
    public static SerializableVector3 operator /(SerializableVector3 a, SerializableVector3 b)
    {
        return new SerializableVector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }
}
