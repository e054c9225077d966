/*
 * Shows one chat channel as a button, with the status colour and label text chosen from the
 * channel's player count. ChannelData pairs the channel index with that count.
 */
using UnityEngine;

public class ChannelData
{
	public int index;
	public int playerCount;

	public ChannelData()
	{
	}

	public ChannelData(int _index, int _count)
	{
		index = _index;
		playerCount = _count;
	}
}

public class UIChannelBtn : MonoBehaviour
{
	public UILabel channelNameLabel;
	public UISprite channelSprite;

	ChannelData _channelData = new ChannelData();

	string _chatChannelString = string.Empty;
	string _chatFullString = string.Empty;
	string _chatCongestionString = string.Empty;
	string _chatSmoothString = string.Empty;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Fills each string key once, on the first update, leaving keys that are already set
	/// untouched.
	/// </summary>
	void Init()
	{
		if( string.IsNullOrEmpty(_chatChannelString) )
			_chatChannelString = "GameUI_Common_Chat_Channel"; //채널

		if(string.IsNullOrEmpty(_chatFullString) )
			_chatFullString = "GameUI_Common_Chat_Full";		//포화

		if(string.IsNullOrEmpty(_chatCongestionString) )
			_chatCongestionString = "GameUI_Common_Chat_Congestion";	//혼잡

		if(string.IsNullOrEmpty(_chatSmoothString) )
			_chatSmoothString = "GameUI_Common_Chat_Smooth";		//원활
	}

	public ChannelData GetChannelData()
	{
		return _channelData;
	}

	public void UpdateChannelData(ChannelData data)
	{
		Init ();
		_channelData = data;

		string statusString = string.Empty;
		string statusColorString = "[FFFFFF]";
		Color color = Color.white;

		// Under 400 players is smooth, 400 to 799 is congested, and 800 or more is full, so 650
		// players gives the congested yellow.
		if (_channelData.playerCount < 400)
		{
			color = Color.green;
			statusString = _chatSmoothString;			//원할
			statusColorString = "[70FF4C]";

		}
		else if (_channelData.playerCount < 800)
		{
			color = Color.yellow;
			statusString = _chatCongestionString;		//혼잡
			statusColorString = "[4C9FFF]";
		}
		else
		{
			color = Color.red;
			statusString = _chatFullString;		//포화
			statusColorString = "[FF0000]";
		}

		channelSprite.color = color;

		// The name label is optional; only the sprite colour is set when it is missing.
		if( channelNameLabel )
		{
			string channelString = TableManager.instance.GetStringData("GameUI_Chatting_Channel"); //채널
			// The status key is passed as the text tag, followed by the channel format, the colour
			// tag, the index and the localized status text.
			channelNameLabel.SetTextTag(statusString, channelString, statusColorString, _channelData.index, TableManager.instance.GetStringData(statusString) );
		}
	}
}
