/*
 * Shows the remaining lives with an optional title. The title is hidden when it has no text ID,
 * shown by UpdateData when a title ID is passed, and cleared and hidden on close so the next
 * opening starts without it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogLostLife : DialogBase
{
  [SerializeField] private TextUtils.TextLocalization m_titleTextLocalization;
  public Text m_textLivesCount;

  protected override void Awake()
  {
    base.Awake();

    if (string.IsNullOrEmpty(this.m_titleTextLocalization.TextID))
    {
      this.m_titleTextLocalization.gameObject.SetActive(false);
    }
  }

  public void UpdateData(string titleTextId = "")
  {
    m_textLivesCount.text = GamePlayer.Instance.GetLivesCount().ToString();

    if (!string.IsNullOrEmpty(titleTextId))
    {
      this.m_titleTextLocalization.TextID = titleTextId;
      this.m_titleTextLocalization.gameObject.SetActive(true);
    }
  }

  protected override void OnClose()
  {
    base.OnClose();

    this.m_titleTextLocalization.TextID = string.Empty;
    this.m_titleTextLocalization.gameObject.SetActive(false);
  }
}
