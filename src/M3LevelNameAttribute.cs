/*
 * Empty property attribute used only as a marker on serialized fields.
 */
using UnityEngine;

public sealed class M3LevelNameAttribute : PropertyAttribute
{
    public M3LevelNameAttribute() { }
}
