/*
 * Native ad callback signatures: a bool success result, an error string, or nothing.
 */
namespace AudienceNetwork
{
	public delegate void FBNativeAdHandlerValidationCallback(bool success);
	public delegate void FBNativeAdBridgeErrorCallback(string error);
	public delegate void FBNativeAdBridgeCallback();
}
