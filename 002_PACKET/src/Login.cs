/*
 * Logs in at /login by serializing the credentials and device details to a small JSON object,
 * passing it through CipherHelper.EncryptAES and sending the result as Payload next to the plain
 * UserID and Platform; the reply becomes the nested Response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public class Login : APIRequest
{
    public Login(string UserID, string Password, string DeviceType, string DeviceID, string DeviceInfo) : base()
	{
        uri = "/login";

        param["UserID"] = UserID;
		param["Platform"] = DeviceType;

        // The password appears only in this JSON body, which is handed to EncryptAES with UserID
        // and the key string; param never holds it directly.
        string requestBody = ToJson(UserID, Password, DeviceType, DeviceID, DeviceInfo);
        string secretKey = "<AES_SECRET_KEY>";

        param["Payload"] = CipherHelper.EncryptAES(requestBody, UserID, secretKey);
    }

    public string ToJson(string UserID, string Password, string DeviceType, string DeviceID, string DeviceInfo)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("UserID", UserID);
        dic.Add("Password", Password);
        dic.Add("DeviceType", DeviceType);
        dic.Add("DeviceID", DeviceID);
        dic.Add("DeviceInfo", DeviceInfo);

        string json = "{";
        List<string> list = new List<string>();

        foreach(KeyValuePair<string, string> pair in dic)
        {
            // Backslashes are doubled before quotes are escaped; in the other order, the backslash
            // added for a quote would itself be doubled. For example, a"b becomes a\"b, and a null
            // value is written as "".
            string value = pair.Value == null ? string.Empty : pair.Value.Replace("\\", "\\\\").Replace("\"", "\\\"");
            string str = string.Format("\"{0}\":\"{1}\"", pair.Key, value);
            list.Add(str);
        }
        json += string.Join(",", list.ToArray());
        json += "}";
        return json;
    }

    public override bool Validate(ApiClient client)
    {
        // Clears the client's cookie and then always reports the request as valid.
        client.ClearCookie();
        return true;
    }

    public override void Parse(string json)
	{
        response = JsonConvert.DeserializeObject<Response>(json);
    }

	public Response response;

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}

	public class Response
	{
		public PlayerKeyType GUID;
		public string UserID;
		public string AccountName;
		public string CurrentServerTime;
		public string GameServerUrl;
		public bool Tracking;
		public List<string> TrackingQuestIDs;
	}
};
