using UnityEngine;

/// <summary>
/// A party member's slot on the (older) quest result dialog. UpdateCharacterInfo runs every
/// frame, filling the experience bar toward the reward; it answers true once the bar is done.
/// </summary>
public class CharacterResultItem : MonoBehaviour
{
    private const float FILL_SPEED = 1.0f;

    private CharacterData _characterData;
    private float _startRatio;
    private float _targetRatio;
    private float _current;
    private int _targetLevel;

    public void Init(CharacterData characterData, RewardData reward)
    {
        _characterData = characterData;
        if (characterData == null)
        {
            return;
        }

        transform.Find("Portrait").GetComponent<UISprite>().spriteName = UIProperty.GetClassSpriteName(characterData.className);
        transform.Find("LabelLevel").GetComponent<UILabel>().text = "Lv." + characterData.level;

        int maxExp = characterData.maxExp;
        _startRatio = maxExp > 0 ? Mathf.Clamp01((float)characterData.exp / maxExp) : 1f;
        _targetLevel = characterData.level;
        _targetRatio = _startRatio;

        RewardData.RewardExp rewardExp = reward != null ? reward.GetRewardExp(characterData.guid) : null;
        if (rewardExp != null)
        {
            _targetLevel = rewardExp._characterLevel;
            _targetRatio = maxExp > 0 ? Mathf.Clamp01((float)rewardExp._characterExp / maxExp) : 1f;
        }

        _current = 0f;
        transform.Find("ExpSlider").GetComponent<UISlider>().value = _startRatio;
    }

    /// <summary>Advances the bar one frame; true when it has reached the reward.</summary>
    public bool UpdateCharacterInfo()
    {
        if (_characterData == null)
        {
            return true;
        }

        float total = (_targetLevel - _characterData.level) + _targetRatio - _startRatio;
        _current = Mathf.Min(total, _current + FILL_SPEED * Time.deltaTime);
        float now = _startRatio + _current;
        int levels = Mathf.FloorToInt(now);

        bool done = _current >= total;
        transform.Find("ExpSlider").GetComponent<UISlider>().value = done ? _targetRatio : now - levels;
        transform.Find("LabelLevel").GetComponent<UILabel>().text = "Lv." + (done ? _targetLevel : _characterData.level + levels);
        return done;
    }
}
