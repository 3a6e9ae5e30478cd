using UnityEngine;

/// <summary>
/// Keeps the camera at a distance from the centre of the board, 45 degrees above it, turning around
/// it by a speed in radians a frame.
/// </summary>
public class CameraController : MonoBehaviour
{
    public static CameraController Instance;
    public float Distance = 15f;
    public float RotationSpeed;
    float angle;

    void Awake()
    {
        Instance = this;
    }

    public static void SetZoom(float _distance)
    {
        Instance.Distance = _distance;
    }

    public static void SetRotation(float _speed)
    {
        Instance.RotationSpeed = _speed;
    }

    void Update()
    {
        angle += RotationSpeed;
        Vector3 _centre = Game.GetGameBounds().center;
        transform.position = _centre + new Vector3(Mathf.Sin(angle), 1f, Mathf.Cos(angle)) * (Distance * 0.70710677f);
    }
}
