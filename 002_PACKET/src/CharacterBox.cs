/*
 * Shows one character in a selectable box. Awake caches child widgets and adds a CharacterIcon,
 * SetCharacterData fills in the name and icon, and SetSelectBox or OnSelectBox keep the selection
 * flag and highlight sprite in step.
 */
using UnityEngine;

public class CharacterBox : MonoBehaviour
{
    protected CharacterIcon _characterIcon;
    protected UISprite _selectSprite;
    protected UILabel _nameLabel;
    private UIButton _boxButton;

    private bool _isSelected;
    private CharacterData _characterData;

    public UIButton boxButton
    {
        get { return _boxButton; }
    }

    public bool isSelected
    {
        get { return _isSelected; }
        set { _isSelected = value; }
    }

    public CharacterData characterData
    {
        get { return _characterData; }
    }


    void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Virtual so subclasses can extend the lookups. The null checks keep any reference already
    /// assigned, and the icon is added as a new component on this object.
    /// </summary>
    protected virtual void Initialize()
    {
        if (_selectSprite == null)
            _selectSprite = transform.Find("Select").GetComponent<UISprite>();
        if (_nameLabel == null)
            _nameLabel = transform.Find("LabelCharcterName").GetComponent<UILabel>();

        if (_characterIcon == null)
            _characterIcon = gameObject.AddComponent<CharacterIcon>();
        if (_boxButton == null)
            _boxButton = transform.GetComponent<UIButton>();
    }

    /// <summary>
    /// data must be a CharacterData; otherwise the as-cast yields null and reading its name throws.
    /// </summary>
    public virtual void SetCharacterData(ITeamListData data)
    {
        this._characterData = data as CharacterData;
        this._nameLabel.text = this._characterData.name.ToString();

        _characterIcon.SetCharacterData(_characterData);
    }

    public void SetSelectBox(bool state)
    {
        _isSelected = state;
        _selectSprite.gameObject.SetActive(state);
    }

    /// <summary>
    /// Flips the current state, whereas SetSelectBox sets an explicit value.
    /// </summary>
    public void OnSelectBox()
    {
        _isSelected = !_isSelected;
        _selectSprite.gameObject.SetActive(_isSelected);
    }

    /// <summary>
    /// Reads from the stored data, so it is valid only after SetCharacterData.
    /// </summary>
    public CharacterKeyType guid
    {
        get { return _characterData.guid; }
    }
}
