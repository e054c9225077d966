/*
 * Shows the login package rewards and whether each day has been reached. The grid is rebuilt from
 * LoginReward on every enable. Every path that hides the window goes through SetWindowActive,
 * which shows the advertisement when SetNeedToShowAd was called and then clears the flag.
 */
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowLoginPackage)]
public class WindowLoginPackage : BaseSubWindow
{
	UIGrid _grid;
	GameObject _dayRewardItemPrefab;

	bool _needToShowAd = false;

	UIButton _btnClose;
	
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
		_btnClose = transform.Find("Window/BtnClose").GetComponent<UIButton>();
		EventDelegate.Set(_btnClose.onClick, OnClickClose);
	}
	
	void OnEnable()
	{
		if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowLoginPackage, true);
		
		// Init must come first because it caches the grid and prefab that the rebuild uses.
		Init();
		UpDateLoginPackageItem();
	}
	
	void OnDisable()
	{
		if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowLoginPackage, false);
	}

	public void Init()
	{
		if (_grid == null)
		{
			_grid = transform.Find("Window/RewardItem/Grid").GetComponent<UIGrid>();
		}
		if (_dayRewardItemPrefab == null)
			_dayRewardItemPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/LoginPackageItem");
	}

	public void UpDateLoginPackageItem()
	{
		_grid.DeleteAllChild();

		if (GameManager.instance.playerData.packageReward.LoginReward == null)
			return;

		var loginRewardPackage = GameManager.instance.playerData.packageReward.LoginReward;
		for (int i = 0; i < loginRewardPackage.Reward.Count ; i++)
		{
			GameObject item = NGUITools.AddChild(_grid.gameObject,_dayRewardItemPrefab);
			UILoginPackageItem comp = item.GetComponent<UILoginPackageItem>();
			// A reward counts as reached when its index is below NowDay. For example, NowDay 2
			// marks the first two rewards.
			comp.UpdateLoginPackageData(loginRewardPackage.Reward[i],(loginRewardPackage.NowDay > i));
		}
		_grid.Reposition();
	}

	public override void OnClickBackButton()
	{
		SetWindowActive(false);
	}

	public void SetNeedToShowAd()
	{
		_needToShowAd = true;
	}

	void OnClickClose()
	{
		SetWindowActive(false);
	}

	/// <summary>
	/// Runs the pending advertisement request on every hide, whether from the close button or the
	/// back button. The flag is cleared even if no advertisement was shown.
	/// </summary>
	public override void SetWindowActive(bool _active)
	{
		base.SetWindowActive(_active);

		if (_active == false)
		{
			if (_needToShowAd)
				GameManager.instance.villageController.FirstLogin_TryToShowAdvertisement();

			_needToShowAd = false;
		}	
	}
}
