/*
 * SponsorPay user orientation values; unknown is last, at 3, not 0.
 */
namespace SponsorPay{
	
	public enum SPUserSexualOrientation{
		straight,
		bisexual,
		gay,
		unknown
	}
}
