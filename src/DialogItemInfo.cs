/*
 * Pop-up describing one inventory item, which scales in from where the item was tapped.
 * OpenPosition must be set before Open. Open converts it to local space as the starting point,
 * then scales m_animTarget from zero to full size after the overlay delay; Close scales it back to
 * zero. UpdateData hides the stat rows, then shows the description and only the positive stats of
 * a food item.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogItemInfo : DialogBase
{
  public Vector3 OpenPosition { get; set; }

  [SerializeField] private Image m_icon;
  [SerializeField] private Text m_textFood;
  [SerializeField] private Text m_textEnergy;
  [SerializeField] private Text m_textHealth;
  [SerializeField] private Text m_textDesc;

  public override void Open(Action onClose)
  {
    // The IsOpen guards stop a repeated Open or Close from restarting the tween and the base
    // logic.
    if (!IsOpen)
    {
      m_initialPosition = this.transform.InverseTransformPoint(this.OpenPosition);

      base.Open(onClose);

      if (m_animTarget)
      {
        m_animTarget.transform.localScale = Vector3.zero;
        LeanTween.scale(m_animTarget, Vector3.one, m_openTime)
            .setEase(m_openTween)
            .setDelay(this.OverlayDelay());
      }
    }
  }

  public override void Close()
  {
    if (IsOpen)
    {
      base.Close();

      if (m_animTarget)
      {
        LeanTween.scale(m_animTarget, Vector3.zero, m_closeTime)
            .setEase(m_closeTween);
      }
    }
  }

  public void UpdateData(InventoryItemBase item)
  {
    // Rows are hidden first so that a non-food item shown after a food item keeps no leftover
    // stats.
    m_textFood.transform.parent.gameObject.SetActive(false);
    m_textEnergy.transform.parent.gameObject.SetActive(false);
    m_textHealth.transform.parent.gameObject.SetActive(false);

    m_icon.sprite = item.Icon;
    m_icon.SetNativeSize();

    m_textDesc.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(item.DescriptionId));
    if (!string.IsNullOrEmpty(item.DescriptionId))
    {
      m_textDesc.GetComponent<TextUtils.TextLocalization>().TextID = item.DescriptionId;
    }

    if (item is FoodItem)
    {
      var foodItem = (FoodItem)item;
      m_textFood.text = "+" + foodItem.Food.ToString();
      m_textEnergy.text = "+" + foodItem.Energy.ToString();
      m_textHealth.text = "+" + foodItem.Health.ToString();

      m_textFood.transform.parent.gameObject.SetActive(foodItem.Food > 0);
      m_textEnergy.transform.parent.gameObject.SetActive(foodItem.Energy > 0);
      m_textHealth.transform.parent.gameObject.SetActive(foodItem.Health > 0);
    }
  }
}
