/*
 * Internal native ad callbacks keyed by an int uniqueId, one adding an error string.
 */
namespace AudienceNetwork
{
	internal delegate void FBNativeAdBridgeExternalCallback(int uniqueId);
	internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);
}
