/*
 * Fills a gun's stats card from the CombatWeapon component of an inventory item. SetWeapon writes
 * the icon, damage, hit probability, critical hit, ammo per shot, action points and range into
 * child objects found by fixed hierarchy paths, and ShowStats toggles the stats panel.
 */
using TextUtils;
using UnityEngine;
using UnityEngine.UI;

public class GiftGunInfo : BaseRectTransform
{
    [SerializeField]
    private GameObject m_statsPanel;

    private bool m_showStats = false;
    public bool ShowStats
    {
        get
        {
            return m_showStats;
        }
        set
        {
            m_showStats = value;
            m_statsPanel.SetActive(m_showStats);
        }
    }

    public void SetWeapon(InventoryItemId itemId)
    {
        CombatWeapon gun = Inventory.Instance.GetItem(itemId).GetComponent<CombatWeapon>();

        // These paths must match the prefab's child hierarchy exactly; FindChild returns null for
        // a renamed child.
        Image gunImage = transform.FindChild("GunImage").GetComponent<Image>();
        gunImage.sprite = gun.Icon;

        Text damageText = transform.FindChild("GunStatsPanel/Damage/Text").GetComponent<Text>();
        damageText.text = gun.Damage.ToString("F0");

        Text hitProbText = transform.FindChild("GunStatsPanel/HitProb/Text").GetComponent<Text>();
        // Fractions are shown as whole percentages, e.g. 0.75 becomes 75 and prints as "75" with
        // F0.
        hitProbText.text = (gun.HitProbability * 100).ToString("F0");

        Text critHitText = transform.FindChild("GunStatsPanel/CritHit/Text").GetComponent<Text>();
        critHitText.text = (gun.CritHit * 100).ToString("F0");

        Text bulletText = transform.FindChild("GunStatsPanel/Bullet/Text").GetComponent<Text>();
        bulletText.text = gun.ShotAmmoCost.ToString();

        Text apText = transform.FindChild("GunStatsPanel/AP/Text").GetComponent<Text>();
        apText.text = gun.ActionPoints.ToString();

        Text rangeText = transform.FindChild("GunStatsPanel/Range/Text").GetComponent<Text>();
        rangeText.text = gun.Range.ToString();
    }

}
