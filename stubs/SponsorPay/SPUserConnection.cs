// Stands in for the SponsorPay (Fyber) ad plugin: its SPUserConnection enum (kept as the game carried it).
/*
 * SponsorPay user connection type: wifi is 0, three_g is 1.
 */
namespace SponsorPay{
	
	public enum SPUserConnection{
		wifi,
		three_g
	}
}
