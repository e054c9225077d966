/*
 * Shows a one-off notice for newly available promotion quests and records their ids as already
 * noticed. Each quest id is mapped to its entry class type, and the first class's localized name
 * fills a single-character or multi-character message. ScenarioScript_Text types that message into
 * the dialog box, and Update advances it every frame. A left click first completes the text, and a
 * second click hides the window.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowPromoteNotice)]
public class PromoteNoticeWindow : BaseWindow
{
    GameObject		m_goDialogBox	= null;

    void Awake()
    {
        // Found by path in Awake, so Show relies on Awake having run first.
        m_goDialogBox = transform.Find("Anchor_CT/Panel/Object_Center").gameObject;
    }

    public void Show(int[] inQuestIdArray) 
    {
        List<int> lstClassType = new List<int>();
        // Class types keep the order of the ids, so lstClassType[0] belongs to the first id.
        for (int i = 0; i < inQuestIdArray.Length; i++)
        {
            lstClassType.Add(
                TableManager.instance.GetTable<QuestTable>().promoteQuestList.Find(x => x.questID == inQuestIdArray[i]).enterClassType);
        }

        // Only the first class names the notice, so inQuestIdArray must hold at least one id or
        // this index throws.
        CharacterData category = GameManager.instance.playerData.characterDataList.Find(x => (int)x.classType == lstClassType[0]);
        string sClassName = TableManager.instance.GetTable<String2Table>().GetStringData(category.classNameByPromotionLevel.ToLower());
        string sNotice = string.Empty;
        if (lstClassType.Count == 1)
        {
            sNotice = string.Format(TableManager.instance.GetStringData("GameUI_WindowPromoteNotice_Character"), sClassName);
        }
        else 
        {
            // For three ids the plural format gets the first class name and 2 as its second
            // argument.
            sNotice = string.Format(TableManager.instance.GetStringData("GameUI_WindowPromoteNotice_Characters"), sClassName, lstClassType.Count - 1);
        }
        ScenarioScript_Text.Init();
        ScenarioScript_Text.ActiveText(m_goDialogBox, sNotice, "Char_Ilyn");

        // The noticed ids are a JSON list, with "[]" when the key is absent; new ids are appended
        // without removing duplicates.
        List<int> lstIdNoticed = JsonConvert.DeserializeObject<List<int>>(PlayerPrefs.GetString("PROMOTION_NOTICED_QUEST_ID", "[]"));
        lstIdNoticed.AddRange(inQuestIdArray);   
        PlayerPrefs.SetString("PROMOTION_NOTICED_QUEST_ID", JsonConvert.SerializeObject(lstIdNoticed));  
    }

    void Update() 
    {
        ScenarioScript_Text.Update();

        if (Input.GetMouseButtonDown(0)) 
        {
            OnBack();
        }
    }

    public override void Close()
    {
        this.gameObject.SetActive(false);
    }

    public override void OnBack()
    {
        // A click on unfinished text only completes it; closing needs a further click.
        if (ScenarioScript_Text.isCompleteText()) 
        {
            Close();
        }
        else 
        {
            ScenarioScript_Text.CompleteText();
        }
    }
}
