/*
 * OnItemAdd caches the two labels and wires the Receive button once, when the row is created.
 * OnItemUpdate rewrites the labels from the row's GiftItemData each time the list redraws. The
 * content text lists each positive currency first, then every item with its name and count, then
 * the equipment and costume totals.
 */
using UnityEngine;

/// <summary>
/// One mail row of the gift box: what it carries, until when, and a Receive button that hands the
/// mail to OnGiftOK.
/// </summary>
public class GiftListItem : ListItem
{
    public System.Action<GiftItemData> OnGiftOK;

    private UILabel _contentLabel;
    private UILabel _endTimeLabel;

    public override void OnItemAdd(ListItemData _data, ListView _listView)
    {
        _contentLabel = transform.Find("LabelContent").GetComponent<UILabel>();
        _endTimeLabel = transform.Find("LabelEndTime").GetComponent<UILabel>();
        UIButton button = transform.Find("BtnReceive").GetComponent<UIButton>();
        EventDelegate.Set(button.onClick, OnClickReceive);

        // The labels and button are wired before the base call, so they are ready for any update
        // the base triggers.
        base.OnItemAdd(_data, _listView);
    }

    public override void OnItemUpdate(ListItemData _data)
    {
        base.OnItemUpdate(_data);

        GiftItemData giftData = _data as GiftItemData;
        // If the data is missing, the labels keep the text of whatever mail the row showed before.
        if (giftData == null || giftData.info == null)
        {
            return;
        }

        MailData mail = giftData.info;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // Amounts of zero or less are left out; a mail of 1500 gold reads "Gold 1,500" with the N0
        // grouping of the current culture.
        if (mail.Gold > 0) sb.AppendFormat("Gold {0:N0} ", mail.Gold);
        if (mail.Cash > 0) sb.AppendFormat("Cash {0:N0} ", mail.Cash);
        if (mail.Crystal > 0) sb.AppendFormat("Crystal {0:N0} ", mail.Crystal);
        if (mail.AdventurePoint > 0) sb.AppendFormat("AP {0:N0} ", mail.AdventurePoint);
        if (mail.HonorMedal > 0) sb.AppendFormat("Medal {0:N0} ", mail.HonorMedal);
        for (int i = 0; i < mail.Items.Count; ++i)
        {
            // Named as the reward windows name an item (WindowRewardListItem): "Potion x 2".
            EtcItemTable etcItem = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(mail.Items[i].ItemID);
            // Items missing from the table fall back to "Item" followed by the id, so id 5001
            // shows as Item5001.
            string name = etcItem != null ? TableManager.instance.GetTable<String2Table>().GetItemStringData(etcItem.nameStringID)[0] : "Item" + mail.Items[i].ItemID;
            sb.AppendFormat("{0} x {1} ", name, mail.Items[i].ItemCount.ToString("N0"));
        }
        if (mail.Equipments.Count > 0) sb.AppendFormat("Equip x{0} ", mail.Equipments.Count);
        if (mail.Avatars.Count > 0) sb.AppendFormat("Costume x{0} ", mail.Avatars.Count);

        // Every part ends with a space, so the trailing one is trimmed.
        _contentLabel.text = sb.ToString().TrimEnd();
        _endTimeLabel.text = mail.EndTime;
    }

    void OnClickReceive()
    {
        if (OnGiftOK != null)
        {
            // Passes whatever GetData returns cast to GiftItemData, so a reused row hands over its
            // latest mail, or null when the data is another type.
            OnGiftOK(GetData() as GiftItemData);
        }
    }
}
