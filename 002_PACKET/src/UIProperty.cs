using UnityEngine;

/// <summary>
/// UI constants: the service locale, the character-creation preview camera, and the names of
/// class-specific sprites, textures and effects.
/// </summary>
public static class UIProperty
{
    public static LocaleType LocaleType = LocaleType.JPN;

    // Character creation / customize preview camera.
    public static Vector3 PreviewCameraTranslate = new Vector3(0f, 0.2f, 0f);
    public static Vector3 PreviewCameraRotate = new Vector3(5f, 0f, 0f);
    public static Vector3 CCPreviewCameraTranslate = new Vector3(0.6f, 0f, 0f);
    public static Vector3 CCPreviewCameraPosition = new Vector3(0f, 1.1f, 4.2f);
    public static Vector3 CCPreviewCameraRotation = new Vector3(5f, 180f, 0f);
    public static float CCPreviewCameraFOV = 30f;
    public static Vector3 CCPreviewCameraZoomPosition = new Vector3(0f, 1.55f, 1.6f);
    public static Vector3 CCPreviewCameraZoomRotation = new Vector3(5f, 180f, 0f);
    public static float CCPreviewCameraZoomFOV = 25f;

    // Drop effects, indexed by monster grade (gold) or item grade.
    public static string[] DROP_3D_FX_GOLD = new string[]
    {
        "FX_Drop_Gold_01", "FX_Drop_Gold_01", "FX_Drop_Gold_02", "FX_Drop_Gold_02", "FX_Drop_Gold_03", "FX_Drop_Gold_03", "FX_Drop_Gold_03", "FX_Drop_Gold_03",
    };

    public static string[] DROP_3D_FX_EQUIPMENT = new string[]
    {
        "FX_Drop_Equip_01", "FX_Drop_Equip_01", "FX_Drop_Equip_02", "FX_Drop_Equip_03", "FX_Drop_Equip_04", "FX_Drop_Equip_05", "FX_Drop_Equip_05", "FX_Drop_Equip_05",
    };

    public static string[] DROP_3D_FX_ETC_ITEM = new string[]
    {
        "FX_Drop_Etc_01", "FX_Drop_Etc_01", "FX_Drop_Etc_02", "FX_Drop_Etc_03", "FX_Drop_Etc_04", "FX_Drop_Etc_05", "FX_Drop_Etc_05", "FX_Drop_Etc_05",
    };

    private static string ClassKey(CharacterClassType classType)
    {
        return classType.ToString().ToLower();
    }

    /// <summary>Portrait sprite of a class, by class name ("warrior" -> "Portrait_warrior").</summary>
    public static string GetClassSpriteName(string className)
    {
        return "Portrait_" + (className ?? string.Empty).ToLower();
    }

    public static string GetCharacterSymbolName(CharacterClassType classType)
    {
        return "Symbol_" + ClassKey(classType);
    }

    public static string GetAttackTextureName(CharacterClassType classType)
    {
        return "Icon_Attack_" + ClassKey(classType);
    }

    public static string GetSpecialTextureName(CharacterClassType classType)
    {
        return "Icon_Special_" + ClassKey(classType);
    }

    public static string GetAttackSpriteName(CharacterClassType classType)
    {
        return "Icon_Attack_" + ClassKey(classType);
    }

    public static string GetSpecialSpriteName(CharacterClassType classType)
    {
        return "Icon_Special_" + ClassKey(classType);
    }

    /// <summary>The fatal (finishing) skill effect prefab of a class.</summary>
    public static string GetFatalSkillEffectName(CharacterClassType classType)
    {
        return "UI/M4_UI/HudUI/FatalSkill_" + ClassKey(classType);
    }

    /// <summary>The guild treasure box grows with the guild: one prefab per level.</summary>
    public static string GetGuildTreasureBoxPrefabName(int guildLevel)
    {
        return string.Format("Prefabs/Guild/GuildTreasureBox_{0:D2}", Mathf.Max(1, guildLevel));
    }

    /// <summary>The in-game font of the current locale.</summary>
    public static string GetLocalFontName()
    {
        switch (LocaleType)
        {
            case LocaleType.KOR:
                return "Fonts/Font_KOR";
            case LocaleType.INT:
                return "Fonts/Font_INT";
            default:
                return "Fonts/Font_JPN";
        }
    }
}
