/*
 * Interstitial ad callback signatures: one takes an error string, one takes nothing.
 */
namespace AudienceNetwork
{
	public delegate void FBInterstitialAdBridgeErrorCallback(string error);
	public delegate void FBInterstitialAdBridgeCallback();
}
