/*
 * Holds per-level match-3 data: time limit, base price and a set of loot tables giving gold, gem
 * chance, progress, resource drop chances and booster drops.
 */
using System;
using UnityEngine;

[Serializable]
public class LootList
{

    public int gold = 0;
    public float gemChance = 0.01f;

    [Header("Progress")]
    public int progress = 0;

    [Header("Resources")]
    public Resource[] resources;
    public float[] resourceChances;

    [Header("DropBoosters")]
    public BoosterDropInfo[] boosterDropInfos;
}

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
