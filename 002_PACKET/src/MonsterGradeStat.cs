using Protocols;

using System.Xml.Serialization;
using SwVec3 = SampleClassLibrary.Vector3D;
using SwVec2 = SampleClassLibrary.Vector2D;

/// <summary>
/// Grade multipliers keyed by both level and grade, each read from an XML attribute.
/// </summary>
public class MonsterGradeStat : MonsterMultiplyStat
{
    [XmlAttribute]
    public int Level;

    [XmlAttribute]
    public MonsterGrade MonsterGrade;
}
