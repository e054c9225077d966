/*
 * Shows one character in a selection slot: a portrait, a level, a selected mark, a blind overlay
 * and optional HP and skill gauges. Each child widget is found by its child name on first access
 * and then cached in a private field. Callers fill the slot in one of three ways. SetEmptySlot
 * clears it and makes it unselectable. UpdateCharData(CharacterData) shows a character with the
 * gauges hidden. The DarkLair overload also shows the gauges, blinds and blocks characters with no
 * HP, and restores the selected mark. IsPossableSelect and GetCharData report what was last set.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharSelectItem : MonoBehaviour {

    /// <summary>
    /// Each accessor below looks up its child once and caches it, so the prefab must have a child
    /// with that exact name or the first access throws.
    /// </summary>
    public UISprite portraitSprite { get { if (_portraitSprite == null) _portraitSprite = transform.Find("Portrait").GetComponent<UISprite>(); return _portraitSprite; } }    

    public UILabel levelLabel { get { if (_levelLabel == null) _levelLabel = transform.Find("Level").GetComponent<UILabel>(); return _levelLabel; } }
    
    public GameObject selectedObj { get { if (_selectedObj == null) _selectedObj = transform.Find("Select").gameObject; return _selectedObj; } }
    public UISlider hpGaugeSlider { get { if (_hpGaugeSlider == null) _hpGaugeSlider = transform.Find("HpGauge").GetComponent<UISlider>(); return _hpGaugeSlider; } }
    public UISlider skillGaugeSlider { get { if (_skillGaugeSlider == null) _skillGaugeSlider = transform.Find("SkillGauge").GetComponent<UISlider>(); return _skillGaugeSlider; } }

    public GameObject blindObj { get { if (_blindObj == null) _blindObj = transform.Find("Blind").gameObject; return _blindObj; } }

    /// <summary>
    /// The button sits on this GameObject itself; its onClick list is created when null so callers
    /// can add delegates to it at once.
    /// </summary>
    public UIButton clickBtn { get { if (_clickBtn == null)
        {
            _clickBtn = transform.GetComponent<UIButton>();
            if(_clickBtn.onClick == null)
            {
                _clickBtn.onClick = new List<EventDelegate>();
            }
            
        } 
        return _clickBtn; } }

    private UISprite _portraitSprite;
    private UILabel _levelLabel;
    private GameObject _selectedObj;
    private UISlider _hpGaugeSlider;
    private UISlider _skillGaugeSlider;
    private GameObject _blindObj;
    private UIButton _clickBtn;
	
	/// <summary>
	/// Only the three fill methods set this. It becomes true when a character is shown, false for
	/// an empty slot, and in the DarkLair path it stays true only while HP is above zero.
	/// </summary>
	private bool _IsPossableSelect = false;

    private CharacterData _charData;

    public bool IsPossableSelect()
    {
        return _IsPossableSelect;
    }
    
    public CharacterData GetCharData()
    {
        return _charData;
    }

    void SetGaugeSliderActive(bool value)
    {
        hpGaugeSlider.gameObject.SetActive(value);
        skillGaugeSlider.gameObject.SetActive(value);
    }

    /// <summary>
    /// Clears the character reference, so GetCharData returns null afterwards.
    /// </summary>
    public void SetEmptySlot()
    {
        _charData = null;
        this.portraitSprite.spriteName = "portrait_slot";
        SetGaugeSliderActive(false);
        this.blindObj.SetActive(false);
        SetSelect(false);
		this.levelLabel.gameObject.SetActive( false );
		this._IsPossableSelect = false;
    }

    /// <summary>
    /// Always marks the character selectable and clears the selected mark; a null charData throws
    /// when the level is read.
    /// </summary>
    public void UpdateCharData(CharacterData charData)
    {
        this._charData = charData;
		this.levelLabel.gameObject.SetActive( true );
		StaticFunction.CharacterLevelToString( this.levelLabel, this._charData.level );
		this.portraitSprite.spriteName = UIProperty.GetClassSpriteName( this._charData.className );
        SetGaugeSliderActive(false);
        this.blindObj.SetActive(false);
        SetSelect(false);
		this._IsPossableSelect = true;
	}
    public void UpdateCharData( DarkLairInfo.DarkLairCharacterData darkCharData )
    {
        this._charData = darkCharData.m_CharacterData;
		this.levelLabel.gameObject.SetActive( true );
		StaticFunction.CharacterLevelToString( this.levelLabel, this._charData.level );
		this.portraitSprite.spriteName = UIProperty.GetClassSpriteName( this._charData.className );
		// Example: m_HP 0 makes the slot unselectable and shows the blind; m_HP 1 keeps it
		// selectable.
		this._IsPossableSelect = darkCharData.m_HP > 0;
		this.blindObj.SetActive(!this._IsPossableSelect);
        SetGaugeSliderActive(true);

        // Max HP and SP come from the actor with this guid in team 1; if no actor is found, the
        // gauges stay visible with their previous values.
        PlayerActor actor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, darkCharData.m_CharacterData.guid);
        if (actor != null)
        {
            // The ratios are clamped to 0..1, so HP 150 against a max of 100 gives 1, not 1.5.
            hpGaugeSlider.value = Mathf.Clamp01((float)darkCharData.m_HP / (float)actor.GetMaxHp());
            skillGaugeSlider.value = Mathf.Clamp01((float)darkCharData.m_SP / (float)actor.GetMaxSp());
        }

        // Here the selected state comes from the data, whereas the other fill methods always clear
        // it.
        SetSelect(darkCharData.m_Selected);
    }

    public void SetSelect(bool isSelect)
    {
        this.selectedObj.SetActive(isSelect);
    }	
}
