/*
 * A loading screen that first asks the bundle downloader to check cached copies of any
 * loading-screen bundles not yet loaded, then runs the base setup and caches its labels, textures,
 * logo, blind sprite and effect object from fixed paths under m_loadingObj. On each orientation
 * change one loading tip is reused, the layout switches between landscape and portrait positions,
 * and the effect is rescaled to the UI root height. Status messages go to the info label. On
 * removal the list of assets to unload is gathered before the base removal and passed to
 * GameManager after it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UILoading : UILoadingBase
{
	public UIAtlas m_loadingAtlas;

	UITexture titleImage;
	UISprite blindImage;
	UITexture tipImage;
	GameObject tipImageGroup;
	UILabel titleLabel;
	UILabel tipLabel;
	UILabel _loadingInfoLabel;
	GameObject loadingFX;
	LoadingTipTable.LoadingTipData loadingTipData;

	protected override UILabel loadingInfoLabel
	{
		get
		{
			return _loadingInfoLabel;
		}
	}

	public override void Reset()
	{
		base.Reset();
	}

	/// <summary>
	/// Responsible for garbage colloection. Because of it, GC will be happened in next GC collecting turn.
	/// It will cause shortage of memory.
	/// Because of it, should clear all reference.
	/// </summary>
	protected override void OnDestroy()
	{
		loadingTipData = null;
		base.OnDestroy();
	}

	protected override void Awake()
	{
		// Each bundle that is not yet loaded is passed to CheckCachedBundle, and this happens
		// before base.Awake runs.
		if (GameManager.IsUsingBundle())
		{
			string[] loadingBundleTargets = GameUtility.GetBundleNamesForUILoading();

			for (int i = 0; i < loadingBundleTargets.Length; ++i)
			{
				if (ABDownloader.Instance.IsBundleLoaded(loadingBundleTargets[i]) == false)
				{
					ABDownloader.Instance.CheckCachedBundle(loadingBundleTargets[i]);
				}
			}
		}

		base.Awake();

		// Every lookup below reads m_loadingObj after base.Awake. If a child path is not found,
		// Find returns null and the chained GetComponent or gameObject call throws.
		tipLabel = m_loadingObj.transform.Find("Loading Image/Label_Tip").GetComponent<UILabel>();
		titleLabel = m_loadingObj.transform.Find("Loading Image/Label_Title").GetComponent<UILabel>();

		_loadingInfoLabel = m_loadingObj.transform.Find("Loading Image/Label_Info").GetComponent<UILabel>();
		_loadingInfoLabel.text = string.Empty;
		tipImageGroup = m_loadingObj.transform.Find("Loading Image/TipImageGroup").gameObject;
		tipImage = tipImageGroup.transform.Find("Bg_Loading").GetComponent<UITexture>();

		titleImage = m_loadingObj.transform.Find("Loading Image/GameLogo").GetComponent<UITexture>();
		blindImage = m_loadingObj.transform.Find("Loading Image/Blind").GetComponent<UISprite>();
		loadingFX = m_loadingObj.transform.Find("Loading Image/FX_loading_cha_W").gameObject;

		OnOrientationChanged();
	}

	public override void SetLoadingStatusMessage(string msg)
	{
		loadingInfoLabel.text = msg;
	}

	protected override void ResetLoadingStatusMessage()
	{
		loadingInfoLabel.text = string.Empty;
	}

	public override void OnOrientationChanged()
	{
		base.OnOrientationChanged();

		// The tip is fetched only while the field is null, so later rotations keep the same tip.
		// If the table returns null, the labels and image are left as they were.
		if (loadingTipData == null)
		{
			loadingTipData = TableManager.instance.GetTable<LoadingTipTable>().GetLoadingTipData(UILoadingSelector.GetTipCategory());
		}

		if (loadingTipData != null)
		{
			tipLabel.SetTextByLocalizedString(loadingTipData.DescriptionID);
			titleLabel.SetTextByLocalizedString(loadingTipData.TipTitleID);

			// The texture path is the fixed LoadingImg folder followed by the tip's ImageName.
			var imagePath = string.Format("Textures/M4_Textures/UITextures/LoadingImg/{0}", loadingTipData.ImageName);
			tipImage.mainTexture = jRes.LoadData_UI<Texture>(imagePath);
			jRes.FreeData(imagePath, "UI");
		}

		// Landscape hides the logo and right-aligns the info label at x 635. Portrait shows the
		// logo and centres the label lower, at y -580. The tip label, logo position and tip group
		// position are the same in both.
		if (RotationManager.Instance.isLandscape)
		{
			tipLabel.transform.localPosition = new Vector3(0, -310f); ;

			_loadingInfoLabel.pivot = UIWidget.Pivot.Right;
			_loadingInfoLabel.alignment = NGUIText.Alignment.Right;
			_loadingInfoLabel.transform.localPosition = new Vector3(635f, -238);
			titleImage.transform.localPosition = new Vector3(0, 480f);
			titleImage.gameObject.SetActive(false);
			tipImageGroup.transform.localPosition = new Vector3(0, 0);
			loadingFX.transform.localPosition = new Vector3(-740, -310);
		}
		else
		{
			tipLabel.transform.localPosition = new Vector3(0, -310f); ;

			_loadingInfoLabel.pivot = UIWidget.Pivot.Center;
			_loadingInfoLabel.alignment = NGUIText.Alignment.Center;
			_loadingInfoLabel.transform.localPosition = new Vector3(0f, -580f);
			titleImage.transform.localPosition = new Vector3(0, 480f);
			titleImage.gameObject.SetActive(true);
			tipImageGroup.transform.localPosition = new Vector3(0, 0);
			loadingFX.transform.localPosition = new Vector3(-180, -480);
		}
		SetLoadingEffectScale();
	}

	void SetLoadingEffectScale()
	{
		if (loadingFX == null)
		{
			return;
		}

		// The scale is 720 divided by the UI root height, so a height of 1440 gives 0.5. It is
		// applied evenly on all three axes to the effect's first child.
		var scaleScreen = 720f / RotationManager.Instance.uirootHeight;
		loadingFX.transform.GetChild(0).localScale = new Vector3(scaleScreen, scaleScreen, scaleScreen);
	}

	public override List<UnityEngine.Object> GetUnloadAssets()
	{
		var unloadAssetList = new List<UnityEngine.Object>();

		return unloadAssetList;
	}

	public override void RemoveLoadingScene()
	{
		// As GetUnloadAssets is written, this list is empty.
		var unloadAssetList = GetUnloadAssets();

		base.RemoveLoadingScene();

		GameManager.instance.UnloadAssets(unloadAssetList);
	}
}
