/*
 * Builds a platform from a full-height solid column, two inset strips that can widen it, a shadow
 * strip and a row of top tiles taken from a pool shared by all platforms, with the centre tile
 * marked as the sweet spot. Reset must run before use: it returns earlier tops to the pool and
 * lays out new ones for a width given in tiles. Move and SetAmplitudes set a base position that
 * Update eases toward and sways around. Update also drives the sweet-spot blink and keeps the
 * shadow spanning the column plus insets. The diamond and score marker are linked to this platform
 * but added to layers the caller passes in.
 */
using System.Collections.Generic;
using UnityEngine;

public class Platform : FContainer
{
	public EaseMethods easeMethod = EaseMethods.easeMethodOutBack;

	public int platformId;

	private FSprite _column;
	private FSprite _shadow;
	
	private FSprite _leftInset;
	private FSprite _rightInset;
	private FSprite _sweetSpot;
	
	private static Color _sweetSpotColorNormal = RXColor.GetColorFromHex (0xD92E3B);
	private static Color _sweetSpotColorBlink = RXColor.GetColorFromHex (0xF0F731);

	private int _sweetSpotIdx;
	public int sweetSpotIdx { get {return _sweetSpotIdx;} }
	private bool _blinkSweetSpot;
	private float _blinkSweetSpotProgress;

	private Diamond _diamond;
	
	private ScoreMarker _scoreMarker;
	
	private FSprite _crack;

	/// <summary>
	/// These statics are read from the atlas when the type is first used, so the atlas must already
	/// hold these elements; each inset is a quarter of a tile wide.
	/// </summary>
	public static float topWidth = Futile.atlasManager.GetElementWithName("Platform_Top").sourceRect.width;
	public static float topHeight = Futile.atlasManager.GetElementWithName("Platform_Top").sourceRect.height;
	public static float columnHeight = Futile.atlasManager.GetElementWithName("Platform").sourceRect.height;
	public static float _insetWidth = Futile.atlasManager.GetElementWithName("Platform_Top").sourceRect.width * 0.25f;

	/// <summary>
	/// Shared across every platform; Destroy puts tops back so Reset can reuse them.
	/// </summary>
	private static ObjectPool<FSprite> _tops = new ObjectPool<FSprite>(() => {return new FSprite("Platform_Top");});
	private List<FSprite> _activeTops = new List<FSprite>();
	
	private float _width;
	public float width{get{return _width;}}

	private int _widthInColumns;
	public int widthInColumns{get{return _widthInColumns;}}

	private bool _isEven;
	private float _topOffset;

	public Platform ()
	{	
		_column = new FSprite("Platform");
		_column.shader = SwingGameMain.instance.solidShader; 
		_column.anchorY = 1;
		// With anchorY 1 the column hangs down from the platform's origin and is stretched to the
		// full game height.
		_column.scaleY = Defines.GAME_HEIGHT / _column.height;
		AddChild(_column);

		_leftInset = new FSprite("Platform");
		_leftInset.shader = SwingGameMain.instance.solidShader;
		// Anchored on the right edge so the left inset grows outward from the column's left side.
		_leftInset.anchorX = 1;
		_leftInset.anchorY = 1;
		_leftInset.scaleY = _column.scaleY;
		AddChild(_leftInset);

		_rightInset = new FSprite("Platform");
		_rightInset.shader = SwingGameMain.instance.solidShader;
		_rightInset.anchorX = 0;
		_rightInset.anchorY = 1;
		_rightInset.scaleY = _column.scaleY;
		AddChild(_rightInset);

		_shadow = new FBicolorSprite("Platform_Shadow");
		_shadow.shader = SwingGameMain.instance.solidShader; 
		_shadow.color = RXColor.GetColorFromHex(0xD59266);
		_shadow.anchorX = 0;
		_shadow.anchorY = 1;
		_shadow.height = 3;
		AddChild(_shadow);

		_sweetSpot = new FSprite("Platform_Top_Sweetspot");
		_sweetSpot.color = _sweetSpotColorNormal;
		_sweetSpot.anchorY = 1;
		AddChild(_sweetSpot);

		_leftTop = new FWipeSprite("Platform_Top");
		_leftTop.anchorY = 1;
		_rightTop = new FWipeSprite("Platform_Top");
		_rightTop.anchorY = 1;

		_diamond = new Diamond();
		_scoreMarker = new ScoreMarker();
		
		_crack = new FSprite("Crack");
		_crack.anchorX = 1;
	}
	
	public void Destroy ()
	{
		foreach (FSprite sprite in _activeTops)
		{
			sprite.RemoveFromContainer();
			_tops.PutObject(sprite);
		}
		_activeTops.Clear();
		_diamond.Reset();
		_diamond.RemoveFromContainer();
		_scoreMarker.RemoveFromContainer();
	}

	public void Reset (int width, bool addSweetSpot)
	{
		// Tops from the previous layout go back to the pool first; otherwise they would pile up as
		// children.
		Destroy();

		_leftTop.RemoveFromContainer();
		_rightTop.RemoveFromContainer();

		_widthInColumns = width;
		_width = width * topWidth;
		_column.width = _width - _insetWidth * 2;

		_leftInset.width = 0;
		_leftInset.x = -_column.width*0.5f;
		_rightInset.width = 0;
		_rightInset.x = _column.width*0.5f;

		// This places the sweet spot on the centre tile: width 4 gives index 1, width 5 gives
		// index 2, width 1 gives 0.
		if (width == 1)
		{
			_sweetSpotIdx = 0;
		}
		else if (width % 2 == 0)
		{
			_sweetSpotIdx = width / 2 - 1;
		}
		else
		{
			_sweetSpotIdx = width / 2;
		}

		_isEven = width % 2 == 0;
		_topOffset = (_isEven ? topWidth * 0.5f : 0);

		// Even widths lay width-1 full tiles shifted right by half a tile, with the two half-wiped
		// edge tiles centred on the platform's ends.
		int loopCount = _isEven ? width - 1 : width;

		if (_isEven)
		{
			AddChild(_leftTop);
			_leftTop.wipeRightAmount = 0.5f;
			_leftTop.x = -_width*0.5f;
			
			AddChild(_rightTop);
			_rightTop.wipeLeftAmount = 0.5f;
			_rightTop.x = _width*0.5f;
		}
		
		for (int i=0; i<loopCount; i++)
		{
			FSprite sprite = _tops.GetObject();
			sprite.shader = SwingGameMain.instance.solidShader; 

			sprite.anchorY = 1;
			// Example, width 4 with tile width t: offset t/2 puts the three tiles at -t, 0 and t,
			// so index 1 sits at x 0.
			sprite.x = -_width*0.5f + topWidth * 0.5f + i * topWidth + _topOffset;
			sprite.y = 0;

			_activeTops.Add(sprite);
			AddChild(sprite);

			if (i == _sweetSpotIdx)
			{
				_sweetSpot.x = sprite.x;
			}
		}
		_sweetSpot.MoveToFront();
		
		_sweetSpot.alpha = (addSweetSpot ? 0.8f : 0);

		// Needs at least one active top, so width must be at least 1.
		_shadow.y = -_activeTops[0].height;

		// Clears any sway so a reused platform starts still.
		_ampX = 0;
		_ampY = 0;
		_ampProgress = 0;
		
		_diamond.RemoveFromContainer();
		_scoreMarker.RemoveFromContainer();
		
		_crack.RemoveFromContainer();
		_crack.scaleX = 1;

	}
	
	/// <summary>
	/// Maps a local x to a tile index, returning -1 left of the platform and widthInColumns right
	/// of it. Example, width 4: x 0 becomes -t/2, then (-t/2 + 2t)/t = 1.5, giving index 1, the
	/// sweet spot.
	/// </summary>
	public int GetHitIdx (float x)
	{
		x -= _topOffset;
		if (x < -width*0.5f)
		{
			return -1;
		}
		if (x > width*0.5f)
		{
			return widthInColumns;
		}
		return (int)((x + width*0.5f)/topWidth);
	}
	
	public void RemoveSweetSpot (float delay)
	{
		Go.to(_sweetSpot, 0.2f, new TweenConfig().setDelay(delay).floatProp("alpha", 0, false));
	}

	public void BlinkSweetSpot ()
	{
		_blinkSweetSpot = true;
		_blinkSweetSpotProgress = 0;
	}

	public void AddCrack (float y)
	{
		// The crack is shown only more than 1.2 tile heights below the top, pinned to the column's
		// right edge and extending left, shrunk to fit a narrower column.
		if (y < -topHeight*1.2f)
		{
			_crack.x = _width * 0.5f - _insetWidth;
			_crack.y = y;
			AddChild(_crack);
			if (_crack.width > _column.width)
			{
				_crack.scaleX = _column.width / _crack.width;
			}
		}
	}

	public void AddDiamond (FContainer diamondLayer)
	{
		_diamond.Reset();
		_diamond.xBase = 0;
		// The diamond is linked back to this platform before its first Update and only then added
		// to the given layer.
		_diamond.yBase = _diamond.height;
		_diamond.platform = this;
		_diamond.Update();
		diamondLayer.AddChild(_diamond);
	}

	public void AddScoreMarker (FContainer layer, string text)
	{
		// A marker already on stage is taken off before being reset and added again.
		if (_scoreMarker.stage != null)
		{
			_scoreMarker.RemoveFromContainer();
		}
		_scoreMarker.Reset(text);
		_scoreMarker.xBase = 0;
		_scoreMarker.yBase = 2;
		_scoreMarker.platform = this;
		_scoreMarker.Update();
		layer.AddChild(_scoreMarker);

	}

	public void RemoveDiamond ()
	{
		_diamond.Drop();
	}

	public void RemoveScoreMarker ()
	{
		_scoreMarker.Remove();
	}

	public bool HasDiamond ()
	{
		// Presence is judged by stage membership, not by a flag.
		return _diamond.stage != null;
	}

	public bool HasScoreMarker ()
	{
		return _scoreMarker.stage != null;
	}

	public Diamond diamond {get{return _diamond;}}

	public void HideRightInset (bool instant = false)
	{
		if (instant)
		{
			_rightInset.width = _insetWidth;
		}
		else
		{
			// A tween starts only from a fully open inset, so repeated calls do not restart one in
			// progress.
			if (_rightInset.width <= 0)
			{
				Go.to(_rightInset, 0.5f, new TweenConfig().floatProp("width", _insetWidth, false));
			}
		}
	}
	
	public void HideLeftInset (bool instant = false)
	{
		if (instant)
		{
			_leftInset.width = _insetWidth;
		}
		else
		{
			if (_leftInset.width <= 0)
			{
				Go.to(_leftInset, 0.5f, new TweenConfig().floatProp("width", _insetWidth, false));
			}
		}
	}
	
	/// <summary>
	/// For even widths, after 0.1 s the left edge tile wipes open to full while it and every full
	/// top slide right by half a tile over 0.4 s.
	/// </summary>
	public void ShiftTops ()
	{
		if (_isEven)
		{
			float duration = 0.4f;
			float delay = 0.1f;
			Go.to(_leftTop, duration, new TweenConfig().setDelay(delay).floatProp("wipeRightAmount", 1, false));
			Go.to(_leftTop, duration, new TweenConfig().setDelay(delay).floatProp("x", _leftTop.x+topWidth*0.5f, false));
			for (int i=0; i<_activeTops.Count; i++)
			{
				FSprite top = _activeTops[i];
				Go.to(top, duration, new TweenConfig().setDelay(delay).floatProp("x", top.x+topWidth*0.5f, false));
			}
		}
	}
	
	/// <summary>
	/// Uncovered inset width: _insetWidth while the inset is open, 0 once it is hidden.
	/// </summary>
	public float leftInsetWidth {get{return _insetWidth - _leftInset.width;}}
	public float rightInsetWidth {get{return _insetWidth - _rightInset.width;}}

	private bool _moving;
	public float xBase;
	public float yBase;
	public float xOffset;
	public float yOffset;
	private float _progress;
	
	private float _ampX;
	private float _ampY;
	private float _ampProgress;

	public void Move (float newX, float newY, bool instant)
	{
		if (instant)
		{
			xBase = newX;
			yBase = newY;
			x = xBase;
			y = yBase;
		}
		else
		{
			// The offset is old minus new, so Update eases from the old position: xBase 100 to
			// newX 300 gives -200, so x starts at 100 and ends at 300.
			xOffset = xBase - newX;
			yOffset = yBase - newY;
			xBase = newX;
			yBase = newY;
			_moving = true;
			_progress = 0;
		}
	}

	public void SetAmplitudes (float ampX, float ampY)
	{
		// Turning sway off folds the current sway displacement into the base so the platform does
		// not jump.
		if (ampX == 0 && ampY == 0)
		{
			xBase += Mathf.Sin (_ampProgress) * _ampX;
			yBase += Mathf.Cos (_ampProgress) * _ampY;
		}

		_ampX = ampX;
		_ampY = ampY;
	}

	private FWipeSprite _leftTop;
	private FWipeSprite _rightTop;

	public void Update (float time)
	{
		// The sway phase advances even with zero amplitudes.
		_ampProgress += time * 3;
		if (_moving)
		{
			// A move takes half a second; when it ends the position snaps to base plus sway.
			_progress += time * 2;
			x = xBase + NMMath.Lerp_clamp_ease(xOffset, 0, _progress, easeMethod) + Mathf.Sin (_ampProgress) * _ampX;
			y = yBase + NMMath.Lerp_clamp_ease(yOffset, 0, _progress, easeMethod) + Mathf.Cos (_ampProgress) * _ampY;
			if (_progress >= 1)
			{
				x = xBase + Mathf.Sin(_ampProgress) * _ampX;
				y = yBase + Mathf.Cos(_ampProgress) * _ampY;
				_moving = false;
			}
		}
		else
		{
			x = xBase + Mathf.Sin(_ampProgress) * _ampX;
			y = yBase + Mathf.Cos(_ampProgress) * _ampY;
		}
		
		if (_blinkSweetSpot)
		{
			_blinkSweetSpotProgress += time * 3;
			// The blink lasts a third of a second; sin(p·6π) gives three colour cycles, then the
			// colour is restored and the sweet spot fades out.
			_sweetSpot.color = Color.Lerp(_sweetSpotColorNormal, _sweetSpotColorBlink, 0.5f + Mathf.Sin (_blinkSweetSpotProgress*Mathf.PI*6)*0.5f);
			if (_blinkSweetSpotProgress >= 1)
			{
				_sweetSpot.color = _sweetSpotColorNormal;
				_blinkSweetSpot = false;
				RemoveSweetSpot(0);
			}
		}
		
		// The shadow spans the column plus both insets, starting at the left inset's outer edge,
		// and is only assigned when it changes.
		float sw = _column.width + _leftInset.width + _rightInset.width;
		if (_shadow.width != sw)
		{
			_shadow.width = sw;
		}
		float sx = -_column.width*0.5f - _leftInset.width;
		if (_shadow.x != sx)
		{
			_shadow.x = sx;
		}
	}
}
