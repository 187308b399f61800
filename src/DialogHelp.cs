/*
 * Pages through help panels, keeping exactly one of them active.
 */
using UnityEngine;

public class DialogHelp : DialogBase
{
  [SerializeField]
  private RectTransform[] m_pages;

  private int m_pageIndex;

  public void UpdateData()
  {
    this.m_pageIndex = 0;
    this.ShowPage(0);
  }

  private void ShowPage(int pageIndex)
  {
    m_pages[this.m_pageIndex].gameObject.SetActive(false);
    m_pages[pageIndex].gameObject.SetActive(true);
    this.m_pageIndex = pageIndex;
  }

  public void NextPage(int inc)
  {
    int page = m_pageIndex + inc;
    // Indexes wrap around. With 3 pages, index 2 plus 1 gives 0, and index 0 minus 1 goes through
    // the negative branch to 2.
    page = page >= 0 ? page % m_pages.Length : m_pages.Length - 1;

    this.ShowPage(page);
  }

  protected override void OnClose()
  {
    m_pages[this.m_pageIndex].gameObject.SetActive(false);
  }
}
