/*
 * Draws a red wire box over the RectTransform's world corners in the editor.
 */
using UnityEngine;

public class TutorialRaycastRect : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        Vector3[] corners = new Vector3[4];
        (transform as RectTransform).GetWorldCorners(corners);
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(corners[0] + (corners[2]-corners[0])*0.5f, corners[2] - corners[0]);
    }
}
