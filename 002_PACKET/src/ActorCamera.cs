/// <summary>
/// A camera setting used between frameStart and frameEnd.
/// </summary>
public class ActorCamera : ActorFrameEvent
{
    public CameraPropertyManager.CameraProperty cameraObject = new CameraPropertyManager.CameraProperty();
}
