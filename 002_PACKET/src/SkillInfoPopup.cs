/*
 * Shows the skill-info popup for the selected character in one of four kinds (base, attribute,
 * passive, special), filling labels, icons and boxes from SkillTable rows and the character's
 * owned skill data. Each On*Skill entry clears the selection through Init, records the skill id
 * and popup kind, and then fills the UI. Later calls depend on that recorded pair: OnClick asks
 * GameResource which confirm case applies and shows a yes/no popup or a toast, and OnRevBuySkill
 * applies the server reply according to the same popup kind. All child objects are found by path
 * under this transform, so the prefab hierarchy names must match these strings.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillInfoPopup : MonoBehaviour
{
	public GameObject AttributeSkillPopup;
	/// <summary>
	/// Root under which OnPassiveSkill finds its name, description, cost and option-list children.
	/// </summary>
	public GameObject PassivePopup;
	public UILabel _skillNameLabel;
	
	/// <summary>
	/// Cached once in Awake; the two optional references stay null when their child path is missing
	/// from the prefab.
	/// </summary>
	private UILabel _nextRequireLabel;
	private GameObject _levelBoxObj;
	private GameObject _priceBoxObj;
	
	/// <summary>
	/// Selection written by every On*Skill call and read afterwards by OnClick, UpdateConfirmBtn,
	/// UpdateSkillInfo and OnRevBuySkill, so those must run after an entry method has set it.
	/// </summary>
	private int CurrentSelectSkillID;
	private ESKILL_POPUP CurrentSelectPopup;

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}

	/// <summary>
	/// Fills only the references not already assigned in the inspector. LabelSkillName and LevelBox
	/// are required children, while NextLevelBox/NextCharLevel and PriceBox are looked up only if
	/// present. OnAttributeSkill switches PriceBox on and off, so attribute popups need that child.
	/// </summary>
	void Awake ()
	{
		if (_skillNameLabel == null)
			_skillNameLabel = this.transform.Find ("LabelSkillName").GetComponent<UILabel> ();

		if (_nextRequireLabel == null) {
			Transform trans = this.transform.Find ("NextLevelBox/NextCharLevel");
			if (trans != null) {
				_nextRequireLabel = trans.GetComponent<UILabel> ();
			}
		}
		if (_levelBoxObj == null)
			_levelBoxObj = this.transform.Find ("LevelBox").gameObject;

		if (_priceBoxObj == null) {
			Transform trans = this.transform.Find ("PriceBox");
			if (trans != null) {
				_priceBoxObj = trans.gameObject;
			}
		}

	}

	/// <summary>
	/// Each entry method calls this first so a previous skill's id or popup kind never carries over
	/// into the new display.
	/// </summary>
	public void Init ()
	{
		CurrentSelectSkillID = 0;
		CurrentSelectPopup = ESKILL_POPUP.NONE;
	}

	public void OnBaseSkill (int skillID)
	{
		Init ();
		CurrentSelectSkillID = skillID;
		CurrentSelectPopup = ESKILL_POPUP.BASE;

		// GameResource fills the base-skill parts of this object before the labels below overwrite
		// the name and level box.
		GameResource.SetBaseSkill (this.gameObject, skillID, false);

		CharacterData charData = GameManager.instance.playerData.GetSelectedCharacterData ();		
		BaseSkillTableData basTable = TableManager.instance.GetTable<SkillTable> ().GetBaseSkillData (charData.classType, skillID);

		SetSkillNameText (basTable.skillName);
		
		// No level argument is passed, so the default of 0 leaves LevelBox/LabelLevel untouched
		// for base skills.
		SetLevelBox (_levelBoxObj.transform, basTable.skillExplanation, basTable.skillCondition, basTable.skillDamageGrade, basTable.skillStunGrade, basTable.staminaConsumption);
		SetAttributeIcon (skillID, basTable.attributeSkillList, charData);


		
	}

	/// <summary>
	/// Shows one attribute-skill row and decides between a buy layout and a maxed layout. The
	/// character's owned entry in the same family (same GetDefaultID) under the parent base skill
	/// is found first. If its level is at least the viewed row's level, price and OK are hidden and
	/// Close is shown. The owned id, or 0 if none, is passed to the slot filler so the slot's lock
	/// state reflects what the character actually has.
	/// </summary>
	public void OnAttributeSkill (int skillID)
	{
		Init ();
		CurrentSelectSkillID = skillID;
		CurrentSelectPopup = ESKILL_POPUP.ATTRIBUTE;

		CharacterData charData = GameManager.instance.playerData.GetSelectedCharacterData ();
		AttributeSkillTableData attTable = TableManager.instance.GetTable<SkillTable> ().GetAttributeSkillData (charData.classType, skillID);
		BaseSkillData baseSkillData = charData.GetSkillData (attTable.baseSkillID);

		bool isMax = false;
		int requireSkillID = 0;
		// The null check sits in the loop condition, so when the base skill is not owned, nothing
		// is scanned and isMax stays false.
		for (int i = 0; baseSkillData != null && i < baseSkillData.attributeSkillData.Count; i++) {

			if (baseSkillData.attributeSkillData [i].GetDefaultID () == attTable.GetDefaultID ()) {

				AttributeSkillTableData ownTable = TableManager.instance.GetTable<SkillTable> ().GetAttributeSkillData (charData.classType, baseSkillData.attributeSkillData [i].attributeSkillId);

				requireSkillID = baseSkillData.attributeSkillData [i].attributeSkillId;
				
				// Example: owned row at level 3 and viewed row at level 2 gives 3 >= 2, so the
				// viewed row counts as already reached.
				if (ownTable.GetSkillLevel() >= attTable.GetSkillLevel()) {

					isMax = true;

				}

				// Only one owned entry can share a family, so the scan stops at the first match.
				break;
			}

		}
	
		SetSkillNameText (attTable.skillName);
		SetAttributeIcon (attTable.skillId, requireSkillID, charData, 0);

		GameObject getLevelBox = this.transform.Find ("GetLevelBox").gameObject;
		GameObject nextLevelBox = this.transform.Find ("NextLevelBox").gameObject;
		GameObject arrow = this.transform.Find ("Arrow").gameObject;
		GameObject btnOk = this.transform.Find ("BtnOk").gameObject;
		GameObject btnClose = this.transform.Find ("BtnClose").gameObject;

		// Both branches show the level box with the viewed row's own level; they differ only in
		// the price box and in which of OK or Close is visible.
		if (!isMax) {
			_levelBoxObj.SetActive (true);
			getLevelBox.SetActive (false);
			nextLevelBox.SetActive (false);
			_priceBoxObj.SetActive (true);
			arrow.SetActive (false);
			btnOk.SetActive (true);
			btnClose.SetActive (false);


			SetLevelBox (_levelBoxObj.transform, attTable.skillExplanation, attTable.skillCondition, attTable.skillDamageGrade, attTable.skillStunGrade, attTable.staminaConsumption, attTable.GetSkillLevel());
			
			// "N0" groups thousands and drops decimals, e.g. 12500 becomes "12,500" under a
			// culture that uses comma separators.
			_priceBoxObj.transform.Find ("SpPointBox/Sp").GetComponent<UILabel> ().text = attTable.consumeSp.ToString ("N0");
			_priceBoxObj.transform.Find ("GoldBox/Gold").GetComponent<UILabel> ().text = attTable.consumGold.ToString ("N0");

		} else {
			_levelBoxObj.SetActive (true);
			getLevelBox.SetActive (false);
			nextLevelBox.SetActive (false);
			_priceBoxObj.SetActive (false);
			arrow.SetActive (false);
			btnOk.SetActive (false);
			btnClose.SetActive (true);

			SetLevelBox (_levelBoxObj.transform, attTable.skillExplanation, attTable.skillCondition, attTable.skillDamageGrade, attTable.skillStunGrade, attTable.staminaConsumption, attTable.GetSkillLevel());

		}



	}

	/// <summary>
	/// Passive skills take their cost from the first attribute row listed on the base row.
	/// CheckBuyPassiveSkill decides whether the skill is already maxed, and in that case both price
	/// labels read "0".
	/// </summary>
	void OnPassiveSkill (int skillID)
	{
		Init ();
		CurrentSelectSkillID = skillID;
		CurrentSelectPopup = ESKILL_POPUP.PASSIVE;
		GameResource.SetPassiveSkill (PassivePopup, skillID, false);

		CharacterData charData = GameManager.instance.playerData.GetSelectedCharacterData ();		
		BaseSkillTableData basTable = TableManager.instance.GetTable<SkillTable> ().GetBaseSkillData (charData.classType, skillID);
		AttributeSkillTableData attTable = TableManager.instance.GetTable<SkillTable> ().GetAttributeSkillData (charData.classType, basTable.attributeSkillList[0]);

		//이름 Desc Set
		PassivePopup.transform.Find ("Label_SkillName").GetComponent<UILabel> ().SetTextByLocalizedString (basTable.skillName);
		PassivePopup.transform.Find ("Label_Desc").GetComponent<UILabel> ().SetTextByLocalizedString (basTable.skillExplanation);

		int requireNextLevel = 0;

		ECONFIRM_BTN checkType = GameResource.CheckBuyPassiveSkill (skillID, ref requireNextLevel);



		PassivePopup.transform.Find ("NeedSpBox/Label_NeedSp").GetComponent<UILabel> ().text = checkType == ECONFIRM_BTN.MAX ? "0" : attTable.consumeSp.ToString ("N0"); 
		PassivePopup.transform.Find ("NeedGoldBox/Label_NeedGold").GetComponent<UILabel> ().text = checkType == ECONFIRM_BTN.MAX ? "0" : attTable.consumGold.ToString ("N0"); 

		// UpdateSkillInfo reads CurrentSelectPopup and CurrentSelectSkillID, so it must run after
		// both are set above.
		UpdateSkillInfo (PassivePopup.transform.Find ("OptionInfoBox/Scroll View/Grid").GetComponent<UIGrid> ());

	}

	/// <summary>
	/// Special skills use their own table row; only the icon, stars, name and description are set,
	/// and the level box layout is left as it was.
	/// </summary>
	public void OnSpecialSkill (int skillID)
	{
		Init ();
		CurrentSelectSkillID = skillID;
		CurrentSelectPopup = ESKILL_POPUP.SPECIAL;

		CharacterData charData = GameManager.instance.playerData.GetSelectedCharacterData ();		
		SpecialSkillData specTable = TableManager.instance.GetTable<SkillTable> ().GetSpecialSkillData (charData.classType, skillID);
		
		//아이콘 세팅
		UITexture iconTexture = transform.FindChild ("BaseSkill/Icon").GetComponent<UITexture> ();
		iconTexture.mainTexture = jRes.LoadData_UI<Texture> ("Textures/M4_Textures/Icon_Skill/" + specTable.iconImg);

		//별달기
		int skillLevel = specTable.skillLevel;
		// Example: skillLevel 2 turns on Star01 and Star02 and turns off Star03; any level of 3 or
		// more shows all three stars.
		for (int i = 0; i < 3; i++) {
			GameObject obj = transform.Find ("BaseSkill/Star/Star0" + (i + 1)).gameObject;
			if (skillLevel > i) {
				obj.SetActive (true);
			} else {
				obj.SetActive (false);
			}
		}

		//이름 Desc Set
		SetSkillNameText (specTable.skillNameStringId);
		SetSkillDescText (specTable.skillExplanationStringId);
	}

	/// <summary>
	/// Fills slots AttributeSkill1.. from the base row's list, hiding a slot whose list entry is 0.
	/// When the base skill is owned, the owned attribute at the same index is displayed (unless its
	/// id is 0) so the slot shows the learned level rather than the table default. Owned data must
	/// therefore have at least as many attribute entries as the table list.
	/// </summary>
	void SetAttributeIcon (int baseSkillID, List<int> AttributeSkillList, CharacterData charData)
	{
		BaseSkillData baseSkillData = charData.GetSkillData (baseSkillID);
	
		for (int i = 0; i < AttributeSkillList.Count; i++) {

			if (AttributeSkillList [i] == 0) {
				GameObject attibuteSkillICon = this.transform.Find (string.Format ("AttributeSkill{0}", i + 1)).gameObject;
				attibuteSkillICon.SetActive (false);
			} else {
				int curSkillID = (baseSkillData == null || baseSkillData.attributeSkillData [i].attributeSkillId == 0) ? AttributeSkillList [i] : baseSkillData.attributeSkillData [i].attributeSkillId;

				SetAttributeIcon (AttributeSkillList [i], curSkillID, charData, i);
			}
			
		}



		// The base row and owned data are handed to SkillIconData on this object after all slots
		// are set.
		this.gameObject.GetComponent<SkillIconData> ().SetSkillData (TableManager.instance.GetTable<SkillTable> ().GetBaseSkillData (charData.classType, baseSkillID), baseSkillData);



	}


	/// <summary>
	/// skillID selects the table row that supplies the name and icon, and skillLevelID selects the
	/// character's owned data that decides locking. Returns 0 when the table row is missing and
	/// skillLevelID otherwise.
	/// </summary>
	int SetAttributeIcon (int skillID, int skillLevelID, CharacterData character, int index)
	{


		AttributeSkillData attData = character.GetAttributeSkillData (skillLevelID);
		AttributeSkillTableData attTable = TableManager.instance.GetTable<SkillTable> ().GetAttributeSkillData (character.classType, skillID);
		bool isMax = false;
		int curSkillLevel = 0;

		if (attData != null) {
			curSkillLevel = attData.GetSkillLevel (false);
			if (attTable != null && attTable.maxAttribute == attData.GetSkillLevel (false))
				isMax = true;
		}

		// A missing row is logged and returns before the slot is touched, so that slot keeps
		// whatever state it already had.
		if (attTable == null) {
			GLog.Debug.Log.Invoke (skillID + " 특성화 스킬이 테이블에 없습니다");
			return 0;
		}

		string txt = string.Format ("AttributeSkill{0}", index + 1);
		GameObject skillicon = this.transform.Find (txt).gameObject;
		skillicon.SetActive (true);

		// The name label is optional in the slot prefab, so it is filled only when that child
		// exists.
		Transform nameTxt = skillicon.transform.Find ("SKillName");

		if (nameTxt) {

			UILabel nameLabel = skillicon.transform.Find ("SKillName").GetComponent<UILabel> ();
			nameLabel.SetTextByLocalizedString (attTable.skillName);
		}

			
		UITexture iconTexture = skillicon.transform.FindChild ("Icon").GetComponent<UITexture> ();
		iconTexture.mainTexture = jRes.LoadData_UI<Texture> ("Textures/M4_Textures/Icon_Skill/" + attTable.skillIconImg);

		// Blind is cleared first and then reapplied below, so a slot reused for another skill does
		// not keep an old overlay.
		GameObject blind = skillicon.transform.Find ("Blind").gameObject;

		blind.SetActive (false);

		//추가로 조건 체크 후 Blind 처리 해줌
		bool isOpenBaseSkill = false;


		bool isPossibleLearn = false;

		BaseSkillData baseSkillDataTmp = character.GetSkillData (attTable.baseSkillID);
		if (baseSkillDataTmp != null)
			isOpenBaseSkill = true;


		if (attData != null)
			isPossibleLearn = true;

		// The overlay stays on unless the parent base skill is owned and the character has data
		// for skillLevelID.
		if (!isOpenBaseSkill || !isPossibleLearn) {
			blind.SetActive (true);
		}

		// Activates the whole popup, so filling any slot also makes this popup visible.
		this.gameObject.SetActive (true);
		


		return skillLevelID;

	}


	/// <summary>
	/// Rebuilds the per-phase list for the selected skill family. Row ids step by 10 from the
	/// family's default id, one per level up to maxAttribute. Example: defaultID 5000 and maxLevel
	/// 3 give 5000, 5010 and 5020. Rows missing from the table are logged and skipped, so the list
	/// can hold fewer items than maxLevel.
	/// </summary>
	void UpdateSkillInfo (UIGrid grid)
	{
		CharacterData charData = GameManager.instance.playerData.GetSelectedCharacterData ();
		if (charData == null)
			return;
		
		int maxLevel = 0;
		int defaultID = 0;
		BaseSkillTableData baseSkillData = TableManager.instance.GetTable<SkillTable> ().GetBaseSkillData (charData.classType, CurrentSelectSkillID);

		// A passive id is a base-skill id, so its family comes from the first attribute row; other
		// kinds treat the selected id itself as an attribute row id.
		if (CurrentSelectPopup == ESKILL_POPUP.PASSIVE) {
			AttributeSkillTableData attTable = TableManager.instance.GetTable<SkillTable> ().GetAttributeSkillData (charData.classType, baseSkillData.attributeSkillList [0]);
			maxLevel = attTable.maxAttribute;
			defaultID = attTable.GetDefaultID ();

		} else {
			AttributeSkillTableData attTable = TableManager.instance.GetTable<SkillTable> ().GetAttributeSkillData (charData.classType, CurrentSelectSkillID);
			maxLevel = attTable.maxAttribute;
			defaultID = attTable.GetDefaultID ();
		}

		//기본 다 지우기
		grid.DeleteAllChild ();

		int ID = 0;
		for (int i = 0; i < maxLevel; i++) {
			ID = defaultID + i * 10;

			AttributeSkillTableData attData = TableManager.instance.GetTable<SkillTable> ().GetAttributeSkillData (charData.classType, ID);
			if (attData == null) {
				GLog.Debug.Log.Invoke (ID + " AttributeSkillTable에 없슴");
				continue;
			}

			// Labels are set on the loaded object before NGUITools.AddChild instantiates it under
			// the grid, so the new child carries these texts.
			GameObject item = jRes.LoadData<GameObject>("UI/ScrollViewItemUI/SkillInfo_SkillCommand");
			item.name = string.Format ("Item_SkillInfo{0}", i);

			Transform labelCommand = item.transform.Find ("Label_Command");
			labelCommand.GetComponent<UILabel> ().SetTextByLocalizedString (attData.skillExplanation);

			Transform labelLevelTitle = item.transform.Find ("SkillInfo_SkillLevel/Title/Label_SkillLevel");  
			labelLevelTitle.GetComponent<UILabel>().SetTextByLocalizedString("GameUI_Common_Phase", i + 1);

			Transform labelNeedLevelTitle = item.transform.Find ("SkillInfo_SkillLevel/Title/Label_AbilityLevel");  
			labelNeedLevelTitle.GetComponent<UILabel>().SetTextByLocalizedString("GameUI_Common_Lv", attData.requireLevel);
			// The required level turns red when it is above the character's level and green once
			// it has been reached.
			labelNeedLevelTitle.GetComponent<UILabel> ().color = attData.requireLevel > charData.level ? Color.red : Color.green;
			
			NGUITools.AddChild (grid.gameObject, item);
		}

		// Positions are reset once after all children are added rather than per item.
		grid.ResetPosition (grid.GetChildList ());

	}
		
	/// <summary>
	/// Maps a confirm case to its localized caption key; cases not listed keep an empty key.
	/// </summary>
	void UpdateConfirmBtnString (ECONFIRM_BTN type, UILabel label)
	{
		string str = string.Empty;
		
		switch (type) {
		case ECONFIRM_BTN.OK:
			str = "GameUI_Common_Ok";
			break;
		case ECONFIRM_BTN.CLOSE:
			str = "GameUI_Common_Close";
			break;
		case ECONFIRM_BTN.LEARN:
			str = "GameUI_Common_Learn";
			break;
		case ECONFIRM_BTN.LEVELUP:
			str = "GameUI_Common_LevelUp";
			break;
		case ECONFIRM_BTN.MAX:
			str = "GameUI_Common_Max";
			break;
		default:						
			break;
		}
		
		label.SetTextByLocalizedString (str);
			
		
	}

	/// <summary>
	/// Predicts the confirm case from local data alone and falls back to CLOSE whenever no rule
	/// matches. Passive and attribute skills look at the next row (owned id + 10) unless the owned
	/// entry is already at max; they return LEVELUP only when level, gold and SP all cover that
	/// row. A base skill returns LEARN only if it is not yet owned and the character's level meets
	/// the requirement.
	/// </summary>
	ECONFIRM_BTN UpdateConfirmBtn ()
	{
		CharacterData charData = GameManager.instance.playerData.GetSelectedCharacterData ();
		
		if (charData == null)
			return ECONFIRM_BTN.CLOSE;
			
		if (CurrentSelectPopup == ESKILL_POPUP.PASSIVE) {
			BaseSkillData ownTable = charData.GetSkillData (CurrentSelectSkillID);
			if (ownTable == null)
				return ECONFIRM_BTN.CLOSE;
			
			BaseSkillTableData baseTable = TableManager.instance.GetTable<SkillTable> ().GetBaseSkillData (charData.classType, ownTable.baseSkillId);
			// With nothing learned yet, the first listed row is the target; otherwise the next
			// level's row is. Example: owned 5010 checks 5020.
			int attributeSkillID = ownTable.attributeSkillData [0].attributeSkillId == 0 ? 
										baseTable.attributeSkillList [0] : ownTable.attributeSkillData [0].attributeSkillId + 10;
			AttributeSkillTableData attTable = TableManager.instance.GetTable<SkillTable> ().GetAttributeSkillData (charData.classType, attributeSkillID);


			if (attTable == null)
				return ECONFIRM_BTN.CLOSE;
			
			// Compares with the owned entry's level, so a maxed passive returns MAX before any
			// costs are checked.
			if (attTable.maxAttribute == ownTable.attributeSkillData[0].GetSkillLevel (false))
				return ECONFIRM_BTN.MAX;
			
			
			if (attTable.requireLevel <= charData.level && attTable.consumGold <= GameManager.instance.playerData.gold && attTable.consumeSp <= charData.skillPoint) {
				//조건 만족
				return ECONFIRM_BTN.LEVELUP;
			}
		} else if (CurrentSelectPopup == ESKILL_POPUP.ATTRIBUTE) {
			AttributeSkillTableData attTable = TableManager.instance.GetTable<SkillTable> ().GetAttributeSkillData (charData.classType, CurrentSelectSkillID);
			AttributeSkillData ownTable = charData.GetAttributeSkillData (CurrentSelectSkillID);

			if (ownTable != null) {
				// At max, the current row is kept so the MAX check below can match; otherwise the
				// next row's costs are the ones checked.
				if (attTable.maxAttribute != ownTable.GetSkillLevel (false)) {
					attTable = TableManager.instance.GetTable<SkillTable> ().GetAttributeSkillData (charData.classType, CurrentSelectSkillID + 10);
				}
			}

			BaseSkillData baseSkill = charData.GetSkillData (attTable.baseSkillID);
			if (baseSkill == null)
				return ECONFIRM_BTN.NOT_ENOUGH_BASESKILL;
			
			if (ownTable != null && attTable.maxAttribute == ownTable.GetSkillLevel (false))
				return ECONFIRM_BTN.MAX;
			
			if (attTable.requireLevel <= charData.level && attTable.consumGold <= GameManager.instance.playerData.gold && attTable.consumeSp <= charData.skillPoint) {
				//조건 만족
				return ECONFIRM_BTN.LEVELUP;
			}
			
		} else if (CurrentSelectPopup == ESKILL_POPUP.BASE) {
			BaseSkillData ownTable = charData.GetSkillData (CurrentSelectSkillID);
			
			if (ownTable == null) {				
				BaseSkillTableData baseTable = TableManager.instance.GetTable<SkillTable> ().GetBaseSkillData (charData.classType, CurrentSelectSkillID);
				if (baseTable != null) {
					if (baseTable.requireLevel <= charData.level) {
						return ECONFIRM_BTN.LEARN;
					}
				}
			} 
		}

		return ECONFIRM_BTN.CLOSE;
	}


	/// <summary>
	/// Runs the server-side purchase check for the current popup kind and reacts to the result.
	/// Special and unset kinds leave CLOSE, which reaches the shared toast at the end. The selected
	/// id is copied into a local so the confirm delegate sends the id that was current at click
	/// time.
	/// </summary>
	public void OnClick ()
	{
		int currentSelectID = CurrentSelectSkillID;
		int requireLevelID = 0;
		int autoBaseSkillOpenID = 0;

		ECONFIRM_BTN curBtnType = ECONFIRM_BTN.CLOSE;

		switch (CurrentSelectPopup) {
		case ESKILL_POPUP.BASE:
			{
				curBtnType = GameResource.CheckBuyBaseSkill (currentSelectID, ref requireLevelID);
				break;
			}
		case ESKILL_POPUP.ATTRIBUTE:
			{
				// Only this check fills autoBaseSkillOpenID, which the NOT_PROMOTION_QUEST_CLEAR
				// toast formats in; for other kinds it stays 0.
				curBtnType = GameResource.CheckBuyAttributeSkill (currentSelectID, ref autoBaseSkillOpenID);
				break;
			}
		case ESKILL_POPUP.PASSIVE:
			{
				curBtnType = GameResource.CheckBuyPassiveSkill (currentSelectID, ref requireLevelID);
				break;
			}
		default:
			break;
		}

		string notityString = string.Empty;

		GLog.Debug.Log.Invoke (string.Empty + curBtnType);

		switch (curBtnType) {
		case ECONFIRM_BTN.NOT_ENOUGH_BASESKILL:	

			notityString = "GameUI_Popup_Toast_NotEnoughBaseSkill";

			break;
		
		case ECONFIRM_BTN.LEARN:
		case ECONFIRM_BTN.LEVELUP:
			{

				
				CharacterData charData = GameManager.instance.playerData.GetSelectedCharacterData ();		
				// The confirm text is looked up in the attribute table by the selected id, and in the
				// base table when the id has no attribute row.
				AttributeSkillTableData attTable = TableManager.instance.GetTable<SkillTable> ().GetAttributeSkillData (charData.classType, CurrentSelectSkillID);
				string skillName = attTable != null ? attTable.skillName : TableManager.instance.GetTable<SkillTable> ().GetBaseSkillData (charData.classType, CurrentSelectSkillID).skillName;

				// The purchase request is sent only from the OK callback, and its reply goes to
				// OnRevBuySkill.
				PopupManager.instance.ShowTwobuttonPopup (
					string.Format (TableManager.instance.GetStringData ("GameUI_Popup_YesNo_Skill_Lern_Repeat"), TableManager.instance.GetStringData (skillName)),
					TableManager.instance.GetStringData ("GameUI_Common_Ok"),
					delegate() {						
						MetaNetworkManager.SendBuySkill (OnRevBuySkill, currentSelectID);
						SoundManager.instance.PlayUISound ("UI_SkillUp", false);
					},
					TableManager.instance.GetStringData ("GameUI_Common_Cancel"));
		
				// Returning here skips the failure toast and sound at the end of the method.
				return;
			}

		case ECONFIRM_BTN.NOT_ENOUGH_LEVEL:		
			
			notityString = "GameUI_Popup_Toast_NotEnoughCharLevel";
			
			break;
			
		case ECONFIRM_BTN.NOT_ENOUGH_SP:			
			
			notityString = "GameUI_Popup_Toast_NotEnoughSP";
			
			break;
			
		case ECONFIRM_BTN.NOT_ENOUGH_GOLD:			
			
			notityString = "GameUI_Popup_Toast_NotEnoughGold";
			
			break;
			
		case ECONFIRM_BTN.NOT_ENOUGH_PROMOTION_LEVEL:
			
			notityString = "GameUI_Popup_Toast_NotEnoughPromotionLevel";
			
			break;
			
		case ECONFIRM_BTN.NOT_ENOUGH_SKILL_LEVEL:
			
			notityString = "GameUI_Popup_Toast_NotEnoughSkilllevel";
			
			break;
			
		case ECONFIRM_BTN.MAX:	
			notityString = "GameUI_Common_MaxLevel";
			break;

		case ECONFIRM_BTN.NOT_PROMOTION_QUEST_CLEAR:
			notityString = "GameUI_Popup_Toast_Promotion_SkillNotLern";

			// This case needs a formatted string, so it shows its own toast and returns instead of
			// using the shared toast below.
			Overlay.instance.ActivateToastMessage(string.Format(TableManager.instance.GetStringData(notityString), autoBaseSkillOpenID));	
			SoundManager.instance.PlayUISound ("UI_SkillDisabled", false);

			return;	
		
		default:
			break;
		}

		Overlay.instance.ActivateToastMessage (TableManager.instance.GetStringData (notityString));		
		SoundManager.instance.PlayUISound ("UI_SkillDisabled", false);

	}

	void SetPassiveSkill (int skillID)
	{
	}
	
	/// <summary>
	/// Applies a buy-skill reply to the character named by the response GUID: SP and gold are taken
	/// from the server, and player data is flagged for update. How the new skill is recorded
	/// depends on CurrentSelectPopup, which must still match the popup kind that sent the request.
	/// </summary>
	public void OnRevBuySkill (object req, ApiClient client)
	{
		MetaNetworkManager.Log.Invoke (client.debugLogString);

		PktBuySkill rev = (PktBuySkill)req;
	
		CharacterData charData = GameManager.instance.playerData.GetCharacterData (rev.response.GUID);

		// An unknown GUID returns here before the new-skill check and before the loading indicator
		// for req is cleared.
		if (charData == null)
			return;

		charData.skillPoint = rev.response.SP;
		GameManager.instance.playerData.UpdateGold (rev.response.Gold);
		GameManager.instance.playerData.needToUpdate = true;

		if (CurrentSelectPopup == ESKILL_POPUP.BASE) {
			
			// A newly learned base skill starts with no attribute entries; only its id is set
			// here.
			BaseSkillData basedata = new BaseSkillData (charData.guid);
			basedata.baseSkillId = rev.response.SkillID;
			charData.skillDataList.Add (basedata);
			
		} else if (CurrentSelectPopup == ESKILL_POPUP.ATTRIBUTE) {

			charData.ChangeSkill (rev.response.SkillID);
			
			WindowCharacterSkill_New characterSkillWindow = WindowManager.instance.PeekWindow<WindowCharacterSkill_New>();

			if (characterSkillWindow != null && characterSkillWindow.IsWindowActive ())
			{
				characterSkillWindow.UpdateAttributeSkillIcon (rev.response.SkillID);
				characterSkillWindow.UpdateSkillPoint ();
				characterSkillWindow.OnShowLearnSkillPopup (rev.response.SkillID);
				characterSkillWindow.UpdateSkillList (false);
			}

			// Re-running the entry method redraws this popup for the newly bought row, which may
			// now show the maxed layout.
			OnAttributeSkill (rev.response.SkillID);

		} else if (CurrentSelectPopup == ESKILL_POPUP.PASSIVE) {
			bool isUpdate = charData.ChangeSkill (rev.response.SkillID);

			// ChangeSkill reports false when the character has no entry to change, so a first-time
			// passive purchase builds its base entry and one attribute entry from the table row
			// instead.
			if (isUpdate == false) {
				AttributeSkillTableData attTable = TableManager.instance.GetTable<SkillTable> ().GetAttributeSkillData (charData.classType, rev.response.SkillID);
				
				BaseSkillData basedata = new BaseSkillData (charData.guid);
				basedata.baseSkillId = attTable.baseSkillID;
				
				AttributeSkillData attdata = new AttributeSkillData ();
				attdata.baseSkillId = basedata.baseSkillId;
				attdata.attributeSkillId = rev.response.SkillID;
				
				basedata.attributeSkillData.Add (attdata);
				
				charData.skillDataList.Add (basedata);

				WindowCharacterSkill_New characterSkillWindow = WindowManager.instance.PeekWindow<WindowCharacterSkill_New>();
				if (characterSkillWindow != null && characterSkillWindow.IsWindowActive ())
				{
					characterSkillWindow.UpdateSkillList (false);
				}
			} 

		}

		//이게 없으면 액티브 스킬창에서 NEW가 붙는데 문제 있음

		charData.CheckPossbleToLearnNewSkill ();

		Overlay.instance.DeactivateLoadingIndicatorReq (req);
		
	}


	void SetSkillNameText (string strKey)
	{
		_skillNameLabel.SetTextByLocalizedString (strKey);
	}

	/// <summary>
	/// Writes to the same LevelBox/LabelDesc label that SetLevelBox fills, so whichever call runs
	/// last wins.
	/// </summary>
	void SetSkillDescText (string strKeyDesc)
	{
		Transform skillDescTransform = this.transform.Find ("LevelBox/LabelDesc");
		skillDescTransform.GetComponent<UILabel> ().SetTextByLocalizedString (strKeyDesc);

	}

	/// <summary>
	/// Fills description, condition, damage, stun, stamina and level under LevelBox, hiding each
	/// optional row that has nothing to show. Damage and stun strings are shown as raw text and are
	/// not localized.
	/// </summary>
	void SetLevelBox (Transform levelBoxTransform, string strKeyDesc, string strKeyCondition, string strKeyDamage, string strKeyStun, List<string> strKeyStamina, int level = 0)
	{

		this.transform.Find ("LevelBox/LabelDesc").GetComponent<UILabel> ().SetTextByLocalizedString (strKeyDesc);
		this.transform.Find ("LevelBox/LabelCondition").GetComponent<UILabel> ().SetTextByLocalizedString (strKeyCondition);

		if (string.IsNullOrEmpty (strKeyDamage)) {
			this.transform.Find ("LevelBox/Damage").gameObject.SetActive (false);
		} else {
			this.transform.Find ("LevelBox/Damage").gameObject.SetActive (true);
			this.transform.Find ("LevelBox/Damage/Label").GetComponent<UILabel> ().text = strKeyDamage;
		}

		if (string.IsNullOrEmpty (strKeyStun)) {
			this.transform.Find ("LevelBox/Stun").gameObject.SetActive (false);
		} else {
			this.transform.Find ("LevelBox/Stun").gameObject.SetActive (true);
			this.transform.Find ("LevelBox/Stun/Label").GetComponent<UILabel> ().text = strKeyStun;
		}

		string txt = string.Empty;
		// Two or more entries mean a localized key followed by a value, e.g. key K and "15" give
		// the text for K followed by " 15". A single entry is shown as is, unless it is "0", which
		// hides the row; an empty list hides it too.
		if (1 < strKeyStamina.Count) {
			txt = string.Format (TableManager.instance.GetTable<String2Table> ().GetStringData (strKeyStamina [0]) + " {0}", strKeyStamina [1]);

		} else if (0 < strKeyStamina.Count) {
			txt = ("0" == strKeyStamina [0]) ? string.Empty : strKeyStamina [0];
		} 

		if (string.IsNullOrEmpty (txt)) {
			this.transform.Find ("LevelBox/Stamina").gameObject.SetActive (false);	
		} else {
			this.transform.Find ("LevelBox/Stamina").gameObject.SetActive (true);
			this.transform.Find ("LevelBox/Stamina/Label").GetComponent<UILabel> ().text = txt;
		}


		// Level 0, the default, leaves the level label unchanged; the label itself is an optional
		// child.
		if (0 < level) {
			Transform levelTrans = this.transform.Find ("LevelBox/LabelLevel");
			if (null != levelTrans) {
				levelTrans.GetComponent<UILabel> ().SetText ("Lv {0}", level.ToString ());
			}
		}


	}
}
