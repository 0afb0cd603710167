/*
 * Static random helpers that all draw from one System.Random, created with the default
 * constructor, so no seed is fixed. Float values come from NextDouble in [0,1), then scaled or
 * offset. Integer values take Next() modulo a span.
 */
using System;

public class NMRandom
{
	private static Random _randomSource = new Random();
	
	public static float Float()
	{
		return (float)_randomSource.NextDouble();
	}
	
	public static double Double()
	{
		return _randomSource.NextDouble();
	}
	
	public static float Float(float max)
	{
		return (float)_randomSource.NextDouble() * max;
	}

	public static int Int()
	{
		return _randomSource.Next();
	}
	
	public static int Int(int max)
	{
		return _randomSource.Next() % max;
	}
	
	public static float Range(float low, float high)
	{
		return low  + ((high - low) * (float)_randomSource.NextDouble());
	}
	
	public static int Range(int low, int high)
	{
		// high is exclusive. If high equals low, the modulo divides by zero and throws.
		return low + _randomSource.Next() % (high - low);
	}

	public static float Neg()
	{
		return Range(-1f, 1f);
	}

	public static float PlusMin()
	{
		// 0 counts as positive, so the result is only ever -1 or 1.
		return Range(-1f, 1f) < 0 ? -1 : 1;
	}
}
