/// <summary>
/// A position sent through the chat channel as JSON.
/// </summary>
public class POSITION
{
    public float x;
    public float y;
    public float z;
}
