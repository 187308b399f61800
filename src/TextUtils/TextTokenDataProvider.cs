using System;
using System.Collections.Generic;
using UnityEngine;

namespace TextUtils
{
    /// <summary>
    /// One initial token of a TextTokenManager: a plain value, or a data provider that gives the
    /// token's text and tells when it changes.
    /// </summary>
    [Serializable]
    public class TokenIdValueDescriptor
    {
        public enum DataType
        {
            Simple,
            DataProvider
        }

        public string tokenId;
        public object tokenValue;
        public DataType dataType;
    }

    /// <summary>
    /// A source of token values; a subclass gives the values and calls TokenChanged when one changes.
    /// </summary>
    public abstract class TextTokenDataProvider : MonoBehaviour
    {
        private readonly Dictionary<string, Action<string>> m_listeners = new Dictionary<string, Action<string>>();

        public abstract string GetTokenValue(string tokenId);

        public void SubscribeOnTokenChanged(Action<string> onChanged, string tokenId)
        {
            Action<string> listeners;
            m_listeners.TryGetValue(tokenId, out listeners);
            m_listeners[tokenId] = listeners + onChanged;
        }

        public void UnsubscribeOnTokenChanged(Action<string> onChanged, string tokenId)
        {
            Action<string> listeners;
            if (m_listeners.TryGetValue(tokenId, out listeners))
            {
                m_listeners[tokenId] = listeners - onChanged;
            }
        }

        protected void TokenChanged(string tokenId)
        {
            Action<string> listeners;
            if (m_listeners.TryGetValue(tokenId, out listeners) && listeners != null)
            {
                listeners(tokenId);
            }
        }
    }
}
