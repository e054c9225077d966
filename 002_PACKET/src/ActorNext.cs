/// <summary>
/// A frame command (ghost image, shake, camera speed, slow motion, ...); data1..data5 are its
/// arguments as the command reads them.
/// </summary>
public class ActorNext : ActorFrameEvent
{
    public float data1;
    public float data2;
    public float data3;
    public float data4;
    public float data5;
}
