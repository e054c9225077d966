using UnityEngine;
using SendLogKit;
using SendLogLog;
using SendLogLogCollect;
using System.Net.Sockets;
using PaymentKit;
using Facebook.Unity;

/// <summary>
/// Has no members; the imported namespaces are not used here.
/// </summary>
public class CoreNetworkManager
{

}
