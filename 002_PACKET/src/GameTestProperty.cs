using UnityEngine;

/// <summary>
/// Switches for test and play modes. The defaults are those of normal play: stamina is spent, SP
/// does not regenerate by itself, and skills come from the character's own data (bSkillTest).
/// </summary>
public static class GameTestProperty
{
    // Set while SimulationManager runs a simulated (networked) mission.
    public static bool bSimulationMode = false;

    public static bool bSkillTest = true;
    public static bool bStaminaSpend = true;
    public static bool bSPRegen = false;

    // The prototype camera follows the player without target framing.
    public static bool bProtoCamera = false;

    public static bool bEnableExceptionViewer = false;

    public static bool bDebugAILabel = false;
    public static UILabel DebugAILabel = null;

    public static bool bDrawAttackGizmo = false;

    /// <summary>
    /// The trail effect prefab for an element (under FX/FX_Prefab/Player/share/trail/); no element
    /// has no trail.
    /// </summary>
    public static string GetTrailPrefabName(ElementalType elementalType)
    {
        switch (elementalType)
        {
            case ElementalType.FIRE:
            case ElementalType.ICE:
            case ElementalType.WIND:
            case ElementalType.LIGHT:
            case ElementalType.DARK:
            case ElementalType.VOID:
                return "FX_Trail_" + elementalType.ToString();
            default:
                return string.Empty;
        }
    }
}
