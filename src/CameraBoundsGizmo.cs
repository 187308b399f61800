/*
 * Draws, in the editor, a green wire box around an orthographic camera's view volume, and draws
 * nothing for perspective cameras.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraBoundsGizmo : MonoBehaviour 
{
	void OnDrawGizmos()
	{
		Camera ownerCamera = GetComponent<Camera>();
		
		if (ownerCamera.orthographic)
		{
			Gizmos.color = Color.green;
			// The centre sits halfway to the far plane, and the extents are the full view width,
			// the full height and the far distance.
			Gizmos.DrawWireCube(ownerCamera.transform.position + ownerCamera.transform.forward * ownerCamera.farClipPlane * 0.5f, 
				new Vector3(ownerCamera.orthographicSize * ownerCamera.aspect * 2, ownerCamera.orthographicSize * 2, ownerCamera.farClipPlane));	
			return;
		}
	}
}
