
/// <summary>
/// One customizing choice (hair style, hair colour, eyes, makeup) of a class.
/// </summary>
public class CharacterCustomizingData
{
    public int uniqueId;
    public CharacterClassType classType;
    public CustomizingType type;
    public int index;
    public string iconName;
    public int costType;
    public int costAmount;
    public bool isVisible;
    public CustomizingColorType colorType;
    public float hairShininess;
    public float hairIntensity;

    // The type value of the row, by type.
    public string hairPrefab;
    public string[] hairColor = new string[3];
    public string eyeColor;
    public string eyesFormPath;
    public string makeupPath;
}
