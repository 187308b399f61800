/*
 * Puts localized strings into the Text on the same object: UpdateText looks up the single id, or
 * the list set by SetMultipleTextIDs, in LocalizationManager and joins the results with spaces. If
 * the joined string holds a '%' and a TextTokenManager is found on this object, on a parent or
 * globally, a TextTokenResolver from that manager supplies the shown string and pushes later
 * versions to ShowText. UpdateText runs on enable, on each language change and each time the ids
 * are set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TextUtils
{
    /// <summary>
    /// Shows the localized text of TextID (or of several ids, one after another) in the Text beside
    /// it, with its %TOKENS% resolved by the nearest TextTokenManager (or the
    /// global one); follows token changes and language changes.
    /// </summary>
    public class TextLocalization : MonoBehaviour
    {
        [SerializeField]
        private string m_textId = string.Empty;

        private string[] m_textIds;
        /// <summary>
        /// Kept so that the next UpdateText can first unsubscribe ShowText from it; without that,
        /// an earlier resolver would go on overwriting the text.
        /// </summary>
        private TextTokenResolver m_resolver;
        private LocalizationManager m_localizationManager;

        public string TextID
        {
            get { return m_textId; }
            set
            {
                m_textId = value;
                m_textIds = null;
                UpdateText();
            }
        }

        public void SetMultipleTextIDs(params string[] textIds)
        {
            m_textIds = textIds;
            UpdateText();
        }

        private void OnEnable()
        {
            m_localizationManager = LocalizationManager.Instance;
            m_localizationManager.langugeChanged += OnLanguageChanged;
            UpdateText();
        }

        private void OnDisable()
        {
            if (m_localizationManager != null)
            {
                m_localizationManager.langugeChanged -= OnLanguageChanged;
            }
        }

        private void OnLanguageChanged(string langId)
        {
            UpdateText();
        }

        private void UpdateText()
        {
            // For example, ids "a" and "b" that localize to "Hi" and "there" show "Hi there".
            string[] ids = m_textIds ?? new[] { m_textId };
            var texts = new string[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                texts[i] = LocalizationManager.Instance.GetString(ids[i]).stringValue;
            }
            string localized = string.Join(" ", texts);

            if (m_resolver != null)
            {
                m_resolver.onProcessedStringChanged -= ShowText;
                m_resolver = null;
            }

            TextTokenManager tokenManager = GetComponentInParent<TextTokenManager>();
            if (tokenManager == null)
            {
                tokenManager = TextTokenManager.GlobalInsance;
            }
            // Strings without a '%' skip token resolution and are shown as looked up.
            if (tokenManager != null && localized.Contains("%"))
            {
                m_resolver = tokenManager.ResolverForString(localized);
                m_resolver.onProcessedStringChanged += ShowText;
                localized = m_resolver.GetProcessedString();
            }
            ShowText(localized);
        }

        private void ShowText(string value)
        {
            var text = GetComponent<Text>();
            if (text != null)
            {
                text.text = value;
            }
        }
    }
}
