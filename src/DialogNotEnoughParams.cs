/*
 * Lets the player spend a life when stats are too low. With lives left it spends one and closes,
 * and premium players see the lost-life dialog first. With none left it closes and opens the
 * add-lives dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogNotEnoughParams : DialogBase
{
  public Text m_textLivesCount;
  public void UpdateData()
  {
    m_textLivesCount.text = GamePlayer.Instance.GetLivesCount().ToString();

  }

  public void SpendLifeButtonHandler()
  {
    if (GamePlayer.Instance.GetLivesCount() > 0)
    {
      GamePlayer.Instance.SpendLife(true);
      m_textLivesCount.text = GamePlayer.Instance.GetLivesCount().ToString();

      if (GameManager.IsPremium)
      {
        var dialog = DialogManager.Instance.GetDialog<DialogLostLife>();
        dialog.UpdateData();
        dialog.Open(() => { Close(); });
      }
      else
      {
        Close();
      }
    }
    else
    {
      // Appending to the close callback makes the add-lives dialog open only after this one has
      // closed.
      m_onClose += () =>
        {
          var dialog = DialogManager.Instance.GetDialog<DialogAddLives>();
          dialog.UpdateData(string.Empty);
          dialog.Open(null);
        };

      Close();
    }
  }


}
