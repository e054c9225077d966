/*
 * Drives a crafting popup: when a recipe row is picked, OnItemUpdate resets the panel through
 * Init, shows the result item's icon, name and a stat list built under a scroll grid, and fills up
 * to eight material icons with owned counts. Equipment used as material must be picked per
 * material slot through SelectEquipItem, which records its guid under the slot index in
 * dictSelectEquip. OnMake checks materials, inventory space and gold, stores the chosen guids, and
 * asks for confirmation; only OnConfirmMake sends the request. OnRecvEquipMake merges the server's
 * result into player data, shows the reward and rebuilds the panel. The stat rows share one layout
 * cursor that InitStatInfo resets and GetStatInfoPos advances, so rows must be added in display
 * order after a reset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class PopItemMake : MonoBehaviour
{
    // 제작시 우측화면 구성
    public UIEquipIcon resultEquipItem;
    public UIAvatarIcon resultAvatarItem;
    public MaterialIcon[] materialIcon;
    public UILabel goldCost;
    /// <summary>
    /// Cached item table, fetched once on the first Init and kept afterwards.
    /// </summary>
    ItemTableList _itemTableList;
    /// <summary>
    /// Recipe currently shown; null after Init until OnItemUpdate sets it, and read by OnMake,
    /// CheckMakeItem, OnStatInfo, SetItemDescInfo and the server callback.
    /// </summary>
    EquipMakeInfoTable _equipMakeData;

    public UILabel equipItemNameLabel;
    public UILabel avatarItemNameLabel;

    public GameObject statInfoObj;
    public GameObject view2ItemGroup;
    public GameObject view2NoneGroup;
    public UIScrollView scrollView;

    /// <summary>
    /// Shared scratch buffer for the option label paths and for StaticFunction.GetOptionString;
    /// each user clears or rebuilds it, so its contents are not meant to survive between calls.
    /// </summary>
    StringBuilder cachedString = new StringBuilder();

    /// <summary>
    /// Display name of the result item, set by OnStatInfo and inserted into the confirmation
    /// question in OnMake.
    /// </summary>
    string		_itemName = string.Empty;
    UILabel[] _setOptionLabel = null;
    public UILabel[] setOptionLabel
    {
        get
        {
            // Built lazily on first access by finding four child labels, Option1 to Option4, under
            // the avatar option path; later reads return the same array.
            if (_setOptionLabel == null)
            {
                _setOptionLabel = new UILabel[4];
                for (int i=0; i<4; i++)
                {
                    // Clearing before each AppendFormat keeps the path from accumulating the
                    // previous index.
                    cachedString.Remove(0, cachedString.Length);
                    cachedString.AppendFormat("Window/RightBox/StatObj/Avatar/OptionInfo/Option{0}", i + 1);
                    _setOptionLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
                }
            }
            return _setOptionLabel;
        }
    }

    public UIButton makeBtn;
    public UILabel makeLabel;

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Parent object of every stat row; found in Awake and emptied by InitStatInfo.
    /// </summary>
    GameObject _statScrollGridObj;
    /// <summary>
    /// Width of the DragBox sprite, passed to each row so it can lay itself out; refreshed by
    /// UpdateStatPos.
    /// </summary>
    int _statInfoGridBoxWidth;
    // 재료에 따라 제작 팝업 내용 초기화.
    public void Init()
    {
        // Clearing the selection here means every call to OnItemUpdate, including the one after a
        // successful make, forgets previously chosen material equipment.
        dictSelectEquip.Clear();

        if (_itemTableList == null)
        {
            _itemTableList = TableManager.instance.GetTable<ItemTableList>();
        }

        // Exactly eight icons are hidden, so materialIcon needs at least eight entries or this
        // loop throws.
        for (int i = 0; i < 8; i++)
        {
            materialIcon[i].gameObject.SetActive(false);
        }

        _itemName = string.Empty;
        goldCost.text = "0";
        _equipMakeData = null;

        // With no recipe loaded the make button stays disabled and grey; OnItemUpdate re-enables
        // it.
        makeBtn.isEnabled = false;
        makeLabel.color = Color.gray;
        view2ItemGroup.SetActive(false);
        view2NoneGroup.SetActive(true);

        resultEquipItem.gameObject.SetActive(false);
        resultAvatarItem.gameObject.SetActive(false);
        // Returning the list to its start keeps a long previous stat list from leaving the view
        // scrolled past the new content.
        scrollView.ResetPosition();
    }

    void OnEnable()
    {
        if( scrollView != null)
            scrollView.ResetPosition();
    }

    // 우측화면정보


    Dictionary<int, EquipmentKeyType> _dictSelectEquip = new Dictionary<int, EquipmentKeyType>();
    /// <summary>
    /// Maps a material slot index to the guid of the equipment the player chose for it;
    /// CheckMakeItem and OnMake look slots up by the same index as materialItemInfo.
    /// </summary>
    public Dictionary<int, EquipmentKeyType> dictSelectEquip { get { return _dictSelectEquip; } }

    private void Awake()
    {
        // The lookup runs only while the field is unset, so a grid assigned before Awake is kept.
        if (_statScrollGridObj == null)
            _statScrollGridObj = transform.Find("Scroll View/StatusBox/Item/StatusInfoBox").gameObject;

        _statInfoGridBoxWidth = transform.Find("DragBox").GetComponent<UISprite>().width;
    }

    /// <summary>
    /// Shows or hides the stat block; OnStatInfo passes true once a recipe is loaded.
    /// </summary>
    void InfoBoxType(bool type)
    {// 확인전은 false, 이후는 true
        statInfoObj.SetActive(type);
    }

    // 아이템이 바뀌면 우측변 정보를 표시한다.
    public void OnItemUpdate(EquipMakeInfoTable equipMakeData)
    {
        // Init runs first because it nulls _equipMakeData and clears the selection; the recipe is
        // assigned only afterwards.
        Init();

        _equipMakeData = equipMakeData;

        makeLabel.color = Color.white;
        // Enabled here without checking materials; SelectEquipItem later replaces this with the
        // result of CheckMakeItem.
        makeBtn.isEnabled = true;
        resultEquipItem.gameObject.SetActive(equipMakeData.resultItemType == ItemType.Equip);
        resultAvatarItem.gameObject.SetActive(equipMakeData.resultItemType == ItemType.Avatar);

        view2ItemGroup.gameObject.SetActive(true);
        view2NoneGroup.SetActive(false);

        // 아이템정보 툴팁 설정
        if (equipMakeData.resultItemType == ItemType.Equip)
        {
            EquipData equipData = new EquipData(equipMakeData.resultItemId);
            resultEquipItem.UpdateEquipData(equipData, IconDisplayType.RARITY);

            // A drag component is attached once if missing so that dragging on the result icon
            // scrolls the list instead of being swallowed by the icon.
            UIDragScrollView uiDragScrollView = resultEquipItem.GetComponent<UIDragScrollView>();
            if (uiDragScrollView == null)
            {
                uiDragScrollView = resultEquipItem.gameObject.AddComponent<UIDragScrollView>();
            }

            String2Table stringTable = TableManager.instance.GetTable<String2Table>();
            string[] nameString = stringTable.GetItemStringData(equipData.GetNameStringID());
            // Element 0 of the item string array is the name; SetItemDescInfo uses element 1 of
            // the same array as the description.
            equipItemNameLabel.SetTextTag(equipData.GetNameStringID() + "(name)", nameString[0]);

            // The stats are built from the data read back from the icon rather than the local
            // equipData object.
            EquipData showData = resultEquipItem.GetEquipData();
            SetStatInfo(showData);
        }
        else if (equipMakeData.resultItemType == ItemType.Avatar)
        {
            AvatarData avatarData = new AvatarData(equipMakeData.resultItemId);
            resultAvatarItem.UpdateAvatarData(avatarData);

            SetStatInfo(avatarData);

            UIDragScrollView uiDragScrollView = resultAvatarItem.GetComponent<UIDragScrollView>();
            if (uiDragScrollView == null)
            {
                uiDragScrollView = resultAvatarItem.gameObject.AddComponent<UIDragScrollView>();
            }
        }

        // Must run after the result icon has been updated, because it reads the item name back
        // from that icon.
        OnStatInfo();

        // 재료아이템정보 업데이트
        goldCost.SetText("{0:N0}", equipMakeData.goldCost);

        // Repeats the reset done in Init, so every slot beyond the recipe's material count stays
        // hidden.
        for (int i = 0; i < 8; i++)
        {
            materialIcon[i].gameObject.SetActive(false);
        }

        MaterialItemInfo materialItemInfo = null;
        ItemData itemData = null;
        // Material i always uses icon i; the icon array has to be at least as long as the recipe's
        // material list.
        for (int i = 0; i < equipMakeData.materialItemInfo.Count; i++)
        {
            materialIcon[i].gameObject.SetActive(true);

            materialItemInfo = equipMakeData.materialItemInfo[i];

            if (materialItemInfo.itemType == ItemType.Etc)
            {
                itemData = GameManager.instance.playerData.GetEtcItemData(equipMakeData.materialItemInfo[i].itemId);

                // When the player owns none, a placeholder with count 0 is shown so the icon still
                // displays the item and its required amount.
                if (itemData == null || itemData.itemCount == 0)
                {
                    itemData = new ItemData(equipMakeData.materialItemInfo[i].itemId, 0);
                }

                materialIcon[i].OnItemUpdate(itemData, equipMakeData.materialItemInfo[i].itemAmount, i);
            }
            else if (materialItemInfo.itemType == ItemType.Equip)
            {
                // Equipment materials are shown from a fresh EquipData built from the table id,
                // not from any owned piece; the player picks the real piece later through
                // SelectEquipItem.
                materialIcon[i].OnItemUpdate(new EquipData(materialItemInfo.itemId), 0, materialItemInfo.itemAmount, i);
            }
        }
    }

    /// <summary>
    /// Shows a fixed option on a stat label: id 0 hides the label; for an integer stat the table's
    /// minimum value is parsed and the label is shown only when that value is non-zero, otherwise
    /// it is left untouched.
    /// </summary>
    void AvatarFixOpiton(EquipStatLabel label, int fixedOptionID)
    {
        if (fixedOptionID == 0)
        {
            label.gameObject.SetActive(false);
            return;
        }

        ItemOptionTable _optionTable = TableManager.instance.GetTable<ItemTableList>().GetItemOption(fixedOptionID);

        IntStatType optionType = _optionTable.optionAsIntStatType;
        FloatStatType optionFloatType = FloatStatType.None;

        if (optionType != IntStatType.None)
        {
            // int.Parse throws if the table value is not a plain integer string.
            int iValue = int.Parse(_optionTable.minValue);
            if (iValue != 0)
            {
                label.SetData(StaticFunction.GetStatStringID(optionType), iValue, 0);
                label.gameObject.SetActive(true);
            }
        }
        else if (optionFloatType != FloatStatType.None)
        {
            float fValue = float.Parse(_optionTable.minValue, System.Globalization.CultureInfo.InvariantCulture);
            fValue *= 100f;
            if (fValue != 0f)
            {
                label.SetData(StaticFunction.GetStatStringID(optionType), fValue, 0f);
                label.gameObject.SetActive(true);
            }
        }
    }

    // 재료템 선택시 
    public void SelectEquipItem(int index, EquipData data)
    {
        // Choosing again for the same slot overwrites the earlier guid rather than adding a second
        // entry.
        if (dictSelectEquip.ContainsKey(index))
        {
            dictSelectEquip[index] = data.guid;
        }
        else
        {
            dictSelectEquip.Add(index, data.guid);
        }
        materialIcon[index].SelectEquipItem(data);
        // The button follows the full material check without toasts, so it turns on only when
        // every slot is satisfied.
        makeBtn.isEnabled = CheckMakeItem();
    }

    public void OnStatInfo()
    {
        InfoBoxType(true);
        // 팝업창 
        
        if (_equipMakeData.resultItemType == ItemType.Equip)
        {
            // Stores the name used by the confirmation question; it throws if called while
            // _equipMakeData is null.
            _itemName = resultEquipItem.GetEquipData().GetNameString();
        }
        else if (_equipMakeData.resultItemType == ItemType.Avatar)
        {
            _itemName = resultAvatarItem.GetAvatarData().GetNameString();
        }
    }

    public void SetMeterialInfo(ItemType itemType, int itemId)
    {
    }

    /// <summary>
    /// Walks the materials in order and returns false at the first unmet one: an Etc material must
    /// be present in the inventory in the required amount, and an Equip material needs a chosen
    /// piece in dictSelectEquip whose equipmentId matches the recipe's item id. With message true a
    /// not-enough-material toast is shown before returning. A recipe with no materials returns
    /// true; material types other than Etc and Equip are not checked.
    /// </summary>
    bool CheckMakeItem(bool message = false)
    {
        List<EquipmentKeyType> list = new List<EquipmentKeyType>();
        
        for (int i=0; i< _equipMakeData.materialItemInfo.Count; i++)
        {
            MaterialItemInfo materialItemInfo = _equipMakeData.materialItemInfo[i];
            if (materialItemInfo.itemType == ItemType.Etc)
            {
                if (StaticFunction.CheckInventoryItem(materialItemInfo.itemType, materialItemInfo.itemId, materialItemInfo.itemAmount) == false)
                {
                    if (message == true)
                    {
                        Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughMaterial"));
                    }
                    return false;
                }
            }
            else if (materialItemInfo.itemType == ItemType.Equip)
            {
                if (dictSelectEquip.ContainsKey(i))
                {
                    // The guid is looked up in the current player data, so a piece the player no
                    // longer owns is handled by whatever GetEquipData returns for it.
                    EquipData equipData = GameManager.instance.playerData.GetEquipData(dictSelectEquip[i]);
                    if (equipData.equipmentId != materialItemInfo.itemId)
                    {
                        if (message == true)
                        {
                            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughMaterial"));
                        }

                        return false;
                    }

                    list.Add(equipData.guid);
                }
                else
                {
                    if (message == true)
                    {
                        Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughMaterial"));
                    }

                    return false;
                }
            }
        }

        return true;
    }

    public void OnMake()
    {
        // Guards clicks made before any recipe is loaded, since everything below reads
        // _equipMakeData.
        if( _equipMakeData == null)
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughMaterial"));
            return;
        }

        // Toasts on failure and stops before the inventory and gold checks.
        if (CheckMakeItem(true) == false)
            return;

        // 인벤토리 체크
        if (StaticFunction.CheckInventoryRemain(_equipMakeData.resultItemType, 0, true) == false)
            return;

        // 돈체크
        if (StaticFunction.CheckGold(_equipMakeData.goldCost) == false)
            return;

        // 서버로 아이템 제작 요청
        List<EquipmentKeyType> list = new List<EquipmentKeyType>();

        // Repeats the material walk to collect the chosen guids in recipe order; this list is what
        // the server request receives.
        for (int i = 0; i < _equipMakeData.materialItemInfo.Count; i++)
        {
            MaterialItemInfo materialItemInfo = _equipMakeData.materialItemInfo[i];
            if (materialItemInfo.itemType == ItemType.Etc)
            {
                if (StaticFunction.CheckInventoryItem(materialItemInfo.itemType, materialItemInfo.itemId, materialItemInfo.itemAmount) == false)
                {
                    Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughMaterial"));
                    return;
                }
            }
            else if (materialItemInfo.itemType == ItemType.Equip)
            {
                if (dictSelectEquip.ContainsKey(i))
                {
                    EquipData equipData = GameManager.instance.playerData.GetEquipData(dictSelectEquip[i]);
                    if (equipData.equipmentId != materialItemInfo.itemId)
                    {
                        Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughMaterial"));
                        return;
                    }

                    list.Add(equipData.guid);
                }
                else
                {
                    Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughMaterial"));
                    return;
                }
            }
        }

        // Held until the confirmation popup answers; both answers reset it to null.
        _SelectEquipGuid = list;

        // The localized question is a format string whose {0} receives the result item name set by
        // OnStatInfo.
        string resultString = string.Format(TableManager.instance.GetStringData("GameUI_Popup_Ask_Make_Equipment"), _itemName);

        // 물어보고 OnConfirmMake 호출필요
        PopupManager.instance.ShowTwobuttonPopup(resultString,
            TableManager.instance.GetStringData("GameUI_Common_Yes"), OnConfirmMake,
            TableManager.instance.GetStringData("GameUI_Common_No"), OnDenyMake);
    }

    List<EquipmentKeyType> _SelectEquipGuid = null;

    /// <summary>
    /// Sends the make request with the recipe's category, group and make id plus the stored guids;
    /// OnRecvEquipMake handles the reply.
    /// </summary>
    void OnConfirmMake()
    {
        MetaNetworkManager.SendEquipMake(OnRecvEquipMake, _equipMakeData.category, _equipMakeData.groupId, _equipMakeData.makeId, _SelectEquipGuid);

        _SelectEquipGuid = null;
    }

    void OnDenyMake()
    {
        _SelectEquipGuid = null;
    }

    /// <summary>
    /// Server reply handler: it casts the request to PktEquipMake and reads all results from its
    /// response.
    /// </summary>
    void OnRecvEquipMake(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktEquipMake pktEquip = (PktEquipMake)req;

        // Stays 0 if no entry of the result type has a positive count; when several do, the last
        // one in the list wins.
        int resultItemId = 0;
        // 제작 후 아이템을 보관함에 추가한다.
        for (int i = 0; i < pktEquip.response.EquipmentData.Count; i++)
        {
            // Every returned equipment entry is added and flagged as new, even when it is not the
            // crafted result.
            GameManager.instance.playerData.AddEquipData(pktEquip.response.EquipmentData[i]);
			NavigatorManager.Instance.AddNewEquipItem( pktEquip.response.EquipmentData[i].guid );

            if (_equipMakeData.resultItemType == ItemType.Equip && pktEquip.response.EquipmentData[i].count > 0) {
                resultItemId = pktEquip.response.EquipmentData[i].equipmentId;
            }
        }

        for (int i = 0; i < pktEquip.response.AvatarData.Count; i++)
        {
            GameManager.instance.playerData.AddAvatarData(pktEquip.response.AvatarData[i]);
			NavigatorManager.Instance.AddNewAvatarItem( pktEquip.response.AvatarData[i].guid );

            if (_equipMakeData.resultItemType == ItemType.Avatar && pktEquip.response.AvatarData[i].count > 0) {
                resultItemId = pktEquip.response.AvatarData[i].avatartId;
            }
        }

        // Returned stackable items, presumably the consumed materials with their new counts, are
        // written back so owned counts shown afterwards match the server.
        for (int i = 0; i < pktEquip.response.UpdateItemList.Count; i++)
        {
            GameManager.instance.playerData.AddEtcItemData(pktEquip.response.UpdateItemList[i]);
        }

        // Gold is set from the server's total in the reply rather than by subtracting the recipe
        // cost locally.
        GameManager.instance.playerData.UpdateGold(pktEquip.response.Gold);

        GameManager.instance.playerData.needToUpdate = true;

        // 겉에 있는 제작화면 목록 갱신
        WindowEquipMakeList windowEquipMakeList = WindowManager.instance.PeekWindow<WindowEquipMakeList>();
        // PeekWindow is assumed to return the open list window; the call throws if it returns
        // null.
        windowEquipMakeList.RefreshListView();

        // 얻은 보상을 알려줌.
        WindowRewardOne windowReward = WindowManager.instance.GetWindow<WindowRewardOne>();
        // Shows the crafted item using the id found above; with resultItemId 0 the reward window
        // gets no concrete item.
        windowReward.InitMakeReward(_equipMakeData.resultItemType, resultItemId);
        windowReward.SetWindowActive(true);

        // 재료템 수량 및 제작내용 정보 갱신.
        OnItemUpdate(_equipMakeData);

        // 일일미션에 OneDay 미션 갱신하기 위해 추가
        GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType(DailyMissionType.Equipment_Make, 1, false);

        // 일일미션 보상 가능한게 있다면, 마을 화면 아이콘에 알림
        if (VillageHud.instance != null)
            VillageHud.instance.RefreshNewItemCountOnButton_DailyMission();
    }

    /// <summary>
    /// Resets the layout cursor and destroys every existing row, iterating from the last child down
    /// so removal does not disturb the indexes still to be visited.
    /// </summary>
    private void InitStatInfo()
    {
        _preStatInfoHeight = 0;
        _statInfoPos = Vector3.zero;

        for (int i = _statScrollGridObj.transform.childCount - 1; i >= 0; i--)
        {
            Transform trans = _statScrollGridObj.transform.GetChild(i);
            NGUITools.Destroy(trans.gameObject);
        }
    }

    /// <summary>
    /// Height of the previously placed row; 0 means the next row is the first and sits at the
    /// cursor without moving it.
    /// </summary>
    private float _preStatInfoHeight = 0;
    /// <summary>
    /// Vertical gap in pixels added between consecutive rows.
    /// </summary>
    int _addGapStatInfoPosY = 15;
    Vector3 _statInfoPos = Vector3.zero;
    /// <summary>
    /// Moves the cursor down by half the previous row's height, half the new row's height and the
    /// gap. Example: heights 40, 30, 20 give y = 0, then 0 - (20 + 15 + 15) = -50, then -50 - (15 +
    /// 10 + 15) = -90. A row of height 0 resets the marker, so the row after it gets the same
    /// position.
    /// </summary>
    private Vector3 GetStatInfoPos(int height)
    {
        if (_preStatInfoHeight != 0)
        {
            _preStatInfoHeight = _preStatInfoHeight * 0.5f;
            float nowValue = height * 0.5f;
            _statInfoPos.y = _statInfoPos.y - (_preStatInfoHeight + nowValue + _addGapStatInfoPosY);
        }
        _preStatInfoHeight = height;

        return _statInfoPos;
    }

    /// <summary>
    /// Order here is display order from top to bottom, because each step appends rows below the
    /// previous ones through the shared cursor.
    /// </summary>
    private void SetStatInfo(EquipData equipData)
    {
        InitStatInfo();
        SetBaseStat(equipData);
        SetRandomOptionStat(equipData);
        SetLegendOptionStat(equipData);
        SetItemDescInfo(equipData, null);
        SetEquipClassInfo(equipData);
    }

    /// <summary>
    /// Avatars get only their option list and description; there is no base stat block and no equip
    /// class row.
    /// </summary>
    private void SetStatInfo(AvatarData avatarData)
    {
        InitStatInfo();
        SetAvatarOptionStat(avatarData);
        SetItemDescInfo(null, avatarData);
    }

    /// <summary>
    /// Adds a row for each of the base table's stat types that has a non-zero value on the item,
    /// stopping after five rows; zero values are skipped and do not count toward the five. The
    /// first row added uses the main prefab and is flagged as main, the rest use the base prefab.
    /// </summary>
    private void SetBaseStat(EquipData equipData)
    {
        int addCount = 0;
        for (int i = 0; i < equipData.equipBaseTable.statType.addTypeList.Count; i++)
        {
            IntStatType intStatType = IntStatType.None;
            FloatStatType floatStatType = FloatStatType.None;
            // Each stat type maps to either an integer or a float stat; a type that converts to
            // neither adds no row.
            StatTypeHelper.ConvertStatType(equipData.equipBaseTable.statType.addTypeList[i], out intStatType, out floatStatType);

            if (intStatType != IntStatType.None)
            {
                int itemValue = equipData.GetIntStat(intStatType, true);
                //0보가 할경우에는 표시가 안되므로 여기서 강제로 처리
                if (itemValue != 0)
                {
                    if (addCount == 5)
                        break;

                    GameObject go = null;
                    if (addCount == 0)
                        go = NGUITools.AddChild(_statScrollGridObj, UIHelper.instance.statMainPrefab);
                    else
                        go = NGUITools.AddChild(_statScrollGridObj, UIHelper.instance.statBasePrefab);

                    ItemStatInfoListItem itemStatInfo = go.GetComponent<ItemStatInfoListItem>();
                    itemStatInfo.SetBaseStatInfo(intStatType, itemValue, (addCount == 0), false);
                    go.transform.localPosition = GetStatInfoPos(itemStatInfo.GetItemHeight(false));
                    itemStatInfo.SetStatInfoPos(_statInfoGridBoxWidth);

                    addCount++;
                }
            }
            else if (floatStatType != FloatStatType.None)
            {
                float itemValue = equipData.GetFloatStat(floatStatType, true);
                if (itemValue != 0f)
                {
                    if (addCount == 5)
                        break;

                    GameObject go = null;
                    if (addCount == 0)
                        go = NGUITools.AddChild(_statScrollGridObj, UIHelper.instance.statMainPrefab);
                    else
                        go = NGUITools.AddChild(_statScrollGridObj, UIHelper.instance.statBasePrefab);

                    ItemStatInfoListItem itemStatInfo = go.GetComponent<ItemStatInfoListItem>();
                    itemStatInfo.SetBaseStatInfo(floatStatType, itemValue, (addCount == 0), false);
                    go.transform.localPosition = GetStatInfoPos(itemStatInfo.GetItemHeight(false));
                    itemStatInfo.SetStatInfoPos(_statInfoGridBoxWidth);

                    addCount++;
                }
            }
        }
    }

    /// <summary>
    /// Adds an option title and one row per avatar option; with no options nothing is added, and
    /// options with id 0 are skipped although the title is already placed.
    /// </summary>
    private void SetAvatarOptionStat(AvatarData avatarData)
    {
        List<JsonEquipOptions> options = null;
        options = avatarData.equipOptions;

        if (options.Count == 0)
            return;

        // 옵션 타이틀
        GameObject gos = NGUITools.AddChild(_statScrollGridObj, UIHelper.instance.statTitlePrefab);
        ItemStatTitleListItem itemStatOptionDesc = gos.GetComponent<ItemStatTitleListItem>();
        itemStatOptionDesc.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.OPTION);
        itemStatOptionDesc.SetOptionListInfoObj();
        gos.transform.localPosition = GetStatInfoPos(itemStatOptionDesc.GetItemHeight());
        itemStatOptionDesc.SetTitlePos(_statInfoGridBoxWidth);

        // 옵션 정보
        CharacterClassType equipClassType = avatarData.avatarTable.equipClass;
        string optionDesc = string.Empty;

        for (int i = 0; i < options.Count; i++)
        {
            if (options[i].OptionId == 0)
                continue;

            GameObject go = NGUITools.AddChild(_statScrollGridObj, UIHelper.instance.statOptionPrefab);
            ItemStatInfoListItem itemStatInfo = go.GetComponent<ItemStatInfoListItem>();

            // The option text is built from the option id and value for the avatar's equip class,
            // reusing the shared cachedString buffer.
            optionDesc = StaticFunction.GetOptionString(cachedString, options[i].OptionId, options[i].OptionValue, equipClassType, false);
            itemStatInfo.SetOptionStatInfo(optionDesc, false, false, false);
            go.transform.localPosition = GetStatInfoPos(itemStatInfo.GetItemHeight(false));
            itemStatInfo.SetStatInfoPos(_statInfoGridBoxWidth);
        }
    }

    /// <summary>
    /// Lists the possible random options of the result equipment as ranges under a title that shows
    /// the option count; nothing is added when the base table's optionCount is 0.
    /// </summary>
    private void SetRandomOptionStat(EquipData equipData)
    {
        if (equipData.equipBaseTable.optionCount == 0)
            return;

        GameObject gos = NGUITools.AddChild(_statScrollGridObj, UIHelper.instance.statTitlePrefab);
        ItemStatTitleListItem itemStatOptionDesc = gos.GetComponent<ItemStatTitleListItem>();
        itemStatOptionDesc.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.OPTION_LIST, equipData.equipBaseTable.optionCount.ToString());
        itemStatOptionDesc.SetRandomOptionObj();
        gos.transform.localPosition = GetStatInfoPos(itemStatOptionDesc.GetItemHeight());
        itemStatOptionDesc.SetTitlePos(_statInfoGridBoxWidth);

        // The option type table lists candidate option ids; if it is missing only the title row
        // remains.
        ItemOptionTypeTable itemOptionType = TableManager.instance.GetTable<ItemTableList>().GetItemOptionType(equipData.equipBaseTable.optionType);
        if (itemOptionType != null)
        {
            for (int j = 0; j < itemOptionType.optionIdList.Count; j++)
            {
                int itemOptionId = itemOptionType.optionIdList[j];
                if (itemOptionId == 0)
                    continue;

                string optionString = string.Empty;
                if (ItemOptionTable.IsStatOption(itemOptionId) == true)
                {
                    // 스탯
                    ItemOptionTable optionData = TableManager.instance.GetTable<ItemTableList>().GetItemOption(itemOptionId);
                    // A missing option entry returns from the whole method, so later candidates in
                    // the list get no rows either.
                    if (optionData == null) return;

                    string addSimbol = string.Empty;
                    if (optionData.optionAsIntStatType != IntStatType.None)
                    {
                        // Integer options show the raw table strings as a range, for example
                        // "3～7".
                        string minMax = string.Format("{0}～{1}", optionData.minValue, optionData.maxValue);
                        addSimbol = minMax;
                    }
                    else if (optionData.optionAsFloatStatType != FloatStatType.None)
                    {
                        // Float options are scaled by 100 with one decimal, for example minimum
                        // 0.05 and maximum 0.12 become "5.0～12.0".
                        string minMax = string.Format("{0:0.0}～{1:0.0}", float.Parse(optionData.minValue, System.Globalization.CultureInfo.InvariantCulture) * 100, float.Parse(optionData.maxValue, System.Globalization.CultureInfo.InvariantCulture) * 100);
                        addSimbol = minMax;
                    }

                    string optionFormat = TableManager.instance.GetStringData(optionData.optionNameId);
                    // The option name string is itself a format string whose {0} receives the
                    // range text.
                    optionString = string.Format(optionFormat, addSimbol);
                }
                else if (ItemOptionTable.IsSkillOption(itemOptionId) == true)
                {
                    // 스킬
                    SkillOptionData option = TableManager.instance.GetTable<SkillOptionTable>().GetSkillOptionData(itemOptionId);
                    if (option == null) return;

                    string skillName = string.Empty;

                    // First tries the skill under the equipment's own class; if none is found, the
                    // sibling classes are searched below.
                    BaseSkillTableData skillBaseData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(equipData.equipBaseTable.equipClass, option.baseSkillId);
                    if (skillBaseData != null)
                    {
                        skillName = TableManager.instance.GetStringData(skillBaseData.skillName);
                    }
                    else
                    {
                        //아크 인 경우 시리즈 명을 사용. 기존 스킬 이름과 다름
                        CharacterClassType mainClassType = StaticFunction.GetMainClassType(equipData.equipBaseTable.equipClass);
                        // Sibling classes are the three values starting at main class value times
                        // 100 plus 1; for a main class value of 2 that is 201, 202 and 203,
                        // skipping the equipment's own class, and the first one that has the skill
                        // supplies its name.
                        CharacterClassType skillSubClassStart = (CharacterClassType)((int)mainClassType * 100 + 1);

                        for (int dClassType = (int)skillSubClassStart; dClassType < (int)skillSubClassStart + 3; dClassType++)
                        {
                            if (dClassType == (int)equipData.equipBaseTable.equipClass)
                                continue;

                            skillBaseData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData((CharacterClassType)dClassType, option.baseSkillId);
                            if (skillBaseData != null)
                            {
                                //Arc인 경우
                                skillName = TableManager.instance.GetStringData(skillBaseData.skillName);
                                break;
                            }
                        }
                    }

                    string series = string.Format(" {0}", TableManager.instance.GetStringData("GameUI_Common_Series"));

                    // Replaces the Roman numeral Ⅰ in the skill name with a space and the
                    // localized series word.
                    skillName = skillName.Replace("Ⅰ", series);

                    string optionMinMax = string.Empty;
                    optionMinMax = string.Format("{0:0.0}～{1:0.0}", option.minValue * 100, option.maxValue * 100);

                    // The option text key is built from the option type, for example type 2 gives
                    // "Option_Skill2"; its {0} takes the scaled min and max range.
                    string optionFormat = string.Format("Option_Skill{0}", option.optionType);
                    string addSimbol = string.Format(TableManager.instance.GetStringData(optionFormat), optionMinMax);

                    // The [00CCFF] ... [-] tags are NGUI colour markup, so skill options render in
                    // that colour.
                    string optionText = string.Format("[00CCFF]{0} {1}[-]", skillName, addSimbol);

                    optionString = optionText;
                }

                // A row is added even when the option id is neither a stat nor a skill option, in
                // which case its text is empty.
                GameObject go = NGUITools.AddChild(_statScrollGridObj, UIHelper.instance.statOptionPrefab);
                ItemStatInfoListItem itemStatInfo = go.GetComponent<ItemStatInfoListItem>();
                itemStatInfo.SetOptionStatInfo(optionString, false, false, false);
                go.transform.localPosition = GetStatInfoPos(itemStatInfo.GetItemHeight(false));
                itemStatInfo.SetStatInfoPos(_statInfoGridBoxWidth);
            }
        }
    }

    /// <summary>
    /// Adds a title and one legendary option row when the base table has a legendary option id
    /// other than 0.
    /// </summary>
    private void SetLegendOptionStat(EquipData equipData)
    {
        if (equipData.equipBaseTable.legendaryOptionId == 0)
            return;

        GameObject go;

        // 전설 타이틀
        go = NGUITools.AddChild(_statScrollGridObj, UIHelper.instance.statTitlePrefab);
        ItemStatTitleListItem itemStatOptionTitle = go.GetComponent<ItemStatTitleListItem>();
        itemStatOptionTitle.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.LEGEND);
        go.transform.localPosition = GetStatInfoPos(itemStatOptionTitle.GetItemHeight());
        itemStatOptionTitle.SetTitlePos(_statInfoGridBoxWidth);

        // 전설옵션
        go = NGUITools.AddChild(_statScrollGridObj, UIHelper.instance.statLegendPrefab);
        // Only a stat option has a table minimum parsed here; any other option is formatted with a
        // value of 0.
        float minValue = 0f;

        if (ItemOptionTable.IsStatOption(equipData.equipBaseTable.legendaryOptionId) == true)
        {
            ItemOptionTable itemOptionTable = TableManager.instance.GetTable<ItemTableList>().GetItemOption(equipData.equipBaseTable.legendaryOptionId);

            if (itemOptionTable != null)
            {
                minValue = float.Parse(itemOptionTable.minValue, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        ItemStatInfoListItem itemStatInfo = go.GetComponent<ItemStatInfoListItem>();
        itemStatInfo.SetStatLegendInfo("multiple combined: legendaryOption", StaticFunction.GetOptionString(cachedString, equipData.equipBaseTable.legendaryOptionId, minValue, equipData.equipBaseTable.equipClass, false));
        go.transform.localPosition = GetStatInfoPos(itemStatInfo.GetItemHeight(false));
        itemStatInfo.SetStatInfoPos(_statInfoGridBoxWidth);
    }

    /// <summary>
    /// Adds a description title and a description row; which argument is used depends on the loaded
    /// recipe's result type, so the other may be null.
    /// </summary>
    private void SetItemDescInfo(EquipData equipData, AvatarData avatarData)
    {
        GameObject go;

        // 설명 타이틀
        go = NGUITools.AddChild(_statScrollGridObj, UIHelper.instance.statTitlePrefab);
        ItemStatTitleListItem itemStatOptionTitle = go.GetComponent<ItemStatTitleListItem>();
        itemStatOptionTitle.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.DESC);
        go.transform.localPosition = GetStatInfoPos(itemStatOptionTitle.GetItemHeight());
        itemStatOptionTitle.SetTitlePos(_statInfoGridBoxWidth);
        
        // 장비 설명
        go = NGUITools.AddChild(_statScrollGridObj, UIHelper.instance.statDescPrefab);
        ItemStatInfoListItem itemStatInfo = go.GetComponent<ItemStatInfoListItem>();
        if (_equipMakeData.resultItemType == ItemType.Avatar)
        {
            AvatarTable avatarTable = TableManager.instance.GetTable<ItemTableList>().GetAvatar(avatarData.avatartId);
            // Element 1 of the item string array is used as the description text, keyed by the
            // name string id with a "(desc)" suffix.
            itemStatInfo.SetDescInfo(avatarTable.nameStringId + "(desc)", TableManager.instance.GetTable<String2Table>().GetItemStringData(avatarTable.nameStringId)[1]);
        }
        else 
        {
            EquipBaseTable equipBaseTable = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(equipData.equipmentId);
            itemStatInfo.SetDescInfo(equipBaseTable.nameStringId + "(desc)", TableManager.instance.GetTable<String2Table>().GetItemStringData(equipBaseTable.nameStringId)[1]);
        }
        
        go.transform.localPosition = GetStatInfoPos(itemStatInfo.GetItemHeight(false));
        itemStatInfo.SetStatInfoPos(_statInfoGridBoxWidth);
    }

    /// <summary>
    /// Adds the row showing which classes can use the equipment, taken from the base table entry
    /// for its equipmentId.
    /// </summary>
    private void SetEquipClassInfo(EquipData equipData)
    {
        GameObject go;

        // 무기 착용 클래스
        go = NGUITools.AddChild(_statScrollGridObj, UIHelper.instance.statEquipClassPrefab);
        ItemStatInfoListItem itemStatInfo = go.GetComponent<ItemStatInfoListItem>();
        EquipBaseTable equipBaseTable = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(equipData.equipmentId);
        itemStatInfo.SetEquipClassTypeInfo(equipBaseTable);
        go.transform.localPosition = GetStatInfoPos(itemStatInfo.GetItemHeight(false));
        itemStatInfo.SetStatInfoPos(_statInfoGridBoxWidth);
    }

    /// <summary>
    /// Re-reads the DragBox width and re-applies it to every title and stat row, for example after
    /// the box has been resized; vertical positions are left as they are.
    /// </summary>
    public void UpdateStatPos()
    {
        _statInfoGridBoxWidth = transform.Find("DragBox").GetComponent<UISprite>().width;

        for (int i = 0; i < _statScrollGridObj.transform.childCount; i++)
        {
            // A child may carry a title component, a stat component, both or neither; each present
            // component gets the new width.
            ItemStatTitleListItem itemStatTitleInfo = _statScrollGridObj.transform.GetChild(i).GetComponent<ItemStatTitleListItem>();
            if (itemStatTitleInfo != null)
            {
                itemStatTitleInfo.SetTitlePos(_statInfoGridBoxWidth);
            }

            ItemStatInfoListItem itemStatInfo = _statScrollGridObj.transform.GetChild(i).GetComponent<ItemStatInfoListItem>();
            if (itemStatInfo != null)
            {
                itemStatInfo.SetStatInfoPos(_statInfoGridBoxWidth);
            }
        }
    }
}
