/*
 * Animates a ring of sixteen dots. Each Update adds time times speed to a progress value, eases
 * the radius from zero to radiusEnd along an out-cubic curve and fades alpha linearly. At progress
 * 1, which takes one second at speed 1, it only sets obsolete and leaves removal or Reset to the
 * caller.
 */
using UnityEngine;

/// <summary>
/// A ring of dots that grows to radiusEnd and fades out, then is obsolete.
/// </summary>
public class Blast : FContainer
{
	private const int DOT_COUNT = 16;
	private const float DOT_SIZE = 3.0f;

	private FSprite[] _dots = new FSprite[DOT_COUNT];
	private float _progress;

	public bool obsolete;
	public float speed;
	public float radiusEnd;

	public Blast()
	{
		for (int i = 0; i < DOT_COUNT; i++)
		{
			FSprite dot = new FSprite("Blank");
			dot.width = DOT_SIZE;
			dot.height = DOT_SIZE;
			// Turns each square by its own place on the ring, 22.5 degrees apart, so every dot
			// faces the centre the same way.
			dot.rotation = -360.0f * i / DOT_COUNT;
			_dots[i] = dot;
			AddChild(dot);
		}

		Reset();
	}

	public void Reset()
	{
		obsolete = false;
		_progress = 0.0f;
		speed = 1.0f;
		radiusEnd = 50.0f;
		PlaceDots(0.0f);
		alpha = 1.0f;
	}

	public Color color
	{
		set
		{
			for (int i = 0; i < DOT_COUNT; i++)
			{
				_dots[i].color = value;
			}
		}
	}

	public void Update(float time)
	{
		_progress += time * speed;
		PlaceDots(NMMath.Lerp_clamp_ease(0.0f, radiusEnd, _progress, EaseMethods.easeMethodOutCubic));
		alpha = Mathf.Clamp01(1.0f - _progress);
		if (_progress >= 1.0f)
		{
			obsolete = true;
		}
	}

	private void PlaceDots(float radius)
	{
		for (int i = 0; i < DOT_COUNT; i++)
		{
			float a = NMMath.PI * 2.0f * i / DOT_COUNT;
			_dots[i].x = Mathf.Cos(a) * radius;
			_dots[i].y = Mathf.Sin(a) * radius;
		}
	}
}
