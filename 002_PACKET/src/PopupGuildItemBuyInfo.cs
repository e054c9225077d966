/*
 * Buy confirmation popup for one guild shop entry: UpdateItem shows the entry and opens the popup,
 * OnBuy runs the owner's onBuy delegate, and OnCancel hides it.
 */
using UnityEngine;

public class PopupGuildItemBuyInfo : PopupItemBuyInfo
{
	public GuildShopItem guildShopItem;

	public EventDelegate onBuy;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void UpdateItem(GuildShopData data)
	{
		this.guildShopItem.UpdateData(data);
		base.gameObject.SetActive(true);
	}

	public override void OnBuy()
	{
		if (this.onBuy != null)
		{
			this.onBuy.Execute();
		}
	}

	public override void OnCancel()
	{
		base.gameObject.SetActive(false);
	}
}
