/*
 * Registers its camera with InputManager when it starts and unregisters it when destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class InputCamera : MonoBehaviour
{
	private void Start()
	{
		InputManager.Instance.AddInputCamera(this);
	}

    private void OnDestroy()
    {
        InputManager.Instance.RemoveInputCamera(this);
    }
}
