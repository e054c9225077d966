/*
 * Loads PVP balance rates for each class family and stat from a tab-separated text table, then
 * serves them by character class. LoadTable reads the table synchronously from Resources.
 * LoadTableAsync reads it from an asset bundle or from Resources, depending on
 * GameManager.instance.useBundleData. Both end in Parse, which overwrites the thirty rate fields.
 * The Get*Rate methods map a class to one of five families (warrior, archer, cleric, sorceress,
 * academic) and return that family's rate for one stat. Any class outside those families gets 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PVPProperty : Table
{
    /// <summary>
    /// Selects which of the six stat rows GetFloat returns for a class family.
    /// </summary>
    public enum StatType
    {
        HP,
        Stamina,
        AttackSpeed,
        MoveSpeed,
        PhysicalDamage,
        MagicalDamage,
    }

    /// <summary>
    /// Path without extension, used both as the Resources path and as the bundle asset name.
    /// </summary>
    const string TABLE_FILE_NAME = "Xmls/Tables/PVPProperty";

    /// <summary>
    /// Every rate starts at 1, so before a table is parsed, or when the table asset is missing,
    /// every lookup returns 1.
    /// </summary>
    public float hpRateWarrior = 1;
    public float hpRateArcher = 1;
    public float hpRateCleric = 1;
    public float hpRateSorceress = 1;
    public float hpRateAcademic = 1;

    public float staminaRateWarrior = 1;
    public float staminaRateArcher = 1;
    public float staminaRateCleric = 1;
    public float staminaRateSorceress = 1;
    public float staminaRateAcademic = 1;

    public float attackSpeedWarrior = 1;
    public float attackSpeedArcher = 1;
    public float attackSpeedCleric = 1;
    public float attackSpeedSorceress = 1;
    public float attackSpeedAcademic = 1;

    public float moveSpeedWarrior = 1;
    public float moveSpeedArcher = 1;
    public float moveSpeedCleric = 1;
    public float moveSpeedSorceress = 1;
    public float moveSpeedAcademic = 1;

    public float physicalDamageWarrior = 1;
    public float physicalDamageArcher = 1;
    public float physicalDamageCleric = 1;
    public float physicalDamageSorceress = 1;
    public float physicalDamageAcademic = 1;

    public float magicalDamageWarrior = 1;
    public float magicalDamageArcher = 1;
    public float magicalDamageCleric = 1;
    public float magicalDamageSorceress = 1;
    public float magicalDamageAcademic = 1;

    /// <summary>
    /// Resources.Load returns null when no asset exists at the path, and Parse then leaves all
    /// rates unchanged.
    /// </summary>
    public override void LoadTable()
    {
        TextAsset ta = Resources.Load(TABLE_FILE_NAME) as TextAsset;

        Parse(ta);
    }

    /// <summary>
    /// Must be run as a coroutine. The rates change only after the load finishes, so lookups made
    /// earlier still see the previous values.
    /// </summary>
    public override IEnumerator LoadTableAsync()
    {
        // Takes the bundle path when the game is set to use bundle data; otherwise the same table
        // path is loaded asynchronously from Resources.
        if (GameManager.instance.useBundleData)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(TABLE_FILE_NAME, false);

            yield return operation;

            Parse(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest request = Resources.LoadAsync(TABLE_FILE_NAME);
            yield return request;

            // A missing asset, or one of another type, gives null here, which Parse ignores.
            Parse(request.asset as TextAsset);
        }
    }

    /// <summary>
    /// Each non-empty line is one entry: a key, a tab, then a value, where the key is a field name.
    /// A null asset returns without touching any field.
    /// </summary>
    private void Parse(TextAsset ta)
    {
        if (ta != null)
        {
            Dictionary<string, string> dataDic = new Dictionary<string, string>();

            // Lines are split on CRLF only, so a file saved with bare LF endings is read as a
            // single line, and lookups for the later keys then fail.
            string[] data = ta.text.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);

            for (int i = 0; i < data.Length; i++)
            {
                // Blank lines are skipped, including the empty string left after a trailing CRLF.
                if (string.IsNullOrEmpty(data[i])) continue;

                // Only the first two tab-separated fields are used. A line without a tab throws at
                // pair[1], and a repeated key makes Dictionary.Add throw; either way this happens
                // before any rate is assigned.
                string[] pair = data[i].Split('\t');

                dataDic.Add(pair[0], pair[1]);
            }

            // Warrior, archer, cleric and sorceress keys are required. A missing one throws
            // KeyNotFoundException, leaving earlier rates updated and later ones untouched. Values
            // use the invariant culture, so "1.25" reads as 1.25 whatever the device locale.
            hpRateWarrior = float.Parse(dataDic["hpRateWarrior"], System.Globalization.CultureInfo.InvariantCulture);
            hpRateArcher = float.Parse(dataDic["hpRateArcher"], System.Globalization.CultureInfo.InvariantCulture);
            hpRateCleric = float.Parse(dataDic["hpRateCleric"], System.Globalization.CultureInfo.InvariantCulture);
            hpRateSorceress = float.Parse(dataDic["hpRateSorceress"], System.Globalization.CultureInfo.InvariantCulture);
            // Academic keys are optional and fall back to 1 through GetValue, so a table without
            // academic rows still loads.
            hpRateAcademic = GetValue(dataDic, "hpRateAcademic", 1f);

            staminaRateWarrior = float.Parse(dataDic["staminaRateWarrior"], System.Globalization.CultureInfo.InvariantCulture);
            staminaRateArcher = float.Parse(dataDic["staminaRateArcher"], System.Globalization.CultureInfo.InvariantCulture);
            staminaRateCleric = float.Parse(dataDic["staminaRateCleric"], System.Globalization.CultureInfo.InvariantCulture);
            staminaRateSorceress = float.Parse(dataDic["staminaRateSorceress"], System.Globalization.CultureInfo.InvariantCulture);
            staminaRateAcademic = GetValue(dataDic, "staminaRateAcademic", 1f);

            attackSpeedWarrior = float.Parse(dataDic["attackSpeedWarrior"], System.Globalization.CultureInfo.InvariantCulture);
            attackSpeedArcher = float.Parse(dataDic["attackSpeedArcher"], System.Globalization.CultureInfo.InvariantCulture);
            attackSpeedCleric = float.Parse(dataDic["attackSpeedCleric"], System.Globalization.CultureInfo.InvariantCulture);
            attackSpeedSorceress = float.Parse(dataDic["attackSpeedSorceress"], System.Globalization.CultureInfo.InvariantCulture);
            attackSpeedAcademic = GetValue(dataDic, "attackSpeedAcademic", 1f);

            moveSpeedWarrior = float.Parse(dataDic["moveSpeedWarrior"], System.Globalization.CultureInfo.InvariantCulture);
            moveSpeedArcher = float.Parse(dataDic["moveSpeedArcher"], System.Globalization.CultureInfo.InvariantCulture);
            moveSpeedCleric = float.Parse(dataDic["moveSpeedCleric"], System.Globalization.CultureInfo.InvariantCulture);
            moveSpeedSorceress = float.Parse(dataDic["moveSpeedSorceress"], System.Globalization.CultureInfo.InvariantCulture);
            moveSpeedAcademic = GetValue(dataDic, "moveSpeedAcademic", 1f);

            physicalDamageWarrior = float.Parse(dataDic["physicalDamageWarrior"], System.Globalization.CultureInfo.InvariantCulture);
            physicalDamageArcher = float.Parse(dataDic["physicalDamageArcher"], System.Globalization.CultureInfo.InvariantCulture);
            physicalDamageCleric = float.Parse(dataDic["physicalDamageCleric"], System.Globalization.CultureInfo.InvariantCulture);
            physicalDamageSorceress = float.Parse(dataDic["physicalDamageSorceress"], System.Globalization.CultureInfo.InvariantCulture);
            physicalDamageAcademic = GetValue(dataDic, "physicalDamageAcademic", 1f);

            magicalDamageWarrior = float.Parse(dataDic["magicalDamageWarrior"], System.Globalization.CultureInfo.InvariantCulture);
            magicalDamageArcher = float.Parse(dataDic["magicalDamageArcher"], System.Globalization.CultureInfo.InvariantCulture);
            magicalDamageCleric = float.Parse(dataDic["magicalDamageCleric"], System.Globalization.CultureInfo.InvariantCulture);
            magicalDamageSorceress = float.Parse(dataDic["magicalDamageSorceress"], System.Globalization.CultureInfo.InvariantCulture);
            magicalDamageAcademic = GetValue(dataDic, "magicalDamageAcademic", 1f);
        }
    }

    /// <summary>
    /// Returns defaultValue only when the key is absent; a present key with a non-numeric value
    /// still throws from float.Parse.
    /// </summary>
    private float GetValue(Dictionary<string, string> dataDic, string key, float defaultValue)
    {
        return !dataDic.ContainsKey(key) ? defaultValue : float.Parse(dataDic[key], System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Example: GetHpRate(BERSERKER) falls into the warrior group and returns hpRateWarrior.
    /// </summary>
    public float GetHpRate(CharacterClassType classType)
    {
        return GetFloat(classType, StatType.HP);
    }

    public float GetStaminaRate(CharacterClassType classType)
    {
        return GetFloat(classType, StatType.Stamina);
    }

    public float GetAttackSpeedRate(CharacterClassType classType)
    {
        return GetFloat(classType, StatType.AttackSpeed);
    }

    public float GetMoveSpeedRate(CharacterClassType classType)
    {
        return GetFloat(classType, StatType.MoveSpeed);
    }

    public float GetPhysicalDamageRate(CharacterClassType classType)
    {
        return GetFloat(classType, StatType.PhysicalDamage);
    }

    public float GetMagicalDamageRate(CharacterClassType classType)
    {
        return GetFloat(classType, StatType.MagicalDamage);
    }

    /// <summary>
    /// The outer switch folds each family's *_ALL value and its three listed classes onto one set
    /// of fields; the inner switch then picks the stat.
    /// </summary>
    private float GetFloat(CharacterClassType classType, StatType statType)
    {
        switch (classType)
        {
            // Any class not listed below gets 1 for every stat.
            default:
                return 1;

            case CharacterClassType.WARRIOR_ALL:
            case CharacterClassType.WARRIOR:
            case CharacterClassType.BERSERKER:
            case CharacterClassType.MERCENARY:
                switch (statType)
                {
                    case StatType.HP:
                        return hpRateWarrior;
                    case StatType.Stamina:
                        return staminaRateWarrior;
                    case StatType.AttackSpeed:
                        return attackSpeedWarrior;
                    case StatType.MoveSpeed:
                        return moveSpeedWarrior;
                    case StatType.PhysicalDamage:
                        return physicalDamageWarrior;
                    case StatType.MagicalDamage:
                        return magicalDamageWarrior;
                }
                // Reached only if statType is outside the six named values, for example a cast
                // integer; the method then ends with 1.
                break;

            case CharacterClassType.ARCHER_ALL:
            case CharacterClassType.ARCHER:
            case CharacterClassType.HUNTER:
            case CharacterClassType.SCOUT:
                switch (statType)
                {
                    case StatType.HP:
                        return hpRateArcher;
                    case StatType.Stamina:
                        return staminaRateArcher;
                    case StatType.AttackSpeed:
                        return attackSpeedArcher;
                    case StatType.MoveSpeed:
                        return moveSpeedArcher;
                    case StatType.PhysicalDamage:
                        return physicalDamageArcher;
                    case StatType.MagicalDamage:
                        return magicalDamageArcher;
                }
                break;

            case CharacterClassType.CLERIC_ALL:
            case CharacterClassType.CLERIC:
            case CharacterClassType.PRIEST:
            case CharacterClassType.INQUISITOR:
                switch (statType)
                {
                    case StatType.HP:
                        return hpRateCleric;
                    case StatType.Stamina:
                        return staminaRateCleric;
                    case StatType.AttackSpeed:
                        return attackSpeedCleric;
                    case StatType.MoveSpeed:
                        return moveSpeedCleric;
                    case StatType.PhysicalDamage:
                        return physicalDamageCleric;
                    case StatType.MagicalDamage:
                        return magicalDamageCleric;
                }
                break;

            case CharacterClassType.SORCERESS_ALL:
            case CharacterClassType.SORCERESS:
            case CharacterClassType.ELEMENTALIST:
            case CharacterClassType.CYPHER:
                switch (statType)
                {
                    case StatType.HP:
                        return hpRateSorceress;
                    case StatType.Stamina:
                        return staminaRateSorceress;
                    case StatType.AttackSpeed:
                        return attackSpeedSorceress;
                    case StatType.MoveSpeed:
                        return moveSpeedSorceress;
                    case StatType.PhysicalDamage:
                        return physicalDamageSorceress;
                    case StatType.MagicalDamage:
                        return magicalDamageSorceress;
                }
                break;

            case CharacterClassType.ACADEMIC_ALL:
            case CharacterClassType.ACADEMIC:
            // TEMP_502 and TEMP_503 share the academic rates with ACADEMIC and ACADEMIC_ALL.
            case CharacterClassType.TEMP_502:
            case CharacterClassType.TEMP_503:
                switch (statType)
                {
                    case StatType.HP:
                        return hpRateAcademic;
                    case StatType.Stamina:
                        return staminaRateAcademic;
                    case StatType.AttackSpeed:
                        return attackSpeedAcademic;
                    case StatType.MoveSpeed:
                        return moveSpeedAcademic;
                    case StatType.PhysicalDamage:
                        return physicalDamageAcademic;
                    case StatType.MagicalDamage:
                        return magicalDamageAcademic;
                }
                break;
        }

        return 1;
    }
}
