/*
 * Builds a sprite showing only part of an atlas element. subRec gives fractions of the element's
 * source size, such as (0.5, 0, 0.5, 1) for the right half. The cloned element's trimmed area is
 * intersected with that region in texture pixels, and its sourceRect, uvRect, corner UVs and sizes
 * are then rewritten before Init.
 */
using UnityEngine;

public class FSubSprite : FSprite
{
	public FSubSprite(string elementName, Rect subRec)
	{
		FAtlasElement element = Futile.atlasManager.GetElementWithName(elementName).Clone();
		

		Vector2 sourceSize = new Vector2(element.sourceSize.x * subRec.width, element.sourceSize.y * subRec.height);
		
		Vector2 textureSize = element.atlas.textureSize;
		Rect uvRectInPixels = new Rect(element.uvRect.x * textureSize.x, element.uvRect.y * textureSize.y, element.uvRect.width * textureSize.x, element.uvRect.height * textureSize.y);
		// Places the full untrimmed source frame in texture pixels by stepping back from the
		// trimmed pixels by the trim offset.
		Rect sourceRectInPixels = new Rect(uvRectInPixels.x - element.sourceRect.x * Futile.resourceScale, uvRectInPixels.y - element.sourceRect.y * Futile.resourceScale, element.sourceSize.x * Futile.resourceScale, element.sourceSize.y * Futile.resourceScale);
		
		Rect subRectInSourceRectCoordinates = new Rect(sourceRectInPixels.x + sourceRectInPixels.width * subRec.x, sourceRectInPixels.y + sourceRectInPixels.height * subRec.y, sourceRectInPixels.width * subRec.width, sourceRectInPixels.height * subRec.height);
		// The trimmed pixels actually stored in the texture, scaled by resourceScale.
		Rect cropRectInTextureCoordinates = new Rect(sourceRectInPixels.x + element.sourceRect.x*Futile.resourceScale, sourceRectInPixels.y + element.sourceRect.y*Futile.resourceScale, (element.sourceRect.width * Futile.resourceScale), (element.sourceRect.height * Futile.resourceScale));

		// Clamps the trimmed area to the requested region. With no trim, a 100-wide source at x
		// 200 and subRec x 0.5 width 0.5 gives 250..300.
		Rect intersectRect = cropRectInTextureCoordinates;
		if(intersectRect.xMin < subRectInSourceRectCoordinates.xMin) intersectRect.xMin = subRectInSourceRectCoordinates.xMin;
		if(intersectRect.yMin < subRectInSourceRectCoordinates.yMin) intersectRect.yMin = subRectInSourceRectCoordinates.yMin;
		if(intersectRect.xMax > subRectInSourceRectCoordinates.xMax) intersectRect.xMax = subRectInSourceRectCoordinates.xMax;
		if(intersectRect.yMax > subRectInSourceRectCoordinates.yMax) intersectRect.yMax = subRectInSourceRectCoordinates.yMax;
		// The new trim offset is measured from the region's origin and converted back to points.
		// In that example it is x 0 with width 50, and the UVs start at 250 divided by the texture
		// width.
		element.sourceRect = new Rect((intersectRect.x - subRectInSourceRectCoordinates.x)*Futile.resourceScaleInverse, (intersectRect.y - subRectInSourceRectCoordinates.y)*Futile.resourceScaleInverse, intersectRect.width*Futile.resourceScaleInverse, intersectRect.height*Futile.resourceScaleInverse);		
		element.uvRect = new Rect(intersectRect.x / textureSize.x, intersectRect.y / textureSize.y, intersectRect.width / textureSize.x, intersectRect.height / textureSize.y);
		element.uvTopLeft.Set(element.uvRect.xMin, element.uvRect.yMax);
		element.uvTopRight.Set(element.uvRect.xMax, element.uvRect.yMax);
		element.uvBottomRight.Set(element.uvRect.xMax, element.uvRect.yMin);
		element.uvBottomLeft.Set(element.uvRect.xMin, element.uvRect.yMin);
		
		element.sourceSize = sourceSize;
		element.sourcePixelSize.Set(element.sourcePixelSize.x*subRec.width, element.sourcePixelSize.y*subRec.height);
		

		_localVertices = new Vector2[4];
		
		Init (FFacetType.Quad, element, 1);
		
		_isAlphaDirty = true;
		
		UpdateLocalVertices();
	}
}
