using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MiniJSON;
using Ai;

/// <summary>
/// Shared resource helpers: animation kind groups, character material shaders, AI data, quest list
/// items, skill slot icons and skill purchase checks.
/// </summary>
public static class GameResource
{
    public const string SKILL_ICON_PATH = "Textures/M4_Textures/Icon_Skill/";
    public const string AI_DATA_PATH = "Xmls/Ai/";
    public const string DEFAULT_QUEST_LIST_ITEM = "UI/M4_UI/ScrollViewItem/QuestBox";
    private const string SHADER_PREFIX = "VESTINEL/CHA - ";

    #region animation

    /// <summary>
    /// The group of an animation kind, read from its name: IDLE*, WALK*/RUN* (MOVE), SMART_DASH,
    /// EVASION*, JUMP*, ATTACK*/JUMP_ATTACK*, SKILL*/ADVANCED, SUMMON, APPEAR, HIT*, DIE*/REVIVE*.
    /// Event animations count as idle.
    /// </summary>
    public static ActionType AniKind2AniType(ActionKind kind)
    {
        if (kind == ActionKind.SUMMON)
        {
            return ActionType.SUMMON;
        }
        if (kind == ActionKind.APPEAR)
        {
            return ActionType.APPEAR;
        }
        if (kind == ActionKind.ADVANCED)
        {
            return ActionType.SKILL;
        }
        if (kind == ActionKind.SMART_DASH)
        {
            return ActionType.DASH;
        }

        string name = kind.ToString();
        if (name.StartsWith("WALK") || name.StartsWith("RUN"))
        {
            return ActionType.MOVE;
        }
        if (name.StartsWith("EVASION"))
        {
            return ActionType.EVASION;
        }
        if (name.StartsWith("JUMP_ATTACK") || name.StartsWith("ATTACK"))
        {
            return ActionType.ATTACK;
        }
        if (name.StartsWith("JUMP"))
        {
            return ActionType.JUMP;
        }
        if (name.StartsWith("SKILL"))
        {
            return ActionType.SKILL;
        }
        if (name.StartsWith("HIT"))
        {
            return ActionType.HIT;
        }
        if (name.StartsWith("DIE") || name.StartsWith("REVIVE"))
        {
            return ActionType.DIE;
        }
        return ActionType.IDLE;
    }

    #endregion

    #region materials

    /// <summary>
    /// The shader name of a material kind: "VESTINEL/CHA - " and the kind's words, e.g.
    /// DIFFUSE_MASK_FLASH_RIMLIGHT gives "VESTINEL/CHA - Diffuse Mask Flash RimLight".
    /// </summary>
    public static string GetMaterialName(MaterialKind kind)
    {
        string[] words = kind.ToString().Split('_');
        StringBuilder sb = new StringBuilder(SHADER_PREFIX);
        for (int i = 0; i < words.Length; ++i)
        {
            if (i > 0)
            {
                sb.Append(' ');
            }
            string w = words[i];
            if (w == "RIMLIGHT")
            {
                sb.Append("RimLight");
            }
            else if (w == "1SIDE" || w == "2SIDE")
            {
                sb.Append(w.Substring(0, 1)).Append("Side");
            }
            else
            {
                sb.Append(w.Substring(0, 1)).Append(w.Substring(1).ToLowerInvariant());
            }
        }
        return sb.ToString();
    }

    public static Shader GetMaterialShader(string shaderName)
    {
        return Shader.Find(shaderName);
    }

    /// <summary>
    /// The kind whose shader the material uses; DIFFUSE when it uses none of them.
    /// </summary>
    public static MaterialKind GetMaterialKind(Material material)
    {
        if (material == null || material.shader == null)
        {
            return MaterialKind.DIFFUSE;
        }
        string shaderName = material.shader.name;
        for (int i = 0; i < (int)MaterialKind.LAST; ++i)
        {
            if (GetMaterialName((MaterialKind)i) == shaderName)
            {
                return (MaterialKind)i;
            }
        }
        return MaterialKind.DIFFUSE;
    }

    /// <summary>
    /// The base type of a kind: the blocks of eight (six for CUTOFF) in MaterialKind.
    /// </summary>
    public static MaterialType GetMaterialType(MaterialKind kind)
    {
        int k = (int)kind;
        if (k < (int)MaterialKind.DIFFUSE_NORMAL) return MaterialType.DIFFUSE;
        if (k < (int)MaterialKind.DIFFUSE_MASK) return MaterialType.DIFFUSE_NORMAL;
        if (k < (int)MaterialKind.DIFFUSE_MASK_NORMAL) return MaterialType.DIFFUSE_MASK;
        if (k < (int)MaterialKind.DIFFUSE_CUTOFF_1SIDE) return MaterialType.DIFFUSE_MASK_NORMAL;
        if (k < (int)MaterialKind.SPECULAR) return MaterialType.DIFFUSE_CUTOFF;
        if (k < (int)MaterialKind.SPECULAR_NORMAL) return MaterialType.SPECULAR;
        if (k < (int)MaterialKind.SPECULAR_MASK) return MaterialType.SPECULAR_NORMAL;
        if (k < (int)MaterialKind.SPECULAR_MASK_NORMAL) return MaterialType.SPECULAR_MASK;
        if (k < (int)MaterialKind.LAST) return MaterialType.SPECULAR_MASK_NORMAL;
        return MaterialType.DIFFUSE;
    }

    #endregion

    #region AI

    /// <summary>
    /// The AI graph of an AI id, read fresh (each actor keeps its own node states) from
    /// Xmls/Ai/&lt;id&gt;: a JSON list of nodes (or {"datas": [...]}), each with its dataType.
    /// Empty when there is no such AI.
    /// </summary>
    public static Dictionary<int, BaseAiData> GetAi(string id)
    {
        Dictionary<int, BaseAiData> result = new Dictionary<int, BaseAiData>();
        if (string.IsNullOrEmpty(id))
        {
            return result;
        }

        TextAsset text = jRes.LoadData<TextAsset>(AI_DATA_PATH + id);
        if (text == null)
        {
            GLog.Debug.LogWarning("AI data not found: " + id);
            return result;
        }

        object parsed = Json.Deserialize(text.text);
        List<object> nodes = parsed as List<object>;
        Dictionary<string, object> root = parsed as Dictionary<string, object>;
        if (nodes == null && root != null && root.ContainsKey("datas"))
        {
            nodes = root["datas"] as List<object>;
        }
        if (nodes == null)
        {
            return result;
        }

        for (int i = 0; i < nodes.Count; ++i)
        {
            Dictionary<string, object> node = nodes[i] as Dictionary<string, object>;
            if (node == null)
            {
                continue;
            }
            AiDataType type = node.GetEnum<AiDataType>("dataType", AiDataType.None);
            BaseAiData data = BaseAiData.Create(type);
            if (data == null)
            {
                continue;
            }
            data.Deserialize(node);
            result[data.id] = data;
        }
        return result;
    }

    #endregion

    #region quest list

    /// <summary>
    /// Adds a quest list item (prefab) under parent and fills it with the quest.
    /// </summary>
    public static GameObject LoadQuestListItem(GameObject parent, QuestInfo questInfo, string prefabPath = DEFAULT_QUEST_LIST_ITEM)
    {
        GameObject prefab = jRes.LoadData_UI<GameObject>(prefabPath);
        if (prefab == null)
        {
            GLog.Debug.LogError("Quest list item not found: " + prefabPath);
            return null;
        }

        GameObject item = NGUITools.AddChild(parent, prefab);

        PromoteQuestListItem promoteItem = item.GetComponent<PromoteQuestListItem>();
        PromoteQuestInfo promoteInfo = questInfo as PromoteQuestInfo;
        if (promoteItem != null && promoteInfo != null)
        {
            promoteItem.SetData(promoteInfo);
            return item;
        }

        QuestListItem questItem = item.GetComponent<QuestListItem>();
        if (questItem == null)
        {
            questItem = item.AddComponent<QuestListItem>();
        }
        questItem.SetData(questInfo);
        return item;
    }

    #endregion

    #region equipment names

    /// <summary>
    /// String table key of an equipment part, e.g. "GameUI_Common_EquipParts_Helmet".
    /// </summary>
    public static string GetEquipPartsString(CharacterEquipParts parts)
    {
        if (parts == CharacterEquipParts.Accessory2)
        {
            parts = CharacterEquipParts.Accessory;
        }
        return string.Format("GameUI_Common_EquipParts_{0}", parts);
    }

    /// <summary>
    /// String table key of an avatar (costume) part, e.g. "GameUI_Common_AvatarParts_Hat".
    /// </summary>
    public static string GetAvatarPartsString(CharacterAvatarParts parts)
    {
        return string.Format("GameUI_Common_AvatarParts_{0}", parts);
    }

    #endregion

    #region skill slots

    private static SkillTable skillTable
    {
        get { return TableManager.instance.GetTable<SkillTable>(); }
    }

    private static CharacterData SelectedCharacter()
    {
        return GameManager.instance.playerData.GetSelectedCharacterData();
    }

    private static void SetIcon(Transform root, string childPath, string iconImg)
    {
        Transform icon = root.Find(childPath);
        if (icon == null || string.IsNullOrEmpty(iconImg))
        {
            return;
        }
        UITexture texture = icon.GetComponent<UITexture>();
        if (texture != null)
        {
            texture.mainTexture = jRes.LoadData_UI<Texture>(SKILL_ICON_PATH + iconImg);
        }
    }

    private static void SetActive(Transform root, string childPath, bool active)
    {
        Transform child = root.Find(childPath);
        if (child != null)
        {
            child.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// The icon of a base skill: its first attribute skill's icon, or its command image.
    /// </summary>
    private static string BaseSkillIcon(CharacterClassType classType, BaseSkillTableData table)
    {
        if (table.attributeSkillList.Count > 0)
        {
            AttributeSkillTableData first = skillTable.GetAttributeSkillData(classType, table.attributeSkillList[0]);
            if (first != null && !string.IsNullOrEmpty(first.skillIconImg))
            {
                return first.skillIconImg;
            }
        }
        return table.commandImg;
    }

    /// <summary>
    /// Fills a base skill slot (BaseSkill/Icon, BaseSkill/Blind when not learned). A list slot
    /// also gets the skill's data on its SkillIconData.
    /// </summary>
    public static void SetBaseSkill(GameObject obj, int skillId, bool isListSlot, SkillCategory category = SkillCategory.NONE)
    {
        CharacterData charData = SelectedCharacter();
        if (obj == null || charData == null)
        {
            return;
        }
        BaseSkillTableData table = skillTable.GetBaseSkillData(charData.classType, skillId);
        if (table == null)
        {
            GLog.Debug.LogWarning("base skill not in table: " + skillId);
            return;
        }
        BaseSkillData own = charData.GetSkillData(skillId);

        SetIcon(obj.transform, "BaseSkill/Icon", BaseSkillIcon(charData.classType, table));
        SetActive(obj.transform, "BaseSkill/Blind", own == null);

        if (isListSlot)
        {
            SkillIconData iconData = obj.GetComponent<SkillIconData>();
            if (iconData == null)
            {
                iconData = obj.AddComponent<SkillIconData>();
            }
            iconData.SetSkillData(table, own);
        }
    }

    /// <summary>
    /// Fills a passive skill slot like a base skill slot.
    /// </summary>
    public static void SetPassiveSkill(GameObject obj, int skillId, bool isListSlot)
    {
        SetBaseSkill(obj, skillId, isListSlot, SkillCategory.PASSIVE);
    }

    /// <summary>
    /// Fills the AttributeSkill1.. slots of a base skill: the learned level's icon (or the first
    /// level's, blinded, when not learned); slots whose table id is 0 are hidden.
    /// </summary>
    public static void SetAttributeIcon(GameObject obj, List<int> attributeSkillList, int baseSkillId, bool showName, bool isListSlot)
    {
        CharacterData charData = SelectedCharacter();
        if (obj == null || charData == null || attributeSkillList == null)
        {
            return;
        }
        BaseSkillData own = charData.GetSkillData(baseSkillId);

        for (int i = 0; i < attributeSkillList.Count; ++i)
        {
            string slotName = string.Format("AttributeSkill{0}", i + 1);
            Transform slot = obj.transform.Find(slotName);
            if (slot == null)
            {
                continue;
            }
            if (attributeSkillList[i] == 0)
            {
                slot.gameObject.SetActive(false);
                continue;
            }
            slot.gameObject.SetActive(true);

            int ownId = 0;
            if (own != null && own.attributeSkillData.Count > i)
            {
                ownId = own.attributeSkillData[i].attributeSkillId;
            }
            AttributeSkillTableData table = skillTable.GetAttributeSkillData(charData.classType, ownId > 0 ? ownId : attributeSkillList[i]);
            if (table == null)
            {
                continue;
            }

            SetIcon(slot, "Icon", table.skillIconImg);
            SetActive(slot, "Blind", ownId <= 0);

            Transform nameLabel = slot.Find("SKillName");
            if (nameLabel != null)
            {
                nameLabel.gameObject.SetActive(showName);
                UILabel label = nameLabel.GetComponent<UILabel>();
                if (showName && label != null)
                {
                    label.text = TableManager.instance.GetStringData(table.skillName);
                }
            }
        }

        if (isListSlot)
        {
            SkillIconData iconData = obj.GetComponent<SkillIconData>();
            if (iconData != null)
            {
                iconData.SetSkillData(skillTable.GetBaseSkillData(charData.classType, baseSkillId), own);
            }
        }
    }

    #endregion

    #region skill purchase checks

    private static ECONFIRM_BTN CheckCost(CharacterData charData, AttributeSkillTableData table)
    {
        if (table.promotionLevel > charData.promotionLevel)
        {
            return ECONFIRM_BTN.NOT_ENOUGH_PROMOTION_LEVEL;
        }
        if (table.requireLevel > charData.level)
        {
            return ECONFIRM_BTN.NOT_ENOUGH_LEVEL;
        }
        if (table.consumeSp > charData.skillPoint)
        {
            return ECONFIRM_BTN.NOT_ENOUGH_SP;
        }
        if (table.consumGold > GameManager.instance.playerData.gold)
        {
            return ECONFIRM_BTN.NOT_ENOUGH_GOLD;
        }
        return ECONFIRM_BTN.OK;
    }

    /// <summary>
    /// Whether the selected character can learn a base skill: LEARN (buySkillId is the skill to
    /// send to /skill/buy), CLOSE when already learned, or what is missing.
    /// </summary>
    public static ECONFIRM_BTN CheckBuyBaseSkill(int skillId, ref int buySkillId)
    {
        CharacterData charData = SelectedCharacter();
        if (charData == null)
        {
            return ECONFIRM_BTN.CLOSE;
        }
        BaseSkillTableData table = skillTable.GetBaseSkillData(charData.classType, skillId);
        if (table == null || charData.GetSkillData(skillId) != null)
        {
            return ECONFIRM_BTN.CLOSE;
        }
        if (table.promotionLevel > charData.promotionLevel)
        {
            return ECONFIRM_BTN.NOT_ENOUGH_PROMOTION_LEVEL;
        }
        if (table.requireLevel > charData.level)
        {
            buySkillId = table.requireLevel;
            return ECONFIRM_BTN.NOT_ENOUGH_LEVEL;
        }
        buySkillId = skillId;
        return ECONFIRM_BTN.LEARN;
    }

    /// <summary>
    /// Whether the next level of an attribute skill can be bought: LEARN for its first level,
    /// LEVELUP, MAX, NOT_ENOUGH_BASESKILL, NOT_PROMOTION_QUEST_CLEAR (baseSkillId then holds the
    /// base skill whose promotion quest opens it), or what is missing.
    /// </summary>
    public static ECONFIRM_BTN CheckBuyAttributeSkill(int attributeSkillId, ref int baseSkillId)
    {
        CharacterData charData = SelectedCharacter();
        if (charData == null)
        {
            return ECONFIRM_BTN.CLOSE;
        }
        AttributeSkillTableData table = skillTable.GetAttributeSkillData(charData.classType, attributeSkillId);
        if (table == null)
        {
            return ECONFIRM_BTN.CLOSE;
        }

        BaseSkillData baseSkill = charData.GetSkillData(table.baseSkillID);
        if (baseSkill == null)
        {
            baseSkillId = table.baseSkillID;
            return ECONFIRM_BTN.NOT_ENOUGH_BASESKILL;
        }
        if (baseSkill.promotionQuestID > 0 && !baseSkill.isPromotionQuestClear)
        {
            baseSkillId = table.baseSkillID;
            return ECONFIRM_BTN.NOT_PROMOTION_QUEST_CLEAR;
        }

        AttributeSkillData own = charData.GetAttributeSkillData(attributeSkillId);
        AttributeSkillTableData next = table;
        if (own != null)
        {
            if (own.GetSkillLevel(false) >= table.maxAttribute)
            {
                return ECONFIRM_BTN.MAX;
            }
            // The next level's row is the id plus 1 (an id's last digit is its level, as CharacterData reads it).
            next = skillTable.GetAttributeSkillData(charData.classType, attributeSkillId + 1);
            if (next == null)
            {
                return ECONFIRM_BTN.MAX;
            }
        }

        ECONFIRM_BTN cost = CheckCost(charData, next);
        if (cost != ECONFIRM_BTN.OK)
        {
            return cost;
        }
        return own == null ? ECONFIRM_BTN.LEARN : ECONFIRM_BTN.LEVELUP;
    }

    /// <summary>
    /// Whether a passive skill can be levelled: LEVELUP (nextSkillId is the level to buy), MAX,
    /// CLOSE when the passive is not owned, or what is missing.
    /// </summary>
    public static ECONFIRM_BTN CheckBuyPassiveSkill(int skillId, ref int nextSkillId)
    {
        CharacterData charData = SelectedCharacter();
        if (charData == null)
        {
            return ECONFIRM_BTN.CLOSE;
        }
        BaseSkillData own = charData.GetSkillData(skillId);
        BaseSkillTableData baseTable = skillTable.GetBaseSkillData(charData.classType, skillId);
        if (own == null || baseTable == null || baseTable.attributeSkillList.Count == 0)
        {
            return ECONFIRM_BTN.CLOSE;
        }

        int ownId = own.attributeSkillData.Count > 0 ? own.attributeSkillData[0].attributeSkillId : 0;
        // Never learned: the first level; otherwise the next level is the owned id plus 1.
        int attributeSkillId = ownId == 0 ? baseTable.attributeSkillList[0] : ownId + 1;
        AttributeSkillTableData table = skillTable.GetAttributeSkillData(charData.classType, attributeSkillId);
        if (table == null)
        {
            return ECONFIRM_BTN.MAX;
        }
        if (ownId != 0 && own.attributeSkillData[0].GetSkillLevel(false) >= table.maxAttribute)
        {
            return ECONFIRM_BTN.MAX;
        }

        nextSkillId = attributeSkillId;
        ECONFIRM_BTN cost = CheckCost(charData, table);
        return cost != ECONFIRM_BTN.OK ? cost : ECONFIRM_BTN.LEVELUP;
    }

    #endregion
}
