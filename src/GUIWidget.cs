/*
 * Implements GUIRect with a pivot that decides where the rectangle sits around the local origin.
 * Local corners are rebuilt lazily after Invalidate clears the flag. World corners are recomputed
 * from them through the transform on every read.
 */
using UnityEngine;

public class GUIWidget : GUIRect {

	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	[SerializeField]
	private Pivot mBinding = Pivot.Center;

	public Pivot Binding
	{
		get
		{
			return mBinding;
		}
		
		set
		{
			mBinding = value;
			Invalidate();
		}
	}
	
	protected Vector3[] mLocalCorners = new Vector3[4];
	protected Vector3[] mWorldCorners = new Vector3[4];

	public override Vector3[] localCorners
	{
		get
		{
			if (!isLoacalConersValid)
			{
				UpdateRect();
			}
				
			return mLocalCorners;
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Transform t = transform;

			if (!isLoacalConersValid)
			{
				UpdateRect();
			}

			// Corners go into one shared array, so a caller holding an earlier result sees it
			// overwritten.
			mWorldCorners[0] = t.TransformPoint(mLocalCorners[0]);
			mWorldCorners[1] = t.TransformPoint(mLocalCorners[1]);
			mWorldCorners[2] = t.TransformPoint(mLocalCorners[2]);
			mWorldCorners[3] = t.TransformPoint(mLocalCorners[3]);

			return mWorldCorners;
		}
	}

	/// <summary>
	/// Maps each pivot to a fraction of the size: x is 0, 0.5 or 1 for left, centre or right, and y
	/// is 0, 0.5 or 1 for bottom, middle or top.
	/// </summary>
	protected static Vector2 GetPivotOffset(Pivot pv)
	{
		Vector2 pivot = Vector2.zero;

		if (pv == Pivot.Top || pv == Pivot.Center || pv == Pivot.Bottom)
			pivot.x = 0.5f;
		else if (pv == Pivot.TopRight || pv == Pivot.Right || pv == Pivot.BottomRight)
			pivot.x = 1f;
		else pivot.x = 0f;
		
		if (pv == Pivot.Left || pv == Pivot.Center || pv == Pivot.Right)
			pivot.y = 0.5f;
		else if (pv == Pivot.Top || pv == Pivot.TopRight || pv == Pivot.TopLeft)
			pivot.y = 1f;
		else pivot.y = 0f;

		return pivot;
	}

	public Vector2 bindnigOffset
	{
		get 
		{
			return GetPivotOffset(mBinding);
		}
	}

	private bool isLoacalConersValid = false;

	// Use this for initialization
	void Start () 
	{
		UpdateRect();
	}
	
	// Update is called once per frame
	void Update () {
	}

	protected override void Invalidate ()
	{
		isLoacalConersValid = false;
	}

	protected void UpdateRect()
	{
		Vector2 offset = bindnigOffset;
		// A Center pivot with width 100 and height 50 gives x -50..50 and y -25..25, while TopLeft
		// gives x 0..100 and y -50..0.
		float x0 = -offset.x * Width;
		float y0 = -offset.y * Height;
		float x1 = x0 + Width;
		float y1 = y0 + Height;

		mLocalCorners[0] = new Vector3(x0, y0);
		mLocalCorners[1] = new Vector3(x0, y1);
		mLocalCorners[2] = new Vector3(x1, y1);
		mLocalCorners[3] = new Vector3(x1, y0);

		isLoacalConersValid = true;
	}
}
