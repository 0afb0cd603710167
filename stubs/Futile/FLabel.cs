// Stand-in for the Futile 2D framework: FLabel, a line or lines of text in a loaded font. Nothing is
// drawn; the text is measured from the font's glyphs: the widest line's sum of glyph advances by
// the number of lines times the line height, anchored like a sprite. Characters that the font
// lacks are skipped.
using System;
using UnityEngine;

public class FLabel : FNode
{
	protected FFont _font;
	protected FTextParams _textParams;
	protected string _text;
	protected bool _doesTextNeedUpdate;

	protected float _anchorX = 0.5f;
	protected float _anchorY = 0.5f;
	protected Color _color = Color.white;

	protected Rect _textRect;

	public FLabel(string fontName, string text) : this(fontName, text, new FTextParams())
	{
	}

	public FLabel(string fontName, string text, FTextParams textParams) : base()
	{
		_font = Futile.atlasManager.GetFontWithName(fontName);

		if (_font == null)
		{
			throw new InvalidOperationException("Couldn't find the font named '" + fontName + "'");
		}

		_textParams = textParams;
		_text = text ?? string.Empty;
		_doesTextNeedUpdate = true;

		CreateTextQuads();
	}

	/// <summary>
	/// Measures _text with the font and anchors the result into textRect.
	/// </summary>
	public void CreateTextQuads()
	{
		_doesTextNeedUpdate = false;

		string[] lines = (_text ?? string.Empty).Split('\n');
		float widest = 0;

		for (int i = 0; i < lines.Length; i++)
		{
			float lineWidth = 0;
			string line = lines[i];

			for (int c = 0; c < line.Length; c++)
			{
				FAtlasElement glyph = _font.GetElementForChar(line[c]);

				if (glyph != null)
				{
					lineWidth += glyph.sourceSize.x;
				}
			}

			widest = Mathf.Max(widest, lineWidth);
		}

		float width = widest;
		float height = lines.Length * _font.lineHeight;

		_textRect = new Rect(-_anchorX * width, -_anchorY * height, width, height);
	}

	public string text
	{
		get { return _text; }
		set
		{
			if (_text != value)
			{
				_text = value ?? string.Empty;
				_doesTextNeedUpdate = true;
				CreateTextQuads();
			}
		}
	}

	/// <summary>
	/// The text's area in the label's space (unscaled).
	/// </summary>
	public Rect textRect
	{
		get
		{
			if (_doesTextNeedUpdate)
			{
				CreateTextQuads();
			}

			return _textRect;
		}
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public float anchorX
	{
		get { return _anchorX; }
		set
		{
			_anchorX = value;
			CreateTextQuads();
		}
	}

	public float anchorY
	{
		get { return _anchorY; }
		set
		{
			_anchorY = value;
			CreateTextQuads();
		}
	}
}
