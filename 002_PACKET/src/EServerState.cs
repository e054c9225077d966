/// <summary>
/// Server state carried by the /version reply (server_state) and handed on to
/// GameManager.OnGetCDNConfigFile, which reads 0 as down, -1 as a config error, 2 as the end of
/// service and any other value as open.
/// </summary>
public enum EServerState
{
    Cdn_error = -1,
    Maintenance = 0,
    Ok = 1,
    // The service has ended: the title shows the closing notice and signs nobody in.
    Closed = 2,
}
