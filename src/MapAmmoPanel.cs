/*
 * Shows the player's ammo in a text label, refreshed every 0.25 s for as long as the object stays
 * active. A button handler opens the weapon inventory dialog.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class MapAmmoPanel : MonoBehaviour
{
    public Text m_textAmmoCounter;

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
        m_textAmmoCounter.text = GamePlayer.Instance.Ammo.ToString();
    }


    public void OpenWeaponInventory()
    {
        DialogWeaponInventory dialog = DialogManager.Instance.GetDialog<DialogWeaponInventory>();
        dialog.Open();
    }
}
