/// <summary>
/// A slot of the guild (event) shop; it keeps the offer it shows.
/// </summary>
public class GuildShopItem : ShopItemBase
{
    private GuildShopData _guildShopData;

    public GuildShopData GetGuildShopData()
    {
        return _guildShopData;
    }

    public void UpdateData(GuildShopData data)
    {
        // The offer is stored before the null check, so after UpdateData(null) GetGuildShopData
        // returns null while Show is not called and the slot keeps whatever it showed before.
        _guildShopData = data;
        if (data == null)
        {
            return;
        }

        // When RewardID has no etc item row, the name, icon and frame fall back to empty strings,
        // but the count, price and buy limits are still shown.
        EtcItemTable table = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(data.RewardID);
        string nameID = table != null ? table.nameStringID : string.Empty;
        string icon = table != null ? table._2DIcon : string.Empty;
        string frame = table != null ? table._2DIconFrame : string.Empty;
        Show(nameID, icon, frame, data.RewardCount, data.BuyPrice, data.BuyCount, data.Buylimit);
    }
}
