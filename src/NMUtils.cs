/*
 * Debugging and display helpers for the node and font classes. HasPrintableCharacters tests
 * whether a font can draw any character of a string. LogNode and LogContainer print a node tree
 * depth first to the Unity console, and GetFormattedValue renders an integer with digit grouping.
 */
using UnityEngine;
using System;

public class NMUtils
{
	public NMUtils ()
	{
	}
	
	public static bool HasPrintableCharacters( FFont font, string text)
	{
		if (font == null) return false;
		
		char[] chars = text.ToCharArray();
		// Returns at the first character the font has an element for, so an empty string yields
		// false.
		for (int i = 0, iMax = chars.Length; i < iMax; ++i)
		{
			if (font.GetElementForChar(chars[i])!=null) return true;
		}
		return false;
	}

	public static void LogNode(FNode node, int depth = 1)
	{
		// The type comparison is exact, so a subclass of FSprite or FLabel falls through to the
		// generic branch.
		if (node.GetType() == typeof(FSprite))
		{
			FSprite sprite = node as FSprite;
			UnityEngine.Debug.Log(string.Empty + '-'.Repeat(depth) + sprite + ", (" + sprite.x + ", " + sprite.y + "), " + sprite.element.name);
		}
		else if (node.GetType() == typeof(FLabel))
		{
			FLabel label = node as FLabel;
			UnityEngine.Debug.Log(string.Empty + '-'.Repeat(depth) + label + ", (" + label.x + ", " + label.y + "), " + label.text);
		}
		else
		{
			UnityEngine.Debug.Log(string.Empty + '-'.Repeat(depth) + node);
		}
	}

	public static void LogContainer(FContainer container, int depth = 1)
	{
		LogNode(container, depth);
		for (int i = 0; i < container.GetChildCount(); ++i)
		{
			FNode child = container.GetChildAt(i);
			if (child is FContainer)
			{
				LogContainer(child as FContainer, depth + 1);
			}
			else
			{
				LogNode(child, depth + 1);
			}
		}
	}

	public static string GetFormattedValue(int value)
	{
		// Grouping follows the current culture; for example, 1234567 becomes "1,234,567" under an
		// English culture.
		return String.Format("{0:#,##0}", value);
	}
}
