/*
 * Lists the player's weapons with their combat stats in a dialog that pops open from zero scale.
 * Awake records the animation target's designed scale and collapses it, so the open tween grows
 * back to that scale rather than to one. Open calls the base dialog and then rebuilds the list
 * from the inventory, filling each row's stat labels from the weapon's CombatWeapon component.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

public class DialogWeaponInventory : DialogBase
{
    [SerializeField]
    private GameObject m_itemPrefab = default(GameObject);
    [SerializeField]
    private RectTransform m_content = default(RectTransform);

    private Vector3 m_animTargetStartScale;

    protected override void Awake()
    {
        base.Awake();
        m_animTargetStartScale = m_animTarget.transform.localScale;
        m_animTarget.transform.localScale = Vector3.zero;
    }

    public override void Open(Action onClose)
    {
        base.Open(onClose);
        UpdateData();
    }

    protected override void AnimTargetOpenAnimation()
    {
        LeanTween.scale(m_animTarget, m_animTargetStartScale, m_openTime).setEase(m_openTween).setDelay(OverlayDelay()).setUseEstimatedTime(m_useRealtime);
    }

    protected override void AnimTargetCloseAnimation(ref LTDescr lastDesc, ref float moveDelay)
    {
        // The tween and a delay raised by half the close time go back through the ref parameters,
        // so later close steps can start once this shrink is half done.
        lastDesc = LeanTween.scale(m_animTarget, Vector3.zero, m_closeTime).setEase(m_closeTween).setDelay(moveDelay).setUseEstimatedTime(m_useRealtime);
        moveDelay += m_closeTime * 0.5f;
    }

    private void UpdateData()
    {
        // Only weapons with a positive count are listed; the array is kept because its order is
        // also used to fill each row's stats below.
        var inventoryWeapon = Inventory.Instance.GetItemsByGroups(InventoryItemGroup.Weapon).Where(x => x.count > 0).ToArray();
        var data = inventoryWeapon.Select(x => new UIItemListUtils.ItemData
        {
            count = x.count,
            icon = x.item.Icon
        }).ToList();

        UIItemListUtils.UpdateItemsList(data, m_content, m_itemPrefab);

        // Row i is taken to show weapon i, since the rows were built from the same ordered data
        // just above.
        for (int i = 0; i < m_content.childCount; i++)
        {
            var obj = m_content.GetChild(i);

            obj.FindChild("Params/Damage/Text").GetComponent<Text>().text = inventoryWeapon[i].item.GetComponent<CombatWeapon>().Damage.ToString("F0");
            // Probabilities are shown as whole percentages, so 0.75 becomes 75; F0 rounds, so a
            // damage of 12.6 shows as 13.
            obj.FindChild("Params/HitProb/Text").GetComponent<Text>().text = (inventoryWeapon[i].item.GetComponent<CombatWeapon>().HitProbability * 100).ToString("F0");
            obj.FindChild("Params/CritHit/Text").GetComponent<Text>().text = (inventoryWeapon[i].item.GetComponent<CombatWeapon>().CritHit * 100).ToString("F0");
            obj.FindChild("Params/Bullet/Text").GetComponent<Text>().text = inventoryWeapon[i].item.GetComponent<CombatWeapon>().ShotAmmoCost.ToString();
            obj.FindChild("Params/AP/Text").GetComponent<Text>().text = inventoryWeapon[i].item.GetComponent<CombatWeapon>().ActionPoints.ToString();
            obj.FindChild("Params/Range/Text").GetComponent<Text>().text = inventoryWeapon[i].item.GetComponent<CombatWeapon>().Range.ToString();
        }
    }
}
