// Stand-in for the game's server: the calls of costumes and customising: putting avatar items (costumes) on
// a character's avatar set and taking them off, the show flags of its avatar and equipment slots, and the look
// (hair, hair colour, eye colour...) chosen from CharacterCustomizingTable.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private void AddCostumeRoutes()
    {
        OnPlayer("/new/character/avatar", AvatarSet);
        OnPlayer("/new/character/unavatar", UnAvatar);
        OnPlayer("/new/character/avatarshowflags", AvatarShowFlags);
        OnPlayer("/new/character/equipshowflags", EquipShowFlags);
        OnPlayer("/new/character/decorate", Decorate);
    }

    // A created character's starting costumes and open looks. The first commit gives no rule: the plainest the tables
    // allow is that a character owns the AvatarTable rows of its class that are no random drop (IsRandomDrop False),
    // not worn, and has open the CharacterCustomizingTable choices of its class that cost nothing (CostAmount 0); a
    // priced choice stays locked.
    private void GiveStartingCostumes(PlayerState p, PlayerState.Character c)
    {
        foreach (DataTables.Row row in _tables.Rows("AvatarTable", "AvatarData"))
        {
            if (row.Int("EquipClass") == c.Class && !string.Equals(row.Str("IsRandomDrop"), "True", StringComparison.OrdinalIgnoreCase))
            {
                PlayerState.Avatar a = new PlayerState.Avatar();
                a.Guid = p.NewKey();
                a.AvatarId = row.Int("AvatarID");
                p.Avatars.Add(a);
            }
        }
        string className = ClassName(c.Class);
        foreach (DataTables.Row row in _tables.Rows("CharacterCustomizingTable", "CharacterCustomizingData"))
        {
            if (row.Str("ClassType") == className && row.Int("CostAmount") == 0)
            {
                c.OpenCustomizeIds.Add(row.Int("UniqueID"));
            }
        }
    }

    // CharacterTable's class names (WARRIOR, ARCHER, ...) by their class id (101, 201, ...): its third column is the
    // class family.
    private string ClassName(int cls)
    {
        foreach (string[] row in _tables.Cells("CharacterTable"))
        {
            int family;
            if (row.Length > 2 && int.TryParse(row[2], out family) && family * 100 + 1 == cls)
            {
                return row[0];
            }
        }
        return string.Empty;
    }

    // Puts an avatar on a slot of a set (AvatarID 0 takes the slot's avatar off, as the equip window's clear does).
    // An avatar worn by another character is taken off it first; the avatar's class and slot must be the table's.
    private JObject AvatarSet(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Character c = p.FindCharacter(ctx.Form("GUID"));
        int setIndex = ctx.FormInt("AvatarSetIndex");
        int part = ctx.FormInt("AvatarPartIndex");
        if (c == null || setIndex < 0 || setIndex >= PlayerState.AvatarSetCount || part < 0 || part >= PlayerState.SlotCount)
        {
            return Error("Invalid character");
        }
        string id = ctx.Form("AvatarID");
        PlayerState.Avatar avatar = null;
        PlayerState.Character other = null;
        if (id != "0" && id.Length > 0)
        {
            avatar = p.FindAvatar(id);
            if (avatar == null)
            {
                return Error("Invalid avatar");
            }
            DataTables.Row row = FindRow("AvatarTable", "AvatarData", "AvatarID", avatar.AvatarId);
            if (row == null || row.Int("EquipClass") != c.Class || row.Int("EquipSlotType") - 1 != part)
            {
                return Error("Invalid avatar");
            }
            if (avatar.CharacterGuid != "0" && avatar.CharacterGuid != c.Guid)
            {
                other = p.FindCharacter(avatar.CharacterGuid);
                if (other != null)
                {
                    TakeOffAvatar(other, avatar.Guid);
                }
            }
        }
        string pre = c.AvatarSets[setIndex][part];
        c.AvatarSets[setIndex][part] = avatar == null ? "0" : avatar.Guid;
        if (avatar != null)
        {
            avatar.CharacterGuid = c.Guid;
        }
        PlayerState.Avatar preAvatar = p.FindAvatar(pre);
        if (preAvatar != null && preAvatar != avatar && !WearsAvatar(c, pre))
        {
            preAvatar.CharacterGuid = "0";
        }
        return AvatarSetReply(c, setIndex, avatar == null ? "0" : avatar.Guid, pre, other);
    }

    // Takes an avatar off every set of the character.
    private JObject UnAvatar(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Character c = p.FindCharacter(ctx.Form("GUID"));
        PlayerState.Avatar avatar = p.FindAvatar(ctx.Form("AvatarID"));
        if (c == null || avatar == null || !WearsAvatar(c, avatar.Guid))
        {
            return Error("Invalid avatar");
        }
        TakeOffAvatar(c, avatar.Guid);
        avatar.CharacterGuid = "0";
        return AvatarSetReply(c, c.AvatarSetIndex, avatar.Guid, avatar.Guid, null);
    }

    // A set's show flags (0 hides the slot's avatar, 1 shows it), as a comma list.
    private JObject AvatarShowFlags(Ctx ctx)
    {
        PlayerState.Character c = ctx.Player.FindCharacter(ctx.Form("GUID"));
        int setIndex = ctx.FormInt("AvatarSetIndex");
        if (c == null || setIndex < 0 || setIndex >= PlayerState.AvatarSetCount || !ReadFlags(ctx.Form("AvatarShowFlags"), c.AvatarShowFlags[setIndex]))
        {
            return Error("Invalid show flags");
        }
        return AvatarSetReply(c, setIndex, "0", "0", null);
    }

    // The same for the equipment slots of an equipment set (JsonEquipShowFlagChanged).
    private JObject EquipShowFlags(Ctx ctx)
    {
        PlayerState.Character c = ctx.Player.FindCharacter(ctx.Form("GUID"));
        int setIndex = ctx.FormInt("EquipSetIndex");
        if (c == null || setIndex < 0 || setIndex >= PlayerState.EquipSetCount || !ReadFlags(ctx.Form("EquipShowFlags"), c.EquipShowFlags[setIndex]))
        {
            return Error("Invalid show flags");
        }
        JObject o = Ok();
        o["GUID"] = c.Guid;
        o["EquipSetIndex"] = setIndex;
        o["EquipItemData"] = PlayerState.ArrayOfArrays(c.EquipSets);
        o["ShowFlags"] = PlayerState.ArrayOfArrays(c.EquipShowFlags);
        return o;
    }

    // The look chosen: CustomizeIDs lists the CharacterCustomizingTable ids of hair, hair colour, eye colour, eye form
    // and makeup in that order (0: unchanged). Each must be a row of the character's class and of that kind, open to
    // the character; a locked one refuses the whole change ("Customize Locked").
    private JObject Decorate(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Character c = p.FindCharacter(ctx.Form("GUID"));
        if (c == null)
        {
            return Error("Invalid character");
        }
        string[] kinds = { "HairStyle", "HairColor", "EyesColor", "EyesForm", "Makeup" };
        string[] ids = ctx.Form("CustomizeIDs").Split(',');
        List<DataTables.Row> chosen = new List<DataTables.Row>();
        for (int i = 0; i < ids.Length && i < kinds.Length; i++)
        {
            int id;
            if (!int.TryParse(ids[i].Trim(), out id) || id == 0)
            {
                continue;
            }
            DataTables.Row row = FindRow("CharacterCustomizingTable", "CharacterCustomizingData", "UniqueID", id);
            if (row == null || row.Str("ClassType") != ClassName(c.Class) || row.Str("Type") != kinds[i])
            {
                return Error("Invalid customize");
            }
            if (!c.OpenCustomizeIds.Contains(id))
            {
                return Error("Customize Locked");
            }
            chosen.Add(row);
        }
        if (chosen.Count == 0)
        {
            return Error("Invalid customize");
        }
        foreach (DataTables.Row row in chosen)
        {
            string value = row.Str("TypeValue");
            switch (row.Str("Type"))
            {
                case "HairStyle":
                    c.HairType = value;
                    break;
                case "HairColor":
                    string[] colors = value.Split('|');
                    c.HairColor1 = colors[0];
                    c.HairColor2 = colors.Length > 1 ? colors[1] : colors[0];
                    c.HairColor3 = colors.Length > 2 ? colors[2] : colors[0];
                    c.HairShininess = Float(row, "HairShininess");
                    c.HairIntensity = Float(row, "HairIntensity");
                    break;
                case "EyesColor":
                    c.EyeColor = value;
                    break;
                case "EyesForm":
                    c.FaceType = value;
                    break;
            }
        }
        JObject o = p.CharacterJson(c);
        o["success"] = true;
        o["err"] = string.Empty;
        return o;
    }

    private DataTables.Row FindRow(string file, string sheet, string column, int id)
    {
        return _tables.Rows(file, sheet).Find(r => r.Int(column) == id);
    }

    private static float Float(DataTables.Row row, string column)
    {
        float f;
        return float.TryParse(row.Str(column), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
    }

    // An avatar set's change (JsonAvatarSet): the avatar put on (or "0"), the one it replaced, and the other
    // character that an avatar was taken from (null: none).
    private static JObject AvatarSetReply(PlayerState.Character c, int setIndex, string avatarId, string preAvatarId, PlayerState.Character other)
    {
        JObject o = Ok();
        o["GUID"] = c.Guid;
        o["AvatarSetIndex"] = setIndex;
        o["AvatarData"] = PlayerState.ArrayOfArrays(c.AvatarSets);
        o["ShowFlags"] = PlayerState.ArrayOfArrays(c.AvatarShowFlags);
        o["AvatarID"] = avatarId;
        o["PreAvatarID"] = preAvatarId;
        o["UnavatarCharacterGUID"] = other == null ? "0" : other.Guid;
        o["UnavatarAvatarSet"] = other == null ? new JArray() : PlayerState.ArrayOfArrays(other.AvatarSets);
        return o;
    }

    private static bool WearsAvatar(PlayerState.Character c, string avatarGuid)
    {
        foreach (string[] set in c.AvatarSets)
        {
            if (Array.IndexOf(set, avatarGuid) >= 0)
            {
                return true;
            }
        }
        return false;
    }

    private static void TakeOffAvatar(PlayerState.Character c, string avatarGuid)
    {
        foreach (string[] set in c.AvatarSets)
        {
            for (int s = 0; s < set.Length; s++)
            {
                if (set[s] == avatarGuid)
                {
                    set[s] = "0";
                }
            }
        }
    }

    // A comma list of 0/1 flags, one a slot, read into flags; false if it isn't one.
    private static bool ReadFlags(string list, int[] flags)
    {
        string[] parts = list.Split(',');
        if (parts.Length != flags.Length)
        {
            return false;
        }
        int[] read = new int[flags.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            if (!int.TryParse(parts[i].Trim(), out read[i]) || read[i] < 0 || read[i] > 1)
            {
                return false;
            }
        }
        read.CopyTo(flags, 0);
        return true;
    }
}
