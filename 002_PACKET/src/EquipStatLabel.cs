using UnityEngine;

/// <summary>
/// One stat row of an equipment info panel: the stat name, its value, and the change it would get
/// (green up, red down) when comparing.
/// </summary>
public class EquipStatLabel : MonoBehaviour
{
    private UILabel _nameLabel;
    private UILabel _valueLabel;
    private UILabel _diffLabel;

    void Awake()
    {
        Bind();
    }

    private void Bind()
    {
        if (_nameLabel != null)
        {
            return;
        }

        _nameLabel = transform.Find("Name").GetComponent<UILabel>();
        _valueLabel = transform.Find("Value").GetComponent<UILabel>();
        _diffLabel = transform.Find("Diff").GetComponent<UILabel>();
    }

    public void SetData(string statStringID, float value, float diff)
    {
        Bind();
        gameObject.SetActive(true);
        _nameLabel.SetTextByLocalizedString(statStringID);
        _valueLabel.text = value.ToString("#,0.##");

        if (diff == 0f)
        {
            _diffLabel.gameObject.SetActive(false);
            return;
        }

        _diffLabel.gameObject.SetActive(true);
        _diffLabel.text = diff > 0f ? "[00ff00]+" + diff.ToString("#,0.##") + "[-]" : "[ff4242]" + diff.ToString("#,0.##") + "[-]";
    }
}
