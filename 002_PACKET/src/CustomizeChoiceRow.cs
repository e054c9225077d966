using UnityEngine;

/// <summary>
/// Character creation: a row of choices (eye colour, hair colour, hair, face), one child per choice in the order of
/// the class's CharacterCustomizingTable rows of the row's kind. Init selects the first one.
/// </summary>
public class CustomizeChoiceRow : MonoBehaviour
{
    public int selectIndex = 0;

    /// <summary>The kind of look the row chooses.</summary>
    protected virtual CustomizingType customizingType
    {
        get { return CustomizingType.HairStyle; }
    }

    public void Init()
    {
        Select(0);
    }

    /// <summary>A choice's button: selects the choice (a child of the row).</summary>
    public void OnClickChoice(GameObject choice)
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            if (transform.GetChild(i) == choice.transform)
            {
                Select(i);
                return;
            }
        }
    }

    /// <summary>
    /// Marks choice index (its "Select" child), unmarks the others, and gives the class shown for creation that look
    /// (the table's row of the row's kind with that index).
    /// </summary>
    public void Select(int index)
    {
        selectIndex = index;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform mark = transform.GetChild(i).Find("Select");
            if (mark != null)
            {
                mark.gameObject.SetActive(i == index);
            }
        }

        CreateCharacterScript creation = GetComponentInParent<CreateCharacterScript>();
        int classIndex = (int)creation.SelectClass - 1;
        if (classIndex < 0 || classIndex >= GameManager.instance.playerData.defaultCharacterDataList.Count)
        {
            return;
        }
        CharacterData data = GameManager.instance.playerData.defaultCharacterDataList[classIndex];
        CharacterCustomizingData look = TableManager.instance.GetTable<CharacterCustomizingTable>().GetCharacterCustomizingData(data.classType, customizingType, index);
        if (look == null)
        {
            return;
        }
        Color color;
        switch (customizingType)
        {
            case CustomizingType.HairStyle:
                data.hairPrefab = look.hairPrefab;
                break;
            case CustomizingType.HairColor:
                if (ColorUtility.TryParseHtmlString(look.hairColor[0], out color)) data.hairColor1 = color;
                if (ColorUtility.TryParseHtmlString(look.hairColor[1], out color)) data.hairColor2 = color;
                if (ColorUtility.TryParseHtmlString(look.hairColor[2], out color)) data.hairColor3 = color;
                data.hairShininess = look.hairShininess;
                data.hairIntensity = look.hairIntensity;
                break;
            case CustomizingType.EyesColor:
                if (ColorUtility.TryParseHtmlString(look.eyeColor, out color)) data.eyeColor = color;
                break;
            case CustomizingType.EyesForm:
                data.eyesFormPath = look.eyesFormPath;
                break;
        }
    }
}
