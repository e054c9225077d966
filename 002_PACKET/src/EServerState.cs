/// <summary>
/// Server state carried by the /version reply (server_state) and handed on to
/// GameManager.OnGetCDNConfigFile, which reads 0 as down, -1 as a config error and any other
/// value as open.
/// </summary>
public enum EServerState
{
    Cdn_error = -1,
    Maintenance = 0,
    Ok = 1,
}
