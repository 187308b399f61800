// Stands in for the SponsorPay (Fyber) ad plugin: its SPUserMaritalStatus enum (kept as the game carried it).
/*
 * SponsorPay user marital status values, numbered 0 to 4 in order.
 */
namespace SponsorPay{
	
	public enum SPUserMaritalStatus{
		single,
		relationship,
		married,
		divorced,
		engaged
	}
}
