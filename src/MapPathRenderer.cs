/*
 * Lays out a dotted path along a polyline by placing point prefabs at fixed spacing, and stops
 * with a rotated end marker once the dots reach a box around the last vertex. Callers size the
 * vertex array with SetVertexCount, fill it with SetPosition, then call Build; Clear removes the
 * markers and empties the vertices.
 */
using UnityEngine;

public class MapPathRenderer : MonoBehaviour
{
	[SerializeField] Vector3[] m_points;

	[SerializeField] GameObject m_pointPrefab;
	[SerializeField] GameObject m_endPointPrefab;

	[SerializeField] float m_pointDistance = 0.18f;
	[SerializeField] float m_endPointDistance = 0.36f;

	[SerializeField] Vector2 m_targetSize = Vector2.one;

	public void SetVertexCount(int count)
    {
		m_points = new Vector3[count];
    }

	public void SetPosition(int index, Vector3 pos)
    {
		m_points[index] = pos;
    }

	/// <summary>
	/// Leftover distance carries across segments so spacing stays even at corners: with a spacing
	/// of 0.18 on a 0.5 segment, dots land at 0, 0.18 and 0.36, and the next segment starts at
	/// 0.04.
	/// </summary>
	public void Build()
	{
		int childCount = transform.childCount;

		// Removes the dots from the previous build before new ones are created.
		while (--childCount >= 0)
			Destroy(transform.GetChild(childCount).gameObject);

		float segmentCoordinate = 0.0f;
		Vector3 end = m_points[m_points.Length - 1];

        for (int i = 1; i < m_points.Length; ++i)
        {
			Vector3 start = m_points[i - 1];
			Vector3 target = m_points[i];

			Vector3 delta = target - start;
			float distance = delta.magnitude;

			Vector3 currentPos = start;
			bool inTarget = false;

            while (segmentCoordinate < distance)
            {
				Vector3 testPos = start + delta.normalized * segmentCoordinate;

				// Dots stop once they enter the target box, so they don't overlap the destination
				// marker.
				if (IsInTargetBox(testPos, end, m_targetSize))
				{
					inTarget = true;
					break;
				}

				currentPos = testPos;
				CreatePointAt(currentPos, m_pointPrefab);

				segmentCoordinate += m_pointDistance;

			}

			if(inTarget)
            {
				// The end marker is placed a fixed step from the last dot toward the final vertex
				// and rotated so its local x axis points at that vertex.
				currentPos = currentPos + (end - currentPos).normalized * m_endPointDistance;

				Transform t = CreatePointAt(currentPos, m_endPointPrefab);
				t.localRotation = Quaternion.FromToRotation(Vector3.right, (end - currentPos).normalized);
				break;
			}

			segmentCoordinate -= distance;
		}
	}

	public void Clear()
    {
		int childCount = transform.childCount;

		while (--childCount >= 0)
			Destroy(transform.GetChild(childCount).gameObject);

		m_points = new Vector3[0];
	}

	/// <summary>
	/// Compares only x and y against half the box size, with strict bounds; z is ignored.
	/// </summary>
	bool IsInTargetBox(Vector3 pos, Vector3 center, Vector2 size)
    {
		Vector3 local = pos - center;
		local.x = Mathf.Abs(local.x);
		local.y = Mathf.Abs(local.y);

		return local.x < size.x * 0.5 && local.y < size.y * 0.5;
    }

	Transform CreatePointAt(Vector3 pos, GameObject prefab)
	{
		var go = Instantiate(prefab, pos, Quaternion.identity);
		go.transform.parent = transform;

		return go.transform;
	}

    private void OnDrawGizmos()
    {
		// Only drawn in play mode, where the points come from SetPosition rather than the
		// serialized array.
		if (Application.isPlaying && m_points != null && m_points.Length > 0)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireCube(m_points[m_points.Length - 1], m_targetSize);
		}
    }
}
