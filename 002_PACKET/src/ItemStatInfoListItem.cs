/*
 * Displays one row of item stat information in one of seven layouts. Each Set method records the
 * layout in statType and fills the labels. SetStatInfoPos then uses that recorded layout to place
 * the labels for a given width, so it reads whatever the last setter chose. Awake wires the help
 * button and the message-box background to toggle the message box, and Update closes an open box
 * on touch release. GetItemHeight reports the row height for callers that stack rows.
 */
using UnityEngine;

public class ItemStatInfoListItem : MonoBehaviour
{
	/// <summary>
	/// Chooses which branch of SetStatInfoPos runs; only the content setters assign it.
	/// </summary>
	private enum StatType
	{
		BASE,
		LEGEND,
		OPTION,
		SOKETOPTION,
		SETOPTION,
		DESC,
		EQUIP_CLASS
	}

	/// <summary>
	/// Starts as BASE, so positioning before any setter runs uses the BASE arrangement.
	/// </summary>
	private StatType statType;

	public UILabel optionNameLabel;

	public UILabel optionValueLabel;

	public UILabel optionAfterValueLabel;

	public UISprite optionIconSprite;

	public GameObject optionAwankenEffectObject;

	public GameObject optionMsgBoxObj;

	private UIEventTrigger optionHelpBtn;

	private void Awake()
	{
		if (optionAwankenEffectObject != null)
		{
			// Expects a child named BtnHelp under the effect object.
			optionHelpBtn = optionAwankenEffectObject.transform.Find("BtnHelp").GetComponent<UIEventTrigger>();
			// A handler is added only when the list is empty, so it is never registered twice.
			if ((Object)optionHelpBtn != (Object)null && optionHelpBtn.onPress.Count == 0)
			{
				optionHelpBtn.onPress.Add(new EventDelegate(this, "OnShowOptionMsgBox"));
			}
		}
		if ((Object)optionMsgBoxObj != (Object)null)
		{
			// The background button uses the same toggle, so clicking the open box closes it.
			UIButton component = optionMsgBoxObj.transform.Find("BackGround").GetComponent<UIButton>();
			if ((Object)component != (Object)null && component.onClick.Count == 0)
			{
				component.onClick.Add(new EventDelegate(this, "OnShowOptionMsgBox"));
			}
		}
		if ((Object)optionNameLabel != (Object)null && (Object)optionNameLabel.trueTypeFont == (Object)null)
		{
			optionNameLabel.InitializeFont(false);
		}
		if ((Object)optionValueLabel != (Object)null && (Object)optionValueLabel.trueTypeFont == (Object)null)
		{
			optionValueLabel.InitializeFont(false);
		}
		if ((Object)optionAfterValueLabel != (Object)null && (Object)optionAfterValueLabel.trueTypeFont == (Object)null)
		{
			optionAfterValueLabel.InitializeFont(false);
		}
	}

	private void Update()
	{
		// Any touch release hides the box while it is active.
		if (!((Object)optionMsgBoxObj == (Object)null) && optionMsgBoxObj.activeSelf && StaticFunction.TouchUp(0))
		{
			optionMsgBoxObj.SetActive(false);
		}
	}

	public void OnShowOptionMsgBox()
	{
		if (!((Object)optionMsgBoxObj == (Object)null))
		{
			optionMsgBoxObj.SetActive(!optionMsgBoxObj.activeSelf);
		}
	}

	/// <summary>
	/// In avatar-set mode the two label heights are summed, for example 24 + 40 = 64. Otherwise the
	/// name label's height is used, then the value label's, then 0 if neither is assigned.
	/// </summary>
	public int GetItemHeight(bool isAvatarSetValue = false)
	{
		if (isAvatarSetValue)
		{
			int num = 0;
			if (optionNameLabel != null)
			{
				num += optionNameLabel.height;
			}
			if (optionValueLabel != null)
			{
				num += optionValueLabel.height;
			}
			return num;
		}
		if (optionNameLabel != null)
		{
			return optionNameLabel.height;
		}
		if (optionValueLabel != null)
		{
			return optionValueLabel.height;
		}
		return 0;
	}

	public void SetStatInfoPos(int widthSize)
	{
		// A width of 0 leaves every position unchanged.
		if (widthSize != 0)
		{
			// num is half the width less a 15 margin, so -num and num are the left and right
			// edges. For example, widthSize 300 gives num 135.
			int num = widthSize / 2 - 15;
			switch (statType)
			{
			case StatType.BASE:
				if ((Object)optionNameLabel != (Object)null)
				{
					optionNameLabel.transform.localPosition = new Vector3(-num, 0f);
				}
				if ((Object)optionAfterValueLabel != (Object)null)
				{
					optionAfterValueLabel.transform.localPosition = new Vector3(num, 0f);
				}
				if ((Object)optionValueLabel != (Object)null)
				{
					if ((Object)optionAfterValueLabel != (Object)null)
					{
						// The value label is shifted left of the after-value label by that label's
						// width. With num 135 and an after width of 50, it lands at x = 85.
						optionValueLabel.transform.localPosition = new Vector3(optionAfterValueLabel.transform.localPosition.x - (float)optionAfterValueLabel.width, 0f);
					}
					else
					{
						optionValueLabel.transform.localPosition = new Vector3(num, 0f);
					}
					// For width 300 this gives a 270-wide label.
					optionValueLabel.width = widthSize - 30;
				}
				break;
			case StatType.LEGEND:
				if ((Object)optionValueLabel != (Object)null)
				{
					optionValueLabel.transform.localPosition = new Vector3(-num, 0f);
					optionValueLabel.width = widthSize - 20;
				}
				break;
			case StatType.OPTION:
				if ((Object)optionNameLabel != (Object)null)
				{
					optionNameLabel.transform.localPosition = new Vector3(-num, 0f);
				}
				if ((Object)optionHelpBtn != (Object)null)
				{
					// The help button sits 20 inside the right edge.
					optionHelpBtn.transform.localPosition = new Vector3(num - 20, 0f);
				}
				if ((Object)optionValueLabel != (Object)null)
				{
					optionValueLabel.transform.localPosition = new Vector3(-num, 0f);
					// The label is 70 narrower, which leaves room for the help button on the
					// right.
					optionValueLabel.width = widthSize - 70;
				}
				break;
			case StatType.SOKETOPTION:
				if ((Object)optionIconSprite != (Object)null)
				{
					// The icon's parent is moved rather than the sprite itself.
					optionIconSprite.transform.parent.localPosition = new Vector3(-num, 0f);
				}
				if ((Object)optionValueLabel != (Object)null)
				{
					optionValueLabel.transform.localPosition = new Vector3(-num, 0f);
					optionValueLabel.width = widthSize - 20;
				}
				break;
			case StatType.SETOPTION:
				if ((Object)optionNameLabel != (Object)null)
				{
					// Only x changes here, so the label keeps its existing vertical placement
					// within the row.
					optionNameLabel.transform.localPosition = new Vector3(-num, optionNameLabel.transform.localPosition.y);
				}
				if ((Object)optionValueLabel != (Object)null)
				{
					optionValueLabel.transform.localPosition = new Vector3(-num, optionValueLabel.transform.localPosition.y);
					optionValueLabel.width = widthSize - 20;
				}
				break;
			case StatType.DESC:
				if ((Object)optionValueLabel != (Object)null)
				{
					optionValueLabel.transform.localPosition = new Vector3(-num, 0f);
					optionValueLabel.width = widthSize - 20;
				}
				break;
			case StatType.EQUIP_CLASS:
				if ((Object)optionNameLabel != (Object)null)
				{
					optionNameLabel.transform.localPosition = new Vector3(-num, optionNameLabel.transform.localPosition.y);
				}
				break;
			}
		}
	}

	public void SetBaseStatInfo(IntStatType intStatType, int value, bool isDefault, bool isRarity = false, string hexColor = null)
	{
		statType = StatType.BASE;
		UILabelExtensions.SetTextByLocalizedString(optionNameLabel, BaseStat.GetStatTextID(intStatType));
		if (hexColor != null)
		{
			// The hex value is written as an NGUI colour tag before the number. N0 adds group
			// separators, so 12345 becomes "12,345" under the current culture.
			optionValueLabel.text = $"[{hexColor}]{value:N0}";
		}
		else
		{
			optionValueLabel.text = $"{value:N0}";
		}
		if ((Object)optionAfterValueLabel != (Object)null)
		{
			optionAfterValueLabel.text = string.Empty;
		}
	}

	public void SetBaseStatInfo(FloatStatType floatStatType, float value, bool isDefault, bool isRarity = false, string hexColor = null)
	{
		statType = StatType.BASE;
		UILabelExtensions.SetTextByLocalizedString(optionNameLabel, BaseStat.GetStatTextID(floatStatType));
		if (hexColor != null)
		{
			// The value is a fraction, so 0.125 shows as "12.5%".
			optionValueLabel.text = $"[{hexColor}]{value * 100f:0.0}%";
		}
		else
		{
			optionValueLabel.text = $"{value * 100f:0.0}%";
		}
		if ((Object)optionAfterValueLabel != (Object)null)
		{
			optionAfterValueLabel.text = string.Empty;
		}
	}

	public void SetDiffBaseStatInfo(IntStatType intStatType, int value, float afterValue, string hexColor = null)
	{
		statType = StatType.BASE;
		UILabelExtensions.SetTextByLocalizedString(optionNameLabel, BaseStat.GetStatTextID(intStatType));
		if (hexColor != null)
		{
			optionValueLabel.text = $"{value:N0}";
			// An afterValue of 0, or one equal to the current value, means nothing to compare, so
			// the arrow label is cleared. The int is compared as a float.
			if (afterValue == 0f || (float)value == afterValue)
			{
				optionAfterValueLabel.text = string.Empty;
			}
			else
			{
				// N0 rounds the float, so 1234.6 shows as "▶1,235".
				optionAfterValueLabel.text = $"[{hexColor}]▶{afterValue:N0}";
			}
		}
		else
		{
			optionValueLabel.text = $"{value:N0}";
			if (afterValue == 0f || (float)value == afterValue)
			{
				optionAfterValueLabel.text = string.Empty;
			}
			else
			{
				optionAfterValueLabel.text = $"▶{afterValue:N0}";
			}
		}
	}

	public void SetDiffBaseStatInfo(FloatStatType floatStatType, float value, float afterValue, string hexColor = null)
	{
		statType = StatType.BASE;
		UILabelExtensions.SetTextByLocalizedString(optionNameLabel, BaseStat.GetStatTextID(floatStatType));
		if (hexColor != null)
		{
			optionValueLabel.text = $"{value * 100f:0.0}%";
			// Equality here is exact float comparison.
			if (afterValue == 0f || value == afterValue)
			{
				optionAfterValueLabel.text = string.Empty;
			}
			else
			{
				optionAfterValueLabel.text = $"[{hexColor}]▶{afterValue * 100f:0.0}%";
			}
		}
		else
		{
			optionValueLabel.text = $"{value * 100f:0.0}%";
			if (afterValue == 0f || value == afterValue)
			{
				optionAfterValueLabel.text = string.Empty;
			}
			else
			{
				optionAfterValueLabel.text = $"▶{afterValue * 100f:0.0}%";
			}
		}
	}

	public void SetDescInfo(string stringID, string desc)
	{
		statType = StatType.DESC;
		UILabelExtensions.SetTextTag(optionValueLabel, stringID, desc);
	}

	public void SetStatLegendInfo(string strStringID, string info)
	{
		statType = StatType.LEGEND;
		UILabelExtensions.SetTextTag(optionValueLabel, strStringID, info);
	}

	public void SetOptionStatInfo(string strOptionString, bool isShowIcon = false, bool isRarity = false, bool isBurning = false)
	{
		statType = StatType.OPTION;
		// This needs optionMsgBoxObj and optionAwankenEffectObject assigned, because unlike Awake
		// it does not null-check them.
		optionMsgBoxObj.SetActive(false);
		UILabelExtensions.SetTextTag(optionValueLabel, "multiple combined: Option", strOptionString);
		// With the icon enabled, the effect object shows only for burning options. Without it, the
		// label is recentred and the effect is hidden.
		if (isShowIcon)
		{
			optionAwankenEffectObject.SetActive(isBurning);
		}
		else
		{
			optionValueLabel.transform.localPosition = Vector3.zero;
			optionAwankenEffectObject.SetActive(value: false);
		}
	}

	public void SetSetOptionInfo(int setOptionIndex, string optionValue, bool isSetEffect)
	{
		statType = StatType.SETOPTION;
		UILabelExtensions.SetTextByLocalizedString(optionNameLabel, $"GameUI_Common_Set{setOptionIndex}", setOptionIndex);
		UILabelExtensions.SetTextTag(optionValueLabel, "multiple combined: setOption", optionValue);
		// Both labels share one colour: white when the set effect is active, gray otherwise.
		Color color2 = optionValueLabel.color = (optionNameLabel.color = (isSetEffect ? Color.white : Color.gray));
	}

	public void SetSoketOptionStatInfo(ItemOptionTable optionTable)
	{
		statType = StatType.SOKETOPTION;
		// A null table means an empty socket, so the icon is hidden and localized placeholder text
		// is shown.
		if (optionTable == null)
		{
			optionIconSprite.gameObject.SetActive(false);
			UILabelExtensions.SetTextByLocalizedString(optionValueLabel, "Option_Socket");
			return;
		}
		optionIconSprite.gameObject.SetActive(true);
		// The sprite name comes from the item id, so itemId 501 becomes "icon_socket_501".
		optionIconSprite.spriteName = $"icon_socket_{optionTable.itemId}";
		optionTable.SetStringData(optionValueLabel, isShowGem: false);
	}

	public void SetTextInfo(string textString, params object[] args)
	{
		// This uses the OPTION layout, so a later SetStatInfoPos call moves the label from the
		// centre to -num.
		statType = StatType.OPTION;
		optionMsgBoxObj.SetActive(false);
		UILabelExtensions.SetText(optionValueLabel, textString, args);
		optionValueLabel.transform.localPosition = Vector3.zero;
		optionAwankenEffectObject.SetActive(value: false);
	}

	public void SetEquipClassTypeInfo(EquipBaseTable table)
	{
		statType = StatType.EQUIP_CLASS;
		UILabelExtensions.SetTextByLocalizedString(optionNameLabel, GetEquipClassTypeString(table));
	}

	/// <summary>
	/// Burning option items override the table's class. Interpolating the enum writes its member
	/// name, giving "GameUI_Common_EquipClass_BURNING_OPTION_ITEM".
	/// </summary>
	public static string GetEquipClassTypeString(EquipBaseTable table)
	{
		CharacterClassType equipClass = table.equipClass;
		if (table.isBurningOptionItem)
		{
			equipClass = CharacterClassType.BURNING_OPTION_ITEM;
		}
		return $"GameUI_Common_EquipClass_{equipClass}";
	}
}
