/*
 * Abstract sized rectangle whose Width and Height setters and inspector edits all call Invalidate,
 * leaving subclasses to compute local and world corners from the stored size.
 */
using UnityEngine;

public abstract class GUIRect : MonoBehaviour 
{
	[SerializeField]
	private float mWidth = 100;

	[SerializeField]
	private float mHeight = 100;

	public float Width 
	{
		get
		{
			return mWidth;
		}

		set
		{
			mWidth = value;
			Invalidate();
		}
	}

	public float Height
	{
		get
		{
			return mHeight;
		}

		set
		{
			mHeight = value;
			Invalidate();
		}
	}

	public abstract Vector3[] localCorners
	{
		get;
	}

	public abstract Vector3[] worldCorners
	{
		get;
	}

	void Start() 
	{
	}

	protected virtual void OnValidate()
	{
		Invalidate();
	}

	protected abstract void Invalidate();
}
