/*
 * Shows a purchase-confirmation popup for one shop item. Either UpdateItem overload loads
 * period-shop or colosseum-shop data into gameShopItem and shows the popup. Yes sends a buy
 * request with onBuyOK as the reply handler, and No hides the popup.
 */
using UnityEngine;

public class PopupItemBuyInfo : MonoBehaviour
{
	public GameShopItem	gameShopItem;
	public ApiClient.OnRecvHandler onBuyOK;

	void Awake()
	{
		EventDelegate.Set(transform.Find("Window/BtnYes").GetComponent<UIButton>().onClick, this.OnBuy);
		EventDelegate.Set(transform.Find("Window/BtnNo").GetComponent<UIButton>().onClick, this.OnCancel);
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void UpdateItem(PeriodShopData data)
	{
		gameShopItem.UpdateData(data);
		this.gameObject.SetActive(true);
	}

	public void UpdateItem(ColosseumShopDataItem data)
	{
		gameShopItem.UpdateData(data);
		this.gameObject.SetActive(true);
	}

	public virtual void OnBuy()
	{
		// Period data is checked first, so if both kinds are set, only the period purchase is
		// sent; if neither is set, nothing is sent.
		if(gameShopItem.GetPeriodShopData() != null)
		{
			string nShopId = gameShopItem.GetPeriodShopData().ShopId;
			MetaNetworkManager.SendBuyPeriodShopItem(onBuyOK, nShopId);
		}
		else if(gameShopItem.GetColosseumShopData() != null)
		{
			string nShopId = gameShopItem.GetColosseumShopData().ShopId;
			MetaNetworkManager.SendBuyColosseumShopItem(onBuyOK, nShopId);
		}
	}

	public virtual void OnCancel()
	{
		// Only hides the popup; nothing is cleared here.
		this.gameObject.SetActive(false);
	}
}
