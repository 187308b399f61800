/*
 * Chartboost options: status bar handling, ways a click can fail, and level types numbered 1 to 5,
 * leaving 0 unnamed.
 */
namespace ChartboostSDK { 

	public enum CBStatusBarBehavior
	{
		Ignore,
		RespectButtons,
		Respect
	}

	public enum CBClickError{
		UriInvalid,
		UriUnrecognized, //No Activity found to handle Intent
		AgeGateFailure, //An age gate was triggered and backed out of
		Internal
		};
	public enum CBLevelType
	{
		HIGHEST_LEVEL_REACHED = 1,
		CURRENT_AREA = 2,
		CHARACTER_LEVEL = 3,
		OTHER_SEQUENTIAL = 4,
		OTHER_NONSEQUENTIAL = 5
	}
}
