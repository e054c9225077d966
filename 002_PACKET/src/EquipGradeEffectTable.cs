using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Weapon grade effects of the EquipGradeEffectTable sheet: per effect id and class, the effect
/// prefab and the bone it is attached to. A row may name a main class (X_ALL) for all its jobs.
/// </summary>
public class EquipGradeEffectTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/EquipGradeEffectTable";

    private List<EquipGradeEffectData> _gradeEffectDataList = new List<EquipGradeEffectData>();

    public override void LoadTable()
    {
        TableManager.instance.GetDataColumnIndices<EquipGradeEffectTableManifest>(EquipGradeEffectTableManifest.DATA_NAME);
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseGradeEffectData);
    }

    public override IEnumerator LoadTableAsync()
    {
        TableManager.instance.GetDataColumnIndices<EquipGradeEffectTableManifest>(EquipGradeEffectTableManifest.DATA_NAME);
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseGradeEffectData);
    }

    private void ParseGradeEffectData(string[] data)
    {
        EquipGradeEffectData item = new EquipGradeEffectData();
        item.effectId = GetCell(data, EquipGradeEffectTableManifest.EffectID);
        item.classType = GetCell(data, EquipGradeEffectTableManifest.ClassType, CharacterClassType.NONE);
        item.boneName = GetCell(data, EquipGradeEffectTableManifest.Bone);
        item.effectDataPath = GetCell(data, EquipGradeEffectTableManifest.EffectData);
        _gradeEffectDataList.Add(item);
    }

    /// <summary>
    /// The row of the class itself, else the row of its main class; null when neither exists.
    /// </summary>
    public EquipGradeEffectData GetGradeEffectData(string effectId, CharacterClassType classType)
    {
        EquipGradeEffectData item = _gradeEffectDataList.Find(x => x.effectId == effectId && x.classType == classType);
        if (item == null)
        {
            CharacterClassType mainClass = StaticFunction.GetMainClassType(classType);
            item = _gradeEffectDataList.Find(x => x.effectId == effectId && x.classType == mainClass);
        }
        return item;
    }
}
