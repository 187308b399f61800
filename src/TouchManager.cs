/*
 * Singleton that, when the device reports touch pressure support, stores the first touch's
 * pressure each frame as a fraction of its maximum, and zero when nothing touches the screen;
 * otherwise PressureCoef keeps its default.
 */
using UnityEngine;

public class TouchManager : SingletonSimple<TouchManager>
{
	protected override void Awake()
	{
		base.Awake();
		IsPressureSupported = Input.touchPressureSupported;
	}

	public bool IsPressureSupported
	{
		get;
		private set;
	}

	public float PressureCoef
	{
		get;
		private set;
	}

	void Update()
	{
		if (IsPressureSupported)
		{
			if (Input.touchCount > 0)
			{
				Touch touch = Input.GetTouch(0);
				PressureCoef = touch.pressure / touch.maximumPossiblePressure;
			}
			else
			{
				 PressureCoef = 0.0f;
			}
		}
	}
}
