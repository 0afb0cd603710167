// Stand-in for the Futile 2D framework: the sprite kinds FSliceSprite (an element stretched to a
// width and height with fixed insets, nine quads), FWipeSprite (an element cut from its sides)
// and FBicolorSprite (a plain sprite here).
using UnityEngine;

public class FSliceSprite : FSprite
{
	private float _width;
	private float _height;
	private float _insetTop;
	private float _insetRight;
	private float _insetBottom;
	private float _insetLeft;

	private Vector2[] _uvVertices = new Vector2[36];

	public FSliceSprite(string elementName, float width, float height, float insetTop, float insetRight, float insetBottom, float insetLeft) : base()
	{
		_width = width;
		_height = height;
		_insetTop = insetTop;
		_insetRight = insetRight;
		_insetBottom = insetBottom;
		_insetLeft = insetLeft;

		_localVertices = new Vector2[36];

		Init(FFacetType.Quad, Futile.atlasManager.GetElementWithName(elementName), 9);

		_isAlphaDirty = true;

		UpdateLocalVertices();
	}

	public override void UpdateLocalVertices()
	{
		_isMeshDirty = true;

		if (_element == null || _uvVertices == null)
		{
			return;
		}

		_localRect = new Rect(-_anchorX * _width, -_anchorY * _height, _width, _height);
		_textureRect = _localRect;

		// Insets that don't fit are shrunk in proportion, so no quad turns inside out.
		float left = _insetLeft;
		float right = _insetRight;
		float top = _insetTop;
		float bottom = _insetBottom;

		if (left + right > Mathf.Abs(_width) && left + right > 0)
		{
			float fit = Mathf.Abs(_width) / (left + right);
			left *= fit;
			right *= fit;
		}

		if (top + bottom > Mathf.Abs(_height) && top + bottom > 0)
		{
			float fit = Mathf.Abs(_height) / (top + bottom);
			top *= fit;
			bottom *= fit;
		}

		float[] xs = new float[] { _localRect.xMin, _localRect.xMin + left, _localRect.xMax - right, _localRect.xMax };
		float[] ys = new float[] { _localRect.yMin, _localRect.yMin + bottom, _localRect.yMax - top, _localRect.yMax };

		Rect uvRect = _element.uvRect;
		float uvPerPointX = _element.sourceSize.x != 0 ? uvRect.width / _element.sourceSize.x : 0;
		float uvPerPointY = _element.sourceSize.y != 0 ? uvRect.height / _element.sourceSize.y : 0;

		float[] us = new float[] { uvRect.xMin, uvRect.xMin + _insetLeft * uvPerPointX, uvRect.xMax - _insetRight * uvPerPointX, uvRect.xMax };
		float[] vs = new float[] { uvRect.yMin, uvRect.yMin + _insetBottom * uvPerPointY, uvRect.yMax - _insetTop * uvPerPointY, uvRect.yMax };

		// Quads row by row from the bottom, each top left, top right, bottom right, bottom left.
		for (int row = 0; row < 3; row++)
		{
			for (int column = 0; column < 3; column++)
			{
				int index = (row * 3 + column) * 4;

				_localVertices[index].Set(xs[column], ys[row + 1]);
				_localVertices[index + 1].Set(xs[column + 1], ys[row + 1]);
				_localVertices[index + 2].Set(xs[column + 1], ys[row]);
				_localVertices[index + 3].Set(xs[column], ys[row]);

				_uvVertices[index].Set(us[column], vs[row + 1]);
				_uvVertices[index + 1].Set(us[column + 1], vs[row + 1]);
				_uvVertices[index + 2].Set(us[column + 1], vs[row]);
				_uvVertices[index + 3].Set(us[column], vs[row]);
			}
		}
	}

	public override void PopulateRenderLayer()
	{
		if (_isOnStage && _firstFacetIndex != -1)
		{
			_isMeshDirty = false;

			int vertexIndex0 = _firstFacetIndex * 4;

			for (int i = 0; i < 36; i++)
			{
				_concatenatedMatrix.ApplyVector3FromLocalVector2(ref _renderLayer.vertices[vertexIndex0 + i], _localVertices[i], 0.0f);
				_renderLayer.uvs[vertexIndex0 + i] = _uvVertices[i];
				_renderLayer.colors[vertexIndex0 + i] = _alphaColor;
			}

			_renderLayer.HandleVertsChange();
		}
	}

	/// <summary>
	/// The slice's own width (the scale is apart from it); setting it restretches the slice.
	/// </summary>
	public new float width
	{
		get { return _width; }
		set
		{
			_width = value;
			UpdateLocalVertices();
		}
	}

	public new float height
	{
		get { return _height; }
		set
		{
			_height = value;
			UpdateLocalVertices();
		}
	}
}

public class FWipeSprite : FSprite
{
	private float _wipeLeftAmount = 1.0f;
	private float _wipeRightAmount = 1.0f;

	private Vector2[] _uvVertices = new Vector2[4];

	public FWipeSprite(string elementName) : base(Futile.atlasManager.GetElementWithName(elementName))
	{
	}

	/// <summary>
	/// The visible part is wipeLeftAmount of the width counted from the left edge, and
	/// wipeRightAmount counted from the right edge; 1 shows it all.
	/// </summary>
	public override void UpdateLocalVertices()
	{
		base.UpdateLocalVertices();

		if (_element == null || _localVertices == null || _uvVertices == null)
		{
			return;
		}

		Rect rect = _textureRect;
		float xMin = Mathf.Max(rect.xMin, rect.xMax - _wipeRightAmount * rect.width);
		float xMax = Mathf.Min(rect.xMax, rect.xMin + _wipeLeftAmount * rect.width);
		float yMin = rect.yMin;
		float yMax = rect.yMax;

		xMax = Mathf.Max(xMin, xMax);

		_localVertices[0].Set(xMin, yMax);
		_localVertices[1].Set(xMax, yMax);
		_localVertices[2].Set(xMax, yMin);
		_localVertices[3].Set(xMin, yMin);

		Rect uvRect = _element.uvRect;

		for (int i = 0; i < 4; i++)
		{
			float u = rect.width != 0 ? (_localVertices[i].x - rect.xMin) / rect.width : 0;
			float v = rect.height != 0 ? (_localVertices[i].y - rect.yMin) / rect.height : 0;
			_uvVertices[i].Set(uvRect.xMin + u * uvRect.width, uvRect.yMin + v * uvRect.height);
		}
	}

	public override void PopulateRenderLayer()
	{
		base.PopulateRenderLayer();

		if (_isOnStage && _firstFacetIndex != -1)
		{
			int vertexIndex0 = _firstFacetIndex * 4;

			for (int i = 0; i < 4; i++)
			{
				_renderLayer.uvs[vertexIndex0 + i] = _uvVertices[i];
			}
		}
	}

	public float wipeLeftAmount
	{
		get { return _wipeLeftAmount; }
		set
		{
			_wipeLeftAmount = Mathf.Clamp01(value);
			UpdateLocalVertices();
		}
	}

	public float wipeRightAmount
	{
		get { return _wipeRightAmount; }
		set
		{
			_wipeRightAmount = Mathf.Clamp01(value);
			UpdateLocalVertices();
		}
	}
}

public class FBicolorSprite : FSprite
{
	public FBicolorSprite(string elementName) : base(Futile.atlasManager.GetElementWithName(elementName))
	{
	}
}
