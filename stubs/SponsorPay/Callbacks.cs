// Stands in for the SponsorPay (Fyber) ad plugin: its callback types (kept as the game carried them).
/*
 * SponsorPay callback signatures: request results pass an offers-available flag, failures and
 * closes pass text, and others pass a SuccessfulCurrencyResponse, a RequestError, or a coin delta
 * with a transaction ID. The using directive lets String resolve; it is the same type as string.
 */
using System;

namespace SponsorPay {

	public delegate void BrandEngageRequestResponseReceivedHandler(bool offersAvailable);
	public delegate void BrandEngageRequestErrorReceivedHandler(String message);
	public delegate void InterstitialRequestResponseReceivedHandler(bool offersAvailable);
	public delegate void InterstitialRequestErrorReceivedHandler(String message);
	public delegate void InterstitialStatusCloseHandler(string closeReason);
	public delegate void InterstitialStatusErrorHandler(string message);
	public delegate void BrandEngageResultHandler(String message);
    public delegate void OfferWallResultHandler(String message);
	public delegate void SuccessfulCurrencyResponseReceivedHandler(SuccessfulCurrencyResponse response);
	public delegate void ErrorHandler(RequestError error);
	public delegate void NativeExceptionHandler(String message);
	public delegate void DeltaOfCoinsResponseReceivedHandler(double deltaOfCoins,String transactionId);
}
