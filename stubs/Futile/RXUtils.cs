// Stand-in for the Futile 2D framework's helpers: RXColor, RXRandom, RXScroller (a one-axis drag
// with momentum, held inside its bounds and eased back when dragged past them) and the extension
// methods the scripts call (Rect.CloneWithExpansion, char.Repeat, List.GetLastItem).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class RXColor
{
	/// <summary>
	/// 0xRRGGBB to an opaque colour.
	/// </summary>
	public static Color GetColorFromHex(uint hex)
	{
		float r = ((hex >> 16) & 0xFF) / 255.0f;
		float g = ((hex >> 8) & 0xFF) / 255.0f;
		float b = (hex & 0xFF) / 255.0f;
		return new Color(r, g, b, 1.0f);
	}
}

public static class RXRandom
{
	private static System.Random _random = new System.Random();

	/// <summary>
	/// From 0 up to (not including) 1.
	/// </summary>
	public static float Float()
	{
		return (float)_random.NextDouble();
	}
}

public class RXScroller
{
	// Per-frame factors at 60 frames a second; other frame times scale them.
	private const float FRICTION = 0.95f;
	private const float EASE_BACK = 0.2f;
	private const float DRAG_RESISTANCE = 0.5f;
	private const float MIN_SPEED = 1.0f;

	private float _pos;
	private float _speed;
	private float _boundsMin;
	private float _boundsMax;

	private bool _isDragging;
	private float _dragBasePos;
	private float _dragBaseTouch;
	private float _dragTouch;
	private float _previousPos;

	public RXScroller(float startPos, float boundsMin, float boundsMax)
	{
		_pos = startPos;
		_previousPos = startPos;
		_boundsMin = boundsMin;
		_boundsMax = boundsMax;
	}

	public float boundsMax
	{
		get { return _boundsMax; }
		set { _boundsMax = value; }
	}

	public float GetPos()
	{
		return _pos;
	}

	public void SetPos(float pos)
	{
		_pos = pos;
		_previousPos = pos;
		_speed = 0;
	}

	/// <summary>
	/// The position follows the finger the other way: moving the touch up by d lowers it by d.
	/// </summary>
	public void BeginDrag(float touchPos)
	{
		_isDragging = true;
		_speed = 0;
		_dragBasePos = _pos;
		_dragBaseTouch = touchPos;
		_dragTouch = touchPos;
		_previousPos = _pos;
	}

	public void UpdateDrag(float touchPos)
	{
		if (!_isDragging)
		{
			return;
		}

		_dragTouch = touchPos;
		_pos = DragPos();
	}

	public void EndDrag(float touchPos)
	{
		if (!_isDragging)
		{
			return;
		}

		UpdateDrag(touchPos);
		_isDragging = false;
	}

	/// <summary>
	/// Past a bound, a drag moves the position only half as far.
	/// </summary>
	private float DragPos()
	{
		float pos = _dragBasePos - (_dragTouch - _dragBaseTouch);

		if (pos < _boundsMin)
		{
			pos = _boundsMin - (_boundsMin - pos) * DRAG_RESISTANCE;
		}
		else if (pos > _boundsMax)
		{
			pos = _boundsMax + (pos - _boundsMax) * DRAG_RESISTANCE;
		}

		return pos;
	}

	/// <summary>
	/// Call once a frame. Returns true while the position is still moving.
	/// </summary>
	public bool Update()
	{
		float deltaTime = Time.deltaTime;

		if (deltaTime <= 0)
		{
			return _isDragging;
		}

		float frames = deltaTime * 60.0f;

		if (_isDragging)
		{
			// The speed at release is the drag's recent speed in points a frame.
			float frameSpeed = (_pos - _previousPos) / frames;
			_speed = _speed * 0.5f + frameSpeed * 0.5f;
			_previousPos = _pos;
			return true;
		}

		bool isOut = _pos < _boundsMin || _pos > _boundsMax;

		if (isOut)
		{
			float target = _pos < _boundsMin ? _boundsMin : _boundsMax;
			_speed = 0;
			_pos += (target - _pos) * (1.0f - Mathf.Pow(1.0f - EASE_BACK, frames));

			if (Mathf.Abs(target - _pos) < 0.5f)
			{
				_pos = target;
			}
		}
		else if (Mathf.Abs(_speed) >= MIN_SPEED)
		{
			_pos += _speed * frames;
			_speed *= Mathf.Pow(FRICTION, frames);

			// Momentum stops at a bound.
			if (_pos < _boundsMin)
			{
				_pos = _boundsMin;
				_speed = 0;
			}
			else if (_pos > _boundsMax)
			{
				_pos = _boundsMax;
				_speed = 0;
			}
		}
		else
		{
			_speed = 0;
		}

		_previousPos = _pos;

		return isOut || _speed != 0;
	}
}

public static class FExtensions
{
	/// <summary>
	/// The rect grown by the amount on every side.
	/// </summary>
	public static Rect CloneWithExpansion(this Rect rect, float expansionAmount)
	{
		return new Rect(rect.x - expansionAmount, rect.y - expansionAmount, rect.width + expansionAmount * 2, rect.height + expansionAmount * 2);
	}

	public static string Repeat(this char character, int count)
	{
		StringBuilder builder = new StringBuilder();

		for (int i = 0; i < count; i++)
		{
			builder.Append(character);
		}

		return builder.ToString();
	}

	/// <summary>
	/// The last item, or the type's default for an empty list.
	/// </summary>
	public static T GetLastItem<T>(this List<T> list)
	{
		if (list.Count == 0)
		{
			return default(T);
		}

		return list[list.Count - 1];
	}
}
