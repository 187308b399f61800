/*
 * Marks a map position by id and draws a red sphere when it is selected.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MapPoint : MonoBehaviour
{
    public int m_pointId = 0;

	private void Awake()
    {

    }

    void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(1, 0, 0, 0.6f);

		Gizmos.DrawSphere(transform.position, 0.25f);
	}
}
