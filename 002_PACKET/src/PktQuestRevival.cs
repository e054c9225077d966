/*
 * Asks to revive characters during a quest, sending the revive type, chapter, quest, quest key and
 * whether an item is used. After the reply is parsed, ApplyPacketResponse copies the returned paid
 * and free cash and the item counts into the player data held by GameManager. It reads response
 * directly, so it must run only after Parse has filled it.
 */
using Newtonsoft.Json;
using System.Collections;

public class PktQuestRevival: APIRequest 
{
	public JsonQuestRevival response;
 
 	public PktQuestRevival( int chapterID, int questID, string questKey, string reviveType, bool useItem )  
    {  
        this.uri = "/quest/revivecharacter";  
		this.param["ReviveType"]	= reviveType;
		this.param["ChapterID"]		= chapterID.ToString();
		this.param["QuestID"]		= questID.ToString();
		this.param["QuestKey"]		= questKey;
		// bool.ToString gives "True" or "False".
		this.param["UseItem"]		= useItem.ToString();
    }  
      
    public override void Parse(string json)  
    { 
		this.response = JsonConvert.DeserializeObject<JsonQuestRevival>( json );  
    }  
      
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}

	public void ApplyPacketResponse()
	{
		GameManager.instance.playerData.UpdatePayCash( response.Cash );
		GameManager.instance.playerData.UpdateFreeCash( response.Free_cash );
		GameManager.instance.playerData.needToUpdate = true;
		
		// Only items the player already holds are updated; ids not found in the etc item data are
		// skipped, and a null ItemData list changes no items.
		if( response.ItemData != null )
		{
			for( int i = 0; i < response.ItemData.Count; ++i )
			{
				ItemData _itemData = GameManager.instance.playerData.GetEtcItemData( response.ItemData[i].ItemID );
				if( _itemData != null )
				{
					_itemData.itemCount = response.ItemData[i].ItemCount;
					GameManager.instance.playerData.SetEtcItemData( _itemData );
				}
			}
		}
	}
}
