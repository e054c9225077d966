using System;
using UnityEngine;

/// <summary>
/// Links actions to the player's skills: which learnt skill an action belongs to, and the action
/// corrections (move speed, animation speed, stamina, SP) its attribute skills give.
/// </summary>
public static class SkillManager
{
    /// <summary>
    /// The learnt skill of the given action (the controller's current one when null).
    /// </summary>
    public static BaseSkillData GetBaseSkillData(ActorController controller, ActorAction action)
    {
        if (controller == null)
            return null;

        PlayerActor player = controller.actor as PlayerActor;
        if (player == null || player.characterData == null)
            return null;

        if (action == null)
            action = controller.GetAction();
        if (action == null)
            return null;

        if (action.actorBasic.activeSkillId > 0)
        {
            BaseSkillData data = player.characterData.GetSkillData(action.actorBasic.activeSkillId);
            if (data != null)
                return data;
        }
        return GetNextBaseSkillData(controller, action.aniKind);
    }

    /// <summary>
    /// The learnt skill whose animation is actionKind.
    /// </summary>
    public static BaseSkillData GetNextBaseSkillData(ActorController controller, ActionKind actionKind)
    {
        if (controller == null)
            return null;

        PlayerActor player = controller.actor as PlayerActor;
        if (player == null || player.characterData == null)
            return null;

        BaseSkillTableData table = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(player.GetCharacterClass(), actionKind);
        if (table == null)
            return null;
        return player.characterData.GetSkillData(table.skillId);
    }

    /// <summary>
    /// Sum of the corrections of this type from the skill's attribute skills.
    /// </summary>
    public static float GetAniEffectValue(AniEffectType effectType, BaseSkillData baseSkill, CharacterClassType classType)
    {
        if (baseSkill == null || baseSkill.attributeSkillData == null)
            return 0f;

        float value = 0f;
        for (int i = 0; i < baseSkill.attributeSkillData.Count; ++i)
            value += GetAniEffectValue(effectType, baseSkill.attributeSkillData[i], classType);
        return value;
    }

    /// <summary>
    /// The correction of this type an attribute skill gives (its first effect value), 0 if none.
    /// </summary>
    public static float GetAniEffectValue(AniEffectType effectType, AttributeSkillData attributeSkill, CharacterClassType classType)
    {
        if (attributeSkill == null || attributeSkill.attributeSkillId == 0)
            return 0f;

        AttributeSkillTableData table = TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(classType, attributeSkill.attributeSkillId);
        if (table == null || table.effectType != effectType || table.effectValue == null)
            return 0f;

        float value;
        string text = table.effectValue[(int)AniEffectParam.Value1];
        if (float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
            return value;
        return 0f;
    }
}
