/*
 * The game's front to the store's in-app billing: relays the products' prices and the purchase
 * answers, and reports each paid purchase to the analytics providers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PaymentManager : MonoBehaviour
{
    /// <summary>
    /// A price entry built from the store's product reply.
    /// </summary>
    public class ProductInfo
    {
        public string ProductName;
        public string PriceText;
        public string CurrencyCode;
        public double Price;
    }

    /// <summary>
    /// Set by the first instance to wake; a later one only logs an error and is not registered.
    /// </summary>
    private static PaymentManager s_instance;
    /// <summary>
    /// Empty until the first product reply arrives, then replaced by each new reply.
    /// </summary>
    private List<ProductInfo> m_products = new List<ProductInfo>();

    public static PaymentManager Instance { get { return s_instance; } }

    /// <summary>
    /// Gives the product id and whether it was paid; it is raised for failed purchases too.
    /// </summary>
    public event Action<string, bool> PurchaseCompleted;
    public event Action<List<ProductInfo>> ProductsInfoReceived;

    private void Awake()
    {
        if (s_instance)
        {
            Debug.LogError("Attempt to initialize singleton " + name + " second time.");
        }
        else
        {
            s_instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void RequestProductsInfo()
    {
        Store.Billing.RequestProducts(products =>
        {
            // ProductName holds the store's product id, which the shop dialogs look prices up by
            m_products = products.ConvertAll(p => new ProductInfo { ProductName = p.Id, PriceText = p.PriceText, CurrencyCode = p.CurrencyCode, Price = p.Price });
            if (ProductsInfoReceived != null)
            {
                ProductsInfoReceived(m_products);
            }
        });
    }

    /// <summary>
    /// itemType and shopId reach only the GameAnalytics report.
    /// </summary>
    public void PurchaseProduct(string productId, string itemType, string shopId)
    {
        Store.Billing.Purchase(productId, paid =>
        {
            if (paid)
            {
                ProductInfo info = m_products.Find(p => p.ProductName == productId);
                // A product missing from the last price list is reported with price 0 and an empty
                // currency.
                double price = info == null ? 0 : info.Price;
                string currency = info == null ? string.Empty : info.CurrencyCode;
                AnalyticsManager.Instance.Herocraft.PurchaseEvent(productId, price, currency);
                AnalyticsManager.Instance.GameAnalytics.PurchaseEvent(productId, price, currency, itemType, shopId);
                AnalyticsManager.Instance.MobileAppTracking.PurchaseEvent(productId, price, currency);
            }
            if (PurchaseCompleted != null)
            {
                PurchaseCompleted(productId, paid);
            }
        });
    }
}
