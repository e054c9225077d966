//------------------------------------------------------------------------------
//  악세서리 아이템 상세 정보창
//------------------------------------------------------------------------------
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowAccessoryInfo)]
public class WindowAccessoryInfo : BaseSubWindow
{
    const int FIXOPTION_COUNT = 4;

    EquipData _equipData;

    UISprite _buttonLockOnSprite;
    UISprite _buttonLockOffSprite;

    UILabel[] _fixOptionLabel;
    UILabel[] _fixOptionValueLabel;

    UILabel _setNameLabel;
    UILabel _legendaryOptionLabel;
    UILabel[] _setOptionSetLabel;

    UIEquipCard _equipCard;

    StringBuilder cachedString = new StringBuilder();

    public System.Action onCloseAction { get; set; }

    /// <summary>
    /// Resolves every label and sprite by a fixed hierarchy path under this window, so these child
    /// paths must exist in the prefab for the lookups to succeed.
    /// </summary>
    void Awake()
    {
        if (_buttonLockOnSprite == null)
        {
            _buttonLockOnSprite = transform.Find("ItemInfoBox/ButtonLock/Icon_ON").GetComponent<UISprite>();
        }

        if (_buttonLockOffSprite == null)
        {
            _buttonLockOffSprite = transform.Find("ItemInfoBox/ButtonLock/Icon_Off").GetComponent<UISprite>();
        }

        _fixOptionLabel = new UILabel[FIXOPTION_COUNT];
        for (int i=0; i<FIXOPTION_COUNT; ++i)
        {
            // The shared builder is cleared before each path; without it, paths would pile up,
            // e.g. the second pass would yield "...FixOption1...FixOption2" instead of just
            // "ItemInfoBox/OptionBox/FixOption2".
            cachedString.Remove(0, cachedString.Length);
            cachedString.AppendFormat("ItemInfoBox/OptionBox/FixOption{0}", i + 1);
            _fixOptionLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
        }

        _fixOptionValueLabel = new UILabel[FIXOPTION_COUNT];
        for (int i=0; i<FIXOPTION_COUNT; ++i)
        {
            cachedString.Remove(0, cachedString.Length);
            cachedString.AppendFormat("ItemInfoBox/OptionBox/FixOption{0}/Value", i + 1);
            _fixOptionValueLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
        }

        _setNameLabel = transform.Find("ItemInfoBox/SetOptionBox/SetName").GetComponent<UILabel>();

        _legendaryOptionLabel = transform.Find("ItemInfoBox/SetOptionBox/Option1").GetComponent<UILabel>();
    }

    /// <summary>
    /// Frees the card's item renderer, then fires the close callback at most once; the field is
    /// cleared before the call so the callback can assign a new one without it being wiped.
    /// </summary>
    void OnDisable()
    {
        if (_equipCard != null)
            _equipCard.DestroyItemUiRenderer();

        var closeAction = onCloseAction;
        onCloseAction = null;
        if (closeAction != null)
            closeAction();
    }

    /// <summary>
    /// Closing does no work here; the cleanup and callback run in OnDisable instead.
    /// </summary>
    public override void Close()
    {
    }

    /// <summary>
    /// The equip card is instantiated from the loaded prefab only on the first call and reused on
    /// later calls, which just push new data into it.
    /// </summary>
    public void Init(EquipData equipData)
    {
        _equipData = equipData;

        if (_equipCard == null)
        {
            GameObject prefabItemCard = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipCard", "None");
            if (prefabItemCard != null)
            {
                Transform parentTransf = transform.Find("ItemInfoBox/ItemCard");
                if (parentTransf != null)
                {
                    GameObject cardObj = NGUITools.AddChild(parentTransf.gameObject, prefabItemCard);
                    if (cardObj != null)
                    {
                        _equipCard = cardObj.GetComponent<UIEquipCard>();
                    }
                }
            }
        }
        _equipCard.UpdateEquipData(equipData);

        // Both option texts are built with the item's equip class, since GetOptionString takes the
        // class type as an input.
        RefreshEquipOptionInfo(_equipData._equipOptions, _equipData.equipBaseTable.equipClass);
        RefreshLegendaryOptionInfo(_equipData._legendaryOption, _equipData.equipBaseTable.equipClass);
    }

    /// <summary>
    /// Clears all four slots first so a previously shown item leaves nothing behind, then fills
    /// slots in order. Example: option ids [5, 0, 7] fill slots 0 and 1, and slots 2 and 3 stay
    /// hidden.
    /// </summary>
    private void RefreshEquipOptionInfo(List<JsonEquipOptions> equipOptions, CharacterClassType classType)
    {
        for (var i = 0; i < FIXOPTION_COUNT; i++)
        {
            _fixOptionLabel[i].gameObject.SetActive(false);
            // Value labels are only hidden here, because the formatted option string, burning
            // values included, goes into the main label.
            _fixOptionValueLabel[i].gameObject.SetActive(false);
        }

        var index = 0;
        for (var i = 0; i < equipOptions.Count; i++)
        {
            // Extra options beyond the four slots are dropped.
            if (index == FIXOPTION_COUNT)
                break;

            var item = equipOptions[i];
            // An id of 0 marks an empty entry and does not take up a slot.
            if (item.OptionId == 0)
                continue;

            var optionStr = StaticFunction.GetOptionString(cachedString, item.OptionId, item.OptionValue, classType, item.Burning, item.BurningValue, false, false);
            _fixOptionLabel[index].SetTextTag("multiple combined: fixOption", optionStr);
            _fixOptionLabel[index].gameObject.SetActive(true);

            index++;
        }
    }

    private void RefreshLegendaryOptionInfo(JsonEquipOptions legendaryOption, CharacterClassType classType)
    {
        // The legendary label is hidden first and stays hidden when the item has no legendary
        // option, i.e. when its id is 0.
        _legendaryOptionLabel.gameObject.SetActive(false);

        if (legendaryOption.OptionId == 0)
            return;

        var legendaryOptionStr = StaticFunction.GetLegendaryOptionGroupString(legendaryOption.OptionId);
        _legendaryOptionLabel.SetTextTag("multiple combined: legendaryOption", legendaryOptionStr);
        _legendaryOptionLabel.gameObject.SetActive(true);
    }
}
