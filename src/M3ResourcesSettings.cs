/*
 * Holds an inspector list of resource branches; the component does nothing at runtime.
 */
using UnityEngine;
using Assets.Scripts.Utils;


public class M3ResourcesSettings : MonoBehaviour
{
    public MatchItemParams.MatchBranches[] ressourceTypes;

    private void Start()
    {
    }


};
