/*
 * AddSpikeOn takes a sprite from the free list or makes a new one, sets its angle once and draws
 * its first frame. Update ages every live spike by the frame time and moves spent ones to the free
 * list, so sprites are reused rather than recreated. A spike's position, length and alpha come
 * from its age alone, in UpdateSpike.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Thin lines that shoot from one point to another and fade out, drawn with pooled sprites.
/// </summary>
public class Spikes : FContainer
{
	private const float THICKNESS = 1.5f;

	private class Spike
	{
		public FSprite sprite;
		public Vector2 from;
		public Vector2 to;
		public float duration;
		public float age;
	}

	private List<Spike> _spikes = new List<Spike>();
	private List<Spike> _freeSpikes = new List<Spike>();

	public void AddSpikeOn(float x1, float y1, float x2, float y2, float duration, Color color)
	{
		Spike spike;
		if (_freeSpikes.Count > 0)
		{
			spike = _freeSpikes[_freeSpikes.Count - 1];
			_freeSpikes.RemoveAt(_freeSpikes.Count - 1);
		}
		else
		{
			spike = new Spike();
			spike.sprite = new FSprite("Blank");
		}

		spike.from = new Vector2(x1, y1);
		spike.to = new Vector2(x2, y2);
		// The floor keeps age / duration finite when the given duration is zero or negative.
		spike.duration = Mathf.Max(duration, 0.01f);
		spike.age = 0.0f;
		spike.sprite.color = color;
		spike.sprite.rotation = -Mathf.Atan2(y2 - y1, x2 - x1) * Mathf.Rad2Deg;

		_spikes.Add(spike);
		AddChild(spike.sprite);
		UpdateSpike(spike);
	}

	public void Update(float time)
	{
		// Walking backwards lets RemoveAt drop a spike without skipping the next one.
		for (int n = _spikes.Count - 1; n >= 0; n--)
		{
			Spike spike = _spikes[n];
			spike.age += time;
			if (spike.age >= spike.duration)
			{
				spike.sprite.RemoveFromContainer();
				_spikes.RemoveAt(n);
				_freeSpikes.Add(spike);
			}
			else
			{
				UpdateSpike(spike);
			}
		}
	}

	private void UpdateSpike(Spike spike)
	{
		// The head races ahead and the tail follows, so the line shoots out and shrinks away.
		float t = spike.age / spike.duration;
		// The head reaches the target at t = 0.5 (2 × 0.5 clamps to 1) and stays there, while the
		// tail is eased over the whole life.
		float head = NMMath.EaseOutCubic(Mathf.Clamp01(t * 2.0f));
		float tail = NMMath.EaseInOutQuad(t);

		float hx = NMMath.Lerp(spike.from.x, spike.to.x, head);
		float hy = NMMath.Lerp(spike.from.y, spike.to.y, head);
		float tx = NMMath.Lerp(spike.from.x, spike.to.x, tail);
		float ty = NMMath.Lerp(spike.from.y, spike.to.y, tail);

		FSprite sprite = spike.sprite;
		sprite.x = (hx + tx) * 0.5f;
		sprite.y = (hy + ty) * 0.5f;
		sprite.width = NMMath.calcDistance(hx, hy, tx, ty);
		sprite.height = THICKNESS;
		sprite.alpha = 1.0f - t;
	}
}
