/*
 * Lists the player's level-up package rewards and handles claiming them. Reward item widgets are
 * created once from the current LevelReward and then refreshed in SequenceID order on each enable
 * and after each claim. A claim sends the package ID with the chosen item's parameter, and the
 * reply replaces the stored LevelReward, updates both cash balances and shows the cash gained.
 */
using UnityEngine;
using System.Collections.Generic;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowLevelUpPackage)]
public class WindowLevelUpPackage : BaseSubWindow
{
	List<UILevelUpPackageItem > _listlevelUpPackageItem;

	UIScrollView _scrollView;
	UIGrid _grid;
	GameObject _levelUpPackageItemObj;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void Awake()
	{
		if(_scrollView == null)
			_scrollView = transform.Find("Window/RewardItem").GetComponent<UIScrollView>();
		if(_grid == null)
			_grid = transform.Find("Window/RewardItem/Grid").GetComponent<UIGrid>();
		if(_levelUpPackageItemObj == null)
			_levelUpPackageItemObj = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/LevelUpPackageReward");
		if (_listlevelUpPackageItem == null)
		{
			_listlevelUpPackageItem = new List<UILevelUpPackageItem>();
		}
	}
	
	void OnEnable()
	{
		Init();
		UpDateLevelUpItem();

		if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowLevelUpPackage, true);

		_scrollView.ResetPosition();
	}

	void OnDisable()
	{
		if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowLevelUpPackage, false);
	}

	/// <summary>
	/// Creates the widgets only while the list is still empty, so the widget count is fixed by the
	/// first reward list seen. It does nothing while LevelReward is null.
	/// </summary>
	void Init()
	{
		if(GameManager.instance.playerData.packageReward.LevelReward == null)
			return;

		if(_listlevelUpPackageItem.Count != 0)
			return;

		var levelUpReward = GameManager.instance.playerData.packageReward.LevelReward;
		for (int i = 0; i < levelUpReward.Reward.Count ; i++)
		{
			GameObject item = NGUITools	.AddChild(_grid.gameObject, _levelUpPackageItemObj);
			UILevelUpPackageItem comp = item.GetComponent<UILevelUpPackageItem>();

			// The handler is bound by its method name as a string, so renaming OnGetItem breaks
			// the click silently. The parameter passes the clicked widget into the handler.
			EventDelegate eventDelgate = new EventDelegate(this, "OnGetItem");
			eventDelgate.parameters[0] = new EventDelegate.Parameter(comp);

			comp.getButton.onClick.Add(eventDelgate);
			_listlevelUpPackageItem.Add(comp);
		}
		_grid.Reposition();
	}

	public void UpDateLevelUpItem()
	{
		if(GameManager.instance.playerData.packageReward.LevelReward == null)
			return;

		var levelUpReward = GameManager.instance.playerData.packageReward.LevelReward;
		// Sorts the stored reward list in place, ascending by SequenceID, so widget i shows the
		// i-th reward in that order.
		levelUpReward.Reward.Sort(SortRewardItem);
		for (int i = 0; i < levelUpReward.Reward.Count; i++)
		{
			// Rewards beyond the number of widgets created in Init are not shown.
			if (_listlevelUpPackageItem.Count > i)
				_listlevelUpPackageItem[i].UpdateLevelUpPackageData(levelUpReward.Reward[i]);
		}
	}

	public int SortRewardItem(LevelUpRewardItem itemA, LevelUpRewardItem itemB)
	{
		if (itemA.SequenceID == itemB.SequenceID)
		{
			return 0;
		}
		else if (itemA.SequenceID > itemB.SequenceID)
		{
			return 1;
		}
		else
		{
			return -1;
		}
	}

	public void OnGetItem(UILevelUpPackageItem item)
	{
		// Reads the package ID from the current LevelReward and the reward key from the widget's
		// first int parameter. RecvLevelUpPackage handles the reply.
		MetaNetworkManager.SendLevelUpPackage(RecvLevelUpPackage, GameManager.instance.playerData.packageReward.LevelReward.ID, item.commonParam.GetIntParam(0));
	}

	public void RecvLevelUpPackage(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktLevelPackage packetRequest = (PktLevelPackage)req;
		// The gains are taken as the difference from the old balances, so they must be computed
		// before the Update calls below overwrite those balances.
		var receivedCash = packetRequest.response._cash - GameManager.instance.playerData.payCash;
		var receivedFreeCash = packetRequest.response._free_cash - GameManager.instance.playerData.freeCash;
		GameManager.instance.playerData.UpdatePayCash(packetRequest.response._cash);
		GameManager.instance.playerData.UpdateFreeCash(packetRequest.response._free_cash);
		GameManager.instance.playerData.needToUpdate = true;

		// The server's reply becomes the new LevelReward, and UpDateLevelUpItem then redraws the
		// widgets from it.
		GameManager.instance.playerData.packageReward.LevelReward = packetRequest.response;
		
		UpDateLevelUpItem();

		var rewardType = DailyMissionRewardType.Etc;
		var commonRewardType = (int)TableReferenceEtc.EtcRewardType.Cash;
		var window = WindowManager.instance.GetWindow<WindowRewardOne>();
		// The pay and free cash gains are shown together as one cash reward.
		window.InitReward(rewardType, commonRewardType, receivedCash + receivedFreeCash);
		window.SetWindowActive(true);

		UIHelper.instance.CheckAllReceiveLevelupPackage();
	}

	public override void OnClickBackButton()
	{
		SetWindowActive(false);
	}
}
