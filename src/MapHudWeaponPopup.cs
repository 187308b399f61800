/*
 * A popup that lists the player's weapons with their combat stats and opens or closes with a size
 * tween each time Toggle is called. m_isShown is the only state it keeps. ShowPanel refills the
 * list from the inventory, then grows the panel's width and height to m_targetSize. HidePanel
 * plays a click and shrinks both to zero. Both cancel any running tween on this object first, so
 * reversing mid-animation starts from the current size, with a duration scaled to the distance
 * left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MapHudWeaponPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject m_itemPrefab;

    [SerializeField]
    private RectTransform m_content;

    [SerializeField]
    private Vector2 m_targetSize;

    /// <summary>
    /// Time for a full open or close; a partial one gets a share of it in proportion to the
    /// distance left.
    /// </summary>
    [SerializeField]
    private float m_openCloseTime = 0.3f;

    [SerializeField]
    private LeanTweenType m_openCloseTween = LeanTweenType.easeOutBack;

    [SerializeField]
    private AudioSource m_audioSource;

    /// <summary>
    /// True from the start of an open tween until a close starts; it says nothing about whether a
    /// tween has finished.
    /// </summary>
    private bool m_isShown;

    public void Toggle()
    {
        if (m_isShown)
        {
            HidePanel();
        }
        else
        {
            ShowPanel();
        }
    }

    private void HidePanel()
    {
        // The guard makes a second hide while already closed do nothing, including the click
        // sound.
        if (m_isShown)
        {
            PlayCloseSfx();

            m_isShown = false;

            RectTransform transformRect = transform as RectTransform;
            float currentX = transformRect.rect.width;
            float currentY = transformRect.rect.height;

            // Stops a running open tween so the two axes are not driven toward opposite sizes at
            // once.
            LeanTween.cancel(gameObject);

            LeanTween.value(
                gameObject,
                t => { transformRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, t); },
                currentX,
                0f,
                currentX >= m_targetSize.x ? m_openCloseTime : (currentX * m_openCloseTime / m_targetSize.x)
            ).setEase(m_openCloseTween);

            LeanTween.value(
                gameObject,
                t => { transformRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, t); },
                currentY,
                0f,
                currentY >= m_targetSize.y ? m_openCloseTime : (currentY * m_openCloseTime / m_targetSize.y)
            ).setEase(m_openCloseTween);
        }
    }

    private void ShowPanel()
    {
        if (!m_isShown)
        {
            m_isShown = true;
            // The list is rebuilt before the panel grows, so it shows the inventory as it is at
            // opening time.
            UpdateData();

            RectTransform transformRect = transform as RectTransform;
            float currentX = transformRect.rect.width;
            float currentY = transformRect.rect.height;

            LeanTween.cancel(gameObject);

            LeanTween.value(
                gameObject,
                t => { transformRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, t); },
                currentX,
                m_targetSize.x,
                currentX >= m_targetSize.x ? m_openCloseTime : ((1f - currentX / m_targetSize.x) * m_openCloseTime)
            ).setEase(m_openCloseTween);

            LeanTween.value(
                gameObject,
                t => { transformRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, t); },
                currentY,
                m_targetSize.y,
                currentY >= m_targetSize.y ? m_openCloseTime : ((1f - currentY / m_targetSize.y) * m_openCloseTime)
            ).setEase(m_openCloseTween);
        }
    }

    private void UpdateData()
    {
        // Only weapons the player actually holds (count above zero) are listed.
        Inventory.Record[] items = Inventory.Instance.GetItemsByGroups(InventoryItemGroup.Weapon).Where(x => x.count > 0).ToArray();
        List<UIItemListUtils.ItemData> itemDatas = items.Select(x => new UIItemListUtils.ItemData() { count = x.count, icon = x.item.Icon}).ToList();
        UIItemListUtils.UpdateItemsList(itemDatas, m_content, m_itemPrefab, true, null);

        // Assumes child i of m_content stands for items[i], meaning one child per item in the same
        // order as itemDatas.
        for (int i = 0; i < m_content.childCount; i++)
        {
            Transform child = m_content.GetChild(i);
            child.FindChild("Params/Damage/Text").GetComponent<Text>().text = items[i].item.GetComponent<CombatWeapon>().Damage.ToString("F0");
            // Probabilities are stored as 0..1 and shown as whole percents, e.g. 0.8 becomes "80".
            child.FindChild("Params/HitProb/Text").GetComponent<Text>().text = (items[i].item.GetComponent<CombatWeapon>().HitProbability * 100f).ToString("F0");
            child.FindChild("Params/CritHit/Text").GetComponent<Text>().text = (items[i].item.GetComponent<CombatWeapon>().CritHit * 100f).ToString("F0");
            child.FindChild("Params/Bullet/Text").GetComponent<Text>().text = items[i].item.GetComponent<CombatWeapon>().ShotAmmoCost.ToString();
            child.FindChild("Params/AP/Text").GetComponent<Text>().text = items[i].item.GetComponent<CombatWeapon>().ActionPoints.ToString();
            child.FindChild("Params/Range/Text").GetComponent<Text>().text = items[i].item.GetComponent<CombatWeapon>().Range.ToString();
        }
    }

    private void PlayCloseSfx()
    {
        // With no audio source assigned, closing is silent.
        if (m_audioSource)
        {
            m_audioSource.PlayOneShot(DialogManager.ButtonClick);
        }
    }
}
