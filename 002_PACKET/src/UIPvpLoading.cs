/*
 * Builds the PvP loading screen with two widget groups, ally on the left and enemy on the right.
 * Each group has a name, a battle point label, a tier icon and three character slots. Awake binds
 * the widgets, then fills the ally side from the local player's party and the enemy side from the
 * selected colosseum target. Each side gets one illustration per class that is not NONE.
 * OnOrientationChanged resizes the background and places the two boxes side by side in landscape,
 * or diagonally at 0.8 scale in portrait.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPvpLoading : UILoadingBase 
{
    /// <summary>
    /// Holds one side's widgets; the three entries in m_Slots match party positions 0 to 2.
    /// </summary>
    public class PvpLoadingWigets
    {
        public UILabel m_NameLabel;
        public UILabel m_BPLabel;
        public UISprite m_RankIconSprite;
        public GameObject[] m_Slots = new GameObject[3];
    }

    PvpLoadingWigets m_AllyUI;
    PvpLoadingWigets m_EnemyUI;

    Transform m_LeftBox;
    Transform m_RightBox;
    UITexture m_BackGroundTexture;

    public override void Reset()
    {
        base.Reset();

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void Awake()
    {
        // When bundles are in use, each bundle the loading UI needs that is not loaded yet is
        // checked against the cache before base.Awake runs.
        if (GameManager.IsUsingBundle())
        {
            string[] requestBundleNames = GameUtility.GetBundleNamesForUILoading();
            for (int i = 0; i < requestBundleNames.Length; i++)
            {
                if (!ABDownloader.Instance.IsBundleLoaded(requestBundleNames[i]))
                {
                    ABDownloader.Instance.CheckCachedBundle(requestBundleNames[i]);
                }
            }
        }
      
        // Every lookup below goes through m_loadingObj after this call.
        base.Awake();

        // Setting Ally
        m_AllyUI = new PvpLoadingWigets();
        m_AllyUI.m_NameLabel = m_loadingObj.transform.Find("Loading Image/LeftBox/NameBox/UserName").GetComponent<UILabel>();
        m_AllyUI.m_RankIconSprite = m_loadingObj.transform.Find("Loading Image/LeftBox/NameBox/TierIcon").GetComponent<UISprite>();
        m_AllyUI.m_BPLabel = m_loadingObj.transform.Find("Loading Image/LeftBox/NameBox/RankPoint").GetComponent<UILabel>();

        for (int i = 0; i < 3; i++)
        {
            m_AllyUI.m_Slots[i] = m_loadingObj.transform.Find("Loading Image/LeftBox/Slot" + (i + 1).ToString("00") + "/Position").gameObject;
        }

        // Setting Enemy
        m_EnemyUI = new PvpLoadingWigets();   
        m_EnemyUI.m_NameLabel = m_loadingObj.transform.Find("Loading Image/RightBox/NameBox/UserName").GetComponent<UILabel>();
        m_EnemyUI.m_RankIconSprite = m_loadingObj.transform.Find("Loading Image/RightBox/NameBox/TierIcon").GetComponent<UISprite>();
        m_EnemyUI.m_BPLabel = m_loadingObj.transform.Find("Loading Image/RightBox/NameBox/RankPoint").GetComponent<UILabel>();

        for (int i = 0; i < 3; i++)
        {
            m_EnemyUI.m_Slots[i] = m_loadingObj.transform.Find("Loading Image/RightBox/Slot" + (i + 1).ToString("00") + "/Position").gameObject;
        }

        m_LeftBox = m_loadingObj.transform.Find("Loading Image/LeftBox");
        m_RightBox = m_loadingObj.transform.Find("Loading Image/RightBox");

        m_BackGroundTexture = m_loadingObj.transform.Find("Loading Image/BackGround").GetComponent<UITexture>();

        // Setting PlayerInfo
        CharacterClassType[] myPartyClasses = new CharacterClassType[3];
        List<CharacterData> characterDatas = GameManager.instance.playerData.characterDataList;
        for(int i = 0; i < characterDatas.Count; ++i)
        {
            if (characterDatas[i].partyPosition < 0)
                continue;

            myPartyClasses[characterDatas[i].partyPosition] = characterDatas[i].classType;
        }
        SetPvpUI(m_AllyUI, GameManager.instance.playerData.accountName, ColosseumManager.Instance.myScore, ColosseumManager.Instance.myTier,
            myPartyClasses[0], myPartyClasses[1], myPartyClasses[2]);

        // The enemy's classes are taken in list order, not by party position.
        CharacterClassType[] partyClasses = new CharacterClassType[3];
        for (int i = 0; i < ColosseumManager.Instance.selectTargetPlayerData.CharacterData.Count; i++)
        {
            partyClasses[i] = (CharacterClassType)ColosseumManager.Instance.selectTargetPlayerData.CharacterData[i].Class;
        }
        SetPvpUI(m_EnemyUI, ColosseumManager.Instance.selectTargetPlayerData.PlayerData.accountName, ColosseumManager.Instance.selectTargetPlayerData.BattlePoint, ColosseumManager.Instance.selectTargetPlayerData.Grade,
            partyClasses[0], partyClasses[1], partyClasses[2]);

        OnOrientationChanged();
    }

    private void SetPvpUI(PvpLoadingWigets widgets, string UserName, int bp, int tier, CharacterClassType characterClass1, CharacterClassType characterClass2, CharacterClassType characterClass3)
    {
        widgets.m_NameLabel.text = UserName;

        // A battle point of 0 shows as a dash. Otherwise N0 adds group separators, for example
        // 12345 becomes 12,345 under an English culture.
        if(bp == 0)
        {
            widgets.m_BPLabel.text = "-";
        }
        else
        {
            widgets.m_BPLabel.SetTextByLocalizedString("GameUI_WindowColosseum_RankPoint", bp.ToString("N0"));
        }

        // Falls back to the default icon when the table has no rank data for this tier. Both sides
        // look up rank data with the selected colosseum ID.
        string tierIcon = "Tier_Unlank_01";
        PvpRankData pvpRankData = TableManager.instance.GetTable<PvpRankTable>().GetPvpRankData(ColosseumManager.Instance.selectedColossumID, tier);
        if (pvpRankData != null)
            tierIcon = pvpRankData.TierIcon;
        widgets.m_RankIconSprite.spriteName = tierIcon;

        CharacterClassType[] classes = new CharacterClassType[] { characterClass1, characterClass2, characterClass3 };
        for (int index = 0; index < classes.Length; index++)
        {
            // Each slot is cleared first, so a NONE class leaves it empty and repeated calls do
            // not stack illustrations.
            NGUITools.DestroyChildren(widgets.m_Slots[index].transform);

            if (classes[index] != CharacterClassType.NONE)
            {
                // The path is UI/M4_UI/CharacterUI/Npc_ followed by the class name from the
                // character table.
                string classNameByFile = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(classes[index]).className;

                string path = string.Format("UI/M4_UI/CharacterUI/Npc_{0}", classNameByFile);
                NGUITools.AddChild(widgets.m_Slots[index], jRes.LoadData_UI<GameObject>(path));
                jRes.FreeData(path, "UI");
            }
        }
    }

    /// <summary>
    /// Status messages are ignored on this screen, and there is nothing to reset.
    /// </summary>
    public override void SetLoadingStatusMessage(string msg)
    {
       
    }

    protected override void ResetLoadingStatusMessage()
    {
        
    }

    public override void OnOrientationChanged()
    {
        base.OnOrientationChanged();

        // The background is 100 units larger than the UI root in each direction; for example, a
        // 1280 by 720 root gives 1380 by 820.
        m_BackGroundTexture.width = (int)RotationManager.Instance.uirootWidth + 100;
        m_BackGroundTexture.height = (int)RotationManager.Instance.uirootHeight + 100;


        if (RotationManager.Instance.isLandscape)
        {
            // Only the converted x is used; y stays fixed at 10, so both boxes share one height.
            var pos = RotationManager.Instance.CalcPosScreenRatio(-339.0f, 10.0f);
            m_LeftBox.localPosition = new Vector3(pos.x, 10.0f,0.0f);
            m_LeftBox.localScale = Vector3.one;

            pos = RotationManager.Instance.CalcPosScreenRatio(341.0f, 10.0f);
            m_RightBox.localPosition = new Vector3(pos.x, 10.0f, 0.0f);
            m_RightBox.localScale = Vector3.one;

            m_loadingObj.transform.Find("Loading Image/IconVs").localPosition = new Vector2(0.0f, -265.0f);
        }
        else
        {
            // Portrait puts the ally box up and to the left and the enemy box down and to the
            // right at 0.8 scale, with the VS icon at the converted center.
            m_LeftBox.localPosition = RotationManager.Instance.CalcPosScreenRatio(-133.0f, 289.0f);
            m_LeftBox.localScale = new Vector3(0.8f, 0.8f, 0.8f);

            m_RightBox.localPosition = RotationManager.Instance.CalcPosScreenRatio(133.0f, -289.0f);
            m_RightBox.localScale = new Vector3(0.8f, 0.8f, 0.8f);

            m_loadingObj.transform.Find("Loading Image/IconVs").localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, 0.0f);
        }
    }

    /// <summary>
    /// Returns a new empty list, so RemoveLoadingScene passes nothing extra to UnloadAssets.
    /// </summary>
    public override List<Object> GetUnloadAssets()
    {
        List<Object> unloadAssets = new List<Object>();

        return unloadAssets;
    }

    public override void RemoveLoadingScene()
    {
        // The list is gathered before the base teardown runs and unloaded after it.
        List<Object> unloadAssets = GetUnloadAssets();
        
        base.RemoveLoadingScene();

        GameManager.instance.UnloadAssets(unloadAssets);
        
    }
}
