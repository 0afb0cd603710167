/*
 * Wraps System.Random so that each NMSeededRandom built with the same seed yields the same
 * sequence of floats, ints and signs.
 */
using System;


/// <summary>
/// A seeded random.  Behaves similar to UnityEngine.Random except seeded.
/// </summary>
public class NMSeededRandom
{
	private Random _randomSource;
	
	// ctor
	public NMSeededRandom()
	{
		_randomSource = new Random();
	}
	public NMSeededRandom(int seed) 
	{ 
		_randomSource = new Random(seed); 
	}
	
	public float Float()    
	{ 
		return (float)_randomSource.NextDouble();              
	}
	public double Double()  
	{ 
		return _randomSource.NextDouble();                   
	}
	public float Float(float max)   
	{ 
		return (float)_randomSource.NextDouble() * max;        
	}
	public int Int()        
	{
		return _randomSource.Next();                         
	}
	public int Int(int max) 
	{ 
		// Next() is non-negative, so a positive max gives 0 up to max - 1.
		return _randomSource.Next() % max;                     
	}
	public float Range(float low, float high)   
	{ 
		return low + (high - low) * (float)_randomSource.NextDouble();     
	}
	public int Range(int low, int high)         
	{ 
		// Results run from low to high - 1. Equal bounds make the modulus zero, which throws
		// DivideByZeroException.
		return low + (_randomSource.Next() % (high - low));    
	}
	
	public float Neg()      
	{
		return (Range(-1f, 1f));
	}
	public float PlusMin() 
	{ 
		// Returns only -1 or 1.
		return (Range(-1f, 1f) < 0f ? -1 : 1);        
	}
}
