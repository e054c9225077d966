/*
 * Runs a training screen where the player attacks a practice monster while the screen tracks
 * damage and DPS and checks off skill-training rows as matching actions are performed. Awake
 * caches UI children. SetTrainingZoneSettingData, SetMonsterActor and SetSkillTrainingList supply
 * data, and Reset then builds the list view from the training table and the per-class progress
 * dictionary. Hit events feed damage sums that Update turns into a once-per-second DPS reading,
 * while Update also regenerates HP. Completed command rows cascade up to attribute and base rows
 * and send server requests, whose replies are paired with requests through first-in-first-out id
 * lists. Folding moves rows between the list view's data and m_flodedItemDataList, so completion
 * checks search both.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenTraining : MonoBehaviour
{
	#region var
	// 다이얼로그 Screen_Option
	private Transform m_screenOption = null;		// OptonBox

	// 다이얼로그 ButtonBack
	private UIButton m_buttonBack = null; 

	// 다이얼로그 ButtonMonster
	private UIButton m_buttonMonster = null; 

	// CommandBox
	private Transform m_commandBox = null;

	// RewardEffect
	private Transform m_rewardEffect = null;
	#endregion // var

	#region dpsBox var
	// Dps Box
	private Transform m_dpsBox = null;

	// 최고 Dps 값 Label
	private UILabel m_labelDpsTop = null;

	// 데미지 합계값 Label
	private UILabel m_labelDmgTotal = null;

	// 현재 Dps 값 Label
	private UILabel m_labelDpsNow = null;
	#endregion // dpsBox var

	#region var
	// Monster AI 초기값 확인을 위한 변수
	private bool m_isMonsterAINormal = true;

	// Data
	private MissionClearQuestModeController.TrainingZoneSettingData m_trainingData;

	// 플레이어 오브젝트
	private PlayerActor m_playerActor = null;

	// 몬스터 액터
	private MonsterActor m_monsterActor = null;

	// 몬스터 히트 시간
	private float m_monsterHitTime = 0f;

	// log 보여주는 시간
	private float m_displayDpsTime = 1.0f;

	// 총합 데미지
	private int m_dpsTop = 0;
	/// <summary>
	/// m_dpsSum accumulates damage since the current measuring window began; Update divides it by
	/// m_dpsMeasureTime to get m_dpsNow, and m_dpsTop keeps the highest reading since Reset.
	/// </summary>
	private int m_dpsSum = 0;
	private int m_dpsNow = 0;
	/// <summary>
	/// Unsigned, and clamped to uint.MaxValue in OnMonsterActorHitListener instead of wrapping;
	/// only Reset zeroes it, not the idle timeout in Update.
	/// </summary>
	private uint m_dmgTotal = 0;
	/// <summary>
	/// Seconds elapsed in the current window; m_doDpsMeasure turns on at the first hit and off when
	/// m_monsterHitTime runs out.
	/// </summary>
	private float m_dpsMeasureTime = 0f;
	private bool m_doDpsMeasure = false;
	
	// Data
	private Dictionary<CharacterClassType, List<JsonSkillTraining>> m_dicSkillTrainingInfo = new Dictionary<CharacterClassType, List<JsonSkillTraining>>();
	/// <summary>
	/// Queue of base-row unique ids awaiting an update reply; OnRecvUpdateSkillTraining takes index
	/// 0, so replies are assumed to arrive in send order.
	/// </summary>
	private List<int> m_completeUniqueIDList = new List<int>();
	/// <summary>
	/// Same queue pattern for reward claims, consumed by OnRecvClearSkillTraining, which removes
	/// the head on both success and failure.
	/// </summary>
	private List<int> m_rewardUniqueIDList = new List<int>();
	#endregion // var

	#region listView var
	// Data
	private List<SkillTrainingData> m_skillTrainingDataList = new List<SkillTrainingData>();
	/// <summary>
	/// Rows hidden by folding keep their completion flags here, so combo and completion checks
	/// search this list as well as the list view data.
	/// </summary>
	private List<SkillTrainingItemData> m_flodedItemDataList = new List<SkillTrainingItemData>();
	
	/// <summary>
	/// Template row found under the list view; it is deactivated in Awake and passed to CreateList,
	/// and OnListItemAdded activates each copy.
	/// </summary>
	private GameObject m_skillTrainingItemPrefab = null;
	private UIScrollBar m_scrollbar = null;
	private GameObject m_listViewGameObject = null;
	/// <summary>
	/// Created on the first SetListView call; later calls reuse it and only replace its data.
	/// </summary>
	private StackListView m_listView = null;
	#endregion // listView var

	/// <summary>
	/// Looks up children by fixed path names, so a renamed object makes Find return null and the
	/// chained GetComponent throw. Each onClick list is replaced with a new one, so handlers
	/// assigned in the editor are dropped and only the code handler remains.
	/// </summary>
	void Awake()
	{
		#region TopLeft
		m_screenOption = transform.Find("Screen_Option"); 
		m_buttonBack = m_screenOption.Find("ButtonBack").GetComponent<UIButton>();
		m_buttonBack.onClick = new List<EventDelegate>();
		m_buttonBack.onClick.Add(new EventDelegate(OnClickBack));
		m_buttonMonster = m_screenOption.Find("ButtonMonster").GetComponent<UIButton>();
		m_buttonMonster.onClick = new List<EventDelegate>();
		m_buttonMonster.onClick.Add(new EventDelegate(OnClickMonster));

		m_dpsBox = transform.Find("DpsBox");
		m_labelDpsTop = m_dpsBox.Find("TopDPS/Value").GetComponent<UILabel>();
		m_labelDmgTotal = m_dpsBox.Find("TotalDmg/Value").GetComponent<UILabel>();
		m_labelDpsNow = m_dpsBox.Find("DPS/Value").GetComponent<UILabel>();
		#endregion // TopLeft

		#region BottomLeft
		m_commandBox = transform.Find("CommandBox");
		m_rewardEffect = m_commandBox.Find ("RewardEffect");
		// The reward glow starts hidden and is later shown only while some base row is complete
		// but not yet rewarded.
		m_rewardEffect.gameObject.SetActive (false);
		m_rewardEffect.gameObject.AddComponent<UI_ParticleScaleForOrientation>().reactiveOnOrientationChanged = true;
		
		m_scrollbar = m_commandBox.Find ("Scrollbar").GetComponent<UIScrollBar> ();
		m_listViewGameObject = m_commandBox.Find ("ListView").gameObject;
		
		m_skillTrainingItemPrefab = m_listViewGameObject.transform.Find("SkillTrainingItem").gameObject;
		// Adding the component to the template means every cloned row carries
		// SkillTrainingListItem, which OnListItemAdded and OnRecvUpdateSkillTraining cast to.
		m_skillTrainingItemPrefab.AddComponent<SkillTrainingListItem>();
		m_skillTrainingItemPrefab.SetActive(false);
		#endregion // BottomLeft
	}

	/// <summary>
	/// Reapplies the current AI choice, zeroes all DPS state and labels, then rebuilds the list for
	/// the player's current class. SetSkillTrainingList must already hold that class, because
	/// SetListView indexes the dictionary directly. Input is unlocked only when a player actor was
	/// found.
	/// </summary>
	public void Reset()
	{
		SetMonsterAI( m_isMonsterAINormal );

		// 변수 초기화
		{
			m_dpsTop = 0;
			m_doDpsMeasure = false;
			m_dpsSum = 0;
			m_dpsMeasureTime = 0f;
			m_displayDpsTime = 1.0f;
			m_dpsNow = 0;
			m_dmgTotal = 0;
			m_labelDpsTop.text = m_dpsTop.ToString();
			m_labelDpsNow.text = m_dpsNow.ToString();
			m_labelDmgTotal.text = m_dpsNow.ToString();
		}

		// Player Actor
		m_playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
		if( m_playerActor != null )
		{
			// Rows folded in an earlier session are discarded, because the rebuilt list contains
			// every row unfolded.
			m_flodedItemDataList = new List<SkillTrainingItemData>();
			m_skillTrainingDataList = TableManager.instance.GetTable<SkillTrainingTable>().GetSkillTrainingDataList(m_playerActor.characterData.classType);
			SetListView(m_skillTrainingDataList);

			{
				MissionClearQuestModeController modeController = ( GameManager.instance.currentGameModeController as MissionClearQuestModeController );
				if( null != modeController )
				{
					modeController.SetLockInput( false );
				}
			}
		}

		// Dialog On/Off
		MissionClearQuestHud.instance.OnOrientationChanged();
	}

	/// <summary>
	/// Undoes Reset's setup before leaving the screen: AI returns to normal regardless of the
	/// toggle, input is locked, the player's status effects and target are cleared, and the camera
	/// lock is released. m_isMonsterAINormal is left unchanged, so the next Reset restores the
	/// player's last choice.
	/// </summary>
	private void PreBack()
	{
		// 훈련 코스의 몬스터는 무조건 Default AI 사용
		SetMonsterAI( true );

		{
			MissionClearQuestModeController modeController = ( GameManager.instance.currentGameModeController as MissionClearQuestModeController );
			if( null != modeController )
			{
				modeController.SetLockInput( true );
			}
		}

		if( m_playerActor != null )
		{
			m_playerActor.statusEffect.FinalizeStatusEffect( false );
			m_playerActor.SetTargetActor( null );
		}

		CameraController.camera3d.SetLockOff();
	}

	#region unity callback
	void Start()
	{

	}

	void OnEnable()
	{

	}

	// Update is called once per frame
	void Update()
	{
		float deltaTime = Time.deltaTime;
		if( m_playerActor != null )
		{
			// Regenerates 10% of max HP per second, scaled by frame time, with at least 1 per
			// frame. Example: max HP 5000 at 60 fps gives (int)(5000*0.1*0.0167)=8 per frame; max
			// HP 300 gives (int)0.5=0, so 1 is added instead.
			int Hp = (int)(m_playerActor.GetMaxHp() * 0.1f * deltaTime);
			m_playerActor.AddHp((0 >= Hp) ? 1 : Hp);
		}

		// OnMonsterActorHitListener sets this to 3 on each monster hit, and it counts down here.
		// It may end slightly below zero, which the next check treats as expired.
		if( 0 < m_monsterHitTime )
		{
			m_monsterHitTime -= deltaTime;
		}

		// 3초 이상 몬스터가 맞지 않은 경우 hp 회복
		if( 0 >= m_monsterHitTime )
		{
			if( m_monsterActor != null )
			{
				int Hp = (int)(m_monsterActor.GetMaxHp() * 0.1f * deltaTime);
				m_monsterActor.AddHp((0 >= Hp) ? 1 : Hp);
			}

			// Once the timer is expired, the DPS window is discarded on every frame, so a reading
			// covers only continuous hitting. Top DPS and total damage persist.
			m_doDpsMeasure = false; 
			m_dpsSum = 0;
			m_dpsMeasureTime = 0f;
			m_displayDpsTime = 1.0f; 
			m_dpsNow = 0;
			m_labelDpsNow.text = string.Format("{0:##,##0}", m_dpsNow);
		}

		if( m_doDpsMeasure )
		{
			m_dpsMeasureTime += deltaTime;
			// The reading refreshes once per whole second, because the threshold starts at 1 and
			// is raised to the ceiling of elapsed time. Example: 2500 damage with the first check
			// at 1.02 s gives (int)(2500/1.02)=2450, and the threshold becomes 2.
			if( m_displayDpsTime < m_dpsMeasureTime )
			{
				m_displayDpsTime = Mathf.Ceil(m_dpsMeasureTime);
				// An average over the whole window since the first hit, not over the last second
				// alone.
				m_dpsNow = (int)(m_dpsSum / m_dpsMeasureTime);
				m_labelDpsNow.text = string.Format("{0:##,##0}", m_dpsNow);

				if( m_dpsTop < m_dpsNow )
				{
					m_dpsTop = m_dpsNow;
					m_labelDpsTop.text = string.Format("{0:##,##0}", m_dpsTop);
				}
			}
		}
	}
	#endregion // unity callback

	#region Screen_Option
	/// <summary>
	/// Order matters. PreBack runs while the player and monster state are still in place. Hiding
	/// the monster then also removes summons, the HUD is hidden, and WindowTraining is re-entered
	/// and shown if PeekWindow returns one.
	/// </summary>
	public void OnClickBack()
	{
		PreBack();

		// 몬스터 숨기기
		SetMonsterActive(false); 

		// 지워지기 전에 Hide
		MissionClearQuestHud.instance.HideKeyActionCombo();
		MissionClearQuestHud.instance.ShowGameUI(false);

		WindowTraining main = WindowManager.instance.PeekWindow<WindowTraining> ();
		if (main != null) 
		{
			main.OnEnterWindow (
				E_MAIN_WINDOW_ID.MW_TRAINING);	
			main.SetWindowActive (true);
		}
	}

	public void OnClickMonster()
	{
		// Toggles between the two AI ids from the training data; the flag survives Reset, which
		// reapplies it.
		m_isMonsterAINormal = !m_isMonsterAINormal;
		SetMonsterAI( m_isMonsterAINormal );
	}
	#endregion // Screen_Option

	#region Monster
	/// <summary>
	/// Does nothing until SetMonsterActor has supplied a monster. Otherwise it reads the AI ids
	/// from m_trainingData, so SetTrainingZoneSettingData should come first. The old AI is
	/// deactivated before the swap, and the button icon is set to match: ai_01 for normal, ai_02
	/// for attack.
	/// </summary>
	private void SetMonsterAI(bool _isNormal)
	{
		if( m_monsterActor == null )
		{
			return;
		}

		m_monsterActor.actorAi.DeactiveAI(true);
		m_monsterActor.actorAi.SetAI( m_monsterActor, _isNormal ? m_trainingData.m_MonsterAI_Normal : m_trainingData.m_MonsterAI_Attack );
		m_monsterActor.actorAi.ActiveAI();

		m_buttonMonster.transform.Find("Icon").GetComponent<UISprite>().spriteName = _isNormal ? "ai_01" : "ai_02";
	}

	/// <summary>
	/// Hiding first forces the idle animation, so the monster is not left mid-action, and also
	/// removes the player's living summons. Showing does neither.
	/// </summary>
	public void SetMonsterActive(bool active)
	{
		if( m_monsterActor == null )
		{
			return;
		}

		if (m_monsterActor.actorController != null) 
		{
			// Monster AAParent.
			// Actor Ctrl - Idle 강제 설정
			if( false == active)
			{
				m_monsterActor.actorController.SetAnimation (ActionKind.IDLE);
			}

			// Monster 표시.
			m_monsterActor.actorController.gameObject.SetActive (active);
		}

		if( false == active )
		{
			ClearSummonActor();
		}
	}
	#endregion // Monster

	#region OnOrientationChanged
	/// <summary>
	/// Picks one of two fixed layouts by orientation; each coordinate pair goes through
	/// CalcPosScreenRatio for screen scaling.
	/// </summary>
	public void OnOrientationChanged()
	{
		// Portrate Mode.
		if( RotationManager.Instance.isLandscape == false )
		{
			m_screenOption.localPosition = RotationManager.Instance.CalcPosScreenRatio(-322f, 602f);
			m_commandBox.localPosition = RotationManager.Instance.CalcPosScreenRatio(39f, 417f);
			m_dpsBox.localPosition = RotationManager.Instance.CalcPosScreenRatio(309f, 248f);
		}
		// Landscape Mode.
		else
		{
			m_screenOption.localPosition = RotationManager.Instance.CalcPosScreenRatio(-596f, 322f);
			m_commandBox.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 231f);
			m_dpsBox.localPosition = RotationManager.Instance.CalcPosScreenRatio(590f, 178f);
		}
	}
	#endregion // OnOrientationChanged

	#region Set Data
	public void SetTrainingZoneSettingData( MissionClearQuestModeController.TrainingZoneSettingData _data )
	{
		m_trainingData = _data;
	}

	public void SetMonsterActor(MonsterActor _monsterActor)
	{
		m_monsterActor = _monsterActor;

		// A newly assigned monster starts hidden and stays hidden until SetMonsterActive(true) is
		// called.
		SetMonsterActive(false);
	}

	/// <summary>
	/// Ignored until a monster is set. Only a hit on the practice monster restarts the 3-second
	/// timer, but damage to any actor counts toward the total and the DPS sum.
	/// </summary>
	public void OnMonsterActorHitListener(Actor _actor , int _damage)
	{
		if( _actor == null || m_monsterActor == null )
		{
			return;
		}

		// 몬스터가 맞은 경우
		if ( _actor == m_monsterActor )
		{
			m_monsterHitTime = 3f;
		}

		// Total Damage 계산.
		uint totalDmg = m_dmgTotal;
		m_dmgTotal += (uint)_damage;
		if( totalDmg > m_dmgTotal ) // overflow
		{
			m_dmgTotal = uint.MaxValue;
		}
		// The format prints grouped thousands with at least one digit, for example 0 as "0" and
		// 12345 as "12,345".
		m_labelDmgTotal.text = string.Format("{0:##,##0}", m_dmgTotal);

		// 시간을 측정하여 DPS 계산.
		if( m_doDpsMeasure == false )
		{
			m_doDpsMeasure = true;
		}
		m_dpsSum += _damage; // Dps 계산에 이용되는 합계.
	}
	#endregion // Set Data

	#region SkillTraining List Item
	public void SetSkillTrainingList( List<JsonTrainingInfo> _jsonTrainingInfoList )
	{
		// Each class may appear only once: a repeated ClassID, or a second call for a class
		// already stored, makes Dictionary.Add throw ArgumentException.
		for (int i = 0; i < _jsonTrainingInfoList.Count; ++i) 
		{
			m_dicSkillTrainingInfo.Add( (CharacterClassType)_jsonTrainingInfoList[i].ClassID, _jsonTrainingInfoList[i].SkillTraining );
		}
	}

	/// <summary>
	/// Collects incomplete AttrCmd rows, visible and folded, whose action list contains the
	/// performed action. Rows with checkKeyAction must also match the pressed keys: each key maps
	/// to a letter, other keys are skipped, and the joined string must equal keyActionId. Example:
	/// ATTACK, ATTACK, SPECIAL builds "AAS", matching a command "[A][A][S]" that SetListView
	/// stripped to "AAS".
	/// </summary>
	public void OnKeyActionCombo( ActionKind _actionKind, List<KeyId> _keyActionIdList )
	{
		if( null == m_listView )
		{
			return;
		}

		List<ListItemData> dList = m_listView.GetItemDatas();
		// 구분된 SkillTrainingDataType.AttrCmd만 해당.
		List<ListItemData> monitoredItemDataList = dList.FindAll (delegate(ListItemData x) { 
			return (x as SkillTrainingItemData).dataType == SkillTrainingDataType.AttrCmd && 
			       false == (x as SkillTrainingItemData).trainingComplete && 
			       (x as SkillTrainingItemData).actionKindList.Contains( _actionKind ); 
		});
		List<SkillTrainingItemData> addMonitoredItemDataList = m_flodedItemDataList.FindAll (delegate(SkillTrainingItemData x) { 
			return x.dataType == SkillTrainingDataType.AttrCmd && 
			       false == x.trainingComplete && 
			       x.actionKindList.Contains( _actionKind ); 
		});

		// Folded command rows are merged in, so a collapsed attribute can still be completed.
		for( int i = 0; i < addMonitoredItemDataList.Count; ++i )
		{
			monitoredItemDataList.Add( (ListItemData)addMonitoredItemDataList[i] );
		}

		for( int i = 0; i < monitoredItemDataList.Count; ++i )
		{
			SkillTrainingItemData itemData = monitoredItemDataList[i] as SkillTrainingItemData;

			// 키 액션 구분
			if( true == itemData.checkKeyAction )
			{
				string keyActionStr = string.Empty;
				for( int j = 0; j < _keyActionIdList.Count; ++j )
				{
					switch( _keyActionIdList[j] )
					{
					case KeyId.ATTACK: keyActionStr += "A"; break;
					case KeyId.SPECIAL: keyActionStr += "S"; break;
					case KeyId.EVASION: keyActionStr += "D"; break;
					}
				}

				if( keyActionStr == itemData.keyActionId )
				{
					SetTrainingComplete( itemData );
				}
			}
			else
			{
				SetTrainingComplete( itemData );
			}
		}
	}

	/// <summary>
	/// Completion cascades upward. The command row is marked first. If no incomplete AttrCmd row
	/// with the same attribute skill id remains in either list, the matching Attr row is marked. If
	/// no incomplete Attr row of the same base skill then remains, the Base row's id is queued and
	/// an update request is sent. Base rows are never folded, so only the visible list is searched
	/// for them, and the Base row is marked only when the reply arrives.
	/// </summary>
	public void SetTrainingComplete( SkillTrainingItemData _completeItemData)
	{   
		_completeItemData.trainingComplete = true; 

		// 해당 가르지 않은 Attr들의 모든 AttrCmd가 trainingComplete인지
		List<ListItemData> dList = m_listView.GetItemDatas();
		if( dList.Find(delegate(ListItemData x) {
				return (x as SkillTrainingItemData).dataType == SkillTrainingDataType.AttrCmd && 
						(x as SkillTrainingItemData).attrData.skillId == _completeItemData.attrData.skillId &&
						false == (x as SkillTrainingItemData).trainingComplete; 
			}) == null && 
		    m_flodedItemDataList.Find(delegate(SkillTrainingItemData x) {
				return x.dataType == SkillTrainingDataType.AttrCmd &&  
				       x.attrData.skillId == _completeItemData.attrData.skillId && 
				       false == x.trainingComplete;  
			})== null
		  )
		{
			// 해당 Attr Item을 Complete 상태로
			SkillTrainingItemData itemData = dList.Find(delegate(ListItemData x) { 
				return (x as SkillTrainingItemData).dataType == SkillTrainingDataType.Attr && 
						(x as SkillTrainingItemData).attrData.skillId == _completeItemData.attrData.skillId && 
						false == (x as SkillTrainingItemData).trainingComplete; 
			}) as SkillTrainingItemData;

			if( null == itemData )
			{
				itemData = m_flodedItemDataList.Find(delegate(SkillTrainingItemData x) { 
					return x.dataType == SkillTrainingDataType.Attr && 
					x.attrData.skillId == _completeItemData.attrData.skillId && 
					false == x.trainingComplete; 
				});
			}

			if( null != itemData )
			{
				itemData.trainingComplete = true;

				// 해당 그룹의 Attr들이 모두 trainingComplete인지
				if( dList.Find(delegate(ListItemData x) { 
						return (x as SkillTrainingItemData).dataType == SkillTrainingDataType.Attr && 
						(x as SkillTrainingItemData).info.BaseSkillID == _completeItemData.info.BaseSkillID && 
						false == (x as SkillTrainingItemData).trainingComplete; 
					}) == null &&
				   m_flodedItemDataList.Find(delegate(SkillTrainingItemData x) { 
						return x.dataType == SkillTrainingDataType.Attr && 
							x.info.BaseSkillID == _completeItemData.info.BaseSkillID && 
							false == x.trainingComplete; 
					}) == null
				  )
				{
					// 해당 SkillID를 가진 Base SkillTraining Item Complete 설정
					SkillTrainingItemData compleItemData = dList.Find(delegate(ListItemData x) { 
						return (x as SkillTrainingItemData).dataType == SkillTrainingDataType.Base && 
							(x as SkillTrainingItemData).info.BaseSkillID == _completeItemData.info.BaseSkillID && 
							false == (x as SkillTrainingItemData).trainingComplete; 
					}) as SkillTrainingItemData;

					if( null != compleItemData )
					{
						m_completeUniqueIDList.Add(compleItemData.info.UniqueID);

						{
							MissionClearQuestModeController modeController = ( GameManager.instance.currentGameModeController as MissionClearQuestModeController );
							if( null != modeController )
							{
								modeController.gameInputManager.ReleaseAll();
							}
						}

						// The class is sent as its integer value in text form. The id was queued
						// just above, so the reply handler can pair the response with this row.
						MetaNetworkManager.SendUpdateSkillTraining( OnRecvUpdateSkillTraining, ((int)m_playerActor.characterData.classType).ToString(), compleItemData.info.UniqueID );
					}
				}
			} 
		}
		// Redraws on every call, even when only the command row changed.
		m_listView.Redraw(); 
	}

	/// <summary>
	/// Takes the oldest queued id, marks that Base row complete, redraws, and plays the completion
	/// effect on whichever row object currently shows that index. It then re-evaluates the reward
	/// glow and stores the server's progress for the class both in the local dictionary and in
	/// playerData.
	/// </summary>
	private void OnRecvUpdateSkillTraining(object req, ApiClient client)
	{
		List<ListItemData> dList = m_listView.GetItemDatas();

		// complete 처리
		int uniqueID = m_completeUniqueIDList[0];
		m_completeUniqueIDList.RemoveAt(0);
		SkillTrainingItemData itemData = dList.Find(delegate(ListItemData x) { 
				return (x as SkillTrainingItemData).dataType == SkillTrainingDataType.Base && 
				(x as SkillTrainingItemData).info.UniqueID == uniqueID && 
				false == (x as SkillTrainingItemData).trainingComplete; 
			}) as SkillTrainingItemData;
		if( itemData != null )
		{
			itemData.trainingComplete = true;
			m_listView.Redraw();

			// trainingComplete 이펙트
			List<ListItem> itemList = m_listView.GetItems();
			for( int i = 0; i < itemList.Count; ++i )
			{
				if ( itemData.index == itemList[i].GetData().index )
				{
					(itemList[i] as SkillTrainingListItem).ActivateTrainingCompleteEffect();
				}
			}
		}

		// 보상 확인
		bool bActiveReward = null == dList.Find(delegate(ListItemData x) { 
				return (x as SkillTrainingItemData).dataType == SkillTrainingDataType.Base && 
				(x as SkillTrainingItemData).trainingComplete && 
				false == (x as SkillTrainingItemData).rewardComplete; 
			});
		m_rewardEffect.gameObject.SetActive (!bActiveReward);

		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq( req );
		PktUpdateSkillTraining _request = req as PktUpdateSkillTraining;

		//Result
		m_dicSkillTrainingInfo[(CharacterClassType)_request.response.TrainingInfo.ClassID] = _request.response.TrainingInfo.SkillTraining;
		JsonTrainingInfo trainingInfo = GameManager.instance.playerData.trainingInfos.Find (delegate(JsonTrainingInfo x) { 
				return x.ClassID == _request.response.TrainingInfo.ClassID; 
			});
		if (trainingInfo != null) 
		{
			trainingInfo.SkillTraining = _request.response.TrainingInfo.SkillTraining;
		} 
	}

	public void OnClikRewardBox( SkillTrainingItemData _itemData )
	{
		// Only unclaimed rows send a claim; the id is queued before sending so
		// OnRecvClearSkillTraining can pair the reply.
		if( false == _itemData.rewardComplete )
		{
			m_rewardUniqueIDList.Add( _itemData.info.UniqueID );
			MetaNetworkManager.SendClearSkillTraining( OnRecvClearSkillTraining, ((int)m_playerActor.characterData.classType).ToString(), _itemData.info.UniqueID );
		}
	}

	private void OnRecvClearSkillTraining(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq( req );
		PktClearSkillTraining _request = req as PktClearSkillTraining;

		// A failed claim removes its queue entry and returns, so the next reply matches the next id.
		if (_request.response.success == false) 
		{
			m_rewardUniqueIDList.RemoveAt(0);
			return ;
		}

		// rewardComplete 처리
		List<ListItemData> dList = m_listView.GetItemDatas();
		// On success, the oldest queued id selects the unrewarded Base row. The reward window
		// opens with its dia count, which is also added to pay cash, and the row is marked
		// rewarded.
		int uniqueID = m_rewardUniqueIDList[0];
		m_rewardUniqueIDList.RemoveAt(0);
		SkillTrainingItemData itemData = dList.Find(delegate(ListItemData x) { 
				return (x as SkillTrainingItemData).dataType == SkillTrainingDataType.Base && 
				(x as SkillTrainingItemData).info.UniqueID == uniqueID && 
				false == (x as SkillTrainingItemData).rewardComplete; 
			}) as SkillTrainingItemData;

		if( itemData != null )
		{
			// 훈련 보상 창 오픈
			WindowRewardOne wnd = WindowManager.instance.GetWindow<WindowRewardOne> ();
			wnd.InitReward (DailyMissionRewardType.Etc , 2, itemData.info.RewardDiaCount);
			wnd.SetWindowActive (true);

			// PayCash 증가
			GameManager.instance.playerData.AddPayCash( itemData.info.RewardDiaCount );

			itemData.rewardComplete = true;
			m_listView.Redraw();
		}

		// 보상 확인
		bool bActiveReward = null == dList.Find(delegate(ListItemData x) { 
				return (x as SkillTrainingItemData).dataType == SkillTrainingDataType.Base && 
				(x as SkillTrainingItemData).trainingComplete && 
				false == (x as SkillTrainingItemData).rewardComplete; 
			});
		m_rewardEffect.gameObject.SetActive (!bActiveReward);

		//Result
		m_dicSkillTrainingInfo[(CharacterClassType)_request.response.TrainingInfo.ClassID] = _request.response.TrainingInfo.SkillTraining;
		JsonTrainingInfo trainingInfo = GameManager.instance.playerData.trainingInfos.Find (delegate(JsonTrainingInfo x) { 
				return x.ClassID == _request.response.TrainingInfo.ClassID; 
			});
		if (trainingInfo != null) 
		{
			trainingInfo.SkillTraining = _request.response.TrainingInfo.SkillTraining;
		} 
	}

	/// <summary>
	/// Folding. For a Base row, every non-Base row with the same UniqueID (its Attr and AttrCmd
	/// rows) moves to m_flodedItemDataList. For an Attr row, only its AttrCmd rows with the same
	/// attribute skill id move. The clicked row is found by index, which must equal its position in
	/// the list.
	/// </summary>
	public void OnClikArrowOn( SkillTrainingItemData _itemData )
	{
		List<ListItemData> dList = m_listView.GetItemDatas();
		SkillTrainingItemData findedData = dList.Find (delegate(ListItemData x) {
			return x.index == _itemData.index;
		}) as SkillTrainingItemData;

		switch (findedData.dataType) {
		// On Base
		case SkillTrainingDataType.Base:

			{
				List<ListItemData> unfoldedItemDataList = dList.FindAll (delegate(ListItemData x) { 
					return (x as SkillTrainingItemData).dataType != SkillTrainingDataType.Base && findedData.info.UniqueID == (x as SkillTrainingItemData).info.UniqueID;
				});

				if (unfoldedItemDataList != null) {
					for (int i = 0; i < unfoldedItemDataList.Count; ++i) {
						m_flodedItemDataList.Add (unfoldedItemDataList [i] as SkillTrainingItemData);
						dList.Remove (unfoldedItemDataList [i]);
					}
				}
			}
			break;

		// On Attr
		case SkillTrainingDataType.Attr:

			{
				List<ListItemData> unfoldedItemDataList = dList.FindAll (delegate(ListItemData x) {
					return (x as SkillTrainingItemData).dataType == SkillTrainingDataType.AttrCmd && findedData.attrData.skillId == (x as SkillTrainingItemData).attrData.skillId;
				});

				if (unfoldedItemDataList != null) {
					for (int i = 0; i < unfoldedItemDataList.Count; ++i) {
						m_flodedItemDataList.Add (unfoldedItemDataList [i] as SkillTrainingItemData);
						dList.Remove (unfoldedItemDataList [i]);
					}
				}
			}
			break;
		}

		// Renumbers so each visible row's index equals its position, which the lookup above and
		// the Insert in OnClikArrowOff rely on. Folded rows keep their old indexes.
		for (int i = 0; i < dList.Count; ++i) {
			dList[i].index = i;
		}
		dList.Capacity = dList.Count;

		m_listView.RefreshDatas (dList);
	}

	/// <summary>
	/// Reverses OnClikArrowOn. For a Base row, it takes the group's folded rows but leaves out
	/// AttrCmd rows of any Attr whose folded flag is set, so those attributes stay collapsed. The
	/// remaining rows are sorted by their old index and inserted after the clicked row.
	/// </summary>
	public void OnClikArrowOff( SkillTrainingItemData _itemData )
	{
		List<ListItemData> dList = m_listView.GetItemDatas();
		SkillTrainingItemData findedData = dList.Find (delegate(ListItemData x) {
			return x.index == _itemData.index;
		}) as SkillTrainingItemData;

		switch (findedData.dataType) {
		// Off Base
		case SkillTrainingDataType.Base:

			{

				List<SkillTrainingItemData> foldedItemDataList = m_flodedItemDataList.FindAll (delegate(SkillTrainingItemData x) {
					return x.dataType != SkillTrainingDataType.Base && findedData.info.UniqueID == x.info.UniqueID;
				});

				if (foldedItemDataList != null) {
					//attr Off
					{
						List<SkillTrainingItemData> foldedAttrItemDataList = foldedItemDataList.FindAll (delegate(SkillTrainingItemData x) {
							return x.dataType == SkillTrainingDataType.Attr && x.folded;
						});

						if (foldedAttrItemDataList != null) {
							for (int i = 0; i < foldedAttrItemDataList.Count; ++i) {
								List<SkillTrainingItemData> foldedCmdItemDataList = foldedItemDataList.FindAll (delegate(SkillTrainingItemData x) {
									return x.dataType == SkillTrainingDataType.AttrCmd && x.attrData.skillId == foldedAttrItemDataList [i].attrData.skillId;
								});

								if (foldedCmdItemDataList != null) {
									for (int j = 0; j < foldedCmdItemDataList.Count; ++j) {
										foldedItemDataList.Remove (foldedCmdItemDataList [j]);
									}
								}
							}
						}
					}

					dList.Capacity = dList.Count + foldedItemDataList.Count;
					foldedItemDataList.Sort (delegate(SkillTrainingItemData _a, SkillTrainingItemData _b) {
						return _a.index.CompareTo (_b.index);
					});

					// Walking backward while inserting at the same position yields ascending
					// order. Example: old indexes 3,4,5 under a Base now at 1: inserting 5, then
					// 4, then 3 at position 2 leaves 3,4,5 at positions 2,3,4.
					for (int i = foldedItemDataList.Count - 1; i >= 0; --i) {
						dList.Insert (findedData.index + 1, (ListItemData)foldedItemDataList [i]);
						m_flodedItemDataList.Remove(foldedItemDataList [i]);
					}
				}
			}
			break;

		// Off Attr
		case SkillTrainingDataType.Attr:

			{
				List<SkillTrainingItemData> foldedItemDataList = m_flodedItemDataList.FindAll (delegate(SkillTrainingItemData x) {
					return x.dataType == SkillTrainingDataType.AttrCmd && findedData.attrData.skillId == x.attrData.skillId;
				});

				if (foldedItemDataList != null) {
					dList.Capacity = dList.Count + foldedItemDataList.Count;
					foldedItemDataList.Sort (delegate(SkillTrainingItemData _a, SkillTrainingItemData _b) {
						return _a.index.CompareTo (_b.index);
					});

					for (int i = foldedItemDataList.Count - 1; i >= 0; --i) {
						dList.Insert (findedData.index + 1, (ListItemData)foldedItemDataList [i]);
						m_flodedItemDataList.Remove(foldedItemDataList [i]);
					}
				}
			}
			break;
		}

		for (int i = 0; i < dList.Count; ++i) {
			dList[i].index = i;
		}
		dList.Capacity = dList.Count;

		m_listView.RefreshDatas (dList);
	}

	private void ClearSummonActor()
	{
		if( m_playerActor == null )
		{
			return;
		}

		// Only summons that are not already dead get the death animation, and their controller
		// objects are destroyed.
		for (int i = m_playerActor.summonActorList.Count - 1; i >= 0 ; --i)
		{
			Actor actor = m_playerActor.summonActorList[i];
			if( actor != null && actor != null && false == actor.dead )
			{
				actor.EnterDeadAnimation();
				Destroy(actor.actorController.gameObject);
			}
		}
	}
	#endregion // SkillTraining List Item

	#region ListView List Item
	/// <summary>
	/// Flattens the table into three row levels: a Base row (height 60), an Attr row per non-null
	/// attribute (56), and an AttrCmd row per slash-separated command (54, or 70 if it wraps). All
	/// rows of one base copy that base's server progress flags. index counts rows in creation
	/// order, so each index equals its position. The first call creates and configures the
	/// StackListView, and later calls clear and refill its data.
	/// </summary>
	private void SetListView(List<SkillTrainingData> _skillTrainingDataList)
	{
		// The template's label serves as a measuring tool: each command text is assigned to it,
		// and its printed height decides the row height.
		UILabel commandLabel = m_skillTrainingItemPrefab.transform.Find("TrainingSkillCommand/Label").GetComponent<UILabel>();
		if ( null == commandLabel.trueTypeFont )
		{
			commandLabel.InitializeFont(false);
		}

		commandLabel.fontSize = 24;
		commandLabel.spacingY = 0;

		bool bActiveReward = false;

		// 보상을 기획서에서 다음과 같이 분류
		// Base SkillTraining	- PC 보상100
		//Attr_1 SkillTraining	- 획득에 대한 보상 없음
		//Attr_2 SkillTrainingt	- 획득에 대한 보상 없음

		// 해당 클래스의 진행 상황
		List<JsonSkillTraining> _jsonSkillTrainingList = m_dicSkillTrainingInfo[m_playerActor.characterData.classType];

		// 변수 중복 저장으로 인한 Item Count
		int index = 0;

		//Class
		CharacterClassType mainClassType = m_playerActor.characterData.mainClassType;
		CharacterClassType subClassType = m_playerActor.characterData.classType;

		List<ListItemData> itemList = new List<ListItemData>();
		if (null != m_listView) 
		{
			itemList = m_listView.GetItemDatas();
			itemList.Clear();
		}

		for (int nBase = 0; nBase < _skillTrainingDataList.Count; ++nBase)
		{
			// Update 여부
			JsonSkillTraining jsonSkillTraining = _jsonSkillTrainingList.Find (
				delegate(JsonSkillTraining x) { 
					return x.UniqueID == _skillTrainingDataList[nBase].UniqueID ;});

			// Base_Language_Skill
			SkillTrainingItemData itemData = new SkillTrainingItemData (index++, _skillTrainingDataList[nBase]);
			itemData.mainClassType = mainClassType;
			itemData.classType = subClassType;
			itemData.dataType = SkillTrainingDataType.Base;
			itemData.trainingComplete = jsonSkillTraining.IsCompleted;
			itemData.rewardComplete = jsonSkillTraining.IsRewarded;
			itemData.baseData = _skillTrainingDataList[nBase].baseSkillTableData;
			itemData.size = 60f;
			itemList.Add( itemData );
			if( itemData.trainingComplete && false == itemData.rewardComplete )
			{
				bActiveReward = true;
			}

			// Attr_1_Language_Skill, Attr_2_Language_Skill
			for (int nAttr = 0; nAttr < _skillTrainingDataList[nBase].attrSkillTableData.Count; ++nAttr)
			{
				// Null 처리
				if (_skillTrainingDataList [nBase].attrSkillTableData [nAttr] == null)
				{
					continue;
				}

				itemData = new SkillTrainingItemData (index++, _skillTrainingDataList[nBase]);
				itemData.mainClassType = mainClassType;
				itemData.classType = subClassType;
				itemData.dataType = SkillTrainingDataType.Attr;
				itemData.trainingComplete = jsonSkillTraining.IsCompleted;
				itemData.rewardComplete = jsonSkillTraining.IsRewarded;
				itemData.attrData = _skillTrainingDataList[nBase].attrSkillTableData[nAttr];
				itemData.size = 56f;
				itemList.Add( itemData );

				// The command image id is resolved through the string table and split on '/',
				// giving one AttrCmd row per piece.
				string cmdImg = TableManager.instance.GetTable<String2Table>().GetStringData(itemData.attrData.commandImg);
				string[] cmds = cmdImg.Split ('/');

				if (cmds != null) {
					// Command_Language_Skill
					for (int nCmdImg = 0; nCmdImg < cmds.Length; ++nCmdImg) {
						itemData = new SkillTrainingItemData (index++, _skillTrainingDataList [nBase]);
						itemData.mainClassType = mainClassType;
						itemData.classType = subClassType;
						itemData.dataType = SkillTrainingDataType.AttrCmd;
						itemData.trainingComplete = jsonSkillTraining.IsCompleted;
						itemData.rewardComplete = jsonSkillTraining.IsRewarded;
						itemData.attrData = _skillTrainingDataList [nBase].attrSkillTableData [nAttr];
						// The first attribute (nAttr 0) uses ActionAttr1 and UseCmdAttr1, and
						// every later attribute uses the Attr2 fields. The list is copied, so each
						// row owns its own list.
						itemData.actionKindList = new List<ActionKind>( nAttr == 0 ? 
						                                               _skillTrainingDataList[nBase].ActionAttr1 : 
						                                               _skillTrainingDataList[nBase].ActionAttr2 );
						// Lowercase key tags are made uppercase so the stripped keyActionId
						// compares against the uppercase letters built in OnKeyActionCombo.
						itemData.command = cmds [nCmdImg].Replace ("[a]", "[A]").Replace ("[s]", "[S]").Replace ("[d]", "[D]");

						// 키 액션 구분
						if (nAttr == 0 ? _skillTrainingDataList [nBase].UseCmdAttr1 : _skillTrainingDataList [nBase].UseCmdAttr2) 
						{
							itemData.checkKeyAction = true;
							string keyActionId = itemData.command.Replace("[", string.Empty).Replace("]", string.Empty).Trim();
							itemData.keyActionId = keyActionId;
						} 
						else 
						{
							itemData.checkKeyAction = false;
						}

						commandLabel.text = itemData.command.Replace ("[A]", " [A] ").Replace ("[S]", " [S] ").Replace ("[D]", " [D] ");
						// The label's printed height decides wrapping. With font size 24, a height
						// above 25 means two lines and a 70-high row; otherwise the row is 54
						// high.
						int lineCount = ( commandLabel.fontSize + 1 < commandLabel.printedSize.y ) ? 2 : 1;
						if( 1 < lineCount )
						{
							itemData.size = 70f;
						}
						else
						{
							itemData.size = 54f;
						}

						itemList.Add( itemData );
					}
				}
			}
		}

		// index equals the number of rows added, so this trims spare capacity.
		itemList.Capacity = index;

		// On a refresh, the scroll position is reset to the top before the new data is applied.
		if (null != m_listView) 
		{
			m_listView.SetTotalDistance (0f);
			m_listView.RefreshDatas(itemList);
			m_rewardEffect.gameObject.SetActive (bActiveReward);
			return;
		}

		// 창 안에 탭 관리는 Data로 관리
		m_listView = ( null == m_listViewGameObject.GetComponent<StackListView>() ) ? 
			m_listViewGameObject.AddComponent<StackListView>() : 
			m_listViewGameObject.GetComponent<StackListView>();

		// 이벤트 함수 연결
		m_listView.onItemAdded = new ListView.ItemAddedListener(OnListItemAdded);
		m_listView.onItemUpdated = new ListView.ItemUpdateListener(OnListItemUpdated);
		m_listView.onItemClicked = new ListView.ItemClickedListener(OnListItemClicked);

		// 아이템 세팅
		ListProperties listProperties = new ListProperties();
		listProperties.isVertical = true;
		// Fixed list geometry for a vertical list with up to five visible lines; the item template
		// is positioned from itemTopPosition.
		listProperties.max_lineCount = 5;
		listProperties.listWidth = 634f;
		listProperties.listHeight = 234f;
		listProperties.itemWidth = 634f;
		listProperties.itemPosZ = 0f;
		listProperties.itemTopPosition = 87f; 

		m_listView.CreateList<SkillTrainingListItem>(m_skillTrainingItemPrefab, listProperties, itemList, m_scrollbar);
		m_rewardEffect.gameObject.SetActive (bActiveReward);
	}

	/// <summary>
	/// Activates each clone, since the template is inactive, and gives the row a back-reference to
	/// this screen.
	/// </summary>
	private void OnListItemAdded(ListItem listItem)
	{
		// 새로 추가된 아이템에 대한 이벤트 세팅
		(listItem as SkillTrainingListItem).gameObject.SetActive(true);
		(listItem as SkillTrainingListItem).screenTraining = this;
	}

	private void OnListItemUpdated(ListItem listItem)
	{

	}

	private void OnListItemClicked(ListItem listItem)
	{
	}
	#endregion // ListView List Item
}
