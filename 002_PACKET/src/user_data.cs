/// <summary>
/// One member of a chat channel user list.
/// </summary>
public class user_data
{
    public CharacterKeyType guid;
    public string name;
}
