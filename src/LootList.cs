/*
 * Generates random loot by weight from a serialized list of items. GenerateItems walks the
 * probability array in order, and each successful roll draws one item from a working copy of the
 * list; the draw stops at the first failed roll. GenerateItem draws once from the full list. Both
 * use SelectRandomItem, which picks an item by its weight.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LootList : MonoBehaviour
{
    [System.Serializable]
    public class ProbableLootItemList
    {
        public ProbableLootItem[] lootItems;
    }

    [System.Serializable]
    public class ProbableLootItem
    {
        [Range(0, 100)] public float weight;
        public LootItem loot;

    }

    [SerializeField] private ProbableLootItemList m_lootItems;
    [Tooltip("Probabilities to generate first item, then second (if first was generated) and so on")]
    [Range(0, 1)]
    [SerializeField] private float[] m_probabilities;

    public ProbableLootItem[] LootItems { get { return m_lootItems.lootItems; } }

    private float GetLootItemsWeightSum(IEnumerable<ProbableLootItem> items)
    {
        float sum = 0;
        foreach (var item in items)
            sum += item.weight;
        return sum;
    }

    private static bool s_isTested = false;

    /// <summary>
    /// Runs 1000 draws and logs how often each index was chosen, to check the weight distribution
    /// by eye.
    /// </summary>
    private void TestSelectRandomItem(List<ProbableLootItem> items)
    {
        Dictionary<int, int> selectionCounts = new Dictionary<int, int> ();
        for (int i = 0; i < 1000; i++)
        {
            int itemIndex = SelectRandomItem(items);
            if (selectionCounts.ContainsKey(itemIndex))
                selectionCounts[itemIndex] = selectionCounts[itemIndex] + 1;
            else
                selectionCounts.Add(itemIndex, 1);
        }

        foreach(var kvp in selectionCounts)
            Debug.Log("" + kvp.Key + " : count=" + kvp.Value);
    }

    private int SelectRandomItem(List<ProbableLootItem> items)
    {
        int selectedItemIndex = -1;

        float weightSum = GetLootItemsWeightSum(items);
        if (weightSum > 0)
        {
            float currentWeight = 0;
            // The threshold lands in [0, weightSum], and the loop returns the first index whose
            // running total reaches it. For example, with weights 10 and 30 and a threshold of 20,
            // the total is 10 after index 0 and 40 after index 1, so index 1 is chosen, which
            // happens about 75% of the time.
            float selectionThreshold = Random.value * weightSum;
            for (int i=0; i<items.Count; i++)
            {
                currentWeight += items[i].weight;
                if (currentWeight >= selectionThreshold)
                {
                    selectedItemIndex = i;
                    break;
                }
            }
        }
        else if(items.Count > 0)
        {
            // When all weights are zero, every item is equally likely. An empty list leaves the
            // result at -1.
            selectedItemIndex = Random.Range(0, items.Count);
        }
        return selectedItemIndex;
    }

    public List<LootItem> GenerateItems()
    {
        var loot = new List<LootItem>();
        List<ProbableLootItem> availableItems = new List<ProbableLootItem> (m_lootItems.lootItems);
        // For example, probabilities [1, 0.5] always yield one item and add a second half the
        // time.
        for(int i=0; i<m_probabilities.Length; i++)
        {
            float itemProbability = m_probabilities[i];
            if (Random.value < itemProbability)
            {
                int selectedItemIndex = SelectRandomItem(availableItems);
                if (selectedItemIndex >= 0)
                {
                    loot.Add(availableItems[selectedItemIndex].loot);
                    // Removing the item from the working copy means one call never returns the
                    // same entry twice. The serialized array is left untouched.
                    availableItems.RemoveAt(selectedItemIndex);
                }
            }
            else
            {
                break;
            }
        }
        return loot;
    }

    public LootItem GenerateItem()
    {
        // Each call draws from the full list, so repeated calls can return the same item.
        return LootItems [SelectRandomItem (LootItems.ToList ())].loot;
    }

}
