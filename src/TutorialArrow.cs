using UnityEngine;

/// <summary>
/// A dotted arc of the swing path around its origin (the platform's corner): from the left, over
/// the top, to the right, the dots growing towards the end to show the direction.
/// </summary>
public class TutorialArrow : FContainer
{
	private const float DOT_SIZE_START = 1.5f;
	private const float DOT_SIZE_END = 3.5f;

	private FSprite[] _dots;
	private float _startRadius;
	private float _endGap;
	private float _radius;

	// startRadius: the radius until one is set; endGap: the degrees left open at each end of the
	// half circle, so the arc neither covers the player nor the target.
	public TutorialArrow(string elementName, float startRadius, float endGap, int count)
	{
		_startRadius = startRadius;
		_endGap = endGap;

		_dots = new FSprite[count];
		for (int i = 0; i < count; i++)
		{
			FSprite dot = new FSprite(elementName);
			float size = count > 1 ? NMMath.Lerp(DOT_SIZE_START, DOT_SIZE_END, (float)i / (count - 1)) : DOT_SIZE_END;
			dot.width = size;
			dot.height = size;
			_dots[i] = dot;
			AddChild(dot);
		}

		Reset();
	}

	public void Reset()
	{
		radius = _startRadius;
	}

	public float radius
	{
		get { return _radius; }
		set
		{
			_radius = value;
			int count = _dots.Length;
			for (int i = 0; i < count; i++)
			{
				float t = count > 1 ? (float)i / (count - 1) : 1.0f;
				float a = NMMath.Lerp(180.0f - _endGap, _endGap, t) * Mathf.Deg2Rad;
				_dots[i].x = Mathf.Cos(a) * _radius;
				_dots[i].y = Mathf.Sin(a) * _radius;
				_dots[i].rotation = -a * Mathf.Rad2Deg;
			}
		}
	}
}
