/*
 * Gathers the asset bundles a coming scene needs, such as party models and equipment, avatars,
 * monsters and their summons, zone sounds, effects and UI bundles, into shared sets and tag lists.
 * A coroutine started by StartToLoad then adds up the size of bundles not yet cached and asks the
 * player before a large download. It downloads each missing bundle in turn while showing progress,
 * loads cached bundles into memory, preloads the listed assets and finally raises the flag that
 * IsDone reports. Callers fill the sets through the GetAssetBundleName* and Add* methods before
 * StartToLoad, and call Reset before collecting for the next load. Awake publishes the singleton
 * Instance, and subclasses supply the status label and message hooks.
 */
using Valtevik;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class UILoadingBase : MonoBehaviour
{
    protected const float PRELOAD_FX_DURATION = 2f;

	/// <summary>
	/// Instantiated once in Awake as a child of this object; Awake must not run while it is unset.
	/// </summary>
	public GameObject m_loadingPrefab;
	protected GameObject m_loadingObj = null;

	/// <summary>
	/// Set by every Awake, so the most recently woken loader wins; cleared in OnDestroy only if it
	/// still points at the destroyed object.
	/// </summary>
	protected static UILoadingBase m_Instance = null;
	public static UILoadingBase Instance
	{
		get{ return m_Instance ;}
	}

	// base methods
	protected bool m_bStartLoad = false;
	/// <summary>
	/// Set to true only as the last step of StartLoadAssetBundles and cleared by StartToLoad and
	/// Reset, so polling IsDone tells whether the current load coroutine has finished.
	/// </summary>
	protected bool m_bIsDone = false;

	/// <summary>
	/// When true, a download over the size threshold starts without the confirmation popup; the
	/// load coroutine sets it back to false at its end, so it covers one load.
	/// </summary>
	public static bool ignoreAskDownloadOnce {get; set;}
	/// <summary>
	/// Every bundle to have ready, dependencies included; a set, so adding the same bundle from
	/// several actors costs nothing.
	/// </summary>
	protected HashSet<string> m_AssetBundleNames = new HashSet<string>();
	/// <summary>
	/// Filled only while the download step proceeds: bundles already in cache but not yet in
	/// memory, which are then loaded in parallel.
	/// </summary>
	protected List<string> m_cachedBundleNames = new List<string>();
	/// <summary>
	/// Maps asset name to the type used to preload it; the first type registered for a name is
	/// kept.
	/// </summary>
	protected Dictionary<string, System.Type> m_PreloadAssetNames = new Dictionary<string, System.Type>();
	/// <summary>
	/// Tag to asset names, without duplicates per tag; GetPreloadFXList and GetPreloadSoundList
	/// read it back.
	/// </summary>
	protected Dictionary<string, List<string>> m_TaggedResNames = new Dictionary<string, List<string>>();
	/// <summary>
	/// Keys of the form "id;level". A key is added before the monster's actions are walked, so a
	/// monster whose actions summon itself, or a summon cycle, stops instead of recursing forever.
	/// </summary>
	protected HashSet<string> m_ProcessedMonsterIds = new HashSet<string>();
	/// <summary>
	/// Each summoned monster's bundle is registered as prevent-unload only the first time it
	/// appears here.
	/// </summary>
	protected HashSet<string> m_SummonAssetBundleNames = new HashSet<string>();

	/// <summary>
	/// The player's answer to the download question; read only after m_responseDownload becomes
	/// true.
	/// </summary>
	protected bool m_proceedDownload = false;
	/// <summary>
	/// The coroutine waits on this; both ConfirmDownload and RefuseDownload set it.
	/// </summary>
	protected bool m_responseDownload = false;
	/// <summary>
	/// Bytes of fully downloaded bundles in this load; with m_totalDownloadSize it drives the
	/// progress percentage.
	/// </summary>
	protected long m_downloadedSize = 0;
	protected long m_totalDownloadSize = 0;

    /// <summary>
    /// Base returns null; subclasses that show a label override it.
    /// </summary>
    protected virtual UILabel loadingInfoLabel { get { return null; } }

	// protected virtual fuctions
	protected virtual void Awake()
	{
		m_Instance = this;

		// Keeps the whole parent (the loading UI root) alive across scene loads;
		// RemoveLoadingScene is what destroys it.
		DontDestroyOnLoad(transform.parent);

		var prefab = m_loadingPrefab;
		m_loadingObj = Instantiate (prefab) as GameObject;
		// Reparenting keeps the world position, so the next two lines restore the prefab's own
		// local position and a unit scale.
		m_loadingObj.transform.parent = this.transform;
		m_loadingObj.transform.localPosition = prefab.transform.localPosition;
		m_loadingObj.transform.localScale = Vector3.one;
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnEnable()
	{
		// Matches this loader's camera to the letterbox viewport each time it is enabled; skipped
		// when either is missing.
		Camera cam = transform.parent.GetComponentInChildren<Camera>();
		if (null != cam && null != LetterBox.instance)
		{
			cam.rect = LetterBox.instance.viewportRect;
		}
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnDestroy()
	{
		// Only the current singleton clears the reference, so destroying an older loader does not
		// drop a newer one.
		if( !GameManager.isShuttingDown && m_Instance == this )
			m_Instance = null;
	}

	/// <summary>
	/// Clears collected names, flags and counters for the next load; it does not stop a coroutine
	/// that is already running.
	/// </summary>
	public virtual void Reset() {
		m_bStartLoad = false;
		m_bIsDone = false;
	
		m_AssetBundleNames.Clear();
		m_cachedBundleNames.Clear();
		m_PreloadAssetNames.Clear();
        m_TaggedResNames.Clear();
		m_ProcessedMonsterIds.Clear();
		m_SummonAssetBundleNames.Clear();

		m_proceedDownload = false;
		m_responseDownload = false;
		m_downloadedSize = 0;
		m_totalDownloadSize = 0;
	}

	/// <summary>
	/// Runs the whole load: size check and question, sequential downloads, parallel cached-bundle
	/// loads, then asset preloads. Outside bundle mode it goes straight to the cached and preload
	/// steps.
	/// </summary>
	protected virtual IEnumerator StartLoadAssetBundles() {
		if (GameManager.IsUsingBundle())
		{
			//// Calculate total download size
			long downloadSize = 0;
			// First pass: only bundles missing from the cache add to the size that the popup and
			// progress use.
			foreach (string assetBundleName in m_AssetBundleNames)
			{
				// If not cached, download.
				if (!ABDownloader.Instance.IsBundleInCache(assetBundleName)) 
				{
					downloadSize += ABDownloader.Instance.GetBundleSize(assetBundleName);
					GLog.Debug.LogError("need to download : " + assetBundleName);
				}
			}
			m_totalDownloadSize = downloadSize;

			//////////////////////////////////////////////////////////////////////////
			// Show download alert popup
			
            if(Application.internetReachability != NetworkReachability.NotReachable && downloadSize > 1024L*1024L)
            {
                if(!ignoreAskDownloadOnce)
                {
                    // The size is shown in megabytes, one decimal place, through GetStrSizeInMB.
                    string msg = string.Format(TableManager.instance.GetStringData("GameUI_Popup_DownloadWarning"), GetStrSizeInMB(downloadSize));
                    PopupManager.instance.ShowTwobuttonPopup(msg, TableManager.instance.GetStringData("GameUI_Common_Yes"), ConfirmDownload, TableManager.instance.GetStringData("GameUI_Common_No"), RefuseDownload);
                }
                else
                {
                    ConfirmDownload();
                }
            }
            else if(Application.internetReachability == NetworkReachability.NotReachable && downloadSize > 0)
            {
                //no network , can't download
                RefuseDownload();
            }
            else
            {
                //data size is 0 , no download
                ConfirmDownload();
            }

            // The coroutine stays here until the popup's buttons, or the direct calls above, set
            // m_responseDownload.
            yield return new WaitUntil(() => m_responseDownload);
			
			//////////////////////////////////////////////////////////////////////////
			// start downloading loop

			if (m_proceedDownload)
			{
				// Second pass over the set: missing bundles are downloaded, cached but unloaded
				// ones go to the in-memory load list, and cached and loaded ones are skipped.
				List<string> downloadFiles = new List<string>();
				//////////////////////////////////////////////////////////////////////////
				//  Extract 'should be download' asset List and add to load item
				foreach (string assetBundleName in m_AssetBundleNames)
				{
					// If not cached, download.
					if (!ABDownloader.Instance.IsBundleInCache(assetBundleName)) 
					{
						downloadFiles.Add(assetBundleName);
					}
					else if (!ABDownloader.Instance.IsBundleLoaded(assetBundleName))
					{
						// Add to cached bundle list to be loaded into memory.
						m_cachedBundleNames.Add(assetBundleName);
					}
				}

				// Download all files in the downloadSet
				for(int i = 0; i < downloadFiles.Count; ++i)
				{
					// Bundles download one after another; the next starts only after the listener
					// has fired for this one.
					string downloadFile = downloadFiles[i];
					long downloadFileSize = ABDownloader.Instance.GetBundleSize (downloadFile);
					bool downloadCompleted = false;
					bool cancelDownloading = false;

					// The callback only flips the local flag captured by the closure; the while
					// loop below polls it every frame.
					ABDownloader.LoadBundleCompleteListener listener
						= delegate(LoadedAssetBundle bundle)
                    {
						downloadCompleted = true;
					};
					bool bKeepInMemory = ABDownloader.Instance.ShouldKeepLoadBundle(downloadFile);
					ABDownloader.Instance.LoadBundleAsync(downloadFile, listener, bKeepInMemory);

					//////////////////////////////////////////////////////////////////////////
					//  check download progress until download completed.
					bool bIsValidWWWProgress = false;
					// Progress is not shown until a reading proves usable: either a first reading
					// strictly between 0 and 0.49, or one that rises above an earlier nonzero
					// reading. Example: readings 0.6 then 0.6 stay hidden, while 0.6 then 0.7 turn
					// display on.
					float lastWWWProgress = 0f;
					while(!downloadCompleted && !cancelDownloading)
					{
						WWW www = null;
						if(!string.IsNullOrEmpty(downloadFile)
						   && ABDownloader.Instance.getDicDownloadingWWWs.TryGetValue(downloadFile, out www))
						{
							// calculate progress from all downloads

							float www_progress = www.progress;

							/// 버전이 아닌 경우에는 %가 초기화 될 때 - 다운로드 에러 팝업이 발생
							/// 캐쉬 기능이 없는 GG의 경우, 진행률 0.5 ~ 1.0 구간을 캐싱 절차로 사용하는 경우가 있음
							/// 유효한 WWW progress의 구간을 계산
							if (!bIsValidWWWProgress)
							{
								if ((www_progress > 0f && www_progress < 0.49f)
									|| (lastWWWProgress > 0f && www_progress > 0f && www_progress > lastWWWProgress))
								{
									bIsValidWWWProgress = true;
								}
							}
							lastWWWProgress = www_progress;

							if (bIsValidWWWProgress)
							{
								// Overall progress counts finished bundles plus the current
								// bundle's share. Example: 3 MB done, a 2 MB bundle at 0.5 and 8
								// MB in total gives 4 MB / 8 MB, shown as "50.00%".
								long curDown = m_downloadedSize + (long)(downloadFileSize*www_progress);
								float rate = Mathf.Clamp01((float)curDown/(float)m_totalDownloadSize) ;
								float pct = Mathf.Clamp(rate * 100f, 0f, 100f);

								string msg = string.Format("downloading ... {0}%", pct.ToString("0.00"));
								SetLoadingStatusMessage(msg);
							}
						}

						// Error during downloading.
						if (ABDownloader.Instance.HaveDownloadingError())
						{
							// The loop exits on its next check after the yield, and the break
							// below skips all remaining bundles.
							cancelDownloading = true;

							PopupManager.instance.ShowOnebuttonPopup(
								"Alert",
								TableManager.instance.GetStringData("GameUI_BadNetworkConnection")
								, TableManager.instance.GetStringData("GameUI_Common_Ok")
								, null);
						}

						yield return null;
					}

					if (!cancelDownloading)
					{
						// Only completed bundles count toward m_downloadedSize, so the next
						// bundle's percentage starts from an accurate base.
						m_downloadedSize += downloadFileSize;
					}
					else
					{
						break;
					}
				}
			}
			else
			{
			    // On refusal, guild room and salon send the player back to the village with a
			    // forced map load; other modes record an "Aborted" download error. In every case
			    // the coroutine then carries on to the cached and preload steps.
			    if(GameManager.instance.currentGameMode == GameManager.GameMode.GUILD_ROOM ||
                    GameManager.instance.currentGameMode == GameManager.GameMode.SALON)
                {
                    VillageModeController.forceLoadMap = true;
                    QuestManager.instance.MoveToVillage();
                }
                else
                {
                    // remain files cannot be downloaded. so enable visible download error item.
                    ABDownloader.Instance.AddDownloadError("Aborted", "Aborted");
                }
            }
		}

		// Preload cached assets

		//////////////////////////////////////////////////////////////////////////
		// Progress status
		ParamLoadCount loadCount = new ParamLoadCount();
		// One shared counter, decremented by each LoadCachedBundle coroutine when it finishes; all
		// loads start at once.
		loadCount.count = m_cachedBundleNames.Count;
		for (int i = 0; i < m_cachedBundleNames.Count;++i)
			StartCoroutine(LoadCachedBundle(m_cachedBundleNames[i], loadCount));

		// Shows the number of assets to preload, or clears the message when there are none.
		if (m_PreloadAssetNames.Count == 0) {
			SetLoadingStatusMessage(string.Empty);
		} else {
			SetLoadingStatusMessage(m_PreloadAssetNames.Count.ToString());
		}

		//////////////////////////////////////////////////////////////////////////
		// Wait until all loaded
		yield return new WaitForSeconds (0.5f);
		// After an initial half-second wait, polls every 0.1 s until every cached bundle load has
		// decremented the counter.
		while (loadCount.count > 0) {
			yield return new WaitForSeconds (0.1f);
		}

		/// preload not in png memory issue
		if (m_PreloadAssetNames.Count > 0) {

			// The counter is reused for the preload step. PreloadAsset decrements before it
			// returns, so the counter is already zero when the foreach ends.
			loadCount.count = m_PreloadAssetNames.Count;
			int w = 0;

			// Pauses once, for half a second, right after the asset at the halfway point. Example:
			// 5 assets give wx = 2, so the pause follows the second asset. With 1 asset wx is 0
			// and w never equals it, so there is no pause.
			int wx = m_PreloadAssetNames.Count / 2;
			foreach (KeyValuePair<string, System.Type> pair in m_PreloadAssetNames) {
				PreloadAsset (pair.Key, pair.Value, loadCount);
				w++;
				if (w == wx) {
                    SetLoadingStatusMessage(w.ToString());
                    //skip some frame
                    yield return new WaitForSeconds (0.5f);
				}
			}

			//////////////////////////////////////////////////////////////////////////
			// Wait until all loaded
			while (loadCount.count > 0) {
				yield return new WaitForSeconds (0.1f);
			}

			SetLoadingStatusMessage ("0");
		}

		// Runs only after all bundles and preloads are through, followed by clearing the one-time
		// skip flag and marking the load done.
		WindowManager.instance.LoadLocalizedAssets ();
        ignoreAskDownloadOnce = false;

        m_bIsDone = true;
    }

    /// <summary>
    /// Subclasses return true to keep InternalAddBundleNameToLoad from registering prevent-unload
    /// bundles.
    /// </summary>
    protected virtual bool IsLoadingTool()
    {
        return false;
    }

    public virtual void OnOrientationChanged()
    {
        // Expects the UIRoot on the same parent that Awake kept alive across scenes.
        UIRoot root = this.transform.parent.GetComponent<UIRoot>();
        RotationManager.Instance.SetUIRootProperties(root);
    }

    /// <summary>
    /// Empty in the base; the load coroutine sends progress text here, so only subclasses that
    /// override it show anything.
    /// </summary>
    public virtual void SetLoadingStatusMessage(string msg) { }
    protected virtual void ResetLoadingStatusMessage() { }

    protected void ConfirmDownload()
    {
        // Setting the response flag as well lets the waiting coroutine continue with downloading.
        m_proceedDownload = true;
        m_responseDownload = true;
    }

    protected void RefuseDownload()
    {
        // Still sets the response flag, so the coroutine continues, but it takes the refusal
        // branch.
        m_proceedDownload = false;
        m_responseDownload = true;
    }

    protected void AddToPreloadList(string assetName, System.Type assetType)
    {
        // In VILLAGE mode the call is ignored, because assets cached by earlier loads are still in
        // memory (see the comment below).
        if (GameManager.instance != null &&
            GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE)
        {
            //타운 진입 시에는 preload 캐싱은 하지 않음.
            //마을 진입전 로딩 시 preload 캐싱 한 목록은 메모리에 남아있기 때문에
            //마을 진입 시 로딩은 하지 않는다.
            return;
        }

        if (!m_PreloadAssetNames.ContainsKey(assetName))
            m_PreloadAssetNames.Add(assetName, assetType);
    }

    public void ForceAddToPreloadList(string assetName, System.Type assetType)
    {
        // Same as AddToPreloadList but without the village-mode skip.
        if (!m_PreloadAssetNames.ContainsKey(assetName))
            m_PreloadAssetNames.Add(assetName, assetType);
    }

    //////////////////////////////////////////////////////////////////////////
    /// base methods
    public void StartToLoad()
    {
        // m_bStartLoad is never cleared when the coroutine ends, so a second load on the same
        // object needs Reset first.
        if (m_bStartLoad)
            return;

        m_bStartLoad = true;
        m_bIsDone = false;
        StartCoroutine(StartLoadAssetBundles());
    }

    protected string GetStrSizeInMB(long size)
    {
        // Example: 1572864 bytes is 1.5 MiB and gives "1.5". Exactly zero bytes gives "0".
        var sizeInMb = (double)size / 1024.0 / 1024.0;

        if (sizeInMb == 0d)
        {
            return "0";
        }

        return sizeInMb.ToString("0.0");
    }

    public void AddAssetNameToLoad_Sound(string assetName, string tag = "")
    {
        // The bundle is queued only when sounds come from bundles, but the tag is recorded either
        // way, so the tagged preload lists stay complete.
        if (GameManager.instance.useBundleSound)
            AddAssetNameToLoad(assetName, true);

        if (!string.IsNullOrEmpty(tag))
            AddTaggedRes(assetName, tag);
    }

    public void AddAssetNameToLoad_FX(string assetName, string tag = "")
    {
        // Same pattern as the sound variant, gated by useBundleFX.
        if (GameManager.instance.useBundleFX)
            AddAssetNameToLoad(assetName, true);

        if (!string.IsNullOrEmpty(tag))
            AddTaggedRes(assetName, tag);
    }

    protected void AddTaggedRes(string assetName, string tag)
    {
        // Creates the list for a tag on first use; later adds skip names that list already holds.
        List<string> resList = null;
        if (m_TaggedResNames.TryGetValue(tag, out resList))
        {
            if (!resList.Contains(assetName))
                resList.Add(assetName);
        }
        else
        {
            resList = new List<string>();
            resList.Add(assetName);
            m_TaggedResNames.Add(tag, resList);
        }
    }

    public List<string> GetTaggedResList(string tag)
    {
        // Returns null for a tag with nothing registered. Otherwise it returns the stored list
        // itself, so changes made by the caller change the stored list.
        List<string> resList = null;
        m_TaggedResNames.TryGetValue(tag, out resList);
        return resList;
    }

    public string[] GetPreloadFXList(bool dragonTutorial)
    {
        // Reads the singleton's tag lists, not necessarily this object's. In dragon-tutorial mode
        // the zone and drop effect lists are left out.
        List<string> fxs = new List<string>();

        List<string> zones = Instance.GetTaggedResList("ZoneEffect");
        List<string> hit = Instance.GetTaggedResList("HitEffect");
        List<string> drop = Instance.GetTaggedResList("DropEffect");
        List<string> preload = Instance.GetTaggedResList("PreloadXml");
        List<string> aggro = Instance.GetTaggedResList("PreloadAction");

        if (!dragonTutorial)
        {
            if (zones != null)
                fxs.AddRange(zones);
            if (drop != null)
                fxs.AddRange(drop);
        }

        if (hit != null)
            fxs.AddRange(hit);

        if (preload != null)
            fxs.AddRange(preload);

        if (aggro != null)
            fxs.AddRange(aggro);

        // Drops empty names and duplicates across tags; the array order is whatever the HashSet
        // enumerates, not the order of the tags.
        HashSet<string> storedData = new HashSet<string>();
        for (int i = 0; i < fxs.Count; ++i)
        {
            if(!string.IsNullOrEmpty(fxs[i]) && !storedData.Contains(fxs[i]))
                storedData.Add(fxs[i]);
        }

        string[] fxsmod = new string[storedData.Count];
        storedData.CopyTo(fxsmod);

        return fxsmod;
    }

    public string[] GetPreloadSoundList()
    {
        // Merges the army action, monster action and hit sound lists, then removes empty names and
        // duplicates as GetPreloadFXList does.
        List<string> sounds = new List<string>();

        List<string> armyAction = Instance.GetTaggedResList("PreloadActionSoundArmy");
        List<string> enemyAction = Instance.GetTaggedResList("PreloadActionSoundMonster");
        List<string> hit = Instance.GetTaggedResList("PreloadHitSound");

        if(armyAction != null)
            sounds.AddRange(armyAction);

        if(enemyAction != null)
            sounds.AddRange(enemyAction);

        if(hit != null)
            sounds.AddRange(hit);

        HashSet<string> storedData = new HashSet<string>();
        for (int i = 0; i < sounds.Count; ++i)
        {
            if(!string.IsNullOrEmpty(sounds[i]) && !storedData.Contains(sounds[i]))
                storedData.Add(sounds[i]);
        }

        string[] soundsmod = new string[storedData.Count];
        storedData.CopyTo(soundsmod);

        return soundsmod;
    }

    public void AddAssetNameToLoad(string assetName, bool preventUnload = false)
    {
        // Empty names are ignored, and outside bundle mode nothing is collected at all.
        if (string.IsNullOrEmpty(assetName))
            return;

        if (!GameManager.IsUsingBundle())
            return;

        // Maps the asset to the bundle that contains it; that bundle and its dependencies are then
        // queued.
        var assetBundleName = ABDownloader.Instance.GetAssetBundleNameOfAsset(assetName);
        AddBundleNameToLoad(assetBundleName, preventUnload);
    }

	public void AddBundleNameToLoad(string assetBundleName, bool preventUnload = false)
	{
		if (!GameManager.IsUsingBundle())
			return;
		
		InternalAddBundleNameToLoad (assetBundleName, preventUnload);

		// Every dependency returned is queued with the same preventUnload flag as the bundle
		// itself.
		string[] dependencies = ABDownloader.Instance.GetAssetBundleDependencies (assetBundleName);
		if (dependencies != null) {
			for (int i = 0; i < dependencies.Length;++i)
			{
				InternalAddBundleNameToLoad (dependencies [i], preventUnload);
			}
		}
	}
	
	protected void InternalAddBundleNameToLoad(string assetBundleName, bool preventUnload)
	{
		// Empty names never enter the set. The prevent-unload registration below is a separate
		// check and runs even for names already in the set.
		if (!string.IsNullOrEmpty(assetBundleName) && !m_AssetBundleNames.Contains(assetBundleName))
			m_AssetBundleNames.Add(assetBundleName);

        if(preventUnload && !IsLoadingTool())
            ABDownloader.Instance.AddPreventUnloadBundleList(assetBundleName);
    }

    public virtual bool IsDone()
	{
		return m_bIsDone;
	}

	protected IEnumerator LoadCachedBundle(string assetBundleName, ParamLoadCount count)
	{
        var bKeepInMemory = ABDownloader.Instance.ShouldKeepLoadBundle(assetBundleName);
        // Waits for the library's cached load to finish before decrementing, so the shared counter
        // tracks completed loads rather than started ones.
        yield return ABDownloader.Instance.CheckCachedBundleAsync(assetBundleName, true, bKeepInMemory);
        count.count--;
    }

	protected void PreloadAsset(string assetName, System.Type assetType, ParamLoadCount count)
	{
		// Only GameObject and AudioClip are actually loaded; other types only decrement the
		// counter.
		if (assetType == typeof(GameObject))
		{
            jRes.LoadData<GameObject>(assetName, "None");
		}
		else if (assetType == typeof(AudioClip))
		{
            jRes.LoadData<AudioClip>(assetName, "None");
        }
		count.count--;
	}

	public void ShowDownloadError_Mission()
	{
		// Pressing OK leads to OnErrorDownload_Mission.
		PopupManager.instance.ShowOnebuttonPopup(
            "ERROR",
            TableManager.instance.GetStringData("GameUI_Popup_Error_Download"),
			TableManager.instance.GetStringData("GameUI_Common_Ok")
			, OnErrorDownload_Mission);
	}

	public void ShowDownloadError_Village()
	{
		PopupManager.instance.ShowOnebuttonPopup(
			"ERROR",
			TableManager.instance.GetStringData("GameUI_Popup_Error_Download")
			,TableManager.instance.GetStringData("GameUI_Common_Ok")
			, OnErrorDownload_Village);
	}

	public void OnErrorDownload_Mission()
	{
		// In normal play the player returns to the village with a forced map load; in simulation
		// mode the nest is left instead.
		if(!GameTestProperty.bSimulationMode)
        {
            VillageModeController.forceLoadMap = true;
            QuestManager.instance.MoveToVillage();
        }
		else
		{
			SimulationManager.instance.ForceLeaveNest(false);
		}
	}

    public void OnErrorDownload_Village()
    {
        // Clears the recorded download error before logging out, so the next loading screen does
        // not find the old error.
        if (GameManager.IsUsingBundle())
        {
            ABDownloader.Instance.ClearDownloadingError();
        }

        GameManager.instance.LogOutAndGotoLogin(true);
    }

    public virtual void RemoveLoadingScene()
	{
        // Windows are restored before the loading root is deactivated and destroyed; popups are
        // cleared and unloading of unused assets is turned back on afterwards.
        WindowManager.instance.RestoreDontDestroyWindow();
		transform.parent.gameObject.SetActive(false);

        UILoadingSelector.tipCategory = LoadingTipTable.CATEGORY.TOWN;

        Destroy(transform.parent.gameObject);

        PopupManager.instance.ClearAll();


        GameManager.instance.SetEnableUnloadUnusedAssets(true);
    }

    protected int GetDefaultPartsId(CharacterClassType type, int equipParts)
    {
        // equipParts is a 1-based slot index into defaultParts. Example: with 5 default parts,
        // slot 5 reads index 4 and slot 6 returns 0, meaning no part.
        if(equipParts > TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(type).defaultParts.Count)
            return 0;

        return TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(type).defaultParts[equipParts-1];
    }

    /// <summary>
    /// Shared by characters and monsters: a null monsterStat means an army character. Collects the
    /// model, equipment, and per-action sounds, effects, summons, hit effects and projectiles.
    /// </summary>
    protected void GetAssetBundleName_ActorObject(ActorObject actorObject, CharacterData characterData, MonsterStat monsterStat, int monsterLevel, FXObject fxObject, bool preventUnload)
    {
        // army OR enemy?
        bool isArmy = true;

        if (monsterStat != null)
            isArmy = false;

        // get depth
        int depth = 0;
        // Example: a classType of 203 gives depth 2, the index into actorDataList. Monsters take
        // their depth from customDepth.
        if (isArmy)
            depth = ((int)characterData.classType % 100) - 1;
        else
            depth = monsterStat.customDepth;

        // get actor data of corresponding depth
        ActorData data;

        // get model name from Unity scene demo data
        string modelName;

        if (isArmy)
        {
            modelName = CharacterData.GetCharacterPrefabName(characterData.mainClassType);
            AddAssetNameToLoad(modelName);

            // Walks every equipment slot up to Boots; an empty slot (id 0) falls back to the class
            // default part before its 3D prefab bundle is queued.
            for (int j = (int)CharacterEquipParts.None; j <= (int)CharacterEquipParts.Boots; ++j)
            {
                if (j == (int)CharacterEquipParts.None)
                    continue;

                int partsId = 0;

                if (characterData.nestSimulated)
                    partsId = characterData.GetNestEquipItem(((CharacterEquipParts)j));
                else
                    partsId = characterData.GetEquipItemID((CharacterEquipParts)j);

                if (partsId == 0)
                    partsId = GetDefaultPartsId(characterData.classType, j);

                EquipData data_equip = GameManager.instance.playerData.GetEquipData(partsId);
                if (data_equip != null && data_equip.equipBaseTable != null)
                {
                    AddAssetNameToLoad(data_equip.equipBaseTable.item3dPrefabPath);
                }
            }
        }
        else
        {
            string path = string.Format("Units/Enemy/{0}", monsterStat.monsterPrefab);
            AddAssetNameToLoad(path, preventUnload);
        }

        //////////////////////////////////////////////////////////////////////////
        // Create list of use skills to prevent loading unnecessary skill animations.
        HashSet<string> UseSkillKindList = new HashSet<string>();
        // Collects the animation kinds that the hero's skills, attribute skills and special skill
        // actually use; the action loop below uses this set to filter out unused skill animations.
        if (isArmy)
        {
	        for (int i = 0; i < characterData.skillDataList.Count; i++)
	        {
	            //////////////////////////////////////////////////////////////////////////
	            // We consider all skills of a hero when adding animations.
	            // when character data is loaded.
	
	            BaseSkillTableData baseSkillTableData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(characterData.classType, characterData.skillDataList[i].baseSkillId);
	            if (baseSkillTableData == null)
	                continue;
	
	            for (int j = 0; j < baseSkillTableData.aniKindList.Count; ++j)
	            {
	                string ani = baseSkillTableData.aniKindList[j];
	                if (!string.IsNullOrEmpty(ani) && !UseSkillKindList.Contains(ani))
	                    UseSkillKindList.Add(ani);
	            }
	
	            for (int j = 0; j < baseSkillTableData.attributeSkillList.Count; ++j)
	            {
	                int attrSkillId = baseSkillTableData.attributeSkillList[j];
	                AttributeSkillTableData attrSkillTableData = TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(characterData.classType, attrSkillId);
	                if (attrSkillTableData == null)
	                    continue;
	
	                if (!string.IsNullOrEmpty(attrSkillTableData.changeAniName) && !UseSkillKindList.Contains(attrSkillTableData.changeAniName))
	                    UseSkillKindList.Add(attrSkillTableData.changeAniName);
	            }
	
	            int specialSkillId = characterData.playerStat.specialSkillID;
	            SpecialSkillData specialSkillData = TableManager.instance.GetTable<SkillTable>().GetSpecialSkillData(characterData.classType, specialSkillId);
	            if (specialSkillData != null && !string.IsNullOrEmpty(specialSkillData.aniKind) && !UseSkillKindList.Contains(specialSkillData.aniKind))
	                UseSkillKindList.Add(specialSkillData.aniKind);
	
	        }
		}

        // An out-of-range depth stops here, after the model and equipment are queued but before
        // any action assets are collected.
        if (depth < 0 || depth >= actorObject.actorDataList.Count)
            return;

        // get custom actor data
        data = actorObject.actorDataList[depth];

        // load animation data for each ActionKind
        for (int j = data.actionList.Count - 1; j >= 0; j--)
        {
            ActorAction action = data.actionList[j];

            // For army characters, action kinds of 600 and above are loaded only if a skill in the
            // set above uses them; monsters load every action.
            if (isArmy && (int)action.aniKind >= 600 && !UseSkillKindList.Contains(action.aniKind.ToString()))
            {
                // 사용하지 않는 전투 스킬 동작이라면 로딩하지 않음.
                continue;
            }

            // Army effects are tagged for the action preload list. Monster effects stay untagged,
            // so they are queued for download but never reach the tag lists.
            string tag_fx = string.Empty;
            if (isArmy)
                tag_fx = "PreloadAction";

            string tag_sound = string.Empty;
            if (isArmy)
                tag_sound = "PreloadActionSoundArmy";
            else
                tag_sound = "PreloadActionSoundMonster";

            // 임팩트 때 사운드 & effect
            for (int k = action.attackList.Count - 1; k >= 0; k--)
            {
                ActorAttack attack = action.attackList[k];
                for (int l = 0; l < attack.combineAttackData.Count; l++)
                {
                    if (attack.combineAttackData[l].soundName.Length > 0)
                        AddAssetNameToLoad_Sound(attack.combineAttackData[l].soundName, tag_sound);
                    if (attack.combineAttackData[l].effectObject.name.Length > 0)
                        AddAssetNameToLoad_FX(attack.combineAttackData[l].effectObject.name, tag_fx);
                }
            }

            // 액션 소환
            if (GameManager.instance.useBundleMonster)
            {
                // Summons recurse into GetAssetBundleName_Monster with isSummon true; the
                // processed-id set prevents repeats.
                for (int k = action.summonList.Count - 1; k >= 0; k--)
                {
                    ActorSummon actorSummon = action.summonList[k];
                    if (!string.IsNullOrEmpty(actorSummon.monsterId))
                        GetAssetBundleName_Monster(actorSummon.monsterId, monsterLevel, true);
                }
            }


            // 액션 이펙트
            for (int k = action.effectList.Count - 1; k >= 0; k--)
            {
                EffectInfo effect = action.effectList[k];
                if (effect.effectObject.name.Length > 0)
                    AddAssetNameToLoad_FX(effect.effectObject.name, tag_fx);
            }


            // 히트 이펙트
            {
                ElementalType elementalType = ElementalType.VOID;
                if (isArmy)
                    elementalType = characterData.cachedMainWeaponElementalType;
                else
                    elementalType = monsterStat.elementalType;
                // Hit effects use the element of the character's main weapon, or the monster's own
                // element.
                GetAssetBundleName_FXObject(fxObject, action.aniKind, depth, isArmy, elementalType);
            }

            // 투사체
            for (int k = action.projectileList.Count - 1; k >= 0; k--)
            {
                ActorProjectile projectile = action.projectileList[k];
                string prefabName = projectile.name;

                // Elemental projectiles are renamed by the character's weapon element. Monsters
                // have no characterData here and keep the base name.
                if (projectile.action == AniIdKind.PROJECTILE_ELEMENTAL)
                {
                    if (characterData != null)
                        prefabName = StaticFunction.GetPrefabNameByElementalType(projectile.name, characterData.cachedMainWeaponElementalType);
                }

                if (!string.IsNullOrEmpty(prefabName))
                    AddAssetNameToLoad_FX(prefabName, tag_fx);
            }

            // 액션 사운드
            for (int k = action.soundList.Count - 1; k >= 0; k--)
            {
                ActorSound sound = action.soundList[k];
                if (sound.soundName.Length > 0)
                    AddAssetNameToLoad_Sound(sound.soundName, tag_sound);
            }
        }
    }

    /// <summary>
    /// Queues the effects of the FX actions that match actionKind at the given depth. An empty or
    /// missing FX object adds nothing.
    /// </summary>
    protected void GetAssetBundleName_FXObject(FXObject fxObject, ActionKind actionKind, int depth, bool isArmy, ElementalType elemType)
    {
        if (fxObject == null || fxObject.fxDataList == null || fxObject.fxDataList.Count == 0)
            return;

        int depthIndex = 0;
        // A depth beyond the FX list falls back to entry 0. Example: 3 entries and depth 5 read
        // entry 0.
        if (depth < fxObject.fxDataList.Count)
            depthIndex = depth;
        FXData fxData = fxObject.fxDataList[depthIndex];

        for (int i = fxData.actionList.Count - 1; i >= 0; i--)
        {
            FXAction fxAction = fxData.actionList[i];
            if (fxAction.aniKind == actionKind)
            {
                for (int j = fxAction.effectList.Count - 1; j >= 0; j--)
                {
                    EffectInfo effect = fxAction.effectList[j];
                    if (effect.effectObject.name.Length > 0)
                    {
                        string effectName;
                        // Elemental effect names are resolved against the given element before
                        // they are queued.
                        if (effect.action == AniIdKind.EFFECT_ELEMENTAL ||
                            effect.action == AniIdKind.EFFECT_RANGE_ELEMENTAL)
                        {
                            effectName = StaticFunction.GetPrefabNameByElementalType(effect.effectObject.name, elemType);
                        }
                        else
                        {
                            effectName = effect.effectObject.name;
                        }

                        if (isArmy)
                            AddAssetNameToLoad_FX(effectName, "PreloadAction");
                        else
                            AddAssetNameToLoad_FX(effectName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads the character's actor and FX JSON from the actor folder named after its model,
    /// collects its action assets, then queues each avatar part except the decorative weapon.
    /// </summary>
    public void GetAssetBundleName_CharacterData(CharacterData characterData, PlayerData playerData = null)
    {
        if (characterData != null)
        {
            string modelName = CharacterData.GetCharacterPrefabName(characterData.mainClassType);
            string objectName = PathUtility.GetObjectName(modelName);
            string path = System.IO.Path.Combine(PathUtility.ACTOR_PATH_NAME, objectName);
            ActorObject actorObject = jRes.LoadJson<ActorObject>(string.Format("{0}/{1}", path, objectName));
            FXObject fxObject = jRes.LoadJson<FXObject>(string.Format("{0}/{1}_FX", path, objectName));
            GetAssetBundleName_ActorObject(actorObject, characterData, null, 0, fxObject, false);

            //Skip weapon part for parts_avatar
            for (int j = (int)CharacterAvatarParts.Hat; j <= (int)CharacterAvatarParts.Tail; ++j)
            {
                if (j == (int)CharacterAvatarParts.DecoWeapon)
                    continue;

                int itemId = characterData.GetAvatarItemID((CharacterAvatarParts)j);

                if (itemId != 0)
                {
                    AvatarData avatarData = null;
                    // The given PlayerData is used for avatar lookup, as for PVP characters;
                    // without one, the local player's data is used.
                    if (playerData != null)
                    {
                        avatarData = playerData.GetAvatarData(itemId);
                    }
                    else
                    {
                        avatarData = GameManager.instance.playerData.GetAvatarData(itemId);
                    }

                    if (avatarData != null && avatarData.avatarTable != null)
                    {
                        string itemName = avatarData.avatarTable.item3dPrefabPath;
                        // Queues into the singleton, not necessarily this object.
                        Instance.AddAssetNameToLoad(itemName);
                    }
                }
            }
        }
    }

    protected void GetAssetBundleName_ZoneData_SpawnGroupList(List<Valtevik.SpawnGroup> sgList, int monsterLevel)
    {
        // Every monster in every spawn group is processed at the same level; duplicates are
        // dropped inside GetAssetBundleName_Monster.
        foreach (Valtevik.SpawnGroup spawnGroup in sgList)
        {
            var monsterInfos = spawnGroup.monsterInfos;

            for (int i = 0; i < monsterInfos.Count;++i)
                GetAssetBundleName_Monster(monsterInfos[i].monsterId, monsterLevel, false);
        }
    }

    public void GetAssetBundleName_Monster(string monsterId, int monsterLevel, bool isSummon = false)
    {
        // Example: id "A" at level 12 gives the key "A;12", so the same monster at another level
        // is processed separately.
        string monsterUID = monsterId + ";" + monsterLevel;
        if (m_ProcessedMonsterIds.Contains(monsterUID))
            return;
        m_ProcessedMonsterIds.Add(monsterUID);

        bool preventUnload = false;

        MonsterStat monsterStat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(monsterId, monsterLevel);

        if (monsterStat == null)
            return;

        if (string.IsNullOrEmpty(monsterStat.monsterPrefab))
            return;

        // Summoned monsters' bundles are kept loaded, since a summon can appear long after the
        // loading screen.
        if (isSummon)
        {
            //대상 몬스터 프리팹 이름으로 어셋 번들 이름 구하기
            string filename = string.Format("Units/Enemy/{0}", monsterStat.monsterPrefab);
            string assetBundleName = ABDownloader.Instance.GetAssetBundleNameOfAsset(filename);
            if (!string.IsNullOrEmpty(assetBundleName))
            {
                if (!m_SummonAssetBundleNames.Contains(assetBundleName))
                {
                    m_SummonAssetBundleNames.Add(assetBundleName);
                    ABDownloader.Instance.AddPreventUnloadBundleList(assetBundleName);
                }
            }
        }

        string objectName = PathUtility.GetObjectName(monsterStat.monsterPrefab);
        // The JSON folder and file use only the first path segment of the prefab. Example:
        // "Boss/Dragon" reads ACTOR_PATH_NAME/Boss/Boss.
        string[] names = monsterStat.monsterPrefab.Split('/');
        string monserPrefabMainName = names[0];
        string path = System.IO.Path.Combine(PathUtility.ACTOR_PATH_NAME, monserPrefabMainName);

        bool loadSync = false;
        // JSON is read synchronously until the tables have been loaded asynchronously.
        if (!GameManager.instance.loadedTablesAsync)
            loadSync = true;
        string jsonPath = string.Format("{0}/{1}", path, monserPrefabMainName);
        ActorObject actorObject = jRes.LoadJson<ActorObject>(jsonPath, loadSync);
        FXObject fxObject = jRes.LoadJson<FXObject>(string.Format("{0}/{1}_FX", path, objectName), loadSync);
        if (actorObject != null)
        {
            GetAssetBundleName_ActorObject(actorObject, null, monsterStat, monsterLevel, fxObject, preventUnload);
        }
        else
        {
            // Without actor JSON, only the monster prefab itself is queued; its action effects and
            // sounds are not collected.
            GLog.Debug.LogError(string.Format("ERROR! Actor Json file not found! path = {0}.json", jsonPath));

            string path2 = string.Format("Units/Enemy/{0}", monsterStat.monsterPrefab);
            AddAssetNameToLoad(path2, preventUnload);
        }
    }

	// 실제 존을 진입하는 함수 이전에, 미리 몬스터와 리소스를
	// 채집하여 로딩 처리를 예정 하도록 하옵니다.
	public void GetAssetBundleName_ZoneData(ZoneData zoneData, int monsterLevel) 
	{
		// Queues the zone's music and ambience, then the monsters of its defense and regular spawn
		// groups.
		if (!string.IsNullOrEmpty(zoneData.bgm))
			AddAssetNameToLoad(zoneData.bgm);
		
		if (!string.IsNullOrEmpty(zoneData.amb))
			AddAssetNameToLoad(zoneData.amb);
		
		GetAssetBundleName_ZoneData_SpawnGroupList(zoneData.defenseSpawnGroupList, monsterLevel);
		GetAssetBundleName_ZoneData_SpawnGroupList(zoneData.spawnGroupList, monsterLevel);
	}

	public void GetAssetBundleNames_MissionClearQuest(bool createPlayer)
	{
		var playerData = GameManager.instance.playerData;

		if (createPlayer)
		{
			// Covers party positions 0 to 3.
			for (int i = 0; i < 4; ++i)
			{
				var characterData = playerData.GetCharacterDataByPartyPosition(i);
				GetAssetBundleName_CharacterData(characterData);
			}
		}

		// All zones of the running mission use the current quest's monster level.
		int monsterLevel = GameManager.instance.questManager.GetCurrentQuestMonsterLevel();

		if (QuestManager.instance.processMissionInfo != null)
		{
			foreach(ZoneData zoneData in QuestManager.instance.processMissionInfo.zoneDataList)
				GetAssetBundleName_ZoneData(zoneData, monsterLevel);
		}
	}

	public void GetAssetBundleNames_MissionClearQuest(PVPInfo pvpInfo)
	{
		// Builds temporary CharacterData from each side's JSON and passes that side's PlayerData,
		// so avatars come from the opponent's data rather than the local player's.
		for (int i = 0; i < pvpInfo.allyCharacterJsonList.Count; ++i)
		{
			CharacterData characterData = new CharacterData ();
			characterData.LoadCharacterData(pvpInfo.allyCharacterJsonList [i].CharacterData, pvpInfo.allyCharacterJsonList [i].PlayerData);
			GetAssetBundleName_CharacterData (characterData, pvpInfo.allyCharacterJsonList [i].PlayerData);
		}

		for (int i = 0; i < pvpInfo.enemyCharacterJsonList.Count; ++i) 
		{
			CharacterData characterData = new CharacterData ();
			characterData.LoadCharacterData (pvpInfo.enemyCharacterJsonList [i].CharacterData, pvpInfo.enemyCharacterJsonList [i].PlayerData);
			GetAssetBundleName_CharacterData (characterData, pvpInfo.enemyCharacterJsonList [i].PlayerData);
		}
	}

    public void GetAssetBundleNames_ZoneEffect()
    {
        // A fixed set of portal and direction effects, tagged for GetPreloadFXList unless it runs
        // in dragon-tutorial mode.
        string tag = "ZoneEffect";
        AddAssetNameToLoad_FX("FX/FX_Prefab/Environment/fx_env_Portal_01_Open", tag);
        AddAssetNameToLoad_FX("FX/FX_Prefab/Environment/fx_env_portal_01_Close", tag);
        AddAssetNameToLoad_FX("FX/FX_Prefab/Environment/fx_env_portal_boss", tag);
        AddAssetNameToLoad_FX("FX/FX_Prefab/Environment/fx_env_portal_close", tag);
        AddAssetNameToLoad_FX("FX/FX_Prefab/UI/Player_Direcrion", tag);
    }

    public void GetAssetBundleNames_HitEffect()
    {
        string tag = "HitEffect";

        //result star
        AddAssetNameToLoad_FX("FX/FX_Prefab/UI/FX_Resultstar_effect", tag);
        //스킬 변경
        AddAssetNameToLoad_FX("FX/FX_Prefab/UI/FX_UI_SkillChange", tag);
        //일섬연타
        AddAssetNameToLoad_FX("FX/FX_Prefab/UI/FX_UI_Charge_HUD", tag);

        // Starts at 1, so value 0 of HitEffectType is not queued; MAX itself is excluded.
        for (int i = 1; i < (int)HitEffectType.MAX; ++i)
        {
            HitEffectType effectType = (HitEffectType)i;
            string prefab = Game3DObject.GetHitEffectPrefab(effectType);
            AddAssetNameToLoad_FX(prefab, tag);
        }
    }

    public void GetAssetBundleNames_HitSound()
    {
        List<string> hitSndNames = new List<string>();
        hitSndNames.Add("Sound/Hit/Hit_Elemental_Fire");
        hitSndNames.Add("Sound/Hit/Hit_Elemental_Ice");
        hitSndNames.Add("Sound/Hit/Hit_Elemental_Wind");
        hitSndNames.Add("Sound/Hit/Hit_Elemental_Light");
        hitSndNames.Add("Sound/Hit/Hit_Elemental_Dark");
        hitSndNames.Add("Sound/Hit/Hit_Material_Flesh");
        hitSndNames.Add("Sound/Hit/Hit_Material_Iron");
        hitSndNames.Add("Sound/Hit/Hit_Material_Wood");
        hitSndNames.Add("Sound/Hit/Hit_Material_Bone");
        hitSndNames.Add("Sound/Hit/Hit_Material_Stone");

        for (int i = 0; i < hitSndNames.Count; i++)
        {
            // Keeps only the last path segment. Example: "Sound/Hit/Hit_Elemental_Fire" becomes
            // "Hit_Elemental_Fire", and a "_Critical" variant is queued for each.
            string[] splts = hitSndNames[i].Split('/');
            hitSndNames[i] = splts[splts.Length - 1];
        }

        string tag = "PreloadHitSound";

        for (int i = 0; i < hitSndNames.Count; ++i)
        {
            AddAssetNameToLoad_Sound(hitSndNames[i], tag);
            AddAssetNameToLoad_Sound(hitSndNames[i] + "_Critical", tag);
        }
        // These two are queued with their full paths, unlike the names above.
        AddAssetNameToLoad_Sound("Sound/Hit/Hit_Normal", tag);
        AddAssetNameToLoad_Sound("Sound/Hit/Hit_Critical", tag);
    }

    public void DisableAudioListener()
    {
        // Only an AudioListener on the parent itself is disabled; nothing happens if there is
        // none.
        AudioListener audioListener = transform.parent.GetComponent<AudioListener>();
        if (audioListener != null)
            audioListener.enabled = false;
    }

    public IEnumerator LoadDataAssetBundles()
    {
        string filename = "data_tables.unity3d";
        // Loads the two data bundles one after the other, and marks each one prevent-unload only
        // after it has loaded.
        yield return ABDownloader.Instance.CheckCachedBundleAsync(filename, true, false);
        ABDownloader.Instance.AddPreventUnloadBundleList(filename);

        filename = "data_aidata.unity3d";
        yield return ABDownloader.Instance.CheckCachedBundleAsync(filename, true, false);
        ABDownloader.Instance.AddPreventUnloadBundleList(filename);
    }

    protected void GetPreloadInXmlElement(XmlElement node, List<string> preloadList)
    {
        // Collects the text of each direct child element named "fx"; children whose first node is
        // not text are skipped, and duplicates are dropped.
        for (int i = 0; i < node.ChildNodes.Count; ++i)
        {
            XmlElement node2 = node.ChildNodes.Item(i) as XmlElement;
            if (node2 != null && node2.Name == "fx")
            {
                XmlText text = node2.FirstChild as XmlText;
                if (text != null)
                {
                    string preloadFile = text.Value;
                    if (!preloadList.Contains(preloadFile))
                        preloadList.Add(preloadFile);
                }
            }
        }
    }

    protected bool FindClassInParty(string className)
    {
        var playData = GameManager.instance.playerData;

        // Only characters with a party position of 0 or more count; the class enum's name is
        // compared with the given string.
        for (int i = 0; i < playData.characterDataList.Count; ++i)
        {
            if (playData.characterDataList[i].partyPosition < 0)
                continue;

            if (playData.characterDataList[i].mainClassType.ToString() == className)
            {
                return true;
            }
        }

        return false;
    }

    public void GetAssetBundleNames_Preload()
    {
        List<string> preloadList = new List<string>();

        TextAsset textAsset = Resources.Load("preload_list", typeof(TextAsset)) as TextAsset;
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, XmlDocument does not fetch external resources such as DTDs while
        // parsing.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(textAsset.text);
        // The root is taken as the document's last child; each of its elements is a group selected
        // by its "name" attribute.
        XmlElement node = xmlDoc.LastChild as XmlElement;
        for (int i = 0; i < node.ChildNodes.Count; ++i)
        {
            XmlElement node2 = node.ChildNodes.Item(i) as XmlElement;

            // The "Default" group is always used, the dragon battle group only in that mode, and a
            // group named after a class only when that class is in the party.
            if (GameManager.instance.currentGameMode == GameManager.GameMode.DRAGON_TUTORIAL_IS_DEPRECATED && node2 != null && node2.GetAttribute("name") == "DragonBattle")
            {
                GetPreloadInXmlElement(node2, preloadList);
            }
            else if (node2 != null && node2.GetAttribute("name") == "Default")
            {
                GetPreloadInXmlElement(node2, preloadList);
            }
            else if (node2 != null && FindClassInParty(node2.GetAttribute("name")) )
            {
                GetPreloadInXmlElement(node2, preloadList);
            }
        }

        string tag = "PreloadXml";
        // All collected names go out as FX under the PreloadXml tag, which GetPreloadFXList
        // includes.
        for (int j = 0; j < preloadList.Count; ++j)
            AddAssetNameToLoad_FX(preloadList[j], tag);
    }

    public HashSet<string> GetAssetBundleList()
	{
		// Returns the live set, not a copy; changes by the caller affect the coming load.
		return m_AssetBundleNames;
	}

    public void AddUIBundles()
    {
        // UI bundles are kept from unloading except when loading in VILLAGE mode.
        bool bTrakcer = true;
        if (GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE)
        {
            bTrakcer = false;
        }
        AddBundleNameToLoad("ui_background.unity3d", bTrakcer);
        AddBundleNameToLoad("ui_scenario_background.unity3d", bTrakcer);
        AddBundleNameToLoad("ui_scenario_illust.unity3d", bTrakcer);
        AddBundleNameToLoad("ui_textures_01.unity3d", bTrakcer);
        AddBundleNameToLoad("ui_textures_02.unity3d", bTrakcer);
        AddBundleNameToLoad("ui_textures_03.unity3d", bTrakcer);
        AddBundleNameToLoad("ui_textures_04.unity3d", bTrakcer);
        AddBundleNameToLoad("ui_atlas_01.unity3d", bTrakcer);
        AddBundleNameToLoad("ui_atlas_02.unity3d", bTrakcer);
        AddBundleNameToLoad("ui_atlas_03.unity3d", bTrakcer);
        AddBundleNameToLoad("ui_small_textures.unity3d", bTrakcer);
    }

    protected void GetMonserPrefabNames_ZoneData_SpawnGroupList(List<string> monsterPrefabNames, List<Valtevik.SpawnGroup> sgList, int monsterLevel)
    {
        foreach (Valtevik.SpawnGroup spawnGroup in sgList)
        {
            var monsterInfos = spawnGroup.monsterInfos;
            for(int i=0; i<monsterInfos.Count;++i)
            {
                // to load actorObject info, monster prefab has to be extracted.
                MonsterStat monsterStat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(monsterInfos[i].monsterId, monsterLevel);
                // Builds the same "Units/Enemy/" path that the monster bundles use, deduplicated
                // in the given list.
                string fileName = string.Format("Units/Enemy/{0}", monsterStat.monsterPrefab);
                if(!string.IsNullOrEmpty(fileName) && !monsterPrefabNames.Contains(fileName))
                    monsterPrefabNames.Add(fileName);
            }
        }
    }

    public List<string> GetZoneMonserPrefabNames()
    {
        List<string> monsterPrefabNames = new List<string>();

        int monsterLevel = GameManager.instance.questManager.GetCurrentQuestMonsterLevel();

        // The mission check guards the lookup, but the spawn groups come from the current zone
        // only.
        if (QuestManager.instance.processMissionInfo != null)
        {
            GetMonserPrefabNames_ZoneData_SpawnGroupList(monsterPrefabNames, QuestManager.instance.currentZoneData.defenseSpawnGroupList, monsterLevel);
            GetMonserPrefabNames_ZoneData_SpawnGroupList(monsterPrefabNames, QuestManager.instance.currentZoneData.spawnGroupList, monsterLevel);
        }

        return monsterPrefabNames;
    }

    public virtual List<Object> GetUnloadAssets()
    {
        // Base has nothing to unload; subclasses override it.
        return new List<Object>();
    }

    /// <summary>
    /// A class rather than an int so that every coroutine decrements the one shared counter instead
    /// of its own copy.
    /// </summary>
    public class ParamLoadCount {
        public int count;
    }
}
