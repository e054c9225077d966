#region using

using System.Collections.Generic;

#endregion

#region 레이드추천
/// <summary>
///     Bulletin Board 등록된 글
/// </summary>
public class NestBoardInfo
{
    /// <summary>
    /// Post on a quest's board. QuestID is a long; QuestID values are typed long here.
    /// </summary>
    public string MessageID;
    public long QuestID;
    public string Text;
    public string Nickname;
    public PlayerKeyType PlayerID;
    public int ThumbUp;
    public int ThumbDn;
    public string CreatedAt;
    /// <summary>
    /// The JSON key is lowercase best; the field name must keep that casing.
    /// </summary>
    public bool best;
}

/// <summary>
///     게시판 메시지 리스트 반환
/// </summary>
public class JsonNestBoardList
{
    /// <summary>
    /// top and messages are separate lists, so one post may appear in both.
    /// </summary>
    public List<NestBoardInfo> top;
    public List<NestBoardInfo> messages;
}

/// <summary>
///     게시판 메시지 작성
/// </summary>
public class JsonNestBoardWrite : PacketBase
{
    /// <summary>
    /// Returns the created post.
    /// </summary>
    public NestBoardInfo message;
}

/// <summary>
///     게시판 메시지 '추천,비추천' 하기
/// </summary>
public class JsonNestBoardThumb : PacketBase
{
    /// <summary>
    /// Returns the post after the vote, so ThumbUp and ThumbDn can be replaced directly.
    /// </summary>
    public NestBoardInfo message;
}

/// <summary>
///     게시판 메시지 삭제하기
/// </summary>
public class JsonNestBoardDelect : PacketBase
{
    /// <summary>
    /// Returns only the id of the deleted post.
    /// </summary>
    public string delete_message_id;
}
#endregion

#region 길드채팅
/// <summary>
///     Bulletin Board 에 등록된 글
/// </summary>
public class GuildBoardInfo
{
    public string MessageID;
    public string GuildID;
    public string Text;
    public string Nickname;
    public PlayerKeyType PlayerID;
    public string CreatedAt;
}

/// <summary>
///     게시판 메시지 리스트 반환
/// </summary>
public class JsonGuildBoardList
{
    /// <summary>
    /// notice and messages are filled separately; derived packets reuse this shape so any board
    /// change returns the full lists.
    /// </summary>
    public List<GuildBoardInfo> notice;
    public List<GuildBoardInfo> messages;
}

/// <summary>
///     게시판 메시지 작성
/// </summary>
public class JsonGuildBoardWrite : JsonGuildBoardList
{
}

/// <summary>
///     게시판 메시지 삭제하기
/// </summary>
public class JsonGuildBoardDelete : JsonGuildBoardList
{
}

/// <summary>
/// Writing or copying a notice also returns the whole board.
/// </summary>
public class JsonGuildBoardNoticeWrite : JsonGuildBoardList
{
}

public class JsonGuildBoardNoticeCopy : JsonGuildBoardList
{
}
#endregion
