/*
 * A sell confirmation popup. It shows the gold gained, the range of crystals gained and a
 * localized message. Yes and No report OK or cancel to PopupManager.
 */
using UnityEngine;

[PopupPrefab(PopupPrefabPath.M4_UI__PopupUI__PopupSellInfo)]
public class PopupSellInfo : BasePopup
{
	public class SellInfo
	{
		public int sellGold;

		public int sellCrystalMin;

		public int sellCrystalMax;

		public SellInfo(int gold, int CrystalMin, int CrystalMax)
		{
			sellGold = gold;
			sellCrystalMin = CrystalMin;
			sellCrystalMax = CrystalMax;
		}
	}

	public UILabel _sellGoldLabel;
	public UILabel _sellCrystalLabel;
	public UILabel _messageLabel;

	public override void Init(object init)
	{
	}

	public override void Close()
	{
	}

	public void Show(string stringKey, int gold, int crystalMin, int crystalMax)
	{
		_sellGoldLabel.text = gold.ToString("N0");
		// With crystalMax 0 it shows a plain "0" instead of a range. For example, (5, 1200) shows
		// "5～1,200", with group separators from the current culture.
		if (crystalMax == 0)
		{
			_sellCrystalLabel.text = "0";
		}
		else
		{
			_sellCrystalLabel.SetText(string.Format("{0}～{1}", crystalMin.ToString("N0"), crystalMax.ToString("N0")));
		}
		_messageLabel.SetTextByLocalizedString(stringKey);
		UIButton component = transform.Find("Window/BtnYes").GetComponent<UIButton>();
		UIButton component2 = transform.Find("Window/BtnNo").GetComponent<UIButton>();
		// EventDelegate.Set replaces any existing handlers, so calling Show again does not stack
		// callbacks.
		EventDelegate.Set(component.onClick, OnClickOkButton);
		EventDelegate.Set(component2.onClick, OnClickCloseButton);
		base.gameObject.SetActive(true);
	}

	private void OnClickOkButton()
	{
		PopupManager.instance.OnClickOkButton();
	}

	private void OnClickCloseButton()
	{
		PopupManager.instance.OnClickCancelButton();
	}
}
