/// <summary>
/// Server state carried by the /version reply (server_state) and handed on to
/// GameManager.OnGetCDNConfigFile.
/// </summary>
public enum EServerState
{
    Ok = 0,
    Maintenance = 1,
    Cdn_error = 2,
}
