// Stand-in for the device store's in-app billing: it lists no products and answers every purchase unpaid.
using System;
using System.Collections.Generic;

namespace Store
{
    public class StoreProduct
    {
        public string Id;
        public string PriceText;
        public string CurrencyCode;
        public double Price;
    }

    public static class Billing
    {
        // Only a test sets this; the store answers unpaid otherwise.
        public static bool Paid;

        public static void RequestProducts(Action<List<StoreProduct>> onReceived)
        {
            onReceived(new List<StoreProduct>());
        }

        public static void Purchase(string productId, Action<bool> onAnswered)
        {
            Console.WriteLine("Store: purchase " + productId + (Paid ? " paid" : " unpaid"));
            onAnswered(Paid);
        }
    }
}
