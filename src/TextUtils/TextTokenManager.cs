/*
 * Maps token strings to values and substitutes them into text, keeping the resolved strings
 * current. Each manager stores its tokens in TokenDataStorage entries, whose values are either
 * plain objects or TokenDataWrapper objects that forward change notices from a
 * TextTokenDataProvider. ResolverForString builds a TextTokenResolverImpl that splits the input
 * into literal and token pieces using this manager and the global instance, and subscribes to each
 * token it uses and to token additions. When values change, appear or disappear, the resolver
 * raises onProcessedStringChanged. Listeners are held through weak references, so a resolver that
 * nothing else keeps stays subscribed only until it is collected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

namespace TextUtils
{
	public class TextTokenManager : MonoBehaviour
	{
		/// <summary>
		/// When set, Awake tries to register this manager as the single global instance.
		/// </summary>
		[SerializeField]
		bool globalInstance;

		[SerializeField]
		[HideInInspector]
		public TokenIdValueDescriptor[] m_initialTokenValues;

		private static TextTokenManager s_instance;

		/// <summary>
		/// Keys are the literal substrings searched for in text, so a token id matches exactly as
		/// written.
		/// </summary>
		Dictionary<string, TokenDataStorage> m_tokens = new Dictionary<string, TokenDataStorage>();

		private class TokenDataStorage
		{
			string m_tokenId;
			object m_value;

			public TokenDataStorage(string tokenId, object value)
			{
				m_tokenId = tokenId;
				m_value = value;
			}

			public string TokenId
			{
				get
				{ 
					return m_tokenId;
				}
			}
			public object GetValue()
			{
				return m_value;
			}
			public void SetValue(TextTokenManager provider, object value)
			{
				// The value is stored before listeners are notified, so any listener that reads it
				// back gets the new value.
				m_value = value;
				CallListeners(value, provider);
			}
			/// <summary>
			/// Used when a wrapped provider's value changes while the stored object stays the same.
			/// Listeners receive the same wrapper and rebuild from its ToString.
			/// </summary>
			public void ValueResultUpdated(TextTokenManager provider)
			{
				CallListeners(m_value, provider);
			}

			List<WeakReference> m_paramChangedListeners = new List<WeakReference>();

			public void AddListener(TextTokenResolverImpl tokenResolver)
			{
				lock (this)
				{
					if (!ContainsListener(tokenResolver))
						m_paramChangedListeners.Add(new WeakReference(tokenResolver, false));
					RemoveDeadRefrences();
				}
			}
			public void RemoveListener(TextTokenResolverImpl tokenResolver)
			{
				lock (this)
				{
					int index = FindListener(tokenResolver);
					if (index >= 0)
						m_paramChangedListeners.RemoveAt(index);
					RemoveDeadRefrences();
				}
			}
			bool ContainsListener(TextTokenResolverImpl tokenResolver)
			{
				foreach (WeakReference rf in m_paramChangedListeners)
				{
					if (rf.IsAlive && rf.Target == tokenResolver)
						return true;
				}
				return false;
			}
			int FindListener(TextTokenResolverImpl tokenResolver)
			{
				for (int i = 0; i < m_paramChangedListeners.Count; i++)
				{
					if (m_paramChangedListeners[i].IsAlive && m_paramChangedListeners[i].Target == tokenResolver)
						return i;
				}
				return -1;
			}
			void RemoveDeadRefrences()
			{
				int i = 0;
				while (i < m_paramChangedListeners.Count)
				{
					if (m_paramChangedListeners[i].IsAlive)
						++i;
					else
						m_paramChangedListeners.RemoveAt(i);
				}
			}

			void CallListeners(object value, TextTokenManager provider)
			{
				lock (this)
				{
					int i = 0;
					while (i < m_paramChangedListeners.Count)
					{
						// Target is null once the resolver has been collected. Its entry is
						// removed in place, and i is not advanced because the next entry shifts
						// into slot i.
						var rslv = m_paramChangedListeners[i].Target as TextTokenResolverImpl;
						if (rslv != null)
						{
							rslv.TokenChanged(provider, m_tokenId, value);
							++i;
						}
						else
							m_paramChangedListeners.RemoveAt(i);
					}
				}
			}
			public void CallListenersOnRemove(TextTokenManager provider)
			{
				// Called after the token has left the manager, so each resolver can fall back to
				// the global provider or to the raw text.
				foreach (WeakReference rf in m_paramChangedListeners)
				{
					var rslv = rf.Target as TextTokenResolverImpl;
					if (rslv != null)
						rslv.TokenRemoved(provider, m_tokenId);
				}
			}
		}

		private class TokenDataWrapper
		{

			TextTokenDataProvider m_tokenDataProvider;
			/// <summary>
			/// Held weakly so this wrapper does not keep its manager alive.
			/// </summary>
			System.WeakReference m_managerWeak;
			TokenIdValueDescriptor m_valueDescriptor;

			public TokenDataWrapper(TextTokenManager manager, TokenIdValueDescriptor valueDescriptor)
			{
				m_managerWeak = new System.WeakReference(manager);
				m_valueDescriptor = valueDescriptor;
				// A non-simple descriptor must hold a TextTokenDataProvider, or this cast throws
				// InvalidCastException.
				m_tokenDataProvider = (TextTokenDataProvider)valueDescriptor.tokenValue;
				m_tokenDataProvider.SubscribeOnTokenChanged(OnTokenChanged, valueDescriptor.tokenId);
			}

			public void Destroy()
			{
				m_tokenDataProvider.UnsubscribeOnTokenChanged(OnTokenChanged, m_valueDescriptor.tokenId);
				m_tokenDataProvider = null;
				m_valueDescriptor = null;
				m_managerWeak = null;
			}

			void OnTokenChanged(string tokenId)
			{
				TextTokenManager manager = (TextTokenManager)m_managerWeak.Target;
				if (manager != null)
					manager.TokenValueChanged(tokenId);
			}

			/// <summary>
			/// Resolvers insert a value by calling ToString, so a wrapper always yields the
			/// provider's current value for its token id.
			/// </summary>
			public override string ToString()
			{
				return m_tokenDataProvider.GetTokenValue(m_valueDescriptor.tokenId);
			}
		}

		protected class TextTokenResolverImpl : TextTokenResolver
		{
			private string m_inputString;
			private string m_processedString;

			/// <summary>
			/// The local provider is this manager when it is not the global one. Either reference
			/// may be null.
			/// </summary>
			TextTokenManager m_localProvider;
			TextTokenManager m_globalProvider;

			private class ParsedListElement : IComparable<ParsedListElement>
			{
				string m_srcString;
				TextTokenManager m_provider;
				int m_srcFirstIndex;
				int m_srcLastIndex;

				object m_value;
				string m_subString;

				public ParsedListElement(TextTokenManager provider, string srcString, int firstIndex, int lasIndex)
				{
					m_provider = provider;
					m_srcString = srcString;
					m_srcFirstIndex = firstIndex;
					m_srcLastIndex = lasIndex;

					m_subString = m_srcString.Substring(m_srcFirstIndex, m_srcLastIndex - m_srcFirstIndex + 1);
				}

				public int StartIndex
				{
					get
					{
						return m_srcFirstIndex;
					}
				}
				public int EndIndex
				{
					get
					{
						return m_srcLastIndex;
					}
				}
				public TextTokenManager Provider
				{
					get
					{
						return m_provider;
					}
					set
					{
						m_provider = value;
					}
				}
				public int CompareTo(ParsedListElement other)
				{
					// Sorts by start index ascending, and at equal starts the longer match comes
					// first. For example, "{a}" at 3..5 and "{ab}" at 3..6 put "{ab}" first, so
					// the overlap pass keeps the longer match.
					return m_srcFirstIndex != other.m_srcFirstIndex ? m_srcFirstIndex - other.m_srcFirstIndex : other.m_srcLastIndex - m_srcLastIndex;
				}

				public string Substring
				{
					get { return m_subString; }
				}

				public object Value
				{
					get { return m_value; }
					set { m_value = value; }
				}

				/// <summary>
				/// Token pieces that have a value render that value's ToString. Literal pieces, and
				/// tokens without a value, render their source text.
				/// </summary>
				public string StringValue()
				{
					if (m_value != null)
						return m_value.ToString();
					return m_subString;
				}
			}
			private List<ParsedListElement> parsedList;

			public TextTokenResolverImpl(TextTokenManager provider, TextTokenManager globalProvider, string inputString)
			{
				m_inputString = inputString;

				m_localProvider = provider;
				if (m_localProvider)
					m_localProvider.SubcribeOnTokenAdded(this);

				m_globalProvider = globalProvider;
				if (m_globalProvider)
					m_globalProvider.SubcribeOnTokenAdded(this);

				ReparceString(false);
			}

			void ReparceString(bool callStringObserver)
			{
				// Old change subscriptions are dropped before the piece list is rebuilt, so
				// repeated parses do not keep stale subscriptions.
				if (parsedList != null)
				{
					foreach (ParsedListElement e in parsedList)
					{
						if (e.Provider != null)
							e.Provider.UnsubcribeOnTokenChange(this, e.Substring);
					}
				}
				parsedList = new List<ParsedListElement>();

				if (m_inputString.Length == 0)
				{
					m_processedString = string.Empty;
					if (callStringObserver)
						CallStringEvent(m_processedString);
					return;
				}

				List<ParsedListElement> toProcess = new List<ParsedListElement>();

				Dictionary<string, TextTokenManager> activeTokens = new Dictionary<string, TextTokenManager>();

				// Global tokens are added first and local ones overwrite them, so a token defined
				// in both managers resolves to the local one.
				if (m_globalProvider != null)
				{
					foreach (string token in m_globalProvider.TokensCollection)
						activeTokens.Add(token, m_globalProvider);
				}

				if (m_localProvider != null)
				{
					foreach (string token in m_localProvider.TokensCollection)
						activeTokens[token] = m_localProvider;
				}

				foreach (KeyValuePair<string, TextTokenManager> tokenInfo in activeTokens)
				{
					// Collects every non-overlapping occurrence of each token, resuming the search
					// one character past the end of each match.
					int startIndex = m_inputString.IndexOf(tokenInfo.Key);
					while (startIndex >= 0)
					{
						int endIndex = startIndex + tokenInfo.Key.Length - 1;
						ParsedListElement element = new ParsedListElement(tokenInfo.Value, m_inputString, startIndex, endIndex);
						toProcess.Add(element);
						startIndex = m_inputString.IndexOf(tokenInfo.Key, endIndex + 1);
					}
				}

				toProcess.Sort();
				// A match that starts inside the one before it (the longer one first at the same start) is dropped.
				for (int i = 1; i < toProcess.Count; ++i)
				{
					// After a removal, i is stepped back so the next element is compared with the
					// kept predecessor.
					if (toProcess[i].StartIndex <= toProcess[i - 1].EndIndex)
						toProcess.RemoveAt(i--);
				}

				if (toProcess.Count == 0)
				{
					// With no token matches, the piece list stays empty and the output is the
					// input unchanged. A later TokenAdded then finds no matching piece and
					// reparses.
					m_processedString = m_inputString;
				}
				else
				{
					// Literal gaps before the first token, between tokens and after the last token
					// become pieces with no provider, so joining all pieces in order rebuilds the
					// whole string. For example, "Hi {n}!" with token "{n}" yields "Hi ", "{n}"
					// and "!".
					if (toProcess[0].StartIndex > 0)
					{
						ParsedListElement element = new ParsedListElement(null, m_inputString, 0, toProcess[0].StartIndex - 1);
						parsedList.Add(element);
					}
					for (int i = 0; i < toProcess.Count; ++i)
					{
						parsedList.Add(toProcess[i]);
						if (i < toProcess.Count - 1)
						{
							if (toProcess[i].EndIndex + 1 < toProcess[i + 1].StartIndex)
							{
								ParsedListElement element = new ParsedListElement(null, m_inputString, toProcess[i].EndIndex + 1, toProcess[i + 1].StartIndex - 1);
								parsedList.Add(element);
							}
						}
						else if (toProcess[i].EndIndex + 1 < m_inputString.Length)
						{
							ParsedListElement element = new ParsedListElement(null, m_inputString, toProcess[i].EndIndex + 1, m_inputString.Length - 1);
							parsedList.Add(element);
						}
					}
					foreach (ParsedListElement e in parsedList)
					{
						if (e.Provider != null)
						{
							e.Value = e.Provider.GetTokenValue(e.Substring);
							e.Provider.SubcribeOnTokenChange(this, e.Substring);
						}
					}

					BuildOutString();
				}
				if (callStringObserver)
					CallStringEvent(m_processedString);
			}

			void BuildOutString()
			{
				StringBuilder sb = new StringBuilder();
				foreach (var element in parsedList)
				{
					sb.Append(element.StringValue());
				}
				m_processedString = sb.ToString();
			}

			/// <summary>
			/// Every matching piece is updated, and the string is rebuilt and the event raised once
			/// per matching piece. A token that appears twice therefore fires twice.
			/// </summary>
			public void TokenChanged(TextTokenManager provider, string tokenId, object value)
			{
				foreach (var element in parsedList)
				{
					if (element.Provider == provider && element.Substring == tokenId)
					{
						element.Value = value;
						BuildOutString();
						CallStringEvent(m_processedString);
					}
				}
			}
			public void TokenRemoved(TextTokenManager provider, string tokenId)
			{
				bool changed = false;
				foreach (ParsedListElement element in parsedList)
				{
					if (element.Provider == provider && element.Substring == tokenId)
					{
						// When a local token disappears and the global manager has the same id,
						// the piece switches to the global value. Otherwise it reverts to its
						// literal text.
						if (provider == m_localProvider && m_globalProvider != null && m_globalProvider.HasToken(tokenId))
						{
							element.Provider = m_globalProvider;
							element.Value = element.Provider.GetTokenValue(tokenId);
							m_globalProvider.SubcribeOnTokenChange(this, tokenId);
							changed = true;
						}
						else
						{
							element.Provider = null;
							element.Value = null;
							changed = true;
						}
					}
				}
				if (changed)
				{
					BuildOutString();
					CallStringEvent(m_processedString);
				}
			}

			public bool TokenAdded(TextTokenManager provider, string tokenId, object tokenValue)
			{
				bool found = false;
				bool changed = false;
				foreach (ParsedListElement element in parsedList)
				{
					// Only pieces whose text already equals the token id can take the token. If
					// none exists, the whole string is reparsed, because the new token may split
					// literal pieces.
					if (element.Substring == tokenId)
					{
						found = true;
						if (element.Provider == null)
						{
							element.Provider = provider;
							element.Value = provider.GetTokenValue(tokenId);
							provider.SubcribeOnTokenChange(this, tokenId);
							changed = true;
						}
						else if (element.Provider == m_globalProvider && provider == m_localProvider)
						{
							m_globalProvider.UnsubcribeOnTokenChange(this, tokenId);
							element.Provider = provider;
							element.Value = provider.GetTokenValue(tokenId);
							provider.SubcribeOnTokenChange(this, tokenId);
							changed = true;
						}
					}
				}
				if (found)
				{
					if (changed)
					{
						BuildOutString();
						CallStringEvent(m_processedString);
					}
				}
				else
				{
					ReparceString(true);
				}
				// Always returns false, and OnTokenAdded ignores the result.
				return false;
			}

			public override string GetProcessedString()
			{
				return m_processedString;
			}

			public override string GetOriginalString()
			{
				return m_inputString;
			}
		}

		//------------ singleton -----------
		private void Awake()
		{
			// Only the first manager with globalInstance set becomes global. Later ones log an
			// error and act as local managers.
			if (globalInstance)
			{
				if (s_instance != null)
				{
					Debug.LogError("TextTokenProcessor global instance already set!");
				}
				else
				{
					s_instance = this;
				}
			}

			if (m_initialTokenValues != null && m_initialTokenValues.Length > 0)
			{
				foreach (TokenIdValueDescriptor descr in m_initialTokenValues)
				{
					if (descr.dataType == TokenIdValueDescriptor.DataType.Simple)
					{
						SetToken(descr.tokenId, descr.tokenValue);
					}
					else
					{
						// Non-simple initial values are wrapped, so changes in their provider
						// reach listeners through TokenValueChanged.
						SetToken(descr.tokenId, new TokenDataWrapper(this, descr));
					}
				}
			}
		}
		private void OnDestroy()
		{
			if (m_tokens != null)
			{
				foreach (TokenDataStorage tokenStorage in m_tokens.Values)
				{
					CheckAndDestroyWrapper(tokenStorage);
				}
			}
		}

		public static TextTokenManager GlobalInsance
		{
			get { return s_instance; }
		}

		/// <summary>
		/// Replacing an existing id destroys its old wrapper before the new value is stored and
		/// change listeners are notified. A new id instead notifies the token-added listeners.
		/// </summary>
		public void SetToken(string tokenId, object tokenValue)
		{
			TokenDataStorage info;
			if (m_tokens.TryGetValue(tokenId, out info))
			{
				CheckAndDestroyWrapper(info);
				info.SetValue(this, tokenValue);
			}
			else
			{
				info = new TokenDataStorage(tokenId, tokenValue);
				m_tokens.Add(tokenId, info);

				OnTokenAdded(info);
			}
		}

		public void RemoveToken(string tokenId)
		{
			TokenDataStorage info;
			if (m_tokens.TryGetValue(tokenId, out info))
			{
				// The entry is removed from the dictionary before listeners are notified, so a
				// resolver that calls HasToken on this manager no longer sees it.
				m_tokens.Remove(tokenId);

				info.CallListenersOnRemove(this);

				CheckAndDestroyWrapper(info);
			}
		}

		void TokenValueChanged(string tokenId)
		{
			TokenDataStorage info;
			if (m_tokens.TryGetValue(tokenId, out info))
			{
				info.ValueResultUpdated(this);
			}
		}

		void CheckAndDestroyWrapper(TokenDataStorage tokenStorage)
		{
			TokenDataWrapper wrapper = tokenStorage.GetValue() as TokenDataWrapper;
			if (wrapper != null)
				wrapper.Destroy();
		}

		public TextTokenResolver ResolverForString(string inStr)
		{
			TextTokenManager localProvider = null;
			TextTokenManager globalProvider = null;
			// The global instance resolves with no local provider. Any other manager acts as local
			// and falls back to the global one, which is null if no global manager registered.
			if (s_instance == this)
			{
				globalProvider = this;
			}
			else
			{
				globalProvider = s_instance;
				localProvider = this;
			}

			return new TextTokenResolverImpl(localProvider, globalProvider, inStr);
		}

		public string ResolveString(string inStr)
		{
			// The resolver is not kept, so its weak subscriptions last only until it is collected.
			TextTokenResolver resolver = ResolverForString(inStr);
			return resolver.GetProcessedString();
		}

		//----------------- added token observers --------------
		List<WeakReference> m_TokensAddedListeners = new List<WeakReference>();

		private void OnTokenAdded(TokenDataStorage tokenHandle)
		{
			lock (this)
			{
				int i = 0;
				while (i < m_TokensAddedListeners.Count)
				{
					var resolver = m_TokensAddedListeners[i].Target as TextTokenResolverImpl;
					if (resolver != null)
					{
						resolver.TokenAdded(this, tokenHandle.TokenId, tokenHandle.GetValue());
						++i;
					}
					else
						m_TokensAddedListeners.RemoveAt(i);
				}
			}
		}

		protected void SubcribeOnTokenChange(TextTokenResolverImpl resolverImpl, string tokenId)
		{
			// The indexer throws KeyNotFoundException for an unknown id. Callers pass ids that
			// were taken from this manager's tokens.
			m_tokens[tokenId].AddListener(resolverImpl);
		}

		protected void UnsubcribeOnTokenChange(TextTokenResolverImpl resolverImpl, string tokenId)
		{
			m_tokens[tokenId].RemoveListener(resolverImpl);
		}

		protected void SubcribeOnTokenAdded(TextTokenResolverImpl resolverImpl)
		{
			lock (this)
			{
				if (FindListenerIndex(resolverImpl) < 0)
				{
					WeakReference rf = new WeakReference(resolverImpl);
					m_TokensAddedListeners.Add(rf);
				}
				RemoveDeadListeners();
			}
		}
		protected void UnsubcribeOnTokenAdded(TextTokenResolverImpl resolverImpl)
		{
			lock (this)
			{
				int index = FindListenerIndex(resolverImpl);
				if (index >= 0)
				{
					m_TokensAddedListeners.RemoveAt(index);
				}
				RemoveDeadListeners();
			}
		}

		private int FindListenerIndex(TextTokenResolverImpl tokenResolver)
		{
			for (int i = 0; i < m_TokensAddedListeners.Count; ++i)
			{
				if (m_TokensAddedListeners[i].IsAlive && m_TokensAddedListeners[i].Target == tokenResolver)
					return i;
			}
			return -1;
		}

		private void RemoveDeadListeners()
		{
			int i = 0;
			while (i < m_TokensAddedListeners.Count)
			{
				if (m_TokensAddedListeners[i].IsAlive)
					++i;
				else
					m_TokensAddedListeners.RemoveAt(i);
			}
		}

		/// <summary>
		/// This is the live key collection. ReparceString copies it into its own dictionary before
		/// matching.
		/// </summary>
		protected ICollection<string> TokensCollection
		{
			get
			{
				return m_tokens.Keys;
			}
		}

		protected bool HasToken(string tokenId)
		{
			return m_tokens.ContainsKey(tokenId);
		}

		protected object GetTokenValue(string tokenId)
		{
			return m_tokens[tokenId].GetValue();
		}
	}
}
