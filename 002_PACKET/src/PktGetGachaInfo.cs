/*
 * Requests gacha info without parameters; the only work is setting the path and decoding the reply
 * into response.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

public class PktGetGachaInfo : APIRequest  
{  
	public JsonGachaInfo response;  

	public PktGetGachaInfo()  
    {  
        this.uri = "/gacha/info";  
    }  
      
    public override void Parse(string json)  
    {  
		this.response = JsonConvert.DeserializeObject<JsonGachaInfo>( json );  
    }  
      
    public override IEnumerator HandleResponse(ApiClient client)  
    {
		yield break;
	}  
}
