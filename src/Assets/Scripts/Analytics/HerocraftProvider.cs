/*
 * Reports purchases, location start and end, shop visits, shown ads, resource changes and a daily
 * coin balance to the SDK tracker as an event name plus one text of key=value pairs. Each public
 * event builds a dictionary, often seeded with the shared location parameters, and hands it to one
 * formatter that escapes separators and joins the pairs. The balance event runs on Start and on
 * every resume and sends at most once per calendar day, keeping the last day in PlayerPrefs.
 */
using HeroCraftSDK;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Assets.Scripts.Analytics
{
    public class HerocraftProvider : MonoBehaviour
    {
        #region Enums

        public enum ResourceFlowTypes
        {
            Source,
            Sink
        }

        #endregion

        #region Worker methods

        private void Start()
        {
            BalanceEvent();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                BalanceEvent();
            }
        }

        #endregion

        #region Events

        public void PurchaseEvent(string itemId, double itemPrice, string currency)
        {
            var parameters = new Dictionary<string, string>
            {
                {"item_id", itemId},
                {"item_price", itemPrice.ToString(CultureInfo.InvariantCulture)},
                {"currency", currency}
            };
            SendEvent("purchase_item", parameters);
        }

        public void LocationStartEvent(MapLocationInfo location)
        {
            var parameters = GetLocationParameters(location);
            SendEvent("location_start", parameters);
        }

        public void LocationEndEvent(MapLocationInfo location, string endResult)
        {
            LocationEndEvent(location, endResult, new Dictionary<string, string>());
        }

        /// <summary>
        /// Extra keys are lowercased before they are added, and Dictionary.Add throws on a repeated
        /// key, so an extra named "Location_Result" or "episode_id" collides with a key already set
        /// here.
        /// </summary>
        public void LocationEndEvent(MapLocationInfo location, string endResult, Dictionary<string, string> extraParameters)
        {
            var parameters = GetLocationParameters(location);
            parameters.Add("location_result", endResult);
            foreach (KeyValuePair<string, string> kv in extraParameters)
            {
                parameters.Add(kv.Key.ToLowerInvariant(), kv.Value);
            }
            SendEvent("location_end", parameters);
        }

        public void ShopOpenEvent(string shopId)
        {
            SendEvent("shop_open", "shop_id", shopId);
        }

        public void AdsShownEvent()
        {
            SendEvent("ads_shown");
        }

        /// <summary>
        /// Sends the reason and one pair whose key is the lowercased currency name, such as
        /// coins=50 for 50 of a currency named Coins, plus the three location pairs when a location
        /// is given.
        /// </summary>
        public void ResourceEvent(ResourceFlowTypes flowType, string reason, GameData.ResourceCurrencies currency, int amount, MapLocationInfo location = null)
        {
            var parameters = new Dictionary<string, string>
            {
                {"reason", reason},
                {currency.ToString().ToLowerInvariant(), amount.ToString(CultureInfo.InvariantCulture)}
            };
            if (location != null)
            {
                var locationParameters = GetLocationParameters(location);
                foreach (var kv in locationParameters)
                {
                    parameters.Add(kv.Key, kv.Value);
                }
            }

            var eventName = string.Empty;
            // Source maps to resource_reward and Sink maps to resource_gain; any other value
            // leaves the name empty.
            switch (flowType)
            {
                case ResourceFlowTypes.Source:
                    eventName = "resource_reward";
                    break;
                case ResourceFlowTypes.Sink:
                    eventName = "resource_gain";
                    break;
                default:
                    break;
            }
            SendEvent(eventName, parameters);
        }

        private void BalanceEvent()
        {
            var key = "Analytics.LastBalanceSent";
            var lastSent = PlayerPrefs.GetString(key, string.Empty);
            var lastSendDate = DateTime.MaxValue;
            // A missing or unreadable stored value makes the parse fail, which counts as never
            // sent; the date is written and read with the invariant culture so the text reads back
            // the same under any device locale.
            var isCorrectPrevDate = DateTime.TryParse(lastSent, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastSendDate);

            var today = DateTime.Today;
            // Sends when nothing valid is stored or today is later than the stored day: a stored
            // yesterday sends, a stored today skips, and a stored day later than today skips until
            // that day has passed.
            if ((isCorrectPrevDate && today > lastSendDate)
                || !isCorrectPrevDate)
            {
                SendEvent("balance", "coins", GamePlayer.Instance.Coins.ToString(CultureInfo.InvariantCulture));
                PlayerPrefs.SetString(key, today.ToString(CultureInfo.InvariantCulture));
            }
        }

        private void SendEvent(string eventName)
        {
            HeroCraftSDK.API.Analytics.Track(eventName, null);
        }

        private void SendEvent(string eventName, string key, string value)
        {
            SendEvent(eventName, new Dictionary<string, string>() { { key, value } });
        }

        /// <summary>
        /// Writes each pair as key=value followed by a comma and then removes the final comma, so
        /// item_id "a=b" and currency "USD" give "item_id=a_b,currency=USD"; the escaping keeps =
        /// and , free to act as separators.
        /// </summary>
        private void SendEvent(string eventName, Dictionary<string, string> parameters)
        {
            var sb = new StringBuilder();
            foreach (var parameter in parameters)
            {
                sb.AppendFormat("{0}={1},", ReplaceSeparatorsSymbols(parameter.Key), ReplaceSeparatorsSymbols(parameter.Value));
            }
            sb = sb.Remove(sb.Length - 1, 1);
            HeroCraftSDK.API.Analytics.Track(eventName, sb.ToString());
        }

        private Dictionary<string, string> GetLocationParameters(MapLocationInfo location)
        {
            // Prefers the English episode and location names and falls back to their text ids when
            // the English name is empty; a location with no episode reports an empty episode id.
            var episode = location.Episode != null ? (string.IsNullOrEmpty(location.Episode.EnglishName) ? location.Episode.NameTextId : location.Episode.EnglishName) : string.Empty;
            var locationId = string.IsNullOrEmpty(location.LocationEnglishName) ? location.Id : location.LocationEnglishName;

            return new Dictionary<string, string>
            {
                {"episode_id", episode},
                {"location_id", locationId},
                {"location_number", location.Progress.ToString(CultureInfo.InvariantCulture)}
            };
        }

        private string ReplaceSeparatorsSymbols(string input)
        {
            var separators = new char[] { '=', ',' };
            var replacement = '_';
            foreach (var separator in separators)
            {
                input = input.Replace(separator, replacement);
            }
            return input;
        }

        #endregion
    }
}
