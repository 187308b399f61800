using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A component that offers named values (e.g. the player's stats for the map's parameter bars).
/// </summary>
public abstract class DictionaryDataSource : MonoBehaviour
{
    public abstract Dictionary<string, object> GetData();
}
