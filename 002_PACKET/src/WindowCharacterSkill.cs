/*
 * Skill screen for the selected character: class icon, name, skill points, a skill list box and
 * three skill info popups. Awake caches widgets by fixed child paths. Entering or resuming the
 * window reloads the selected character, checks category 0 and closes the popups. The base,
 * attribute and special handlers each show their popup and hide the other two. A bought-skill
 * reply adds the skill to the character and refreshes the list and popup. Back returns to
 * WindowCharacterSelect with its stored destination.
 */
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowCharacterSkill)]
public class WindowCharacterSkill : BaseMainWindow
{
    /// <summary>
    /// Set only in InitWindow; UpdateSkillPoint and UpdateCharacterInfo read it, so they need
    /// InitWindow to have run.
    /// </summary>
    CharacterData _characterData;

    SkillInfoPopup _baseSkillPopup = null;
    SkillInfoPopup _attributeSkillPopup = null;
    SkillInfoPopup _specialSkillPopup = null;

    SkillBox _skillBox = null;
    UISprite _characterIcon = null;
    UILabel _characterName = null;
    UILabel _skillPointLabel = null;
    UI_CheckBoxGroup _checkBoxGroup = null;

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_CHARACTER_SKILL;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_CHARACTER;
    }

    void Awake()
    {
        if (_baseSkillPopup == null)
        {
            _baseSkillPopup = transform.Find("Popup/PopUp_BaseSkill").GetComponent<SkillInfoPopup>();
        }

        if (_attributeSkillPopup == null)
        {
            _attributeSkillPopup = transform.Find("Popup/PopUp_AttributeSkill").GetComponent<SkillInfoPopup>();
        }

        if (_specialSkillPopup == null)
        {
            _specialSkillPopup = transform.Find("Popup/PopUp_SpecialSkill").GetComponent<SkillInfoPopup>();
        }

        if (_skillBox == null)
        {
            _skillBox = transform.Find("Window/SKillListBox").GetComponent<SkillBox>();
        }

        if (_characterIcon == null)
        {
            _characterIcon = transform.Find("ClassInfobox/ClassIcon").GetComponent<UISprite>();
        }

        if (_characterName == null)
        {
            _characterName = transform.Find("ClassInfobox/ClassIcon/Label").GetComponent<UILabel>();
        }

        if (_skillPointLabel == null)
        {
            _skillPointLabel = transform.Find("ClassInfobox/SpPointBox/Sp").GetComponent<UILabel>();
        }

        if (_checkBoxGroup == null)
        {
            _checkBoxGroup = transform.Find("Window/CategoryBox").GetComponent<UI_CheckBoxGroup>();
        }
    }

    void OnEnable()
    {
    }

    public override void Close()
    {
    }

    /// <summary>
    /// The character is fetched before UpdateCharacterInfo because that method reads
    /// _characterData.
    /// </summary>
    void InitWindow()
    {
        _characterData = GameManager.instance.playerData.GetSelectedCharacterData();
        UpdateCharacterInfo();

        _checkBoxGroup.SetCheckBoxState(0, true);
        CloseSkillPopup();
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        InitWindow();
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        InitWindow();
    }

    public override void OnExitWindow()
    {
    }

    public void OnBaseSkill(int skillId)
    {
        _baseSkillPopup.gameObject.SetActive(true);
        _baseSkillPopup.OnBaseSkill(skillId);

        _attributeSkillPopup.gameObject.SetActive(false);
        _specialSkillPopup.gameObject.SetActive(false);
    }

    public void OnAttributeSkill(int skillId)
    {
        _baseSkillPopup.gameObject.SetActive(false);
        _specialSkillPopup.gameObject.SetActive(false);

        _attributeSkillPopup.gameObject.SetActive(true);
        _attributeSkillPopup.OnAttributeSkill(skillId);
    }

    /// <summary>
    /// The special skill id is int param 0 of the UICommonParam on the clicked object.
    /// </summary>
    public void OnSpecialSkill(GameObject obj)
    {
        _baseSkillPopup.gameObject.SetActive(false);
        _attributeSkillPopup.gameObject.SetActive(false);

        _specialSkillPopup.gameObject.SetActive(true);
        _specialSkillPopup.OnSpecialSkill(obj.GetComponent<UICommonParam>().GetIntParam(0));
    }

    /// <summary>
    /// Shows the attribute popup but leaves the other two popups as they are.
    /// </summary>
    public void OnPassiveSkill(int skillId)
    {
        _attributeSkillPopup.gameObject.SetActive(true);
        _attributeSkillPopup.OnAttributeSkill(skillId);
    }

    //Network event recv
    public void OnRevBuySkill(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        PktBuySkill pkt = (PktBuySkill)req;
        CharacterData data = GameManager.instance.playerData.GetCharacterData(pkt.response.GUID);
        if (data == null)
        {
            return;
        }

        // Appends a new base skill entry to the character's skill list, then refreshes the list
        // icon and shows the base popup for that id.
        BaseSkillData baseSkill = new BaseSkillData(data.guid);
        baseSkill.baseSkillId = pkt.response.SkillID;
        data.skillDataList.Add(baseSkill);

        _skillBox.UpdateBaseSkillIcon(pkt.response.SkillID);
        _baseSkillPopup.OnBaseSkill(pkt.response.SkillID);
        _baseSkillPopup.gameObject.SetActive(true);

        Overlay.instance.DeactivateLoadingIndicatorReq(req);
    }

    public void UpdateSkillPoint()
    {
        _skillPointLabel.text = _characterData.skillPoint.ToString();
    }

    public void UpdateCharacterInfo()
    {
        _skillPointLabel.text = _characterData.skillPoint.ToString();
        // Name comes from a string-table lookup of the class name; the icon sprite is "symbol_"
        // plus the lowercased class.
        _characterName.text = TableManager.instance.GetStringData(_characterData.className);
        _characterIcon.spriteName = string.Format("symbol_{0}", _characterData.classType.ToString().ToLower());
    }

    public void UpdateAttributeSkillIcon(int attributeId)
    {
        _skillBox.UpdateAttributeSkillIcon(attributeId);
    }

    public void OnChangeCharacter()
    {
        _skillBox.ChangeSkillTab();
    }

    public override void OnClickBackButton()
    {
        // Pops this window first. If it was opened from WindowCharacterSelect, that window is
        // re-initialized with its own nextWindow and shown again.
        TryToPopWindow();

        if (preActiveWindow == typeof(WindowCharacterSelect))
        {
            WindowCharacterSelect window = WindowManager.instance.GetWindow<WindowCharacterSelect>();
            window.Init(window.nextWindow);
            window.SetWindowActive(true);
        }
    }

    public void CloseSkillPopup()
    {
        _baseSkillPopup.gameObject.SetActive(false);
        _attributeSkillPopup.gameObject.SetActive(false);
        _specialSkillPopup.gameObject.SetActive(false);
    }
}
