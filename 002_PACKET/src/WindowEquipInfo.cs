/*
 * Shows one piece of equipment as a read-only card with its level, experience bar, grade and
 * stats, and can also show the result of a level-up or grade change. Awake caches child objects by
 * path and wires the background and the status drag box to close the window. Each Init call fills
 * the labels and reuses a single equipment card. The ShowResultInfo overloads call Init first and
 * then overwrite labels, grade colours or the experience bar, optionally animating the bar with
 * the ShowExp coroutine. Enable and disable hook the window to orientation changes and fire the
 * window exit event.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// 장비 아이템이 Info, Inventory 정보를 보여주는 카드 형태의 UI
/// 
///  - 정보표시 목적으로만 이용됨
/// </summary>
[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowEquipInfo)]
public class WindowEquipInfo : BaseSubWindow
{
    #region 로컬 변수

    /// <summary>
    /// These three counts are public constants for other code; nothing in this class reads them.
    /// </summary>
    public const int BASE_STAT_COUNT = 3;    // 기본옵션 개수
    public const int OPTION_COUNT = 3;    // 옵션 개수
    public const int SOCKET_COUNT = 4;    // 소켓 옵션 개수

    /// <summary>
    /// Last equipment passed to Init. ShowNextGradeInfo reads its grade, so Init must run before
    /// that method is called.
    /// </summary>
    private EquipData _equipData;
    private UISprite _buttonLockOnSprite;
    private UISprite _buttonLockOffSprite;

    private UILabel _levelLabel;
    private UISlider _expSlider;
    private UILabel _expLabel;

    private UILabel _gradeLabel;

    private GameObject _nextLevelObject;
    private UILabel _nextLevelLabel;

    private GameObject _nextGradeObject;
    private UILabel _nextGradeLabel;

    private GameObject _bg;
    private GameObject _levelBox;
    private GameObject _gradeBox;
    private GameObject _statusBox;
    private GameObject _arrow;

    private UIEquipCard _equipCard = null;

    /// <summary>
    /// Reusable string buffer; none of the methods shown here write to it.
    /// </summary>
    private System.Text.StringBuilder cachedString = new StringBuilder();

    private GameObject _touchIconObj = null;
    private GameObject _itemCardObj = null;
    private GameObject _infoBoxObj = null;
    private UITexture _backGroundTexture = null;

    #endregion 로컬 변수

    /// <summary>
    /// Invoked once from OnDisable and then cleared, so a caller must set it again for each
    /// showing.
    /// </summary>
    public System.Action onCloseAction { get; set; }

    public override string GetTutorialWindowName()
    {
        return "WINDOW_EQUIP_INFO";
    }

    /// <summary>
    /// The null checks let references set before Awake stay as they are. Every Find path must exist
    /// in the prefab, or the dereference throws.
    /// </summary>
    private void Awake()
    {
        if(_bg == null)
        {
            _bg = transform.Find("ItemInfoBox/BG").gameObject;
        }
        if(_itemCardObj == null)
        {
            _itemCardObj = transform.Find("ItemCard").gameObject;
        }		
        if(_infoBoxObj == null)
        {
            _infoBoxObj = transform.Find("ItemInfoBox").gameObject;
        }		
        if(_touchIconObj == null)
        {
            _touchIconObj = transform.Find("TouchScreen").gameObject;
        }
        if(_backGroundTexture == null)
        {
            _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
        }

        if(_buttonLockOnSprite == null) 
        {
            _buttonLockOnSprite = transform.Find("ItemInfoBox/ButtonLock/Icon_ON").GetComponent<UISprite>();
        }
        if(_buttonLockOffSprite == null) 
        {
            _buttonLockOffSprite = transform.Find("ItemInfoBox/ButtonLock/Icon_Off").GetComponent<UISprite>();
        }
        if(_levelBox == null)
        {
            _levelBox = transform.Find("ItemInfoBox/LevelBox").gameObject;
        }
        if(_arrow == null)
        {
            _arrow = transform.Find("ItemInfoBox/LevelBox/Sprite").gameObject;
        }
        if(_levelLabel == null)
        {
            _levelLabel = transform.Find("ItemInfoBox/LevelBox/Level").GetComponent<UILabel>();
        }
        if(_expSlider == null)
        {
            _expSlider = transform.Find("ItemInfoBox/LevelBox/ExpGauge").GetComponent<UISlider>();
        }
        if(_expLabel == null)
        {
            _expLabel = transform.Find("ItemInfoBox/LevelBox/ExpGauge/Label_Exp").GetComponent<UILabel>();
        }
        if(_gradeBox == null)
        {
            _gradeBox = transform.Find("ItemInfoBox/GradeBox").gameObject;
        }
        if(_gradeLabel == null)
        {
            _gradeLabel = transform.Find("ItemInfoBox/GradeBox/Grade").GetComponent<UILabel>();
        }
        if(_statusBox == null)
        {
            _statusBox = transform.Find("ItemInfoBox/StatusBox").gameObject;
        }

        if(_nextLevelObject == null)
        {
            _nextLevelObject = transform.Find("ItemInfoBox/LevelBox/NextBox").gameObject;
        }
        if(_nextLevelLabel == null)
        {
            _nextLevelLabel = transform.Find("ItemInfoBox/LevelBox/NextBox/Level").GetComponent<UILabel>();
        }
        if(_nextGradeObject == null)
        {
            _nextGradeObject = transform.Find("ItemInfoBox/GradeBox/NextBox").gameObject;
        }
        if(_nextGradeLabel == null)
        {
            _nextGradeLabel = transform.Find("ItemInfoBox/GradeBox/NextBox/Grade").GetComponent<UILabel>();
        }

        UIButton backGroundButton = transform.Find("BackGround").GetComponent<UIButton>();

        // NGUI's EventDelegate calls SetWindowActive by name with its single parameter fixed to
        // false, so tapping the background closes the window.
        EventDelegate onClickBackGround = new EventDelegate(this, "SetWindowActive");
        onClickBackGround.parameters[0] = new EventDelegate.Parameter(false);
        backGroundButton.onClick.Add(onClickBackGround);

        UIButton statusBoxButton = transform.Find("ItemInfoBox/StatusBox/DragBox").GetComponent<UIButton>();
        // The same delegate is added to the status drag box, so tapping the stat area also closes
        // the window.
        statusBoxButton.onClick.Add(onClickBackGround);
    }

    private void OnDisable()
    {
        // Skips the manager calls during application shutdown, when those singletons may already
        // be gone.
        if(GameManager.isShuttingDown)
            return;

        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;

        if (_equipCard != null)
        {
            _equipCard.DestroyItemUiRenderer();
        }

        // The callback is cleared before it is invoked, so it runs at most once per disable, and
        // it can register a new callback without that one being wiped afterwards.
        var close_action = this.onCloseAction;
        this.onCloseAction = null;
        if (close_action != null)
            close_action();

        int window_id = LuaScriptManager.Instance.GetLuaConstValue("WINDOW_EQUIP_INFO", false);
        EventManager.Instance.LatentTriggerEvent(E_EVENT_TYPE.WINDOW_EXIT, window_id);
    }

    private void OnEnable()
    {
        // Subscribes here and unsubscribes in OnDisable, so only a visible window reacts to
        // rotation. The immediate call lays the window out for the current orientation.
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    public override void Close()
    {
    }

    /// <summary>
    /// Fills the window from equipData. Accessories show only the card, because the level, grade
    /// and status boxes are hidden for them. For other classes the experience bar shows progress
    /// within the current level. For example, at level 3 with exp 250, GetSumExp(2) = 200 and
    /// GetNextExp(3) = 100 give (250 - 200) / 100 = 0.5, shown as "50%". The card prefab is loaded
    /// and parented under ItemCard/Slot only on the first call; later calls just feed it the new
    /// data.
    /// </summary>
    public void Init(EquipData equipData)
    {
        _equipData = equipData;
        
        // 방어구가 아닌 경우 비활성
        if (equipData.equipBaseTable.equipClass == CharacterClassType.ACCESSORY)
        {
            _bg.SetActive(false);
            _levelBox.SetActive(false);
            _gradeBox.SetActive(false);
            _statusBox.SetActive(false);
        }
        else
        {
            _bg.SetActive(true);
            _levelBox.SetActive(true);
            _gradeBox.SetActive(true);
            _statusBox.SetActive(true);

            _levelLabel.text = equipData.IsMaxLevel() ? TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Max") : equipData.level.ToString();
            if (equipData.IsMaxLevel())
            {
                // At max level the bar is empty and the level label shows the localized max
                // string, not a number.
                _expSlider.value = 0;
                _expLabel.text = "0%";
            }
            else
            {
                if (equipData.level > 1)
                {
                    _expSlider.value = (equipData.exp - equipData.GetSumExp(equipData.level - 1)) / (float)equipData.GetNextExp(equipData.level);
                }
                else
                {
                    _expSlider.value = equipData.exp / (float)equipData.GetNextExp(equipData.level);
                }
                _expLabel.text = string.Format("{0}%", (int)(_expSlider.value * 100));
            }

            _gradeLabel.text = string.Format("[i]+{0}[/i]", equipData.grade);
            ShowNextLevelInfo(false);
            ShowNextGradeInfo(false);
            _arrow.SetActive(false);
        }

        // 장비 카드 로딩
        if (_equipCard == null)
        {
            GameObject card_prefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipCard", "None");
            if (card_prefab != null)
            {
                Transform slot_transform = base.transform.Find("ItemCard/Slot");
                if (slot_transform != null)
                {
                    GameObject card_clone = NGUITools.AddChild(slot_transform.gameObject, card_prefab);
                    if (card_clone != null)
                    {
                        _equipCard = card_clone.GetComponent<UIEquipCard>();
                    }
                }
            }
        }

        _equipCard.UpdateEquipData(equipData);
    }

    private void ShowNextLevelInfo(bool show)
    {
        _nextLevelObject.SetActive(show);
    }

    /// <summary>
    /// When shown, the current grade label becomes grade - 1 and the next label becomes the real
    /// grade, which presents the current state as the step just gained.
    /// </summary>
    public void ShowNextGradeInfo(bool show)
    {
        _nextGradeObject.SetActive(show);
        if (show)
        {
            _gradeLabel.text = string.Format("[i]+{0}[/i]", _equipData.grade - 1);
            _nextGradeLabel.text = string.Format("[i]+{0}[/i]", _equipData.grade);
        }
    }
    
    /// <summary>
    /// Shows a grade change. gradeValue &gt; 0 is a rise, and 0 or less is a drop unless
    /// useImmuneItem is set. A rise of 2 at grade 7 shows "+5" and then "+7" in the highlight
    /// colour, or the max string if the item is at max grade. A drop of 1 at grade 4 (gradeValue
    /// -1) flips the sign and shows "+5" and then "+4" in the other colour. With the immune item
    /// the next-grade box is hidden. tempData1 rebuilds the earlier state so UpdateEquipStatInfo
    /// can compare before and after.
    /// </summary>
    public void ShowResultInfo(EquipData data, int gradeValue, bool useImmuneItem)
    {
        Init(data);
        _nextGradeObject.SetActive(true);

        EquipData tempData1 = new EquipData(data.equipmentId);
        tempData1.level = data.level;
        tempData1.rarity = data.rarity;
        tempData1._equipOptions = new List<JsonEquipOptions>();

        // Each option gets a new JsonEquipOptions object, and null slots are kept as null, so
        // tempData1's option indices line up with data's. After Init, _equipData is data.
        for (int i = 0; i < data._equipOptions.Count; i++)
        {
            if (_equipData._equipOptions[i] != null)
            {
                JsonEquipOptions option = new JsonEquipOptions();
                option.OptionId = data._equipOptions[i].OptionId;
                option.OptionValue = data._equipOptions[i].OptionValue;
                option.Burning = data._equipOptions[i].Burning;
                option.BurningValue = data._equipOptions[i].BurningValue;
                tempData1._equipOptions.Add(option);
            }
            else
            {
                tempData1._equipOptions.Add(null);
            }
        }
        
        tempData1._legendaryOption = data._legendaryOption;

        if (0 < gradeValue)
        {
            _gradeLabel.text = string.Format("[i]+{0}[/i]", data.grade - gradeValue);
            tempData1.grade = data.grade - gradeValue;

            if (data.IsMaxGrade())
            {
                _nextGradeLabel.text = string.Format("[i]+{0}[/i]", TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Max"));
            }
            else
            {
                _nextGradeLabel.text = string.Format("[i]+{0}[/i]", data.grade);
            }

            _nextGradeLabel.color = ColorExtensions.SetFromHex(new Color(), "BCFF00FF");
        }
        else
        {
            if (false == useImmuneItem)
            {
                gradeValue *= -1;
                tempData1.grade = data.grade + gradeValue;
                _gradeLabel.text = string.Format("[i]+{0}[/i]", data.grade + gradeValue);
                _nextGradeLabel.text = string.Format("[i]+{0}[/i]", data.grade);
                _nextGradeLabel.color = ColorExtensions.SetFromHex(new Color(), "FF4F00FF");
            }
            else
            {
                _nextGradeObject.SetActive(false);
            }
        }

        // tempData1 is passed as the before state and data as the after state.
        UIHelper.instance.UpdateEquipStatInfo(_statusBox, tempData1, data);
    }

    /// <summary>
    /// 장비 렙업 정보 갱신
    /// </summary>
    public void ShowResultInfo(EquipData data1, EquipData data2)
    {
        // Init runs on the new data first, so the card and the stat box reflect data2 before the
        // level label and bar are overwritten.
        Init(data2);

        _levelLabel.text = data2.level.ToString();
        // Like Init, this subtracts GetSumExp above level 1, so the bar shows progress within the
        // level, and shows 0 at max level.
        _expSlider.value = data2.IsMaxLevel() ? 0f : (data2.level > 1 ? data2.exp - data2.GetSumExp(data2.level - 1) : data2.exp) / (float)data2.GetNextExp(data2.level);
        _expLabel.text = string.Format("{0}%", (int)(_expSlider.value * 100));

        // data1 is the before state and data2 the after state for the stat comparison.
        UIHelper.instance.UpdateEquipStatInfo(_statusBox, data1, data2);        
    }

    /// <summary>
    /// 장비 렙업 정보 갱신
    /// </summary>
    public void ShowResultInfo(EquipData data1, EquipData data2, bool rarityUp)
    {
        // This assigns the list reference, so data1 and data2 share the same option list from here
        // on.
        data1._equipOptions = data2._equipOptions;

        Init(data1);

        if (!rarityUp)
        {
            _nextLevelObject.SetActive(true);
            _nextLevelLabel.text = data2.IsMaxLevel() ? TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Max") : data2.level.ToString();
        }
        else
        {
            _levelLabel.text = data2.IsMaxLevel() ? TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Max") : data2.level.ToString();
            _expSlider.value = data2.IsMaxLevel() ? 0f : (data2.level > 1 ? data2.exp - data2.GetSumExp(data2.level - 1) : data2.exp) / (float)data2.GetNextExp(data2.level);
            _expLabel.text = string.Format("{0}%", (int)(_expSlider.value * 100));
        }

        UIHelper.instance.UpdateEquipStatInfo(_statusBox, data1, data2);

        if (!rarityUp)
        {
            // Both ratios use the same within-level formula as Init. A max-level target ends at 0
            // and sets nextIsMax, which makes ShowExp finish on a full bar.
            float startExp = 0f;
            float endExp = 0f;
            bool  nextIsMax = false;

            if (data1.level > 1)
            {
                startExp = (data1.exp - data1.GetSumExp(data1.level - 1)) / (float)data1.GetNextExp(data1.level);
            }
            else
            {
                startExp = data1.exp / (float)data1.GetNextExp(data1.level);
            }

            if (data2.IsMaxLevel()) 
            {
                endExp = 0;
                nextIsMax = true;
            }
            else if (data2.level > 1)
            {
                endExp = (data2.exp - data2.GetSumExp(data2.level - 1)) / (float)data2.GetNextExp(data2.level);
            }
            else
            {
                endExp = data2.exp / (float)data2.GetNextExp(data2.level);
            }
            
            StartCoroutine(ShowExp(data1.level, startExp, data2.level, endExp, nextIsMax));
        }
    }

    /// <summary>
    /// Animates the bar across levels on a combined scale of level plus ratio. delta is the total
    /// distance, and each frame adds delta / 1.5 × deltaTime, so the animation takes about 1.5
    /// seconds at any size. For example, from level 3 at 0.5 to level 5 at 0.25, delta is 1.75, and
    /// the bar wraps past 1 twice before stopping. sum tracks progress, and once it reaches target
    /// the bar snaps to the exact end ratio.
    /// </summary>
    System.Collections.IEnumerator ShowExp(int level1, float expRatio1, int level2, float expRatio2, bool maxLevel)
    {
        float delta = level2 + expRatio2 - (level1 + expRatio1);

        float sum = level1 + expRatio1;
        float target = level2 + expRatio2;

        while (true)
        {
            yield return new WaitForEndOfFrame();
            
            float elapsed = (delta / 1.5f) * Time.deltaTime;

            // When a step passes 1, the overflow carries into the next level's bar instead of
            // being clamped.
            if ((_expSlider.value + elapsed) > 1f)
            {
                _expSlider.value = (_expSlider.value + elapsed) - 1f;
            }
            else
            {
                _expSlider.value += elapsed;
            }
            
            sum += elapsed;
            if (sum >= target)
            {
                _expSlider.value = expRatio2;
                if (maxLevel)
                {
                    _expSlider.value = 1f;
                }
                _expLabel.text = string.Format("{0}%", (int)(_expSlider.value * 100));
                break;
            }
        }
    }

    /// <summary>
    /// Opening runs the UI script's initializer and sends the window enter event. Closing sends
    /// WINDOW_EXIT with the id from the UI script's constant table.
    /// </summary>
    public override void SetWindowActive(bool _active)
    {
        base.SetWindowActive(_active);

        int window_id = LuaScriptManager.Instance.GetLuaConstValue("WINDOW_EQUIP_INFO", false);

        if (_active)
        {
            LuaScriptManager.Instance.OnInitializeUI("WINDOW_EQUIP_INFO");
            EventManager.Instance.LateTriggerWindowEnter(window_id);
        }
        else
        {
            EventManager.Instance.LatentTriggerEvent(E_EVENT_TYPE.WINDOW_EXIT, window_id);
        }
    }

    /// <summary>
    /// In landscape the background fills the UI root and the card sits left of the info box. In
    /// portrait the background is fixed at 1280×720 near the top, a portrait background is
    /// stretched to the root width, and the card, info box and touch hint stack vertically. Stat
    /// rows are repositioned last, after the boxes have moved.
    /// </summary>
    public void OnOrientationChanged()
    {
        if(RotationManager.Instance.isLandscape)
        {
            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;
        	_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0,0);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

        	_touchIconObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0,-330);
        	_infoBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(214f,0);
        	_itemCardObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-340f,0);
        }
        else
        {
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;
        	_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0,278);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

        	_touchIconObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0,-610);
        	_infoBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0,-289);
        	_itemCardObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0,337);
        }

        UIHelper.instance.UpdateEquipStatPos(_statusBox);
    }
}
