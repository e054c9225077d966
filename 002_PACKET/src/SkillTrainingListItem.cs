/*
 * Renders one row of a skill-training list in one of four layouts chosen by the item's dataType: a
 * base skill header, an attribute skill header, or a command row for either. On first use,
 * OnItemUpdate runs Init, which caches the three child layouts, wires the arrow and reward
 * buttons, and hides the eleven command icon slots. It then shows only the matching layout and
 * fills it from the item data. Button clicks update the item's folded flag and hand the item to
 * screenTraining, while Update resizes the collider and toggles the reward diamond effect every
 * frame.
 */
using UnityEngine;
using System;

/** スキル修行リストのアイテム */
public class SkillTrainingListItem : ListItem
{
    /// <summary>
    /// Guards Init so the child lookups and AddComponent calls run once per row instance; rows are
    /// refilled with other data, and each extra Init would add another ButtonListener to the same
    /// buttons.
    /// </summary>
    private bool initialized = false;
    private Transform m_tfBase = null;
    private Transform m_tfAttr = null;
    private Transform m_tfCmd = null;
    private Transform m_goCommandGrid = null;
    /// <summary>
    /// Fixed pool of icon objects found as Command0 to Command10 under Grid; slots a command does
    /// not use are deactivated rather than destroyed.
    /// </summary>
    private GameObject[] m_goCommandList;

    /// <summary>
    /// Must be assigned before any arrow or reward button is clicked, because the click handlers
    /// call into it without a null check.
    /// </summary>
    public ScreenTraining screenTraining;

    //--------------------------------------------

    private void Init()
    {
        m_tfBase = transform.Find("TrainingBaseSKill");
        // The base and attribute layouts share the same two arrow handlers, so folding behaves the
        // same for both header kinds.
        m_tfBase.Find("BackGround/Arrow_On").gameObject.AddComponent<ButtonListener>().OnClicked = OnClikArrowOn;
        m_tfBase.Find("BackGround/Arrow_Off").gameObject.AddComponent<ButtonListener>().OnClicked = OnClikArrowOff;
        m_tfBase.Find("RewardBox").gameObject.AddComponent<ButtonListener>().OnClicked = OnClikRewardBox;

        m_tfBase.Find("CompleteEffect").gameObject.SetActive(false);
        // Hidden here and again on each refill; only ActivateTrainingCompleteEffect turns it on.
        m_tfBase.Find("CompleteEffect").gameObject.AddComponent<UI_ParticleScaleForOrientation>().reactiveOnOrientationChanged = true;

        m_tfAttr = transform.Find("TrainingAttributeSKill");
        m_tfAttr.Find("BackGround/Arrow_On").gameObject.AddComponent<ButtonListener>().OnClicked = OnClikArrowOn;
        m_tfAttr.Find("BackGround/Arrow_Off").gameObject.AddComponent<ButtonListener>().OnClicked = OnClikArrowOff;

        m_tfCmd = transform.Find("TrainingSkillCommand");
        
        m_goCommandGrid = m_tfCmd.Find("Grid");
        // Init expects Command0 to Command10 to exist; a missing child makes Find return null and
        // the .gameObject access throw.
        m_goCommandList = new GameObject[11];
        for (int i = 0; i < m_goCommandList.Length; i++)
        {
            m_goCommandList[i] = m_goCommandGrid.Find("Command" + i).gameObject;
            m_goCommandList[i].gameObject.SetActive(false);
        }
        
        initialized = true;
    }
	
	void Update()
    {
        // Returns each frame until item data is present.
        if (null == data) { return; }
        SkillTrainingItemData skillTrainingItemData = (SkillTrainingItemData)data;
        // The touch area follows the row: width from the list's itemWidth, height from this item's
        // size, so folded and unfolded rows get matching colliders.
        transform.GetComponent<BoxCollider>().size = new Vector3(listView.GetListProperty().itemWidth, skillTrainingItemData.size, 1f);

        switch (skillTrainingItemData.dataType)
        {
            case SkillTrainingDataType.Base:
                if (skillTrainingItemData.trainingComplete)
                {
                    // The diamond effect is handled only for Base rows whose training is complete;
                    // other row types fall through to the empty default.
                    Transform diaEffect = m_tfBase.Find("RewardBox/IconDia/DiaEffect");
                    UI_ParticleScaleForOrientation diaEffectParticleScale = diaEffect.gameObject.GetComponent<UI_ParticleScaleForOrientation>();
                    // The scale component is added lazily here because Init does not set up
                    // DiaEffect.
                    if (null == diaEffectParticleScale)
                    {
                        diaEffect.gameObject.AddComponent<UI_ParticleScaleForOrientation>().reactiveOnOrientationChanged = true;
                    }
                    
                    if (skillTrainingItemData.rewardComplete)
                    {
                        diaEffect.gameObject.SetActive(false);
                    }
                    else
                    {
                        // The effect shows only while the row's local y is above -125, so a row at
                        // y = -100 shows it and one at y = -150 hides it; the activeSelf checks
                        // keep SetActive from being called every frame.
                        if (-125f < this.transform.localPosition.y)
                        {
                            if(!diaEffect.gameObject.activeSelf)
                            {
                                diaEffect.gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            if (diaEffect.gameObject.activeSelf)
                            {
                                diaEffect.gameObject.SetActive(false);
                            }
                        }
                    }
                }

                break;

            default:
                break;
        }
    }
    
    void OnEnable()
    {
        // m_tfBase is null until Init has run, so a row enabled before its first OnItemUpdate
        // skips the reset.
        if (m_tfBase != null)
        {
            m_tfBase.Find("CompleteEffect").gameObject.SetActive(false);
        }
        
    }

    public override void OnItemUpdate(ListItemData _data)
    {
        if (!initialized)
        {
            Init();
        }

        // data is read only after the base call, so the cast sees whatever that call leaves there;
        // an item that is not a SkillTrainingItemData makes the cast throw.
        base.OnItemUpdate(_data);
        SkillTrainingItemData skillTrainingItemData = (SkillTrainingItemData)data;
        
        switch (skillTrainingItemData.dataType)
        {
            case SkillTrainingDataType.Base:
                {
                    // Exactly one of the three child layouts is active per row, so a reused row
                    // never shows leftovers from its previous type.
                    m_tfBase.gameObject.SetActive(true);
                    m_tfAttr.gameObject.SetActive(false);
                    m_tfCmd.gameObject.SetActive(false);

                    // Reset because a recycled row may still show the effect from an earlier item.
                    m_tfBase.Find("CompleteEffect").gameObject.SetActive(false);

                    // BG
                    m_tfBase.Find("BackGround").GetComponent<UISprite>().spriteName = skillTrainingItemData.trainingComplete ? "bar_base_on" : "bar_base_off";

                    // ベーススキルアイコン
                    Texture tex = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Skill/" + skillTrainingItemData.baseData.skillId);
                    // Base rows build the icon path from baseData.skillId, while attribute rows
                    // use attrData.skillIconImg.
                    m_tfBase.Find("BaseSkillBox/Texture").GetComponent<UITexture>().mainTexture = tex;

                    // ベース　スキル名
                    m_tfBase.Find("BaseSkillNameBox/Label").GetComponent<UILabel>().SetTextByLocalizedString(skillTrainingItemData.baseData.skillName);

                    // 修行閉じメニュー
                    m_tfBase.Find("BackGround/Arrow_On").gameObject.SetActive(!skillTrainingItemData.folded);
                    // The two arrows are always opposite: Arrow_On is visible while unfolded, and
                    // clicking it sets folded to true.
                    m_tfBase.Find("BackGround/Arrow_Off").gameObject.SetActive(skillTrainingItemData.folded);

                    if (skillTrainingItemData.trainingComplete)
                    {
                        //ご褒美ボタン
                        m_tfBase.Find("RewardBox").gameObject.SetActive(true);
                        // The reward collider is 70 wide, as tall as the row and shifted 10 to the
                        // left.
                        m_tfBase.Find("RewardBox").GetComponent<BoxCollider>().size = new Vector3(70f, skillTrainingItemData.size, 1f);
                        m_tfBase.Find("RewardBox").GetComponent<BoxCollider>().center = new Vector3(-10f, 0f, 0f);

                        Transform iconDia = m_tfBase.Find("RewardBox/IconDia");
                        Transform diaCount = m_tfBase.Find("RewardBox/DiaCount");
                        Transform iconClear = m_tfBase.Find("RewardBox/IconClear");
                        // A claimed reward shows only the clear icon; an unclaimed one shows the
                        // diamond and its count.
                        if (skillTrainingItemData.rewardComplete)
                        {
                            iconDia.gameObject.SetActive(false);
                            diaCount.gameObject.SetActive(false);
                            iconClear.gameObject.SetActive(true);
                        }
                        else
                        {
                            iconDia.gameObject.SetActive(true);
                            diaCount.gameObject.SetActive(true);
                            iconClear.gameObject.SetActive(false);
                            
                            // ダイヤ獲得数
                            diaCount.GetComponent<UILabel>().text = string.Format("x {0}", skillTrainingItemData.info.RewardDiaCount.ToString());
                            // Positions shift by digit count: 150 puts the icon at -35 and the
                            // count at -28, 42 gives -35 and -16, and 7 gives -28 and -6; zero and
                            // negative counts take the one-digit branch.
                            if (99 < skillTrainingItemData.info.RewardDiaCount) //３桁以上
                            {
                                iconDia.transform.localPosition = new Vector3(-35f, 0f, 0f);
                                diaCount.transform.localPosition = new Vector3(-28f, 0f, 0f);
                            }
                            else if (9 < skillTrainingItemData.info.RewardDiaCount) //２桁
                            {
                                iconDia.transform.localPosition = new Vector3(-35f, 0f, 0f);
                                diaCount.transform.localPosition = new Vector3(-16f, 0f, 0f);
                            }
                            else //１桁
                            {
                                iconDia.transform.localPosition = new Vector3(-28f, 0f, 0f);
                                diaCount.transform.localPosition = new Vector3(-6f, 0f, 0f);
                            }
                        }    
                    }
                    else
                    {
                        m_tfBase.Find("RewardBox").gameObject.SetActive(false);
                    }
                    
                }
                break;
            // BaseCmd and AttrCmd are handled identically; both go through SetCommandSprite.
            case SkillTrainingDataType.BaseCmd:
                {
                    m_tfBase.gameObject.SetActive(false);
                    m_tfAttr.gameObject.SetActive(false);
                    m_tfCmd.gameObject.SetActive(true);

                    SetCommandSprite(skillTrainingItemData, skillTrainingItemData.mainClassType);
                }
                break;
            // The attribute layout has no reward box; only Base rows show rewards.
            case SkillTrainingDataType.Attr:
                {
                    m_tfBase.gameObject.SetActive(false);
                    m_tfAttr.gameObject.SetActive(true);
                    m_tfCmd.gameObject.SetActive(false);

                    // 修行閉じメニュー
                    m_tfAttr.Find("BackGround/Arrow_On").gameObject.SetActive(!skillTrainingItemData.folded);
                    m_tfAttr.Find("BackGround/Arrow_Off").gameObject.SetActive(skillTrainingItemData.folded);

                    // BG
                    m_tfAttr.Find("BackGround").GetComponent<UISprite>().spriteName = skillTrainingItemData.trainingComplete ? "bar_attribute_on" : "bar_attribute_off";

                    // 属性スキルアイコン
                    Texture tex = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Skill/" + skillTrainingItemData.attrData.skillIconImg);
                    m_tfAttr.Find("AttributeSkillBox/Texture").GetComponent<UITexture>().mainTexture = tex;

                    // 属性　スキル名
                    m_tfAttr.Find("AttributeSkillNameBox/Label").GetComponent<UILabel>().SetTextByLocalizedString(skillTrainingItemData.attrData.skillName);
                }
                break;
            case SkillTrainingDataType.AttrCmd:
                {
                    m_tfBase.gameObject.SetActive(false);
                    m_tfAttr.gameObject.SetActive(false);
                    m_tfCmd.gameObject.SetActive(true);

                    SetCommandSprite(skillTrainingItemData, skillTrainingItemData.mainClassType);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Call only after the row's first OnItemUpdate, since m_tfBase is null until Init runs.
    /// </summary>
    public void ActivateTrainingCompleteEffect()
    {
        m_tfBase.Find("CompleteEffect").gameObject.SetActive(true);
    }
    
    public void OnClikArrowOn(ButtonListener _btn)
    {
        (GetData() as SkillTrainingItemData).folded = true;
        screenTraining.OnClikArrowOn(GetData() as SkillTrainingItemData);
    }

    public void OnClikArrowOff(ButtonListener _btn)
    {
        (GetData() as SkillTrainingItemData).folded = false;
        screenTraining.OnClikArrowOff(GetData() as SkillTrainingItemData);
    }

    public void OnClikRewardBox(ButtonListener _btn)
    {
        // The reward click changes no item state here; any change to rewardComplete is left to
        // screenTraining.
        screenTraining.OnClikRewardBox(GetData() as SkillTrainingItemData);
    }

    /// <summary>
    /// Places command icons either over the tokens inside a text label or, when the command holds
    /// only tokens, in a plain row.
    /// </summary>
    void SetCommandSprite(SkillTrainingItemData _itemData, CharacterClassType _mainClassType)
    {
        // Decides the branch: "Hold [A]" strips to "Hold" and uses the label path, while
        // "[A][A][S]" strips to empty and uses the key-only row.
        if (string.Empty != _itemData.command.Replace("[A]", string.Empty).Replace("[S]", string.Empty).Replace("[D]", string.Empty).Trim())   // command
        {
            // Spaces around each token make GetWordAtPosition return the token as a word of its
            // own.
            string replaceCmdText = _itemData.command.Replace("[A]", " [A] ").Replace("[S]", " [S] ").Replace("[D]", " [D] ");

            UILabel commandLabel = m_tfCmd.Find("Label").GetComponent<UILabel>();
            if (null == commandLabel.trueTypeFont)
            {
                commandLabel.InitializeFont(false);
            }
            
            commandLabel.gameObject.SetActive(true);
            int labelSizeMax = 24;
            int labelSizeMin = 19;
            commandLabel.fontSize = labelSizeMax;
            commandLabel.spacingY = 0;
            commandLabel.text = replaceCmdText;
            // The first layout uses font 24; a printed height above 25 means the text wrapped, so
            // the row counts as two lines (for example, 24 gives one line and 50 gives two), and
            // larger heights are still treated as two.
            int lineNum = commandLabel.fontSize + 1 < commandLabel.printedSize.y ? 2 : 1;
            if (1 < lineNum)
            {
                commandLabel.fontSize = labelSizeMin;
                commandLabel.spacingY = 8;
            }           
            // Moves the label down by half the line spacing: 0 for one line, -4 for two.
            commandLabel.transform.localPosition = new Vector3(-270, -commandLabel.spacingY * 0.5f, 0);

            commandLabel.text = "A";
            float lettorSpaceAMax = commandLabel.printedSize.x;
          
            commandLabel.text = "[A]";
            float lettorSpaceA = commandLabel.printedSize.x;

            commandLabel.text = "[S]";
            lettorSpaceA = lettorSpaceA < commandLabel.printedSize.x ? lettorSpaceA : commandLabel.printedSize.x;

            commandLabel.text = "[D]";
            lettorSpaceA = lettorSpaceA < commandLabel.printedSize.x ? lettorSpaceA : commandLabel.printedSize.x;

            // Holds the final font size (24 or 19) used to step from one text line to the next.
            float fontSizeBase = commandLabel.fontSize;
            // Restores the full command so printedSize and GetWordAtPosition in the scan below
            // refer to it.
            commandLabel.text = replaceCmdText;
            // Gap skipped after each placed icon: 42 for one line and 29.4 for two.
            float commandSpaceSize = 42f * (1 >= lineNum ? 1f : 0.7f);
            int useImageNum = 0;

            float xCnt = 0;
            // Starts at the middle of the top line; for one line with printed height 24, font 24
            // and spacing 0 this is 0, and for a printed height of 46 with font 19 and spacing 8
            // it is 23 - 9.5 - 4 = 9.5.
            float yCnt = commandLabel.printedSize.y * 0.5f - fontSizeBase * 0.5f - commandLabel.spacingY * 0.5f;
            // The outer loop walks text lines downward and the inner loop probes every 3 units
            // across each line for a token.
            while (yCnt > -commandLabel.printedSize.y * 0.5f)
            {
                while (xCnt<=commandLabel.printedSize.x)
                {
                    string wordA = commandLabel.GetWordAtPosition(new Vector2(xCnt, yCnt));
                    switch (wordA)
                    {
                        case "[A]":
                        case "[S]":
                        case "[D]":

                            string spriteName = string.Empty;
                            string word = commandLabel.GetWordAtPosition(new Vector2(xCnt, yCnt));
                            switch (word)
                            {
                                case "[A]":
                                    spriteName = UIProperty.GetAttackSpriteName(_mainClassType);
                                    break;
                                case "[S]":
                                    spriteName = UIProperty.GetSpecialSpriteName(_mainClassType);
                                    break;
                                case "[D]":
                                    spriteName = "command_c";
                                    break;
                                default:
                                    break;
                            }
                            
                            bool isApproved = true;
                            // Steps right one unit at a time until the probe leaves the token,
                            // then places the next free icon relative to that x.
                            while (isApproved)
                            {
                                if (xCnt>commandLabel.printedSize.x)
                                {
                                    break;
                                }
                                word = commandLabel.GetWordAtPosition(new Vector2(xCnt, yCnt));
                                switch (word)
                                {
                                    //「まだ修得していないスキル」にて単字表示になってしまうバグ対策
                                    case "[A]":
                                    case "[S]":
                                    case "[D]":
                                        break;
                                    default:
                                        // useImageNum counts the icons placed so far and indexes
                                        // the eleven-slot pool.
                                        UISprite sprite = m_goCommandList[useImageNum].transform.Find("Icon").GetComponent<UISprite>();
                                        sprite.color = _itemData.trainingComplete ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.6f);
                                        sprite.spriteName = spriteName;
                                        // The icon is pulled back by 42 scaled to the font, which
                                        // is 42 at size 24 and 33.25 at size 19, and is never
                                        // placed left of -5.
                                        float adjustXCnt = xCnt - 42 * ((float)commandLabel.fontSize / (float)labelSizeMax);
                                        m_goCommandList[useImageNum].transform.localPosition = new Vector3(-5 > adjustXCnt ? -5 : adjustXCnt, yCnt, 0);
                                        // Two-line commands shrink icons to 0.7 so they fit the
                                        // smaller font.
                                        m_goCommandList[useImageNum].transform.localScale = 1>= lineNum ? Vector3.one : new Vector3(0.7f, 0.7f, 1f);
                                        m_goCommandList[useImageNum].gameObject.SetActive(true);
                                        useImageNum += 1;
                                        isApproved = false;
                                        break;
                                }
                                xCnt += 1;
                            }
                            xCnt += commandSpaceSize;
                            // The continue skips the usual 3-unit step, so after a token the scan
                            // resumes only past the icon gap.
                            continue;
                        default:
                            break;
                    }
                    xCnt += 3;
                }
                xCnt = 0;
                // Moves to the next line by font size plus spacing, plus 4 for two-line text; with
                // font 19 and spacing 8 that is 31.
                yCnt -= (fontSizeBase + commandLabel.spacingY + (1>= lineNum ? 0 : 4));
            }

            // Hides the slots not used this time, since a reused row may have had more icons
            // before.
            for (int i = useImageNum; i < m_goCommandList.Length; ++i)
            {
                m_goCommandList[i].SetActive(false);
            }

            // The tokens stay in the label text so the glyph layout still matches the icon
            // positions computed above.
            replaceCmdText = replaceCmdText.Replace("[A]", "[00][A][ff]").Replace("[S]", "[00][S][ff]").Replace("[D]", "[00][D][ff]");//文字列は非表示に
            
            commandLabel.text = replaceCmdText;
            // The label uses alpha 0.7 when training is incomplete, while the icons use 0.6.
            commandLabel.color = _itemData.trainingComplete ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.7f);

        }
        else  //command_key
        {
            m_tfCmd.Find("Label").gameObject.SetActive(false);
            // Strips every bracket, so "[A][S][D]" becomes "ASD" and each character gets one slot
            // at x = i * 50, which is 0, 50 and 100 here.
            string commandKey = _itemData.command.Replace("[", string.Empty).Replace("]", string.Empty).Trim();

            for (int i = 0; i < m_goCommandList.Length; ++i)
            {
                if (commandKey.Length > i)
                {
                    m_goCommandList[i].transform.localPosition = new Vector3(i*50, 0, 0);
                    m_goCommandList[i].transform.localScale = Vector3.one;
                    m_goCommandList[i].gameObject.SetActive(true);
                    UISprite sprite = m_goCommandList[i].transform.Find("Icon").GetComponent<UISprite>();
                    sprite.color = _itemData.trainingComplete ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.6f);
                    
                    string spriteName = GetCommandSpriteName(commandKey.Substring(i, 1), _mainClassType);
                    // A character other than A, S or D still takes an active slot but keeps
                    // whatever sprite the slot showed before.
                    if (string.Empty != spriteName)
                    {
                        sprite.spriteName = spriteName;
                    }
                }
                else
                {
                    m_goCommandList[i].SetActive(false);
                }
            }

        }
    }

    /// <summary>
    /// Maps a single letter to a sprite name: A and S depend on the class, D is fixed, and anything
    /// else returns an empty string, which the caller treats as leaving the sprite unchanged.
    /// </summary>
    string GetCommandSpriteName(string cmdWord, CharacterClassType _mainClassType)
    {
        switch (cmdWord)
        {
            case "A":
                return UIProperty.GetAttackSpriteName(_mainClassType);
            case "S":
                return UIProperty.GetSpecialSpriteName(_mainClassType);
            case "D":
                return "command_c";
        }

        return string.Empty;
    }
}
