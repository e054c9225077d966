/*
 * Drives a popup that shows one miscellaneous inventory item and lets the player use it. ShowPopUp
 * fills in the icon and texts and shows the use buttons that fit the item's use type. Those
 * buttons call OnUseItem with a count of 1 or 10, which sends a ticket-gacha request or branches
 * into the inventory-extension or adventure-point flow. OnRecvGacha adds the rewards to player
 * data, then plays a card directing scene built from prefabs loaded on demand, or shows a reward
 * window. While the scene runs, the directing object calls back into the public card methods, and
 * FinishCardDirecting restores the lighting and destroys everything the scene created.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each child UI element is looked up by a fixed hierarchy path the first time it is used. Renaming
/// or moving those children in the prefab breaks the lookups with a null reference at first access,
/// not at load.
/// </summary>
public class PopupEtcItemInfo : MonoBehaviour
{
    private UIEtcItemIcon _etcItemIcon;
    public UIEtcItemIcon etcItemIcon
    {
        get
        {
            if (_etcItemIcon == null)
            {
                // The lookup is cached, so Find runs only on the first access. Each later access
                // returns the stored component.
                _etcItemIcon = transform.Find("Window/ItemBox/EtcIcon").GetComponent<UIEtcItemIcon>();
            }

            return _etcItemIcon;
        }
    }

    private UILabel _itemNameLabel;
    public UILabel itemNameLabel
    {
        get
        {
            if (_itemNameLabel == null)
            {
                _itemNameLabel = transform.Find("Window/LabelName").GetComponent<UILabel>();
            }

            return _itemNameLabel;
        }
    }

    private UILabel _itemDescLabel;
    public UILabel itemDescLabel
    {
        get
        {
            if (_itemDescLabel == null)
            {
                _itemDescLabel = transform.Find("Window/LabelItemInfo").GetComponent<UILabel>();
            }

            return _itemDescLabel;
        }
    }

    // 아이템 사용 관련 변수들
    private UIButton _ItemUseBtn;
    /// <summary>
    /// The click handler is registered only inside the lazy getter, so the button has no handler
    /// until something reads this property. ShowPopUp reaches it through UpdateUseItemBtn before
    /// the player can click.
    /// </summary>
    public UIButton ItemUseBtn
    {
        get
        {
            if (_ItemUseBtn == null)
            {
                _ItemUseBtn = transform.Find("Window/BottomBtnBox/BtnUseTicket").GetComponent<UIButton>();
                // The NGUI delegate binds by method name through reflection. Renaming OnUseItem
                // would leave the button with no handler and no compile error.
                _ItemUseBtn.onClick.Add(new EventDelegate(this, "OnUseItem"));
                // This sets the int argument passed to OnUseItem, so this button always requests
                // one use. It relies on the delegate just added being the first entry in onClick.
                _ItemUseBtn.onClick[0].parameters[0] = new EventDelegate.Parameter(1);
            }

            return _ItemUseBtn;
        }
    }

    private UIButton _ItemUseAllBtn;
    public UIButton ItemUseAllBtn
    {
        get
        {
            if (_ItemUseAllBtn == null)
            {
                _ItemUseAllBtn = transform.Find("Window/BottomBtnBox/BtnUseAllTicket").GetComponent<UIButton>();
                _ItemUseAllBtn.onClick.Add(new EventDelegate(this, "OnUseItem"));
                // The all-use button passes 10. UpdateUseItemBtn only shows it when at least 10
                // items are held, so the count check in OnUseItem normally passes.
                _ItemUseAllBtn.onClick[0].parameters[0] = new EventDelegate.Parameter(10);
            }

            return _ItemUseAllBtn;
        }
    }

    private ItemData _ItemData;
    public ItemData ItemData { get { return _ItemData; } }

    /// <summary>
    /// This is set each time a directing prefab is instantiated. ShowCardEffect reads it to map a
    /// rank to an effect, and FinishCardDirecting destroys its game object.
    /// </summary>
    public GachaCardDirecting gachaCardDirecting { get; private set; }
    private UITexture directingTextureUi;

    /// <summary>
    /// The directing texture object is expected to carry this component. Awake fills it from the
    /// same child used for directingTextureUi when it is not assigned in the inspector.
    /// </summary>
    public GachaResult gachaResult;

    private GameObject _newGachaCardDirectingPrefab;
	private GameObject _pandoraDirectingPrefab;
	/// <summary>
	/// This holds the merged random-box rewards for the current reply only. OnRecvGacha clears it
	/// before refilling it.
	/// </summary>
	private List<SumRewardType> _sumRewardTypeList = new List<SumRewardType>();
	private UIEquipCard	_equipCard;
	private UIAvatarCard _avatarCard;

	private int		_gachaCount;

	/// <summary>
	/// These three flags coordinate the load, play and unload coroutines. Loaded means both
	/// directing prefabs are cached. Loading stops a second load from starting. Unloading makes
	/// playback wait until the asset cleanup finishes.
	/// </summary>
	private bool _bLoadedDirecting;
	private bool _bUnloadingDirecting;
	private bool _bLoadingDirecting;

    /// <summary>
    /// Remembers the count of the last gacha request, so the reply can choose between the single
    /// and multi reward windows and Retry can repeat the same request.
    /// </summary>
    private int _itemUseCount;
    private GameObject _cardEffectObject;

	void Awake()
	{
		UIButton closeButton = transform.Find("BtnClose").GetComponent<UIButton>();
		// This binds by method name, like the use buttons, so OnClosePopup must keep its name.
		closeButton.onClick.Add(new EventDelegate(this, "OnClosePopup"));

        if (directingTextureUi == null)
        {
            directingTextureUi = transform.Find("Directing/Texture").GetComponent<UITexture>();
        }

        if (gachaResult == null)
        {
            gachaResult = transform.Find("Directing/Texture").GetComponent<GachaResult>();
        }
    }

    /// <summary>
    /// Unity stops coroutines started on this component when its object is deactivated, so a
    /// LoadDirecting in progress would never clear its flag. Resetting it here stops the next load
    /// from waiting forever and removes the loading indicator it showed.
    /// </summary>
    void OnDisable()
    {
        if (_bLoadingDirecting)
        {
            _bLoadingDirecting = false;
            Overlay.instance.ActivateLoadingIndicator(false, "LoadDirecting");
        }
    }

    /// <summary>
    /// The item is stored even when it is null. The early return then leaves the labels, the
    /// buttons and the active state exactly as they were.
    /// </summary>
    public void ShowPopUp(ItemData itemdata)
	{
		_ItemData = itemdata;

        if (itemdata == null)
            return;

        UpdateUseItemBtn();
		
		etcItemIcon.UpdateItemData(_ItemData);

		EtcItemTable itemInfo = _ItemData.GetItemTable();

		//스트링 테이블
		String2Table stringTable = TableManager.instance.GetTable<String2Table>();
		// The returned array holds the name at index 0 and the description at index 1. Both are
		// tagged with keys built from the item's name string id plus a suffix.
		string[] stringData = stringTable.GetItemStringData(itemInfo.nameStringID);

		itemNameLabel.SetTextTag(itemInfo.nameStringID + "(name)", stringData[0]);
        itemDescLabel.SetTextTag(itemInfo.nameStringID + "(desc)", stringData[1]);

		gameObject.SetActive(true);
    }

    private void UpdateUseItemBtn()
    {
        // The single-use button is visible for five use types: the three gacha tickets, the
        // inventory-extension ticket and the adventure-point charge ticket. Other types get no
        // usable button.
        ItemUseBtn.gameObject.SetActive(_ItemData.GetItemTable().useType == EtcItemUseType.EquipTicket || _ItemData.GetItemTable().useType == EtcItemUseType.PandoraTicket ||
            _ItemData.GetItemTable().useType == EtcItemUseType.RandomBoxTicket || 
            _ItemData.GetItemTable().useType == EtcItemUseType.InvenExtendTicket || 
            _ItemData.GetItemTable().useType == EtcItemUseType.APChargeTicket);

        // Only the three gacha ticket types can be used ten at a time. For example, 12 random-box
        // tickets enable it, while 9 do not.
        bool isUseAllEnabled = (_ItemData.GetItemTable().useType == EtcItemUseType.EquipTicket || _ItemData.GetItemTable().useType == EtcItemUseType.PandoraTicket ||
            _ItemData.GetItemTable().useType == EtcItemUseType.RandomBoxTicket) && _ItemData.itemCount >= 10;

        ItemUseAllBtn.gameObject.SetActive(isUseAllEnabled);

        // When both buttons show, the single button moves 100 units left to make room. Otherwise
        // it is centred at x 0.
        if (isUseAllEnabled)
        {
            ItemUseBtn.transform.localPosition = new Vector3(-100f, 0f);
        }
        else
        {
            ItemUseBtn.transform.localPosition = new Vector3(0f, 0f);
        }
    }

	public void OnClosePopup()
    {
        // If a directing scene is still running, its objects are torn down without the isEnd
        // branch. The flag is cleared and the popup hidden directly below instead.
        if (UIHelper.instance.isPlayingDirecting)
        {
            FinishCardDirecting(null, false);
		}

        UIHelper.instance.isPlayingDirecting = false;

		gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the three gacha ticket types check for space. Every other use type reports not full.
    /// The Pandora ticket checks all item types with a second argument of 2, while the other two
    /// check only their own type.
    /// </summary>
    private bool IsFullInventory()
    {
        bool isFull = false;
        
        switch ( _ItemData.GetItemTable().useType )
        {
            case EtcItemUseType.EquipTicket :
                isFull = !StaticFunction.CheckInventoryRemain(ItemType.Equip);
                break;
            case EtcItemUseType.PandoraTicket :
                isFull = !StaticFunction.CheckInventoryRemain(ItemType.All, 2);
                break;
            case EtcItemUseType.RandomBoxTicket :
                isFull = !StaticFunction.CheckInventoryRemain(ItemType.Etc);
                break;
        }

        return isFull;
    }

    public void OnUseItem(int useCount)
    {
        // The ticket count is checked against the requested count. For example, holding 7 while
        // asking for 10 shows the not-enough toast, using the current name label text in the
        // message.
        if (_ItemData == null || _ItemData.itemCount <= 0 || _ItemData.itemCount < useCount)
        {
            string message = string.Format(TableManager.instance.GetStringData("GameUI_Popup_Toast_NotEnoughItem2") , itemNameLabel.text);
            Overlay.instance.ActivateToastMessage(message);
            return;
        }
        
        // Use types not listed here do nothing. The extension and charge tickets ignore useCount
        // and go through their own confirmation flows.
        switch ( _ItemData.GetItemTable().useType )
        {
            case EtcItemUseType.EquipTicket :
                if (IsFullInventory()) return;
                
                // The count is stored before sending, because OnRecvGacha and Retry read it after
                // the reply arrives.
                _itemUseCount = useCount;
                MetaNetworkManager.SendTicketGacha(OnRecvGacha, _ItemData.itemId, useCount);
                break;
            case EtcItemUseType.PandoraTicket :
                if (IsFullInventory()) return;
                
                _itemUseCount = useCount;
                MetaNetworkManager.SendTicketGacha(OnRecvGacha, _ItemData.itemId, useCount);
                break;
            case EtcItemUseType.RandomBoxTicket :
                if (IsFullInventory()) return;
                
                _itemUseCount = useCount;
                MetaNetworkManager.SendTicketGacha(OnRecvGacha, _ItemData.itemId, useCount);
                break;
            case EtcItemUseType.InvenExtendTicket :
                UseInvenExtendTicket();
                break;
            case EtcItemUseType.APChargeTicket :
                UseApChargeTicket();
                break;
        }
    }

    /// <summary>
    /// Merges a reward into the summary list by reward type and id. For example, two EquipItem
    /// rewards with id 5 and count 1 become one entry with count 2.
    /// </summary>
    private void SetSumRewardType(DailyMissionRewardType rewardType, int rewardID, int rewardCount)
    {
        SumRewardType temp = _sumRewardTypeList.Find(x => x.rewardType == rewardType && x.rewardId == rewardID);
        if (temp == null)
        {
            temp = new SumRewardType();
            
            temp.rewardType = rewardType;
            temp.rewardId = rewardID;
            temp.rewardCount = rewardCount;

            _sumRewardTypeList.Add(temp);
        }
        else 
        {
            temp.rewardCount += rewardCount;
        }
    }

    private void OnRecvGacha(object req, ApiClient client)
    {        
        MetaNetworkManager.Log(client.debugLogString);

        PktTicketGacha recv = (PktTicketGacha)req;
        
        // The use type is read from the ticket held before the reply. _ItemData is replaced later
        // in this method and may become null once the last ticket is spent.
        EtcItemUseType useTicketType = _ItemData.GetItemTable().useType;

        // The summary is rebuilt from scratch for every reply, so rewards from an earlier use are
        // never shown again.
        _sumRewardTypeList.Clear();

        //장비 탭으로 넘어가도 되고 아니어도 되지 않을까 싶은데 딱히 표시를 해야하지 않을까 싶어서 표시하도록 해놨어용~
        // 장비추가
        for (int i = 0; i < recv.response.EquipmentData.Count; i++)
        {
            // Every received equipment entry is added to player data and marked as new, whatever
            // the ticket type. Only random-box replies also go into the summary.
            GameManager.instance.playerData.AddEquipData(recv.response.EquipmentData[i]);
            NavigatorManager.Instance.AddNewEquipItem(recv.response.EquipmentData[i].guid);

            if (useTicketType == EtcItemUseType.RandomBoxTicket)   // "만능 카드 BOX" 에서 획득한 아이템의 경우
            {
                SetSumRewardType(DailyMissionRewardType.EquipItem, recv.response.EquipmentData[i]._equipmentId, recv.response.EquipmentData[i].count);
            }
        }

        for (int i = 0; i < recv.response.AvatarData.Count; i++)
        {
            GameManager.instance.playerData.AddAvatarData(recv.response.AvatarData[i]);
            NavigatorManager.Instance.AddNewAvatarItem(recv.response.AvatarData[i].guid);

            if (useTicketType == EtcItemUseType.RandomBoxTicket)   // "만능 카드 BOX" 에서 획득한 아이템의 경우
            {
                SetSumRewardType(DailyMissionRewardType.AvatarItem, recv.response.AvatarData[i]._avatarID, recv.response.AvatarData[i].count);
            }
        }

        for (int i = 0; i < recv.response.ItemData.Count; i++)
        {
            // The ticket's own id is skipped in the summary, so the spent ticket is not listed as
            // a reward. It still reaches AddNewEtcItem below.
            if (useTicketType == EtcItemUseType.RandomBoxTicket && _ItemData.itemId != recv.response.ItemData[i].ItemID)
            {
                ItemData existEtcItem = GameManager.instance.playerData.GetEtcItemData(recv.response.ItemData[i].ItemID);

                // The gained amount compares the reply's count with the count already held. No
                // held item gives the full count. A held count of 3 against a reply count of 5
                // gives 2. Equal counts give 1.
                int addCount = 0;
                if (null == existEtcItem)
                {
                    addCount = recv.response.ItemData[i].ItemCount;
                }
                else if (null != existEtcItem && recv.response.ItemData[i].ItemCount != existEtcItem.itemCount)
                {
                    addCount = recv.response.ItemData[i].ItemCount - existEtcItem.itemCount;
                }
                else 
                {
                    addCount = 1;
                }

                if (useTicketType == EtcItemUseType.RandomBoxTicket)   // "만능 카드 BOX" 에서 획득한 아이템의 경우
                {
                    SetSumRewardType(DailyMissionRewardType.EtcItem, recv.response.ItemData[i].ItemID, addCount);
                }
            }
           
            // Every returned etc item is flagged as new, including items skipped by the summary
            // filter above.
            NavigatorManager.Instance.AddNewEtcItem(recv.response.ItemData[i].ItemID);
        }

        JsonRandomBoxInfo tempRandomBoxInfo = recv.response.RandomBoxInfo;
        GameManager.instance.playerData.SetRandomBoxInfo(tempRandomBoxInfo);
        
        // The daily mission progress counts only equipment pieces, so avatar and etc rewards do
        // not advance it.
        GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType(DailyMissionType.Equipment_Get, recv.response.EquipmentData.Count);
        GameManager.instance.playerData.UpdateAchievementData(recv.response);

        if (VillageHud.instance != null)
            VillageHud.instance.RefreshNewItemCountOnButton_DailyMission();

		if (UIHelper.instance.isPlayingDirecting)
        {
            // This tears down a scene still running from the previous use, as happens on Retry. It
            // keeps the popup active so the new scene can start.
            FinishCardDirecting(null, false); // 기존 연출 종료
		}

		// 새로운 데이터로 갱신
		_ItemData = GameManager.instance.playerData.GetEtcItemData(_ItemData.itemId);
		// The loading indicator is tied to this request object and is released here. This runs
		// before any directing load starts its own indicator.
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		if (useTicketType == EtcItemUseType.EquipTicket)
		{
			// 장비 카드 봉투

			if (0 < recv.response.EquipmentData.Count)
				StartCoroutine(PlayCardDirectingAsync(recv.response.EquipmentData));
			else if (0 < recv.response.AvatarData.Count)
				StartCoroutine(PlayCardDirectingAsync(recv.response.AvatarData));
		}
		else if (useTicketType == EtcItemUseType.PandoraTicket)
		{
			// 판도라의 상자

			StartCoroutine(PlayCardDirectingAsync(recv.response));
		}
		else if (useTicketType == EtcItemUseType.RandomBoxTicket)
		{
			// 만능카드BOX

			gameObject.SetActive(false);

            // A single use shows the first merged reward in a one-reward window. Any other count
            // shows the whole merged list.
            if (_itemUseCount == 1)
            {
                SumRewardType temp = _sumRewardTypeList[0];
                
                WindowRewardOne rewardOne = WindowManager.instance.GetWindow<WindowRewardOne>();
                rewardOne.InitReward(temp.rewardType, temp.rewardId, temp.rewardCount);

                // The OK button reopens this popup only when tickets remain. Otherwise the popup
                // stays hidden after the reward window closes.
                if (_ItemData != null && _ItemData.itemCount > 0)
                    rewardOne.SetOkFunction(ReActiveObject);

                rewardOne.SetWindowActive(true);
            }
            else 
            {
                WindowReward windowReward = WindowManager.instance.GetWindow<WindowReward>();
                if (_ItemData != null && _ItemData.itemCount > 0)
                    windowReward.SetOkCallback(ReActiveObject);

                windowReward.SetRewardItem(_sumRewardTypeList);
            }

            WindowEtcInventory inventoryWindow = WindowManager.instance.GetWindow<WindowEtcInventory>();
            inventoryWindow.UpdateInventory();
        }
    }

    /// <summary>
    /// Called back from the reward windows. It redraws the icon and buttons from the refreshed
    /// ticket data, so the all-use button disappears once fewer than ten remain.
    /// </summary>
    public void ReActiveObject()
    {
        etcItemIcon.UpdateItemData(_ItemData);
        UpdateUseItemBtn();

        gameObject.SetActive(true);
    }

    private IEnumerator LoadDirecting()
    {
		// A second call started during loading waits for the first one instead of loading twice.
		if (_bLoadedDirecting) yield break;
		if (_bLoadingDirecting)
		{
			yield return new WaitWhile(() => _bLoadingDirecting);
			yield break;
		}
		_bLoadingDirecting = true;

		// This indicator uses its own key. OnDisable and the end of this method turn off the same
		// key.
		Overlay.instance.ActivateLoadingIndicator(true, "LoadDirecting");

		// Each prefab is loaded only when its field is empty. After UnloadDirecting clears both,
		// the next play loads them again.
		if (_newGachaCardDirectingPrefab == null)
		{
            string assetBundleName = "Directing/RenewalGacha";
            // The asynchronous load is awaited first. The synchronous call then only retrieves the
            // asset that is now ready.
            yield return jRes.LoadDataAsync<GameObject>(assetBundleName);
            _newGachaCardDirectingPrefab = jRes.LoadData<GameObject>(assetBundleName);
		}

		if (_pandoraDirectingPrefab == null)
		{
            string assetBundleName = "Directing/PandoraGacha";
			yield return jRes.LoadDataAsync<GameObject>(assetBundleName);
            _pandoraDirectingPrefab = jRes.LoadData<GameObject>(assetBundleName);
		}

		_bLoadedDirecting = true;
		_bLoadingDirecting = false;
		Overlay.instance.ActivateLoadingIndicator(false, "LoadDirecting");
	}

	/// <summary>
	/// Clears the cached prefabs and the resource cache. Playback coroutines wait on
	/// _bUnloadingDirecting so they do not start while this runs.
	/// </summary>
	private IEnumerator UnloadDirecting()
	{
		_bUnloadingDirecting = true;

		_newGachaCardDirectingPrefab = null;
		_pandoraDirectingPrefab = null;
		jRes.ClearData();

		// Object.Destroy takes effect at the end of a frame. Yielding a few frames lets the
		// objects destroyed in FinishCardDirecting go before unused assets are collected.
		yield return null;
		yield return null;
		yield return null;
		yield return Resources.UnloadUnusedAssets();

		// The loaded flag is cleared only after the cleanup finishes, so the next playback reloads
		// the prefabs instead of using fields that are now empty.
		_bLoadedDirecting = false;
		_bUnloadingDirecting = false;
	}

	/// <summary>
	/// The unload wait must come before the load check. Otherwise a finishing unload could clear
	/// the prefabs just after they were loaded.
	/// </summary>
	private IEnumerator PlayCardDirectingAsync(List<EquipData> equipDatas)
	{
		if (_bUnloadingDirecting)
		{
			yield return new WaitWhile(() => _bUnloadingDirecting);
		}

		if (!_bLoadedDirecting)
		{
			yield return LoadDirecting();
		}

		PlayCardDirecting(equipDatas);
	}

	private void PlayCardDirecting(List<EquipData> equipDatas)
	{
		UIHelper.instance.isPlayingDirecting = true;
		SoundManager.instance.PlayBGMGacha();

		// The card widget is created as a hidden child of the directing texture and pre-filled
		// with the first entry. OpenOneCardDirecting later fills it with each card and shows it.
		if (equipDatas != null)
		{
			GameObject go = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipCard");
			if (go != null)
			{
				GameObject temp = NGUITools.AddChild(directingTextureUi.gameObject, go);
				if (temp != null)
				{
					UIEquipCard ui = temp.GetComponent<UIEquipCard>();
					if (ui != null)
					{
						ui.UpdateEquipData(equipDatas[0]);
						_equipCard = ui;
					}

					ui.ActivateItemUiRenderer(false);
					temp.SetActive(false);
				}
			}
		}

		// Scene lighting is changed for the directing, and every light under the 3D camera is
		// switched off, including inactive ones. FinishCardDirecting switches them back on and
		// sets a different fixed ambient color.
		RenderSettings.ambientLight = new Color( 195.0f / 255.0f, 172.0f / 255.0f, 172.0f / 255.0f, 1.0f );
		RenderSettings.ambientIntensity = 0.5f;
		Light[] findLights = CameraController.camera3d.GetComponentsInChildren<Light>(true);
		for ( int i = 0; i < findLights.Length; ++i )
		{
			findLights[i].enabled = false;
		}

		gachaResult.Init(this, equipDatas);

		{
			// The directing prefab is spawned 100 units below the origin and rendered into the UI
			// texture. Its camera's y position is shifted for the UI root height: a height of 840
			// gives (840 - 720) / 120 = 1 below originY, and 720 gives no shift.
			GameObject directingPrefab = GameObject.Instantiate(_newGachaCardDirectingPrefab, new Vector3(0f, -100f, 0f), Quaternion.identity) as GameObject;
			if (directingPrefab != null)
			{
				DirectingTexture directing = directingPrefab.GetComponent<DirectingTexture>();
				if (directing != null)
				{
					directing.SetTextureTo(directingTextureUi);

					Transform cameraTransform = directing.GetComponentInChildren<Camera>().transform;
					Vector3 cameraPos = cameraTransform.localPosition;
					cameraPos.y = directing.originY - (RotationManager.Instance.uirootHeight - 720) / 120f;
					cameraTransform.localPosition = cameraPos;
				}

				gachaCardDirecting = directingPrefab.GetComponent<GachaCardDirecting>();
				if (gachaCardDirecting != null)
				{
					// The directing object receives this popup, so it can call back into the card
					// methods, Retry and FinishCardDirecting.
					gachaCardDirecting.InitByPopup(this);
				}
			}

			directingTextureUi.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// This is the avatar variant of the same wait-load-play sequence. The coroutine overload is
	/// chosen from the type of the reply list.
	/// </summary>
	private IEnumerator PlayCardDirectingAsync(List<AvatarData> avatarDatas)
	{
		if (_bUnloadingDirecting)
		{
			yield return new WaitWhile(() => _bUnloadingDirecting);
		}

		if (!_bLoadedDirecting)
		{
			yield return LoadDirecting();
		}

		PlayCardDirecting(avatarDatas);
	}

	private void PlayCardDirecting(List<AvatarData> avatarDatas)
	{
		UIHelper.instance.isPlayingDirecting = true;
		SoundManager.instance.PlayBGMGacha();

		if (avatarDatas != null)
		{
			// This path loads the avatar card widget. GetCardPrefabTransform falls back to it once
			// any equipment card from an earlier scene has been destroyed, because destroyed Unity
			// objects compare equal to null.
			GameObject go = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/AvatarCard");
			if (go != null)
			{
				GameObject temp = NGUITools.AddChild(directingTextureUi.gameObject, go);
				if (temp != null)
				{
					UIAvatarCard ui = temp.GetComponent<UIAvatarCard>();
					if (ui != null)
					{
						ui.UpdateAvatarData(avatarDatas[0]);
						_avatarCard = ui;
					}

					ui.ActivateItemUiRenderer(false);
					temp.SetActive(false);
				}
			}
		}

		RenderSettings.ambientLight = new Color( 195.0f / 255.0f, 172.0f / 255.0f, 172.0f / 255.0f, 1.0f );
		RenderSettings.ambientIntensity = 0.5f;
		Light[] findLights = CameraController.camera3d.GetComponentsInChildren<Light>(true);
		for ( int i = 0; i < findLights.Length; ++i )
		{
			findLights[i].enabled = false;
		}

		gachaResult.Init(this, avatarDatas);

		{
			GameObject directingPrefab = GameObject.Instantiate(_newGachaCardDirectingPrefab, new Vector3(0f, -100f, 0f), Quaternion.identity) as GameObject;
			if (directingPrefab != null)
			{
				DirectingTexture directing = directingPrefab.GetComponent<DirectingTexture>();
				if (directing != null)
				{
					directing.SetTextureTo(directingTextureUi);

					Transform cameraTransform = directing.GetComponentInChildren<Camera>().transform;
					Vector3 cameraPos = cameraTransform.localPosition;
					cameraPos.y = directing.originY - (RotationManager.Instance.uirootHeight - 720) / 120f;
					cameraTransform.localPosition = cameraPos;
				}

				gachaCardDirecting = directingPrefab.GetComponent<GachaCardDirecting>();
				if (gachaCardDirecting != null)
				{
					gachaCardDirecting.InitByPopup(this);
				}
			}

			directingTextureUi.gameObject.SetActive(true);
		}
	}

	private IEnumerator PlayCardDirectingAsync(JsonPandoraBoxData PandoraBoxData)
	{
		if (_bUnloadingDirecting)
		{
			yield return new WaitWhile(() => _bUnloadingDirecting);
		}

		if (!_bLoadedDirecting)
		{
			yield return LoadDirecting();
		}

		PlayCardDirecting(PandoraBoxData);
	}

	private void PlayCardDirecting(JsonPandoraBoxData PandoraBoxData)
	{
		UIHelper.instance.isPlayingDirecting = true;
		SoundManager.instance.PlayBGMGacha();

		// A Pandora box can yield both kinds of card, so both widgets are created without data.
		// The directing fills them one at a time through OpenOneCardDirecting.
		if (PandoraBoxData != null)
		{
			GameObject go = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipCard");
			if (go != null)
			{
				GameObject temp = NGUITools.AddChild(directingTextureUi.gameObject, go);
				if (temp != null)
				{
					UIEquipCard ui = temp.GetComponent<UIEquipCard>();
					if (ui != null)
					{
						_equipCard = ui;
					}

					ui.ActivateItemUiRenderer(false);
					temp.SetActive(false);
				}
			}
		}

		if (PandoraBoxData != null)
		{
			GameObject go = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/AvatarCard");
			if (go != null)
			{
				GameObject temp = NGUITools.AddChild(directingTextureUi.gameObject, go);
				if (temp != null)
				{
					UIAvatarCard ui = temp.GetComponent<UIAvatarCard>();
					if (ui != null)
					{
						_avatarCard = ui;
					}

					ui.ActivateItemUiRenderer(false);
					temp.SetActive(false);
				}
			}
		}

		RenderSettings.ambientLight = new Color( 195.0f / 255.0f, 172.0f / 255.0f, 172.0f / 255.0f, 1.0f );
		RenderSettings.ambientIntensity = 0.5f;
		Light[] findLights = CameraController.camera3d.GetComponentsInChildren<Light>(true);
		for ( int i = 0; i < findLights.Length; ++i )
		{
			findLights[i].enabled = false;
		}

		gachaResult.Init(this, PandoraBoxData);

		{
			// Only this path uses the Pandora prefab. The equipment and avatar paths share the
			// other directing prefab.
			GameObject directingPrefab = GameObject.Instantiate(_pandoraDirectingPrefab, new Vector3(0f, -100f, 0f), Quaternion.identity) as GameObject;
			if (directingPrefab != null)
			{
				DirectingTexture directing = directingPrefab.GetComponent<DirectingTexture>();
				if (directing != null)
				{
					directing.SetTextureTo(directingTextureUi);

					Transform cameraTransform = directing.GetComponentInChildren<Camera>().transform;
					Vector3 cameraPos = cameraTransform.localPosition;
					cameraPos.y = directing.originY - (RotationManager.Instance.uirootHeight - 720) / 120f;
					cameraTransform.localPosition = cameraPos;
				}

				gachaCardDirecting = directingPrefab.GetComponent<GachaCardDirecting>();
				if (gachaCardDirecting != null)
				{
					gachaCardDirecting.InitByPopup(this);
				}
			}

			directingTextureUi.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// This does nothing if no equipment card widget was created for the current scene.
	/// </summary>
	public void OpenOneCardDirecting(EquipData equipData)
	{
		if (_equipCard != null)
		{
			_equipCard.UpdateEquipData(equipData);
			_equipCard.gameObject.SetActive(true);

            // The effect rank comes from the equipment base table. The avatar variant reads the
            // rank from the avatar table.
            ShowCardEffect(equipData.equipBaseTable.equipRank);
        }
	}

    public void OpenOneCardDirecting(AvatarData avatarData)
    {
        if (_avatarCard != null)
        {
            _avatarCard.UpdateAvatarData(avatarData);
            _avatarCard.gameObject.SetActive(true);
            ShowCardEffect(avatarData.avatarTable.equipRank);
        }
    }

    /// <summary>
    /// Hides both card widgets and removes the rank effect. It keeps the widgets, so the next
    /// OpenOneCardDirecting can reuse them.
    /// </summary>
    public void CloseOneCardDirecting()
	{
		if (_equipCard != null)
		{
			_equipCard.gameObject.SetActive(false);
		}

		if (_avatarCard != null)
		{
			_avatarCard.gameObject.SetActive(false);
		}
        
        if (_cardEffectObject != null)
            Destroy(_cardEffectObject);
    }

	public void ResetCardFront()
	{
		if (_equipCard != null)
		{
			_equipCard.ToFront();
		}

		if (_avatarCard != null)
		{
			_avatarCard.ToFront();
		}
	}

	/// <summary>
	/// The equipment card is preferred when both exist. For example, in a Pandora scene with both
	/// widgets alive, effects are always placed relative to the equipment card's sprite.
	/// </summary>
	public Transform GetCardPrefabTransform()
	{
		if (_equipCard != null)
		{
			return _equipCard.transform;
		}
		else if (_avatarCard != null)
		{
			return _avatarCard.transform;
		}

		return null;
	}

    /// <summary>
    /// Replaces any previous effect with one chosen by rank. It needs an existing card with a
    /// UISprite and a directing object to do the rank mapping.
    /// </summary>
    private void ShowCardEffect(int rank)
    {
        Transform t = GetCardPrefabTransform();        
        if (t == null)
            return;
        
        UISprite sprite = t.GetComponentInChildren<UISprite>();
        if (sprite == null)
            return;
            
        if (_cardEffectObject != null)
            Destroy(_cardEffectObject);
        
        // The directing object maps the rank to an index. Indices 0 to 3 each select one of four
        // effect prefabs.
        int effectIndex = gachaCardDirecting.Rank2EffectIndex(rank);
        string effectPath = string.Empty;
        
        switch (effectIndex)
        {
            case 0: effectPath = "FX/FX_Prefab/UI/FX_Card_result_01"; break;
            case 1: effectPath = "FX/FX_Prefab/UI/FX_Card_result_02"; break;
            case 2: effectPath = "FX/FX_Prefab/UI/FX_Card_result_03"; break;
            case 3: effectPath = "FX/FX_Prefab/UI/FX_Card_result_04"; break;
        }
        
        var effectSO = jRes.LoadData_FX<GameObject>(effectPath);
        var card = GameObject.Instantiate<GameObject>(effectSO);
        
        // The effect is parented to this popup's parent, not to the card, so hiding the card does
        // not hide it. CloseOneCardDirecting and FinishCardDirecting destroy it explicitly.
        card.transform.parent = transform.parent;
        card.transform.localPosition = Vector3.back;	//카드에 가려지지 않도록 바로 뒤!
        card.transform.localScale = Vector3.one;
        card.transform.localRotation = Quaternion.identity;        

        // The render-queue helper keeps the particle effect ordered against the card's sprite,
        // offset by 20 depth steps.
        var renderQueue = card.AddComponent<UI_EffectRenderQueue>();
        renderQueue.targetWidget = sprite;
        renderQueue.addDepth = 20;

        _cardEffectObject = card;
    }

    public List<GameObject> OpenTenCardDirecting(List<EquipData> equipDatas)
    {
        return null;
    }

	public void OpenEquipCard(EquipData equipData)
	{
		WindowEquipInfo windowEquipInfo = WindowManager.instance.GetWindow<WindowEquipInfo>();
		windowEquipInfo.Init(equipData);
		windowEquipInfo.SetWindowActive(true);
	}

    /// <summary>
    /// With isEnd false, only the scene objects and lighting are reset, so the caller decides
    /// whether the popup stays open. With isEnd true, the village music returns, the popup hides,
    /// the inventory refreshes and the directing flag clears.
    /// </summary>
    public void FinishCardDirecting(List<EquipData> equipDatas, bool isEnd = true)
	{
		// 복원
		RenderSettings.ambientLight = new Color( 135.0f / 255.0f, 106.0f / 255.0f, 106.0f / 255.0f, 1.0f );
		RenderSettings.ambientIntensity = 0.7f;
		Light[] findLights = CameraController.camera3d.GetComponentsInChildren<Light>(true);
		for ( int i = 0; i < findLights.Length; ++i )
		{
			findLights[i].enabled = true;
		}

		if (directingTextureUi != null)
		{
			// The texture reference is cleared before hiding, so the destroyed directing camera's
			// output is not left on the widget.
			directingTextureUi.mainTexture = null;
			directingTextureUi.gameObject.SetActive(false);
		}

		if (_equipCard != null)
		{
			Destroy(_equipCard.gameObject);
		}
		if (_avatarCard != null)
		{
			Destroy(_avatarCard.gameObject);
		}

		if (gachaCardDirecting != null)
		{
			Destroy(gachaCardDirecting.gameObject);
		}
        if (_cardEffectObject != null)
            Destroy(_cardEffectObject);

        if (isEnd)
        {
			SoundManager.instance.PlayBGMVillage();

			gameObject.SetActive(false);

            WindowEtcInventory window = WindowManager.instance.GetWindow<WindowEtcInventory>();
            window.UpdateInventory();

            UIHelper.instance.isPlayingDirecting = false;
        }

		// On devices that report low memory, the directing prefabs are unloaded after every scene.
		// This means the next scene loads them again.
		bool isLowMemory = PlatformManager.Instance.GetLowMemoryLevel() > 0 ? true : false;
		if (isLowMemory)
		{
			// The coroutine runs on the window manager, because this popup may have just been
			// deactivated, and that would stop a coroutine started here.
			WindowManager.instance.StartCoroutine(UnloadDirecting());
		}
	}

    private void UseInvenExtendTicket()
    {
        // The buy-inventory entry is looked up by this ticket's item id. Its type then gives the
        // purchase count that decides the next shop step.
        BuyinventoryData tmpBuyInven = GameManager.instance.playerData.buyInventoryData.GetData(_ItemData.itemId);
        ItemTableList itemTableList = TableManager.instance.GetTable<ItemTableList>();

        if (tmpBuyInven == null || itemTableList == null)
            return;

        int nextShopId = itemTableList.GetInventoryNextShopID(tmpBuyInven.type, GameManager.instance.playerData.buyInventoryData.GetData(tmpBuyInven.type).buycnt);
        // A next shop id of -1 means no further extension step exists. The max toast is shown and
        // the ticket is not used.
        if (nextShopId == -1)
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Shop_SlotExtendMax"));
            return;
        }

        // The entry is marked as a ticket purchase before the confirmation popup reads it. On
        // confirm, the request is sent with the ticket flag set to true.
        tmpBuyInven.ticketType = true;
        PopupManager.instance.ShowPopupBuyInventory(string.Empty, tmpBuyInven, () => {
            MetaNetworkManager.SendBuyInventory(OnRecvBuyInventory, itemTableList.inventoryShopInfoType, nextShopId, true);
        });
        // The popup hides as soon as the confirmation opens, whether or not the player confirms.
        gameObject.SetActive(false);
    }

    private void OnRecvBuyInventory(object req, ApiClient client)
    {
        // The shared handler runs first and regardless of the window. The etc inventory window is
        // refreshed only if it is currently open.
        StaticFunction.OnRecvBuyInventory(req, client);

        WindowEtcInventory window = WindowManager.instance.PeekWindow<WindowEtcInventory>();
        if (window == null)
            return;

        window.RefreshInventoryCount();

        PktInventoryShop pktInventoryShop = (PktInventoryShop)req;

        if (null != pktInventoryShop.response.ItemDataList)
        {
            for (int i = 0; i < pktInventoryShop.response.ItemDataList.Count; i++)
            {
                window.GetEtcInventoryBox().UpdateListItem(new ItemData(pktInventoryShop.response.ItemDataList[i]));
            }
        }
    }

    private void UseApChargeTicket()
    {
        if (_ItemData == null || _ItemData.itemCount <= 0)
            return;

        // The ticket is refused while adventure points are already at maximum, so it is not
        // wasted.
        if (GameManager.instance.playerData.IsMaxAdventurePoint())
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_MaxAp"));
            return;
        }

        string message = string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_KeyRechargeTicket"), _ItemData.GetNameString()[0]);

        PopupManager.instance.ShowTwobuttonPopup(message, TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"), 
            () =>
            {
                MetaNetworkManager.SendBuykeyShop(RecvBuykeyShop, true);
            } , TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_No"));

        // As with the extension ticket, the popup hides once the confirmation is shown.
        gameObject.SetActive(false);
    }

    public void RecvBuykeyShop(object req, ApiClient client)
    {
        // Shared purchase handling always runs. The rows and the HUD account info below are
        // refreshed only while the etc inventory window is open.
        StaticFunction.RecvBuykeyShop(req, client);
        
        WindowEtcInventory window = WindowManager.instance.PeekWindow<WindowEtcInventory>();
        if (window == null)
            return;

        PktBuykeyShop pktBuykeyShop = (PktBuykeyShop)req;

        if (null != pktBuykeyShop.response.ItemDataList)
        {
            for (int i = 0; i < pktBuykeyShop.response.ItemDataList.Count; i++)
            {
                window.GetEtcInventoryBox().UpdateListItem(new ItemData(pktBuykeyShop.response.ItemDataList[i]));
            }
        }

        if (VillageHud.instance != null)
            VillageHud.instance.UpdateAccountInfo();
    }

    /// <summary>
    /// Forwards skip input to the result component. It does nothing when none was found.
    /// </summary>
    public void OnSkip()
    {
        if (gachaResult != null)
        {
            gachaResult.OnSkip();
        }
    }

    /// <summary>
    /// Repeats the last gacha request with the stored count. OnUseItem checks it against the
    /// refreshed ticket data, so running out shows the not-enough toast instead of sending.
    /// </summary>
    public void Retry()
    {
		etcItemIcon.UpdateItemData(_ItemData);
		OnUseItem(_itemUseCount);
	}
}
