/*
 * Drives the village top bar: account name, level, experience gauge, gold, cash, adventure points
 * and the time to the next point. Awake caches every child by path and Start fills them. In
 * village mode, Update redraws everything whenever playerData.needToUpdate is set, which OnEnable
 * raises, and counts the point timer down once per second. On resume, the point values are fetched
 * again from the server. UpdateTopObj and OnOrientationChanged lay out the account and money boxes
 * for home or non-home view and for landscape or portrait.
 */
using UnityEngine;

public class VillageDialog : MonoBehaviour
{
    UILabel _accountLevelLabel;
    UILabel _accountExpLabel;
    UILabel _accountNameLabel;
    UISprite _selectedCharacterPortrait;
    
    UILabel GoldLabel;
    UILabel CashLabel;
    UILabel APLabel;
    UILabel ETLabel;

    UISlider _expGauge;
    UILabel _expLabel;
    /// <summary>
    /// Seconds gathered from Time.deltaTime toward the next one-second tick. It is reset in Start
    /// and before each resume request.
    /// </summary>
    float m_fLateTime;

    // 옆으로 치울때 쓸 object.
    GameObject m_accountInfoObj;
    GameObject m_moneyBoxObj;
    GameObject m_gaugeDecoObj;
    GameObject m_bgObj;
    GameObject m_goldBoxObj;
    GameObject m_cashBoxObj;
    GameObject m_energyBoxObj;
    /// <summary>
    /// True while the home layout with background is shown. OnOrientationChanged reads it to pick
    /// positions.
    /// </summary>
    bool _isHome;

    void Awake()
    {
        _accountLevelLabel = transform.Find("AccountInfo/LabelRank").GetComponent<UILabel>();
        _accountExpLabel = transform.Find("AccountInfo/LabelExp").GetComponent<UILabel>();
        _accountNameLabel = transform.Find("AccountInfo/AccountNameBox/LabelAccountName").GetComponent<UILabel>();
        _selectedCharacterPortrait = transform.Find("AccountInfo/GaugeDecoBox/LeaderPortrait").GetComponent<UISprite>();

        UIEventTrigger button = transform.Find("AccountInfo/GaugeDecoBox/Button").GetComponent<UIEventTrigger>();
        // The portrait button opens the main character window through OnClickCharacterPortrait.
        EventDelegate.Set(button.onClick, new EventDelegate(OnClickCharacterPortrait));

        GoldLabel = transform.Find("MoneyBox/GoldBox/LabelGoldCount").GetComponent<UILabel>();
        CashLabel = transform.Find("MoneyBox/CashBox/LabelCashCount").GetComponent<UILabel>();
        APLabel = transform.Find("MoneyBox/EnergyBox/LabelEnergyCount").GetComponent<UILabel>();
        ETLabel = transform.Find("MoneyBox/EnergyBox/TimerBox/Label_Time").GetComponent<UILabel>();

        _expGauge = transform.Find("AccountInfo/GaugeDecoBox").GetComponent<UISlider>();
        _expLabel = transform.Find("AccountInfo/GaugeDecoBox/LabelExp").GetComponent<UILabel>();

        m_accountInfoObj = transform.Find("AccountInfo").gameObject;
        m_moneyBoxObj = transform.Find("MoneyBox").gameObject;
        m_gaugeDecoObj = transform.Find("AccountInfo/GaugeDecoBox").gameObject;
        m_bgObj = transform.Find("AccountInfo/BG").gameObject;
        m_goldBoxObj = transform.Find("MoneyBox/GoldBox").gameObject;
        m_cashBoxObj = transform.Find("MoneyBox/CashBox").gameObject;
        m_energyBoxObj = transform.Find("MoneyBox/EnergyBox").gameObject;

        // Starts true, so the first layout uses the home arrangement.
        _isHome = true;
    }
    // Use this for initialization
    void Start()
    {
        UpdateAccountName();
        UpdateInfo();

        m_fLateTime = 0.0f;
    }

    void OnEnable()
    {
        // Raising the flag makes the next village-mode Update redraw all values, so the bar is
        // current each time it is re-enabled.
        GameManager.instance.playerData.needToUpdate = true;
    }

    void OnToggleLogView()
    {
        if (null != VillageHud.instance)
        {
            VillageHud.instance.OnToggleLogView();
        }
    }
    
    void OnShowCheatPopup()
    {
        GLog.Debug.Log("OnShowCheatPopup");
        PopupManager.instance.ShowPopupCheat4QA();
    }

    /// <summary>
    /// Unity passes true on pause and false on resume, so the request goes out on resume. At full
    /// points the timer text is cleared and no request is sent.
    /// </summary>
    private void OnApplicationPause(bool hasFocus)
    {
        if (GameManager.instance.playerData.IsMaxAdventurePoint() == true)
        {
            ETLabel.text = string.Empty;
            return;
        }

        if (hasFocus == false)
        {
            m_fLateTime = 0f;
            MetaNetworkManager.SendPlayerAP(OnRecvPlayerAP);
        }
    }

    private void OnRecvPlayerAP(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktPlayerAP packet = req as PktPlayerAP;
        // Copies the point count and the max, next, cooltime and regen fields from the response
        // into playerData. It then redraws the count and either clears the timer text or refreshes
        // it.
        GameManager.instance.playerData.UpdateAdventurePoint(packet.response.AdventurePoint);;
        GameManager.instance.playerData.adventurePointMax = packet.response.AdventurePointMax;
        GameManager.instance.playerData.adventurePointNext = packet.response.AdventurePointNext;
        GameManager.instance.playerData.adventurePointCooltime = packet.response.AdventurePointCooltime;
        GameManager.instance.playerData.adventurePointRegen = packet.response.AdventurePointRegen;

        APLabel.text = GameManager.instance.playerData.GetAdventurePoint();

        if (GameManager.instance.playerData.IsMaxAdventurePoint() == true)
        {
            ETLabel.text = string.Empty;
        }
        else
        {
            ETLabel.text = GameManager.instance.playerData.GetAdventurePointTime();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Outside village mode neither the redraw nor the countdown runs, so the timer is paused
        // there.
        if (GameManager.instance.currentGameMode != GameManager.GameMode.VILLAGE)
            return;

        if (GameManager.instance.playerData.needToUpdate)
        {
            GameManager.instance.playerData.needToUpdate = false;
            UpdateInfo();
        }

        // At full points the countdown stops and the accumulator no longer grows.
        if (GameManager.instance.playerData.IsMaxAdventurePoint() == true)
        {
            return;
        }

        m_fLateTime += Time.deltaTime;
        if (m_fLateTime >= 1.0f)
        {
            GameManager.instance.playerData.adventurePointNext -= 1;
            // adventurePointNext counts whole seconds. When it reaches 0 it restarts at
            // adventurePointCooltime and one point is added; for example, with next at 1, this
            // tick grants the point.
            if (GameManager.instance.playerData.adventurePointNext <= 0)
            {
                GameManager.instance.playerData.adventurePointNext = GameManager.instance.playerData.adventurePointCooltime;
                GameManager.instance.playerData.AddAdventurePoint(1);

                APLabel.text = GameManager.instance.playerData.GetAdventurePoint();
            }

            if (GameManager.instance.playerData.IsMaxAdventurePoint() == true)
            {
                ETLabel.text = string.Empty;
            }
            else
            {
                ETLabel.text = GameManager.instance.playerData.GetAdventurePointTime();
            }

            // Subtracting one second instead of zeroing keeps the leftover time. For example, 1.03
            // becomes 0.03, and a 2.5-second frame leaves 1.5, which ticks again on the next
            // frame.
            m_fLateTime--;
        }
    }

    public void UpdateAccountName()
    {
        _accountNameLabel.text = GameManager.instance.playerData.accountName;
    }
    public void UpdateInfo()
    {
        // The portrait uses the main character found by GUID, and falls back to the first listed
        // character. With no characters, the portrait keeps its current sprite.
        CharacterData characterData = GameManager.instance.playerData.GetCharacterData(GameManager.instance.playerData.mainCharacterGUID);
        if (characterData == null)
            if (GameManager.instance.playerData.characterDataList.Count > 0)
                characterData = GameManager.instance.playerData.characterDataList[0];

        if (characterData != null)
        {
            _selectedCharacterPortrait.spriteName = string.Format("portrait_{0}", characterData.classType.ToString().ToLower());
        }

        // Account Level
        _accountLevelLabel.SetText("{0}", GameManager.instance.playerData.accountLevel);

        // Money
        GoldLabel.SetText("{0:N0}", GameManager.instance.playerData.gold);
        CashLabel.SetText("{0:N0}", GameManager.instance.playerData.cash);
        
        // AP.모험포인트
        APLabel.SetText( GameManager.instance.playerData.GetAdventurePoint() );
        ETLabel.SetText( GameManager.instance.playerData.GetAdventurePointTime() );

        // A level with no LvXp row is shown as the maximum: the Max text and a full gauge.
        LvXpTable lvXpData = TableManager.instance.GetTable<ItemTableList>().GetLvXp(GameManager.instance.playerData.accountLevel);

        if (lvXpData == null)
        {
            _expLabel.SetTextByLocalizedString("GameUI_Common_Max");
            _expGauge.value = GetExpGaugeValue(1.0f);
        }
        else
        {
            int exp = GameManager.instance.playerData.accountExp;
            int nextExp = lvXpData.accountExp;
            _expLabel.SetText("{0:N0}/{1:N0}", exp, nextExp);
            // For example, 300 of 600 exp gives a ratio of 0.5. The division is done in float, so
            // a nextExp of 0 gives a non-finite value instead of an exception.
            _expGauge.value = GetExpGaugeValue((float)exp / (float)nextExp);
            _accountExpLabel.SetText("{0}/{1}", exp, nextExp);
        }

        if (GameManager.instance.playerData.IsMaxAdventurePoint() == true)
        {
            ETLabel.text = string.Empty;
        }

        RefreshLeaderCharacterInfo();
    }

    /// <summary>
    /// Shows or hides the account info, gauge and background together. It then runs the layout
    /// again so the money boxes move to the matching spots.
    /// </summary>
    public void UpdateTopObj(bool isHome)
    {
        m_accountInfoObj.SetActive(isHome);
        m_gaugeDecoObj.SetActive(isHome);
        m_bgObj.SetActive(isHome);
        _isHome = isHome;
        OnOrientationChanged();
    }

    /// <summary>
    /// Ratio 1 maps to a slider value of 0.78, and 0.5 maps to 0.39.
    /// </summary>
    float GetExpGaugeValue(float ratio)
    {
        return 0.78f * ratio;//180 / 230;
    }

    public void ShowDailyMission()
    {
    }

    public void RefreshLeaderCharacterInfo()
    {
    }

    public void ShowDiaShop()
    {
        WindowCashShop _cashshop = WindowManager.instance.GetWindow<WindowCashShop>();
        _cashshop.ShowDiaPopup();
    }
    
    public void ShowCrystalShop()
    {
        WindowCashShop _cashshop = WindowManager.instance.GetWindow<WindowCashShop>();
     
        _cashshop.ShowCrystalPopup();
    }
    
    public void BuyKeyItem()
    {
        StaticFunction.BuyKeyItem("");
    }

    void OnClickCharacterPortrait()
    {
        // TutorialGuide Check
        if (GameManager.instance.IsTutorialWidgetActive(false) == true)
            return;

        WindowManager.instance.PushWindow<WindowChangeMainCharacter>();
    }

    public void OnOrientationChanged()
    {
        // Landscape places the account info and each money box through CalcPosScreenRatio, with
        // the money box container at its origin. Portrait moves the container itself and gives the
        // boxes fixed local offsets inside it.
        if (RotationManager.Instance.isLandscape)
        {
            m_accountInfoObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-598.3f, 378.6f);
            m_moneyBoxObj.transform.localPosition = Vector3.zero;
            if(_isHome)
            {
                // BG 보이게
                m_bgObj.SetActive(true);

                // Landscape home stacks gold, cash and energy 35 units apart, all at the same x.
                m_goldBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-402.0f, 307.0f);
                m_cashBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-402.0f, 272.0f);
                m_energyBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-402.0f, 237.0f);
            }
            else
            {
                // BG 안보이게
                m_bgObj.SetActive(false);

                // Landscape non-home puts the three boxes in one row at the same height.
                m_goldBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(47.0f, 340.0f);
                m_cashBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(239.0f, 340.0f);
                m_energyBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(432.0f, 340.0f);
            }
        }
        else
        {
            m_accountInfoObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-319.0f, 660.0f);
            if(_isHome)
            {
                // BG 보이게
                m_bgObj.SetActive(true);
                
                m_moneyBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-117.0f, 558.0f);
                // Portrait home stacks the boxes 35 units apart within the container.
                m_goldBoxObj.transform.localPosition = new Vector3(0.0f, 30.0f);
                m_cashBoxObj.transform.localPosition = new Vector3(0.0f, -5.0f);
                m_energyBoxObj.transform.localPosition = new Vector3(0.0f, -40.0f);
            }
            else
            {
                // BG 안보이게
                m_bgObj.SetActive(false);

                m_moneyBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-6.0f, 557.0f);
                // Portrait non-home places them in a row, roughly 190 units apart.
                m_goldBoxObj.transform.localPosition = new Vector3(-184.5f, 0.0f);
                m_cashBoxObj.transform.localPosition = new Vector3(7.7f, 0.0f);
                m_energyBoxObj.transform.localPosition = new Vector3(198.0f, 0.0f);
            }
        }
    }
}
