/*
 * Shows the player's coin total in a text label, refreshed every 0.25 s while the object stays
 * active. A button handler opens the coin purchase dialog.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class MapCoinsPanel : MonoBehaviour
{
    public Text m_textCounter;

	// Use this for initialization
	private IEnumerator Start()
    {
        UpdateView();
        while (true)
        {
            UpdateView();
            yield return new WaitForSeconds(0.25f);
        }
	}

    private void UpdateView()
    {
        m_textCounter.text = GamePlayer.Instance.Coins.ToString();
    }

    public void OnButtonClick()
    {
        DialogBuyCoins dialogBuy = DialogManager.Instance.GetDialog<DialogBuyCoins>();
        dialogBuy.Open(() => { });
    }
}
