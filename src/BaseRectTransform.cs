/*
 * Exposes the cached transform as a RectTransform, so base.Awake must run first because the cached
 * transform is null until then.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class BaseRectTransform : BaseMonoBehaviour
{
	#region properties
	public RectTransform RectTransform { get; private set; }
	#endregion //properties

	#region mono
	protected override void Awake()
	{
		base.Awake();

		RectTransform = transform as RectTransform;
	}
	#endregion //mono
}
