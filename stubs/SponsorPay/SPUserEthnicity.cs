// Stands in for the SponsorPay (Fyber) ad plugin: its SPUserEthnicity enum (kept as the game carried it).
/*
 * SponsorPay user ethnicity values; other is last here, at 8.
 */
namespace SponsorPay{
	
	public enum SPUserEthnicity{
		asian,
		black,
		hispanic,
		indian,
		middle_eastern,
		native_american,
		pacific_islander,
		white,
		other
	}
}
