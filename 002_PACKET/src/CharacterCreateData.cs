using System.Collections.Generic;

/// <summary>
/// A playable class: names, default look and class ratings.
/// </summary>
public class CharacterCreateData
{
    public CharacterClassType classType;
    public string className;
    public int sortIndex;
    public bool isCharOpen;
    public AttackAttrType attackAttrType;
    public string selectedVoice;
    public string facePrefab;
    // Default equipment ids, by equipment slot - 1.
    public List<int> defaultParts = new List<int>();
    public int classAttack;
    public int classDefence;
    public int classAssistant;
    public int classPartsbreak;
    public int classStunbreak;
    public int classDifficulty;
    public string characterInfoStringId;
}
