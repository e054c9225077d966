
/*
 * Rate multipliers keyed by level and monster grade, both serialized as XML attributes.
 */
using System.Xml.Serialization;

public class MonsterGradeStat : MonsterMultiplyStat
{
    [XmlAttribute]
    public int Level;

    [XmlAttribute]
    public MonsterGrade MonsterGrade;
}
