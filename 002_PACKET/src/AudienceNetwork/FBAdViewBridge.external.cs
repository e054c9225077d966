/*
 * Internal ad view callbacks keyed by an int uniqueId, one adding an error string.
 */
namespace AudienceNetwork
{
	internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);
	internal delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);
}
