// Stands in for the SponsorPay (Fyber) ad plugin: its SPLogLevel enum (kept as the game carried it).
/*
 * SponsorPay log levels: Verbose is 0, rising to Off at 6.
 */
namespace SponsorPay{

	public enum SPLogLevel{
		Verbose,
		Debug,
		Info,
		Warn,
		Error,
		Fatal,
		Off
	}
}
