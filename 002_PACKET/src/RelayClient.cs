/*
 * Keeps one network client connection to a relay server and uses it for chat, guild and
 * cooperative nest play. Outgoing calls build FlatBuffers tables and send each one with a packet
 * id and a routing channel, and CallUpdate drains the incoming queue and dispatches every packet
 * by its id. Chat results reach the UI through callbacks registered per packet type, which receive
 * a channel, a player key and a string that is often JSON; nest and guild packets go straight to
 * the game's singleton managers. State is shared through the client field, the joined-channel
 * strings, user_channel, guild_uuid and ServerAddress. Chat login runs ConnectChat, then Login,
 * then the server's LOGIN reply, which rejoins the stored channel and guild. Nest flows first wait
 * in RequestRelayInfo, then reuse or replace the connection through ConnectNestServer, and most
 * in-nest senders refuse to send until SimulationManager reports a joined channel.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using GLog;
using FlatBuffers;
using PACKET;

/// <summary>
/// One instance holds a single client that carries both chat and nest traffic; ConnectNestServer
/// closes whatever that client had open, so at any moment it is connected to one server at most.
/// </summary>
public class RelayClient
{
    /// <summary>
    /// Created lazily by ConnectChat and the nest connect methods and not set back to null anywhere
    /// here. Most senders test it first, but the waiting-room senders (slot, ban, ready, start,
    /// load complete and the like) and Login call it directly, so they need a prior successful
    /// connect.
    /// </summary>
    wise.net.Client client = null;
    /// <summary>
    /// Chat channel to join or rejoin. JoinChannel and ConnectChat set it before any reply,
    /// JOIN_CHAT and JOINED_CHAT set it from the packet Index, and this user's own LEAVE resets it
    /// to 0. It is also the routing channel for login, list, friend and nest-lobby requests.
    /// </summary>
    uint user_channel = 0;
    /// <summary>
    /// Guild channel number kept beside joindGuildChannel; JoinChannel with is_guild sets it before
    /// sending, guild join replies set it from the packet Index, and guild leave or destroy resets
    /// it to 0.
    /// </summary>
    uint guild_channel = 0;
	/// <summary>
	/// Port used only by ConnectChat and in log text; nest connections take their host and port
	/// from their caller or from PatchManager.
	/// </summary>
	int relay_port = 1997;
	/// <summary>
	/// This player's key. ConnectChat sets it, and it is compared with the USERINDEX of leave
	/// packets to tell this user's own leave from someone else's.
	/// </summary>
	PlayerKeyType user_guid = PlayerKeyType.DefaultValue;
    /// <summary>
    /// Account name sent in REQ_JOIN and REQ_GUILD_JOIN; SetMyName and ConnectChat overwrite it.
    /// </summary>
    string user_account = string.Empty;

	JObject relay_info;
	JObject login_info;
    /// <summary>
    /// Last known status per friend key, so a FRIEND_STATUS packet reaches the callback only when
    /// the friend is new or their status changed. DeleteFriend drops an entry so that the next
    /// report is passed on again.
    /// </summary>
    Dictionary<PlayerKeyType, friend_status> friend_status_dict = new Dictionary<PlayerKeyType, friend_status>();
    /// <summary>
    /// Chat channel as decimal text; null or empty means not joined, which SendData, LeaveChannel,
    /// UserList and IsValidChannel test before parsing it back with uint.Parse. CREATE_NEST and
    /// NEST_PARTY_JOINED also write the nest channel into it.
    /// </summary>
    string joindChannel = null;
    /// <summary>
    /// Guild channel as decimal text under the same rule: empty or null means not joined. Guild
    /// sends parse it to get their routing channel.
    /// </summary>
    string joindGuildChannel = null;
    /// <summary>
    /// Guild id. When it is non-empty, the LOGIN reply rejoins the guild channel. Leaving or
    /// destroying the guild sets it empty, so later reconnects stop rejoining it.
    /// </summary>
    string guild_uuid = null;
    /// <summary>
    /// Break state raised by OnChatConnectionBreak and read in CallUpdate; IsStartCoroutine keeps a
    /// second reconnect coroutine from starting while the first still runs.
    /// </summary>
    ConnectionBreak connectionBreakInfo;

    /// <summary>
    /// Holds at most one callback per packet type; RegisterChatHandler replaces an earlier one.
    /// Keys are the ids a callback is filed under, which for some packets differ from the id that
    /// arrived: GUILD_USER_LIST is filed under USER_LIST and GUILD_JOINED under GUILD_JOINED_CHAT.
    /// </summary>
    Dictionary<PACKET_S2C, Action<uint, PlayerKeyType, string>> relayHandlers = new Dictionary<PACKET_S2C, Action<uint, PlayerKeyType, string>>();

    public RelayClient()
    {
        // Puts the break flags into their starting state before any CallUpdate reads them.
        connectionBreakInfo.Reset();
    }

    /// <summary>
    /// Forwards straight to the client, so a connect method must have created the client first.
    /// </summary>
    public void RemoveNetClientHandler(wise.net.Client.HANDLER id)
    {
        client.RemoveHandler(id);
    }

    /// <summary>
    /// Host used by ConnectChat and shown in logs. The nest connect flows overwrite it with the
    /// relay game server address, so a later nest call can tell whether the open connection already
    /// points at that server.
    /// </summary>
    private string ServerAddress = "203.0.113.10";

    /// <summary>
    /// Last chat channel requested or confirmed; 0 after this user has left it.
    /// </summary>
    public uint GetChannel()
    {
        return user_channel;
    }

    public string GetGuildUUID()
    {
        return guild_uuid;
    }

    /// <summary>
    /// Only changes the name used by later join requests; nothing is sent.
    /// </summary>
    public void SetMyName(string name )
    {
        user_account = name;
    }

    /// <summary>
    /// Empty or null while no guild channel is joined.
    /// </summary>
    public string JoinedGuildChannel { get { return joindGuildChannel; } }

    /// <summary>
    /// Registering again for the same type replaces the previous callback. The callback runs
    /// synchronously inside CallUpdate, on whatever thread calls it.
    /// </summary>
    public void RegisterChatHandler(PACKET_S2C mt, Action<uint, PlayerKeyType, string> act)
    {
        relayHandlers[mt] = act;
    }

    /// <summary>
    /// A packet with no registered callback is dropped silently, after its case has already made
    /// any state changes.
    /// </summary>
    void CallChatHandler(PACKET_S2C mt, uint channel, PlayerKeyType id, string json)
    {
        if (relayHandlers.ContainsKey(mt))
        {
            relayHandlers[mt](channel, id, json);
        }
    }

    /// <summary>
    /// Static and shared by every instance: a no-op until EnableLog swaps in Unity's console
    /// logger, so messages are still built but are discarded by default.
    /// </summary>
    private static GameLogHandler.LogFunction log = (e) => { };
    private delegate void logging_Callback(string text);

    /// <summary>
    /// Affects every RelayClient because log is static; nothing here switches logging back off.
    /// </summary>
    public static void EnableLog()
    {
        log = UnityEngine.Debug.Log;
    }

    /// <summary>
    /// Reached on a DISCONNECT packet. It only clears the joined-channel strings, so user_channel
    /// and guild_uuid survive for a later LOGIN reply to rejoin.
    /// </summary>
    void on_disconnect()
    {
        log("disconnected server");
        joindChannel = string.Empty;
        joindGuildChannel = string.Empty;
    }

    void logging(string text)
    {
    }

    /// <summary>
    /// Call once per frame. It drains every packet queued on the client in arrival order and
    /// dispatches each by id; frame is not read. While a connection break is flagged and caller is
    /// given, no packets are read, and the first such call starts the reconnect coroutine on
    /// caller.
    /// </summary>
    public void CallUpdate(int frame, MonoBehaviour caller = null)
    {
        if (null == client)
            return;

        // Without a caller, a flagged break is ignored here and reading goes on as usual.
        if ((true == connectionBreakInfo.IsConnectionBreak) && (null != caller))
        {
            // IsStartCoroutine is cleared nowhere in this class apart from Reset, so later frames
            // of the same break only take the return below.
            if( false == connectionBreakInfo.IsStartCoroutine )
            {
                connectionBreakInfo.IsStartCoroutine = true;
                // Channels are forgotten so that no send goes out on them while the link is down;
                // the reconnect's LOGIN reply joins them again from user_channel and guild_uuid.
                joindChannel = string.Empty;
                joindGuildChannel = string.Empty;
                caller.StartCoroutine(OnChatConnectionBreak_Coroutine());
            }
            return;
        }

        // ReadData yields null once the queue is empty, which ends the loop, so one call can
        // handle many packets. A case that returns instead of breaking (see NEST_BAN_USER) leaves
        // the remaining packets queued for the next call.
        for (wise.net.Client.BufferPacketData packet = client.ReadData(); null != packet; packet = client.ReadData() )
        {
            switch (packet.PacketID)
            {
                /////////////////////////////////
                //                             //
                //           ERROR             //
                //                             //
                /////////////////////////////////
                case (uint)PACKET_S2C.ERROR_CODE:
                {
                    // Each listed error code gets its own UI reaction; any code not listed is only
                    // logged. Several of them stop the "SendJoinRoom" loading indicator that a
                    // room join is shown under.
                    var res = PACKET.RES_ERROR.GetRootAsRES_ERROR(new ByteBuffer(packet.BufferData));
                    log("error : " + ((ERROR_CODE)res.CODE));
                    switch ((ERROR_CODE)res.CODE)
                    {
                        // Matching failed: the simulation handles it as a disconnect by the
                        // server.
                        case ERROR_CODE.CANT_FINE_MATCHING:
                        {
                            SimulationManager.instance.OnDisconnectByServer();
                        }
                        break;

                        case ERROR_CODE.WHISPER_NO_PLAYER:
                        {
                            // Fixed text, not JSON, goes to the ERROR_CODE callback, with the
                            // default player key and the packet Index as the channel.
                            string json = "NO WHISPER PLAYER";
                            CallChatHandler( PACKET_S2C.ERROR_CODE, packet.Index, PlayerKeyType.DefaultValue, json );
                        }
                        break;

                        // Both invite-channel errors take the same path: the simulation handles a
                        // server disconnect and the join indicator is stopped.
                        case ERROR_CODE.NEST_INVITE_CHANNEL_NOT_EXIST:
                        {
                            SimulationManager.instance.OnDisconnectByServer();
                            Overlay.instance.ActivateLoadingIndicator(false, "SendJoinRoom");
                        }
                        break;

                        case ERROR_CODE.NEST_INVITE_CHANNEL_NOT_JOIN:
                        {
                            SimulationManager.instance.OnDisconnectByServer();
                            Overlay.instance.ActivateLoadingIndicator(false, "SendJoinRoom");
                        }
                        break;

                        // Join refusals (locked room, blacklisted, destroyed room) show a popup,
                        // refresh the waiting-room list so the stale entry can change, and stop
                        // the join indicator; they do not end the session.
                        case ERROR_CODE.LOCKED_ROOM:
                        {
                            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_RoomChangedPrivate", "GameUI_Common_Yes", null);
                            PopupManager.instance.windowMergedWaitingRoom.RefreshListActiveWindow();
                            Overlay.instance.ActivateLoadingIndicator(false, "SendJoinRoom");
                        }
                        break;

                        case ERROR_CODE.CANT_JOIN_ROOM_BALCKLIST:
                        {
                            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Toast_RoomCannotEnter", "GameUI_Common_Yes", null);
                            PopupManager.instance.windowMergedWaitingRoom.RefreshListActiveWindow();
                            Overlay.instance.ActivateLoadingIndicator(false, "SendJoinRoom");
                        }
                        break;

                        // A create failure gets all three reactions: a popup, server-disconnect
                        // handling and the indicator stop.
                        case ERROR_CODE.CANT_CREATE_ROOM:
                        {
                            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Nest_CantCreateRoom", "GameUI_Common_Yes", null);
                            SimulationManager.instance.OnDisconnectByServer();
                            Overlay.instance.ActivateLoadingIndicator(false, "SendJoinRoom");
                        }
                        break;

                        case ERROR_CODE.CANT_JOIN_ROOM:
                        {
                            PopupManager.instance.ShowOnebuttonPopupLocalized( string.Empty, "GameUI_Popup_Toast_RoomDestroyed", "GameUI_Common_Yes", null );
                            PopupManager.instance.windowMergedWaitingRoom.RefreshListActiveWindow();
                            Overlay.instance.ActivateLoadingIndicator(false, "SendJoinRoom");
                        }
                        break;
                    }
                }
                break;

				case (uint)PACKET_S2C.LOGIN:
				{
                    // The server has accepted Login, so the stored chat channel is joined again,
                    // and the guild channel as well when a guild id is kept. This is the step that
                    // restores channels after ConnectChat or a reconnect.
                    JoinChannel(user_channel, false);

                    if( ( null != guild_uuid ) &&
                        ( 0 < guild_uuid.Length ) )
                    {
                        JoinGuildChannel(guild_uuid);
                    }
				}
				break;

				/////////////////////////////////
				//                             //
				//             CHAT            //
				//                             //
				/////////////////////////////////

				case (uint)PACKET_S2C.JOIN_CHAT:
				{
					// Index carries the channel. It is kept as text and parsed back into
					// user_channel so that both forms agree. JOIN_CHAT and JOINED_CHAT get the
					// same bookkeeping but are parsed with different tables and reported under
					// their own callback keys.
					var res = PACKET.RES_JOIN.GetRootAsRES_JOIN(new ByteBuffer(packet.BufferData));
                    joindChannel = packet.Index.ToString();
                    user_channel = uint.Parse(joindChannel);
                    var data = res.DATA;
                    log(data.NAME + " entered channel.");

                    // The callback gets the joining player's ID as the key and their NAME as the
                    // string, not JSON.
                    CallChatHandler(PACKET_S2C.JOIN_CHAT, packet.Index, (PlayerKeyType)data.ID, data.NAME);
				}
				break;

				case (uint)PACKET_S2C.JOINED_CHAT:
				{
					// Same bookkeeping as JOIN_CHAT, parsed from the JOINED table.
					var res = PACKET.JOINED.GetRootAsJOINED(new ByteBuffer(packet.BufferData));
                    joindChannel = packet.Index.ToString();
                    user_channel = uint.Parse(joindChannel);
                    var data = res.DATA;
					log(data.NAME + " entered channel.");

                    CallChatHandler(PACKET_S2C.JOINED_CHAT, packet.Index, (PlayerKeyType)data.ID, data.NAME);
				}
				break;

				case (uint)PACKET_S2C.LEAVE:
				{
					// Only this user's own leave clears the chat channel; anyone else's leave just
					// reaches the callback with their key and an empty string.
					var res = PACKET.RES_LEAVE.GetRootAsRES_LEAVE(new ByteBuffer(packet.BufferData));
                    if (user_guid == (PlayerKeyType)res.USERINDEX)
                    {
                        joindChannel = string.Empty;
                        user_channel = 0;
                        log("i leaved channel.");
                    }
                    else
                    {
                        log(" left channel.");
                    }

                    CallChatHandler(PACKET_S2C.LEAVE, packet.Index, (PlayerKeyType)res.USERINDEX, string.Empty);
				}
				break;

                // Both list replies share one table layout and the single USER_LIST callback key;
                // the receiver tells them apart by is_guild_channel inside the JSON.
                case (uint)PACKET_S2C.USER_LIST:
                case (uint)PACKET_S2C.GUILD_USER_LIST:
                {
                    var res = PACKET.RES_USER_LIST.GetRootAsRES_USER_LIST(new ByteBuffer(packet.BufferData));
                    bool is_guild_channel = res.ISGUILDCHANNEL;

                    var packet_channel = res.CHANNEL;

                    // Each player entry becomes a user_data with its ID cast to a character key; a
                    // reply with no players gives an empty array in the JSON.
                    List<user_data> user_list = new List<user_data>();
                    for( int playerDataIndex = 0; playerDataIndex < res.PLAYERDATASLength; ++playerDataIndex )
                    {
                        var playerData = res.GetPLAYERDATAS(playerDataIndex);
                        user_data data = new user_data();
                        data.guid = (CharacterKeyType)playerData.ID;
                        data.name = playerData.NAME;
                        user_list.Add(data);
                    }

                    channel_info info = new channel_info();
                    info.is_guild_channel = res.ISGUILDCHANNEL;
                    info.channel = new channel_data();
                    info.channel.channel = packet_channel.Channel;
                    info.channel.user_count = packet_channel.Usercount;
                    info.user_datas = user_list.ToArray();

                    // The channel_info is serialised with Json.NET, so the callback must
                    // deserialise the string into the same shape.
                    string json_data = JsonConvert.SerializeObject(info);
                    CallChatHandler(PACKET_S2C.USER_LIST, packet.Index, PlayerKeyType.DefaultValue, json_data);
                }
                break;

                /////////////////////////////////
                //                             //
                //             GUILD           //
                //                             //
                /////////////////////////////////

				case (uint)PACKET_S2C.GUILD_JOIN:
				{
					// GUILD_JOIN only records the guild channel from the Index; unlike JOIN_CHAT,
					// it calls no callback.
					var res = PACKET.RES_JOIN.GetRootAsRES_JOIN(new ByteBuffer(packet.BufferData));
                    joindGuildChannel = packet.Index.ToString();
                    guild_channel = uint.Parse(joindGuildChannel);
                    var data = res.DATA;
					log(data.NAME + " entered guild channel.");
				}
				break;

                case (uint)PACKET_S2C.GUILD_JOINED:
				{
					var res = PACKET.JOINED.GetRootAsJOINED(new ByteBuffer(packet.BufferData));
                    // Same bookkeeping as GUILD_JOIN, but the callback is filed under
                    // GUILD_JOINED_CHAT rather than the id that arrived.
                    joindGuildChannel = packet.Index.ToString();
                    guild_channel = uint.Parse(joindGuildChannel);
                    var data = res.DATA;
					log(data.NAME + " entered guild channel.");

                    CallChatHandler(PACKET_S2C.GUILD_JOINED_CHAT, packet.Index, (PlayerKeyType)data.ID, data.NAME);
				}
				break;

				case (uint)PACKET_S2C.GUILD_LEAVE:
				{
					var res = PACKET.RES_LEAVE.GetRootAsRES_LEAVE(new ByteBuffer(packet.BufferData));

                    // This user's own guild leave also empties guild_uuid, so a later LOGIN reply
                    // will not rejoin the guild.
                    if (user_guid == (PlayerKeyType)res.USERINDEX)
                    {
                        joindGuildChannel = string.Empty;
                        guild_channel = 0;
                        guild_uuid = string.Empty;

                        log("i leaved guild channel.");
                    }
                    else
                    {
                        log(" left guild channel.");
                    }

                    CallChatHandler(PACKET_S2C.GUILD_LEAVE, packet.Index, (PlayerKeyType)res.USERINDEX, string.Empty);
				}
				break;

				case (uint)PACKET_S2C.GUILD_ROOM_JOIN:
				{
					// Collects the room members' keys from PLAYERDATAS, sets the loading-tip
					// category, switches the game to guild-room mode, and then hands the member
					// list to ChatManager, in that order.
					var res = PACKET.RES_JOIN.GetRootAsRES_JOIN(new ByteBuffer(packet.BufferData));
                    var data = res.DATA;
                    log(data.NAME + " entered guild room.");

					List<PlayerKeyType> members = new List<PlayerKeyType>();
					for ( int i = 0; i < res.PLAYERDATASLength; i++ )
					{
						members.Add((PlayerKeyType)res.GetPLAYERDATAS(i).ID);
					}
					UILoadingSelector.tipCategory = LoadingTipTable.CATEGORY.GUILDROOM;
					GameManager.instance.ChangeMode(GameManager.GameMode.GUILD_ROOM);
					ChatManager.instance.OnGuildRoomJoinMe(members);
				}
				break;

				case (uint)PACKET_S2C.GUILD_ROOM_JOINED:
				{
					// Another player entered the guild room; only their ID is passed on.
					var res = PACKET.JOINED.GetRootAsJOINED(new ByteBuffer(packet.BufferData));
					log(res.DATA.ID + " entered guild room.");
					ChatManager.instance.OnGuildRoomJoinOther((PlayerKeyType)res.DATA.ID);
				}
				break;

				case (uint)PACKET_S2C.GUILD_ROOM_LEAVE:
				{
					// Any member's leave from the guild room is passed on; no local channel state
					// changes.
					var res = PACKET.RES_LEAVE.GetRootAsRES_LEAVE(new ByteBuffer(packet.BufferData));
					log(res.USERINDEX + " leave guild room.");
					ChatManager.instance.OnGuildRoomLeave((PlayerKeyType)res.USERINDEX);
				}
				break;

                case (uint)PACKET_S2C.GUILD_USER_STATUS:
                {
                    // The try keeps a malformed status packet from breaking out of CallUpdate; the
                    // exception is only logged, and the loop goes on with the next packet.
                    try
                    {
                        var res = PACKET.RES_GUILD_USER_STATUS.GetRootAsRES_GUILD_USER_STATUS(new ByteBuffer(packet.BufferData));
                        // FLAG 1 is a member joining, whose ID goes as text to SendGuildMember.
                        // FLAG 2 is a member leaving: the member is deleted and the guild-room HUD
                        // refreshed when that mode and HUD are active. Any other flag does
                        // nothing.
                        if(res.FLAG == 1)
                        {
                            log("GUILD_USER_STATUS JOIN : "+ res.ID);
                            GameManager.instance.guild.SendGuildMember(res.ID.ToString());
                        }
                        else if (res.FLAG == 2)
                        {
                            log("GUILD_USER_STATUS LEAVE : " + res.ID);
                            GameManager.instance.guild.OnDelectMember((CharacterKeyType)res.ID);

                            if( ( GameManager.instance.currentGameMode == GameManager.GameMode.GUILD_ROOM ) &&
                                ( null != GuildRoomHud.instance ) )
                            {
                                GuildRoomHud.instance.SetGuildInfo();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        log("exception: "+e);
                    }
                }
                break;

				case (uint)PACKET_S2C.GUILD_DESTROY:
				{
					// Clears all guild state, as this user's own guild leave does, then lets the
					// guild system report the destruction.
					log("GUILD_DESTROY  !!!!! ");
                    joindGuildChannel = string.Empty;
                    guild_channel = 0;
                    guild_uuid = string.Empty;
                    GameManager.instance.guild.GuildDestroyMessage();
				}
				break;

                /////////////////////////////////
                //                             //
                //           SIMULATION        //
                //                             //
                /////////////////////////////////

                case (uint)PACKET_S2C.CREATE_NEST:
                {
                    // This user created a nest room. The reply's channel is stored in joindChannel
                    // as text and parsed back for JoinMe, slot 0 is opened, and the create
                    // indicator stops.
                    var res = PACKET.RES_CREATE_NEST.GetRootAsRES_CREATE_NEST(new ByteBuffer(packet.BufferData));
                    joindChannel = res.CHANNEL.ToString();
                    SimulationManager.instance.joinedPrivate = res.PRIVATE;
                    SimulationManager.instance.JoinMe(res.DATA, uint.Parse(joindChannel), res.QUESTID);

                    // Opens slot 0 locally only; joiners get every slot's state from
                    // JOIN_NEST_AFTER instead.
                    SimulationManager.instance.SetSlotOpen(0, true);

                    log("Create Channel : " + res.CHANNEL);

                    Overlay.instance.ActivateLoadingIndicator(false, "CreateNestRoom");

					// From here on, a break on the nest link shows the can't-connect popup instead
					// of entering the chat reconnect loop. The same callback is registered again
					// in JOIN_NEST_AFTER and START.
					client.RegisterHandler(wise.net.Client.HANDLER.NEST_CONNECTION_BREAK, OnNestConnectionBreak);
                }
                break;

                case (uint)PACKET_S2C.JOIN_NEST:
                {
                    // Adds a party member's data without creating an actor; NEST_PARTY_JOINED is
                    // the case that also creates the other player's actor.
                    var res = PACKET.RES_JOIN_NEST_PLAYER.GetRootAsRES_JOIN_NEST_PLAYER(new ByteBuffer(packet.BufferData));
                    SimulationManager.instance.AddNestParty(res.DATA);
                }
                break;

                case (uint)PACKET_S2C.JOIN_NEST_AFTER:
                {
                    // Reply to a nest join. Every slot's open flag is applied by its index. The
                    // quest is then looked up by QUESTID in the table that matches the nest type
                    // SimulationManager already holds. Only after that is JoinMe called with the
                    // reply's channel.
                    var res = PACKET.RES_JOIN_NEST_DATA.GetRootAsRES_JOIN_NEST_DATA(new ByteBuffer(packet.BufferData));

                    for( int i = 0; i < res.SLOTINFOSLength; ++i )
                    {
                        SimulationManager.instance.SetSlotOpen(i, res.GetSLOTINFOS(i).OPEN);
                    }

                    // Logs the selected nest quest as it was before the lookup below.
                    GLog.Debug.Log("JOIN NEST : " + QuestManager.instance.selectedNestInfo);


                    // Local copy that the Find lambdas below capture.
                    var join=res;
                    
                    Overlay.instance.ActivateLoadingIndicator(false, "NestInviteJoin");

                    // EVENT_NEST and CHAPTER_NEST search questInfoList and NEST searches
                    // nestQuestList; any other nest type leaves all three selections unchanged.
                    if (SimulationManager.instance.nestType == NEST_TYPE.EVENT_NEST) {
                        QuestManager.instance.selectedEventNestInfo = TableManager.instance.GetTable<QuestTable>().questInfoList.Find((x)=>{ return x.questID == join.QUESTID; });
                    } else if (SimulationManager.instance.nestType == NEST_TYPE.NEST) {
                        QuestManager.instance.selectedNestInfo      = TableManager.instance.GetTable<QuestTable>().nestQuestList.Find((x)=>{ return x.questID == join.QUESTID; });
                    } else if (SimulationManager.instance.nestType == NEST_TYPE.CHAPTER_NEST) {
                        QuestManager.instance.selectedChapterNestInfo = TableManager.instance.GetTable<QuestTable>().questInfoList.Find((x)=>{ return x.questID == join.QUESTID; });
                    }


                    // Unlike CREATE_NEST, joindChannel is not set here; the channel goes only to
                    // JoinMe.
                    SimulationManager.instance.joinedPrivate = res.PRIVATE;
                    SimulationManager.instance.JoinMe(res.DATA, (uint)res.CHANNEL, res.QUESTID);

					client.RegisterHandler(wise.net.Client.HANDLER.NEST_CONNECTION_BREAK, OnNestConnectionBreak);
                }
                break;

                case (uint)PACKET_S2C.NEST_PARTY_JOINED:
                {
                    // Index carries the nest channel and is stored in joindChannel. The new member
                    // is added, and their actor is created from what AddNestParty returns.
                    var res = PACKET.JOINED_NEST.GetRootAsJOINED_NEST(new ByteBuffer(packet.BufferData));
                    joindChannel = packet.Index.ToString();
                    var data = res.DATA;

					SimulationManager.instance.CreateSimulationOtherActor(SimulationManager.instance.AddNestParty(data));
                }
                break;

                case (uint)PACKET_S2C.NEST_PARTY_LEAVE:
                {
                    var res = PACKET.RES_LEAVE_NEST.GetRootAsRES_LEAVE_NEST(new ByteBuffer(packet.BufferData));
                    // Every leave the server reports is passed on with false as the second
                    // argument.
                    SimulationManager.instance.OnLeaveNest((PlayerKeyType)res.USERINDEX, false);
                }
                break;

                case (uint)PACKET_S2C.NEST_SLOT_OPEN:
                {
                    var res = PACKET.RES_SLOT_OPEN.GetRootAsRES_SLOT_OPEN(new ByteBuffer(packet.BufferData));
                    SimulationManager.instance.OnSlotOpen(res.SLOTNUM, res.OPEN);
                }
                break;

                case (uint)PACKET_S2C.NEST_BAN_USER:
                {
                    // A ban can arrive before the waiting room has finished loading; in that case
                    // the parsed packet is kept on remainBanPacketList instead of being applied
                    // now.
                    var res = PACKET.RES_BAN.GetRootAsRES_BAN(new ByteBuffer(packet.BufferData));

					var nestWaitRoomModeController = GameManager.instance.currentGameModeController as NestWaittingRoomModeController;
					// Both returns leave CallUpdate entirely, not just this case, so packets
					// queued behind this one wait for the next CallUpdate. Outside the nest
					// waiting-room mode the ban is dropped.
					if (null == nestWaitRoomModeController)
					{
						return;
					}

					if (false == nestWaitRoomModeController.IsLoadedNestWaitRoom())
					{
						SimulationManager.instance.remainBanPacketList.Add(res);
						return;
					}

                    SimulationManager.instance.OnBanUser((PlayerKeyType)res.USERINDEX, res.SLOTNUM);
                }
                break;

                case (uint)PACKET_S2C.CHANGE_HOST:
                {
                    var res = PACKET.RES_CHANGE_HOST.GetRootAsRES_CHANGE_HOST(new ByteBuffer(packet.BufferData));
                    // The new host's key is passed on as a player key.
                    SimulationManager.instance.OnChangeHost((PlayerKeyType)res.USERINDEX);
                }
                break;

                case (uint)PACKET_S2C.ROOM_BREAK:
                {
                    var res = PACKET.RES_ROOM_BREAK.GetRootAsRES_ROOM_BREAK(new ByteBuffer(packet.BufferData));
                    // The room break reaches the simulation without any packet fields.
                    SimulationManager.instance.OnRoomBreak();
                }
                break;

                case (uint)PACKET_S2C.CHANGE_CHARCTER:
                {
                    // Another member switched character; the full PLAYER_DATA_NEST that
                    // SendChangeCharacter builds is handed to the simulation.
                    var res = PACKET.RES_CHANGE_CHARACTER.GetRootAsRES_CHANGE_CHARACTER(new ByteBuffer(packet.BufferData));

                    SimulationManager.instance.OnRecvChangeCharacter(res.DATA);
                }
                break;

                case (uint)PACKET_S2C.LOADCOMPLETE:
                {
                    log("PACKET_S2C.LOADCOMPLETE");

                    // Acts only while the current loading screen is the nest one; the sender's
                    // slot is then set to 100.
                    if (null != UILoadingBase.Instance)
                    {
                        UINestLoading nestLoading = UILoadingBase.Instance as UINestLoading;
                        if (null != nestLoading)
                        {
                            var res = PACKET.RES_LOADCOMPLETE.GetRootAsRES_LOADCOMPLETE(new ByteBuffer(packet.BufferData));

                            nestLoading.SetSlot((PlayerKeyType)res.USERINDEX, 100);
                        }
                    }
                }
                break;

                case (uint)PACKET_S2C.MISSIONMSG:
                {
                    var res = PACKET.RES_MISSIONMSG.GetRootAsRES_MISSIONMSG(new ByteBuffer(packet.BufferData));
                    // Mission text key plus current and maximum wave are forwarded unchanged.
                    SimulationManager.instance.OnMissionTypeMessage(res.MSG, res.WAVE, res.WAVEMAX);
                }
                break;

                case (uint)PACKET_S2C.LOADCOMPLETE_ALL:
                {
                    // All players have finished loading. The nest loading screen, if shown, marks
                    // every slot complete, and the simulation is told in either case.
                    if (null != UILoadingBase.Instance)
                    {
                        UINestLoading nestLoading = UILoadingBase.Instance as UINestLoading;
                        if (null != nestLoading)
                        {
                            nestLoading.SetAllSlotComplete();
                        }
                    }
                    SimulationManager.instance.OnLoadCompleteAll();
                }
                break;

                case (uint)PACKET_S2C.SPAWN:
                {
                    // The monster GUID arrives as text and is cast to a character key; the other
                    // fields pass through in the order SpawnMonster takes them.
                    var res = PACKET.RES_SPAWN.GetRootAsRES_SPAWN(new ByteBuffer(packet.BufferData));
                    log("spawn. monster_id : "+ res.MONSTERID);
                    SimulationManager.instance.SpawnMonster(res.TEAM, res.MONSTERID, res.MONSTERLEVEL, (CharacterKeyType)res.MONSTERGUID, res.TRIGGERID, res.SPAWNEFFECT, res.AI, res.ANIMATION, res.SPAWNID);
                }
                break;

                case (uint)PACKET_S2C.SUMMON:
                {
                    var res = PACKET.RES_SUMMON.GetRootAsRES_SUMMON(new ByteBuffer(packet.BufferData));
                    // Counterpart of SendActorSpawn: owner, monster id, placement and behaviour
                    // fields pass through to SummonActor.
                    SimulationManager.instance.SummonActor(res.TEAM, res.OWNERID, res.MONSTERID, res.MONSTERLEVEL, (CharacterKeyType)res.MONSTERGUID, res.AREATYPE, res.DONTDESTROY, res.SUMMONANI, res.AI, res.USESELFSTAT, res.POSX, res.POSZ, res.ANGLE, res.SPAWNID);
                }
                break;

                case (uint)PACKET_S2C.READY:
                {
                    var res = PACKET.RES_READY.GetRootAsRES_READY(new ByteBuffer(packet.BufferData));
                    log("ready. game_ready : "+res.READY);
                    // Ready state and the game-start flag are forwarded with the player's key.
                    SimulationManager.instance.OnReady((PlayerKeyType)res.USERINDEX, res.READY, res.GAMESTART);
                }
                break;

                case (uint)PACKET_S2C.START:
                {
                    // Chapter and quest ids start the game. The nest break callback is registered
                    // here once more.
                    var res = PACKET.RES_START.GetRootAsRES_START(new ByteBuffer(packet.BufferData));
                    log("ready. game_start [" + res.CHAPTERID + "] [" + res.QUESTID + "]");
                    SimulationManager.instance.OnStart(res.CHAPTERID, res.QUESTID);

					client.RegisterHandler(wise.net.Client.HANDLER.NEST_CONNECTION_BREAK, OnNestConnectionBreak);
				}
                break;

				case (uint)PACKET_S2C.SEND:
				{
					// Each message in the packet is dispatched separately. The key argument is the
					// message's index within the packet as text, not a sender's key.
					var res = PACKET.RES_SEND.GetRootAsRES_SEND(new ByteBuffer(packet.BufferData));
					// An exception stops the remaining messages of this packet but not CallUpdate.
					try
					{
						for (var i=0;i<res.MESSAGELength;i++)
						{
							CallChatHandler(PACKET_S2C.SEND, packet.Index, (PlayerKeyType)i.ToString(), res.GetMESSAGE(i));
						}
					}
					catch (Exception e)
					{
						log("exception: "+e);
					}
				}
				break;

				case (uint)PACKET_S2C.GUILD_SEND:
				{
					// Guild chat mirrors SEND, filed under the GUILD_SEND callback key.
					var res = PACKET.RES_SEND.GetRootAsRES_SEND(new ByteBuffer(packet.BufferData));
					try
					{
						for (var i=0;i<res.MESSAGELength;i++)
						{
                            CallChatHandler(PACKET_S2C.GUILD_SEND, packet.Index, (PlayerKeyType)i.ToString(), res.GetMESSAGE(i));
						}
					}
					catch (Exception e)
					{
						log("exception: "+e);
					}
				}
				break;

                case (uint)PACKET_S2C.MOVE:
                {
                    var res = PACKET.RES_MOVE.GetRootAsRES_MOVE(new ByteBuffer(packet.BufferData));
                    // Remote movement: the character key, angle, X/Z position, speed rate and
                    // whether it is a player go to the simulation.
                    SimulationManager.instance.OnMove((CharacterKeyType)res.CHARACTERID, res.ANGLE, res.POSX, res.POSZ, res.MOVESPEEDRATE, res.ISPLAYER);
                }
                break;

                case (uint)PACKET_S2C.ANIM:
                {
                    var res = PACKET.RES_ANIM.GetRootAsRES_ANIM(new ByteBuffer(packet.BufferData));
                    // Same fields as MOVE plus action, frame and the two skill ids for animation
                    // sync.
                    SimulationManager.instance.SetAnimation((CharacterKeyType)res.CHARACTERID, res.ANGLE, res.POSX, res.POSZ, res.MOVESPEEDRATE, res.ACTION, res.FRAME, res.ISPLAYER, res.BASESKILLID, res.ATTRIBUTESKILLID);
                }
                break;

                case (uint)PACKET_S2C.ZONECLEAR:
                {
                    // Parts data is copied into NestSyncTargetPartsData, the same type
                    // SendZoneClear takes, so sender and receiver share one shape.
                    var res = PACKET.RES_ZONECLEAR.GetRootAsRES_ZONECLEAR(new ByteBuffer(packet.BufferData));

                    List<NestSyncTargetPartsData> datas = new List<NestSyncTargetPartsData>();

                    for (int i = 0; i < res.PARTSDATASLength; ++i)
                    {
                        NestSyncTargetPartsData data = new NestSyncTargetPartsData();
                        var partsData = res.GetPARTSDATAS(i);
                        data.id = partsData.ID;
                        data.hp = partsData.HP;
                        data.isBreak = partsData.BREAK;
                        datas.Add(data);
                    }

                    SimulationManager.instance.OnZoneClear(res.HP, res.STUNVALUE, datas);
                }
				break;
                
                case (uint)PACKET_S2C.ZONEMOVE_STARTING :
                {
                }
                break;

                case (uint)PACKET_S2C.ZONEMOVE_TIMECOMPLETE:
                {
                    var res = PACKET.RES_ZONEMOVE_TIMECOMPLETE.GetRootAsRES_ZONEMOVE_TIMECOMPLETE(new ByteBuffer(packet.BufferData));
                    // Tells the simulation that the zone-move timer has completed.
                    SimulationManager.instance.OnZoneMoveTimeComplete();
                }
                break;

                case (uint)PACKET_S2C.ZONEMOVE_FORCE:
                {
                    var res = PACKET.RES_ZONEMOVE_FORCE.GetRootAsRES_ZONEMOVE_FORCE(new ByteBuffer(packet.BufferData));
                    // The zone to move to comes from the packet.
                    SimulationManager.instance.OnZoneMoveForce(res.ZONEID);
                }
                break;

				case (uint)PACKET_S2C.MOVETRIGGER:
				{
					// The break sits inside the braces in this case; the control flow matches the
					// other cases.
					var res = PACKET.RES_MOVETRIGGER.GetRootAsRES_MOVETRIGGER(new ByteBuffer(packet.BufferData));
					SimulationManager.instance.OnMoveTrigger((PlayerKeyType)res.ID);
					break;
				}

				case (uint)PACKET_S2C.CHANGE_TARGET:
				{
					var res = PACKET.RES_CHANGE_TARGET.GetRootAsRES_CHANGE_TARGET(new ByteBuffer(packet.BufferData));
					// Attacker and new target arrive as text keys and are cast to character keys.
					SimulationManager.instance.OnChangeTarget((CharacterKeyType)res.ATTACKERGUID, (CharacterKeyType)res.TARGETGUID);
				}
				break;

                case (uint)PACKET_S2C.ATTACK:
                {
                    var res = PACKET.RES_ATTACK.GetRootAsRES_ATTACK(new ByteBuffer(packet.BufferData));
                    // Fields are forwarded in OnAttack's order, with the sub-position as three
                    // separate floats.
                    SimulationManager.instance.OnAttack((CharacterKeyType)res.ATTACKERGUID, (CharacterKeyType)res.TARGETGUID, res.DAMAGE, res.CRITICAL, res.SPECIESDAMAGE, res.ELEMENTALDAMAGE, res.ELEMENTALTYPE, res.STUNVALUE, res.SUBPOSX, res.SUBPOSY, res.SUBPOSZ, res.HP, res.SP, res.HITACTION, res.HITEFFECT);
                }
                break;

                case (uint)PACKET_S2C.STATUSEFFECT:
                {
                    var res = PACKET.RES_STATUSEFFECT.GetRootAsRES_STATUSEFFECT(new ByteBuffer(packet.BufferData));
                    // ISCREATE tells the simulation whether the named effect is created on the
                    // target.
                    SimulationManager.instance.OnStatusEffect((CharacterKeyType)res.SOURCEGUID, (CharacterKeyType)res.TARGETGUID, res.STATUSEFFECTNAME, res.ISCREATE);
                }
                break;

                case (uint)PACKET_S2C.STATUSEFFECT_REMOVE:
                {
                    var res = PACKET.RES_STATUSEFFECT_REMOVE.GetRootAsRES_STATUSEFFECT_REMOVE(new ByteBuffer(packet.BufferData));
                    // Removes the named effect from the target.
                    SimulationManager.instance.OnStatusEffectRemove((CharacterKeyType)res.TARGETGUID, res.STATUSEFFECTNAME);
                }
                break;

                case (uint)PACKET_S2C.STATUSEFFECT_TOUCH:
                {
                    var res = PACKET.RES_STATUSEFFECT_TOUCH.GetRootAsRES_STATUSEFFECT_TOUCH(new ByteBuffer(packet.BufferData));
                    // Touch update carries the effect's own STATUSHP.
                    SimulationManager.instance.OnStatusEffectTouch((CharacterKeyType)res.TARGETGUID, res.STATUSEFFECTNAME, res.STATUSHP);
                }
                break;

                case (uint)PACKET_S2C.PARTSBREAK:
                {
                    // The three int vectors are copied into lists; a vector the sender left out
                    // reads as length zero and gives an empty list.
                    var res = PACKET.RES_PARTSBREAK.GetRootAsRES_PARTSBREAK(new ByteBuffer(packet.BufferData));
                    List<int> damagelist = new List<int>();
                    for(int i=0; i<res.DAMAGESLength; ++i)
                    {
                        damagelist.Add(res.GetDAMAGES(i));
                    }
                    List<int> damageparts = new List<int>();
                    for (int i = 0; i < res.PARTSLength; ++i)
                    {
                        damageparts.Add(res.GetPARTS(i));
                    }
                    List<int> breakparts = new List<int>();
                    for (int i = 0; i < res.BREAKPARTSLength; ++i)
                    {
                        breakparts.Add(res.GetBREAKPARTS(i));
                    }
                    SimulationManager.instance.OnPartsBreak((CharacterKeyType)res.TARGETGUID, (CharacterKeyType)res.ATTACKER, damagelist, damageparts, breakparts);
                }
                break;

                case (uint)PACKET_S2C.DEAD:
                {
                    var res = PACKET.RES_DEAD.GetRootAsRES_DEAD(new ByteBuffer(packet.BufferData));
                    // Death of a player or monster, with the attacker, the spawned mission id and
                    // the clear-mission flag.
                    SimulationManager.instance.OnDead(res.ISPLAYER, (CharacterKeyType)res.TARGETGUID, (CharacterKeyType)res.ATTACKER, res.SPAWNEDID, res.CLEARMISSION);
                }
                break;

                case (uint)PACKET_S2C.REVIVE:
                {
                    var res = PACKET.RES_REVIVE.GetRootAsRES_REVIVE(new ByteBuffer(packet.BufferData));
                    // Revive of one character by key.
                    SimulationManager.instance.OnRevive((CharacterKeyType)res.CHARACTERID);
                }
                break;

                case (uint)PACKET_S2C.NEST_PUSHDIALOG:
                {
                    var res = PACKET.RES_NEST_PUSHDIALOG.GetRootAsRES_NEST_PUSHDIALOG(new ByteBuffer(packet.BufferData));
                    // Dialog id and delay are passed on unchanged.
                    SimulationManager.instance.OnPushDialog(res.DIALOGID, res.DELAY);
                }
                break;

                case (uint)PACKET_S2C.NEST_PLAYCUTSCENE:
                {
                    var res = PACKET.RES_NEST_PLAYCUTSCENE.GetRootAsRES_NEST_PLAYCUTSCENE(new ByteBuffer(packet.BufferData));
                    // The cutscene is named by string.
                    SimulationManager.instance.OnPlayCutScene(res.NAME);
                }
                break;

                case (uint)PACKET_S2C.NEST_CHANGECAMERA:
                {
                    var res = PACKET.RES_NEST_CHANGECAMERA.GetRootAsRES_NEST_CHANGECAMERA(new ByteBuffer(packet.BufferData));
                    // Camera type and X angle are passed on unchanged.
                    SimulationManager.instance.OnChangeCamera(res.TYPE, res.ANGLEX);
                }
                break;

				case (uint)PACKET_S2C.NEST_REWARD:
                {
					var res = PACKET.RES_REWARD.GetRootAsRES_REWARD(new ByteBuffer(packet.BufferData));

                    // Now/previous pairs, boost flags and the four reward JSON strings are
                    // forwarded in OnRewardInfo's order: etc, etc boost, equip, equip boost.
                    SimulationManager.instance.OnRewardInfo((PlayerKeyType)res.USERID, res.GOLDNOW, res.GOLDPRE, res.CASHNOW, res.CASHPRE, res.ACCOUNTEXPNOW, res.ACCOUNTEXPPRE, res.CHARACTERLEVELNOW, res.CHARACTERLEVELPRE, res.CHARACTEREXPNOW, res.CHARACTEREXPPRE, res.BOOSTEXP, res.BOOSTGOLD, res.REWARDETC, res.REWARDETCBOOST, res.REWARDEQUIP, res.REWARDEQUIPBOOST);

				}
				break;

                case (uint)PACKET_S2C.NEST_CHAT:
                {
                    var res = PACKET.RES_NESTCHAT.GetRootAsRES_NESTCHAT(new ByteBuffer(packet.BufferData));
                }
                break;

                case (uint)PACKET_S2C.NEST_SP:
                {
                    var res = PACKET.RES_NEST_SP.GetRootAsRES_NEST_SP(new ByteBuffer(packet.BufferData));
                    // Skill-point value for one character.
                    SimulationManager.instance.OnAddSP((CharacterKeyType)res.CHARACTERGUID, res.SP);
                }
                break;

                case (uint)PACKET_S2C.NEST_DISPLAY_MESSAGE:
                {
                    var res = PACKET.RES_NEST_DISPLAY_MESSAGE.GetRootAsRES_NEST_DISPLAY_MESSAGE(new ByteBuffer(packet.BufferData));
                    // Text key, display time and the character it applies to.
                    SimulationManager.instance.OnDisplayMessage(res.STRINGKEY, res.TIME, (CharacterKeyType)res.GUID);
                }
                break;

                case (uint)PACKET_S2C.NEST_INTERACTION_EVENT:
                {
                    // Each key/value pair becomes an InteractionData. TYPE is cast to the
                    // simulation's enum, so its numbering must match the int that
                    // SendInteractionEvent sends.
                    var res = PACKET.RES_NEST_INTERACTION_EVENT.GetRootAsRES_NEST_INTERACTION_EVENT(new ByteBuffer(packet.BufferData));
                    List<SimulationManager.InteractionData> datas = new List<SimulationManager.InteractionData>();

                    for (int i=0; i<res.DATASLength; ++i)
                    {
                        SimulationManager.InteractionData data = new SimulationManager.InteractionData();
                        data.key = res.GetDATAS(i).KEY;
                        data.value = res.GetDATAS(i).VALUE;
                        datas.Add(data);
                    }

                    SimulationManager.instance.OnInteractionEvent((CharacterKeyType)res.GUID, (SimulationManager.NEST_INTERACTION_EVENT)res.TYPE, res.ACTIVE, datas);
                }
                break;

                case (uint)PACKET_S2C.NEST_APPLICATION_PAUSE:
                {
                    var res = PACKET.RES_APPLICATION_PAUSE.GetRootAsRES_APPLICATION_PAUSE(new ByteBuffer(packet.BufferData));
                    // Pause flag of another player's application.
                    SimulationManager.instance.OnNestApplicationPause(res.PAUSE);
                }
                break;

                case (uint)PACKET_S2C.NEST_AI_SHAREDATA:
                {
                    var res = PACKET.RES_AI_SHAREDATA.GetRootAsRES_AI_SHAREDATA(new ByteBuffer(packet.BufferData));
                    // AI share data passes through field for field, with the sender GUID kept as a
                    // string.
                    SimulationManager.instance.OnAiShareData(res.GUID, res.TYPE, res.KEY, res.VALUE, res.ISADD);
                }
                break;

                case (uint)PACKET_S2C.SHOW_BOSSHPBAR:
                {
                    var res = PACKET.RES_SHOW_BOSSHPBAR.GetRootAsRES_SHOW_BOSSHPBAR(new ByteBuffer(packet.BufferData));
                    // Shows or hides the boss HP bar.
                    SimulationManager.instance.OnShowBossHPBar(res.SHOW);
                }
                break;

                case (uint)PACKET_S2C.NEST_CALL:
                {
                    var res = PACKET.RES_NEST_CALL.GetRootAsRES_NEST_CALL(new ByteBuffer(packet.BufferData));
                    // Only logged; the call's server and channel are not acted on here.
                    log( "server : " + res.SERVERADDRESS + " channel : " + res.CHANNEL );
                }
                break;

                case (uint)PACKET_S2C.NEST_CALL_ANSWER:
                {
                    var res = PACKET.RES_NEST_CALL_ANSWER.GetRootAsRES_NEST_CALL_ANSWER(new ByteBuffer(packet.BufferData));
                    // Only logged.
                    log("answer : " + res.ANSWER);
                }
                break;

                /////////////////////////////////
                //                             //
                //    RESIDENT DATA SYNC       //
                //                             //
                /////////////////////////////////
                case (uint)PACKET_S2C.CHANNEL_LIST:
                {
                    // Builds a list of channel and user-count pairs and hands it over as JSON; the
                    // key argument carries the number of channels as text rather than a player
                    // key.
                    try
                    {
                        var res = PACKET.RES_CHANNEL_LIST.GetRootAsRES_CHANNEL_LIST(new ByteBuffer(packet.BufferData));
                        List<channel_data> channel_datas = new List<channel_data>();
                        for (int i = 0; i < res.CHANNELDATASLength; ++i)
                        {
                            var packet_channel = res.GetCHANNELDATAS(i);
                            channel_data data = new channel_data();
                            data.channel = packet_channel.Channel;
                            data.user_count = packet_channel.Usercount;
                            channel_datas.Add(data);

                            log("data : "+ data.channel + " count : "+ data.user_count);
                        }

                        var json_data = JsonConvert.SerializeObject(channel_datas);

                        CallChatHandler(PACKET_S2C.CHANNEL_LIST, packet.Index, (PlayerKeyType)res.CHANNELDATASLength.ToString(), json_data);

                    }
                    catch (Exception e)
                    {
                        log("exception: "+e);
                    }
                }
                break;
                case (uint)PACKET_S2C.FRIEND_STATUS:
                {
                    try
                    {
                        // A new friend is stored whole. For a known one only status is compared
                        // and overwritten, so the callback fires on first sight or on a change.
                        // Example: with status 1 stored, a packet with 1 sends nothing, and a
                        // packet with 2 updates the entry and sends the new record as JSON.
                        var res = PACKET.RES_FRIEND_STATUS.GetRootAsRES_FRIEND_STATUS(new ByteBuffer(packet.BufferData));

                        var fs = new friend_status();
                        fs.friend_guid = res.ID;
                        fs.flag = res.FLAG;
                        fs.status = res.STATUS;

                        bool bUpdateStatus = false;

                        if(true == friend_status_dict.ContainsKey((PlayerKeyType)fs.friend_guid))
                        {
                            // The stored entry is changed in place through the indexer, which
                            // works because friend_status is a reference type. Its flag keeps the
                            // first value received, while the JSON sent carries the new packet's
                            // flag.
                            bUpdateStatus = !(friend_status_dict[(PlayerKeyType)fs.friend_guid].status == fs.status);
                            friend_status_dict[(PlayerKeyType)fs.friend_guid].status = fs.status;
                        }
                        else
                        {
                            bUpdateStatus = true;
                            friend_status_dict.Add((PlayerKeyType)fs.friend_guid, fs);
                        }

                        if (true == bUpdateStatus)
                        {
                            string json = JsonConvert.SerializeObject(fs);
                            CallChatHandler(PACKET_S2C.FRIEND_STATUS, packet.Index, PlayerKeyType.DefaultValue, json);
                        }
                    }
                    catch (Exception e)
                    {
                        log("exception: " + e);
                    }
                }
                break;

                case (uint)PACKET_S2C.FRIEND_ADD:
                {
                    try
                    {
                        var res = PACKET.RES_FRIEND_ADD.GetRootAsRES_FRIEND_ADD(new ByteBuffer(packet.BufferData));
                        GLog.Debug.Log("[FRIEND_ADD] friend id :" + res.FRIENDID.ToString());

                        // The new friend's status is fetched through MetaNetworkManager, and
                        // FriendManager's callback receives the result.
                        MetaNetworkManager.LoadFriendStatusOne(FriendManager.instance.OnFriendStatusOne, res.FRIENDID);
                    }
                    catch (Exception e)
                    {
                        log("exception: " + e);
                    }

                }
                break;

                case (uint)PACKET_S2C.FRIEND_REMOVE:
                {
                    try
                    {
                        var res = PACKET.RES_FRIEND_REMOVE.GetRootAsRES_FRIEND_REMOVE(new ByteBuffer(packet.BufferData));
                        GLog.Debug.Log("[FRIEND_REMOVE] friend id :" + res.FRIENDID.ToString());

                        // FriendManager drops the removed friend's status by id.
                        FriendManager.instance.RemoveFriendStatusOne(res.FRIENDID);
                    }
                    catch (Exception e)
                    {
                        log("exception: " + e);
                    }

                }
                break;

                case (uint)PACKET_S2C.NEST_INVITE_FRIEND:
                {
                    try
                    {
                        var res = PACKET.RES_NEST_INVITE_FRIEND.GetRootAsRES_NEST_INVITE_FRIEND(new ByteBuffer(packet.BufferData));

                        // The server address and channel of the caller's nest, both keys and the
                        // quest id go to the simulation together.
                        SimulationManager.instance.OnNestInviteFriend(res.SERVERIP, res.CHANNEL, (PlayerKeyType)res.CALLERGUID, (PlayerKeyType)res.CALLEEGUID, res.QUESTID);

                    }
                    catch (Exception e)
                    {
                        log("exception: " + e);
                    }
                }
                break;

                case (uint)PACKET_S2C.NEST_INVITE_FRIEND_ANSWER:
                {
                    try
                    {
                        var res = PACKET.RES_NEST_INVITE_FRIEND_ANSWER.GetRootAsRES_NEST_INVITE_FRIEND_ANSWER(new ByteBuffer(packet.BufferData));

                        // The callee's answer is passed on with both keys.
                        SimulationManager.instance.OnNestInviteFriendAnswer((PlayerKeyType)res.CALLERGUID, (PlayerKeyType)res.CALLEEGUID, res.ANSWER);
                    }
                    catch (Exception e)
                    {
                        log("exception: " + e);
                    }
                }
                break;

                case (uint)PACKET_S2C.NEST_ROOM_LIST:
                {
                    try
                    {
                        // Each room entry is copied, its member keys included, and the whole list
                        // goes to RelayNetworkManager with the packet's nest type. The JSON text
                        // is built only for the log.
                        var res = PACKET.RES_NEST_ROOM_LIST.GetRootAsRES_NEST_ROOM_LIST(new ByteBuffer(packet.BufferData));
                        List<room_data> room_datas = new List<room_data>();
                        for (int i = 0; i < res.ROOMDATASLength; ++i)
                        {
                            var packet_channel = res.GetROOMDATAS(i);
                            var data = new room_data();
                            data.channel = packet_channel.CHANNEL;
                            data.owner_name = packet_channel.OWNERNAME;
                            data.quest_id = packet_channel.QUESTID;
                            data.is_private = packet_channel.PRIVATE;
                            data.nesttype = packet_channel.NESTTYPE;
                            data.started = packet_channel.STARTED;
                            for(var j=0;j<packet_channel.MEMBERLISTLength;j++)
                            {
                                data.memberlist.Add((PlayerKeyType)packet_channel.GetMEMBERLIST(j));
                            }
                            room_datas.Add(data);
                            log("data : " + data.channel + " owner : " + data.owner_name);
                        }

                        var json_data = JsonConvert.SerializeObject(room_datas);
                        log(json_data);

                        RelayNetworkManager.RecvNestRoomList(room_datas, (NEST_TYPE)res.NESTTYPE);
                    }
                    catch (Exception e)
                    {
                        log("exception: " + e);
                    }

                    // Placed outside the try, so the list indicator stops even when parsing
                    // throws.
                    Overlay.instance.ActivateLoadingIndicator(false, "SendMergedNestRoomList");
                }
                break;

                case (uint)PACKET_S2C.NEST_ROOM_RESET:
                {
                    try
                    {
                        // Only is_private reaches RelayNetworkManager; the other copied fields
                        // feed the log lines.
                        var res = PACKET.RES_NEST_ROOM_RESET.GetRootAsRES_NEST_ROOM_RESET(new ByteBuffer(packet.BufferData));
                        var room_data = new room_data();
                        room_data.channel = res.ROOMDATA.CHANNEL;
                        room_data.owner_name = res.ROOMDATA.OWNERNAME;
                        room_data.quest_id = res.ROOMDATA.QUESTID;
                        room_data.is_private = res.ROOMDATA.PRIVATE;
                        room_data.nesttype = res.ROOMDATA.NESTTYPE;
                        log("data : " + room_data.channel + " owner : " + room_data.owner_name);

                        var json_data = JsonConvert.SerializeObject(room_data);
                        log(json_data);

                        RelayNetworkManager.RecvNestRoomReset(room_data.is_private);
                    }
                    catch (Exception e)
                    {
                        log("exception: " + e);
                    }
                }
                break;
                case (uint)PACKET_S2C.NEST_ROOMINFO:
                {
                    try
                    {
                        // Like NEST_ROOM_RESET but with ERRORCODE added, and the whole room_data
                        // is forwarded.
                        var res = PACKET.RES_NEST_ROOMINFO.GetRootAsRES_NEST_ROOMINFO(new ByteBuffer(packet.BufferData));
                        var room_data = new room_data();
                        room_data.channel = res.ROOMDATA.CHANNEL;
                        room_data.owner_name = res.ROOMDATA.OWNERNAME;
                        room_data.quest_id = res.ROOMDATA.QUESTID;
                        room_data.is_private = res.ROOMDATA.PRIVATE;
                        room_data.nesttype = res.ROOMDATA.NESTTYPE;
                        room_data.errorCode = (ERROR_CODE)res.ROOMDATA.ERRORCODE;
                        log("data : " + room_data.channel + " owner : " + room_data.owner_name);

                        var json_data = JsonConvert.SerializeObject(room_data);
                        log(json_data);
  
                        RelayNetworkManager.RecvNestRoomInfo(room_data);
                    }
                    catch (Exception e)
                    {
                        log("exception: " + e);
                    }
                }
                break;

                case (uint)PACKET_S2C.DISCONNECT:
                {
                    // Server-side disconnect: only the joined-channel strings are cleared.
                    on_disconnect();
                }
                break;

                // Keep-alive; nothing to do, but having a case keeps it out of the error log
                // below.
                case (uint)PACKET_S2C.PING:
                break;

                default:
                    // Any id without a case is logged as an error and skipped, and the loop
                    // continues with the next packet.
                    GLog.Debug.LogError("Invalid Packet ID : " + packet.PacketID );
                    break;
            }
        }
    }

    void send_position()
    {
        relay_message msg = new relay_message();
        msg.position = new POSITION();
        msg.user_index = user_guid;
        
        string json = JsonConvert.SerializeObject(msg);
        if (0 < json.Length)
        {
            SendData(PlayerKeyType.DefaultValue, json);
        }
    }

    //! data를 현재 접속된 channel에 전송합니다.
    public void SendData(PlayerKeyType user_guid, string json, bool is_guild = false )
    {
        // Sends one chat message as SEND or GUILD_SEND, routed to the parsed joined channel. The
        // user_guid parameter hides the field of the same name, so the key written into REQ_SEND
        // is the caller's argument.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        // joindChannel must be set even for guild sends, because this check comes before the
        // guild/user choice below; a guild send also needs joindGuildChannel.
        if( ( true == string.IsNullOrEmpty( joindChannel ) ) ||
            ( ( true == is_guild ) && ( true == string.IsNullOrEmpty( joindGuildChannel ) ) ) )
        {
            // Nothing is queued for later; the message is dropped after this log line.
            log("can't send. not joined channel.");
            return;
        }

		// FlatBuffers builds back to front: strings must exist before the table that points at
		// them, and Finish must run before SizedByteArray reads the bytes. The initial size of 1
		// just lets the builder grow as needed.
		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		var offset = PACKET.REQ_SEND.CreateREQ_SEND(builder, builder.CreateString((string)user_guid), builder.CreateString(json));
		builder.Finish(offset.Value);


        // A false return from Send is only logged; the message is not retried.
        if (false == client.Send(!is_guild ? (uint)PACKET_C2S.SEND : (uint)PACKET_C2S.GUILD_SEND, builder.SizedByteArray(), !is_guild ? uint.Parse(joindChannel) : uint.Parse(joindGuildChannel)))
        {
            log("can't send. disconnected server.");
        }
    }

	public void SendGuildRoomJoin()
	{
        // Asks to enter the guild room named by guild_uuid, routed to the guild channel; the
        // GUILD_ROOM_JOIN reply switches the game mode.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if( true == string.IsNullOrEmpty( joindGuildChannel ) )
        {
            log("can't send. not joined channel.");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		// The room is identified only by guild_uuid.
		var offset = PACKET.REQ_GUILD_ROOM_JOIN.CreateREQ_GUILD_ROOM_JOIN(builder, builder.CreateString(guild_uuid) );
		builder.Finish(offset.Value);


        if( false == client.Send( (uint)PACKET_C2S.GUILD_ROOM_JOIN, builder.SizedByteArray(), uint.Parse(joindGuildChannel)))
        {
            log("can't send. disconnected server.");
        }
	}

	public void SendGuildRoomLeave(PlayerKeyType guid)
	{
        // Mirror of SendGuildRoomJoin with the GUILD_ROOM_LEAVE id and the same guild_uuid
        // payload.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if( true == string.IsNullOrEmpty( joindGuildChannel ) )
        {
            log("can't send. not joined channel.");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		var offset = PACKET.REQ_GUILD_ROOM_LEAVE.CreateREQ_GUILD_ROOM_LEAVE(builder, builder.CreateString(guild_uuid) );
		builder.Finish(offset.Value);


        if( false == client.Send( (uint)PACKET_C2S.GUILD_ROOM_LEAVE, builder.SizedByteArray(), uint.Parse(joindGuildChannel)))
        {
            log("can't send. disconnected server.");
        }
	}

    public void SendLeaveNest(PlayerKeyType guid, uint channel)
    {
		// Built with the RES_LEAVE_NEST table and routed to the channel argument rather than
		// SimulationManager's. client.Send is called without any check, so a client must already
		// exist.
		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		var offset = PACKET.RES_LEAVE_NEST.CreateRES_LEAVE_NEST(builder, builder.CreateString((string)guid), (int)channel);
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.NEST_PARTY_LEAVE, builder.SizedByteArray(), channel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendSlotOpen(int slot, bool open)
    {
		// Sends one slot's open state to the current nest channel; like the other waiting-room
		// senders that follow, it needs an existing nest connection.
		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		var offset = PACKET.RES_SLOT_OPEN.CreateRES_SLOT_OPEN(builder, slot, open);
		builder.Finish(offset.Value);

        log("[" + slot + "] : " + open);

        if (false == client.Send((uint)PACKET_C2S.NEST_SLOT_OPEN, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendBanUser(PlayerKeyType guid, int slot)
    {
		// Asks the server to ban the player in the given slot; the NEST_BAN_USER case applies the
		// result.
		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_BAN.CreateRES_BAN(builder, builder.CreateString((string)guid), slot);
		builder.Finish(offset.Value);

        log("[" + (string)guid + "] : " + slot);

        if (false == client.Send((uint)PACKET_C2S.NEST_BAN_USER, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }


    public void SendChangeCharacter(PlayerKeyType guid, CharacterKeyType character_guid, bool host, int slotnum, string equip_json)
    {
		// Rebuilds this player's full nest profile for character_guid, with the host flag and slot
		// number given, and sends it as CHANGE_CHARCTER to the nest channel. The layout matches
		// ConnectCreateNest and ConnectNestMatching, except that equipment stops at slot 9 and
		// show flags come from the character rather than from playerData.
		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		
        // Nothing below checks charData for null, so character_guid must resolve to character
        // data.
        CharacterData charData = GameManager.instance.playerData.GetCharacterData(character_guid);

        // 장비
        int equipCount = 10;
        // Two passes over equipment slots 1 to 9: the first only counts filled slots, because the
        // offset array must be sized before it is filled, and the second builds each entry.
        // Example: with slots 2 and 5 filled the array has 2 entries, written at positions 0 and
        // 1.
        int countValidEquip = 0;
        for (int i = 1; i < equipCount; ++i)
        {
            CharacterEquipParts index = (CharacterEquipParts)i;

            EquipData equipdata = charData.GetEquipItemData(index);

            if (null == equipdata)
            {
                continue;
            }
            ++countValidEquip;
        }
        Offset<EQUIP_NEST>[] equipsNestDatas = new Offset<EQUIP_NEST>[countValidEquip];
        countValidEquip = 0;
		for (int i = 1; i < equipCount; ++i)
        {
            CharacterEquipParts index = (CharacterEquipParts)i;

            EquipData equipdata = charData.GetEquipItemData(index);

            if (null == equipdata)
            {
                continue;
            }

            // Default VectorOffsets leave the options and gems fields absent when a list is empty,
            // instead of writing zero-length vectors.
            VectorOffset optionOffset = new VectorOffset();
            VectorOffset gemOffset = new VectorOffset();

            Offset<EQUIP_OPION>[] options = new Offset<EQUIP_OPION>[equipdata._equipOptions.Count];
            Offset<EQUIP_OPION>[] gems = new Offset<EQUIP_OPION>[equipdata._gemOptions.Count];
            Offset<EQUIP_OPION>[] legendary = new Offset<EQUIP_OPION>[1];

            for (int optionIndex = 0; optionIndex < equipdata._equipOptions.Count; ++optionIndex)
            {
                // Equipment option values go out with BurningValue already added (OptionValue 40
                // and BurningValue 10 go out as 50); gem and avatar options are sent as stored.
                options[optionIndex] = EQUIP_OPION.CreateEQUIP_OPION(builder, equipdata._equipOptions[optionIndex].OptionId, equipdata._equipOptions[optionIndex].OptionValue + equipdata._equipOptions[optionIndex].BurningValue);
            }
            if( 0 < equipdata._equipOptions.Count )
            {
                optionOffset = EQUIP_NEST.CreateOPTIONSVector(builder, options);
            }

            for (int gemdataIndex = 0; gemdataIndex < equipdata._gemOptions.Count; ++gemdataIndex)
            {
                gems[gemdataIndex] = EQUIP_OPION.CreateEQUIP_OPION(builder, equipdata._gemOptions[gemdataIndex].OptionId, equipdata._gemOptions[gemdataIndex].OptionValue);
            }
            if( 0 < equipdata._gemOptions.Count )
            {
                gemOffset = EQUIP_NEST.CreateOPTIONSVector(builder, gems);
            }

            // The legendary option is always written as a one-element vector, whatever its values
            // are.
            legendary[0] = EQUIP_OPION.CreateEQUIP_OPION(builder, equipdata._legendaryOption.OptionId, equipdata._legendaryOption.OptionValue);
            var legendaryOffset = EQUIP_NEST.CreateOPTIONSVector(builder, legendary);

            // The slot index is sent 0-based (i - 1), and that slot's show flag is true when its
            // flagList entry is above zero.
            equipsNestDatas[countValidEquip] = EQUIP_NEST.CreateEQUIP_NEST(builder, equipdata.equipmentId, i - 1, equipdata.rarity, equipdata.level, equipdata.rarity, equipdata.grade, optionOffset, gemOffset, legendaryOffset, ((charData.GetSelectEquipShowFlagSet().flagList[i-1] <= 0) ? 0 : 1) != 0);
            ++countValidEquip;
        }
        // The vector is created only after every entry table exists, since FlatBuffers needs
        // children finished before a vector lists them.
        var equipvectoroffset = PLAYER_DATA_NEST.CreateEQUIPSVector(builder, equipsNestDatas);

        // 치장
        int avatarCount = 5;
        // Avatar parts 1 to 5 follow the same count-then-build pattern, but the 0-based position i
        // is sent and indexes the show flags directly.
        int countValidAvatar =0;
        for (int i=0; i<avatarCount; ++i)
        {
            CharacterAvatarParts index = (CharacterAvatarParts)(i+1);

            AvatarData avatardata = charData.GetAvatarItemData(index);

            if (null == avatardata)
            {
                continue;
            }
            ++countValidAvatar;
        }
        Offset<AVATAR_NEST>[] avatarNestDatas = new Offset<AVATAR_NEST>[countValidAvatar];
        countValidAvatar =0;
		for (int i=0; i<avatarCount; ++i)
        {
            CharacterAvatarParts index = (CharacterAvatarParts)(i+1);

            AvatarData avatardata = charData.GetAvatarItemData(index);

            if (null == avatardata)
            {
                continue;
            }
            VectorOffset optionOffset = new VectorOffset();
            Offset<EQUIP_OPION>[] options = new Offset<EQUIP_OPION>[avatardata._equipOptions.Count];
            for (int optionIndex = 0; optionIndex < avatardata._equipOptions.Count; ++optionIndex)
            {
                options[optionIndex] = EQUIP_OPION.CreateEQUIP_OPION(builder, avatardata._equipOptions[optionIndex].OptionId, avatardata._equipOptions[optionIndex].OptionValue);
            }
            if( 0 < avatardata._equipOptions.Count)
            {
                optionOffset = AVATAR_NEST.CreateOPTIONSVector(builder, options);
            }

            // Show flag for avatar position i: true when its flagList entry is above zero.
            avatarNestDatas[countValidAvatar] = AVATAR_NEST.CreateAVATAR_NEST(builder, avatardata.avatartId, i, ((charData.GetSelectAvatarShowFlagSet().flagList[i] <= 0) ? 0 : 1) != 0, optionOffset);
            ++countValidAvatar;
        }
        var avatarvectoroffset = PLAYER_DATA_NEST.CreateAVATARSVector(builder, avatarNestDatas);

        // 악세서리 스탯
        int countValidStat = 0;
        // Only stat slots whose value is above zero are sent, keyed by their index in the cached
        // array. Example: an _intStatType of [0, 5, 0, 3] yields the pairs (1, 5) and (3, 3); zero
        // and negative entries are dropped.
        Dictionary<int, int> validAccStatInt = new Dictionary<int, int>();
        for (int i=0; i< GameManager.instance.playerData.accountCachedStat._intStatType.Length ;++i)
        {
            if (0 < GameManager.instance.playerData.accountCachedStat._intStatType[i])
            {
                validAccStatInt.Add(i, GameManager.instance.playerData.accountCachedStat._intStatType[i]);
            }
        }
        VectorOffset validaccstatintoffset = new VectorOffset();
        Offset<ACC_INT_STAT>[] accstatintDatas = new Offset<ACC_INT_STAT>[validAccStatInt.Count];
        foreach ( var data in validAccStatInt )
        {
            accstatintDatas[countValidStat] = ACC_INT_STAT.CreateACC_INT_STAT(builder, data.Key, data.Value);
            ++countValidStat;
        }
        // With no positive stats, the vector stays a default offset and the field is left out.
        if(0 < countValidStat)
        {
            validaccstatintoffset = REQ_CREATE_NEST.CreateACCSTATSINTVector(builder, accstatintDatas);
        }

        // 악세서리 스탯
        countValidStat = 0;
        // Same filter for the float stats, with values kept as floats.
        Dictionary<int, float> validAccStatFloat = new Dictionary<int, float>();
        for (int i = 0; i < GameManager.instance.playerData.accountCachedStat._floatStatType.Length; ++i)
        {
            if (0 < GameManager.instance.playerData.accountCachedStat._floatStatType[i])
            {
                validAccStatFloat.Add(i, GameManager.instance.playerData.accountCachedStat._floatStatType[i]);
            }
        }
        VectorOffset validaccstatfloatoffset = new VectorOffset();
        Offset<ACC_FLOAT_STAT>[] accstatfloatDatas = new Offset<ACC_FLOAT_STAT>[validAccStatFloat.Count];
        foreach (var data in validAccStatFloat)
        {
            accstatfloatDatas[countValidStat] = ACC_FLOAT_STAT.CreateACC_FLOAT_STAT(builder, data.Key, data.Value);
            ++countValidStat;
        }
        if (0 < countValidStat)
        {
            validaccstatfloatoffset = REQ_CREATE_NEST.CreateACCSTATSFLOATVector(builder, accstatfloatDatas);
        }

        // Hair colours go out as '#' plus ColorUtility's RGBA hex; the eye colour is the same hex
        // without the '#'. The first flag after promotion level is false here (ConnectCreateNest
        // puts bPrivate there), followed by host and slotnum from the caller.
        var playerdataoffset = PACKET.PLAYER_DATA_NEST.CreatePLAYER_DATA_NEST(builder, builder.CreateString((string)guid), builder.CreateString((string)charData.guid), builder.CreateString(GameManager.instance.playerData.userId), builder.CreateString(GameManager.instance.playerData.accountName), (int)charData.classType, charData.level, charData.promotionLevel, false, host, slotnum, builder.CreateString(charData.hairPrefab), builder.CreateString(string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(charData.hairColor1))), builder.CreateString(string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(charData.hairColor2))), builder.CreateString(string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(charData.hairColor3))), charData.hairShininess, charData.hairIntensity, builder.CreateString(ColorUtility.ToHtmlStringRGBA(charData.eyeColor)), builder.CreateString(charData.eyesFormPath), builder.CreateString(charData.makeupPath), equipvectoroffset, avatarvectoroffset, validaccstatintoffset, validaccstatfloatoffset);
        // The profile is wrapped in the same RES_CHANGE_CHARACTER table that the CHANGE_CHARCTER
        // case reads back.
        var nestcharacterinfo = PACKET.RES_CHANGE_CHARACTER.CreateRES_CHANGE_CHARACTER(builder, playerdataoffset);
        builder.Finish(nestcharacterinfo.Value);

        if (false == client.Send((uint)PACKET_C2S.CHANGE_CHARCTER, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendReady(PlayerKeyType guid, bool ready)
    {
		// Sends this player's ready state; the READY case receives the result along with a
		// game-start flag.
		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		var offset = PACKET.REQ_READY.CreateREQ_READY(builder, builder.CreateString((string)guid), ready);
		builder.Finish(offset.Value);

        log("[" + (string)guid + "] : " + ready);

        if (false == client.Send((uint)PACKET_C2S.READY, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendStart(int inChapterID, int inQuestID)
	{
		// Sends chapter and quest ids, which the START case reads back.
		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		var offset = PACKET.REQ_START.CreateREQ_START(builder, inChapterID, inQuestID);
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.START, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendLoadComplete(PlayerKeyType guid)
    {
		// Reports this player's load as finished; the LOADCOMPLETE case marks that slot on the
		// loading screen.
		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_LOADCOMPLETE.CreateRES_LOADCOMPLETE(builder, builder.CreateString((string)guid));
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.LOADCOMPLETE, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendMissionTypeMessage(string key, int wave, int wavemax)
    {
		// Sends a mission text key with the current and maximum wave; MISSIONMSG carries them
		// back.
		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		var offset = PACKET.RES_MISSIONMSG.CreateRES_MISSIONMSG(builder, builder.CreateString(key), wave, wavemax);
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.MISSIONMSG, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

	public void SendMonsterSpawn( int inTeam, string inID, int inLevel,  CharacterKeyType inRelayGUID, int inTriggerIdx, bool inbEffect, string inAI, string inAnimation, int spawnID)
	{
        // The in-nest senders from here on share this guard: with no client, or with a
        // SimulationManager channel of 0, nothing is sent and a line is logged.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		// The GUID goes out as a string and returns as a character key in the SPAWN case.
		var offset = PACKET.REQ_SPAWN.CreateREQ_SPAWN(builder, inTeam, builder.CreateString(inID), inLevel, builder.CreateString((string)inRelayGUID), inTriggerIdx, inbEffect, builder.CreateString(inAI), builder.CreateString(inAnimation), spawnID);
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.SPAWN, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
	}

	public void SendActorSpawn(int team, string inOwnerID, string inID, int inLevel, CharacterKeyType inRelayGUID, int inAreaType, int dontDestroy, int summonAni, string inAI, int useSelfStat, float posX, float posZ, float angle, int spawnID)
	{
        // Written with the RES_SUMMON table that the SUMMON case parses. The builder takes the AI
        // string before dontDestroy and summonAni, a different order from this method's
        // parameters.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		var offset = PACKET.RES_SUMMON.CreateRES_SUMMON(builder, team, builder.CreateString(inOwnerID), builder.CreateString(inID), inLevel, builder.CreateString((string)inRelayGUID), inAreaType, builder.CreateString(inAI), dontDestroy, summonAni, useSelfStat, posX, posZ, angle, spawnID);
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.SUMMON, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
	}

    public void SendMoveData(CharacterKeyType inGUID, float inYAngle, float inPosX, float inPosZ, float speedrate, bool bPlayer)
    {
        // The builder takes the position before the angle, the reverse of this method's parameter
        // order.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }
        FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_MOVE.CreateRES_MOVE(builder, builder.CreateString((string)inGUID), inPosX, inPosZ, inYAngle, speedrate, bPlayer);
        builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.MOVE, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendAnimationData( CharacterKeyType inGUID, float inYAngle, float inPosX, float inPosZ, float speedrate, int inAniKind, int inFrame, bool bPlayer, int baseSkillId, int attributeSkillId )
    {
        // Movement fields plus animation kind, frame and skill ids, read back by the ANIM case.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_ANIM.CreateRES_ANIM(builder, builder.CreateString((string)inGUID), inPosX, inPosZ, inYAngle, speedrate, bPlayer, inAniKind, inFrame, baseSkillId, attributeSkillId);
        builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.ANIM, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendZoneClear(PlayerKeyType guid, int hp, float stunvalue, List<NestSyncTargetPartsData> datas)
    {
        // The parts vector is always written, empty when datas has no entries; datas itself is
        // read without a null test.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

        FlatBufferBuilder builder = new FlatBufferBuilder(1);

        Offset<PARTSDATA>[] partsDatas = new Offset<PARTSDATA>[datas.Count];
        for (int i=0; i<datas.Count; ++i)
        {
            partsDatas[i] = PARTSDATA.CreatePARTSDATA(builder, datas[i].id, datas[i].hp, datas[i].isBreak);
        }

        var partsDataVectorOffset = RES_ZONECLEAR.CreatePARTSDATASVector(builder, partsDatas);

        var offset = PACKET.RES_ZONECLEAR.CreateRES_ZONECLEAR(builder, builder.CreateString((string)guid), hp, stunvalue, partsDataVectorOffset);
        builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.ZONECLEAR, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendZoneMove(PlayerKeyType guid)
    {
        // Asks the server to move the zone on behalf of guid.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		var offset = PACKET.REQ_ZONEMOVE.CreateREQ_ZONEMOVE(builder, builder.CreateString((string)guid));
		builder.Finish(offset.Value);


        if (false == client.Send((uint)PACKET_C2S.ZONEMOVE, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendZoneMoveTimeComplete(PlayerKeyType guid)
    {
        // Reports that the zone-move timer finished; ZONEMOVE_TIMECOMPLETE brings it back.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

        FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_ZONEMOVE_TIMECOMPLETE.CreateRES_ZONEMOVE_TIMECOMPLETE(builder, builder.CreateString((string)guid));
        builder.Finish(offset.Value);


        if (false == client.Send((uint)PACKET_C2S.ZONEMOVE_TIMECOMPLETE, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendZoneMoveForce(int zoneID)
    {
        // Forces a move to zoneID; the ZONEMOVE_FORCE case passes the id on.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

        FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_ZONEMOVE_FORCE.CreateRES_ZONEMOVE_FORCE(builder, zoneID);
        builder.Finish(offset.Value);


        if (false == client.Send((uint)PACKET_C2S.ZONEMOVE_FORCE, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

	public void SendMoveTrigger(PlayerKeyType guid)
	{
		// Sends a move trigger for guid; MOVETRIGGER carries it back as a player key.
		if( null == client )
		{
			log("not connected server. cannot broadcast");
			return;
		}

		if (SimulationManager.instance.joinedChannel == 0)
		{
			log("can't send. not joined channel.");
			return;
		}

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		var offset = PACKET.REQ_MOVETRIGGER.CreateREQ_MOVETRIGGER(builder, builder.CreateString((string)guid));
		builder.Finish(offset.Value);


		if (false == client.Send((uint)PACKET_C2S.MOVETRIGGER, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
		{
			log("can't send. disconnected server.");
		}
	}

	public void SendChangeTarget(CharacterKeyType inAttacker, CharacterKeyType inTarget)
	{
		// Both keys go out as strings and return as character keys in CHANGE_TARGET.
		if( null == client )
		{
			log("not connected server. cannot broadcast");
			return;
		}

		if (SimulationManager.instance.joinedChannel == 0)
		{
			log("can't send. not joined channel.");
			return;
		}

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_CHANGE_TARGET.CreateRES_CHANGE_TARGET(builder, builder.CreateString((string)inAttacker), builder.CreateString((string)inTarget));
		builder.Finish(offset.Value);

		if (false == client.Send((uint)PACKET_C2S.CHANGE_TARGET, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
		{
			log("can't send. disconnected server.");
		}	
	}

    public void SendAttackInfo(CharacterKeyType inAttacker, CharacterKeyType inTarget, int inDamage, bool bCritical, bool bSpeciesDamageByClassType, int inElementalDamage, int inElementalType, float inStunValue, Vector3 inSubPos, int inHP, int inSP, int inHitAction, int inHitEffectType)
    {
        // The builder takes elemental type before elemental damage, the reverse of this method's
        // parameters, and the sub-position is split into its x, y and z floats.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_ATTACK.CreateRES_ATTACK(builder, builder.CreateString((string)inAttacker), builder.CreateString((string)inTarget), inDamage, bCritical, bSpeciesDamageByClassType, inElementalType, inElementalDamage, inStunValue, inSubPos.x, inSubPos.y, inSubPos.z, inHP, inSP, inHitAction, inHitEffectType);
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.ATTACK, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }	
    }

    public void SendDeadInfo(bool bPlayer, CharacterKeyType inTarget, CharacterKeyType inAttacker, int spawnedMissionID, bool inClearMission)
    {
        // Death report with attacker, spawned mission id and clear flag; the DEAD case reads the
        // same fields back.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

        FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_DEAD.CreateRES_DEAD(builder, bPlayer, builder.CreateString((string)inTarget), builder.CreateString((string)inAttacker), spawnedMissionID, inClearMission);
        builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.DEAD, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendReviveInfo(CharacterKeyType guid)
    {
        // Revive of one character, read back by the REVIVE case.
        if( null == client )
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_REVIVE.CreateRES_REVIVE(builder, builder.CreateString((string)guid));
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.REVIVE, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }	
    }

    public void SendPushDialog(int dialogID, float delay)
    {
        // Dialog id and delay, read back by NEST_PUSHDIALOG.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_NEST_PUSHDIALOG.CreateRES_NEST_PUSHDIALOG(builder, dialogID, delay);
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.NEST_PUSHDIALOG, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }	
    }


    public void PlayCutScene(string name)
    {
        // Sends a cutscene name to the nest; NEST_PLAYCUTSCENE passes it to the simulation.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		var offset = PACKET.RES_NEST_PLAYCUTSCENE.CreateRES_NEST_PLAYCUTSCENE(builder, builder.CreateString(name));
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.NEST_PLAYCUTSCENE, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }   
    }

    public void SendChangeCamera(int type, float angleX)
    {
        // Camera type and X angle, read back by NEST_CHANGECAMERA.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_NEST_CHANGECAMERA.CreateRES_NEST_CHANGECAMERA(builder, type, angleX);
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.NEST_CHANGECAMERA, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }   
    }

	public void SendRewardInfo(PlayerKeyType guid, int nowGold, int preGold, int nowCash, int preCash, int nowAccountExp, int preAccountExp, int nowCharacterLevel, int preCharacterLevel, int nowCharacterExp, int preCharacterExp, bool boostExp, bool boostGold, string inJsonEtc, string inBoostJsonEtc, string inJsonEquip, string inBoostJsonEquip )
	{
        // Sends one player's reward summary as now/previous pairs plus boost flags. The four JSON
        // strings are written to the builder as equip, equip boost, etc, etc boost, a different
        // order from this method's parameters.
        if( null == client )
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

		log("[REWARD] [" + (string)guid + "] : " + inJsonEquip);
		FlatBufferBuilder builder = new FlatBufferBuilder(1);

		var offset = PACKET.RES_REWARD.CreateRES_REWARD(builder, builder.CreateString((string)guid), nowGold, preGold, nowCash, preCash, nowAccountExp, preAccountExp, nowCharacterLevel, preCharacterLevel, nowCharacterExp, preCharacterExp, boostExp, boostGold, builder.CreateString(inJsonEquip), builder.CreateString(inBoostJsonEquip), builder.CreateString(inJsonEtc), builder.CreateString(inBoostJsonEtc));
		builder.Finish(offset.Value);


		if (false == client.Send((uint)PACKET_C2S.NEST_REWARD, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
		{
			log("can't send. disconnected server.");
		}

	}

    public void SendNestChat(PlayerKeyType userID, string json)
    {
        // Builds a nest chat table with the user key and the message JSON.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_NESTCHAT.CreateRES_NESTCHAT(builder, builder.CreateString((string)userID), builder.CreateString(json));
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.NEST_CHAT, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendStatusEffect(CharacterKeyType source, CharacterKeyType target, string effectID, bool iscreate)
    {
		// Source, target and effect id go out as strings, with iscreate as the flag.
		if( null == client )
		{
			log("not connected server. cannot broadcast");
			return;
		}

		if (SimulationManager.instance.joinedChannel == 0)
		{
			log("can't send. not joined channel.");
			return;
		}
        FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_STATUSEFFECT.CreateRES_STATUSEFFECT(builder, builder.CreateString((string)source), builder.CreateString((string)target), builder.CreateString(effectID), iscreate);
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.STATUSEFFECT, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendStatusEffectRemove(CharacterKeyType target, string effectID)
    {
        // Removal of one named effect from the target.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }
        FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_STATUSEFFECT_REMOVE.CreateRES_STATUSEFFECT_REMOVE(builder, builder.CreateString((string)target), builder.CreateString(effectID));
        builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.STATUSEFFECT_REMOVE, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendStatusEffectTouch(CharacterKeyType target, string effectID, float HP )
    {
        // Touch update with the effect's own HP value.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }
        FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_STATUSEFFECT_TOUCH.CreateRES_STATUSEFFECT_TOUCH(builder, builder.CreateString((string)target), builder.CreateString(effectID), HP);
        builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.STATUSEFFECT_TOUCH, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendPartsBreak(CharacterKeyType target, CharacterKeyType attacker, List<int> damagelist, List<int> damageparts, List<int> breakparts )
    {
        // The lists are copied to arrays because the vector helpers take arrays. All three use the
        // PARTS helper, which writes a plain int vector, and the damage list goes into the table's
        // first vector slot.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }
        FlatBufferBuilder builder = new FlatBufferBuilder(1);

        int[] sendDamage = new int[damagelist.Count];
        for (int i = 0; i < damagelist.Count; i++) { sendDamage[i] = damagelist[i]; }
        var damageDataOffset = RES_PARTSBREAK.CreatePARTSVector(builder, sendDamage);

        int[] sendDamageParts = new int[damageparts.Count];
        for (int i = 0; i < damageparts.Count; i++) { sendDamageParts[i] = damageparts[i]; }
        var damagePartsOffset = RES_PARTSBREAK.CreatePARTSVector(builder, sendDamageParts);

        int[] sendBreakParts = new int[breakparts.Count];
        for (int i = 0; i < breakparts.Count; i++) { sendBreakParts[i] = breakparts[i]; }
        var breakPartsOffset = RES_PARTSBREAK.CreatePARTSVector(builder, sendBreakParts);

        var offset = PACKET.RES_PARTSBREAK.CreateRES_PARTSBREAK(builder, builder.CreateString((string)target), builder.CreateString((string)attacker), damageDataOffset, damagePartsOffset, breakPartsOffset);
        builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.PARTSBREAK, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendSP(CharacterKeyType characterGUID, int inSP)
    {
        // Skill-point value for one character.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

        FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_NEST_SP.CreateRES_NEST_SP(builder, builder.CreateString((string)characterGUID), inSP);
        builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.NEST_SP, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendDisplayMessage( string stringKey, float time, CharacterKeyType target )
    {
        // Text key, display time and target, read back by NEST_DISPLAY_MESSAGE.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

        FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_NEST_DISPLAY_MESSAGE.CreateRES_NEST_DISPLAY_MESSAGE(builder, builder.CreateString(stringKey), time, builder.CreateString((string)target));
        builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.NEST_DISPLAY_MESSAGE, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendInteractionEvent(CharacterKeyType guid, SimulationManager.NEST_INTERACTION_EVENT type, bool bactive, List<SimulationManager.InteractionData> datas)
    {
        // A null datas list leaves out the data vector (default offset), while an empty list
        // writes a zero-length one. The type is sent as its int value, which the receiving case
        // casts back.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

        FlatBufferBuilder builder = new FlatBufferBuilder(1);

        if (null != datas)
        {
            Offset<INTERACTIONDATA>[] interactionDatas = new Offset<INTERACTIONDATA>[datas.Count];
            for (int i = 0; i < datas.Count; ++i)
            {
                interactionDatas[i] = INTERACTIONDATA.CreateINTERACTIONDATA(builder, builder.CreateString(datas[i].key), datas[i].value);
            }

            var interactionDataVectorOffset = RES_NEST_INTERACTION_EVENT.CreateDATASVector(builder, interactionDatas);

            var offset = PACKET.RES_NEST_INTERACTION_EVENT.CreateRES_NEST_INTERACTION_EVENT(builder, builder.CreateString((string)guid), (int)type, bactive, interactionDataVectorOffset);
            builder.Finish(offset.Value);
        }
        else
        {
            var offset = PACKET.RES_NEST_INTERACTION_EVENT.CreateRES_NEST_INTERACTION_EVENT(builder, builder.CreateString((string)guid), (int)type, bactive, new VectorOffset());
            builder.Finish(offset.Value);
        }

        if (false == client.Send((uint)PACKET_C2S.NEST_INTERACTION_EVENT, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendApplicationPause(bool pause)
    {
        // Tells the nest that this application paused or resumed.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

        FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_APPLICATION_PAUSE.CreateRES_APPLICATION_PAUSE(builder, pause);
        builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.NEST_APPLICATION_PAUSE, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendBlackList(List<PlayerKeyType> blacklist)
    {
        // Each blacklisted key becomes one string in a vector built with the REQ_CREATE_NEST
        // helper, wrapped in a RES_BLACKLIST table.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

        FlatBufferBuilder builder = new FlatBufferBuilder(1);
        StringOffset[] blacklistoffset = new StringOffset[blacklist.Count];
        for (int i=0; i<blacklist.Count; ++i)
        {
            blacklistoffset[i] = builder.CreateString((string)blacklist[i]);
        }

        var blacklistvectoroffset = REQ_CREATE_NEST.CreateBLACKLISTVector(builder, blacklistoffset);
        var nestroominfo = PACKET.RES_BLACKLIST.CreateRES_BLACKLIST(builder, blacklistvectoroffset);
        builder.Finish(nestroominfo.Value);

        if (false == client.Send((uint)PACKET_C2S.NEST_BLACKLIST, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendAiShareData(string senderGuid, int dataType, string dataKey, int value, bool isAdd)
    {
        // Shares one AI value, with isAdd telling the receiver how to apply it.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

        FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_AI_SHAREDATA.CreateRES_AI_SHAREDATA(builder, builder.CreateString(senderGuid), dataType, builder.CreateString(dataKey), value, isAdd);
        builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.NEST_AI_SHAREDATA, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    public void SendShowBossHPBar(bool show)
    {
        // Shows or hides the boss HP bar for the others in the nest.
        if (null == client)
        {
            log("not connected server. cannot broadcast");
            return;
        }

        if (SimulationManager.instance.joinedChannel == 0)
        {
            log("can't send. not joined channel.");
            return;
        }

        FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.RES_SHOW_BOSSHPBAR.CreateRES_SHOW_BOSSHPBAR(builder, show);
        builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.SHOW_BOSSHPBAR, builder.SizedByteArray(), SimulationManager.instance.joinedChannel))
        {
            log("can't send. disconnected server.");
        }
    }

    private void button_web_login_Click(object sender, EventArgs e)
	{
	}

	void login_callback(JObject json)
	{
		if (null != json)
		{
 			login_info = json;
            user_guid = (PlayerKeyType)login_info["GUID"].ToString();
		}
	}

    private void button_relay_start_Click(object sender, EventArgs e)
    {
	}

    void RelayStartHandler(JObject json)
    {
        if( null != json )
        {
            relay_info = json;

            string[] relay = relay_info["server_address"].ToString().Split(':');

            if (null != client)
            {
                if (true == client.IsConnected())
                {
                    log("already connected server. server[" + relay[0] + ":" + relay[1] + "]");
                    return;
                }
            }
            else
            {
                client = new wise.net.Client();
            }

            if (false == client.Connect(relay[0], int.Parse(relay[1])))
            {
                log("cannot connect server. server[" + relay[0] + ":" + relay[1] + "]");
                return;
            }
            else
            {
                log("connect server. server[" + relay[0] + ":" + relay[1] + "]");
				JArray members = JArray.Parse(relay_info["members"].ToString());

				foreach (JToken member in members)
                {
					if (member["id"].ToString() == user_guid.ToString())
					{
                        FlatBufferBuilder builder = new FlatBufferBuilder(1);
						var offset = PACKET.REQ_JOIN.CreateREQ_JOIN(builder, builder.CreateString(login_info["UserID"].ToString()), builder.CreateString(member["hash"].ToString()), builder.CreateString((string)user_guid));
						builder.Finish(offset.Value);


                        if (false == client.Send((uint)PACKET_C2S.JOIN, builder.SizedByteArray(), uint.Parse(relay_info["roomnum"].ToString())))
                        {
                            log("can't enter.");
                        }
                        return;
                    }
                }
                log("not find my information from relay/start.");
            }
        }
        else
        {
            log("failed relay_start.");
        }
    }

    /// <summary>
    /// Lets a coroutine report success to its caller, since iterator methods cannot have out or ref
    /// parameters; the caller reads r after yielding on the coroutine.
    /// </summary>
    public class RelayConnectResult	{
		public bool r;
	}

	/// <summary>
	/// Takes effect on the next ConnectChat; an open connection is left alone.
	/// </summary>
	public void SetServerAddress(string addr)
	{
		ServerAddress = addr;
	}

	/// <summary>
	/// Registered by ConnectChat as the client's break callback. It only raises the flag; the
	/// reconnect itself starts on the next CallUpdate that has a caller.
	/// </summary>
	void OnChatConnectionBreak()
	{
		GLog.Debug.LogWarning("Connection Break :"+ServerAddress);
		connectionBreakInfo.IsConnectionBreak = true;
	}

	IEnumerator OnChatConnectionBreak_Coroutine()
	{
		// Identity and channel are copied first because ConnectChat rewrites the fields it
		// receives. Each round waits 1 s, closes the client, waits 5 s, runs ConnectChat (up to 15
		// s), then waits 5 s before checking, so one round takes at least 11 s.
		uint temp_channel = user_channel;
		PlayerKeyType temp_guid = user_guid;
		string temp_account = user_account;

		while ( true == connectionBreakInfo.IsConnectionBreak )
		{
			GLog.Debug.LogWarning("Try Connect :"+ServerAddress);
			yield return new WaitForSeconds(1);

			// Closing first matters because ConnectChat returns at once without logging in if the
			// client still reports itself connected.
			client.Close();

			yield return new WaitForSeconds(5);

			// Runs ConnectChat inline; on success it sends Login. The LOGIN reply is not read
			// until the break flag clears, since CallUpdate with a caller skips reading while it
			// is set.
			yield return ConnectChat(temp_channel, temp_guid, temp_account);

			yield return new WaitForSeconds(5);

			// Reset is the only step in this loop that changes the break flag; after a failed
			// check the loop starts another round.
			if (true == client.IsConnected())
			{
				GLog.Debug.LogWarning("Try Connect Success :"+ServerAddress);
				connectionBreakInfo.Reset();
			}
			else
			{
				GLog.Debug.LogWarning("Try Connect Fail :"+ServerAddress);
			}
		}
	}

	public IEnumerator ConnectChat(uint channel, PlayerKeyType guid, string accountName)
	{
        // Channel, key and account are stored first, so they persist even when the connect fails
        // or the client is already connected. An already connected client ends the call without a
        // new login. Otherwise the connect runs on a worker thread, this coroutine polls every 0.1
        // s, and a success sends Login.
        user_channel = channel;
        user_guid = guid;
        user_account = accountName;

        if (null != client)
        {
            if (true == client.IsConnected())
            {
                log("already connected server. server[" + ServerAddress + ":" + relay_port + "]");
                yield break;
            }
        }
        else
        {
            client = new wise.net.Client();
        }

        // Registered on every call before connecting, so a later break of this link leads into the
        // chat reconnect path.
        client.RegisterHandler(wise.net.Client.HANDLER.CONNECTION_BREAK, OnChatConnectionBreak);

		// Starts true so the poll below waits while the thread runs; a failing Connect writes
		// false and ends the wait early.
		bool connectResult = true;
        Thread ConnectThread = new Thread(() => 
        {
			connectResult = client.Connect(ServerAddress, relay_port);
		});
		ConnectThread.Start();

		// The 15 seconds are real ones (the connect runs on its own thread): game time may run ahead of the clock.
		float connectStartTime = System.Environment.TickCount / 1000f;
		// Ends when connected, when Connect failed, or after 15 s. The timeout only marks failure;
		// it does not stop the worker thread.
		while (false == client.IsConnected() && false != connectResult)
		{
			if (15.0f < System.Environment.TickCount / 1000f - connectStartTime)
			{
				connectResult = false;
				break;
			}

			yield return new WaitForSeconds(0.1f);
		}

        if ( false == connectResult)
        {
            log("cannot connect server. server[" + ServerAddress + ":" + relay_port + "]");
        }
        else
        {
            log("connect server. server[" + ServerAddress + ":" + relay_port + "]");

			// The LOGIN reply then rejoins the stored chat channel and guild.
			Login();
		}
    }

	public void Login()
	{
		// Sends REQ_LOGIN with the player data's userId, an empty second string and this player's
		// key, routed to user_channel. There is no client check, so it must follow a connect, as
		// in ConnectChat.
		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.REQ_LOGIN.CreateREQ_LOGIN(builder, builder.CreateString(GameManager.instance.playerData.userId), builder.CreateString(string.Empty), builder.CreateString((string)user_guid));
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.LOGIN, builder.SizedByteArray(), user_channel))
        {
            log("can't leave. disconnected server.");
        }
        else
        {
            log("send login to server.");
        }
	}

    public void JoinChannel(uint channel, bool is_guild = false)
    {
        // The requested channel is recorded before the connection check, so a join asked for while
        // offline is kept and later carried out by the LOGIN reply.
        if (true == is_guild)
        {
            guild_channel = channel;
        }
        else
        {
            user_channel = channel;
		}

        if (false == IsConnected())
        {
            log("not connected server. server[" + ServerAddress + ":" + relay_port + "]");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		// REQ_JOIN carries the account name, an empty second string and this player's key.
		var offset = PACKET.REQ_JOIN.CreateREQ_JOIN(builder, builder.CreateString(user_account), builder.CreateString(string.Empty), builder.CreateString((string)user_guid));
		builder.Finish(offset.Value);

        // A guild join sends the same REQ_JOIN payload under the GUILD_LOGIN id.
        if (false == client.Send(!is_guild ? (uint)PACKET_C2S.JOIN : (uint)PACKET_C2S.GUILD_LOGIN, builder.SizedByteArray(), !is_guild ? user_channel : guild_channel))
        {
            log("can't leave. disconnected server.");
        }
    }

    public void JoinGuildChannel(string uuid)
    {
        // guild_uuid is stored even when offline, for the same deferred rejoin. The request goes
        // out on channel 0, and the GUILD_JOIN or GUILD_JOINED reply supplies the real guild
        // channel in its Index.
        guild_uuid = uuid;

		if (false == IsConnected())
		{
			log("not connected server. server[" + ServerAddress + ":" + relay_port + "]");
			return;
		}

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.REQ_GUILD_JOIN.CreateREQ_GUILD_JOIN(builder, builder.CreateString(guild_uuid), builder.CreateString((string)user_guid), builder.CreateString(user_account));
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.GUILD_LOGIN, builder.SizedByteArray(), 0))
        {
            log("can't leave. disconnected server.");
        }
    }

    public void LeaveChannel(bool is_guild = false)
    {
        // Requires a live connection and a joined channel of the chosen kind, and targets that
        // joined channel. Local state is cleared only when the LEAVE or GUILD_LEAVE reply names
        // this user.
        if (false == IsConnected())
        {
            log("not connected server. server [" + ServerAddress + ":" + relay_port + "]");
            return;
        }

        if (false == IsValidChannel(is_guild))
        {
            log("not valid channel. channel [" + joindChannel + "," + joindGuildChannel + "]");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		PACKET.REQ_LEAVE.StartREQ_LEAVE(builder);
		PACKET.REQ_LEAVE.EndREQ_LEAVE(builder);


        if (false == client.Send(!is_guild ? (uint)PACKET_C2S.LEAVE : (uint)PACKET_C2S.GUILD_LEAVE, builder.SizedByteArray(), !is_guild ? uint.Parse(joindChannel) : uint.Parse(joindGuildChannel)))
        {
            log("can't leave. disconnected server.");
        }
    }

    public void UserList(bool is_guild = false)
    {
        // Same checks as LeaveChannel; the reply arrives as USER_LIST or GUILD_USER_LIST and
        // reaches the USER_LIST callback as JSON.
        if (false == IsConnected())
        {
            log("not connected server. server [" + ServerAddress + ":" + relay_port + "]");
            return;
        }

        if (false == IsValidChannel(is_guild))
        {
            log("not valid channel. channel [" + joindChannel + "," + joindGuildChannel + "]");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		PACKET.REQ_USER_LIST.StartREQ_USER_LIST(builder);
		PACKET.REQ_USER_LIST.EndREQ_USER_LIST(builder);

        if (false == client.Send(!is_guild ? (uint)PACKET_C2S.USER_LIST : (uint)PACKET_C2S.GUILD_USER_LIST, builder.SizedByteArray(), !is_guild ? uint.Parse(joindChannel) : uint.Parse(joindGuildChannel)))
        {
            log("can't request user list. disconnected server.");
        }
    }
	/// <summary>
	/// Outcome of RequestRelayInfo: None before any request, Waiting while it polls, Success or
	/// Failed once decided.
	/// </summary>
	public enum ReceiveRelayStatus
	{
		None,
		Waiting,
		Success,
		Failed
	}

	/// <summary>
	/// Nothing in this class sets Success. RequestRelayInfo only writes Waiting and, on timeout,
	/// Failed, so the Success that the nest flows wait for has to come through this public field.
	/// </summary>
	public ReceiveRelayStatus receiveRelayStatus;

	public IEnumerator RequestRelayInfo()
	{
		// Marks the status Waiting, asks PatchManager to refresh relay info, then polls every 0.2
		// s until the status changes or 15 s pass. This timeout uses Time.time, which follows
		// Time.timeScale, unlike the tick-count timeouts in the connect methods.
		receiveRelayStatus = ReceiveRelayStatus.Waiting;

		float connectStartTime = Time.time;
		PatchManager.Instance.RefreshRelayStatus();

		while (receiveRelayStatus == ReceiveRelayStatus.Waiting)
		{
			if (15.0f < Time.time - connectStartTime)
			{
				receiveRelayStatus = ReceiveRelayStatus.Failed;
				break;
			}

			yield return new WaitForSeconds(0.2f);
		}
		yield break;
	}

	void OnNestConnectionBreak()
	{
		// Break callback for nest links, registered by CREATE_NEST, JOIN_NEST_AFTER and START. It
		// marks the simulation as broken and shows a popup whose button leaves the nest.
		GLog.Debug.LogWarning("Nest Connection Break");
		SimulationManager.instance.connectBreak = true;
		PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Nest_CantConnect", "GameUI_Common_Ok", LeaveNestByDiconnnection);
	}

	void LeaveNestByDiconnnection()
	{
		// Leaves the nest only outside the village mode, so confirming the popup after already
		// returning there does nothing.
		if (GameManager.GameMode.VILLAGE != GameManager.instance.currentGameMode)
		{
			SimulationManager.instance.ForceLeaveNest(false);
		}
	}

	public IEnumerator ConnectNestServer(RelayConnectResult result, string serverIP, int port)
	{
		// Opens a fresh connection to serverIP:port, first closing any live one, chat included.
		// result, when given, receives r true or false. It registers no break callback and does
		// not update ServerAddress; callers do that afterwards where they need it.
		if (null != client)
		{
			if (true == client.IsConnected())
			{
				client.Close();
			}
		}
		else
		{
			client = new wise.net.Client();
		}

		bool connectResult = true;
		// Same threaded connect and 15 s real-time poll as ConnectChat.
		Thread ConnectThread = new Thread(() =>
		{
			connectResult = client.Connect(serverIP, port);
		});
		ConnectThread.Start();

		// The 15 seconds are real ones (the connect runs on its own thread): game time may run ahead of the clock.
		float connectStartTime = System.Environment.TickCount / 1000f;
		while (false == client.IsConnected() && false != connectResult)
		{
			if (15.0f < System.Environment.TickCount / 1000f - connectStartTime)
			{
				connectResult = false;
				break;
			}

			yield return new WaitForSeconds(0.1f);
		}
		if (false == connectResult)
		{
			// On failure the popup's button runs LeaveNestByDiconnnection.
			PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Nest_CantConnect", "GameUI_Common_Ok", LeaveNestByDiconnnection);

			if (null != result)
			{
				result.r = false;
			}
			yield break;
		}
		else
		{
			log("connect server. server[" + serverIP + ":" + port + "]");

			if (null != result)
			{
				result.r = true;
			}
		}
	}

	void ErrorBreak_ConnectMergedNestRoomList()
	{
        // Stops the loading indicator the room-list request runs under; every failure exit of
        // ConnectMergedNestRoomList calls it.
        Overlay.instance.ActivateLoadingIndicator(false, "SendMergedNestRoomList");
    }

    public IEnumerator ConnectMergedNestRoomList(PlayerKeyType guid, List<int> inQuestIDList, NEST_TYPE inNestType)
	{
		// Gets relay info, makes sure the client is connected to the relay game server, and then
		// asks for the rooms of the given quests and nest type. A connection is reused only when
		// ServerAddress already names that server. The NEST_ROOM_LIST reply stops the indicator.
		yield return RequestRelayInfo();

		if (receiveRelayStatus != ReceiveRelayStatus.Success)
		{
			PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Nest_CantServerInfo", "GameUI_Common_Ok", null);
			ErrorBreak_ConnectMergedNestRoomList();
			yield break;
		}

		if (null == client)
		{
            client = new wise.net.Client();
        }

		// A live connection to a different host is closed so the next step reconnects to the right
		// one.
		if (true == client.IsConnected())
		{
			if (ServerAddress != PatchManager.Instance.RelayGameServerIP())
			{
				client.Close();
			}
		}

		if (false == client.IsConnected())
		{
			RelayConnectResult result = new RelayConnectResult();
			yield return ConnectNestServer(result, PatchManager.Instance.RelayGameServerIP(), PatchManager.Instance.RelayGameServerPort());

			if (false == result.r)
			{
				ErrorBreak_ConnectMergedNestRoomList();
				yield break;
			}
		}

		// Last check before sending, covering the case where the connection was reused.
		if ((null == client) || (false == client.IsConnected()))
		{
			ErrorBreak_ConnectMergedNestRoomList();
			yield break;
		}

		// Recorded so the next nest call can keep this connection.
		ServerAddress = PatchManager.Instance.RelayGameServerIP();

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		// Quest ids are copied to an array and written with the PARTS helper, which produces a
		// plain int vector.
		int[] send_questids = new int[inQuestIDList.Count];
		for(int i=0; i<inQuestIDList.Count; ++i)
		{
			send_questids[i]=inQuestIDList[i];
		}
		var questIDoffset = RES_PARTSBREAK.CreatePARTSVector(builder, send_questids);
		var offset = PACKET.REQ_NEST_ROOM_LIST.CreateREQ_NEST_ROOM_LIST(builder, builder.CreateString((string)guid), questIDoffset, (int)inNestType);
		builder.Finish(offset.Value);

		if (false == client.Send((uint)PACKET_C2S.NEST_ROOM_LIST, builder.SizedByteArray(), user_channel))
		{
			log("can't leave. disconnected server.");
			ErrorBreak_ConnectMergedNestRoomList();
		}
	}

	public IEnumerator ConnectCreateNest(int questID, PlayerKeyType guid, CharacterKeyType character_guid, string accountName, int classtype, int level, int promotionlevel, bool bPrivate, List<PlayerKeyType> blackListGuid, NEST_TYPE inNestType = NEST_TYPE.NONE)
    {
        // Runs the same connect steps as ConnectMergedNestRoomList, then builds this player's full
        // nest profile and blacklist and sends CREATE_NEST, which the CREATE_NEST case answers.
        // After the relay-info check, failures return with no further message here; a failed
        // connect gets only the popup from ConnectNestServer.
        yield return RequestRelayInfo();

        if (receiveRelayStatus != ReceiveRelayStatus.Success)
        {

            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Nest_CantServerInfo", "GameUI_Common_Ok", null);
            yield break;
        }

        if (null == client)
        {
            client = new wise.net.Client();
        }

        if (true == client.IsConnected())
        {
            if (ServerAddress != PatchManager.Instance.RelayGameServerIP() )
            {
                client.Close();
            }
        }

        if (false == client.IsConnected())
        {
            RelayConnectResult result = new RelayConnectResult ();
            yield return ConnectNestServer( result, PatchManager.Instance.RelayGameServerIP(), PatchManager.Instance.RelayGameServerPort() );

			if( false == result.r )
			{
				yield break;
			}
   
        }

		if ((null == client) || (false == client.IsConnected()))
		{
			yield break;
		}

        ServerAddress = PatchManager.Instance.RelayGameServerIP();

        CharacterData charData = GameManager.instance.playerData.GetCharacterData(character_guid);

        // 장비
        int equipCount = (int)CharacterEquipParts.MAX;
        // Equipment covers slots 1 up to CharacterEquipParts.MAX minus one, counted first and then
        // built, as in SendChangeCharacter.
        int countValidEquip = 0;
        for (int i = 1; i < equipCount; ++i)
        {
            CharacterEquipParts index = (CharacterEquipParts)i;

            EquipData equipdata = charData.GetEquipItemData(index);

            if (null == equipdata)
            {
                continue;
            }
            ++countValidEquip;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);

		Offset<EQUIP_NEST>[] equipsNestDatas = new Offset<EQUIP_NEST>[countValidEquip];
        countValidEquip = 0;
        for (int i = 1; i < equipCount; ++i)
        {
            CharacterEquipParts index = (CharacterEquipParts)i;

            EquipData equipdata = charData.GetEquipItemData(index);

            if (null == equipdata)
            {
                continue;
            }

            VectorOffset optionOffset = new VectorOffset();
            VectorOffset gemoffset = new VectorOffset();

            Offset<EQUIP_OPION>[] options = new Offset<EQUIP_OPION>[equipdata._equipOptions.Count];
            Offset<EQUIP_OPION>[] gems = new Offset<EQUIP_OPION>[equipdata._gemOptions.Count];
            Offset<EQUIP_OPION>[] legendary = new Offset<EQUIP_OPION>[1];

            for (int optionIndex = 0; optionIndex < equipdata._equipOptions.Count; ++optionIndex)
            {
                // Equipment option values go out with BurningValue added, as in
                // SendChangeCharacter.
                options[optionIndex] = EQUIP_OPION.CreateEQUIP_OPION(builder, equipdata._equipOptions[optionIndex].OptionId, equipdata._equipOptions[optionIndex].OptionValue + equipdata._equipOptions[optionIndex].BurningValue);
            }
            if (0 < equipdata._equipOptions.Count)
            {
                optionOffset = EQUIP_NEST.CreateOPTIONSVector(builder, options);
            }

            for (int gemdataIndex = 0; gemdataIndex < equipdata._gemOptions.Count; ++gemdataIndex)
            {
                gems[gemdataIndex] = EQUIP_OPION.CreateEQUIP_OPION(builder, equipdata._gemOptions[gemdataIndex].OptionId, equipdata._gemOptions[gemdataIndex].OptionValue);
            }
            if (0 < equipdata._gemOptions.Count)
            {
                gemoffset = EQUIP_NEST.CreateOPTIONSVector(builder, gems);
            }

            legendary[0] = EQUIP_OPION.CreateEQUIP_OPION(builder, equipdata._legendaryOption.OptionId, equipdata._legendaryOption.OptionValue);
            var legendaryOffset = EQUIP_NEST.CreateOPTIONSVector(builder, legendary);

            // Show flags come from playerData here, not from the character.
            equipsNestDatas[countValidEquip] = EQUIP_NEST.CreateEQUIP_NEST(builder, equipdata.equipmentId, i - 1, equipdata.rarity, equipdata.level, equipdata.rarity, equipdata.grade, optionOffset, gemoffset, legendaryOffset, ((GameManager.instance.playerData.GetSelectEquipShowFlagSet().flagList[i-1] <= 0) ? 0 : 1) != 0);
            ++countValidEquip;
        }
        var equipvectoroffset = PLAYER_DATA_NEST.CreateEQUIPSVector(builder, equipsNestDatas);


        // 치장
        int avatarCount = 5;
        int countValidAvatar =0;
        // Avatar parts 1 to 5, counted and then built, with the 0-based position sent.
        for (int i=0; i<avatarCount; ++i)
        {
            CharacterAvatarParts index = (CharacterAvatarParts)(i+1);

            AvatarData avatardata = charData.GetAvatarItemData(index);

            if (null == avatardata)
            {
                continue;
            }
            ++countValidAvatar;
        }

        Offset<AVATAR_NEST>[] avatarNestDatas = new Offset<AVATAR_NEST>[countValidAvatar];
        countValidAvatar = 0;
        for (int i = 0; i < avatarCount; ++i)
        {
            CharacterAvatarParts index = (CharacterAvatarParts)(i + 1);

            AvatarData avatardata = charData.GetAvatarItemData(index);

            if (null == avatardata)
            {
                continue;
            }

            VectorOffset optionOffset = new VectorOffset();
            Offset<EQUIP_OPION>[] options = new Offset<EQUIP_OPION>[avatardata._equipOptions.Count];
            for (int optionIndex = 0; optionIndex < avatardata._equipOptions.Count; ++optionIndex)
            {
                options[optionIndex] = EQUIP_OPION.CreateEQUIP_OPION(builder, avatardata._equipOptions[optionIndex].OptionId, avatardata._equipOptions[optionIndex].OptionValue);
            }

            if (0 < avatardata._equipOptions.Count)
            {
                optionOffset = AVATAR_NEST.CreateOPTIONSVector(builder, options);
            }

            avatarNestDatas[countValidAvatar] = AVATAR_NEST.CreateAVATAR_NEST(builder, avatardata.avatartId, i, ((GameManager.instance.playerData.GetSelectAvatarShowFlagSet().flagList[i] <= 0) ? 0 : 1) != 0, optionOffset);
            ++countValidAvatar;
        }
        var avatarvectoroffset = PLAYER_DATA_NEST.CreateAVATARSVector(builder, avatarNestDatas);

        // 악세서리 스탯
        int countValidStat = 0;
        // Only positive account stats are sent, keyed by their array index; with none, the vector
        // is left out.
        Dictionary<int, int> validAccStatInt = new Dictionary<int, int>();
        for (int i = 0; i < GameManager.instance.playerData.accountCachedStat._intStatType.Length; ++i)
        {
            if (0 < GameManager.instance.playerData.accountCachedStat._intStatType[i])
            {
                validAccStatInt.Add(i, GameManager.instance.playerData.accountCachedStat._intStatType[i]);
            }
        }
        VectorOffset validaccstatintoffset = new VectorOffset();
        Offset<ACC_INT_STAT>[] accstatintDatas = new Offset<ACC_INT_STAT>[validAccStatInt.Count];
        foreach (var data in validAccStatInt)
        {
            accstatintDatas[countValidStat] = ACC_INT_STAT.CreateACC_INT_STAT(builder, data.Key, data.Value);
            ++countValidStat;
        }
        if (0 < countValidStat)
        {
            validaccstatintoffset = PACKET.REQ_CREATE_NEST.CreateACCSTATSINTVector(builder, accstatintDatas);
        }

        // 악세서리 스탯
        countValidStat = 0;
        Dictionary<int, float> validAccStatFloat = new Dictionary<int, float>();
        for (int i = 0; i < GameManager.instance.playerData.accountCachedStat._floatStatType.Length; ++i)
        {
            if (0 < GameManager.instance.playerData.accountCachedStat._floatStatType[i])
            {
                validAccStatFloat.Add(i, GameManager.instance.playerData.accountCachedStat._floatStatType[i]);
            }
        }
        VectorOffset validaccstatfloatoffset = new VectorOffset();
        Offset<ACC_FLOAT_STAT>[] accstatfloatDatas = new Offset<ACC_FLOAT_STAT>[validAccStatFloat.Count];
        foreach (var data in validAccStatFloat)
        {
            accstatfloatDatas[countValidStat] = ACC_FLOAT_STAT.CreateACC_FLOAT_STAT(builder, data.Key, data.Value);
            ++countValidStat;
        }
        if (0 < countValidStat)
        {
            validaccstatfloatoffset = PACKET.REQ_CREATE_NEST.CreateACCSTATSFLOATVector(builder, accstatfloatDatas);
        }

        // The three flags after promotion level are bPrivate, false and 0 here, in the positions
        // that SendChangeCharacter fills with false, host and slotnum.
        var playerdataoffset = PACKET.PLAYER_DATA_NEST.CreatePLAYER_DATA_NEST(builder, builder.CreateString((string)guid), builder.CreateString((string)character_guid), builder.CreateString(GameManager.instance.playerData.userId), builder.CreateString(accountName), classtype, level, promotionlevel, bPrivate, false, 0, builder.CreateString(charData.hairPrefab), builder.CreateString(string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(charData.hairColor1))), builder.CreateString(string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(charData.hairColor2))), builder.CreateString(string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(charData.hairColor3))), charData.hairShininess, charData.hairIntensity, builder.CreateString(ColorUtility.ToHtmlStringRGBA(charData.eyeColor)), builder.CreateString(charData.eyesFormPath), builder.CreateString(charData.makeupPath), equipvectoroffset, avatarvectoroffset, validaccstatintoffset, validaccstatfloatoffset);

        // Each blacklisted key becomes a string in the BLACKLIST vector; an empty list writes an
        // empty vector.
        StringOffset[] blacklistArray = new StringOffset[blackListGuid.Count];
        for(int i=0; i<blackListGuid.Count; ++i)
        {
            blacklistArray[i] = builder.CreateString((string)blackListGuid[i]);
        }
        var blacklistvectoroffset = PACKET.REQ_CREATE_NEST.CreateBLACKLISTVector(builder, blacklistArray);
        var offset = PACKET.REQ_CREATE_NEST.CreateREQ_CREATE_NEST(builder, playerdataoffset, questID, blacklistvectoroffset, (int)inNestType );
        builder.Finish(offset.Value);

        // Routed with user_channel as the channel argument.
        if (false == client.Send((uint)PACKET_C2S.CREATE_NEST, builder.SizedByteArray(), user_channel))
        {
            log("can't leave. disconnected server.");
        }
		// Set again after sending; the value matches the earlier assignment unless PatchManager's
		// answer changed in between.
		ServerAddress = PatchManager.Instance.RelayGameServerIP();
    }

    public IEnumerator ConnectNestMatching(int questID, PlayerKeyType guid, CharacterKeyType character_guid, string accountName, int classtype, int level, int promotionlevel )
    {
        // Same connect and profile steps as ConnectCreateNest, but with no blacklist and the three
        // flags set to false, false and 0. The request is REQ_JOIN_NEST for questID.
        yield return RequestRelayInfo();

        if (receiveRelayStatus != ReceiveRelayStatus.Success)
        {
            // Every failure exit of this method stops the "SendMergedNestRoomList" indicator.
            Overlay.instance.ActivateLoadingIndicator(false, "SendMergedNestRoomList");
            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Nest_CantServerInfo", "GameUI_Common_Ok", null);
            yield break;
        }
        if (null == client)
        {
            client = new wise.net.Client();
        }

        if (true == client.IsConnected())
        {
            if (ServerAddress != PatchManager.Instance.RelayGameServerIP() )
            {
                client.Close();
            }
        }

        if (false == client.IsConnected())
        {
            RelayConnectResult result = new RelayConnectResult ();
            yield return ConnectNestServer( result, PatchManager.Instance.RelayGameServerIP(), PatchManager.Instance.RelayGameServerPort() );

			if (false == result.r)
			{
                Overlay.instance.ActivateLoadingIndicator(false, "SendMergedNestRoomList");
                yield break;
			}
        }

		if ((null == client) || (false == client.IsConnected()))
		{
            Overlay.instance.ActivateLoadingIndicator(false, "SendMergedNestRoomList");
            yield break;
		}

        ServerAddress = PatchManager.Instance.RelayGameServerIP();

        CharacterData charData = GameManager.instance.playerData.GetCharacterData(character_guid);

        // 장비
        int equipCount = (int)CharacterEquipParts.MAX;
        int countValidEquip = 0;
        for (int i = 1; i < equipCount; ++i)
        {
            CharacterEquipParts index = (CharacterEquipParts)i;

            EquipData equipdata = charData.GetEquipItemData(index);

            if (null == equipdata)
            {
                continue;
            }
            ++countValidEquip;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);

		Offset<EQUIP_NEST>[] equipsNestDatas = new Offset<EQUIP_NEST>[countValidEquip];
        countValidEquip = 0;
        for (int i = 1; i < equipCount; ++i)
        {
            CharacterEquipParts index = (CharacterEquipParts)i;

            EquipData equipdata = charData.GetEquipItemData(index);

            if (null == equipdata)
            {
                continue;
            }

            VectorOffset optionOffset = new VectorOffset();
            VectorOffset gemoffset = new VectorOffset();

            Offset<EQUIP_OPION>[] options = new Offset<EQUIP_OPION>[equipdata._equipOptions.Count];
            Offset<EQUIP_OPION>[] gems = new Offset<EQUIP_OPION>[equipdata._gemOptions.Count];
            Offset<EQUIP_OPION>[] legendary = new Offset<EQUIP_OPION>[1];

            for (int optionIndex = 0; optionIndex < equipdata._equipOptions.Count; ++optionIndex)
            {
                options[optionIndex] = EQUIP_OPION.CreateEQUIP_OPION(builder, equipdata._equipOptions[optionIndex].OptionId, equipdata._equipOptions[optionIndex].OptionValue + equipdata._equipOptions[optionIndex].BurningValue);
            }
            if (0 < equipdata._equipOptions.Count)
            {
                optionOffset = EQUIP_NEST.CreateOPTIONSVector(builder, options);
            }

            for (int gemdataIndex = 0; gemdataIndex < equipdata._gemOptions.Count; ++gemdataIndex)
            {
                gems[gemdataIndex] = EQUIP_OPION.CreateEQUIP_OPION(builder, equipdata._gemOptions[gemdataIndex].OptionId, equipdata._gemOptions[gemdataIndex].OptionValue);
            }
            if (0 < equipdata._gemOptions.Count)
            {
                gemoffset = EQUIP_NEST.CreateOPTIONSVector(builder, gems);
            }

            legendary[0] = EQUIP_OPION.CreateEQUIP_OPION(builder, equipdata._legendaryOption.OptionId, equipdata._legendaryOption.OptionValue);
            var legendaryOffset = EQUIP_NEST.CreateOPTIONSVector(builder, legendary);

            equipsNestDatas[countValidEquip] = EQUIP_NEST.CreateEQUIP_NEST(builder, equipdata.equipmentId, i - 1, equipdata.rarity, equipdata.level, equipdata.rarity, equipdata.grade, optionOffset, gemoffset, legendaryOffset, ((GameManager.instance.playerData.GetSelectEquipShowFlagSet().flagList[i-1] <= 0) ? 0 : 1) != 0);
            ++countValidEquip;
        }
        var equipvectoroffset = PLAYER_DATA_NEST.CreateEQUIPSVector(builder, equipsNestDatas);

        
        // 치장
        int avatarCount = 5;
        int countValidAvatar =0;
        for (int i=0; i<avatarCount; ++i)
        {
            CharacterAvatarParts index = (CharacterAvatarParts)(i+1);

            AvatarData avatardata = charData.GetAvatarItemData(index);

            if (null == avatardata)
            {
                continue;
            }
            ++countValidAvatar;
        }

        Offset<AVATAR_NEST>[] avatarNestDatas = new Offset<AVATAR_NEST>[countValidAvatar];
        countValidAvatar =0;
		for (int i=0; i<avatarCount; ++i)
        {
            CharacterAvatarParts index = (CharacterAvatarParts)(i+1);

            AvatarData avatardata = charData.GetAvatarItemData(index);

            if (null == avatardata)
            {
                continue;
            }

            VectorOffset optionOffset = new VectorOffset();
            Offset<EQUIP_OPION>[] options = new Offset<EQUIP_OPION>[avatardata._equipOptions.Count];
            for (int optionIndex = 0; optionIndex < avatardata._equipOptions.Count; ++optionIndex)
            {
                options[optionIndex] = EQUIP_OPION.CreateEQUIP_OPION(builder, avatardata._equipOptions[optionIndex].OptionId, avatardata._equipOptions[optionIndex].OptionValue);
            }

            if( 0 < avatardata._equipOptions.Count )
            {
                optionOffset = AVATAR_NEST.CreateOPTIONSVector(builder, options);
            }

            avatarNestDatas[countValidAvatar] = AVATAR_NEST.CreateAVATAR_NEST(builder, avatardata.avatartId, i, ((GameManager.instance.playerData.GetSelectAvatarShowFlagSet().flagList[i] <= 0) ? 0 : 1) != 0, optionOffset);
            ++countValidAvatar;
        }

        var avatarvectoroffset = PLAYER_DATA_NEST.CreateAVATARSVector(builder, avatarNestDatas);

        // 악세서리 스탯
        int countValidStat = 0;
        // Positive account stats only, keyed by index, as in the other profile builders.
        Dictionary<int, int> validAccStatInt = new Dictionary<int, int>();
        for (int i = 0; i < GameManager.instance.playerData.accountCachedStat._intStatType.Length; ++i)
        {
            if (0 < GameManager.instance.playerData.accountCachedStat._intStatType[i])
            {
                validAccStatInt.Add(i, GameManager.instance.playerData.accountCachedStat._intStatType[i]);
            }
        }
        VectorOffset validaccstatintoffset = new VectorOffset();
        Offset<ACC_INT_STAT>[] accstatintDatas = new Offset<ACC_INT_STAT>[validAccStatInt.Count];
        foreach (var data in validAccStatInt)
        {
            accstatintDatas[countValidStat] = ACC_INT_STAT.CreateACC_INT_STAT(builder, data.Key, data.Value);
            ++countValidStat;
        }
        if (0 < countValidStat)
        {
            validaccstatintoffset = PACKET.REQ_CREATE_NEST.CreateACCSTATSINTVector(builder, accstatintDatas);
        }

        // 악세서리 스탯
        countValidStat = 0;
        Dictionary<int, float> validAccStatFloat = new Dictionary<int, float>();
        for (int i = 0; i < GameManager.instance.playerData.accountCachedStat._floatStatType.Length; ++i)
        {
            if (0 < GameManager.instance.playerData.accountCachedStat._floatStatType[i])
            {
                validAccStatFloat.Add(i, GameManager.instance.playerData.accountCachedStat._floatStatType[i]);
            }
        }
        VectorOffset validaccstatfloatoffset = new VectorOffset();
        Offset<ACC_FLOAT_STAT>[] accstatfloatDatas = new Offset<ACC_FLOAT_STAT>[validAccStatFloat.Count];
        foreach (var data in validAccStatFloat)
        {
            accstatfloatDatas[countValidStat] = ACC_FLOAT_STAT.CreateACC_FLOAT_STAT(builder, data.Key, data.Value);
            ++countValidStat;
        }
        if (0 < countValidStat)
        {
            validaccstatfloatoffset = PACKET.REQ_CREATE_NEST.CreateACCSTATSFLOATVector(builder, accstatfloatDatas);
        }

        // The profile is wrapped in REQ_JOIN_NEST with the quest to match.
        var playerdataoffset = PACKET.PLAYER_DATA_NEST.CreatePLAYER_DATA_NEST(builder, builder.CreateString((string)guid), builder.CreateString((string)character_guid), builder.CreateString(GameManager.instance.playerData.userId), builder.CreateString(accountName), classtype, level, promotionlevel, false, false, 0, builder.CreateString(charData.hairPrefab), builder.CreateString(string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(charData.hairColor1))), builder.CreateString(string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(charData.hairColor2))), builder.CreateString(string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(charData.hairColor3))), charData.hairShininess, charData.hairIntensity, builder.CreateString(ColorUtility.ToHtmlStringRGBA(charData.eyeColor)), builder.CreateString(charData.eyesFormPath), builder.CreateString(charData.makeupPath), equipvectoroffset, avatarvectoroffset, validaccstatintoffset, validaccstatfloatoffset);

        var offset = PACKET.REQ_JOIN_NEST.CreateREQ_JOIN_NEST(builder, playerdataoffset, questID);
        builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.JOIN_NEST, builder.SizedByteArray(), user_channel))
        {
            log("can't leave. disconnected server.");
        }

        // Kept so later nest calls can reuse this connection.
        ServerAddress = PatchManager.Instance.RelayGameServerIP();
    }

    // 채널 리스트를 받아옴
    public void ChannelList()
	{
        // Asks for all chat channels; the CHANNEL_LIST reply reaches the callback as JSON.
        if (null == client || false == client.IsConnected())
        {
            log("not connected server. server[" + ServerAddress + ":" + relay_port + "]");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		PACKET.REQ_CHANNEL_LIST.StartREQ_CHANNEL_LIST(builder);
		PACKET.REQ_CHANNEL_LIST.EndREQ_CHANNEL_LIST(builder);


        if (false == client.Send((uint)PACKET_C2S.CHANNEL_LIST, builder.SizedByteArray(), user_channel))
        {
            log("can't leave. disconnected server.");
        }
    }

    // 친구 상태를 조회
    public void FriendStatus(PlayerKeyType guid)
    {
        // Asks for one friend's status; the FRIEND_STATUS reply goes through the status cache.
        if (null == client || false == client.IsConnected())
        {
            log("not connected server. server[" + ServerAddress + ":" + relay_port + "]");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.REQ_FRIEND_STATUS.CreateREQ_FRIEND_STATUS(builder, builder.CreateString((string)guid));
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.FRIEND_STATUS, builder.SizedByteArray(), user_channel))
        {
            log("can't leave. disconnected server.");
        }
    }

    public void DeleteFriend(PlayerKeyType guid)
    {
        // Removing the cached entry means the next FRIEND_STATUS for this key counts as new and
        // reaches the callback.
        if (true == friend_status_dict.ContainsKey(guid))
        {
            friend_status_dict.Remove(guid);
        }
    }

    public void NestInviteFriend(int questID, PlayerKeyType calleeGUID)
    {
        // Invites calleeGUID to this player's current nest by sending ServerAddress and
        // SimulationManager's channel with the quest id.
        if (null == client || false == client.IsConnected())
        {
            log("not connected server. server[" + ServerAddress + ":" + relay_port + "]");
            return;
        }

        string inServerIP = ServerAddress;
        int inChannel = (int)SimulationManager.instance.joinedChannel;

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.REQ_NEST_INVITE_FRIEND.CreateREQ_NEST_INVITE_FRIEND(builder, builder.CreateString((string)calleeGUID), builder.CreateString(inServerIP), inChannel, questID);
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.NEST_INVITE_FRIEND, builder.SizedByteArray(), user_channel))
        {
            log("can't leave. disconnected server.");
        }
    }

  public void NestInviteFriendAnswer(PlayerKeyType callerGUID, PlayerKeyType calleeGUID, int answer)
    {
        // Answers an invite with both keys and the answer value.
        if (null == client || false == client.IsConnected())
        {
            log("not connected server. server[" + ServerAddress + ":" + relay_port + "]");
            return;
        }

 		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.REQ_NEST_INVITE_FRIEND_ANSWER.CreateREQ_NEST_INVITE_FRIEND_ANSWER(builder, builder.CreateString((string)callerGUID), builder.CreateString((string)calleeGUID), answer);
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.NEST_INVITE_FRIEND_ANSWER, builder.SizedByteArray(), user_channel))
        {
            log("can't leave. disconnected server.");
        }
    }

    public IEnumerator ConnectNestInviteJoin(int channelID, PlayerKeyType guid, CharacterKeyType character_guid, string accountName, int classtype, int level, int promotionlevel, NEST_JOIN_TYPE inJoinType)
    {
        // Joins a nest room by its channel id. After relay info arrives, channelID / 1000 selects
        // the server entry that GetRelayServerInfo looks up (channelID 12345 gives 12). A fresh
        // connection opens there, and REQ_NEST_INVITE_JOIN carries the full channelID and the join
        // type. Every failure stops the "NestInviteJoin" indicator.
        yield return RequestRelayInfo();

        if (receiveRelayStatus != ReceiveRelayStatus.Success)
        {
            Overlay.instance.ActivateLoadingIndicator(false, "NestInviteJoin");
            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Nest_CantServerInfo", "GameUI_Common_Ok", null);

            yield break;
        }

        int channel = channelID / 1000;

        string serverIP = string.Empty;
        int serverPort = 0;

        if (false == PatchManager.Instance.GetRelayServerInfo( channel, ref serverIP, ref serverPort ) )
        {
            Overlay.instance.ActivateLoadingIndicator(false, "NestInviteJoin");
            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Nest_CantServerInfo", "GameUI_Common_Ok", null);

            yield break;
        }

        // Always reconnects, even to a host already in use, and ServerAddress is left unchanged.
        RelayConnectResult result = new RelayConnectResult();
        yield return ConnectNestServer(result, serverIP, serverPort);
        if (false == result.r)
        {
            Overlay.instance.ActivateLoadingIndicator(false, "NestInviteJoin");
            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Nest_CantServerInfo", "GameUI_Common_Ok", null);
            yield break;
        }

        FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.REQ_NEST_INVITE_JOIN.CreateREQ_NEST_INVITE_JOIN(builder, builder.CreateString((string)guid), channelID, (int)inJoinType );
        builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.NEST_INVITE_JOIN, builder.SizedByteArray(), user_channel))
        {
            Overlay.instance.ActivateLoadingIndicator(false, "NestInviteJoin");
            log("can't leave. disconnected server.");
        }
    }

    // 원정 대기실 리스트 요청
    public void NestRoomList()
    {
        // Sends an empty room-list request, unlike ConnectMergedNestRoomList, which sends quest
        // ids and nest type.
        if (null == client || false == client.IsConnected())
        {
            log("not connected server. server[" + ServerAddress + ":" + relay_port + "]");
            return;
        }
		FlatBufferBuilder builder = new FlatBufferBuilder(1);
		PACKET.REQ_NEST_ROOM_LIST.StartREQ_NEST_ROOM_LIST(builder);
		PACKET.REQ_NEST_ROOM_LIST.EndREQ_NEST_ROOM_LIST(builder);

        if (false == client.Send((uint)PACKET_C2S.NEST_ROOM_LIST, builder.SizedByteArray(), user_channel))
        {
            log("can't leave. disconnected server.");
        }
    }

    // 원정 대기실 리스트 갱신 요청
    public void NestRoomReset(bool is_private)
    {
        // Asks for a room-list refresh filtered by the private flag; the NEST_ROOM_RESET reply
        // passes that flag on.
        if (null == client || false == client.IsConnected())
        {
            log("not connected server. server[" + ServerAddress + ":" + relay_port + "]");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.REQ_NEST_ROOM_RESET.CreateREQ_NEST_ROOM_RESET(builder, is_private );
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.NEST_ROOM_RESET, builder.SizedByteArray(), user_channel))
        {
            log("can't leave. disconnected server.");
        }
    }

	public IEnumerator NestRoomInfo(PlayerKeyType playerKey, int channelID)
    {

        // Same server choice as ConnectNestInviteJoin (channelID / 1000), followed by a request
        // for one room's details; NEST_ROOMINFO answers with the room and an error code. Failures
        // stop the "NestRoomInfo" indicator.
        yield return RequestRelayInfo();

        if (receiveRelayStatus != ReceiveRelayStatus.Success)
		{
            Overlay.instance.ActivateLoadingIndicator(false, "NestRoomInfo");
            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Nest_CantServerInfo", "GameUI_Common_Ok", null);

            yield break;
        }

        int channel = channelID / 1000;

        string serverIP = string.Empty;
        int serverPort = 0;

		if( false == PatchManager.Instance.GetRelayServerInfo( channel, ref serverIP, ref serverPort ) )
		{
            Overlay.instance.ActivateLoadingIndicator(false, "NestRoomInfo");
            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Nest_CantServerInfo", "GameUI_Common_Ok", null);

            yield break;
		}

        RelayConnectResult result = new RelayConnectResult ();
		yield return ConnectNestServer( result, serverIP, serverPort );
        if( false == result.r)
        {
            Overlay.instance.ActivateLoadingIndicator(false, "NestRoomInfo");
            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Nest_CantServerInfo", "GameUI_Common_Ok", null);
            yield break;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        var offset = PACKET.REQ_NEST_ROOMINFO.CreateREQ_NEST_ROOMINFO(builder, builder.CreateString((string)playerKey), channelID );
		builder.Finish(offset.Value);

        if (false == client.Send((uint)PACKET_C2S.NEST_ROOMINFO, builder.SizedByteArray(), user_channel))
        {
            Overlay.instance.ActivateLoadingIndicator(false, "NestRoomInfo");
            log("can't leave. disconnected server.");
        }
    }

    public void SendPing()
    {
        // Sends packet id 0 with no table built, on user_channel.
        if (null == client || false == client.IsConnected())
        {
            log("not connected server. server[" + ServerAddress + ":" + relay_port + "]");
            return;
        }

		FlatBufferBuilder builder = new FlatBufferBuilder(1);
        if (false == client.Send(0, builder.SizedByteArray(), user_channel))
        {
            log("can't leave. disconnected server.");
        }
    }

    public void Close()
    {
        // Closes the socket but keeps the client object, so later connects reuse it; channel state
        // is left as it is.
        if (null == client)
        {
            log("not connected server.");
            return;
        }

        client.Close();
        log("disconnect server.");
    }

    public bool IsConnected()
    {
        // False when no client has been created yet.
        return ((null != client) && (true == client.IsConnected()));
    }

    public bool IsValidChannel(bool is_guild = false)
    {
        // Checks the chat string when is_guild is false and the guild string otherwise; null and
        // empty both count as not joined.
        return (false == is_guild) ? false == string.IsNullOrEmpty(joindChannel) : false == string.IsNullOrEmpty(joindGuildChannel);
    }
}
