/*
 * Ad view callback signatures: one takes an error string, one takes nothing.
 */
namespace AudienceNetwork
{
	public delegate void FBAdViewBridgeErrorCallback(string error);
	public delegate void FBAdViewBridgeCallback();
}
