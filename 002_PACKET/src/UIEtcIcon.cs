using UnityEngine;

/// <summary>
/// Icon of a currency or other non-item reward (gold, crystals, points...), chosen by its id,
/// with its amount.
/// </summary>
public class UIEtcIcon : MonoBehaviour
{
    public UITexture itemTexture;
    public UILabel itemCountLabel;

    private int _etcID;
    private int _count;

    private void Bind()
    {
        if (itemTexture == null) itemTexture = transform.Find("Icon").GetComponent<UITexture>();
        if (itemCountLabel == null) itemCountLabel = transform.Find("Count/Label").GetComponent<UILabel>();
    }

    public int etcID
    {
        get { return _etcID; }
    }

    public int count
    {
        get { return _count; }
    }

    /// <summary>Shows currency id with the amount; combineCount shows the amount on the icon.</summary>
    public void SetEtc(int id, int count, bool combineCount)
    {
        Bind();
        _etcID = id;
        _count = count;
        itemTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/Icon_Etc/icon_etc_{0}", id));
        itemCountLabel.gameObject.SetActive(combineCount);
        itemCountLabel.text = count.ToString("N0");
    }

    public string GetNameID()
    {
        return string.Format("GameUI_Common_Etc{0}_Name", _etcID);
    }

    public string GetDescID()
    {
        return string.Format("GameUI_Common_Etc{0}_Desc", _etcID);
    }
}
