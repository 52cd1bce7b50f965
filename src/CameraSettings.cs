using UnityEngine;

/// <summary>
/// The third-person camera's default local pose on the character. The character faces its local
/// -x, so the camera sits behind (+x) and above, looking along -x and slightly down; a yaw of 270
/// is also the plain attack direction.
/// </summary>
public static class CameraSettings
{
    public static readonly Vector3 defaultCameraPosition = new Vector3(3f, 2f, 0f);
    public static readonly Vector3 defaultCameraRotation = new Vector3(10f, 270f, 0f);
}
