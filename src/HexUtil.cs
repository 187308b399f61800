/*
 * Converts hex-grid positions between axial (x, z), cube (x, y, z with x+y+z = 0) and odd-q offset
 * coordinates, and between odd-q cells and pixel positions for hexes of a given size. Cube
 * coordinates are the hub: axial and odd-q both convert through them, and HexRoundCube snaps
 * fractional cube values back to a valid cell.
 */
using UnityEngine;

public class HexUtil
{
	public static Vector3 AxialToCube(Vector2 vIn)
	{
		float x = vIn.x;
		float z = vIn.y;
		// The cube invariant x+y+z = 0 fixes y; e.g. axial (2, -1) becomes cube (2, -1, -1).
		float y = -x-z;
		
		return new Vector3(x,y,z);
	}	

	public static Vector2 CubeToAxial(Vector3 vIn)
	{
		return new Vector2(vIn.x, vIn.z);
	}

	public static Vector2 CubeToOddQ(Vector3 vIn)
	{
		int col = (int)vIn.x;
		// Odd columns sit half a row lower, so z is shifted by col/2 rounded down; col - (col&1)
		// clears the low bit first, e.g. column 3 adds (3-1)/2 = 1.
		return new Vector2(col, vIn.z + (col - (col&1))/2);
	}

	public static Vector3 OddQToCube(Vector2	vIn)
	{
		int col = (int)vIn.x;
		float x = vIn.x;
		float z = vIn.y - (col - (col&1))/2;
		float y = -x-z;
		return new Vector3(x,y,z);
	}

	public static Vector3 HexRoundCube(Vector3 vIn)
	{
		int rx = (int)System.Math.Round(vIn.x);
		int ry = (int)System.Math.Round(vIn.y);
		int rz = (int)System.Math.Round(vIn.z);
		
		double x_diff = System.Math.Abs(rx - vIn.x);
		double y_diff = System.Math.Abs(ry - vIn.y);
		double z_diff = System.Math.Abs(rz - vIn.z);
		
		// Rounding each axis on its own can break x+y+z = 0, so the axis that moved most is
		// rebuilt from the other two; e.g. (0.4, 0.3, -0.7) rounds to (0, 0, -1), x moved most,
		// giving (1, 0, -1).
		if (x_diff > y_diff && x_diff > z_diff)
			rx = -ry-rz;
		else if (y_diff > z_diff)
			ry = -rx-rz;
		else
			rz = -rx-ry;

		
		return new Vector3(rx, ry, rz);
	}

	public static Vector2 PixelToHexOddQ(Vector2 vPixel, float size)
	{
		const float CoordWidthFactor = 3.0f / 2.0f;
		float CoordHeightFactor = (float)System.Math.Sqrt(3) * size;
		
		double vx = (1.0 * (vPixel.x - size)) / (CoordWidthFactor * size);
		double vy = (1.0 * (vPixel.y - size)) / CoordHeightFactor;
		
		// These lines rotate the fractional values so that vx, vy and vz sum to zero, giving
		// fractional cube coordinates.
		double vz = -0.5 * vx - vy;
		vy = -0.5 * vx + vy;
		
		int rx = (int)System.Math.Floor(vx + 0.5);
		int ry = (int)System.Math.Floor(vy + 0.5);
		int rz = (int)System.Math.Floor(vz + 0.5);
		
		int s = rx + ry + rz;
		
		double x_diff;
		double y_diff;
		double z_diff;
		
		// A nonzero sum means rounding broke the invariant; the axis farthest from its fractional
		// value absorbs the excess.
		if (s != 0)
		{
			x_diff = System.Math.Abs(rx - vx);
			y_diff = System.Math.Abs(ry - vy);
			z_diff = System.Math.Abs(rz - vz);
			
			if (x_diff >= y_diff && x_diff >= z_diff)
				rx -= s;
			else if (y_diff >= x_diff && y_diff >= z_diff)
				ry -= s;
			else
				rz -= s;
		}
		Vector2 hex = new Vector2(rx, ((ry - rz + (1 - (rx % 2))) / 2));
		return hex;
	}

	public static Vector2 HexOddQToPixel(Vector2 hex, float size)
	{
		int col = (int)hex.x;
		
		// Columns are 1.5*size apart and rows sqrt(3)*size apart, with odd columns pushed down
		// half a row.
		float x = (size * 3.0f/2.0f * col);
		float y = ((float)(size * System.Math.Sqrt(3)*(hex.y+0.5*(col&1))));
		return new Vector2(x, y);
	}
}
