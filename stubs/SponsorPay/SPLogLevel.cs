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
