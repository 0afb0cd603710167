// Stand-in for the Futile 2D framework: FSprite (an atlas element drawn as quads, with Futile's
// facet internals folded in), FFacetType, FRenderLayer and FShader. Nothing is drawn: a sprite on
// a stage owns a render layer with room for its facets, and the frame's redraw fills it through
// PopulateRenderLayer whenever the sprite's mesh, colour or place on the screen changed.
using UnityEngine;

public enum FFacetType
{
	Quad,
	Triangle
}

public class FShader
{
	public static FShader Basic = new FShader("Basic");
	public static FShader Additive = new FShader("Additive");

	public string name;

	public FShader(string name)
	{
		this.name = name;
	}
}

/// <summary>
/// The vertex arrays of one sprite's facets: 4 vertices a quad, 3 a triangle.
/// </summary>
public class FRenderLayer
{
	public Vector3[] vertices;
	public Vector2[] uvs;
	public Color[] colors;

	public FRenderLayer(FFacetType facetType, int numberOfFacets)
	{
		int vertexCount = numberOfFacets * (facetType == FFacetType.Quad ? 4 : 3);
		vertices = new Vector3[vertexCount];
		uvs = new Vector2[vertexCount];
		colors = new Color[vertexCount];
	}

	public void HandleVertsChange()
	{
	}
}

public class FSprite : FNode
{
	protected FAtlasElement _element;
	protected FFacetType _facetType = FFacetType.Quad;
	protected int _numberOfFacets;
	protected FShader _shader = FShader.Basic;

	protected float _anchorX = 0.5f;
	protected float _anchorY = 0.5f;
	protected Color _color = Color.white;
	protected Color _alphaColor = Color.white;

	protected Rect _localRect;
	protected Rect _textureRect;
	protected Vector2[] _localVertices;

	protected FRenderLayer _renderLayer;
	protected int _firstFacetIndex = -1;
	protected bool _isMeshDirty;
	protected bool _isAlphaDirty;

	private float _drawnAlpha = -1.0f;

	/// <summary>
	/// For subclasses that call Init themselves.
	/// </summary>
	protected FSprite() : base()
	{
	}

	public FSprite(string elementName) : this(Futile.atlasManager.GetElementWithName(elementName))
	{
	}

	public FSprite(FAtlasElement element) : base()
	{
		_localVertices = new Vector2[4];

		Init(FFacetType.Quad, element, 1);

		_isAlphaDirty = true;

		UpdateLocalVertices();
	}

	protected void Init(FFacetType facetType, FAtlasElement element, int numberOfFacets)
	{
		_facetType = facetType;
		_numberOfFacets = numberOfFacets;

		if (_isOnStage)
		{
			CreateRenderLayer();
		}

		this.element = element;
	}

	public FAtlasElement element
	{
		get { return _element; }
		set
		{
			_element = value;
			UpdateLocalVertices();
		}
	}

	public void SetElementByName(string elementName)
	{
		element = Futile.atlasManager.GetElementWithName(elementName);
	}

	/// <summary>
	/// The quads' corners in the sprite's space, in the order top left, top right, bottom right,
	/// bottom left for each quad.
	/// </summary>
	public virtual void UpdateLocalVertices()
	{
		_isMeshDirty = true;

		if (_element == null)
		{
			return;
		}

		float sourceWidth = _element.sourceSize.x;
		float sourceHeight = _element.sourceSize.y;

		_localRect = new Rect(-_anchorX * sourceWidth, -_anchorY * sourceHeight, sourceWidth, sourceHeight);
		_textureRect = new Rect(_localRect.x + _element.sourceRect.x, _localRect.y + _element.sourceRect.y, _element.sourceRect.width, _element.sourceRect.height);

		if (_localVertices != null && _localVertices.Length >= 4)
		{
			_localVertices[0].Set(_textureRect.xMin, _textureRect.yMax);
			_localVertices[1].Set(_textureRect.xMax, _textureRect.yMax);
			_localVertices[2].Set(_textureRect.xMax, _textureRect.yMin);
			_localVertices[3].Set(_textureRect.xMin, _textureRect.yMin);
		}
	}

	/// <summary>
	/// Writes the sprite's vertices (through the concatenated matrix), uvs and colours into its
	/// part of the render layer.
	/// </summary>
	public virtual void PopulateRenderLayer()
	{
		if (_isOnStage && _firstFacetIndex != -1)
		{
			_isMeshDirty = false;

			int vertexIndex0 = _firstFacetIndex * 4;

			Vector3[] vertices = _renderLayer.vertices;
			Vector2[] uvs = _renderLayer.uvs;
			Color[] colors = _renderLayer.colors;

			for (int i = 0; i < 4; i++)
			{
				_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[vertexIndex0 + i], _localVertices[i], 0.0f);
				colors[vertexIndex0 + i] = _alphaColor;
			}

			uvs[vertexIndex0] = _element.uvTopLeft;
			uvs[vertexIndex0 + 1] = _element.uvTopRight;
			uvs[vertexIndex0 + 2] = _element.uvBottomRight;
			uvs[vertexIndex0 + 3] = _element.uvBottomLeft;

			_renderLayer.HandleVertsChange();
		}
	}

	private void CreateRenderLayer()
	{
		_renderLayer = new FRenderLayer(_facetType, _numberOfFacets);
		_firstFacetIndex = 0;
		_isMeshDirty = true;
		_isAlphaDirty = true;
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		CreateRenderLayer();
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		_renderLayer = null;
		_firstFacetIndex = -1;
	}

	internal override void Redraw(FMatrix parentMatrix, float parentAlpha)
	{
		if (UpdateConcatenated(parentMatrix, parentAlpha))
		{
			_isMeshDirty = true;
		}

		if (_concatenatedAlpha != _drawnAlpha)
		{
			_isAlphaDirty = true;
		}

		if (_isAlphaDirty)
		{
			_isAlphaDirty = false;
			_drawnAlpha = _concatenatedAlpha;
			_alphaColor = new Color(_color.r, _color.g, _color.b, _color.a * _concatenatedAlpha);
			_isMeshDirty = true;
		}

		if (_isMeshDirty && _isOnStage && _renderLayer != null)
		{
			PopulateRenderLayer();
			_isMeshDirty = false;
		}
	}

	/// <summary>
	/// The sprite's render layer while it is on a stage, otherwise null.
	/// </summary>
	public FRenderLayer renderLayer
	{
		get { return _renderLayer; }
	}

	/// <summary>
	/// The element's size times the scale; setting it sets the scale.
	/// </summary>
	public float width
	{
		get { return _scaleX * _localRect.width; }
		set { _scaleX = value / _localRect.width; }
	}

	public float height
	{
		get { return _scaleY * _localRect.height; }
		set { _scaleY = value / _localRect.height; }
	}

	public float anchorX
	{
		get { return _anchorX; }
		set
		{
			if (_anchorX != value)
			{
				_anchorX = value;
				UpdateLocalVertices();
			}
		}
	}

	public float anchorY
	{
		get { return _anchorY; }
		set
		{
			if (_anchorY != value)
			{
				_anchorY = value;
				UpdateLocalVertices();
			}
		}
	}

	public Color color
	{
		get { return _color; }
		set
		{
			_color = value;
			_isAlphaDirty = true;
		}
	}

	public FShader shader
	{
		get { return _shader; }
		set { _shader = value; }
	}

	/// <summary>
	/// The whole element's area in the sprite's space (anchored, unscaled).
	/// </summary>
	public Rect localRect
	{
		get { return _localRect; }
	}

	/// <summary>
	/// The part of localRect that the element's pixels cover.
	/// </summary>
	public Rect textureRect
	{
		get { return _textureRect; }
	}
}
