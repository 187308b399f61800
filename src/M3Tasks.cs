/*
 * Stores per-branch collection targets and maximums for a level, indexed by the integer value of
 * MatchBranches. The arrays are sized to the enum's member count, so the indexer and
 * GetMaxToCollect depend on branch values running from 0 upward without gaps. HasAnyTask is true
 * when any target is positive.
 */
using System;
using UnityEngine;
using System.Linq;


public class M3Tasks : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    private int[] itemsToCollectArray = new int[Enum.GetNames(typeof(MatchItemParams.MatchBranches)).Length];
    [HideInInspector]
    public int[] itemsToCollectMaxArray = new int[Enum.GetNames(typeof(MatchItemParams.MatchBranches)).Length];

    public bool HasAnyTask
    {
        get
        {
            return itemsToCollectArray.Any(i => i > 0);
        }
    }

	// Use this for initialization
	void Start ()
    {
        Debug.Log("Tasks array:" + itemsToCollectArray);
	}

    public int this[MatchItemParams.MatchBranches branch] 
    { 
        get { return itemsToCollectArray[(int)branch]; } 
        set { itemsToCollectArray[(int)branch] = value; }
    }

    public int GetMaxToCollect(MatchItemParams.MatchBranches branch)
    {
        return itemsToCollectMaxArray[(int)branch];
    }
}
