using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A member of a nest party: account, character look, equipment and accessory stats, as sent
/// over the relay in PLAYER_DATA_NEST.
/// </summary>
public class NestPartyInfo
{
    public PlayerKeyType user_guid;
    public CharacterKeyType guid;
    public string accountID;
    public string accountName;
    public CharacterClassType classType;
    public int level;
    public int promotionlevel;
    public int slotNum;
    public bool ready;
    public bool host;
    public int reviveCountLeft;

    public string hairPrefab;
    public Color hairColor1;
    public Color hairColor2;
    public Color hairColor3;
    public float hairShiniess;
    public float hairIntensity;
    public Color eyeColor;
    public string eyesFormPath;
    public string makeupPath;

    public List<NestEquipData> equips = new List<NestEquipData>();
    public List<NestAvatarData> avatars = new List<NestAvatarData>();
    public List<NestAccIntData> accints = new List<NestAccIntData>();
    public List<NestAccFloatData> accfloats = new List<NestAccFloatData>();
}
