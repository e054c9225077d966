using System.Text;
using UnityEngine;

/// <summary>
/// The panel listing an actor's current buffs and debuffs by name, shown while a buff icon is
/// held and kept up to date while it shows.
/// </summary>
public class GameBuffDetail : MonoBehaviour
{
    private Actor _actor;
    private UILabel _label;
    private readonly StringBuilder _builder = new StringBuilder();

    public Actor actor
    {
        get { return _actor; }
    }

    private UILabel label
    {
        get
        {
            if (_label == null)
            {
                _label = transform.Find("Label").GetComponent<UILabel>();
            }

            return _label;
        }
    }

    public void ShowStatusEffectDetail(ActorStatusEffect statusEffect)
    {
        gameObject.SetActive(true);
        UpdateStatusEffectDetail(statusEffect);
    }

    public void HideStatusEffectDetail()
    {
        gameObject.SetActive(false);
    }

    /// <summary>Rebuilds the list from the actor's current effects; the panel stays as it is shown or hidden.</summary>
    public void UpdateStatusEffectDetail(ActorStatusEffect statusEffect)
    {
        if (statusEffect == null)
        {
            return;
        }

        _actor = statusEffect.actor;
        if (!gameObject.activeSelf)
        {
            return;
        }

        _builder.Length = 0;
        StatusEffectTable table = TableManager.instance.GetTable<StatusEffectTable>();
        foreach (var pair in statusEffect.CurrentStateEffectList)
        {
            StatusEffectDataInfo info = table.GetStatusEffectData(pair.Key);
            if (info == null || info.hideIcon)
            {
                continue;
            }

            if (_builder.Length > 0)
            {
                _builder.Append('\n');
            }

            _builder.Append(TableManager.instance.GetStringData(info.nameStringId));
        }

        label.text = _builder.ToString();
    }
}
