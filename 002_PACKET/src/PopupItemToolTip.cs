/*
 * Builds and positions a hover tooltip for an item icon, picking one of four child panels (plain
 * text, equipment, accessory, costume) by the exact runtime type of the icon's data. SetTooltip
 * dispatches to a SetAs method, and each one fills labels, sizes the panel's background and ends
 * in SetTooltipBoxShow, which shifts the panel to stay inside the UI root. The equipment,
 * accessory and costume builders clone row templates and register every row in equipOptionObj. A
 * layout loop then stacks those rows at fixed steps below the item name. Hide, and the start of
 * each panel build, clear that registry: clones are destroyed and persistent rows hidden. Update
 * hides the tooltip once the window that owns the icon is deactivated.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class PopupItemToolTip : MonoBehaviour
{
	/// <summary>
	/// Most non-zero base stats SetEquipStat will list; further ones are skipped.
	/// </summary>
	public const int BASE_STAT_COUNT = 3;
	/// <summary>
	/// Number of socket icon slots on the equipment panel (IconSlot01 to IconSlot04); more sockets
	/// than this show only four.
	/// </summary>
	public const int SOCKET_COUNT = 4;
	const int FIXOPTION_COUNT = 3;

	/// <summary>
	/// Shared buffer handed to every StaticFunction.GetOptionString call in this class.
	/// </summary>
	private StringBuilder cachedString = new StringBuilder();
	GameObject etcItemObj = null;
	GameObject equipItemObj = null;
	GameObject accItemObj = null;
	GameObject avatarItemObj = null;
	UILabel etcItemName = null;
	UILabel etcItemDescription = null;
	UILabel equipItemName = null;
	GameObject statusBox = null;
	GameObject baseStatObj = null;
	GameObject statOptionObj = null;
	GameObject optionObj = null;
	GameObject socketObj = null;
	GameObject fixOptionObj = null;
	GameObject randomOptionTitleObj = null;
	GameObject legendaryTitleObj = null;
	UILabel equipItemEquipCharacterName = null;
	UISprite etcItemBackground = null;
	UISprite equipBackground = null;
	UISprite accBackground = null;

	UILabel avatarItemName = null;
	UISprite avatarBackground = null;
	GameObject avatarStatusBoxObj = null;
	GameObject avatarOptionObj = null;
	GameObject avatarSetOptionTitleObj = null;
	GameObject avatarSetOptionObj = null;
	UILabel avatarEquipCharacterName = null;

	UILabel accItemName = null;
	GameObject accOptionObj = null;
	GameObject accRandomOptionTitleObj = null;
	GameObject accFixOptionObj = null;
	GameObject accLegendaryTitleObj = null;

	/// <summary>
	/// Data taken from the icon at the last SetTooltip; its exact runtime type chose the panel.
	/// </summary>
	object itemData = null;
	/// <summary>
	/// Rows registered for the current equipment, accessory or costume layout. True marks a runtime
	/// clone that ClearEquipOptionDic destroys; false marks a persistent child that is only hidden.
	/// Because entries are added with Add, a build must clear this before registering a persistent
	/// object a second time, or Add throws on the duplicate key. It is created lazily by the first
	/// panel build.
	/// </summary>
	Dictionary<GameObject, bool> equipOptionObj;
	/// <summary>
	/// Window that contains the hovered icon, or null if none was found; Update watches it.
	/// </summary>
	BaseWindow _baseWindow = null;
	/// <summary>
	/// Caches every child reference by its hierarchy path and hides all row templates and optional
	/// rows. Templates stay inactive, so clones made from them start inactive until a layout loop
	/// activates them.
	/// </summary>
	void Awake()
	{
		etcItemObj = transform.Find("EtcItem").gameObject;
		equipItemObj = transform.Find("EquipItem").gameObject;
		accItemObj = transform.Find("AccItem").gameObject;
		avatarItemObj = transform.Find("AvatarItem").gameObject;
		etcItemName = transform.Find("EtcItem/ItemName").GetComponent<UILabel>();
		etcItemDescription = transform.Find("EtcItem/Text").GetComponent<UILabel>();
		etcItemBackground = transform.Find("EtcItem/BackGround").GetComponent<UISprite>();
		equipItemName = transform.Find("EquipItem/ItemName").GetComponent<UILabel>();
		equipBackground = transform.Find("EquipItem/BackGround").GetComponent<UISprite>();
		avatarItemName = transform.Find("AvatarItem/ItemName").GetComponent<UILabel>();
		avatarBackground = transform.Find("AvatarItem/BackGround").GetComponent<UISprite>();

		statusBox = transform.Find("EquipItem/StatusBox").gameObject;
		baseStatObj = transform.Find("EquipItem/StatusBox/BaseStat").gameObject;
		baseStatObj.SetActive(false);
		statOptionObj = transform.Find("EquipItem/StatusBox/Stat").gameObject;
		statOptionObj.SetActive(false);
		optionObj = transform.Find("EquipItem/StatusBox/Option").gameObject;
		optionObj.SetActive(false);
		socketObj = transform.Find("EquipItem/StatusBox/SocketCount").gameObject;
		socketObj.SetActive(false);
		fixOptionObj = transform.Find("EquipItem/StatusBox/FixOptionBox").gameObject;
		fixOptionObj.SetActive(false);
		randomOptionTitleObj = transform.Find("EquipItem/StatusBox/RandOption_Title").gameObject;
		randomOptionTitleObj.SetActive(false);
		legendaryTitleObj = transform.Find("EquipItem/StatusBox/Legend_Title").gameObject;
		legendaryTitleObj.SetActive(false);
		equipItemEquipCharacterName = transform.Find("EquipItem/StatusBox/Stat_EquipClass/OptionListTitle").GetComponent<UILabel>();
		// The class-label container stays active while the label itself stays hidden; it only
		// becomes visible after a build registers it and its layout loop activates it.
		equipItemEquipCharacterName.transform.parent.gameObject.SetActive (true);
		equipItemEquipCharacterName.gameObject.SetActive (false);

		avatarStatusBoxObj = transform.Find("AvatarItem/StatusBox").gameObject;
		avatarOptionObj = transform.Find("AvatarItem/StatusBox/OptionBox").gameObject;
		avatarOptionObj.SetActive(false);
		avatarSetOptionTitleObj = transform.Find("AvatarItem/StatusBox/SetOption_Title").gameObject;
		avatarSetOptionTitleObj.SetActive(false);
		avatarSetOptionObj = transform.Find("AvatarItem/StatusBox/Stat_SetOption").gameObject;
		avatarSetOptionObj.SetActive(false);
		avatarEquipCharacterName = transform.Find ("AvatarItem/StatusBox/Stat_EquipClass/OptionListTitle").GetComponent<UILabel>();
		avatarEquipCharacterName.transform.parent.gameObject.SetActive (true);
		avatarEquipCharacterName.gameObject.SetActive (false);

		accItemName = transform.Find("AccItem/ItemName").GetComponent<UILabel>();
		accBackground = transform.Find("AccItem/BackGround").GetComponent<UISprite>();
		accOptionObj = transform.Find("AccItem/OptionBox").gameObject;
		accOptionObj.SetActive(false);
		accRandomOptionTitleObj = transform.Find("AccItem/RandOption_Title").gameObject;
		accRandomOptionTitleObj.SetActive(false);
		accFixOptionObj = transform.Find("AccItem/FixOptionBox").gameObject;
		accFixOptionObj.SetActive(false);
		accLegendaryTitleObj = transform.Find("AccItem/Legend_Title").gameObject;
		accLegendaryTitleObj.SetActive(false);


		// All four panels start hidden; SetTooltipBoxShow activates exactly the one a build fills.
		etcItemObj.SetActive(false);
		equipItemObj.SetActive(false);
		accItemObj.SetActive(false);
		avatarItemObj.SetActive(false);
	}


	/// <summary>
	/// Entry point: a null icon or an icon with no data hides the tooltip. Otherwise the tooltip
	/// moves to the icon's world position and one SetAs method fills and shows a panel.
	/// </summary>
	public void SetTooltip(UIItemIconToolTip item)
	{
		if(item == null)
		{
			Hide();
			return;
		}

		// Activating here lets Awake run on a first show, so the cached child references exist
		// before any SetAs method reads them.
		gameObject.SetActive(true);
		transform.position = item.transform.position;

		itemData = item.GetIconItemData();
		if(itemData == null)
		{
			Hide();
			return;
		}
		_baseWindow = item.GetComponentInParent<BaseWindow>();
		// Types are compared with GetType, so a subclass of any of these types matches no branch
		// and no panel is filled.
		if (itemData.GetType() == typeof(ItemData))
		{
			SetAsEtcItem(itemData as ItemData);
		}
		else if(itemData.GetType() == typeof(EquipData))
		{
			SetAsEquipItem(itemData as EquipData);
		}
		else if(itemData.GetType() == typeof(AvatarData))
		{
			SetAsAvatarItem(itemData as AvatarData);
		}
		else if(itemData.GetType() == typeof(string))
		{
			SetAsParts(itemData as string);
		}
		else if(itemData.GetType() == typeof(UIEtcIcon))
		{
			SetAsGoods(itemData as UIEtcIcon);
		}
		else if(itemData.GetType() == typeof(PeriodShopData))
		{
			SetAsPermanentItem(itemData as PeriodShopData);
		}
	}

	/// <summary>
	/// Clears the row registry first, so clones are destroyed, then hides every panel and the
	/// tooltip itself.
	/// </summary>
	public void Hide()
	{
		ClearEquipOptionDic ();
		etcItemObj.SetActive(false);
		equipItemObj.SetActive(false);
		accItemObj.SetActive(false);
		avatarItemObj.SetActive(false);
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Hides every registered row and destroys only those flagged true (clones), then empties the
	/// registry. Persistent rows such as titles, the socket row and the legendary box are only
	/// hidden here, which is how they disappear before the next build decides whether to show them
	/// again.
	/// </summary>
	private void ClearEquipOptionDic()
	{
		if (equipOptionObj != null && equipOptionObj.Count > 0)
		{
			foreach (var obj in equipOptionObj)
			{
				obj.Key.SetActive(false);
				if (obj.Value)
				{
					Destroy(obj.Key);
				}
			}
			equipOptionObj.Clear();
		}
	}

	/// <summary>
	/// Text-panel variant showing only the item name looked up by the shop entry's string id; the
	/// description is set to empty.
	/// </summary>
	void SetAsPermanentItem(PeriodShopData data)
	{
		if (etcItemName.trueTypeFont == null) {
			etcItemName.InitializeFont ();
		}
		if (etcItemDescription.trueTypeFont == null) {
			etcItemDescription.InitializeFont ();
		}

		string[] itemDataStr = TableManager.instance.GetTable<String2Table> ().GetItemStringData (data.NameStringID);

		// Index 0 of the string row is the name; the tag is the id followed by "(name)".
		etcItemName.SetTextTag (data.NameStringID + "(name)", itemDataStr [0]);
		etcItemDescription.SetText (string.Empty);

		// Width is the largest of 250, the name width and the description width, plus 60 padding;
		// height is both label heights plus 30. Example: name 180 wide and 40 high, description
		// 320 wide and 90 high gives a 380 by 160 background.
		int tooltipContentWidth = 250;
		tooltipContentWidth = tooltipContentWidth >= etcItemName.width ? tooltipContentWidth : etcItemName.width;
		tooltipContentWidth = tooltipContentWidth >= etcItemDescription.width ? tooltipContentWidth : etcItemDescription.width;
		etcItemBackground.width = tooltipContentWidth + 60;
		etcItemBackground.height = etcItemName.height + etcItemDescription.height + 30;
		SetTooltipBoxShow(etcItemObj);
	}

	/// <summary>
	/// Text panel for a plain item: the etc item table maps its item id to a string id, whose row
	/// gives the name (index 0) and the description (index 1).
	/// </summary>
	void SetAsEtcItem(ItemData data)
	{
		if( etcItemName.trueTypeFont == null ){
			etcItemName.InitializeFont();
		}
		if( etcItemDescription.trueTypeFont == null ){
			etcItemDescription.InitializeFont();
		}

		// Fonts are initialized above before any text is set, so each label can measure itself
		// before its width is read for the background.
		EtcItemTable tableData = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(data.itemId);
		string[] itemDataStr = TableManager.instance.GetTable<String2Table>().GetItemStringData(tableData.nameStringID);
		etcItemName.SetTextTag(tableData.nameStringID + "(name)",itemDataStr[0]);
		etcItemDescription.SetTextTag(tableData.nameStringID + "(desc)",itemDataStr[1]);

		int tooltipContentWidth = 250;
		tooltipContentWidth = tooltipContentWidth >= etcItemName.width ? tooltipContentWidth : etcItemName.width;
		tooltipContentWidth = tooltipContentWidth >= etcItemDescription.width ? tooltipContentWidth : etcItemDescription.width;
		etcItemBackground.width = tooltipContentWidth + 60;
		etcItemBackground.height = etcItemName.height + etcItemDescription.height + 30;
		SetTooltipBoxShow(etcItemObj);
	}

	/// <summary>
	/// Text panel where the data is itself a display string: it is shown as the name and passed as
	/// the argument of the localized description.
	/// </summary>
	void SetAsParts(string data)
	{
		if( etcItemName.trueTypeFont == null ){
			etcItemName.InitializeFont();
		}
		if( etcItemDescription.trueTypeFont == null ){
			etcItemDescription.InitializeFont();
		}

		etcItemName.text = data;
		etcItemDescription.SetTextByLocalizedString("GameUI_Common_GetEquipItem",data);
		int tooltipContentWidth = 250;
		tooltipContentWidth = tooltipContentWidth >= etcItemName.width ? tooltipContentWidth : etcItemName.width;
		tooltipContentWidth = tooltipContentWidth >= etcItemDescription.width ? tooltipContentWidth : etcItemDescription.width;
		etcItemBackground.width = tooltipContentWidth + 60;
		etcItemBackground.height = etcItemName.height + etcItemDescription.height + 30;
		SetTooltipBoxShow(etcItemObj);
	}

	/// <summary>
	/// Routes equipment data. An item with an invalid guid and no equip class gets the plain text
	/// panel. Otherwise an Accessory or Accessory2 slot gets the accessory panel and every other
	/// slot the equipment panel.
	/// </summary>
	void SetAsEquipItem(EquipData data)
	{
		if (!data.guid.IsValid () && data.equipBaseTable.equipClass == CharacterClassType.None) {
			
			SetNonEquipItemUI (data);

		} else {
			if (data.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory || data.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory2)
				SetAccItemUI (data);
			else
				SetEquipItemUI (data);
		}
	}

	/// <summary>
	/// Text panel for a currency-style icon; the name and description come from the localized ids
	/// the icon reports.
	/// </summary>
	void SetAsGoods(UIEtcIcon etcIcon)
	{
		if( etcItemName.trueTypeFont == null ){
			etcItemName.InitializeFont();
		}
		if( etcItemDescription.trueTypeFont == null ){
			etcItemDescription.InitializeFont();
		}

		etcItemName.SetTextByLocalizedString(etcIcon.GetNameID());
		etcItemDescription.SetTextByLocalizedString(etcIcon.GetDescID());
		int tooltipContentWidth = 250;
		tooltipContentWidth = tooltipContentWidth >= etcItemName.width ? tooltipContentWidth : etcItemName.width;
		tooltipContentWidth = tooltipContentWidth >= etcItemDescription.width ? tooltipContentWidth : etcItemDescription.width;
		etcItemBackground.width = tooltipContentWidth + 60;
		etcItemBackground.height = etcItemName.height + etcItemDescription.height + 30;
		SetTooltipBoxShow(etcItemObj);
	}

	/// <summary>
	/// 장비아이템이 아닌 Tool 툴팁창 UI 셋팅
	/// </summary>
	void SetNonEquipItemUI(EquipData data)
	{
		// Same text-panel sizing as the other text variants, using the name (index 0) and
		// description (index 1) from the equip table's string id.
		if (etcItemName.trueTypeFont == null)
		{
			etcItemName.InitializeFont();
		}
		if (etcItemDescription.trueTypeFont == null)
		{
			etcItemDescription.InitializeFont();
		}

		string[] itemDataStr = TableManager.instance.GetTable<String2Table>().GetItemStringData(data.equipBaseTable.nameStringId);
		etcItemName.SetTextTag(string.Format("{0}(name)", data.equipBaseTable.nameStringId), itemDataStr [0]);
		etcItemDescription.SetTextTag(string.Format("{0}(desc)", data.equipBaseTable.nameStringId), itemDataStr [1]);

		int tooltipContentWidth = 250;
		tooltipContentWidth = tooltipContentWidth >= etcItemName.width ? tooltipContentWidth : etcItemName.width;
		tooltipContentWidth = tooltipContentWidth >= etcItemDescription.width ? tooltipContentWidth : etcItemDescription.width;
		etcItemBackground.width = tooltipContentWidth + 60;
		etcItemBackground.height = etcItemName.height + etcItemDescription.height + 30;
		SetTooltipBoxShow(etcItemObj);
	}

	/// <summary>
	/// Builds the accessory panel. The name is registered first, then option rows: the item's own
	/// options when its guid is valid, otherwise the table's possible options and legendary entry.
	/// The background is sized from the row count and the rows are stacked downward from the name.
	/// </summary>
	private void SetAccItemUI(EquipData data)
	{
		// Clearing first destroys the previous build's clones and lets persistent rows be added
		// again without a duplicate key.
		ClearEquipOptionDic();

		if (equipOptionObj == null)
		{
			equipOptionObj = new Dictionary<GameObject, bool>();
		}

		if (accItemName.trueTypeFont == null)
		{
			accItemName.InitializeFont();
		}

		string[] itemDataStr = TableManager.instance.GetTable<String2Table>().GetItemStringData(data.equipBaseTable.nameStringId);
		accItemName.SetTextTag(string.Format("{0}(name)", data.equipBaseTable.nameStringId), itemDataStr[0]);
		accItemName.gameObject.SetActive(true);
		// Registered first; the layout loop places it at the top and starts the other rows below
		// it.
		equipOptionObj.Add(accItemName.gameObject, false);

		int tooltipContentWidth = 0;

		Vector2 legendaryOptionLabel;

		// 옵션 포함하고 있으면 장비임
		if (data.guid.IsValid () == true) {
			tooltipContentWidth = SetAccOption (data._equipOptions, data.equipBaseTable.equipClass);
			legendaryOptionLabel = SetLegendaryOption (accFixOptionObj, data._legendaryOption, data.equipBaseTable.equipClass);
		}

		// 아니면 장비 테이블 정보로 툴팁UI 셋
		else {
			tooltipContentWidth = SetTableAccOption (data);
			legendaryOptionLabel = SetTableLegendaryOption (accFixOptionObj, accLegendaryTitleObj, data);
		}

		float optionUIpos = 34;
		float accumY = 0f;

		// Every registered row counts 34, plus 31 padding and the legendary label height. Example:
		// name, option title, three options, legendary title and legendary box make 7 rows; with a
		// label 40 high this gives 7 * 34 + 31 + 40 = 309.
		accBackground.height = equipOptionObj.Count * 34 + 31 + (int)legendaryOptionLabel.y;

		// Width is the largest of the name, the widest option row and the legendary label, plus 60
		// padding.
		int backgroundWidth = accItemName.width;
		backgroundWidth = backgroundWidth >= tooltipContentWidth ? backgroundWidth : tooltipContentWidth;
		backgroundWidth = backgroundWidth >= (int)legendaryOptionLabel.x ? backgroundWidth : (int)legendaryOptionLabel.x;

		accBackground.width = backgroundWidth + 60;

		//설명 체크, Dictionary List를 순차적으로 체크
		foreach (var tempObj in equipOptionObj)
		{
			// Rows are matched by object name; only the persistent name label is called ItemName
			// here.
			if (tempObj.Key.name == "ItemName")
			{
				tempObj.Key.transform.localPosition = new Vector3(tempObj.Key.transform.localPosition.x, accBackground.height - 80f,
						tempObj.Key.transform.localPosition.z);

				// The first row goes one step (34) below the name. Continuing the example: the
				// name sits at 309 - 80 = 229, the first row at 195, the next at 161.
				accumY = tempObj.Key.transform.localPosition.y - optionUIpos;
			}
			else
			{
				tempObj.Key.transform.localPosition = new Vector3(tempObj.Key.transform.localPosition.x, accumY,
						tempObj.Key.transform.localPosition.z);
				tempObj.Key.SetActive(true);

				if (tempObj.Key.name == "FixOptionBox")
				{
					// The legendary box takes its label height plus a 20 gap instead of the fixed
					// 34 step.
					accumY -= legendaryOptionLabel.y + 20f;
				}
				else
				{
					accumY -= optionUIpos;
				}
			}
		}

		SetTooltipBoxShow(accItemObj);
	}

	/// <summary>
	/// Builds the equipment panel in registration order: name, up to three base stats, options
	/// (rolled or table ranges), legendary entry, socket row and the equip-class label. It then
	/// sizes the background and stacks the rows inside the status box.
	/// </summary>
	private void SetEquipItemUI(EquipData data)
	{
		ClearEquipOptionDic();

		if (equipOptionObj == null)
		{
			equipOptionObj = new Dictionary<GameObject, bool>();
		}

		string[] itemDataStr = TableManager.instance.GetTable<String2Table>().GetItemStringData(data.equipBaseTable.nameStringId);
		if (equipItemName.trueTypeFont == null)
		{
			equipItemName.InitializeFont();
		}
		equipItemName.SetTextTag(string.Format("{0}(name)", data.equipBaseTable.nameStringId), itemDataStr[0]);
		equipItemName.gameObject.SetActive(true);
		equipOptionObj.Add(equipItemName.gameObject, false);

		int tooltipContentWidth = 250;

		// Width starts at 250 and grows to the name width if that is larger.
		tooltipContentWidth = tooltipContentWidth <= equipItemName.width ? equipItemName.width : tooltipContentWidth;

		// Adds the base stat rows right after the name so they appear first in the stack.
		int statTypeWidth = SetEquipStat(data);
		int equipOptionTitleLength = 0;
		Vector2 legendaryOptionLabel;
		// 옵션 포함하고 있으면 장비임
		if (data.guid.IsValid () == true) {
			equipOptionTitleLength = SetEquipOption (data._equipOptions, data.equipBaseTable.equipClass, data.equipBaseTable.isBurningOptionItem);
			legendaryOptionLabel = SetLegendaryOption (fixOptionObj, data._legendaryOption, data.equipBaseTable.equipClass);
		} else {
			equipOptionTitleLength = SetEquipTableOption (data);
			legendaryOptionLabel = SetTableLegendaryOption (fixOptionObj, legendaryTitleObj, data);
		}
		SetEquipSocket(data);

		if ( equipItemEquipCharacterName.trueTypeFont == null ){
			equipItemEquipCharacterName.InitializeFont();
		}
		// The class label is registered last, so it is placed at the bottom of the stack.
		equipOptionObj.Add(equipItemEquipCharacterName.gameObject, false);
		equipItemEquipCharacterName.SetTextByLocalizedString(ItemStatInfoListItem.GetEquipClassTypeString(data.equipBaseTable));
		tooltipContentWidth = tooltipContentWidth <= equipItemEquipCharacterName.width ? equipItemEquipCharacterName.width : tooltipContentWidth;

		float optionUIpos = 34;
		float accumY = 0f;
		 
		// Same rule as the accessory panel: 34 per registered row plus 31 plus the legendary label
		// height. Example: name, 3 stats, option title, 4 options, socket and class label make 11
		// rows; with no legendary entry this gives 11 * 34 + 31 = 405.
		equipBackground.height = equipOptionObj.Count * 34 + 31 + (int)legendaryOptionLabel.y;

		// Final width is the largest of the name, class label, option rows and legendary label,
		// plus 60 padding.
		tooltipContentWidth = tooltipContentWidth >= equipItemName.width ? tooltipContentWidth : equipItemName.width;
		tooltipContentWidth = tooltipContentWidth >= equipOptionTitleLength ? tooltipContentWidth : equipOptionTitleLength;
		tooltipContentWidth = tooltipContentWidth >= (int)legendaryOptionLabel.x ? tooltipContentWidth : (int)legendaryOptionLabel.x;

		equipBackground.width = tooltipContentWidth + 60;

		//설명 체크, Dictionary List를 순차적으로 체크
		foreach (var tempObj in equipOptionObj)
		{
			// 상단 아이템 명칭 (변하지 않음)
			if (tempObj.Key.name == "ItemName")
			{
				// 옵션 길이로 명칭 위치 치환
				tempObj.Key.transform.localPosition = new Vector3(tempObj.Key.transform.localPosition.x, equipBackground.height - 80f,
						tempObj.Key.transform.localPosition.z);

				// The status box is moved 30 below the name, and the other rows are placed from 0
				// downward inside it. In the 405 example the name is at 325 and the status box at
				// 295.
				statusBox.transform.localPosition = new Vector3(statusBox.transform.localPosition.x, equipBackground.height - 110,
						statusBox.transform.localPosition.z);
			}
			else
			{
				// Rows after the name are stacked from 0 in 34 steps, except the legendary box,
				// which uses its label height plus 20.
				tempObj.Key.transform.localPosition = new Vector3(tempObj.Key.transform.localPosition.x, accumY, tempObj.Key.transform.localPosition.z);
				tempObj.Key.SetActive(true);

				if (tempObj.Key.name == "FixOptionBox")
				{
					accumY -= legendaryOptionLabel.y + 20f;
				}
				else
				{
					accumY -= optionUIpos;
				}
			}
		}

		SetTooltipBoxShow(equipItemObj);
	}

	/// <summary>
	/// Lists every possible option of the item's option type as a min-max range, under a title
	/// showing how many options the item rolls. A missing option type adds nothing and returns 0. A
	/// missing option or skill row ends the list early; rows added so far stay. Returns the widest
	/// label width seen.
	/// </summary>
	int SetEquipTableOption(EquipData equipData)
	{
		int tooltipContentWidth = 0;

		ItemOptionTypeTable optionTypeTable = TableManager.instance.GetTable<ItemTableList> ().GetItemOptionType (equipData.equipBaseTable.optionType);
		if (optionTypeTable == null) {
			return tooltipContentWidth;
		}

		UILabel txtLabel = randomOptionTitleObj.GetComponent<UILabel>();
		if (txtLabel.trueTypeFont == null)
		{
			txtLabel.InitializeFont();
		}

		//옵션 개수 표기
		txtLabel.SetTextByLocalizedString("GameUI_Common_RandomOptionListTitle", equipData.equipBaseTable.optionCount);
		randomOptionTitleObj.SetActive(true);
		tooltipContentWidth = txtLabel.width;
		equipOptionObj.Add(randomOptionTitleObj, false);
		UILabel optionLabel = null;
		// Zero entries in the option id list are skipped and produce no row.
		for (int j = 0; j < optionTypeTable.optionIdList.Count; j++)
		{
			int optionId = optionTypeTable.optionIdList [j];
			//옵션에 장착가능한 장비Id가 0인경우는 pass
			if (optionId == 0)
				continue;
			
			string optionString = string.Empty;
			// 옵션이 장비 스탯 보정이면
			if (ItemOptionTable.IsStatOption (optionId)) {
				ItemOptionTable itemOption = TableManager.instance.GetTable<ItemTableList> ().GetItemOption (optionId);
				if (itemOption == null) {
					return tooltipContentWidth;
				}
				string valueString = string.Empty;
				if (itemOption.optionAsIntStatType != IntStatType.None) {
					valueString = string.Format ("{0}～{1}", itemOption.minValue, itemOption.maxValue);
				} else if (itemOption.optionAsFloatStatType != FloatStatType.None) {
					valueString = string.Format ("{0:0.0}～{1:0.0}", float.Parse (itemOption.minValue) * 100, float.Parse (itemOption.maxValue) * 100);
				}

				string str = TableManager.instance.GetStringData (itemOption.optionNameId);
				optionString = string.Format (str, valueString);
			}
				// 옵션이 스킬 레벨 보정이면
			else if (ItemOptionTable.IsSkillOption (optionId)) {
				SkillOptionData skillOptionData = TableManager.instance.GetTable<SkillOptionTable> ().GetSkillOptionData (optionId);
				if (skillOptionData == null) {
					return tooltipContentWidth;
				}
				string skillName = string.Empty;

				//현재 클래스에 적용 되는 스킬인지 체크
				BaseSkillTableData skillTableData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(equipData.equipBaseTable.equipClass,skillOptionData.baseSkillId);
				if (skillTableData != null)
				{
					skillName = TableManager.instance.GetStringData(skillTableData.skillName);
				}
				//적용되지 않으면 같은 종족 내부에서 해당 스킬 ID가 맞는 클래스로 변환
				else
				{
					CharacterClassType singleClass =  StaticFunction.GetMainClassType(equipData.equipBaseTable.equipClass);
					// When the skill has no entry for the item's class, three consecutive class
					// values starting at main class * 100 + 1 are tried, skipping the item's own
					// class. For example, a main value of 2 tries 201, 202 and 203; the first
					// class with the skill supplies its name.
					CharacterClassType startTypeValue = (CharacterClassType)((int)(singleClass)*100 + 1);
					for (int classTypeValue = (int)startTypeValue; classTypeValue < (int)startTypeValue + 3; classTypeValue++)
					{
						if(classTypeValue == (int)equipData.equipBaseTable.equipClass)
							continue;

						skillTableData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData((CharacterClassType)classTypeValue, skillOptionData.baseSkillId);
						if (skillTableData != null)
						{
							skillName = TableManager.instance.GetStringData(skillTableData.skillName);
							break;
						}
					}
				}
				// The character "Ⅰ" in the skill name is replaced by a space and the localized
				// "GameUI_Common_Series" text.
				string tempStr = string.Format(" {0}", TableManager.instance.GetStringData("GameUI_Common_Series"));
				skillName = skillName.Replace("Ⅰ",tempStr);

				string valueString = string.Empty;
				valueString = string.Format ("{0:0.0}～{1:0.0}", skillOptionData.minValue * 100, skillOptionData.maxValue * 100);
				string strTempOption = string.Format("Option_Skill{0}", skillOptionData.optionType.ToString());
				string strOption = string.Format(TableManager.instance.GetStringData(strTempOption), valueString);
				// Skill option rows are wrapped in an NGUI color tag, with the range scaled by 100
				// the same way as float stats.
				optionString = string.Format("[00CCFF]{0} {1}[-]", skillName, strOption);
			}
			// The text goes onto the template label, which is then cloned, so the clone carries
			// this text. The width is read from the template after the text is set.
			optionLabel = optionObj.transform.Find("Option").GetComponent<UILabel>();
			if (optionLabel.trueTypeFont == null)
			{
				optionLabel.InitializeFont();
			}

			optionLabel.SetTextTag("multiple combined: EquipOption", optionString);
			// Clones go under the template's parent (the status box) and are flagged true so the
			// next clear destroys them.
			GameObject obj = NGUITools.AddChild(optionObj.transform.parent.gameObject, optionObj);
			equipOptionObj.Add(obj, true);

			if (tooltipContentWidth < optionLabel.width)
			{
				tooltipContentWidth = optionLabel.width;
			}
		}
		return tooltipContentWidth;
	}

	/// <summary>
	/// Adds one cloned row per non-zero stat of the item's stat type list, in list order, stopping
	/// after BASE_STAT_COUNT rows. Stats whose value is zero are skipped and do not count toward
	/// the limit. Returns the widest name or value label.
	/// </summary>
	int SetEquipStat(EquipData _equipData){
		int tooltipContentWidth = 0;
		int optionAmount = 0;
		UILabel opName			    =	null;
		UILabel opView			    =	null;
		for( int i = 0  ; i < _equipData.equipBaseTable.statType.addTypeList.Count ; ++i ){
			IntStatType intStat = IntStatType.None;
			FloatStatType floatStat = FloatStatType.None;
			StatTypeHelper.ConvertStatType( _equipData.equipBaseTable.statType.addTypeList[i] , out intStat , out floatStat );
			if( intStat != IntStatType.None ){
				int statValue = _equipData.GetIntStat( intStat , true );
				if( statValue != 0 ){
					// Checked only when another non-zero stat is found, so a fourth non-zero stat
					// ends the loop.
					if( optionAmount == PopupItemToolTip.BASE_STAT_COUNT ){ break; }

					opName = baseStatObj.transform.Find("Label").GetComponent<UILabel>();
					opView = baseStatObj.transform.Find ("Value").GetComponent<UILabel>();

					if( opName.trueTypeFont == null ) {
						opName.InitializeFont ();
					}
					if( opView.trueTypeFont == null ) {
						opView.InitializeFont ();
					}

					opName.text = BaseStat.GetStatText (intStat);
					// Integer stats are shown with group separators, e.g. 12345 as "12,345".
					opView.text = string.Format("{0:N0}",statValue);
					GameObject obj = NGUITools.AddChild(baseStatObj.transform.parent.gameObject, baseStatObj);
					equipOptionObj.Add( obj , true );
					optionAmount++;

					if( tooltipContentWidth < opName.width ) {
						tooltipContentWidth = opName.width;
					}
					if( tooltipContentWidth < opView.width ) {
						tooltipContentWidth = opView.width;
					}
				}
			}
			else if( floatStat != FloatStatType.None ){
				float statValue = _equipData.GetFloatStat( floatStat , true );
				if( statValue != 0f ){
					if( optionAmount == PopupItemToolTip.BASE_STAT_COUNT ){ break; }

					opName = baseStatObj.transform.Find("Label").GetComponent<UILabel>();
					opView = baseStatObj.transform.Find ("Value").GetComponent<UILabel>();

					if( opName.trueTypeFont == null ) {
						opName.InitializeFont ();
					}
					if( opView.trueTypeFont == null ) {
						opView.InitializeFont ();
					}

					opName.text = BaseStat.GetStatText (floatStat);
					// Float stats are shown as percentages to one decimal, e.g. 0.05 as "5.0%".
					opView.text = string.Format("{0:0.0}%",statValue*100.0f);
					GameObject obj = NGUITools.AddChild(baseStatObj.transform.parent.gameObject, baseStatObj);
					equipOptionObj.Add( obj , true );
					optionAmount++;

					if( tooltipContentWidth < opName.width ) {
						tooltipContentWidth = opName.width;
					}
					if( tooltipContentWidth < opView.width ) {
						tooltipContentWidth = opView.width;
					}
				}
			}
		}

		return tooltipContentWidth;
	}

	/// <summary>
	/// Adds one cloned row per non-zero option id on an owned item, with text from GetOptionString
	/// including any burning value. Returns the widest option label.
	/// </summary>
	int SetEquipOption(List<JsonEquipOptions> equipOptions,CharacterClassType classType,bool isBurningOptionItem)
	{
		int tooltipContentWidth = 0;
		UILabel optionLabel = null;
		for (int j = 0; j < equipOptions.Count; j++)
		{
			if (equipOptions[j].OptionId == 0)
				continue;
			optionLabel = optionObj.transform.Find("Option").GetComponent<UILabel>();
			if (optionLabel.trueTypeFont == null)
			{
				optionLabel.InitializeFont();
			}

			optionLabel.SetTextTag("multiple combined: EquipOption", StaticFunction.GetOptionString(cachedString,equipOptions[j].OptionId,equipOptions[j].OptionValue, classType,equipOptions[j].Burning,equipOptions[j].BurningValue,false,isBurningOptionItem));

			// The awaken effect is toggled on the template before cloning, so each clone keeps the
			// state for its own option.
			optionObj.transform.Find("AwakenEffect").gameObject.SetActive(equipOptions[j].Burning);
			if (tooltipContentWidth < optionLabel.width)
			{
				tooltipContentWidth = optionLabel.width;
			}
			GameObject obj = NGUITools.AddChild(optionObj.transform.parent.gameObject, optionObj);
			equipOptionObj.Add(obj, true);
		}
		return tooltipContentWidth;
	}

	/// <summary>
	/// Hides all four socket icons, then shows the first ones up to the item's socket count, capped
	/// at SOCKET_COUNT. Example: 2 sockets show IconSlot01 and IconSlot02; 6 sockets show all four.
	/// </summary>
	void SetEquipSocket(EquipData _equipData){
		for( int i = 0 ; i < PopupItemToolTip.SOCKET_COUNT ; ++i ){
			socketObj.transform.Find(string.Format("IconSlot{0:00}",i+1)).gameObject.SetActive(false);
		}

		int socketAmount = 0;
		for( int i = 0 ; i < _equipData.GetGemSocketCount() ; ++i ){
			if( socketAmount == PopupItemToolTip.SOCKET_COUNT ){ break; }

			socketObj.transform.Find(string.Format("IconSlot{0:00}",i+1)).gameObject.SetActive(true);
			socketAmount++;
		}

		// The socket row is registered, and so laid out, only when the item has at least one
		// socket.
		if( _equipData.GetGemSocketCount() > 0 ){
			equipOptionObj.Add(socketObj, false);
		}
	}

	/// <summary>
	/// Fills the legendary box from an owned item's legendary option and returns its label size. It
	/// returns (0, 0) and leaves the box hidden when the option id is 0. When isEquip is true, the
	/// box is registered so the layout loop places it and sizes the background with it.
	/// </summary>
	Vector2 SetLegendaryOption( GameObject obj , JsonEquipOptions legendaryOption , CharacterClassType classType , bool isEquip = true) {
		obj.SetActive( false );
		
		if (legendaryOption.OptionId == 0) {
			return new Vector2 (0f, 0f);
		}

		UILabel legendLabel = obj.transform.Find ("LabelOptionName").GetComponent<UILabel> ();
		if (legendLabel.trueTypeFont == null) {
			legendLabel.InitializeFont ();
		}

		legendLabel.SetTextTag ("multiple combined: EquipFixOption", StaticFunction.GetLegendaryOptionGroupString (legendaryOption.OptionId));

		obj.SetActive (true);

		if( isEquip ){
			this.equipOptionObj.Add(obj, false);
		}

		// The width feeds the background width and the height feeds both the background height and
		// the gap after the box in the layout loop.
		return new Vector2 ((float)legendLabel.width, (float)legendLabel.height);
	}

	/// <summary>
	/// Table-preview variant: shows the legendary title and the box for the table's legendary
	/// option id and returns the wider of label and title with the label's height.
	/// </summary>
	Vector2 SetTableLegendaryOption( GameObject obj , GameObject titleObj, EquipData equipData) {
		UILabel legendLabel = obj.transform.Find ("LabelOptionName").GetComponent<UILabel> ();
		if (legendLabel.trueTypeFont == null) {
			legendLabel.InitializeFont ();
		}

		// With no legendary id in the table, no rows are added and a zero size is returned, so
		// nothing is added to the background size.
		if (equipData.equipBaseTable.legendaryOptionId == 0) {
			return new Vector2 (0f, 0f);
		}

		UILabel legendTitle = titleObj.GetComponent<UILabel>();
		if (legendTitle.trueTypeFont == null)
		{
			legendTitle.InitializeFont();
		}

		titleObj.SetActive(true);
		// Both the title and the box are registered, so each adds a 34 row to the background
		// height besides the label height.
		this.equipOptionObj.Add(titleObj, false);

		// Only stat options get a value, the table's minimum parsed with the invariant culture;
		// any other option is formatted with 0.
		float value = 0f;
		if (ItemOptionTable.IsStatOption (equipData.equipBaseTable.legendaryOptionId)) {
			ItemOptionTable legendaryOption = TableManager.instance.GetTable<ItemTableList>().GetItemOption(equipData.equipBaseTable.legendaryOptionId);
			if( legendaryOption != null ){
				value = float.Parse( legendaryOption.minValue, System.Globalization.CultureInfo.InvariantCulture );
			}
		}
		legendLabel.SetTextTag("multiple combined: legendaryOption", StaticFunction.GetOptionString(cachedString,equipData.equipBaseTable.legendaryOptionId,value,equipData.equipBaseTable.equipClass,false) );

		obj.SetActive(true);
		
		this.equipOptionObj.Add(obj, false);

		return new Vector2 ( legendLabel.width <= legendTitle.width ? legendTitle.width : (float)legendLabel.width, (float)legendLabel.height);
	}

	/// <summary>
	/// Accessory counterpart of SetEquipOption: one cloned row per non-zero option id on an owned
	/// item, without the awaken effect. Returns the widest label.
	/// </summary>
	int SetAccOption(List<JsonEquipOptions> equipOptions,CharacterClassType classType)
	{
		int tooltipContentWidth = 0;
		UILabel optionLabel = null;
		for (int j = 0; j < equipOptions.Count; j++)
		{
			if (equipOptions[j].OptionId == 0)
				continue;
			optionLabel = accOptionObj.transform.Find("Option").GetComponent<UILabel>();
			if (optionLabel.trueTypeFont == null)
			{
				optionLabel.InitializeFont();
			}

			optionLabel.SetTextTag("multiple combined: AccOption", StaticFunction.GetOptionString(cachedString,equipOptions[j].OptionId,equipOptions[j].OptionValue, classType,equipOptions[j].Burning,equipOptions[j].BurningValue,false));

			if (tooltipContentWidth < optionLabel.width)
			{
				tooltipContentWidth = optionLabel.width;
			}
			GameObject obj = NGUITools.AddChild(accOptionObj.transform.parent.gameObject, accOptionObj);
			equipOptionObj.Add(obj, true);
		}
		return tooltipContentWidth;
	}

	/// <summary>
	/// Accessory counterpart of SetEquipTableOption, cloning the accessory option template under
	/// its parent, with the same range formatting, skill-name fallback and early returns.
	/// </summary>
	int SetTableAccOption(EquipData equipData)
	{
		int tooltipContentWidth = 0;

		ItemOptionTypeTable optionTypeTable = TableManager.instance.GetTable<ItemTableList> ().GetItemOptionType (equipData.equipBaseTable.optionType);
		if (optionTypeTable == null) {
			return tooltipContentWidth;
		}

		UILabel txtLabel = accRandomOptionTitleObj.GetComponent<UILabel>();
		if (txtLabel.trueTypeFont == null)
		{
			txtLabel.InitializeFont();
		}

		//옵션 개수 표기
		txtLabel.SetTextByLocalizedString("GameUI_Common_RandomOptionListTitle", equipData.equipBaseTable.optionCount);
		accRandomOptionTitleObj.SetActive(true);
		tooltipContentWidth = txtLabel.width;
		equipOptionObj.Add(accRandomOptionTitleObj, false);
		UILabel optionLabel = null;
		// Each non-zero id yields one cloned row; a missing option or skill row returns at once
		// with the width so far.
		for (int j = 0; j < optionTypeTable.optionIdList.Count; j++)
		{
			int optionId = optionTypeTable.optionIdList [j];
			//옵션에 장착가능한 장비Id가 0인경우는 pass
			if (optionId == 0)
				continue;

			string optionString = string.Empty;
			// 옵션이 장비 스탯 보정이면
			if (ItemOptionTable.IsStatOption (optionId)) {
				ItemOptionTable itemOption = TableManager.instance.GetTable<ItemTableList> ().GetItemOption (optionId);
				if (itemOption == null) {
					return tooltipContentWidth;
				}
				string valueString = string.Empty;
				if (itemOption.optionAsIntStatType != IntStatType.None) {
					valueString = string.Format ("{0}～{1}", itemOption.minValue, itemOption.maxValue);
				} else if (itemOption.optionAsFloatStatType != FloatStatType.None) {
					valueString = string.Format ("{0:0.0}～{1:0.0}", float.Parse (itemOption.minValue) * 100, float.Parse (itemOption.maxValue) * 100);
				}

				string str = TableManager.instance.GetStringData (itemOption.optionNameId);
				optionString = string.Format (str, valueString);
			}
			// 옵션이 스킬 레벨 보정이면
			else if (ItemOptionTable.IsSkillOption (optionId)) {
				SkillOptionData skillOptionData = TableManager.instance.GetTable<SkillOptionTable> ().GetSkillOptionData (optionId);
				if (skillOptionData == null) {
					return tooltipContentWidth;
				}
				string skillName = string.Empty;
				BaseSkillTableData skillTableData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(equipData.equipBaseTable.equipClass,skillOptionData.baseSkillId);
				if (skillTableData != null)
				{
					skillName = TableManager.instance.GetStringData(skillTableData.skillName);
				}
				//적용되지 않으면 같은 종족 내부에서 해당 스킬 ID가 맞는 클래스로 변환
				else
				{
					CharacterClassType singleClass =  StaticFunction.GetMainClassType(equipData.equipBaseTable.equipClass);
					CharacterClassType startTypeValue = (CharacterClassType)((int)(singleClass)*100 + 1);
					for (int classTypeValue = (int)startTypeValue; classTypeValue < (int)startTypeValue + 3; classTypeValue++)
					{
						if(classTypeValue == (int)equipData.equipBaseTable.equipClass)
							continue;

						skillTableData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData((CharacterClassType)classTypeValue, skillOptionData.baseSkillId);
						if (skillTableData != null)
						{
							skillName = TableManager.instance.GetStringData(skillTableData.skillName);
							break;
						}
					}
				}
				string tempStr = string.Format(" {0}", TableManager.instance.GetStringData("GameUI_Common_Series"));
				skillName = skillName.Replace("Ⅰ",tempStr);

				string valueString = string.Empty;
				valueString = string.Format ("{0:0.0}～{1:0.0}", skillOptionData.minValue * 100, skillOptionData.maxValue * 100);
				string strTempOption = string.Format("Option_Skill{0}", skillOptionData.optionType.ToString());
				string strOption = string.Format(TableManager.instance.GetStringData(strTempOption), valueString);
				optionString = string.Format("[00CCFF]{0} {1}[-]", skillName, strOption);
			}
			optionLabel = accOptionObj.transform.Find("Option").GetComponent<UILabel>();
			if (optionLabel.trueTypeFont == null)
			{
				optionLabel.InitializeFont();
			}

			optionLabel.SetTextTag("multiple combined: EquipOption", optionString);
			GameObject obj = NGUITools.AddChild(accOptionObj.transform.parent.gameObject, accOptionObj);
			equipOptionObj.Add(obj, true);

			if (tooltipContentWidth < optionLabel.width)
			{
				tooltipContentWidth = optionLabel.width;
			}
		}
		return tooltipContentWidth;
	}

	/// <summary>
	/// Positions a filled panel relative to the tooltip root and shows it. The panel starts 130
	/// above the root, and its background edges are checked against half the UI root size from
	/// RotationManager. It moves down by any overflow past the top and sideways by any overflow
	/// past the left or right edge.
	/// </summary>
	void SetTooltipBoxShow(GameObject obj)
	{
		// The left and right edges are the root's x minus or plus half the background width and 5
		// margin; the top is the root's y plus 130, the background's own y, its height and 5.
		UISprite background = obj.transform.Find("BackGround").GetComponent<UISprite>();
		// x 축 보정치
		float fixX = 0;
		// y 축 보정치
		float fixY = 130;

		// x left 값 
		float fixValueX = obj.transform.parent.localPosition.x 
			- background.width / 2 - 5;
		// x right 값
		float fixValueX2 = obj.transform.parent.localPosition.x 
			+ background.width / 2 + 5;
		// y top 값
		float fixValueY = obj.transform.parent.localPosition.y + fixY
			+ background.transform.localPosition.y + background.height + 5 ;

		//세로 보정 계산
		if (RotationManager.Instance.uirootHeight / 2 < fixValueY)
		{
			// Example: root height 720 (half 360), root y 200, background y 0 and height 100 give
			// a top of 435, so the panel moves down 75 to y 55.
			fixY -= (fixValueY - (RotationManager.Instance.uirootHeight / 2));
		}

		//가로 보정 계산
		if (RotationManager.Instance.uirootWidth / 2 < Mathf.Abs(fixValueX))
		{
			// Example: root width 1280 (half 640), root x -600 and background width 200 give a
			// left edge of -705, so the panel moves 65 to the right.
			fixX = (Mathf.Abs(fixValueX)) - (RotationManager.Instance.uirootWidth / 2);
		}
		else if (RotationManager.Instance.uirootWidth / 2 < fixValueX2)
		{
			// Example: root x 600 with the same background gives a right edge of 705, so the panel
			// moves 65 to the left.
			fixX = (fixValueX2) - (RotationManager.Instance.uirootWidth / 2);
			fixX *= -1;
		}

		obj.transform.localPosition = new Vector3(fixX, fixY, obj.transform.localPosition.z);
		obj.SetActive(true);
	}

	/// <summary>
	/// Builds the costume panel in registration order: name, fixed options, optional set title and
	/// set rows, and the equip-class label. It then sizes the background and stacks the rows in 34
	/// steps, with an extra 20 gap before each set row.
	/// </summary>
	void SetAsAvatarItem(AvatarData avatarData)
	{
		ClearEquipOptionDic();

		if (equipOptionObj == null)
		{
			equipOptionObj = new Dictionary<GameObject, bool>();
		}

		string[] itemDataStr = TableManager.instance.GetTable<String2Table>().GetItemStringData(avatarData.avatarTable.nameStringId);
		if (avatarItemName.trueTypeFont == null)
		{
			avatarItemName.InitializeFont();
		}

		avatarItemName.SetTextTag(string.Format("{0}(name)", avatarData.avatarTable.nameStringId), itemDataStr[0]);
		avatarItemName.gameObject.SetActive(true);
		equipOptionObj.Add(avatarItemName.gameObject, false);
		
		int tooltipContentWidth = 250;

		tooltipContentWidth = tooltipContentWidth <= avatarItemName.width ? avatarItemName.width : tooltipContentWidth;

		int equipOptionTitleLength = 0;
		
		//아바타 고정옵션 세 가지
		if(avatarData.guid.IsValid() == true)
		{
			// An owned costume lists its own options; otherwise each of the three fixed option ids
			// in the table adds a range row, with ids of 0 or non-stat ids adding nothing.
			equipOptionTitleLength = SetAvatarOption(avatarData._equipOptions, avatarData.avatarTable.equipClass);
		}
		else
		{
			int avatarFixOptionWidth1 = SetAvatarTableOption(avatarData.avatarTable.fixedOptionID1);
			int avatarFixOptionWidth2 = SetAvatarTableOption(avatarData.avatarTable.fixedOptionID2);
			int avatarFixOptionWidth3 = SetAvatarTableOption(avatarData.avatarTable.fixedOptionID3);

			equipOptionTitleLength = equipOptionTitleLength <= avatarFixOptionWidth1 ? avatarFixOptionWidth1 : equipOptionTitleLength;
			equipOptionTitleLength = equipOptionTitleLength <= avatarFixOptionWidth2 ? avatarFixOptionWidth2 : equipOptionTitleLength;
			equipOptionTitleLength = equipOptionTitleLength <= avatarFixOptionWidth3 ? avatarFixOptionWidth3 : equipOptionTitleLength;
		}
		
		int setOptionCountWidth = 0;
		int setOptionCount = 0;

		WindowGachaShop gachaShopWindow = WindowManager.instance.PeekWindow<WindowGachaShop>();
		WindowDarkLairMission darkLairMission = WindowManager.instance.PeekWindow<WindowDarkLairMission>();
		WindowCashShop cashShop = WindowManager.instance.PeekWindow<WindowCashShop>();

		// The same set data is looked up again inside SetAvatarSetOption; here it only decides
		// whether the set title and rows are added.
		SetOptionData setOptionData = TableManager.instance.GetTable<SetOptionTable>().GetSetOptionData(avatarData.avatarTable.setOptionType);
		// Set options are listed only for a costume of a set in SetOptionTable, and when none of the
		// three shop and mission windows is open: each is missing or inactive.
		if(setOptionData != null && (gachaShopWindow == null || gachaShopWindow.IsWindowActive() == false) && (darkLairMission == null || darkLairMission.IsWindowActive() == false) && (cashShop == null || cashShop.IsWindowActive() == false))
		{
			//세트 옵션
			UILabel setOptionTitle = avatarSetOptionTitleObj.GetComponent<UILabel>();
			if (setOptionTitle.trueTypeFont == null)
			{
				setOptionTitle.InitializeFont();
			}
			equipOptionObj.Add(avatarSetOptionTitleObj, false);
			setOptionTitle.SetTextByLocalizedString(setOptionData.setOptionNameStringId);

			setOptionCount = 0;
			// setOptionCount returns how many set rows were actually created, for the extra height
			// below.
			setOptionCountWidth = SetAvatarSetOption(avatarData, out setOptionCount);
		}
		
		if ( avatarEquipCharacterName.trueTypeFont == null ){
			avatarEquipCharacterName.InitializeFont();
		}
		equipOptionObj.Add(avatarEquipCharacterName.gameObject, false);
		avatarEquipCharacterName.SetTextByLocalizedString( string.Format( "GameUI_Common_EquipClass_{0}", avatarData.avatarTable.equipClass.ToString() ) );
		tooltipContentWidth = tooltipContentWidth <= avatarEquipCharacterName.width ? avatarEquipCharacterName.width : tooltipContentWidth;

		tooltipContentWidth = tooltipContentWidth <= equipOptionTitleLength ? equipOptionTitleLength : tooltipContentWidth;
		tooltipContentWidth = tooltipContentWidth <= setOptionCountWidth ? setOptionCountWidth : tooltipContentWidth;

		// Each registered row counts 34, each set row another 23, plus 20. Example: name, three
		// options, set title, two set rows and the class label are 8 rows: 8 * 34 + 2 * 23 + 20 =
		// 338.
		avatarBackground.height = (equipOptionObj.Count * 34) + (setOptionCount * 23) + 20;
		avatarBackground.width = tooltipContentWidth + 60;

		float optionUIpos = 34;
		float accumY = 0f;

		//설명 체크, Dictionary List를 순차적으로 체크
		foreach (var tempObj in equipOptionObj)
		{
			// 상단 아이템 명칭 (변하지 않음)
			if (tempObj.Key.name == "ItemName")
			{
				// 옵션 길이로 명칭 위치 치환
				tempObj.Key.transform.localPosition = new Vector3(tempObj.Key.transform.localPosition.x, avatarBackground.height - 80f,
						tempObj.Key.transform.localPosition.z);

				// Uses the equipment panel's status box x and z, with y 110 below the top of the
				// costume background (228 in the 338 example).
				avatarStatusBoxObj.transform.localPosition = new Vector3(statusBox.transform.localPosition.x, avatarBackground.height - 110,
						statusBox.transform.localPosition.z);
			}
			else
			{
				// 세트 옵션 또는 세트옵션 개수 체크
				if (tempObj.Key.name == "Stat_SetOption")
				{
					// Each set row, found by its restored template name, gets an extra 20 gap
					// above it.
					accumY -= 20f;
				}

				tempObj.Key.transform.localPosition = new Vector3(tempObj.Key.transform.localPosition.x, accumY, tempObj.Key.transform.localPosition.z);
				tempObj.Key.SetActive(true);
				accumY -= optionUIpos;
			}
		}
		
		SetTooltipBoxShow(avatarItemObj);
	}

	/// <summary>
	/// Adds one cloned row per non-zero option id of an owned costume. The text is set on the clone
	/// itself rather than on the template, and the widest label is returned.
	/// </summary>
	int SetAvatarOption(List<JsonEquipOptions> equipOptions, CharacterClassType classType)
	{
		int tooltipContentWidth = 0;

		string optionValue = string.Empty;

		for (int j = 0; j < equipOptions.Count; j++)
		{
			if (equipOptions[j].OptionId == 0)
				continue;
			// The clone is made before its label is filled, so the template keeps whatever text it
			// had.
			GameObject obj = NGUITools.AddChild(avatarOptionObj.transform.parent.gameObject, avatarOptionObj);
			UILabel optionLabel = obj.transform.Find("OptionName").GetComponent<UILabel>();
			if (optionLabel.trueTypeFont == null)
			{
				optionLabel.InitializeFont();
			}

			optionValue = StaticFunction.GetOptionString(cachedString,equipOptions[j].OptionId,equipOptions[j].OptionValue,classType,false);
			optionLabel.SetTextTag("multiple combined: setOption", optionValue);
			equipOptionObj.Add(obj, true);

			if (tooltipContentWidth < optionLabel.width)
			{
				tooltipContentWidth = optionLabel.width;
			}
		}
		return tooltipContentWidth;
		
	}
	/// <summary>
	/// Adds one row showing the table range of a single fixed stat option and returns its label
	/// width. It returns 0 and adds nothing for id 0, a non-stat option or a missing option row.
	/// </summary>
	int SetAvatarTableOption(int optionID)
	{
		if (optionID == 0 || !ItemOptionTable.IsStatOption(optionID))
		{
			return 0;
		}

		ItemOptionTable itemOption = TableManager.instance.GetTable<ItemTableList>().GetItemOption(optionID);
		if (itemOption == null)
		{
			return 0;
		}
		string valueString = string.Empty;
		if (itemOption.optionAsIntStatType != IntStatType.None)
		{
			valueString = string.Format("{0}～{1}", itemOption.minValue, itemOption.maxValue);
		}
		else if (itemOption.optionAsFloatStatType != FloatStatType.None)
		{
			valueString = string.Format("{0:0.0}～{1:0.0}", float.Parse(itemOption.minValue, System.Globalization.CultureInfo.InvariantCulture) * 100, float.Parse(itemOption.maxValue, System.Globalization.CultureInfo.InvariantCulture) * 100);
		}

		string str = TableManager.instance.GetStringData(itemOption.optionNameId);
		string optionString = string.Format(str, valueString);
		
		// Filled on the template and then cloned, so the clone carries this text; the returned
		// width is the template label's.
		UILabel optionLabel = avatarOptionObj.transform.Find("OptionName").GetComponent<UILabel>();
		if (optionLabel.trueTypeFont == null)
		{
			optionLabel.InitializeFont();
		}

		optionLabel.SetTextTag("multiple combined: setOption", optionString);
		GameObject obj = NGUITools.AddChild(avatarOptionObj.transform.parent.gameObject, avatarOptionObj);
		equipOptionObj.Add(obj, true);

		return optionLabel.width;
	}
	/// <summary>
	/// Adds one row per set option id with an existing option row, labeled by its position and
	/// valued with the option's table minimum. optionCount reports the rows added, and the widest
	/// value label is returned.
	/// </summary>
	int SetAvatarSetOption(AvatarData avatarData, out int optionCount)
	{
		optionCount = 0;
		int tooltipContentWidth = 0;

		SetOptionData setOptionData = TableManager.instance.GetTable<SetOptionTable>().GetSetOptionData(avatarData.avatarTable.setOptionType);
		if (setOptionData == null)
		{
			return tooltipContentWidth;
		}

		string optionString = string.Empty;

		UILabel optionName = null;
		UILabel optionValue = null; 

		for (int j = 0; j < setOptionData.setOptionIdList.Count; j++)
		{
			if (setOptionData.setOptionIdList[j] == 0)
				continue;

			ItemOptionTable itemOption = TableManager.instance.GetTable<ItemTableList>().GetItemOption(setOptionData.setOptionIdList[j]);
			if (itemOption == null)
			{
				continue;
			}

			optionName = avatarSetOptionObj.transform.Find("OptionName").GetComponent<UILabel>();
			optionValue = avatarSetOptionObj.transform.Find("OptionValue").GetComponent<UILabel>();
			
			if (optionName.trueTypeFont == null)
			{
				optionName.InitializeFont();
			}

			if (optionValue.trueTypeFont == null)
			{
				optionValue.InitializeFont();
			}

			optionString = StaticFunction.GetOptionString(cachedString, setOptionData.setOptionIdList[j], float.Parse(itemOption.minValue, System.Globalization.CultureInfo.InvariantCulture), avatarData.avatarTable.equipClass, false);
			// The label key uses the list index plus 2, so index 0 gives "GameUI_Common_Set2"; a
			// skipped entry still advances the index.
			optionName.SetTextByLocalizedString(string.Format("GameUI_Common_Set{0}", (j+2)));
			optionValue.SetTextTag("multiple combined: setOption", optionString);
			GameObject obj = NGUITools.AddChild(avatarSetOptionObj.transform.parent.gameObject, avatarSetOptionObj);
			// The clone gets the template's name so the costume layout loop can recognise it as a
			// set row by name.
			obj.name = avatarSetOptionObj.name;
			equipOptionObj.Add(obj, true);

			if (tooltipContentWidth < optionValue.width)
			{
				tooltipContentWidth = optionValue.width;
			}

			optionCount++;
		}

		return tooltipContentWidth;
	}

	/// <summary>
	/// Hides the tooltip once the owning window's GameObject is itself deactivated; with no owning
	/// window nothing is checked.
	/// </summary>
	void Update()
	{
		if (_baseWindow != null)
		{
			if (!_baseWindow.gameObject.activeSelf)
			{ 
				Hide();
				return;
			}
		}
		
	}
}
