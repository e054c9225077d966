/*
 * Shows one or more character level-up results in turn, each with the level change, portrait,
 * gained skill points and a list of unlocked skills and promotion notices that appear row by row.
 * Init queues the parameters, and ShowNextQueue takes one entry at a time. For that entry,
 * SetCharacterData turns the level range into a message list, RefreshUI draws the fixed parts and
 * consumes the skill point message, and a repeating timer then adds one row per tick from the
 * front of the list. OnClickOK either moves to the next queued entry after a short hidden pause or
 * closes the popup through PopupManager. The timer id is shared state, so each new sequence and
 * Close first cancel the running timer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[PopupPrefabAttribute(PopupPrefabPath.M4_UI__PopupUI__PopupCharacterLevelUp)]
public class PopupCharacterLevelUp : BasePopup
{
    /// <summary>
    /// Input for one level-up screen: a snapshot of the character before leveling plus the reward
    /// whose _characterLevel is the level reached.
    /// </summary>
    public class ParamObject
    {
        public SimpleCharacterData data;
        public RewardData.RewardExp rewardExp;

        /// <summary>
        /// Copies class, promotion level and current level out of the given CharacterData, so later
        /// changes to that object don't affect what this screen shows.
        /// </summary>
        public ParamObject(CharacterData data, RewardData.RewardExp rewardExp)
        {
            this.data = new SimpleCharacterData(data);
            this.rewardExp = rewardExp;
        }

        /// <summary>
        /// Builds the same shape from plain values; the RewardExp created here carries only the
        /// target level, which is the only RewardExp field SetCharacterData reads.
        /// </summary>
        public ParamObject(CharacterClassType classType, int beforeLevel, int afterLevel, int promotionLevel)
        {
            this.data = new SimpleCharacterData();
            this.data.classType = classType;
            this.data.level = beforeLevel;
            this.data.promotionLevel = promotionLevel;
            this.rewardExp = new RewardData.RewardExp();
            this.rewardExp._characterLevel = afterLevel;
        }

        /// <summary>
        /// Holds the three values used to compute and draw the level-up: class for table lookups
        /// and the portrait, promotion level for skill and stat filtering, and the starting level.
        /// </summary>
        public class SimpleCharacterData
        {
            public CharacterClassType classType;
            public int promotionLevel;
            public int level;

            public SimpleCharacterData() { }
            public SimpleCharacterData(CharacterData data)
            {
                this.classType = data.classType;
                this.promotionLevel = data.promotionLevel;
                this.level = data.level;
            }
        }
    }

    /// <summary>
    /// Id of the row-adding timer, or -1 when none is registered; RemoveTimer resets it to -1.
    /// </summary>
    private int messageTimerId = -1;
    /// <summary>
    /// Pending messages by type: 1 is the skill point total, 2 a base skill, 3 an attribute skill
    /// and 4 a promotion notice. Entries are consumed from the front.
    /// </summary>
    private List<ResultCharacter.CharacterLevelUpMessage> _levelUpMessage;
    /// <summary>
    /// One entry per character screen still to show; its Count decides between Ok and Next on the
    /// button and what OnClickOK does.
    /// </summary>
    private Queue<ParamObject> levelupCharacterParamQueue;
    /// <summary>
    /// Rows cloned into the grid for the current screen, kept so ClearMessageObject can destroy
    /// them before the next screen.
    /// </summary>
    private List<GameObject> messageObj;

    private CharacterClassType showingCharacterType;
    private int beforeCharacterLevel;
    private int afterCharacterLevel;

    private GameObject skillBoxObj;
    private GameObject textBoxObj;
    private GameObject beforeLevelObj;
    private GameObject afterLevelObj;
    private GameObject contensWindow;
    private UIScrollView levelupRewardScrollView;
    private UIGrid levelUpRewardGrid;
    private UISprite characterPortrait;
    private UILabel okButtonLabel;
    private UILabel skillPoint;
    /// <summary>
    /// Flips after each message so row backgrounds alternate; it is set only in Awake, so the
    /// pattern carries on across queued characters.
    /// </summary>
    private bool isActiveBackground;

    /// <summary>
    /// Accepts either a List of ParamObject or a single ParamObject and queues them in order; any
    /// other value only logs an error. Ends by showing the first queued entry.
    /// </summary>
    public override void Init(object init)
    {
        this.levelupCharacterParamQueue = new Queue<ParamObject>();
        List<ParamObject> list = init as List<ParamObject>;
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
                this.levelupCharacterParamQueue.Enqueue(list[i]);
        }
        else
        {
            ParamObject param = init as ParamObject;
            if (param != null)
            {
                this.levelupCharacterParamQueue.Enqueue(param);
            }
            else
            {
                GLog.Debug.LogError("### (PopupCharacterLevelUp) init param is wrong!! -> init : " + init.ToString());
            }
        }
        this.ShowNextQueue();
    }

    /// <summary>
    /// Cancels the row timer so ShowRewardMessage isn't called after the popup is closed.
    /// </summary>
    public override void Close()
    {
        this.RemoveTimer();
    }

    /// <summary>
    /// Caches the UI parts by hierarchy path. SkillBox and TextBox are hidden templates that
    /// InstanciateGridObj clones for each row.
    /// </summary>
    void Awake()
    {
        this.contensWindow = base.transform.Find("Window").gameObject;
        this.skillBoxObj = base.transform.Find("Window/Scroll View/Grid/SkillBox").gameObject;
        this.skillBoxObj.SetActive(false);
        this.textBoxObj = base.transform.Find("Window/Scroll View/Grid/TextBox").gameObject;
        this.textBoxObj.SetActive(false);
        this.beforeLevelObj = base.transform.Find("Window/Level/Before/Level").gameObject;
        this.afterLevelObj = base.transform.Find("Window/Level/After/Level").gameObject;
        this.levelupRewardScrollView = base.transform.Find("Window/Scroll View").GetComponent<UIScrollView>();
        this.levelUpRewardGrid = base.transform.Find("Window/Scroll View/Grid").GetComponent<UIGrid>();
        this.characterPortrait = base.transform.Find("Window/Portrait").GetComponent<UISprite>();
        this.okButtonLabel = base.transform.Find("Window/BtnOk/LabelOk").GetComponent<UILabel>();
        this.skillPoint = base.transform.Find("Window/SkllPoint").GetComponent<UILabel>();
        this.isActiveBackground = true;
    }

    /// <summary>
    /// Stops any row sequence from the previous entry before its message list is replaced. It then
    /// builds the new list and draws the fixed parts, which also consumes the skill point message,
    /// before starting a fresh row timer.
    /// </summary>
    private void ShowNextQueue()
    {
        this.RemoveTimer();

        ParamObject param = this.levelupCharacterParamQueue.Dequeue();
        this.SetCharacterData(param.data, param.rewardExp);
        this.RefreshUI();
        this.ShowRewardMessageSequence();
        this.contensWindow.SetActive(true);
    }

    /// <summary>
    /// Draws a level with two digit sprites: Count0 is the ones digit and Count1 the tens digit,
    /// hidden below 10. The before level uses the num_s_ set and the after level num_m_. Example:
    /// 27 sets Count0 to num_s_7 and Count1 to num_s_2; 5 sets Count0 to num_s_5 and hides Count1.
    /// </summary>
    private void SetRankValue(GameObject levelObj, int level, bool isBefore)
    {
        UISprite level0 = levelObj.transform.Find("Count0").GetComponent<UISprite>();
        UISprite level1 = levelObj.transform.Find("Count1").GetComponent<UISprite>();
        string spriteName = "num_s_{0}";
        if (isBefore == false)
            spriteName = "num_m_{0}";

        if (level >= 10)
        {
            level1.gameObject.SetActive(true);
            int p0 = level % 10;
            int p1 = level / 10;
            level0.spriteName = string.Format(spriteName, p0);
            level1.spriteName = string.Format(spriteName, p1);
        }
        else
        {
            level1.gameObject.SetActive(false);
            level0.spriteName = string.Format(spriteName, level);
        }
    }

    /// <summary>
    /// Walks every level from the starting level to rewardExp._characterLevel and collects what
    /// each newly reached level grants. All table lookups use the starting promotion level for the
    /// whole range.
    /// </summary>
    private void SetCharacterData(ParamObject.SimpleCharacterData data, RewardData.RewardExp rewardExp)
    {
        this._levelUpMessage = new List<ResultCharacter.CharacterLevelUpMessage>();

        // Type 1 message that sums skill points over the range; it is kept only if the sum is
        // positive.
        ResultCharacter.CharacterLevelUpMessage levelUpMessage = new ResultCharacter.CharacterLevelUpMessage();
        levelUpMessage.type = 1;
        levelUpMessage.plusSp = 0;

        var baseTableMap = TableManager.instance.GetTable<SkillTable>().dictBaseSkillDataList[data.classType];
        List<ResultCharacter.CharacterLevelUpMessage> attributeMessageList = new List<ResultCharacter.CharacterLevelUpMessage>();
        var attributeTableMap = TableManager.instance.GetTable<SkillTable>().dictAttributeSkillDatalList[data.classType];
        PromoteQuestInfo item = null;
        var qustTable = TableManager.instance.GetTable<QuestTable>().promoteQuestList;
        int beforeProLevel = data.promotionLevel;
        int i = data.level;

        this.showingCharacterType = data.classType;
        this.beforeCharacterLevel = data.level;
        this.afterCharacterLevel = rewardExp._characterLevel;

        // The range is inclusive, and the starting level itself is skipped by the check below
        // because it was already reached. Example: going from level 3 to 5 examines levels 4 and
        // 5; if they add 1 and 2 skill points, plusSp ends at 3.
        while (rewardExp != null && i <= rewardExp._characterLevel)
        {
            if (i != data.level)
            {
                PlayerStat playerStat = TableManager.instance.GetTable<ActorStatTable>().GetPlayerStat(data.classType, beforeProLevel, i);
                if (playerStat != null)
                    levelUpMessage.plusSp += playerStat.addSkillPoint;

                // Base skills unlocked at this level go straight into the message list in level
                // order.
                var itemBaseSkillTableData = baseTableMap.FindAll((BaseSkillTableData x) => x.promotionLevel == beforeProLevel && x.requireLevel == i);
                if (itemBaseSkillTableData != null)
                {
                    for (int n = 0; n < itemBaseSkillTableData.Count; ++n)
                    {
                        ResultCharacter.CharacterLevelUpMessage baseMessage = new ResultCharacter.CharacterLevelUpMessage();
                        baseMessage.type = 2;
                        baseMessage.baseSkill = itemBaseSkillTableData[n];
                        this._levelUpMessage.Add(baseMessage);
                    }
                }
                // Attribute skills are held in a separate list and appended only after all base
                // skills.
                var itemAttributeSkillTableData = attributeTableMap.FindAll((AttributeSkillTableData x) => x.promotionLevel == beforeProLevel && x.requireLevel == i);
                if (itemAttributeSkillTableData != null)
                {
                    for (int k = 0; k < itemAttributeSkillTableData.Count; ++k)
                    {
                        ResultCharacter.CharacterLevelUpMessage attributeMessage = new ResultCharacter.CharacterLevelUpMessage();
                        attributeMessage.type = 3;
                        attributeMessage.attributeSkill = itemAttributeSkillTableData[k];
                        attributeMessageList.Add(attributeMessage);
                    }
                }
                // Only one promotion notice is produced: item keeps the last level in the range
                // that has a matching promote quest.
                var promotionTable = qustTable.Find((PromoteQuestInfo x) => x.enterClassType == (int)data.classType && x.enterClassLevel == i && x.promotionLevelUp == beforeProLevel);
                if (promotionTable != null)
                {
                    item = promotionTable;
                }
            }
            ++i;
        }
        // Inserted at index 0 so RefreshUI finds it at the front.
        if (0 < levelUpMessage.plusSp)
            this._levelUpMessage.Insert(0, levelUpMessage);

        // 스킬 메시지는 항상 뒤쪽에 붙여준다.
        for (int j = 0; j < attributeMessageList.Count; ++j)
            this._levelUpMessage.Add(attributeMessageList[j]);

        // The promotion notice carries no data and always comes last.
        if (item != null)
        {
            var resultpromotion = new ResultCharacter.CharacterLevelUpMessage();
            resultpromotion.type = 4;
            _levelUpMessage.Add(resultpromotion);
        }
    }

    /// <summary>
    /// Removes the previous rows and draws the portrait and the before and after levels. The
    /// portrait sprite name is portrait_ plus the lowercased class name.
    /// </summary>
    private void RefreshUI()
    {
        this.ClearMessageObject();

        characterPortrait.spriteName = string.Format("portrait_{0}", showingCharacterType.ToString().ToLower());
        this.SetRankValue(beforeLevelObj, beforeCharacterLevel, true);
        this.SetRankValue(afterLevelObj, afterCharacterLevel, false);
        // A type 1 message at the front goes into the skill point label and is removed, so the row
        // timer only ever sees types 2 to 4. Without one, the label is cleared.
        if (this._levelUpMessage.Count > 0 && this._levelUpMessage[0].type == 1)
        {
            this.skillPoint.SetTextByLocalizedString("GameUI_Result_LevelUp_Sp", this._levelUpMessage[0].plusSp);
            this._levelUpMessage.RemoveAt(0);
        }
        else
        {
            skillPoint.text = string.Empty;
        }

        // Shows Ok when this is the last queued screen and Next otherwise, matching the branch in
        // OnClickOK.
        if (this.levelupCharacterParamQueue.Count == 0)
            this.okButtonLabel.SetTextByLocalizedString("GameUI_Common_Ok");
        else
            this.okButtonLabel.SetTextByLocalizedString("GameUI_Common_Next");
    }

    /// <summary>
    /// The first call only creates the list; later calls destroy every tracked row and empty it.
    /// </summary>
    private void ClearMessageObject()
    {
        if (this.messageObj != null)
        {
            for (int i = 0; i < this.messageObj.Count; ++i)
            {
                // Deactivated first because Destroy takes effect only after the current frame's
                // update, and the row would otherwise stay visible until then.
                this.messageObj[i].gameObject.SetActive(false);
                GameObject.Destroy(this.messageObj[i]);
            }
            this.messageObj.Clear();
        }
        else
        {
            this.messageObj = new List<GameObject>();
        }
    }

    /// <summary>
    /// Does nothing when no timer is registered, so ShowNextQueue, Close and the end of the
    /// sequence can all call it.
    /// </summary>
    private void RemoveTimer()
    {
        if (this.messageTimerId != -1)
        {
            TimerManager.instance.RemoveTimer(this.messageTimerId);
            this.messageTimerId = -1;
        }
    }
    
    private void ShowRewardMessageSequence()
    {
        // Registers ShowRewardMessage with TimerManager on the unscaled timer at a 0.4 second
        // interval, so rows keep appearing when game time is scaled. The returned id is what
        // RemoveTimer cancels.
        this.messageTimerId = TimerManager.instance.AddTimer(TimerManager.TimerType.UNSCALED_TIMER, false, 0.4f, true, ShowRewardMessage, null);
    }

    /// <summary>
    /// Each call turns the front message into one grid row and removes it; once the list is empty
    /// it cancels its own timer.
    /// </summary>
    private void ShowRewardMessage(int timerId, object obj)
    {
        if (_levelUpMessage.Count > 0)
        {
            String2Table string2Table = TableManager.instance.GetTable<String2Table>();
            GameObject nextGridObj = null;
            string rewardMessage = string.Empty;

            switch (_levelUpMessage[0].type)
            {
                // Base skill row: the localized skill name fills the template text, and the icon
                // is loaded by skillId.
                case 2:
                    nextGridObj = InstanciateGridObj(skillBoxObj);
                    rewardMessage = string.Format(string2Table.GetStringData("GameUI_Result_LevelUp_BaseSkill"), string2Table.GetStringData(_levelUpMessage[0].baseSkill.skillName));
                    nextGridObj.transform.FindChild("SkillName").GetComponent<UILabel>().SetTextTag("multiple combined: baseSkillName", rewardMessage);
                    nextGridObj.transform.FindChild("AttributeSkillIcon").GetComponent<UITexture>().mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Skill/" + _levelUpMessage[0].baseSkill.skillId);
                    nextGridObj.transform.Find("BackGround").gameObject.SetActive(isActiveBackground);
                    break;
                // Attribute skill row: the template takes the skill level and the localized name,
                // and the icon comes from skillIconImg.
                case 3:
                    nextGridObj = InstanciateGridObj(skillBoxObj);
                    rewardMessage = string.Format(string2Table.GetStringData("GameUI_Result_LevelUp_AttributeSkill"), _levelUpMessage[0].attributeSkill.skillLevel,
                                                  string2Table.GetStringData(_levelUpMessage[0].attributeSkill.skillName));
                    nextGridObj.transform.FindChild("SkillName").GetComponent<UILabel>().SetTextTag("multiple combined: baseSkillName", rewardMessage);
                    nextGridObj.transform.FindChild("AttributeSkillIcon").GetComponent<UITexture>().mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Skill/" + _levelUpMessage[0].attributeSkill.skillIconImg);
                    nextGridObj.transform.Find("BackGround").gameObject.SetActive(isActiveBackground);
                    break;
                // The promotion row uses the text template with a fixed localized line.
                case 4:
                    nextGridObj = InstanciateGridObj(textBoxObj);
                    nextGridObj.transform.FindChild("SkillName").GetComponent<UILabel>().SetTextByLocalizedString("Navigator_Promotion_CanPromote");
                    nextGridObj.transform.Find("BackGround").gameObject.SetActive(isActiveBackground);
                    break;
            }

            // A message of any other type adds no row but is still removed below.
            if (nextGridObj != null)
            {
                nextGridObj.SetActive(true);
                this.levelUpRewardGrid.Reposition();
                // Scrolls only once the grid is taller than the visible area of the scroll view.
                if (levelUpRewardGrid.GetHeight() > levelupRewardScrollView.bounds.size.y)
                    this.levelupRewardScrollView.UpdatePosition();
            }

            _levelUpMessage.RemoveAt(0);
            // Toggled per message, including ones that added no row.
            isActiveBackground = !isActiveBackground;
        }
        else
        {
            this.RemoveTimer();
        }
    }

    /// <summary>
    /// Clones the template under the grid and tracks the clone for ClearMessageObject.
    /// </summary>
    private GameObject InstanciateGridObj(GameObject obj)
    {
        GameObject go = NGUITools.AddChild(this.levelUpRewardGrid.gameObject, obj);
        this.messageObj.Add(go);
        return go;
    }

    /// <summary>
    /// Closes through PopupManager when no screens remain; otherwise it moves to the next one.
    /// </summary>
    public void OnClickOK()
    {
        if (this.levelupCharacterParamQueue.Count == 0)
        {
            PopupManager.instance.Dequeue();
        }
        else
        {
            StartCoroutine(ShowNextQueueDelay());
        }
    }

    /// <summary>
    /// Hides the window and waits two frames before showing the next entry, which turns the window
    /// back on after the new content is set.
    /// </summary>
    IEnumerator ShowNextQueueDelay()
    {
        this.contensWindow.SetActive(false);
        yield return null;
        yield return null;
        this.ShowNextQueue();
    }
}
