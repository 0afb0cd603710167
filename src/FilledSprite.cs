/*
 * Covers a width by height area with copies of one atlas element, as a grid of quads, one facet
 * per tile. The last column and row are cut short. Their UVs shrink by the same fraction, so the
 * texture is cropped rather than squeezed. UpdateLocalVertices fills _gridVertices in local space.
 * PopulateRenderLayer copies colours, transformed vertices and UVs into the render layer, starting
 * at this sprite's first facet.
 */
using UnityEngine;

public class FilledSprite : FSprite
{
	
	private Vector2[] _gridVertices;
	private int _nrOfVertices;
	
	private float _totalWidth;
	private float _totalHeight;
	private float _tileWidth;
	private float _tileHeight;
	
	private int _tilesX;
	private int _tilesY;

	public string name;
	public FilledSprite(string elementName, float width, float height, float tileScaleX = 1.0f, float tileScaleY = 1.0f)
	{
		_totalWidth = width;
		_totalHeight = height;
		
		FAtlasElement tile = Futile.atlasManager.GetElementWithName(elementName);
		
		_tileWidth = tile.sourceSize.x * tileScaleX;
		_tileHeight = tile.sourceSize.y * tileScaleY;
		
		// Rounded up, so a 250-wide area with 100-wide tiles uses 3 columns, the last one 50 wide.
		_tilesX = Mathf.CeilToInt(_totalWidth / _tileWidth);
		_tilesY = Mathf.CeilToInt(_totalHeight / _tileHeight);
		
		int nrOfFacets = _tilesX * _tilesY;
		
		Init (FFacetType.Quad, Futile.atlasManager.GetElementWithName(elementName), nrOfFacets);
		
		_nrOfVertices = _tilesX * _tilesY * 4;
		_gridVertices = new Vector2[_nrOfVertices];

		_isAlphaDirty = true;
		
		UpdateLocalVertices();
	}
	
	public void Refresh(){
		_isMeshDirty = true;
	}

	public override void UpdateLocalVertices()
	{
		if(_gridVertices != null)
		{
			// The anchor shifts the whole grid, so anchor 0.5 centres the area on the node.
			float originX = - _anchorX * _totalWidth;
			float originY = - _anchorY * _totalHeight;
			
			float width = _tileWidth;
			float height = _tileHeight;
		
			for(int y = 0; y < _tilesY; y++)
			{
				// Only the last row (and, below, the last column) uses the remainder. For 250 over
				// 100 that is 250 - 2*100 = 50.
				height =  y < _tilesY-1 ? _tileHeight : _totalHeight - (_tilesY-1) * _tileHeight;
				for(int x = 0; x < _tilesX; x++)
				{
					width = x < _tilesX - 1 ? _tileWidth : _totalWidth - (_tilesX-1) * _tileWidth; 
								
					int tileIndex = y * _tilesX + x;
					
					// Four vertices per tile in the order top-left, top-right, bottom-right,
					// bottom-left. That order is shared with the layer's vertices, colours and
					// UVs.
					int iTopLeft = tileIndex * 4;
					int iTopRight = (tileIndex * 4) + 1;
					int iBottomRight = (tileIndex * 4) + 2;
					int iBottomLeft = (tileIndex * 4) + 3;
				
					
					_gridVertices[iTopLeft].x = originX + _tileWidth * x;
					// Each tile's bottom sits on the tile-height grid, so a short last row loses
					// its top part.
					_gridVertices[iTopLeft].y = originY + _tileHeight * y + height;
					
					_gridVertices[iTopRight].x = originX + _tileWidth * x + width;										
					_gridVertices[iTopRight].y = originY + _tileHeight * y + height;
					
					_gridVertices[iBottomRight].x = originX + _tileWidth * x + width;										
					_gridVertices[iBottomRight].y = originY + _tileHeight * y;
					
					_gridVertices[iBottomLeft].x = originX + _tileWidth * x;										
					_gridVertices[iBottomLeft].y = originY + _tileHeight * y;
				}
			}
		}
		
		base.UpdateLocalVertices();
	}

	public override void PopulateRenderLayer()
	{		
		// Does nothing unless the sprite is on stage and has facets allocated, which is what -1
		// rules out.
		if(_isOnStage && _firstFacetIndex != -1)
		{
			_isMeshDirty = false;
			int startVertexIndex = _firstFacetIndex * 4;
						
			Color[] colors = _renderLayer.colors;		
			
			for(int y = 0; y < _tilesY; y++)
			{
				for(int x = 0; x < _tilesX; x++)
				{
					int tileIndex = y * _tilesX + x;
					
					int iTopLeft = startVertexIndex + (tileIndex * 4);
					int iTopRight = startVertexIndex + (tileIndex * 4) + 1;
					int iBottomRight = startVertexIndex + (tileIndex * 4) + 2;
					int iBottomLeft = startVertexIndex + (tileIndex * 4) + 3;
					
					colors[iTopLeft] = _alphaColor;
					colors[iTopRight] = _alphaColor;
					colors[iBottomRight] = _alphaColor;
					colors[iBottomLeft] = _alphaColor;
					
				}
			}
			
			
			
						
			Vector3[] vertices = _renderLayer.vertices;
				
			for(int y = 0; y < _tilesY; y++)
			{		
				for(int x = 0; x < _tilesX; x++)
				{									
					int tileIndex = y * _tilesX + x;
					
					int iTopLeft = startVertexIndex + (tileIndex * 4);
					int iTopRight = startVertexIndex + (tileIndex * 4) + 1;
					int iBottomRight = startVertexIndex + (tileIndex * 4) + 2;
					int iBottomLeft = startVertexIndex + (tileIndex * 4) + 3;
					
				
					// _gridVertices is indexed from zero, while the layer arrays start at
					// startVertexIndex, hence the subtraction.
					_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[iTopLeft], _gridVertices[iTopLeft - startVertexIndex],0.0f);
					_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[iTopRight], _gridVertices[iTopRight - startVertexIndex],0.0f);
					_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[iBottomRight], _gridVertices[iBottomRight - startVertexIndex],0.0f);
					_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[iBottomLeft], _gridVertices[iBottomLeft - startVertexIndex],0.0f);

				}
			}
			
			
			// The fraction of a tile that the last column or row covers, 0.5 in the 250-over-100
			// example.
			float uvXr = (_totalWidth - (_tilesX-1) * _tileWidth) / _tileWidth;
			float uvYr = (_totalHeight - (_tilesY-1) * _tileHeight) / _tileHeight;
			
			
			Vector2[] uvs = _renderLayer.uvs;
			float uvW = _element.uvTopRight.x - _element.uvTopLeft.x;
			float uvH = _element.uvTopLeft.y - _element.uvBottomLeft.y;
			


			for(int y = 0; y < _tilesY; y++)
			{
				float tmpH = y < _tilesY-1 ? 1.0f : uvYr;
				for(int x = 0; x < _tilesX; x++)
				{

					float tmpW = x < _tilesX - 1 ? 1.0f : uvXr;
					
					int tileIndex = y * _tilesX + x;
					
					int iTopLeft = startVertexIndex + (tileIndex * 4);
					int iTopRight = startVertexIndex + (tileIndex * 4) + 1;
					int iBottomRight = startVertexIndex + (tileIndex * 4) + 2;
					int iBottomLeft = startVertexIndex + (tileIndex * 4) + 3;
				
				
					// UVs are anchored at the element's bottom-left and reach up and right by tmpW
					// and tmpH of its UV size. A partial tile therefore shows the bottom-left part
					// of the image, matching the geometry cut from the top and right.
					uvs[iTopLeft].x = _element.uvBottomLeft.x;	
					uvs[iTopLeft].y = _element.uvBottomLeft.y + uvH * tmpH;
				
					uvs[iTopRight].x = _element.uvBottomLeft.x + uvW * tmpW;
					uvs[iTopRight].y = _element.uvBottomLeft.y + uvH * tmpH;					
				
					uvs[iBottomRight].x = _element.uvBottomLeft.x + uvW * tmpW;
					uvs[iBottomRight].y = _element.uvBottomLeft.y;					
				
					uvs[iBottomLeft].x = _element.uvBottomLeft.x;	
					uvs[iBottomLeft].y = _element.uvBottomLeft.y;
				}
			}
						
			_renderLayer.HandleVertsChange();
		}
	}

	public float totalWidth
	{
		get{ return _totalWidth;}
	}
	
	public float totalHeight
	{
		get{ return _totalHeight;}
	}
	
	public float tileWidth
	{
		get{ return _tileWidth;}
	}
	
	public float tileHeight
	{
		get{ return _tileHeight;}
	}
}
