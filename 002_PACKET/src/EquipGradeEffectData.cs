
/// <summary>
/// Effect shown on equipment of a grade, per class.
/// </summary>
public class EquipGradeEffectData
{
    public string effectId;
    public CharacterClassType classType;
    public string boneName;
    public string effectDataPath;
}
