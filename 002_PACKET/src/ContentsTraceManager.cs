/*
 * Opens the window that matches a content type, with an optional chapter and quest ID, after
 * checking that the content is open. GotoContents passes each type to one private Goto method.
 * When that method returns false because the content is locked, GotoContents shows a not-open
 * toast. Nest and guild navigation wait on network replies. The nest IDs are kept in fields until
 * the reply arrives. The guild path may send a second shop-list request before joining the guild
 * chat room.
 */
using UnityEngine;

public class ContentsTraceManager : MonoBehaviour
{
	static ContentsTraceManager _instance;

	int _nestChapterID;
	int _nestQuestID;
	
	/// <summary>
	/// Stays null until GameManager.instance exists, and is then attached to the GameManager's
	/// object once.
	/// </summary>
	public static ContentsTraceManager Instance
	{
		get
		{
			if(_instance == null && GameManager.instance != null)
			{
				_instance = GameManager.instance.gameObject.AddComponent<ContentsTraceManager>();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// IsDefined with a string matches member names exactly, case included, so only strings such as
	/// "MAIN" are parsed. Any other string, such as "main" or a number, gives NONE.
	/// </summary>
	public ContentsTraceType GetContentsTrakingType(string type)
	{
		if (System.Enum.IsDefined(typeof(ContentsTraceType), type)) 
		{
			return (ContentsTraceType)System.Enum.Parse(typeof(ContentsTraceType), type, true);
		}
		return ContentsTraceType.NONE;
	}
	
	/// <summary>
	/// A zero chapterID or questID means no specific target, and for most types that opens a list
	/// or hub window instead. NONE returns false without a toast. Any value not handled by a case
	/// leaves isGotoSuccess false, so it gets the toast.
	/// </summary>
	public bool GotoContents(ContentsTraceType type, int chapterID = 0, int questID = 0)
	{
		bool isGotoSuccess = false;
		
		switch (type)
		{
		case ContentsTraceType.NONE:
			return false;
			
		case ContentsTraceType.MAIN:
			isGotoSuccess = GotoStage(chapterID, questID, QuestCategory.MAIN);
			break;
			
		case ContentsTraceType.HARD:
			isGotoSuccess = GotoStage(chapterID, questID, QuestCategory.HARD);
			break;
			
		case ContentsTraceType.WEEK:
			isGotoSuccess = GotoWeek(chapterID);
			break;
			
		case ContentsTraceType.EVENT:
			isGotoSuccess = GotoEvent(chapterID);
			break;

		case ContentsTraceType.DARKLAIR:
			isGotoSuccess = GotoDarklair();
			break;
			
		case ContentsTraceType.NEST:
			isGotoSuccess = GotoNest(chapterID, questID);
			break;
			
		case ContentsTraceType.ITEM_LEVELUP:
			isGotoSuccess = GotoItem_LevelUp();
			break;
			
		case ContentsTraceType.ITEM_RARITYUP:
			isGotoSuccess = GotoItem_RarityUp();
			break;
			
		case ContentsTraceType.ITEM_GRADEUP:
			isGotoSuccess = GotoItem_GradeUp();
			break;
			
		case ContentsTraceType.ITEM_SOCKET:
			isGotoSuccess = GotoItem_Socket();
			break;

		case ContentsTraceType.ITEM_COMPOSE:
			isGotoSuccess = GotoItem_Compose();
			break;

		case ContentsTraceType.EQUIPMAKE:
			isGotoSuccess = GotoEquipMake();
			break;

		case ContentsTraceType.EQUIPINVENTORY:
			isGotoSuccess = GotoEquipInventory();
			break;

		case ContentsTraceType.PROMOTION:
			isGotoSuccess = GotoPromotion();
			break;

		case ContentsTraceType.FRIEND:
			isGotoSuccess = GotoFriend();
			break;

		case ContentsTraceType.GACHA:
			isGotoSuccess = GotoGacha();
			break;
			
		case ContentsTraceType.GUILD:
			isGotoSuccess = GotoGuild();
			break;
		}

		// The toast covers locked content and unhandled types. For nest and guild it cannot cover
		// a failure, because those paths return true before their replies arrive.
		if(!isGotoSuccess)
			Overlay.instance.ActivateToastMessageLocalized ("GameUI_Popup_Toast_NotOpenYetContents");
		
		return isGotoSuccess;
	}
	
	/// <summary>
	/// Hard quests first need the hard chapter to be open. With both IDs zero, only the world map
	/// opens for the category. A nonzero questID is checked for LOCKED. A chapter alone (questID 0)
	/// skips that check: chapterID 3 with questID 0 leaves questInfo null and opens the stage
	/// window at chapter 3 with focus 0.
	/// </summary>
	bool GotoStage(int chapterID, int questID, QuestCategory categoryType)
	{
		if(categoryType == QuestCategory.HARD && !TableManager.instance.GetTable<QuestTable>().IsHardChapterOpen())
		{
			return false;
		}
		else if(chapterID == 0 && questID == 0)
		{
			QuestManager.instance.currentQuestCategory = categoryType;
			WindowManager.instance.PushWindow<WindowWorldMap>();
		}
		else
		{
			QuestInfo questInfo = null;
			if(questID != 0)
			{
				questInfo = TableManager.instance.GetTable<QuestTable>().GetQuestInfo( questID );
				if(questInfo.questProcess == QuestProcess.LOCKED)
				{
					return false;
				}
			}
			
			// The category is set before either window is pushed, on both branches.
			QuestManager.instance.currentQuestCategory = categoryType;
			if(questInfo != null && questInfo.questType == QuestType.CHAPTERNEST) //CHAPTERNEST 일때 예외처리
			{
				WindowChapterNest.SetOpenChapterNestInfo(questInfo.chapterID);
				WindowManager.instance.PushWindow<WindowWorldMap>();
			}
			else
			{
				// The target reaches WindowStage through its static fields, which are set before
				// the window is pushed.
				WindowStage.AutoRunQuest = true;
				WindowStage.SelectChapterID = chapterID;
				WindowStage.FocusingQuestID = questID;
				
				WindowStage wStage = WindowManager.instance.PeekWindow<WindowStage>();
				
				// Only a newly created stage window gets an immediate Update call. An existing one
				// is pushed again without it.
				if(wStage == null)
				{
					wStage = WindowManager.instance.PushWindow<WindowStage>();
					wStage.Update();
				}
				else
				{
					wStage = WindowManager.instance.PushWindow<WindowStage>();
				}
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// With weeklyID 0, the challenge hub opens on its weekly tab. Otherwise the weekly quest
	/// window opens with that ID preselected.
	/// </summary>
	bool GotoWeek(int weeklyID)
	{
		if(!StaticFunction.OpenContentsInfo (OpenContentID.WEEKILY_QUEST))
			return false;

		if(weeklyID == 0)
		{
			WindowChallenge window = WindowManager.instance.PushWindow<WindowChallenge>();
			window.OnEnterWindow(E_MAIN_WINDOW_ID.MW_WEEKLY_QUEST);
		}
		else
		{
			WindowWeeklyQuest.selectedWeeklyId = weeklyID;
			WindowManager.instance.PushWindow<WindowWeeklyQuest>();
		}
		
		return true;
	}
	
	/// <summary>
	/// Same pattern as GotoWeek: chapter 0 opens the hub's event tab, and any other value
	/// preselects that event chapter.
	/// </summary>
	bool GotoEvent(int chapterID)
	{
		if(!StaticFunction.OpenContentsInfo (OpenContentID.EVENT_QUEST))
			return false;
		
		if(chapterID == 0)
		{
			WindowChallenge window = WindowManager.instance.PushWindow<WindowChallenge>();
			window.OnEnterWindow(E_MAIN_WINDOW_ID.MW_EVENT_QUEST);
		}
		else
		{
			WindowEventQuest.selectedChapterId = chapterID;
			WindowManager.instance.PushWindow<WindowEventQuest>();
		}
		
		return true;
	}

	bool GotoDarklair()
	{
		if(!StaticFunction.OpenContentsInfo (OpenContentID.DARKLAIR_QUEST))
			return false;

		WindowManager.instance.PushWindow<WindowDarkLairMain>();
		return true;
	}
	
	/// <summary>
	/// Returns true as soon as the request is sent. The IDs wait in fields for OnRecvNestQuestInfo,
	/// so a second call before the reply overwrites them.
	/// </summary>
	bool GotoNest(int chapterID, int questID)
	{
		if(!StaticFunction.OpenContentsInfo (OpenContentID.NEST_QUEST))
			return false;
		
		_nestChapterID = chapterID;
		_nestQuestID = questID;
		
		SimulationManager.instance.nestType = NEST_TYPE.NEST;
		MetaNetworkManager.SendNestQuestList(OnRecvNestQuestInfo);

		return true;
	}
	
	void OnRecvNestQuestInfo(object req, ApiClient client) 
	{
		// The loading indicator is cleared first, so it is removed even when the handler returns
		// early for a locked quest.
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		
		PktNestQuestList rev = (PktNestQuestList) req;
		if(!rev.response.success)
		{
			GLog.Debug.LogError(rev.response.err);
		}
		// The list is stored even when the response reports failure, after the error is logged.
		GameManager.instance.playerData.nestQuestList = rev.response.NestQuest;

		if(_nestChapterID == 0)
		{
			WindowChallenge window = WindowManager.instance.PushWindow<WindowChallenge>();
			window.OnEnterWindow(E_MAIN_WINDOW_ID.MW_NEST_QUEST);
		}
		else
		{
			// A locked nest quest is reported here with the same toast GotoContents uses, because
			// GotoContents has already returned true.
			if(TableManager.instance.GetTable<QuestTable>().GetNestQuestProcess(_nestQuestID) == QuestProcess.LOCKED)
			{
				Overlay.instance.ActivateToastMessageLocalized ("GameUI_Popup_Toast_NotOpenYetContents");
				return;
			}

			QuestInfo questInfo = TableManager.instance.GetTable<QuestTable>().GetNestQuest(_nestQuestID);

			WindowNestQuest.selectedChapterId = _nestChapterID;
			// The selection index is difficultyLevel minus one, so difficulty 2 selects index 1.
			WindowNestQuest.SetLastSelectedVal(questInfo.difficultyLevel-1);
			WindowNestQuest.SetRestoreLast();
			WindowManager.instance.PushWindow<WindowNestQuest>();
		}
	}
	
	/// <summary>
	/// Each item-upgrade path checks its own open flag, pushes its window and calls Init with null.
	/// </summary>
	bool GotoItem_LevelUp()
	{
		if(!StaticFunction.OpenContentsInfo (OpenContentID.EQUIP_LEVELUP_QUEST))
			return false;

		WindowLevelUp window = WindowManager.instance.PushWindow<WindowLevelUp>();
		window.Init(null);
		
		return true;
	}
	
	bool GotoItem_RarityUp()
	{
		if(!StaticFunction.OpenContentsInfo (OpenContentID.EQUIP_RARITYUP_QUEST))
			return false;

		WindowRarityUp window = WindowManager.instance.PushWindow<WindowRarityUp>();
		window.Init(null);
		
		return true;
	}
	
	bool GotoItem_GradeUp()
	{
		if(!StaticFunction.OpenContentsInfo (OpenContentID.EQUIP_GRADEUP_QUEST))
			return false;

		WindowGradeUp window = WindowManager.instance.PushWindow<WindowGradeUp>();
		window.Init(null);
		
		return true;
	}
	
	bool GotoItem_Promotion()
	{
		if(!StaticFunction.OpenContentsInfo (OpenContentID.EQUIP_PROMOTIONUP_QUEST))
			return false;
		
		WindowPromotionUp window = WindowManager.instance.PushWindow<WindowPromotionUp>();
		window.Init(null);
		
		return true;
	}
	
	bool GotoItem_Socket()
	{
		if(!StaticFunction.OpenContentsInfo (OpenContentID.EQUIP_SOCKETUP_QUEST))
			return false;

		WindowSocketUp window = WindowManager.instance.PushWindow<WindowSocketUp>();
		window.Init(null);
		
		return true;
	}

	bool GotoItem_Compose()
	{
		if(!StaticFunction.OpenContentsInfo (OpenContentID.ITEM_COMPOSE_QUEST))
			return false;
		
		WindowManager.instance.PushWindow<WindowCompose>();
		
		return true;
	}

	bool GotoEquipMake()
	{
		if(!StaticFunction.OpenContentsInfo (OpenContentID.EQUIP_MAKE_QUEST))
			return false;

		WindowEquipMakeBossSelect equipMakeSelector = WindowManager.instance.PushWindow<WindowEquipMakeBossSelect>();
		equipMakeSelector.Init();
		return true;
	}

	bool GotoEquipBreak()
	{
		if(!StaticFunction.OpenContentsInfo (OpenContentID.EQUIP_BREAK))
			return false;

		WindowEquipBreak window = WindowManager.instance.PushWindow<WindowEquipBreak>();
		window.preActiveWindow = typeof(WindowItemMenu);
		window.Init(null);
		return true;
	}

	/// <summary>
	/// Equip inventory, promotion, friend and gacha have no open check here, so they always report
	/// success.
	/// </summary>
	bool GotoEquipInventory()
	{
		WindowManager.instance.PushWindow<WindowCharacterEquip_New>();
		return true;
	}

	bool GotoPromotion()
	{
		WindowManager.instance.PushWindow<PromoteQuestDialog>();
		return true;
	}

	bool GotoFriend()
	{
		WindowManager.instance.PushWindow<WindowFriend>();
		return true;
	}
	
	bool GotoGacha()
	{
		WindowGachaShop gachaWindow = WindowManager.instance.PushWindow<WindowGachaShop>();
		gachaWindow.Init(null);
		
		return true;
	}

    /// <summary>
    /// Always returns true. The choice of window is made in OnRecvGetMyGuild once the reply
    /// arrives.
    /// </summary>
    bool GotoGuild()
    {
        MetaNetworkManager.SendGetMyGuild(OnRecvGetMyGuild);
        return true;
    }

    void OnRecvGetMyGuild(object req, ApiClient client)
    {
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

        // The guild object handles the reply first, so isInGuild and guildInfo reflect it before
        // they are read below.
        GameManager.instance.guild.OnRecvGetMyGuild(req, client);

        if (GameManager.instance.guild.isInGuild)
        {
            // A member with no cached shop list fetches it, and OnRecvGetGuildShopList then joins
            // the chat room. With a cached list, the room is joined at once.
            if (GameManager.instance.playerData.guildShopList == null)
            {
                MetaNetworkManager.SendGetGuildShopList(OnRecvGetGuildShopList, GameManager.instance.guild.guildInfo.guildGUID);
            }
            else
                ChatManager.instance.SendGuildRoomJoin();
        }
        else
        {
            // A player who is not in a guild gets the lobby window instead of the chat room.
            WindowManager.instance.PushWindow<WindowGuildLobby>();
        }
    }

    void OnRecvGetGuildShopList(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktGetGuildShopList rev = (PktGetGuildShopList)req;

        // The list is cached only on success, but the room is joined either way. After a failure
        // guildShopList stays null, so the next guild visit requests it again.
        if (rev.response.success)
        {
            GameManager.instance.playerData.guildShopList = rev.response;
            
        }
		ChatManager.instance.SendGuildRoomJoin();
    }
}
