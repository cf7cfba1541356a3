using UnityEngine;
public class PointLine
{
	public float X1;
	public float Y1;
	public float X2;
	public float Y2;
	
	public PointLine(Vector2 p1, Vector2 p2)
	{
		X1 = p1.x;
		Y1 = p1.y;
		X2 = p2.x;
		Y2 = p2.y;
	}
	
	public bool IsVertical()
	{
		// This is an exact float compare, so nearly vertical lines still get a huge finite slope.
		return X2 - X1 == 0f; 
	}
	
	public float Slope()
	{
		if(IsVertical())
			throw new UnityException("line is vertical");
		
		return (Y2 - Y1)/(X2 - X1);
	}
	
}

/// <summary>
/// Stores the line as A*x + B*y = C.
/// </summary>
public class StandardLine
{
	public float A;
	public float B;
	public float C;
	
	public StandardLine(PointLine pl)
	{
		if(pl.IsVertical())
		{
			A = 1f; 
			B = 0f; 
			C = pl.X1;
		}
		else
		{
			var m = pl.Slope();
			if(m == 0)
			{
				A = 0f;
				B = 1f;
				C = pl.Y1;
			}else
			{
				A = -m;
				B = 1f;
				// For points (0,1) and (2,5), m=2 gives -2x + y = 1.
				C = -m*pl.X1 + pl.Y1;
			}
		}	
	}
	
	public static Vector2 Intersection(StandardLine l1, StandardLine l2)
	{
		// Cramer's rule. -2x+y=1 with y=3 gives det=-2, x=1, y=3.
		float det = l1.A*l2.B - l2.A*l1.B;
	    if(det == 0) throw new UnityException("Lines are parallel");
		return new Vector2(){
			x = (l2.B*l1.C - l1.B*l2.C)/det, 
			y = (l1.A*l2.C - l2.A*l1.C)/det
			};
	}
}
 
public static class MathHelper
{
	public static float ToDegrees(this float radians)
	{
		// The constant is 180/π.
		return radians * 57.29578f;
	}
	
	/// <summary>
	/// http://en.wikibooks.org/wiki/GLSL_Programming/Unity/Smooth_Specular_Highlights
	/// http://answers.unity3d.com/questions/227358/math-for-creating-smoothstep-effect.html#answer-227347
	/// </summary>
	/// <param name="value1">Value 1</param>
	/// <param name="value2">Value 2</param>
	/// <param name="amount">Weighting value, clamped to the range 0 to 1.</param>
	/// <returns>
	/// The Hermite interpolation from value1 to value2 with zero tangents.
	/// If amount is equal to 0, then the return value is the same as value1.
	/// If the amount is equal to 1, then the return value is equal to value2.
	/// </returns>
	public static float SmoothStep(float value1, float value2, float amount)
	{
		// Clamping keeps SmoothStep from extrapolating past either end.
		float result = Mathf.Clamp(amount, 0, 1);
		result = Hermite(value1, 0, value2, 0, result);
		return result;
	}
	
	/// <summary> Interpolates between two values using a cubic equation.
	/// </summary>
	/// <param name="value1">Source value.</param>
	/// <param name="tangent1">Source tangent.</param>
	/// <param name="value2">Destination value.</param>
	/// <param name="tangent2">Destination tangent.</param>
	/// <param name="amount">Weighting value.
	/// </param>
	/// <returns>
	/// The interpolated value.
	/// </returns> 
	public static float Hermite(float value1, float tangent1, float value2, float tangent2, float amount)
	{
    		
		// All transformed to double not to lose precission
		// Otherwise, for high numbers of param:amount the result is NaN instead of Infinity
		double v1 = value1, v2 = value2, t1 = tangent1, t2 = tangent2, s = amount, result;
		double sCubed = s * s * s;
		double sSquared = s * s;
			
		// The endpoints are returned exactly, with no polynomial rounding.
		if (amount == 0)
			result = value1;
		else if (amount == 1)
			result = value2;
		else
			result = (2 * v1 - 2 * v2 + t2 + t1) * sCubed +
				(3 * v2 - 3 * v1 - 2 * t1 - t2) * sSquared +
					t1 * s + v1;
		return (float)result;
	}

}
