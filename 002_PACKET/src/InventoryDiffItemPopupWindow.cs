/*
 * Shows a popup that compares two equipment items side by side. It fills up to three base-stat
 * rows for each item and colors each value against the other item's value for the same stat. The
 * close button and the two item views are found lazily under fixed child paths, and an item view's
 * component is added if it is missing. DiffEquipItem fills both sides in turn, and
 * OnOrientationChanged lays the window out for landscape or portrait.
 */
using UnityEngine;
using System.Text;

public class InventoryDiffItemPopupWindow : MonoBehaviour
{
	UIButton								_closeBtn;
	InventoryDiffItem						_beforeItem;
	InventoryDiffItem						_AfterItem;

	/// <summary>
	/// Reused by both stat formatters. Each one empties it before appending, so text from the
	/// previous label never leaks into the next.
	/// </summary>
	StringBuilder							cachedString = new StringBuilder();

	UIButton closeBtn
	{
		get
		{
			// Transform.Find without a slash searches only direct children, so BtnClose must sit
			// directly under this object. If it does not, GetComponent is called on null.
			if(_closeBtn == null)
			{
				_closeBtn = transform.Find("BtnClose").GetComponent<UIButton>();
			}
			return _closeBtn;
		}
	}

	void		Awake()
	{
		if(closeBtn != null)
		{
			// NGUI's EventDelegate binds by method name here, so renaming OnClose silently stops
			// the button from closing the popup.
			closeBtn.onClick.Add(new EventDelegate(this, "OnClose"));	
		}
	}


	public InventoryDiffItem	beforeItem
	{
		get
		{
			// Looks up the Window/Before child once. If that child has no InventoryDiffItem, one
			// is added, so callers always get a view as long as the child exists.
			if(_beforeItem == null)
			{
				_beforeItem = transform.Find("Window/Before").GetComponent<InventoryDiffItem>();
				
				if(_beforeItem == null)
				{
					_beforeItem = transform.Find("Window/Before").gameObject.AddComponent<InventoryDiffItem>();
				}
			}
			return _beforeItem;
		}
	}
	
	public InventoryDiffItem	AfterItem
	{
		get
		{
			// Same lazy lookup as beforeItem, using the Window/After child.
			if(_AfterItem == null)
			{
				_AfterItem = transform.Find("Window/After").GetComponent<InventoryDiffItem>();

				if(_AfterItem == null)
				{
					_AfterItem = transform.Find("Window/After").gameObject.AddComponent<InventoryDiffItem>();
				}
			}
			return _AfterItem;
		}
	}


	public void OnClose()
	{
		gameObject.SetActive(false);
	}


	void SetIntStatValue(UILabel label, int value, string colHex = null)
	{
		cachedString.Remove(0, cachedString.Length);
		// A non-null colHex adds an NGUI color tag such as [FF0000FF] in front of the number. N0
		// uses the current culture's digit grouping, so 12345 becomes "12,345" under an English
		// culture.
		if(colHex != null)
		{
			cachedString.AppendFormat("[{0}]{1:N0}", colHex, value);
		}
		else
		{
			cachedString.AppendFormat("{0:N0}", value);
		}
		label.text = cachedString.ToString();
	}

	void SetFloatStatValue(UILabel label, float value, string colHex = null)
	{
		cachedString.Remove(0, cachedString.Length);
		if(colHex != null)
		{
			// The value is treated as a fraction and scaled to a percent with one decimal, so
			// 0.1234 becomes "12.3%".
			cachedString.AppendFormat("[{0}]{1:0.0}%", colHex, value * 100.0f);
		}
		else
		{
			cachedString.AppendFormat("{0:0.0}%", value * 100.0f);
		}
		label.text = cachedString.ToString();
	}

	public void DiffEquipItem(EquipData before, EquipData after)
	{
		beforeItem.SetOptionInfo(before);
		AfterItem.SetOptionInfo(after);

		// Only the stat name labels of rows 0 to 2 are hidden here. Value labels and stars are
		// left as they are, and each side's labels are shown again only for the rows filled below.
		for(int i = 0; i < 3; ++i)
		{
			beforeItem.baseStatLabel[i].gameObject.SetActive(false);
			AfterItem.baseStatLabel[i].gameObject.SetActive(false);
		}


		// Each side's value is blue when it beats the other side, red when it is lower and
		// uncolored when equal.
		string colRedHex = "FF0000FF";
		string colBlueHex = "63ABFFFF";

		int beforeIndex = 0;
		int afterIndex = 0;

		// Stats whose value on the before item is 0 are skipped without using a row, and the loop
		// stops once three rows are filled. For example, with the values [0, 5, 0.1, 3, 2], rows
		// get 5, 0.1 and 3, and the 2 is dropped.
		for(int i = 0; i < before.equipBaseTable.statType.addTypeList.Count; ++i)
		{
			IntStatType intType = IntStatType.None;
			FloatStatType floatType = FloatStatType.None;
		
			// Each entry maps to either an int or a float stat type. An entry that maps to neither
			// falls through both branches and is ignored.
			StatTypeHelper.ConvertStatType(before.equipBaseTable.statType.addTypeList[i], out intType, out floatType);

			if(intType != IntStatType.None)
			{
				int value = before.GetIntStat(intType, true);

				if(value == 0)
				{
					continue;	
				}

				if(beforeIndex == 3)
				{
					break;
				}


				beforeItem.baseStatLabel[beforeIndex].SetTextByLocalizedString(BaseStat.GetStatTextID(intType));
				beforeItem.baseStatLabel[beforeIndex].gameObject.SetActive(true);

				int afterValue = after.GetIntStat(intType, true);

				// The before item with 120 against the after item's 100 is shown blue, meaning the
				// before item is stronger in this stat.
				if(value == afterValue)
				{
					SetIntStatValue(beforeItem.baseStatValueLabel[beforeIndex], value);
				}
				else if(value > afterValue)
				{
					SetIntStatValue(beforeItem.baseStatValueLabel[beforeIndex], value, colBlueHex);
				}
				else
				{
					SetIntStatValue(beforeItem.baseStatValueLabel[beforeIndex], value, colRedHex);
				}

				bool isRarity = before.CheckRarity(intType);
				// The chained assignment gives the name and value labels the same color: white
				// when CheckRarity holds, grey otherwise.
				beforeItem.baseStatValueLabel[beforeIndex].color = beforeItem.baseStatLabel[beforeIndex].color = isRarity ? Color.white : Color.grey;

				// Row 0's star sprite is never toggled; only rows 1 and 2 show a star based on
				// rarity.
				if(beforeIndex != 0)
				{
					beforeItem.baseStarOnSprite[beforeIndex].gameObject.SetActive(isRarity);
				}

				++beforeIndex;
			}
			else if(floatType != FloatStatType.None)
			{
				float value = before.GetFloatStat(floatType, true);

				if(value == 0)
				{
					continue;	
				}
				
				if(beforeIndex == 3)
				{
					break;
				}
				
				beforeItem.baseStatLabel[beforeIndex].SetTextByLocalizedString(BaseStat.GetStatTextID(floatType));
				beforeItem.baseStatLabel[beforeIndex].gameObject.SetActive(true);
				
				float afterValue = after.GetFloatStat(floatType, true);
				
				// Float values are compared exactly, so two values that differ only by rounding
				// still get colored even though they format to the same text.
				if(value == afterValue)
				{
					SetFloatStatValue(beforeItem.baseStatValueLabel[beforeIndex], value);
				}
				else if(value > afterValue)
				{
					SetFloatStatValue(beforeItem.baseStatValueLabel[beforeIndex], value, colBlueHex);
				}
				else
				{
					SetFloatStatValue(beforeItem.baseStatValueLabel[beforeIndex], value, colRedHex);
				}
				
				bool isRarity = before.CheckRarity(floatType);
				beforeItem.baseStatValueLabel[beforeIndex].color = beforeItem.baseStatLabel[beforeIndex].color = isRarity ? Color.white : Color.grey;
				
				if(beforeIndex != 0)
				{
					beforeItem.baseStarOnSprite[beforeIndex].gameObject.SetActive(isRarity);
				}
				
				++beforeIndex;

			}
		}

		// Mirrors the before loop, but compares against the before item's values, so colors are
		// from the after item's view. Its 100 against the before item's 120 shows red.
		for(int i = 0; i < after.equipBaseTable.statType.addTypeList.Count; ++i)
		{
			IntStatType intType = IntStatType.None;
			FloatStatType floatType = FloatStatType.None;
			
			StatTypeHelper.ConvertStatType(after.equipBaseTable.statType.addTypeList[i], out intType, out floatType);
			
			if(intType != IntStatType.None)
			{
				int value = after.GetIntStat(intType, true);
				
				if(value == 0)
				{
					continue;	
				}
				
				if(afterIndex == 3)
				{
					break;
				}

				
				AfterItem.baseStatLabel[afterIndex].SetTextByLocalizedString(BaseStat.GetStatTextID(intType));
				AfterItem.baseStatLabel[afterIndex].gameObject.SetActive(true);

				int beforeValue = before.GetIntStat(intType, true);
				
				if(value == beforeValue)
				{
					SetIntStatValue(AfterItem.baseStatValueLabel[afterIndex], value);
				}
				else if(value > beforeValue)
				{
					SetIntStatValue(AfterItem.baseStatValueLabel[afterIndex], value, colBlueHex);
				}
				else
				{
					SetIntStatValue(AfterItem.baseStatValueLabel[afterIndex], value, colRedHex);
				}

				bool isRarity = after.CheckRarity(intType);
				AfterItem.baseStatValueLabel[afterIndex].color = AfterItem.baseStatLabel[afterIndex].color = isRarity ? Color.white : Color.grey;

				if(afterIndex != 0)
				{
					AfterItem.baseStarOnSprite[afterIndex].gameObject.SetActive(isRarity);
				}

				++afterIndex;
			}
			else if(floatType != FloatStatType.None)
			{
				float value = after.GetFloatStat(floatType, true);
				
				if(value == 0)
				{
					continue;	
				}
				
				if(afterIndex == 3)
				{
					break;
				}
				
				
				AfterItem.baseStatLabel[afterIndex].SetTextByLocalizedString(BaseStat.GetStatTextID(floatType));
				AfterItem.baseStatLabel[afterIndex].gameObject.SetActive(true);
				
				float beforeValue = before.GetFloatStat(floatType, true);
				
				if(value == beforeValue)
				{
					SetFloatStatValue(AfterItem.baseStatValueLabel[afterIndex], value);
				}
				else if(value > beforeValue)
				{
					SetFloatStatValue(AfterItem.baseStatValueLabel[afterIndex], value, colBlueHex);
				}
				else
				{
					SetFloatStatValue(AfterItem.baseStatValueLabel[afterIndex], value, colRedHex);
				}
				
				bool isRarity = after.CheckRarity(floatType);
				AfterItem.baseStatValueLabel[afterIndex].color = AfterItem.baseStatLabel[afterIndex].color = isRarity ? Color.white : Color.grey;
				
				if(afterIndex != 0)
				{
					AfterItem.baseStarOnSprite[afterIndex].gameObject.SetActive(isRarity);
				}
				
				++afterIndex;

			}
		}
	}


	public void OnOrientationChanged()
	{
		// Landscape places the two views side by side at x ±300 and shifts the window left.
		// Portrait stacks them vertically, with Before on top.
		if(RotationManager.Instance.isLandscape == true)
		{
			transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-176.0f, 0);
			closeBtn.transform.localPosition = new Vector3(557.0f, 246);
			beforeItem.transform.localPosition = new Vector3(-300.0f, -40.0f);
			AfterItem.transform.localPosition = new Vector3(300.0f, -40.0f);
		}
		else
		{
			transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, 292.0f);
			closeBtn.transform.localPosition = new Vector3(257.0f, 4);
			beforeItem.transform.localPosition = new Vector3(0.0f, 291);
			AfterItem.transform.localPosition = new Vector3(0.0f, -284.0f);
		}
	}
}
