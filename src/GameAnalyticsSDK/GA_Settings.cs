/*
 * GAPlatform starts with None, so its numbers differ from GAPlatformSignUp's.
 */
namespace GameAnalyticsSDK
{
	public enum GAPlatform
	{
		None,
		iOS,
		Android
	}

	public enum GAPlatformSignUp
	{
		iOS,
		Android
	}
}
