/*
 * Lists the prefab kinds of match items: a base and a universal kind, four numbered variants for
 * each of four resource kinds, and one obstacle.
 */
using UnityEngine;

public class MatchThemUpCommon
{
    public enum MatchPrefabs
    {
        Base, Universal,
        Ammunition0, Ammunition1, Ammunition2, Ammunition3,
        Food0, Food1, Food2, Food3,
        Fuel0, Fuel1, Fuel2, Fuel3,
        Money0, Money1, Money2, Money3,
        Obstacle0
    };
}
