using System;
using UnityEngine;

/// <summary>
/// A coin pack of the shop: the store's product id and the coins it gives.
/// </summary>
[Serializable]
public class CoinsPack
{
    [SerializeField] private string m_packId;
    [SerializeField] private int m_coinsCount;

    public string PackId { get { return m_packId; } }
    public int CoinsCount { get { return m_coinsCount; } }
}
