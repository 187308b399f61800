using UnityEngine;

/// <summary>
/// Marks a string field that names a scene; the path pattern limits which scenes an editor offers.
/// </summary>
public class SceneSelectionAttribute : PropertyAttribute
{
    public readonly string PathPattern;

    public SceneSelectionAttribute(string pathPattern)
    {
        PathPattern = pathPattern;
    }
}
