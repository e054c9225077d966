using UnityEngine;

/// <summary>
/// Look of a hit: the flash colour of the hit actor and the rim light direction of a breaking
/// boss part.
/// </summary>
public static class HitActionProperty
{
    public static Color HitFlashColor = new Color(1f, 0.35f, 0.35f, 1f);
    public static Vector3 BossPartsRimLightDirection = new Vector3(0f, 1f, -1f);
}
