/*
 * Holds per-level match-3 data: time limit, base price and the loot lists (LootList components)
 * a won level draws its found items from.
 */
using System;
using UnityEngine;

public class M3Level : MonoBehaviour
{

	public GameObject settings;
	public GameObject randomSpawnSettings;

	[M3LevelName]
	public string levelName;

    public float timeLimit;

	public LootList[] lootLists;

    public int basePrice = 1;

    /// <summary>
    /// True only when a task component sits on the same object.
    /// </summary>
    public bool HasTasks
    {
        get
        {
            return GetComponent<M3Tasks>() != null;
        }
    }
}
