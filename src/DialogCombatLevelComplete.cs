/*
 * Level-complete dialog that adds one behaviour to its base: it fills the killed-enemies list from
 * item data through UIItemListUtils.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogCombatLevelComplete : DialogBase
{
    [Space(20)]
    [SerializeField]
    private RectTransform m_killedEnemiesContent;
    [SerializeField]
    private GameObject m_killedEnemyPrefab;

    public void UpdateKilledEnemiesList(List<UIItemListUtils.ItemData> data)
    {
        UIItemListUtils.UpdateItemsList(data, m_killedEnemiesContent, m_killedEnemyPrefab, true);
    }

    public override void Open(System.Action onClose)
    {
        base.Open(onClose);
    }

    public override void Close()
    {
        base.Close();
    }
}
