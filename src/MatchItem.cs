/*
 * Component holding a single integer level for a match item.
 */
using UnityEngine;

public class MatchItem : MonoBehaviour {
	
	public int level;
	
}
