/*
 * Refreshes the inventory dialog's data, then opens it with an empty close callback.
 */
using UnityEngine;

public class MapInventoryButton : MonoBehaviour
{
    public void OnClick()
    {
        var dialog = DialogManager.Instance.GetDialog<DialogInventory>();
        
        dialog.UpdateData();
        dialog.Open(() =>
        {
        });
    }
}
