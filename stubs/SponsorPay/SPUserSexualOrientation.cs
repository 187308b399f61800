// Stands in for the SponsorPay (Fyber) ad plugin: its SPUserSexualOrientation enum (kept as the game carried it).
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
