/*
 * Shows a purchase-confirmation popup that previews what a shop entry contains before it is
 * bought. Show and ShowColosseumShopDataItem choose by permanentItemType between an emoticon
 * preview, built from the sprite names the emoticon table lists under the entry's table name, and
 * a customize-item preview, built from comma-separated ids looked up in the character customizing
 * table. Each path clears the grid, adds one row per entry from a prefab loaded in Awake, then
 * lays out the grid, resets scrolling, activates the popup and fills the name and price labels.
 * OnEnable and OnDisable report the popup's open state to the village HUD, and the Yes, No and
 * Close buttons hand the decision to PopupManager.
 */
using System.Collections.Generic;
using UnityEngine;

[PopupPrefab(PopupPrefabPath.M4_UI__PopupUI__PopupBuyEmoticon)]
public class PopupBuyEmoticon : BasePopup
{
    public UIGrid grid;
    public UIScrollView scrollView;
    public UILabel priceLabel;
    public UILabel itemNameLabel;
    public UISprite priceIcon;

    private GameObject _emoticonPrefab;
    private GameObject _customizeItemPrefab;

    private void OnEnable()
    {
        // Checking both the HUD instance and its UI lets the popup open where no village HUD
        // exists; OnDisable mirrors this with false so the menu state is restored when the popup
        // closes.
        if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
        {
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(PopupPrefabPath.M4_UI__PopupUI__PopupBuyEmoticon, true);
        }
    }

    private void OnDisable()
    {
        if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
        {
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(PopupPrefabPath.M4_UI__PopupUI__PopupBuyEmoticon, false);
        }
    }

    public override void Init(object init)
    {
    }

    public override void Close()
    {
    }

    /// <summary>
    /// The two row prefabs are loaded once and reused by every later Show call; if a load returns
    /// null, the show methods add no rows but still fill the labels.
    /// </summary>
    private void Awake()
    {
        if (_emoticonPrefab == null)
        {
            _emoticonPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/Emoticon", "None");
        }

        if (_customizeItemPrefab == null)
        {
            _customizeItemPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/PowderItem", "None");
        }
        
        var okButton = transform.Find("Window/BtnYes").GetComponent<UIButton>();
        var noButton = transform.Find("Window/BtnNo").GetComponent<UIButton>();
        var closeButton = transform.Find("Window/BtnClose").GetComponent<UIButton>();

        // EventDelegate.Set replaces the onClick list instead of appending to it, so each button
        // ends up with a single handler, and No and Close both cancel.
        EventDelegate.Set(okButton.onClick, OnClickOkButton); 
        EventDelegate.Set(noButton.onClick, OnClickCloseButton); 
        EventDelegate.Set(closeButton.onClick, OnClickCloseButton); 
    }

    public void Show(PeriodShopData data)
    {
        if (data.permanentItemType == PermanentItemType.CustomizeItem)
        {
            ShowCustomizeItem(data.PackageItemID, data.NameStringID, data.BuyPrice);
        }
        else
        {
            ShowEmoticon(data.TableName, data.NameStringID, data.BuyPrice);
        }
        
    }

    public void ShowEmoticon(string TableName, string NameStringID, int BuyPrice)
    {
        // The popup is reused between shop entries, so rows from the previous preview must be
        // removed before new ones are added.
        grid.DeleteAllChild();
        List<string> emoticonTable = TableManager.instance.GetTable<EmoticonTable>().GetEmoticonTable(TableName);

        // When the table name is unknown, the labels are blanked and the method returns before
        // activating the popup.
        if (emoticonTable == null)
        {
            itemNameLabel.text = string.Empty;
            priceLabel.text = string.Empty;
            return;
        }
        for (int i = 0; i < emoticonTable.Count; i++)
        {
            if (_emoticonPrefab)
            {
                GameObject emoticonItem = NGUITools.AddChild(grid.gameObject, _emoticonPrefab);
                emoticonItem.name = emoticonTable[i];
                GameObject emoticon = emoticonItem.transform.Find("Icon").GetComponent<UISprite>().gameObject;
                emoticon.GetComponent<UISprite>().spriteName = emoticonTable[i];
                // Disabling the collider and button keeps preview rows from reacting to clicks,
                // making them display-only.
                emoticonItem.GetComponent<BoxCollider>().enabled = false;
                emoticonItem.GetComponent<UIButton>().enabled = false;
            }
        }
        grid.Reposition();
        // Resetting the drag amount to zero scrolls a reused view back to its first row.
        scrollView.SetDragAmount(0, 0, false);
        gameObject.SetActive(true);
        itemNameLabel.SetText(TableManager.instance.GetItemStringData(NameStringID));
        // N0 prints the price with no decimals and with group separators, so 12500 becomes
        // "12,500" under a culture that uses commas.
        priceLabel.text = string.Format("{0:N0}", BuyPrice);
    }

    private void ShowCustomizeItem(string packageItemIdList, string NameStringID, int BuyPrice)
    {
        grid.DeleteAllChild();

        // For example, "101,205" yields two ids; each is parsed as an integer and looked up, and
        // ids with no customizing data are skipped by the continue below.
        string[] strArray = packageItemIdList.Split(',');
        if (strArray == null || strArray.Length == 0)
        {
            itemNameLabel.text = string.Empty;
            priceLabel.text = string.Empty;
            return;
        }
        for (int i = 0; i < strArray.Length; i++)
        {
            if (_customizeItemPrefab)
            {
                var data = TableManager.instance.GetTable<CharacterCustomizingTable>().GetCharacterCustomizingData(int.Parse(strArray[i]));
                
                if (data == null)
                {
                    continue;
                }

                GameObject go = NGUITools.AddChild(grid.gameObject, _customizeItemPrefab);
                // The row is activated explicitly, so it shows whatever active state the prefab
                // was saved with.
                go.SetActive(true);

                InitCustomizeItem(go, data);
            }
        }
        grid.Reposition();
        scrollView.SetDragAmount(0, 0, false);
        gameObject.SetActive(true);
        itemNameLabel.SetText(TableManager.instance.GetItemStringData(NameStringID));
        priceLabel.text = string.Format("{0:N0}", BuyPrice);
    }

    /// <summary>
    /// Every variant child and the price box are hidden first, then the switch re-enables only the
    /// child matching the data's type; a type outside these five cases leaves the row blank.
    /// </summary>
    private void InitCustomizeItem(GameObject go, CharacterCustomizingData customizingData) 
    {
        go.transform.Find("Select").gameObject.SetActive(false);
        go.transform.Find("PriceBox/IconDia").gameObject.SetActive(false);
        go.transform.Find("PriceBox/PriceCount").gameObject.SetActive(false);
        go.transform.Find("Face").gameObject.SetActive(false);
        go.transform.Find("Hair").gameObject.SetActive(false);
        go.transform.Find("Eye").gameObject.SetActive(false);
        go.transform.Find("EyeColor").gameObject.SetActive(false);
        go.transform.Find("HairColor").gameObject.SetActive(false);

        switch (customizingData.type)
        {
            case CustomizingType.HairStyle:
                var hairIcon = go.transform.Find("Hair").GetComponent<UISprite>();
                hairIcon.spriteName = customizingData.iconName;
                hairIcon.gameObject.SetActive(true);
                break;
            case CustomizingType.HairColor:
                var hairColor = go.transform.Find("HairColor").gameObject;
                hairColor.SetActive(true);
                var hairColorBox01 = hairColor.transform.Find("ColorBox01").GetComponent<UISprite>();
                var hairColorBox02 = hairColor.transform.Find("ColorBox02").GetComponent<UISprite>();

                Color iconColor;

                // A Single color fills both boxes from hairColor[1]; a TwoTone color puts
                // hairColor[1] in the first box and hairColor[0] in the second.
                switch (customizingData.colorType)
                {
                    case CustomizingColorType.Single:
                        ColorUtility.TryParseHtmlString(customizingData.hairColor[1], out iconColor);
                        hairColorBox02.color = hairColorBox01.color = iconColor;
                        break;
                    case CustomizingColorType.TwoTone:
                        ColorUtility.TryParseHtmlString(customizingData.hairColor[1], out iconColor);
                        hairColorBox01.color = iconColor;
                        ColorUtility.TryParseHtmlString(customizingData.hairColor[0], out iconColor);
                        hairColorBox02.color = iconColor;
                        break;
                }
                break;
            case CustomizingType.EyesColor:
                var eyeColor = go.transform.Find("EyeColor").gameObject;
                eyeColor.SetActive(true);
                var eyeColorBox = eyeColor.transform.Find("ColorBox").GetComponent<UISprite>();

                ColorUtility.TryParseHtmlString(customizingData.eyeColor, out iconColor);
                eyeColorBox.color = iconColor;
                break;

            case CustomizingType.EyesForm:
                var eyeIcon = go.transform.Find("Eye").GetComponent<UISprite>();
                // Eye form and makeup use the object name from an asset path as the sprite name,
                // unlike hair style, which has its own icon name.
                var eyeForm = PathUtility.GetObjectName(customizingData.eyesFormPath);
                eyeIcon.spriteName = eyeForm;
                eyeIcon.gameObject.SetActive(true);
                break;

            case CustomizingType.Makeup:
                var faceIcon = go.transform.Find("Face").GetComponent<UISprite>();
                var makeup = PathUtility.GetObjectName(customizingData.makeupPath);
                faceIcon.spriteName = makeup;
                faceIcon.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Colosseum entries go through the same type-based choice as Show, so both shops render
    /// previews identically.
    /// </summary>
    public void ShowColosseumShopDataItem(ColosseumShopDataItem data)
    {
        if (data.permanentItemType == PermanentItemType.CustomizeItem)
        {
            ShowCustomizeItem(data.PackageItemID, data.NameStringID, data.BuyPrice);
        }
        else
        {
            ShowEmoticon(data.TableName, data.NameStringID, data.BuyPrice);
        }


    }

    /// <summary>
    /// The popup does not act on the purchase itself; confirm and cancel are resolved by
    /// PopupManager.
    /// </summary>
    private void OnClickOkButton()
    {
        PopupManager.instance.OnClickOkButton();
    }

    private void OnClickCloseButton()
    {
        PopupManager.instance.OnClickCancelButton();
    }
}
