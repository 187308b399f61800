/*
 * Shows the player's life count and a countdown to the next life, refreshed four times a second by
 * a coroutine that never ends, and opens the add-lives dialog from a plus button.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MapLivesPanel : MonoBehaviour
{
    [SerializeField]
    private Text m_textCount;

    [SerializeField]
    private Text m_textTimer;

    private IEnumerator Start()
    {
        while (true)
        {
            var lives = GamePlayer.Instance.GetLivesCount();
            m_textCount.text = GamePlayer.Instance.GetLivesCount().ToString();

            var livesTime = TimeSpan.FromSeconds(GamePlayer.Instance.SecondsToNextLife());
            // At or above the maximum the timer shows dashes. Otherwise it shows minutes and
            // zero-padded seconds, e.g. 125 seconds gives 2:05. Only the minutes component is
            // used, so 3700 seconds reads 1:40.
            m_textTimer.text = lives >= GamePlayer.Instance.MaxLivesCount 
                ? "--:--"
                : livesTime.Minutes + ":" + livesTime.Seconds.ToString("D2");

            yield return new WaitForSeconds(0.25f);
        }
    }

    public void PlusButton()
    {
        var dialog = DialogManager.Instance.GetDialog<DialogAddLives>();
        dialog.UpdateData(string.Empty);
        dialog.Open(null);
    }
}
