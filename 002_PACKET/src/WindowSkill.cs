/*
 * Runs the skill window. Awake finds the two info popups, the skill box and the character list,
 * and registers OnChangeCharacter so that switching character refreshes the skill tab. Tapping a
 * base skill either sends a buy request, when the selected character lacks the skill and the buy
 * check returns LEARN, or opens the base skill popup. Attribute and passive skills share the
 * attribute popup. The buy response adds the skill to the character and refreshes the icon and the
 * popup.
 */
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowSkill)]
public class WindowSkill : BaseWindow
{
    /// <summary>
    //스킬 팝업
    /// </summary>

    SkillInfoPopup _baseSkillPopup;
    SkillInfoPopup _attributeSkillPopup;

    //스킬 목록
    SkillBox _skillBox;

    //캐릭터 목록
    CharacterListBox _characterListBox;

    void Start()
    {
    }

    void Update()
    {
    }

    void Awake()
    {
        if(_baseSkillPopup == null)
        {
            _baseSkillPopup = transform.Find("Popup/PopUp_BaseSkill").GetComponent<SkillInfoPopup>();
        }
        
        if(_attributeSkillPopup == null)
        {
            _attributeSkillPopup = transform.Find("Popup/PopUp_AttributeSkill").GetComponent<SkillInfoPopup>();
        }

        if(_skillBox == null)
        {
            _skillBox = transform.Find("SkillBox").GetComponent<SkillBox>();
        }


        if(_characterListBox == null)
        {
            _characterListBox = transform.Find("CharacterBox").GetComponent<CharacterListBox>();
        }

        _characterListBox._onChangeCharacter = OnChangeCharacter;
        _characterListBox.ActiveSkillPointLabel();
        
    }

    void OnEnable()
    {
    }

    public override void Close()
    {
        
    }

    /// <summary>
    /// buyCost is passed by ref to CheckBuyBaseSkill; its result is not used here.
    /// </summary>
    public void OnBaseSkill(int skillId)
    {
        CharacterData selectedChrData = GameManager.instance.playerData.GetSelectedCharacterData();
        BaseSkillData skillData = selectedChrData.GetSkillData(skillId);

        int buyCost = 0;
        if(skillData == null && GameResource.CheckBuyBaseSkill(skillId, ref buyCost) == ECONFIRM_BTN.LEARN)
        {
            MetaNetworkManager.SendBuySkill(OnRevBuySkill,skillId);
        }
        else
        {
            _baseSkillPopup.OnBaseSkill(skillId);
            _baseSkillPopup.gameObject.SetActive(true);
        }
    }

    public void OnAttributeSkill(int skillId)
    {
        _attributeSkillPopup.OnAttributeSkill(skillId);
        _attributeSkillPopup.gameObject.SetActive(true);
    }

    public void OnPassiveSkill(int skillId)
    {
        _attributeSkillPopup.OnAttributeSkill(skillId);
        _attributeSkillPopup.gameObject.SetActive(true);
    }

    /// <summary>
    /// Finds the character by the GUID in the response and returns early if it is not found.
    /// Otherwise it appends a BaseSkillData with the bought id, refreshes that icon, opens the
    /// popup and clears the loading indicator for this request.
    /// </summary>
    public void OnRevBuySkill(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        PktBuySkill info = (PktBuySkill)req;

        CharacterData chrData = GameManager.instance.playerData.GetCharacterData(info.response.GUID);

        if (chrData == null)
        {
            return;
        }

        BaseSkillData new_skill = new BaseSkillData(chrData.guid);
        {
            new_skill.baseSkillId = info.response.SkillID;
        }

        chrData.skillDataList.Add(new_skill);

        _skillBox.UpdateBaseSkillIcon(info.response.SkillID);
        _baseSkillPopup.OnBaseSkill(info.response.SkillID);
        _baseSkillPopup.gameObject.SetActive(true);

        Overlay.instance.DeactivateLoadingIndicatorReq(req);
    }


    public void UpdateAttributeSkillIcon(int attributeId)
    {
        _skillBox.UpdateAttributeSkillIcon(attributeId);
        _attributeSkillPopup.gameObject.SetActive(false);
    }

    public void OnChangeCharacter()
    {
        _skillBox.ChangeSkillTab();
    }

    /// <summary>
    /// When WindowCharacterSelect was the previous window, it is re-initialised with its own
    /// nextWindow before this window hides itself.
    /// </summary>
    public override void OnBack()
    {
        base.OnBack();

        if (typeof(WindowCharacterSelect) == preActiveWindow)
        {
            WindowCharacterSelect window = WindowManager.instance.GetWindow<WindowCharacterSelect>();
            window.Init(window.nextWindow);
        }

        this.gameObject.SetActive(false);
    }
}
