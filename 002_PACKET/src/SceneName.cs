/// <summary>
/// Scene names loaded by name; ToString() gives the scene file name.
/// </summary>
public enum SceneName
{
    Nest_Waitting_Room,
    Guild_Room_01,
}
