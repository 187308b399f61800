/*
 * Inspector-set component holding a single integer, itemsPerStep.
 */
using UnityEngine;
using Assets.Scripts.Utils;

public class M3RandomInsertSettings : MonoBehaviour
{
    public int itemsPerStep;
}
