/*
 * Declares an empty public class with no fields, methods or base type.
 */
using UnityEngine;
using System.Net.Sockets;

public class CoreNetworkManager
{

}
