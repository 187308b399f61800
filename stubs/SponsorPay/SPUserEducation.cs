// Stands in for the SponsorPay (Fyber) ad plugin: its SPUserEducation enum (kept as the game carried it).
/*
 * SponsorPay user education levels, numbered in order from other at 0.
 */
namespace SponsorPay{
	
	public enum SPUserEducation{
		other,
		none,
		high_school,
		in_college,
		some_college,
		associates,
		bachelors,
		masters,
		doctorate
	}
}
