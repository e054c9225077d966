#region using

using System.Collections.Generic;

#endregion

/// <summary>
///     장비 추가옵션
/// </summary>
public class JsonEquipOptions
{
    /// <summary>
    ///     일반옵션정보
    /// </summary>
    public int OptionId;

    /// <summary>
    /// Value of the normal option given by OptionId.
    /// </summary>
    public float OptionValue;

    public int ItemId;

    /// <summary>
    ///     번닝옵션 적용 여부
    /// </summary>
    public bool Burning;

    /// <summary>
    ///     번닝 옵션
    /// </summary>
    public float BurningValue;

    /// <summary>
    ///     번닝 옵션 수치
    /// </summary>
    public int BurningCount;

    /// <summary>
    ///     번닝옵션에 대한 정보 ( 옵션이 적용되었을 경우 해당아이템 Count 가 적게 내려옴 )
    /// </summary>
    public string Option;

    /// <summary>
    /// Initialized here so code reading statType never sees null, even when the JSON has no such
    /// key.
    /// </summary>
    public StatType statType = new StatType();
}

/// <summary>
/// Result of a promotion: the new promotion level and the level cap that applies to the character
/// afterwards.
/// </summary>
public class JsonChangePromotionLevel
{
    public CharacterKeyType CharacterGUID;
    public int PromotionLevel;
    public int MaxLevel;
}

/// <summary>
/// Items changed by composing, plus a Gold value.
/// </summary>
public class JsonComposeItem
{
    public List<ItemData> UpdateItemList;
    public int Gold;
}

/// <summary>
/// Declares its own success and err instead of deriving from PacketBase, so it cannot be passed
/// where a PacketBase is expected.
/// </summary>
public class JsonUseItem
{
    public bool success;
    public string err;
    public List<JsonItem> ItemData;
}
