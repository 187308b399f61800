/*
 * Serializable pairing of an icon id and a text id with a sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class IconsDestriptor
{
    public string iconId = string.Empty;
    public string textId = string.Empty;

    public Sprite iconValue;
}
