/*
 * Internal contract with two calls: set a URL prefix and add a test device ID.
 */
namespace AudienceNetwork
{
	internal interface IAdSettingsBridge
	{
		void setUrlPrefix(string urlPrefix);
		void addTestDevice(string deviceID);
	}
}
