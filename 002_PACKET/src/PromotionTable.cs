using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Promotion steps per class: class, promotion level, class name, level cap, accessory slots,
/// opened base skill, special skill, leader status effect, AI names and homing distances.
/// </summary>
public class PromotionTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/PromotionTable";

    private List<PromotionData> _promotionDataList = new List<PromotionData>();

    public override void LoadTable()
    {
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParsePromotionData);
    }

    public override IEnumerator LoadTableAsync()
    {
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParsePromotionData);
    }

    private void ParsePromotionData(string[] data)
    {
        PromotionData promotionData = new PromotionData();
        if (ParseLine(data, promotionData,
                        new DataFieldDesc("classType"),
                        new DataFieldDesc("promotionLevel"),
                        new DataFieldDesc("className"),
                        new DataFieldDesc("maxLevel"),
                        new DataFieldDesc("openSlotAccessory"),
                        new DataFieldDesc("openBaseSkillID"),
                        new DataFieldDesc("specialSkillID"),
                        new DataFieldDesc("leaderStatusEffectID"),
                        new DataFieldDesc("aiName"),
                        new DataFieldDesc("pvpAI"),
                        new DataFieldDesc("homingDistanceMin"),
                        new DataFieldDesc("homingDistanceMax"),
                        new DataFieldDesc("pvpHomingDistanceMin"),
                        new DataFieldDesc("pvpHomingDistanceMax")) == true)
        {
            _promotionDataList.Add(promotionData);
        }
    }

    /// <summary>
    /// Null when the class has no such promotion step.
    /// </summary>
    public PromotionData GetPromotionData(CharacterClassType classType, int promotionLevel)
    {
        return _promotionDataList.Find(x => x.classType == classType && x.promotionLevel == promotionLevel);
    }
}
