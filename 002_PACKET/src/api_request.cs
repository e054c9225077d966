using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public abstract class APIRequest
{
    public string method = "POST";
    public string uri;
    public Dictionary<string, string> param = new Dictionary<string, string>();
    public string responseText;
    public string responseErrorText;
    public float timeout = 15.0f;
    public PacketBase baseRecvData;
    public bool hideToast;
    public JsonError error;
    public object _target;
    public bool triggerEvent = false;
    public ApiClient.OnRecvHandler onReceive;
    public ApiClient.OnRecvHandler onError;
    public bool activeIndicator = false;

    public abstract void Parse( string json );
    public abstract IEnumerator HandleResponse( ApiClient client );

    /// <summary>
    /// An empty or null error text counts as success.
    /// </summary>
    public bool IsError()
    {
        return !string.IsNullOrEmpty( responseErrorText );
    }

    // 2014.10.14 - 재전송의 대비를 위해서 APIRequest 에 저장했던 Recv Delegage 들을 비운다. 필요하다면  RetryAPIRequest() -> RetryAPIRequestCore() 에 새로 할당해줘야한다..
	public void ClearRecvDelegates()
	{
		onReceive = null;
		onError = null;
	}

    public virtual string host
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// api 호출의 반환이 오류일 때 아무런 처리도 하지 않는다면, 원인모를 무한채집을 만날 수 있으면, BufferedRequest 를 초기화해줘야 합니다.
    /// </summary>
    public virtual bool clearOnError
    {
        // True by default: an error response resets the buffered requests unless a subclass
        // overrides this.
        get { return true; }
    }

    /// <summary>
    /// Defaults to success with an empty error; the JSON is parsed only if it has a "success" key
    /// and a colon. Example: "[]" keeps success true.
    /// </summary>
    public void ParseBaseRecvData( string json )
    {
        baseRecvData = new PacketBase();
        baseRecvData.success = true;
        baseRecvData.err = string.Empty;
        // A response with no success field is treated as a success.
        if (json.Contains("success") && json.Contains(":"))
            baseRecvData = JsonConvert.DeserializeObject<PacketBase>( json );
    }

    /// <summary>
    /// 응답을 받고 올바른 응답인지 검사할때 사용합니다. 추상메쏘드를 만들고 응답을 상속받아 처리합니다.
    /// 예: 가챠요청 API 를 받아 API 를 받은 시간과 인벤토리 시간을 비교 하는 경우. 인벤토리 응답보다 가후에 응답을 받아 인벤토리 시간이 더 최신시로 비교 되도록 한다.
    /// </summary>
    public virtual bool Validate( ApiClient client )
    {
        return true;
    }

    public void SetError( string message )
    {
        // Always uses the "Warning" category.
        error = new JsonError( "Warning", message );
    }

    public virtual IEnumerator HandleError( ApiClient client )
    {
        yield break;
    }
}

public class BufferedRequestInfo
{
    public bool hasError;
    public bool networkError;
    public bool sessionError;
    public bool accessTokenExpired;
}
