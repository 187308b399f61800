/*
 * Caches the Transform in Awake behind a property that hides Component.transform, so overrides
 * must call base.Awake first.
 */
using UnityEngine;

public class BaseMonoBehaviour : MonoBehaviour
{
	#region properties

	public new Transform transform { get; private set; }

	#endregion //properties

	#region mono

	protected virtual void Awake()
	{
		transform = base.transform;
	}

	#endregion //mono
}
