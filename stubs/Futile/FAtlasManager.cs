// Stand-in for the Futile 2D framework: FAtlasManager, FAtlas, FAtlasElement and FFont. The art is
// missing, so an atlas is read from a plain data file (Resources/<path>.txt, one element a line
// "name width height", '#' starts a comment) and each element is a blank placeholder laid out in a
// notional texture. A font file holds its line height, its glyph size and the characters it has.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class FAtlasElement
{
	public string name;
	public FAtlas atlas;

	public Rect sourceRect;
	public Vector2 sourceSize;
	public Vector2 sourcePixelSize;

	public Rect uvRect;
	public Vector2 uvTopLeft;
	public Vector2 uvTopRight;
	public Vector2 uvBottomRight;
	public Vector2 uvBottomLeft;

	public FAtlasElement Clone()
	{
		return (FAtlasElement)MemberwiseClone();
	}
}

public class FAtlas
{
	private string _name;
	private Vector2 _textureSize;
	private List<FAtlasElement> _elements = new List<FAtlasElement>();

	// Elements are placed left to right in rows of this notional texture width.
	private const float TEXTURE_WIDTH = 1024.0f;

	public FAtlas(string name)
	{
		_name = name;
	}

	public string name
	{
		get { return _name; }
	}

	public Vector2 textureSize
	{
		get { return _textureSize; }
	}

	public List<FAtlasElement> elements
	{
		get { return _elements; }
	}

	/// <summary>
	/// Gives each element of the given sizes its place in the texture and its uvs.
	/// </summary>
	internal void Layout(List<string> names, List<Vector2> sizes)
	{
		List<Vector2> positions = new List<Vector2>();
		float x = 0;
		float y = 0;
		float rowHeight = 0;

		for (int i = 0; i < sizes.Count; i++)
		{
			if (x > 0 && x + sizes[i].x > TEXTURE_WIDTH)
			{
				x = 0;
				y += rowHeight;
				rowHeight = 0;
			}

			positions.Add(new Vector2(x, y));
			x += sizes[i].x;
			rowHeight = Mathf.Max(rowHeight, sizes[i].y);
		}

		float textureHeight = 1;
		while (textureHeight < y + rowHeight)
		{
			textureHeight *= 2;
		}

		float textureWidth = TEXTURE_WIDTH;
		for (int i = 0; i < sizes.Count; i++)
		{
			textureWidth = Mathf.Max(textureWidth, sizes[i].x);
		}

		_textureSize = new Vector2(textureWidth, textureHeight);

		for (int i = 0; i < sizes.Count; i++)
		{
			FAtlasElement element = new FAtlasElement();
			element.name = names[i];
			element.atlas = this;

			float width = sizes[i].x;
			float height = sizes[i].y;

			element.sourceSize = new Vector2(width, height);
			element.sourcePixelSize = new Vector2(width * Futile.resourceScale, height * Futile.resourceScale);
			element.sourceRect = new Rect(0, 0, width, height);

			// Rows run down from the texture's top, uvs up from its bottom.
			float pixelX = positions[i].x;
			float pixelY = textureHeight - positions[i].y - height * Futile.resourceScale;
			element.uvRect = new Rect(pixelX / textureWidth, pixelY / textureHeight, width * Futile.resourceScale / textureWidth, height * Futile.resourceScale / textureHeight);
			element.uvTopLeft = new Vector2(element.uvRect.xMin, element.uvRect.yMax);
			element.uvTopRight = new Vector2(element.uvRect.xMax, element.uvRect.yMax);
			element.uvBottomRight = new Vector2(element.uvRect.xMax, element.uvRect.yMin);
			element.uvBottomLeft = new Vector2(element.uvRect.xMin, element.uvRect.yMin);

			_elements.Add(element);
		}
	}
}

/// <summary>
/// A font of glyphs of one size: each character it has advances by the glyph width.
/// </summary>
public class FFont
{
	private float _lineHeight;
	private Dictionary<char, FAtlasElement> _charElements = new Dictionary<char, FAtlasElement>();
	private FAtlas _atlas;

	public FFont(string name, float lineHeight, float glyphWidth, float glyphHeight, string characters)
	{
		_lineHeight = lineHeight;

		List<string> names = new List<string>();
		List<Vector2> sizes = new List<Vector2>();
		List<char> chars = new List<char>();

		for (int i = 0; i < characters.Length; i++)
		{
			char c = characters[i];

			if (!chars.Contains(c))
			{
				chars.Add(c);
				names.Add(name + "_" + ((int)c).ToString(CultureInfo.InvariantCulture));
				sizes.Add(new Vector2(glyphWidth, glyphHeight));
			}
		}

		_atlas = new FAtlas(name);
		_atlas.Layout(names, sizes);

		for (int i = 0; i < chars.Count; i++)
		{
			_charElements[chars[i]] = _atlas.elements[i];
		}
	}

	public float lineHeight
	{
		get { return _lineHeight; }
	}

	/// <summary>
	/// The glyph's element, or null when the font lacks the character.
	/// </summary>
	public FAtlasElement GetElementForChar(char c)
	{
		FAtlasElement element;

		if (_charElements.TryGetValue(c, out element))
		{
			return element;
		}

		return null;
	}
}

public class FTextParams
{
}

public class FAtlasManager
{
	private Dictionary<string, FAtlasElement> _elementsByName = new Dictionary<string, FAtlasElement>();
	private Dictionary<string, FFont> _fontsByName = new Dictionary<string, FFont>();

	private static string ReadResource(string resourcePath, string what)
	{
		TextAsset textAsset = Resources.Load(resourcePath, typeof(TextAsset)) as TextAsset;

		if (textAsset == null)
		{
			throw new InvalidOperationException("Couldn't load the " + what + " data from Resources/" + resourcePath);
		}

		return textAsset.text;
	}

	private static string StripComment(string line)
	{
		int hash = line.IndexOf('#');
		return (hash >= 0 ? line.Substring(0, hash) : line).Trim();
	}

	private static float ParseNumber(string text, string resourcePath, int lineNumber)
	{
		float value;

		if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			throw new FormatException("Resources/" + resourcePath + " line " + lineNumber + ": '" + text + "' is not a number");
		}

		return value;
	}

	/// <summary>
	/// Reads Resources/<resourcePath>.txt: one element a line, "name width height".
	/// </summary>
	public void LoadAtlas(string resourcePath)
	{
		string[] lines = ReadResource(resourcePath, "atlas").Split('\n');

		List<string> names = new List<string>();
		List<Vector2> sizes = new List<Vector2>();

		for (int i = 0; i < lines.Length; i++)
		{
			string line = StripComment(lines[i]);

			if (line.Length == 0)
			{
				continue;
			}

			string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

			if (parts.Length != 3)
			{
				throw new FormatException("Resources/" + resourcePath + " line " + (i + 1) + ": expected 'name width height'");
			}

			names.Add(parts[0]);
			sizes.Add(new Vector2(ParseNumber(parts[1], resourcePath, i + 1), ParseNumber(parts[2], resourcePath, i + 1)));
		}

		FAtlas atlas = new FAtlas(resourcePath);
		atlas.Layout(names, sizes);

		for (int i = 0; i < atlas.elements.Count; i++)
		{
			_elementsByName[atlas.elements[i].name] = atlas.elements[i];
		}
	}

	/// <summary>
	/// Reads Resources/<resourcePath>.txt: "lineHeight N", "glyph WIDTH HEIGHT" and any number of
	/// "chars ..." lines listing the characters (\uXXXX stands for one, e.g. \u0020 the space).
	/// </summary>
	public void LoadFont(string fontName, string resourcePath)
	{
		string[] lines = ReadResource(resourcePath, "font").Split('\n');

		float lineHeight = 0;
		float glyphWidth = 0;
		float glyphHeight = 0;
		StringBuilder characters = new StringBuilder();

		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].TrimEnd('\r');

			if (line.StartsWith("chars ", StringComparison.Ordinal))
			{
				AppendCharacters(characters, line.Substring("chars ".Length), resourcePath, i + 1);
				continue;
			}

			line = StripComment(line);

			if (line.Length == 0)
			{
				continue;
			}

			string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

			if (parts[0] == "lineHeight" && parts.Length == 2)
			{
				lineHeight = ParseNumber(parts[1], resourcePath, i + 1);
			}
			else if (parts[0] == "glyph" && parts.Length == 3)
			{
				glyphWidth = ParseNumber(parts[1], resourcePath, i + 1);
				glyphHeight = ParseNumber(parts[2], resourcePath, i + 1);
			}
			else
			{
				throw new FormatException("Resources/" + resourcePath + " line " + (i + 1) + ": unknown line '" + line + "'");
			}
		}

		_fontsByName[fontName] = new FFont(fontName, lineHeight, glyphWidth, glyphHeight, characters.ToString());
	}

	private static void AppendCharacters(StringBuilder characters, string text, string resourcePath, int lineNumber)
	{
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '\\' && i + 5 < text.Length && text[i + 1] == 'u')
			{
				int code;

				if (!int.TryParse(text.Substring(i + 2, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
				{
					throw new FormatException("Resources/" + resourcePath + " line " + lineNumber + ": bad \\u escape");
				}

				characters.Append((char)code);
				i += 5;
			}
			else if (text[i] != ' ' && text[i] != '\t')
			{
				characters.Append(text[i]);
			}
		}
	}

	/// <summary>
	/// An unknown name is an error that names it.
	/// </summary>
	public FAtlasElement GetElementWithName(string elementName)
	{
		FAtlasElement element;

		if (elementName != null && _elementsByName.TryGetValue(elementName, out element))
		{
			return element;
		}

		throw new KeyNotFoundException("Couldn't find the atlas element named '" + elementName + "'");
	}

	/// <summary>
	/// The font loaded under that name, or null.
	/// </summary>
	public FFont GetFontWithName(string fontName)
	{
		FFont font;

		if (fontName != null && _fontsByName.TryGetValue(fontName, out font))
		{
			return font;
		}

		return null;
	}
}
