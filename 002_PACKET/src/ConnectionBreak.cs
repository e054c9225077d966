/// <summary>
/// Two boolean flags that Reset sets back to false together.
/// </summary>
public struct ConnectionBreak
{
    public bool IsConnectionBreak;
    public bool IsStartCoroutine;
    public void Reset()
    {
        IsConnectionBreak = false;
        IsStartCoroutine = false;
    }
}
