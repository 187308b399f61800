// Stands in for the SponsorPay (Fyber) ad plugin: its SPUserGender enum (kept as the game carried it).
/*
 * SponsorPay user gender values: male 0, female 1, other 2.
 */
namespace SponsorPay{
	
	public enum SPUserGender{
		male,
		female,
		other
	}
}
