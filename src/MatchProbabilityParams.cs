/*
 * Holds per-prefab chances from 0 to 100 of appearing next turn and of converting, plus start and
 * end bounds that are set at runtime and not serialized. IsInNextTurnRange and IsInConversionRange
 * test a rolled value against the half-open range from start to end, so ranges laid end to end
 * never both match one value.
 */
using System;
using UnityEngine;

public class MatchProbabilityParams : MonoBehaviour
{
    [SerializeField]
    private MatchThemUpCommon.MatchPrefabs elementPrefabId;
    [SerializeField]
    [Range(0, 100)]
    private float nextTurnProbability;
    [SerializeField]
    [Range(0, 100)]
    private float conversionProbability;

    [NonSerialized]
    public float nextTurnProbabilityStart;
    [NonSerialized]
    public float nextTurnProbabilityEnd;

    [NonSerialized]
    public float childNextTurnProbabilityRange;

    [NonSerialized]
    public float conversionProbabilityStart;
    [NonSerialized]
    public float conversionProbabilityEnd;

    public float NextTurnProbability
    {
        get { return nextTurnProbability; }
    }

    public float ConversionProbability
    {
        get { return conversionProbability; }
    }

    public MatchThemUpCommon.MatchPrefabs PrefabId
    {
        get { return elementPrefabId; }
    }

    public bool IsInNextTurnRange(float value)
    {
        // A zero chance never matches, whatever the bounds hold.
        if (nextTurnProbability <= 0.0f)
        {
            return false;
        }

        // E.g. with start 20 and end 45, a roll of 20 matches and 45 does not.
        if (value >= nextTurnProbabilityStart && value < nextTurnProbabilityEnd)
        {
            return true;
        }
        return false;
    }

    public bool IsInConversionRange(float value)
    {
        if (conversionProbability <= 0.0f)
        {
            return false;
        }

        if (value >= conversionProbabilityStart && value < conversionProbabilityEnd)
        {
            return true;
        }

        return false;

    }
}
