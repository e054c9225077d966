/// <summary>
/// Input direction relative to the camera; ALL matches any direction.
/// </summary>
public enum CameraDirection
{
    NONE = 0,
    FORWARD = 1,
    LEFT = 2,
    RIGHT = 3,
    BACK = 4,
    ALL = 5
}
