/// <summary>
/// Holds the delegate type of the log hooks (MetaNetworkManager.Log, RelayClient.log,
/// PaymentKitManager.Log, GLog.Debug.*).
/// </summary>
public class GameLogHandler
{
    public delegate void LogFunction(string message);
}
