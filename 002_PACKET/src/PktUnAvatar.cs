/*
 * Groups the requests that change what a character wears and which sets it uses: equipping and
 * unequipping one piece, setting and removing one avatar, choosing equipment and avatar set
 * indexes, and sending per-slot show flags. Each constructor only fills uri and param, each Parse
 * deserializes into a response type shared with sibling requests, and every HandleResponse ends
 * immediately. Requests typed with CharacterKeyType put the key into param as given, while the
 * long-based ones convert it with ToString.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

/// <summary>
/// Equips one equipment into a part slot of a given set; the reply has the same JsonEquipSet shape
/// as unequip and set-all.
/// </summary>
public class PktEquipSet : APIRequest
{
    public PktEquipSet(CharacterKeyType characterGUID, int equipSetIndex, EquipmentKeyType equipItemID, int equipPartIndex) : base()
    {
        uri = "/new/character/equip";

        param["GUID"] = characterGUID;
        param["EquipmentSetIndex"] = equipSetIndex.ToString();
        param["EquipItemID"] = equipItemID;
        param["EquipPartIndex"] = equipPartIndex.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonEquipSet>(json);
    }

    public JsonEquipSet response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Unequips using character and equipment IDs given as longs; no set or part index is sent.
/// </summary>
public class PktUnEquipSet : APIRequest
{
    public PktUnEquipSet(long characterGUID, long equipItemID) : base()
    {
        uri = "/new/character/unequip";

        param["GUID"] = characterGUID.ToString();
        param["EquipItemID"] = equipItemID.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonEquipSet>(json);
    }

    public JsonEquipSet response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}
#region Avatar
/// <summary>
/// Puts one avatar into a part slot of an avatar set and parses JsonAvatarSet, the same type
/// PktUnAvatar and PktAvatarShowFlags read.
/// </summary>
public class PktAvatarSet : APIRequest
{
    public PktAvatarSet(CharacterKeyType characterGUID, int avatarSetIndex, AvatarKeyType avatarID, int avatarPartIndex) : base()
    {
        uri = "/new/character/avatar";

        param["GUID"] = characterGUID;
        param["AvatarSetIndex"] = avatarSetIndex.ToString();
        param["AvatarID"] = avatarID;
        param["AvatarPartIndex"] = avatarPartIndex.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonAvatarSet>(json);
    }

    public JsonAvatarSet response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Removes an avatar; the equipItemID argument is sent under the AvatarID key.
/// </summary>
public class PktUnAvatar : APIRequest
{
    public PktUnAvatar(long characterGUID, long equipItemID) : base()
    {
        uri = "/new/character/unavatar";

        param["GUID"] = characterGUID.ToString();
        param["AvatarID"] = equipItemID.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonAvatarSet>(json);
    }

    public JsonAvatarSet response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}
#endregion

#region Index
/// <summary>
/// Sends only the chosen equipment set index for a character, while PktSelectSetIndex sends both
/// indexes at once.
/// </summary>
public class PktSelectEquipSet : APIRequest
{
    public PktSelectEquipSet(CharacterKeyType characterGUID, int equipSetIndex) : base()
    {
        uri = "/new/character/selectequipset";

        param["GUID"] = characterGUID;
        param["EquipmentSetIndex"] = equipSetIndex.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonSelectEquipSet>(json);
    }

    public JsonSelectEquipSet response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Sends the equipment and avatar set indexes together and parses JsonSelectSetIndex.
/// </summary>
public class PktSelectSetIndex : APIRequest
{
    public PktSelectSetIndex(CharacterKeyType characterGUID, int equipSetIndex, int avatarSetIndex) : base()
    {
        uri = "/new/character/selectsetindex";

        param["GUID"] = characterGUID;
        param["EquipmentSetIndex"] = equipSetIndex.ToString();
        param["AvatarSetIndex"] = avatarSetIndex.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonSelectSetIndex>(json);
    }

    public JsonSelectSetIndex response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Avatar-only counterpart that takes the character ID as a long.
/// </summary>
public class PktSelectAvatarSet : APIRequest
{
    public PktSelectAvatarSet(long characterGUID, int avatarSetIndex) : base()
    {
        uri = "/new/character/selectavatarset";

        param["GUID"] = characterGUID.ToString();
        param["AvatarSetIndex"] = avatarSetIndex.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonSelectAvatarSet>(json);
    }

    public JsonSelectAvatarSet response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}
#endregion

public class PktAvatarShowFlags : APIRequest
{
    /// <summary>
    /// Sends one flag per avatar slot of a set; flags 1, 0 and 1 become "1,0,1", and a null list
    /// sends "".
    /// </summary>
    public PktAvatarShowFlags(CharacterKeyType characterGUID, int avatarSetIndex, List<int> avatarShowFlags) : base()
    {
        uri = "/new/character/avatarshowflags";

        param["GUID"] = characterGUID;
        param["AvatarSetIndex"] = avatarSetIndex.ToString();
        var avatarShowFlagsString = string.Empty;
        if (avatarShowFlags != null)
        {
            for (int i = 0; i < avatarShowFlags.Count; i++)
            {
                avatarShowFlagsString += avatarShowFlags[i].ToString();
                if (i != avatarShowFlags.Count - 1)
                    avatarShowFlagsString += ",";
            }
        }

        param["AvatarShowFlags"] = avatarShowFlagsString;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonAvatarSet>(json);
    }

    public JsonAvatarSet response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

public class PktEquipShowFlags : APIRequest
{
    public PktEquipShowFlags(CharacterKeyType characterGUID, int equipSetIndex, List<int> equipShowFlags) : base()
    {
        uri = "/new/character/equipshowflags";

        param["GUID"] = characterGUID;
        // This request names the set index EquipSetIndex, not the EquipmentSetIndex key that the
        // equip and select requests use.
        param["EquipSetIndex"] = equipSetIndex.ToString();
        // Flags are joined the same way as the avatar flags, and the reply is parsed into
        // JsonEquipShowFlagChanged rather than JsonEquipSet.
        var equipShowFlagsString = string.Empty;
        if (equipShowFlags != null)
        {
            for (int i = 0; i < equipShowFlags.Count; i++)
            {
                equipShowFlagsString += equipShowFlags[i].ToString();
                if (i != equipShowFlags.Count - 1)
                    equipShowFlagsString += ",";
            }
        }

        param["EquipShowFlags"] = equipShowFlagsString;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonEquipShowFlagChanged>(json);
    }

    public JsonEquipShowFlagChanged response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}
