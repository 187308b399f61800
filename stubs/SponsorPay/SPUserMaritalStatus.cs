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
