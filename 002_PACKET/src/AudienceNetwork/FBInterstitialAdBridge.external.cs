/*
 * Internal interstitial callbacks keyed by an int uniqueId, one adding an error string.
 */
namespace AudienceNetwork
{
	internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
	internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);
}
