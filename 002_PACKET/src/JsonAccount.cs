#region using

using System.Collections.Generic;

#endregion

/// <summary>
///     UDID 인증
/// </summary>
public class JsonGAuthUDID
{
    /// <summary>
    /// Snake_case fields follow the auth service's JSON keys.
    /// </summary>
    public string device_id;
    public string secret_key;
    public string platform;
}

/// <summary>
///     신규 UDID 발급
/// </summary>
public class JsonGAuthRegister
{
    public string device_id;
}

/// <summary>
///     신규 계정생성
/// </summary>
public class JsonGAuthAccessToken
{
    public string access_token;
    public string expires_in;
}

/// <summary>
///     인증 코드 발급
/// </summary>
public class JsonGAuthPassCode
{
    public string passcode;
    /// <summary>
    /// Typed as long here, while JsonGAuthAccessToken.expires_in is a string; each must match what
    /// its endpoint sends.
    /// </summary>
    public long expires_in;
}

/// <summary>
///     UDID 변경
/// </summary>
public class JsonGAuthMigrate
{
    /// <summary>
    /// Device id being replaced by the current one.
    /// </summary>
    public string old_device_id;
}

/// <summary>
///     회원 탈퇴
/// </summary>
public class JsonGAuthDevice
{
    public string secret_key;
    public string device_id;
}

#region ID 찾기기능 (인증메일 전송)

/// <summary>
///     검증메일 발송
/// </summary>
public class JsonGAuthEmailRegist
{
    /// <summary>
    /// Email auth responses report failure through error_code and error_message, not success and
    /// err.
    /// </summary>
    public string error_code;
    public string error_message;
}

/// <summary>
///     계정복구 기능 지원용 UDID 변경
/// </summary>
public class JsonGAuthEmailMigrate
{
    public string old_device_id;
    public string error_code;
    public string error_message;
    /// <summary>
    /// trial_counter and expires_in are returned together with any error.
    /// </summary>
    public int trial_counter;
    public int expires_in;
}

/// <summary>
///     회원 탈퇴
/// </summary>
public class JsonGAuthEmailDevice
{
    public string secret_key;
    public string device_id;
    public string error_code;
    public string error_message;
    public int trial_counter;
    public int expires_in;
}
#endregion

#region ID 찾기기능 (이메일 확인용)

/// <summary>
///     검증메일 발송
/// </summary>
public class JsonGAuthEmailRegistered
{
    public string email;
    public string error_code;
    public string error_message;
}
#endregion

#region 청소년 보호법

public class JsonGAcctSetAge
{
    /// <summary>
    /// Age-setting response: event names, an rs result code and the server time as a string.
    /// </summary>
    public List<string> events;
    public int rs;
    public string CurrentServerTime;
}

public class JsonGAcctLimit
{
    /// <summary>
    /// Carried as a string, not a bool.
    /// </summary>
    public string CanCharge;
    public List<string> events;
    public int rs;
    public string CurrentServerTime;
}

#endregion
