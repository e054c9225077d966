/*
 * Static receivers that route nest room data to the matching waiting-room window or HUD.
 */
using System.Collections.Generic;

public class RelayNetworkManager
{
	public static void RecvNestRoomList(List<room_data> dataList, NEST_TYPE nestType = NEST_TYPE.NONE)
	{
		GLog.Debug.Log("RecvNestRoomList()");
		// Room lists go to the plain, chapter or event waiting room depending on nestType; NONE or
		// any other value is only logged as an error.
		if (nestType == NEST_TYPE.NEST)
		{
			PopupManager.instance.windowWaitingRoom.UpdateNestRoomList(dataList);
		}
		else if (nestType == NEST_TYPE.CHAPTER_NEST)
		{
			PopupManager.instance.windowChapterWaitingRoom.UpdateNestRoomList(dataList);
		}
        else if (nestType == NEST_TYPE.EVENT_NEST)
        {
            PopupManager.instance.windowEventWaitingRoom.UpdateNestRoomList(dataList);
        }
        else
		{
			GLog.Debug.LogError("nestType is NONE !!!");
		}
	}

	public static void RecvNestRoomReset(bool is_private)
	{
		GLog.Debug.Log("RecvNestRoomReset()");
		SimulationManager.instance.joinedPrivate = is_private;
		// A private room sets the toggle box to state 1 and a public one to 0, and the host AFK
		// check runs afterwards.
		NestWaittingRoomHud.instance.toggleBox.SetBoxState((!is_private) ? 0 : 1, false);
		NestWaittingRoomHud.instance.CheckHostAFK();
	}

	public static void RecvNestRoomInfo(room_data data)
	{
		GLog.Debug.Log("RecvNestRoomInfo()");
		PopupManager.instance.windowMergedWaitingRoom.OnRecvRoomInfo(data);
	}
}
