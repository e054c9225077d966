/*
 * Shows a chapter's star progress. It counts the cleared stars across the chapter's quests, fills
 * a gauge and a label with that count, and places reward boxes along the gauge at positions
 * proportional to each reward's star threshold. Reward boxes are created lazily from a prefab and
 * cached by reward ID. Each refresh hides all cached boxes and shows only those in the current
 * list. A box shows one of three states: claimed, claimable or not reached. A claimable box's
 * button sends a claim request, and the response handler marks the reward as taken, adds the
 * received equipment and avatars to player data, redraws that box and opens a reward window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StageStarCountReward : MonoBehaviour
{
    /// <summary>
    /// The gauge slider is looked up under this transform on first access and cached after that.
    /// </summary>
    private UISlider _gaugeSlider;
    public UISlider gaugeSlider
    {
        get
        {
            if (_gaugeSlider == null)
            {
                _gaugeSlider = transform.Find("Gauge").GetComponent<UISlider>();
            }
            return _gaugeSlider;
        }
    }

    /// <summary>
    /// Holds the container that reward boxes are parented to.
    /// </summary>
    private GameObject _itemBoxObj;
    public GameObject itemBoxObj
    {
        get
        {
            // The container's children are destroyed only on this first lookup, so placeholder
            // children are cleared before any box is added, while boxes added later survive every
            // following access.
            if (_itemBoxObj == null)
            {
                _itemBoxObj = transform.Find("ItemBox").gameObject;
                NGUITools.DestroyChildren(_itemBoxObj.transform);
            }
            return _itemBoxObj;
        }
    }

    private UILabel _starCountLabel;
    public UILabel starCountLabel
    {
        get
        {
            if (_starCountLabel == null)
            {
                _starCountLabel = transform.Find("StarCount").GetComponent<UILabel>();
            }
            return _starCountLabel;
        }

    }

    private UISprite _nestSprite;
    public UISprite nestSprite
    {
        get
        {
            if (_nestSprite == null)
            {
                _nestSprite = transform.Find("NestIcon/Sprite").GetComponent<UISprite>();
            }

            return _nestSprite;
        }
    }

    /// <summary>
    /// Maps a star reward unique ID to its box instance, so each reward has at most one box that is
    /// reused across refreshes.
    /// </summary>
    private Dictionary<int, GameObject> _starRewardBoxDic = new Dictionary<int, GameObject>();

    /// <summary>
    /// Hooks the nest icon button once, creating its click list if it has none, so clicks reach
    /// OnMissionNestOpenBtn.
    /// </summary>
    private void Awake()
    {
        if(_nestBtn == null)
        {
            _nestBtn = transform.Find("NestIcon").GetComponent<UIButton>();
            if (_nestBtn.onClick == null)
            {
                _nestBtn.onClick = new List<EventDelegate>();
            }
            _nestBtn.onClick.Add(new EventDelegate(this, "OnMissionNestOpenBtn"));
        }
    }

    /// <summary>
    /// Hides every cached box, so a reward that is absent from the next chapter's list stays
    /// hidden.
    /// </summary>
    private void InitStarRewardBoxObj()
    {
        foreach(KeyValuePair<int, GameObject> obj in _starRewardBoxDic)
        {
            obj.Value.SetActive(false);
        }
    }


    /// <summary>
    /// Recomputes the star totals for the chapter, updates the gauge, label and nest-open flag,
    /// then positions and refreshes a box for every reward in the table list for the current quest
    /// category and chapter.
    /// </summary>
    public void SetStarCountData(int SelectChapterID)
    {
        InitStarRewardBoxObj();

        QuestTable.ChapterData chapterData = QuestManager.instance.GetCurrentChapterDataFromChapterID(SelectChapterID);

        int totalCount = 0;
        int clearCount = 0;
        for(int i = 0; i < chapterData.questList.Count; i++)
        {
            var questInfo = chapterData.questList[i];
            // Quests of type NONE and the chapter nest quest itself contribute no stars.
            if (questInfo.questType == QuestType.NONE || questInfo.questType == QuestType.CHAPTERNEST)
                continue;

            // Hard quests count their effect-type entries and other quests count their clear-rank
            // entries, and an entry counts as cleared when its clear value is above zero. For
            // example, two normal quests with three ranks each and four cleared ranks give 4/6 and
            // a gauge value of about 0.67.
            if (questInfo.category == QuestCategory.HARD)
            {
                totalCount += questInfo.hardModeEffectTypeList.Count;
                for (int j = 0; j < questInfo.hardModeEffectTypeList.Count; j++)
                {
                    if (questInfo.hardModeEffectTypeList[j].clear > 0)
                        clearCount += 1;
                }
            }
            else
            {
                totalCount += questInfo.questClearRankList.Count;
                for (int j = 0; j < questInfo.questClearRankList.Count; j++)
                {
                    if (questInfo.questClearRankList[j].clear > 0)
                        clearCount += 1;
                }
            }
        }

        gaugeSlider.value = (float)clearCount / (float)totalCount;
        starCountLabel.text = string.Format("{0}/{1}", clearCount, totalCount);

        // The nest counts as open only when every star in the chapter is cleared. The flag stays
        // false until this method has run.
        _isOpenMissionNest = totalCount == clearCount;

        List<StarRewardInfo> starRewardInfoList = TableManager.instance.GetTable<StarRewardTable>().GetStarRewardInfoList(QuestManager.instance.currentQuestCategory, SelectChapterID);
        // Without a reward list the gauge and label still show, but no boxes are placed.
        if (starRewardInfoList == null)
        {
            return;
        }

        float gaugeWidth = gaugeSlider.transform.Find("Front").GetComponent<UISprite>().width;
        // Treats the slider's local x as the gauge centre, so this is the gauge's left edge. Each
        // star then advances gaugeWidth/totalCount. For example, with a width of 400, x of 0 and
        // 30 stars, the edge is -200 and a 15-star reward sits at -200 + 15 × 13.33 = 0, the
        // middle of the gauge.
        float firstPointX = gaugeWidth / 2f * -1 + gaugeSlider.transform.localPosition.x;
        float sliderStarCount = gaugeWidth / totalCount;

        GameObject rewardBoxObj = null;
        for (int i = 0; i < starRewardInfoList.Count; i++)
        {
            GetStarRewardBoxObj(starRewardInfoList[i]._uniqueID, out rewardBoxObj);
            rewardBoxObj.transform.localPosition = new Vector3(firstPointX + starRewardInfoList[i]._starAmount * sliderStarCount, 0, 0);

            SetStarRewardBoxObj(rewardBoxObj, starRewardInfoList[i]);
        }
    }

    /// <summary>
    /// Returns the cached box for the reward ID, or instantiates the prefab under the item box
    /// container and caches it. If the prefab fails to load, obj stays null and nothing is cached.
    /// A box that is returned is always activated, which undoes the hiding done by
    /// InitStarRewardBoxObj.
    /// </summary>
    private void GetStarRewardBoxObj(int index, out GameObject obj)
    {
        obj = null;
        if (_starRewardBoxDic.ContainsKey(index))
        {
            obj = _starRewardBoxDic[index];
        }
        else
        {
            string obj_path = "UI/M4_UI/ScrollViewItem/StarRewardBox";
            GameObject prefab = jRes.LoadData<GameObject>(obj_path, "None");

            if (prefab)
            {
                obj = NGUITools.AddChild(itemBoxObj, prefab);
                _starRewardBoxDic.Add(index, obj);
            }
        }

        if (obj != null)
        {
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// Fills one box: the star threshold label, then one of three child states chosen from the
    /// reward's runtime completion and claim flags.
    /// </summary>
    private void SetStarRewardBoxObj(GameObject rewardBoxObj, StarRewardInfo rewardInfo)
    {
        // The threshold label is set before the data lookup, so a reward without runtime data
        // keeps whatever state children the box already showed.
        UILabel countLabel = rewardBoxObj.transform.Find("StarBox/Count").GetComponent<UILabel>();
        countLabel.text = rewardInfo._starAmount.ToString();

        StarRewardData starRewardData = TableManager.instance.GetTable<StarRewardTable>().GetStarRewardData(rewardInfo._uniqueID);
        if (starRewardData == null)
        {
            return;
        }

        GameObject onObj = rewardBoxObj.transform.Find("On").gameObject;
        GameObject offObj = rewardBoxObj.transform.Find("Off").gameObject;
        GameObject clearObj = rewardBoxObj.transform.Find("Clear").gameObject;

        // All three states are hidden and all three are filled with the same reward visuals, so
        // switching state later needs no refill.
        onObj.SetActive(false);
        offObj.SetActive(false);
        clearObj.SetActive(false);

        SetStarRewardItemObj(onObj, rewardInfo._rewardType, rewardInfo._rewardID, rewardInfo._rewardAmount);
        SetStarRewardItemObj(offObj, rewardInfo._rewardType, rewardInfo._rewardID, rewardInfo._rewardAmount);
        SetStarRewardItemObj(clearObj, rewardInfo._rewardType, rewardInfo._rewardID, rewardInfo._rewardAmount);


        // Completed and claimed shows Clear, and completed but unclaimed shows the clickable On
        // state. Anything not completed shows Off, whatever the claimed flag says.
        if (starRewardData.Complated == true && starRewardData.Rewarded == true)
        {
            clearObj.SetActive(true);
        }
        else if(starRewardData.Complated == true && starRewardData.Rewarded == false)
        {
            onObj.SetActive(true);

            UIButton button = onObj.GetComponent<UIButton>();
            if (button.onClick == null)
            {
                button.onClick = new List<EventDelegate>();
            }
            // The click list is cleared before adding, so a reused box never fires callbacks left
            // over from an earlier reward.
            button.onClick.Clear();

            EventDelegate callback = new EventDelegate(this, "OnStarRewardClick");
            // The first parameter feeds the int argument of OnStarRewardClick, so the click claims
            // this reward's ID.
            callback.parameters[0] = new EventDelegate.Parameter(starRewardData.StarRewardID);
            button.onClick.Add(callback);
        }
        else
        {
            offObj.SetActive(true);
        }
    }

    /// <summary>
    /// Hides both reward views and shows the one that fits the reward type. Generic Etc rewards
    /// reuse the EtcItem view, and any other type leaves both views hidden.
    /// </summary>
    private void SetStarRewardItemObj(GameObject rewardItemObj, DailyMissionRewardType rewardType, int rewardID, int rewardCount)
    {
        GameObject etcItemObj = rewardItemObj.transform.Find("EtcItem").gameObject;
        GameObject equipItemObj = rewardItemObj.transform.Find("EquipItem").gameObject;

        etcItemObj.SetActive(false);
        equipItemObj.SetActive(false);

        switch (rewardType)
        {
            case DailyMissionRewardType.EquipItem:
                {
                    SetEquipItem(equipItemObj, rewardID, rewardCount);
                    break;
                }
            case DailyMissionRewardType.EtcItem:
                {
                    SetEtcItem(etcItemObj, rewardID, rewardCount);
                    break;
                }
            case DailyMissionRewardType.Etc:
                {
                    SetEtc(etcItemObj, rewardID, rewardCount);
                    break;
                }
            default:
                {
                    break;
                }
        }

    }

    /// <summary>
    /// Draws an equipment reward. If the equipment entry is missing, the method returns with the
    /// view already active, so it shows the prefab's default content.
    /// </summary>
    private void SetEquipItem(GameObject equipItemObj, int itemID, int count)
    {
        equipItemObj.SetActive(true);

        UITexture equipItemIconTexture = equipItemObj.transform.Find("Frame/Icon").GetComponent<UITexture>();
        UISprite elementalSprite = equipItemObj.transform.Find("Frame/ElementalIcon").GetComponent<UISprite>();
        UISprite frameSprite = equipItemObj.transform.Find("Frame").GetComponent<UISprite>();
        UILabel countLabel = equipItemObj.transform.Find("Count").GetComponent<UILabel>();
        EquipBaseTable equipBaseTable = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(itemID);

        if (equipBaseTable == null)
        {
            return;
        }

        // The icon loads asynchronously, either from an asset bundle or from resources depending
        // on the game setting. The callback checks that the texture component still exists,
        // because the load can finish after the view has been destroyed.
        if (GameManager.instance.useBundleEquip == true)
        {
            ABDownloader.LoadAssetCompleteListener<Texture> onLoadRequestData = delegate (Texture obj)
            {
                if (null != equipItemIconTexture)
                {
                    equipItemIconTexture.mainTexture = obj;
                }
            };

            ABDownloader.Instance.LoadAssetAsync<Texture>(equipBaseTable.itemIconPath, onLoadRequestData, false);
        }
        else
        {
            ResourceManager.instance.LoadResourceAsync<Texture>(equipBaseTable.itemIconPath, delegate (UnityEngine.Object obj)
            {
                if (null != equipItemIconTexture)
                {
                    equipItemIconTexture.mainTexture = obj as Texture;
                }
            });
        }

        // Frame and elemental sprite names are built from the rank and the lowercased elemental
        // type name. The count uses "N0" formatting, so 1500 shows as "x 1,500" in cultures that
        // use a comma separator.
        frameSprite.spriteName = string.Format("icon_frame_{0}", equipBaseTable.equipRank);
        elementalSprite.spriteName = string.Format("icon_{0}", equipBaseTable.elementalType.ToString().ToLower()); //change to elemental type
        countLabel.text = string.Format("x {0}", count.ToString("N0"));

        equipItemObj.SetActive(true);
    }

    /// <summary>
    /// Draws an item reward from the item table. The icon loads synchronously by the table's icon
    /// name, and the frame sprite comes straight from the table.
    /// </summary>
    private void SetEtcItem(GameObject etcItemObj, int itemID, int count)
    {
        etcItemObj.SetActive(true);

        UITexture etcItemIconTexture = etcItemObj.transform.Find("Frame/Icon").GetComponent<UITexture>();
        UISprite frameSprite = etcItemObj.transform.Find("Frame").GetComponent<UISprite>();
        UILabel countLabel = etcItemObj.transform.Find("Count").GetComponent<UILabel>();

        EtcItemTable etcItemTable = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(itemID);
        if (etcItemTable == null)
        {
            return;
        }

        etcItemIconTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/Icon_EtcItem/{0}", etcItemTable._2DIcon));
        frameSprite.spriteName = etcItemTable._2DIconFrame;
        countLabel.text = string.Format("x {0}", count.ToString("N0"));

        etcItemObj.SetActive(true);
    }

    /// <summary>
    /// Draws a generic reward. The icon path comes from UIHelper for the given ID, and the frame
    /// sprite is fixed.
    /// </summary>
    private void SetEtc(GameObject etcObj, int id, int count)
    {
        etcObj.SetActive(true);

        UITexture etcItemIconTexture = etcObj.transform.Find("Frame/Icon").GetComponent<UITexture>();
        UISprite frameSprite = etcObj.transform.Find("Frame").GetComponent<UISprite>();
        UILabel countLabel = etcObj.transform.Find("Count").GetComponent<UILabel>();

        etcItemIconTexture.mainTexture = jRes.LoadData_UI<Texture>(UIHelper.instance.GetRewardIconTexturePath(DailyMissionRewardType.Etc, id));
        frameSprite.spriteName = "icon_frame_etc_5";
        countLabel.text = string.Format("x {0}", count.ToString("N0"));

        etcObj.SetActive(true);
    }

    bool _isOpenMissionNest = false;
    UIButton _nestBtn;
    /// <summary>
    /// Shows a "not open" toast while not every star in the chapter is cleared.
    /// </summary>
    public void OnMissionNestOpenBtn()
    {
        if(_isOpenMissionNest == false)
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Ok_NotOpenChapterNest"));
            return;
        }
    }

    /// <summary>
    /// Sends the claim request for the reward ID bound in SetStarRewardBoxObj, and the reply is
    /// handled by OnRecvStarRewardClear.
    /// </summary>
    public void OnStarRewardClick(int rewardID)
    {
        MetaNetworkManager.SendStarRewardClear(OnRecvStarRewardClear, rewardID.ToString());
    }

    /// <summary>
    /// Handles the claim reply by applying the cleared reward ID from the response to local data
    /// and the UI.
    /// </summary>
    public void OnRecvStarRewardClear(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        PktStarRewardClear pkt = (PktStarRewardClear)req;
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        StarRewardData starRewardData = TableManager.instance.GetTable<StarRewardTable>().GetStarRewardData(int.Parse(pkt.response.ClearedStarRewardID));
        if (starRewardData == null)
        {
            return;
        }
        
        // Marking the reward as claimed before the redraw below is what makes its box switch to
        // the Clear state.
        starRewardData.Rewarded = true;
        
        //카드, 장비, 리워드 뿌리기
        AchievementData data = pkt.response;
        GameManager.instance.playerData.UpdateAchievementData(pkt.response);
        
        // Each received equipment and avatar entry is added to player data and flagged as new by
        // its guid in the navigator.
        if (0 < data.EquipmentData.Count)
        {
            for (int i = 0; i < data.EquipmentData.Count; i++)
            {
                GameManager.instance.playerData.AddEquipData(data.EquipmentData[i]);
                NavigatorManager.Instance.AddNewEquipItem(data.EquipmentData[i].guid);
            }
        }
        
        if (0 < data.AvatarData.Count)
        {
            for (int i = 0; i < data.AvatarData.Count; i++)
            {
                GameManager.instance.playerData.AddAvatarData(data.AvatarData[i]);
                NavigatorManager.Instance.AddNewAvatarItem(data.AvatarData[i].guid);
            }
        }
        
        GameObject obj = null;
        // Fetches the box again, creating and activating it if it is not cached, then redraws it
        // with the table info looked up by the current quest category and the reward's chapter.
        GetStarRewardBoxObj(starRewardData.StarRewardID, out obj);
        
        StarRewardInfo rewardInfo = TableManager.instance.GetTable<StarRewardTable>().GetStarRewardInfo(QuestManager.instance.currentQuestCategory, starRewardData.ChapterID, starRewardData.StarRewardID);
        SetStarRewardBoxObj(obj, rewardInfo);
        
        // Shows the single-reward window for the claimed reward, then refreshes the village HUD's
        // account info if a HUD exists.
        WindowRewardOne window = WindowManager.instance.GetWindow<WindowRewardOne>();
        window.InitReward(rewardInfo._rewardType, rewardInfo._rewardID, rewardInfo._rewardAmount);
        window.SetWindowActive(true);
        
        if (VillageHud.instance != null)
        {
            VillageHud.instance.UpdateAccountInfo();
        }
    }


}
