/// <summary>
/// A mail in the gift box list.
/// </summary>
public class GiftItemData : ListItemData
{
    public MailData info;

    public GiftItemData(int _index, MailData _info)
    {
        index = _index;
        info = _info;
    }
}
