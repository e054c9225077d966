using UnityEngine;

/// <summary>
/// A character's slot on the quest result: portrait, level and an experience bar that fills up
/// to the new experience (rolling over at each level up); isEnd once it has finished.
/// </summary>
public class ResultCharacter : MonoBehaviour
{
    /// <summary>
    /// One line of the level-up popup: 1 level/SP, 2 a new base skill, 3 a new attribute skill,
    /// 4 promotion available.
    /// </summary>
    public class CharacterLevelUpMessage
    {
        public int type;
        public int plusSp;
        public BaseSkillTableData baseSkill;
        public AttributeSkillTableData attributeSkill;
    }

    private const float FILL_TIME = 1.0f;

    private UISprite _portraitSprite;
    private UILabel _levelLabel;
    private UILabel _expLabel;
    private UISlider _expSlider;
    private GameObject _levelUpObj;

    private int _startLevel;
    private int _endLevel;
    private float _startRatio;
    private float _endRatio;
    private float _elapsed;
    private bool _isEnd = true;

    public bool isEnd
    {
        get { return _isEnd; }
    }

    private void Bind()
    {
        if (_levelLabel != null)
        {
            return;
        }

        _portraitSprite = transform.Find("Portrait").GetComponent<UISprite>();
        _levelLabel = transform.Find("LabelLevel").GetComponent<UILabel>();
        _expLabel = transform.Find("LabelExp").GetComponent<UILabel>();
        _expSlider = transform.Find("ExpSlider").GetComponent<UISlider>();
        _levelUpObj = transform.Find("LevelUp").gameObject;
    }

    private static float ExpRatio(CharacterData data, int level, int exp)
    {
        int need = data.maxExp;
        return need > 0 ? Mathf.Clamp01((float)exp / need) : 1f;
    }

    public void SetCharacterData(CharacterData characterData, RewardData.RewardExp rewardExp)
    {
        Bind();
        _portraitSprite.spriteName = UIProperty.GetClassSpriteName(characterData.className);

        _startLevel = characterData.level;
        _startRatio = ExpRatio(characterData, characterData.level, characterData.exp);
        if (rewardExp != null)
        {
            _endLevel = rewardExp._characterLevel;
            _endRatio = ExpRatio(characterData, rewardExp._characterLevel, rewardExp._characterExp);
            _expLabel.text = "+" + Mathf.Max(0, rewardExp._characterExp - characterData.exp).ToString("N0");
        }
        else
        {
            _endLevel = _startLevel;
            _endRatio = _startRatio;
            _expLabel.text = "+0";
        }

        _levelLabel.text = "Lv." + _startLevel;
        _expSlider.value = _startRatio;
        _levelUpObj.SetActive(false);
        _elapsed = 0f;
        _isEnd = false;
    }

    void Update()
    {
        if (_isEnd)
        {
            return;
        }

        // Progress runs over the whole gain: each level up is one full bar.
        _elapsed += Time.unscaledDeltaTime;
        float t = Mathf.Clamp01(_elapsed / FILL_TIME);
        float total = (_endLevel - _startLevel) + _endRatio - _startRatio;
        float now = _startRatio + total * t;
        int levels = Mathf.FloorToInt(now);
        _expSlider.value = t >= 1f ? _endRatio : now - levels;
        _levelLabel.text = "Lv." + (t >= 1f ? _endLevel : _startLevel + levels);
        if (_endLevel > _startLevel && (levels > 0 || t >= 1f))
        {
            _levelUpObj.SetActive(true);
        }

        if (t >= 1f)
        {
            _isEnd = true;
        }
    }
}
