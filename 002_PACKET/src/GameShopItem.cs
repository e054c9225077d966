/// <summary>
/// A slot of the period shop or the colosseum shop; it keeps the offer it shows.
/// </summary>
public class GameShopItem : ShopItemBase
{
    /// <summary>
    /// At most one of the two offers is set, because each UpdateData clears the other; the getters
    /// therefore tell which shop the slot shows.
    /// </summary>
    private PeriodShopData _periodShopData;
    private ColosseumShopDataItem _colosseumShopData;

    public PeriodShopData GetPeriodShopData()
    {
        return _periodShopData;
    }

    public ColosseumShopDataItem GetColosseumShopData()
    {
        return _colosseumShopData;
    }

    public void UpdateData(PeriodShopData data)
    {
        _periodShopData = data;
        _colosseumShopData = null;
        // A null offer clears both fields but leaves the previous display on screen, since Show is
        // skipped.
        if (data != null)
        {
            Show(data.NameStringID, data._2DIcon, data._2DIconFrame, data.RewardCount, data.BuyPrice, data.BuyCount, data.Buylimit);
        }
    }

    public void UpdateData(ColosseumShopDataItem data)
    {
        _colosseumShopData = data;
        _periodShopData = null;
        if (data != null)
        {
            Show(data.NameStringID, data._2DIcon, data._2DIconFrame, data.RewardCount, data.BuyPrice, data.BuyCount, data.Buylimit);
        }
    }
}
