using System;

/// <summary>
/// A serializable key and value, subclassed to give the pair a concrete type.
/// </summary>
[Serializable]
public class KeyValuePairClass<K, V>
{
    public K Key;
    public V Value;
}
