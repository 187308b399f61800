/*
 * Adds no behaviour of its own to DialogBase.
 */
using UnityEngine;

public class DialogM3ConvertHelp : DialogBase
{
}
