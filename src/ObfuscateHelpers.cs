/*
 * Extension methods for strings: a 64-character hex check value built from SHA-256, and ASCII to
 * and from Base64.
 */
using System.Security.Cryptography;
using System.Text;
using System;
using UnityEngine;

public static class ObfuscateHelpers
{
	private static float random(int x)
	{
		x = (x << 13) ^ x;
		// Integer arithmetic wraps silently. The masked value is non-negative, so 1 minus the
		// scaled value lies in (-1, 1], and Abs folds it into [0, 1].
		return Mathf.Abs( (float)(1.0 - ((x * (x * x * 15731 + 789221) + 1376312589) & 0x7fffffff) / 1073741824.0f));
	}
	
	public static string CreateCheck(this string text)
	{
		var sha = new SHA256Managed();
		
		string result = string.Empty;
		
		byte[] pass = sha.ComputeHash(Encoding.UTF8.GetBytes(text), 0, Encoding.UTF8.GetByteCount(text));

		for(int i = 0; i < pass.Length; i++)
		{
			for(int j = 0; j < pass.Length; j++)
			{
				// Swaps depend on the current byte values, so the same text always gives the same
				// order. Changing the loops changes every check string.
				if(random(pass[i] + pass[j]) < 0.5f)
				{
					byte temp = pass[i];
					pass[i] = pass[j];
					pass[j] = temp;
				}
			}
		}
		
		foreach(var t in pass)
			result += t.ToString("x2");
		
		return result;
	}
	public static string Encode(this string toEncode)
	{
		// Characters outside ASCII are replaced during encoding, so they don't survive a round
		// trip through Decode.
		byte[] toEncodeAsBytes  = System.Text.Encoding.ASCII.GetBytes(toEncode);
		string returnValue      = System.Convert.ToBase64String(toEncodeAsBytes);
		
		return returnValue;
	}
	
	public static string Decode(this string encodedData)
	{
		byte[] encodedDataAsBytes   = System.Convert.FromBase64String(encodedData);
		string returnValue          = System.Text.Encoding.ASCII.GetString(encodedDataAsBytes);
		
		return returnValue;
	}
}
