/*
 * Draws one row of a boss list used for equipment crafting, and opens that boss's craft list when
 * the row is tapped. OnItemUpdate fills the name, description and image from the row's
 * EquipMakeBossInfoTable. It then turns on one part icon for each comma-separated entry in
 * makeTypeIcon. EquipMakeBossInfoItemData carries the index and table record that the list hands
 * to each row.
 */
using UnityEngine;

public class EquipMakeBossInfoItem : ListItem 
{
    public UILabel nameLabel;
    public UILabel descLabel;
    public UITexture mainTexture;
    public UISprite[] makeTypeIconSprite;


    public override void OnItemUpdate(ListItemData _data)
    {
        base.OnItemUpdate(_data);
        
        EquipMakeBossInfoTable tmpInfo = ((EquipMakeBossInfoItemData)data).info;
        
        
        nameLabel.SetTextByLocalizedString(tmpInfo.groupNameId);
        descLabel.SetTextByLocalizedString(tmpInfo.groupDescId);

        mainTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/UITextures/ItemMakeButton/" + tmpInfo.groupImageName); 
        
        var typeSprites = tmpInfo.makeTypeIcon.Split(',');
        
        // All icons are hidden first, so a reused row whose record has fewer entries shows no
        // leftover icons.
        for(int i = 0; i < makeTypeIconSprite.Length; i++)
        {
            makeTypeIconSprite[i].gameObject.SetActive(false);
        }

        for(int i = 0; i < typeSprites.Length; i++)
        {
            // Parsing ignores case and happens before the bound check. An entry that names no
            // CharacterEquipParts member therefore throws, even past the last sprite. The sprite
            // name is icon_symbol_ followed by the member name in lower case.
            CharacterEquipParts eParts = (CharacterEquipParts)System.Enum.Parse(typeof(CharacterEquipParts), typeSprites[i], true);
            
            if(makeTypeIconSprite.Length <= i) break;

            makeTypeIconSprite[i].spriteName = string.Format("icon_symbol_{0}", eParts.ToString().ToLower());
            makeTypeIconSprite[i].gameObject.SetActive(true);
        }
    }

    public void OnClickBossInfo()
    {
        EquipMakeBossInfoTable tmpInfo = ((EquipMakeBossInfoItemData)data).info;
        if(tmpInfo != null)
        {
            // The boss selection window is hidden rather than closed, and then the craft list
            // window is pushed on top.
            WindowEquipMakeBossSelect BossInfo = WindowManager.instance.PeekWindow<WindowEquipMakeBossSelect>();
            BossInfo.SetWindowActive(false);
            WindowEquipMakeList MakeListUI = WindowManager.instance.PushWindow<WindowEquipMakeList>();
            MakeListUI.SetListView(tmpInfo);
        }
    }
}
    
    

public class EquipMakeBossInfoItemData : ListItemData
{
    public EquipMakeBossInfoTable info;
    
    public EquipMakeBossInfoItemData(int _index, EquipMakeBossInfoTable _info)
    {
        index = _index;
        info = _info;
    }
}
