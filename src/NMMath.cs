/*
 * Stateless float helpers: integer hash noise, plain and eased interpolation, distance and
 * intersection tests, angle conversion, stepping toward a target, hex-to-Color conversion and
 * modulo wrapping. Lerp_ease picks an Ease* curve by its EaseMethods value, reshapes t with it,
 * then passes the result to Lerp. Lerp_clamp_ease clamps t first. MixColors builds on
 * GetColorFromHex. No fields hold state, so each method depends only on its arguments.
 */
using System;
using UnityEngine;

public class NMMath
{
	public const float HALF_PI = (float)(Math.PI * 0.5);
	public const float PI = (float)Math.PI;
	
	/// <summary>
	/// Deterministic hash: the same x always yields the same value. The polynomial overflows and
	/// wraps in the default unchecked context. Masking with 0x7fffffff keeps it non-negative, and
	/// dividing by 2^30 maps it to about 0..2, so the result lies roughly in -1..1.
	/// </summary>
	public static float noise(int x)
	{
		x = (x << 13) ^ x;
		return (float)(1.0 - ( (x * (x * x * 15731 + 789221) + 1376312589) & 0x7fffffff) / 1073741824.0f);
	}

	/// <summary>
	/// Same hash as noise, folded to roughly 0..1 by taking the absolute value.
	/// </summary>
	public static float noiseAbs(int x)
	{
		x = (x << 13) ^ x;
		return Math.Abs((float)(1.0 - ( (x * (x * x * 15731 + 789221) + 1376312589) & 0x7fffffff) / 1073741824.0f));
	}
	
	/// <summary>
	/// t is not clamped, so values outside 0..1 extrapolate: Lerp(10, 20, 1.5) = 25.
	/// </summary>
	public static float Lerp(float a, float b, float t)
	{
		return a + (t * ( b - a ) );
	}
	
	/// <summary>
	/// An EaseMethods value without a case leaves t unchanged, which gives a plain linear blend.
	/// </summary>
	public static float Lerp_ease(float a, float b, float t, EaseMethods method)
	{
		float easedT = t;
		
		switch(method)
		{
		case EaseMethods.easeMethodFixed:
			easedT = EaseFixed(easedT);
			break;
		case EaseMethods.easeMethodInQuad:
			easedT = EaseInQuad(easedT);
			break;
		case EaseMethods.easeMethodOutQuad:
			easedT = EaseOutQuad(easedT);
			break;
		case EaseMethods.easeMethodInOutQuad:
			easedT = EaseInOutQuad(easedT);
			break;
		case EaseMethods.easeMethodInCubic:
			easedT = EaseInCubic(easedT);
			break;
		case EaseMethods.easeMethodOutCubic:
			easedT = EaseOutCubic(easedT);
			break;
		case EaseMethods.easeMethodInOutCubic:
			easedT = EaseInOutCubic(easedT);
			break;
		case EaseMethods.easeMethodInQuart:
			easedT = EaseInQuart(easedT);
			break;
		case EaseMethods.easeMethodOutQuart:
			easedT = EaseOutQuart(easedT);
			break;
		case EaseMethods.easeMethodInOutQuart:
			easedT = EaseInOutQuart(easedT);
			break;
		case EaseMethods.easeMethodInQuint:
			easedT = EaseInQuint(easedT);
			break;
		case EaseMethods.easeMethodOutQuint:
			easedT = EaseOutQuint(easedT);
			break;
		case EaseMethods.easeMethodInOutQuint:
			easedT = EaseInOutQuint(easedT);
			break;
		case EaseMethods.easeMethodInSine:
			easedT = EaseInSine(easedT);
			break;
		case EaseMethods.easeMethodOutSine:
			easedT = EaseOutSine(easedT);
			break;
		case EaseMethods.easeMethodInOutSine:
			easedT = EaseInOutSine(easedT);
			break;
		case EaseMethods.easeMethodInExpo:
			easedT = EaseInExpo(easedT);
			break;
		case EaseMethods.easeMethodOutExpo:
			easedT = EaseOutExpo(easedT);
			break;
		case EaseMethods.easeMethodInOutExpo:
			easedT = EaseInOutExpo(easedT);
			break;
		case EaseMethods.easeMethodInCirc:
			easedT = EaseInCirc(easedT);
			break;
		case EaseMethods.easeMethodOutCirc:
			easedT = EaseOutCirc(easedT);
			break;
		case EaseMethods.easeMethodInOutCirc:
			easedT = EaseInOutCirc(easedT);
			break;
		case EaseMethods.easeMethodInElastic:
			easedT = EaseInElastic(easedT);
			break;
		case EaseMethods.easeMethodOutElastic:
			easedT = EaseOutElastic(easedT);
			break;
		case EaseMethods.easeMethodInBack:
			easedT = EaseInBack(easedT);
			break;
		case EaseMethods.easeMethodOutBack:
			easedT = EaseOutBack(easedT);
			break;
		case EaseMethods.easeMethodInOutBack:
			easedT = EaseInOutBack(easedT);
			break;
		case EaseMethods.easeMethodOutBounce:
			easedT = EaseOutBounce(easedT);
			break;
		}
		
		return Lerp(a, b, easedT);
	}

	/// <summary>
	/// The curves are written for inputs in 0..1, and outside that range some go wrong.
	/// EaseInCirc(1.5), for example, takes the square root of a negative number and returns NaN.
	/// Clamping avoids this.
	/// </summary>
	public static float Lerp_clamp_ease(float a, float b, float t, EaseMethods method)
	{
		return Lerp_ease(a, b, Mathf.Clamp01(t), method);
	}

	public static float calcDistance(float x1, float y1, float x2, float y2)
	{
		float xd = x1 - x2;
		float yd = y1 - y2;
		
		return Mathf.Sqrt((xd * xd) + (yd * yd));		
	}
	
	/// <summary>
	/// This skips the square root. Compare the result against a squared threshold.
	/// </summary>
	public static float calcSquaredDistance(float x1, float y1, float x2, float y2)
	{
		float xd = x1 - x2;
		float yd = y1 - y2;

		return (xd * xd) + (yd * yd);
	}
	
	/// <summary>
	/// The test is strict, so circles that only touch do not count. Centers (0,0) and (3,4) with
	/// radii 2 and 3 give 25 &lt; 25, which is false.
	/// </summary>
	public static bool CirclesIntersect(float cx1, float cy1, float cr1, float cx2, float cy2, float cr2)
	{
		float xd = cx2 - cx1;
		float yd = cy2 - cy1;
		float md = cr1 + cr2;

		return (xd * xd) + (yd * yd) < md * md;
	}

	/// <summary>
	/// Finds the circumcenter by solving the two perpendicular-bisector equations with Cramer's
	/// rule. delta_2 is twice the cross product of b-a and c-a. Example: a=(0,0), b=(2,0), c=(0,2)
	/// gives a_2=4, b_2=4 and delta_2=8, so the center is (1,1).
	/// </summary>
	public static Vector2 CalcCircleCenter(Vector2 a, Vector2 b, Vector2 c)
	{
		float ax = a.x;
		float ay = a.y;
		float bx = b.x;
		float by = b.y;
		float cx = c.x;
		float cy = c.y;
		
		float as_x = bx-ax;
		float as_y = by-ay;
		float bs_x = cx-ax;
		float bs_y = cy-ay;
		
		float a_2 = (as_x * (ax + bx)) + (as_y * (ay + by));
		float b_2 = (bs_x * (ax + cx)) + (bs_y * (ay + cy));
		float delta_2 = 2.0f * ((as_x * (cy - by)) - (as_y * (cx - bx)));

		// Collinear or repeated points make the determinant zero. The method then returns the
		// origin, which cannot be told apart from a real center at (0,0).
		if(delta_2 == 0)
		{
			return Vector2.zero;
		}
		
		float x2 = ((bs_y * a_2) - (as_y * b_2)) / delta_2;
		float y2 = ((as_x * b_2) - (bs_x * a_2)) / delta_2;

		return new Vector2(x2, y2);
	}
	
	public static bool RectAndCircleIntersect(Rect rect, Vector2 circle, float radius)
	{
		// Clamping the center into the rectangle gives the rectangle's nearest point to it. A
		// center inside the rectangle gives distance 0, which is a hit for any positive radius. A
		// radius of 0 never hits, because the test is strict.
		float clampedX = Mathf.Clamp(circle.x, rect.xMin, rect.xMax);
		float clampedY = Mathf.Clamp(circle.y, rect.yMin, rect.yMax);
		
		float dx = circle.x - clampedX;
		float dy = circle.y - clampedY;
		float square = dx * dx + dy * dy;
		
		return square < (radius * radius);
	}
	
	/// <summary>
	/// Same test as the Rect overload. It expects xMin &lt;= xMax and yMin &lt;= yMax.
	/// </summary>
	public static bool RectAndCircleIntersect(float xMin, float xMax, float yMin, float yMax, float cx, float cy, float radius)
	{
		float clampedX = Mathf.Clamp(cx, xMin, xMax);
		float clampedY = Mathf.Clamp(cy, yMin, yMax);
		
		float dx = cx - clampedX;
		float dy = cy - clampedY;
		float square = dx * dx + dy * dy;
		
		return square < (radius * radius);
	}

	public static float DegreesToRadians(float angle)
	{
		return (angle / 180.0f) * PI;
	}
	
	public static float RadiansToDegrees(float angle)
	{
		return (angle / PI) * 180.0f;
	}

	/// <summary>
	/// Returns radians in -PI..PI, measured from +x. For example, (0,1) gives PI/2.
	/// </summary>
	public static float CalcAngleFromVector(Vector2 v)
	{
		return Mathf.Atan2(v.y, v.x);
	}

	/// <summary>
	/// Smoothstep curve with zero slope at both ends: 0→0, 0.5→0.5, 1→1.
	/// </summary>
	public static float S_curve(float t)
	{
		return (t * t * (3 - 2 * t));
	}
	
	/// <summary>
	/// A hump that is 0 at t=0 and t=1 and peaks at 1 when t=0.5.
	/// </summary>
	public static float C_curve(float t)
	{
		return Mathf.Sin(  t * PI);
	}

	/// <summary>
	/// Zero at t=0 and approaches ±1 as t grows. t=1 gives about 0.987.
	/// </summary>
	public static float Sig_curve(float t)
	{
		return 2.0f / (1 +  Mathf.Exp(-5 * t)) - 1;
	}
	
	/// <summary>
	/// Moves at most speed per call and never overshoots. current 3, dest 4, speed 2 steps to 5,
	/// then clamps to 4. speed is expected to be non-negative, and 0 leaves the value unchanged.
	/// </summary>
	public static float Merge(float currentValue, float destValue, float speed)
	{
		if(currentValue == destValue)
		{
			return currentValue;
		}
		
		if(currentValue < destValue)
		{
			currentValue += speed;
			
			if(currentValue > destValue)
				currentValue = destValue;
		}
		else
		{
			currentValue -= speed;
			
			if(currentValue < destValue)
				currentValue = destValue;
		}
		
		return currentValue;
	}

	/// <summary>
	/// Returns 0 for any input, so Lerp_ease with this method always returns a.
	/// </summary>
	public static float EaseFixed( float x )
	{
		return 0;
	}

	public static float EaseInQuad( float x )
	{
		return x * x;
	}

	/// <summary>
	/// Equals 2x - x², which rises fast and then flattens: x=0.5 gives 0.75.
	/// </summary>
	public static float EaseOutQuad( float x )
	{
		return -x * (x - 2);
	}
	
	/// <summary>
	/// The InOut curves double x and split at the midpoint. Each half is scaled by 0.5 so the two
	/// pieces meet at 0.5.
	/// </summary>
	public static float EaseInOutQuad( float x )
	{
		float t = x * 2;
		return t < 1 ? 0.5f * t*t : -0.5f * ((t-1)*(t-3) - 1);
	}
	
	public static float EaseInCubic( float x )
	{
		return x*x*x;
	}
	
	public static float EaseOutCubic( float x )
	{
		float t = (x-1);
		return t*t*t + 1;
	}

	public static float EaseInOutCubic( float x )
	{
		float t = x * 2;
		if(t < 1)
		{
			return 0.5f * t*t*t;
		}
		else 
		{
			t -= 2;
			return 0.5f * (t*t*t + 2);
		}
	}
	
	public static float EaseInQuart( float x )
	{
		return x*x*x*x;
	}
	
	public static float EaseOutQuart( float x )
	{
		float t = (x - 1);
		return -(t*t*t*t - 1);
	}

	public static float EaseInOutQuart( float x )
	{
		float t = x * 2;
		if(t < 1)
		{
			return 0.5f * t*t*t*t;
		}
		else 
		{
			t -= 2;
			return -0.5f * (t*t*t*t - 2);
		}
	}
	
	public static float EaseInQuint( float x )
	{
		return x*x*x*x*x;
	}
	
	public static float EaseOutQuint( float x )
	{
		float t = (x - 1);
		return t*t*t*t*t + 1;
	}
	
	public static float EaseInOutQuint( float x )
	{
		float t = x * 2;
		if(t < 1)
		{
			return 0.5f * t*t*t*t*t;
		}
		else 
		{
			t -= 2;
			return 0.5f * (t*t*t*t*t + 2);
		}
	}

	public static float EaseInSine( float x )
	{
		return -Mathf.Cos( x * PI * 0.5f) + 1;
	}

	public static float EaseOutSine( float x )
	{
		return  Mathf.Sin( x * PI * 0.5f);
	}
	
	public static float EaseInOutSine( float x )
	{
		return -0.5f * (Mathf.Cos(PI*x) - 1);
	}

	/// <summary>
	/// At x=0 this gives 2^-10, about 0.001, not exactly 0. Likewise, EaseOutExpo(1) falls just
	/// short of 1.
	/// </summary>
	public static float EaseInExpo( float x )
	{
		return Mathf.Pow(2, 10 * (x - 1));
	}
	
	public static float EaseOutExpo( float x )
	{
		return -Mathf.Pow(2, -10 * x) + 1;
	}
	
	public static float EaseInOutExpo( float x )
	{
		float t = x * 2;
		if(t < 1)
		{
			return 0.5f * Mathf.Pow(2, 10 * (t - 1));
		}
		else
		{
			t -= 1;
			return 0.5f * (-Mathf.Pow(2, -10 * t) + 2);
		}
	}

	public static float EaseInCirc( float x )
	{
		return -Mathf.Sqrt(1 - x*x) + 1;
	}
	
	public static float EaseOutCirc( float x )
	{
		return Mathf.Sqrt(1 - (x-1)*(x-1));
	}
	
	public static float EaseInOutCirc( float x )
	{
		float t = x * 2;
		if(t < 1)
		{
			return -0.5f * (Mathf.Sqrt(1 - t*t) - 1);
		}
		else
		{
			t -= 2;
			return 0.5f * (Mathf.Sqrt(1 - t*t) + 1);
		}
	}

	/// <summary>
	/// The elastic curves oscillate and leave 0..1 on the way to their end value.
	/// </summary>
	public static float EaseInElastic( float x )
	{
		float t = (x - 1);
		return -(Mathf.Pow(2, 10 * t) * Mathf.Sin((t - 0.075000174f) * (2 * PI) / 0.3f));
    }

    public static float EaseOutElastic(float x)
	{
		return Mathf.Pow(2, -10 * x) * Mathf.Sin((x - 0.075000174f) * (2 * PI) / 0.3f) + 1;
    }

    /// <summary>
    /// The overshoot makes the curve dip below 0 early on. x=0.2 gives about -0.046.
    /// </summary>
    public static float EaseInBack(float x)
	{
		float overshoot = 1.70158f;
        return (x) * x * ((overshoot + 1) * x - overshoot);
    }

    public static float EaseOutBack(float x)
	{
		float overshoot = 1.70158f;
        float t = (x - 1);
        return (t) * t * ((overshoot + 1) * t + overshoot) + 1;
    }

    public static float EaseInOutBack(float x)
	{
		float overshoot = 1.70158f;
        float t = (x * 2);
        if ((t) < 1)
		{
            return 0.5f * (t * t * (((overshoot * 1.525f) + 1) * t - (overshoot * 1.525f)));
        }
        else
		{
            t -= 2;
            return 0.5f * ((t) * t * (((overshoot * 1.525f) + 1) * t + (overshoot * 1.525f))) + 1;
        }
    }

	/// <summary>
	/// Four parabolas with the same coefficient, peaking at 0.75, 0.9375 and 0.984375 before the
	/// last one ends at exactly 1 when x=1.
	/// </summary>
	public static float EaseOutBounce(float x)
	{
		float t = x;
		if (t < 0.36363637f)
		{
			return 7.5625f * t * t;
		}
		else if (t < 0.72727275f)
		{
			t -= 0.54545456f;
			return 7.5625f * t * t + 0.75f;
		}
		else if (t < 0.90909094f)
		{
			t -= 0.8181818f;
			return 7.5625f * t * t + 0.9375f;
		}
		else
		{
			t -= 0.95454544f;
			return 7.5625f * t * t + 0.984375f;
		}
	}

	/// <summary>
	/// Splits a 24-bit 0xRRGGBB value into channels, with alpha left at 1. For 0x102030, red=16,
	/// temp=0x2030, green=32 and blue=48, each divided by 255. Any bits above the low 24 end up in
	/// red.
	/// </summary>
	public static Color GetColorFromHex(uint hex)
	{				  
		uint red = hex >> 16;
		uint temp = hex - (red << 16);
		uint green = temp >> 8;
		uint blue = temp - (green << 8);
		
		return new Color(((float)red / 255.0f),((float)green / 255.0f),((float)blue / 255.0f));
	}

	public static Color MixColors(uint hex1, uint hex2, float progress)
	{
		Color color1 = GetColorFromHex(hex1);
		Color color2 = GetColorFromHex(hex2);
		
		// Unity's Color.Lerp clamps progress to 0..1, so 0.5 gives the halfway color.
		return Color.Lerp(color1, color2, progress);
	}

	/// <summary>
	/// Adding one range to the remainder makes negative inputs wrap to a non-negative value.
	/// Example: Wrap(-1, 5) gives (-1 + 5) % 5 = 4.
	/// </summary>
	public static int Wrap(int input, int range)
	{
		return (input % range + range) % range;
	}

	/// <summary>
	/// Same wrap for floats. Wrap(-0.5f, 2f) gives 1.5. A range of 0 yields NaN here, while the int
	/// overload throws.
	/// </summary>
	public static float Wrap(float input, float range)
	{
		return (input % range + range) % range;
	}
}
