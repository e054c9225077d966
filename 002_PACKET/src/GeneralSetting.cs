/*
 * Loads the setting sheet and writes each row into the public field whose name equals the row's ID
 * cell, converting the Value cell to that field's type through reflection. Column indices are
 * resolved before parsing so GetCell can find the ID and Value columns. Rows whose ID names no
 * public instance field are skipped without a message. A value that cannot be converted is logged,
 * and the field keeps its default.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Game-wide settings of the GeneralSettingData sheet: the ID column names a public field below and
/// Value sets it. Settings without a row keep the defaults below.
/// </summary>
public class GeneralSetting : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/GeneralSetting";

    public string default_player_nickname = string.Empty;
    public int change_nickname_cooltime = 30;
    public int default_gacha_ticket_id;

    public int revive_item;
    public int revive_count = 1;
    public int revive_dia = 10;

    public int nest_ticket_max = 5;
    public int nest_ticket_charge = 5;
    public int nest_charge_count = 10;
    public int nest_recover_count = 10;
    public int nest_recover_addcount_applyterms = 1;
    public float nest_recover_addcount_magnification = 1f;
    public int nest_recover_addcount_sum;
    public float nest_decrease_cost_rate;
    public float nest_decrease_reward_rate;

    public int key_shop_price = 10;

    public int guild_create_cash;
    public int guild_create_gold;
    public int guild_update_cash;
    public int guild_update_gold;
    public int guild_donate_item;
    public int guild_donate_point;

    public float Equip_Levelup_ExpBonus_Dual = 1f;
    public float Equip_Levelup_ExpBonus_Parts = 1f;

    // Comma separated lists, formats as their readers expect.
    public string Academic_Summon_Check = string.Empty;
    public string PvpZoneSetting = string.Empty;
    public string TrainingSceneSetting = string.Empty;
    public string TrainingMonsterSetting = string.Empty;
    public string EventChangeSceneStartTime = string.Empty;
    public string EventChangeSceneEndTime = string.Empty;

    public override void LoadTable()
    {
        // This must run before parsing, because ParseSetting reads its cells by these indices.
        TableManager.instance.GetDataColumnIndices<GeneralSettingDataManifest>(GeneralSettingDataManifest.DATA_NAME);
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseSetting);
    }

    public override IEnumerator LoadTableAsync()
    {
        TableManager.instance.GetDataColumnIndices<GeneralSettingDataManifest>(GeneralSettingDataManifest.DATA_NAME);
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseSetting);
    }

    private void ParseSetting(string[] data)
    {
        string id = GetCell(data, GeneralSettingDataManifest.ID);
        // The field lookup is case-sensitive, so an ID must match the field name exactly, such as
        // revive_dia; renaming a field leaves its row unused without any error.
        FieldInfo field = GetType().GetField(id, BindingFlags.Instance | BindingFlags.Public);
        if (field == null)
            return;

        object value;
        // The conversion targets the field's declared type, so a float field such as
        // nest_decrease_cost_rate needs a numeric Value and an int field rejects text.
        if (TryConvert(GetCell(data, GeneralSettingDataManifest.Value), field.FieldType, out value))
            field.SetValue(this, value);
        else
            GLog.Debug.LogError("GeneralSetting: bad value for " + id);
    }
}
