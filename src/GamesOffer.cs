using System;
using UnityEngine;

/// <summary>
/// Another game offered for coins (cross-promotion): its icon, name text id, store URL and reward.
/// </summary>
[Serializable]
public class GameOfferInfo
{
    public Sprite Icon;
    public string GameNameId;
    public string Url;
    public int Reward;
}

/// <summary>
/// The button that stands for one game offer; removed once the offer is used.
/// </summary>
public class GameOfferButton : MonoBehaviour
{
}

public static class GamesOffer
{
    public static string GetOfferUsedPrefsKey(string gameNameId)
    {
        return "GameOfferUsed:" + gameNameId;
    }
}
