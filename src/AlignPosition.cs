/*
 * Pins this object to a normalized point of an orthographic camera's view, with (0,0) at the
 * camera centre and ±1 at its edges. It aligns once in Awake and optionally every LateUpdate,
 * while OnDrawGizmos writes the reverse mapping of the current position into m_preview.
 */
using UnityEngine;

public class AlignPosition : MonoBehaviour 
{
	public Camera m_camera;
	public Vector2 m_normPosition;
	public Vector2 m_preview;
	public bool m_alignOnLateUpdate;

	void Awake()
	{
		if (m_camera == null)
			m_camera = Camera.main;
		if (m_camera != null && !m_camera.orthographic)
			Debug.LogWarning("Target camera must be orthographic");				
		
		Align();
	}
	
	void Align()
	{
		if (m_camera != null)
		{	
			float orthographicSize = m_camera.orthographicSize;
			// Half-width is aspect times half-height: size 5 at 16:9 gives 8.89, so m_normPosition
			// (1, -0.5) lands 8.89 right of and 2.5 below the camera.
			float orthographicSizeX = m_camera.aspect * orthographicSize;

			Vector3 pos = m_camera.transform.position;
			pos += Vector3.right * (m_normPosition.x * orthographicSizeX);
			pos += Vector3.up * (m_normPosition.y * orthographicSize);
			pos.z = this.transform.position.z;
			this.transform.position = pos;
		}
	}

	void LateUpdate()
	{
		if (m_alignOnLateUpdate)
		{
			Align();
		}
	}

	void OnDrawGizmos()
	{	
		Camera cam = m_camera != null ? m_camera : Camera.main;
		if (cam != null)
		{
			float orthographicSize = cam.orthographicSize;
			float orthographicSizeX = cam.aspect * orthographicSize;

			Vector3 pos = cam.transform.InverseTransformPoint(transform.position);
			m_preview.x = pos.x/orthographicSizeX;
			m_preview.y = pos.y/orthographicSize;
		}
	}
}
