/*
 * Three ad sizes; BANNER_HEIGHT_50 is 0 and so the default.
 */
namespace AudienceNetwork
{
	public enum AdSize
	{
		BANNER_HEIGHT_50,
		BANNER_HEIGHT_90,
		RECTANGLE_HEIGHT_250
	}
}
