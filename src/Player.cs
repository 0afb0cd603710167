using UnityEngine;

/// <summary>
/// The character on the platforms. Its origin is at its feet; the sprite stands on it. While
/// swinging it hangs from the rope's end (ropePos) by its hand, body along the rope, feet outward.
/// </summary>
public class Player : FContainer
{
	private const float SHIFT_SPEED = 150.0f;
	private const float FALL_GRAVITY = 800.0f;

	private FSprite _sprite;
	private PlayerStates _state = PlayerStates.Idle;
	private float _scale = 1.0f;
	private float _width;
	private float _height;
	private float _attachX;
	private float _attachY;
	private float _bodyLength;
	private float _bodyAngle;

	private float _shiftX;
	private float _walkPhase;
	private bool _waving;
	private float _waveProgress;

	private Vector2 _cornerPos;
	private float _startAngle;
	private float _angle;
	private float _progress;
	private float _lastX;
	private float _lastY;
	private float _fallEndY;

	private int _hitIdx = -1;
	private bool _crashedAgainstNextPlatform;

	public Vector2 ropePos;
	public float dropSpeed;
	public bool doSounds = true;

	public Player()
	{
		_sprite = new FSprite("Blank");
		_sprite.anchorY = 0.0f;
		AddChild(_sprite);
	}

	public void Reset(CharInfo charInfo, float scale)
	{
		_sprite.SetElementByName("Characters/" + charInfo.characterId);
		_scale = scale;
		_sprite.scale = scale;
		_sprite.color = Color.white;
		_width = _sprite.element.sourceSize.x * scale;
		_height = _sprite.element.sourceSize.y * scale;

		// The hand holding the rope: a little right of the centre, at shoulder height. The tutorial's
		// first jump lands on the third top of its target with these (off the sweet spot).
		_attachX = _width * 0.25f;
		_attachY = _height * 0.7f;
		_bodyLength = Mathf.Sqrt(_attachX * _attachX + _attachY * _attachY);
		_bodyAngle = Mathf.Atan2(_attachX, _attachY) * Mathf.Rad2Deg;

		rotation = 0.0f;
		dropSpeed = 0.0f;
		_progress = 0.0f;
		_hitIdx = -1;
		_crashedAgainstNextPlatform = false;
		Idle();
	}

	public float width { get { return _width; } }
	public float height { get { return _height; } }
	public float attachX { get { return _attachX; } }
	public float attachY { get { return _attachY; } }
	public PlayerStates state { get { return _state; } }
	public float progress { get { return _progress; } }
	public int hitIdx { get { return _hitIdx; } }
	public bool crashedAgainstNextPlatform { get { return _crashedAgainstNextPlatform; } }

	public Vector2 GetPosition()
	{
		return new Vector2(x, y);
	}

	public void Idle()
	{
		_state = PlayerStates.Idle;
		rotation = 0.0f;
		ResetPose();
	}

	public void Wave()
	{
		_waving = true;
		_waveProgress = 0.0f;
	}

	public void Lock()
	{
		_sprite.color = Color.black;
	}

	public void Unlock()
	{
		_sprite.color = Color.white;
	}

	public void Shift(float newX)
	{
		_shiftX = newX;
		_state = PlayerStates.Shifting;
		rotation = 0.0f;
	}

	public void StartRoping()
	{
		_state = PlayerStates.Roping;
		rotation = 0.0f;
	}

	public void Swing(float cornerX, float cornerY)
	{
		_state = PlayerStates.Swinging;
		_cornerPos = new Vector2(cornerX, cornerY);
		ropePos = new Vector2(x + _attachX, y + _attachY);
		_startAngle = CalcRopeAngle();
		_angle = _startAngle;
		_progress = 0.0f;
		_hitIdx = -1;
		_crashedAgainstNextPlatform = false;
		ResetPose();
		HangFromRope();
		_lastX = x;
		_lastY = y;
	}

	public void Walkoff()
	{
		_state = PlayerStates.Walked_Off;
		dropSpeed = 0.0f;
		ResetPose();
		if (doSounds)
		{
			SoundPlayer.instance.PlaySound("Whoosh");
		}
	}

	/// <summary>
	/// Past the top of the arc, feet coming down through the target's top inside its width land;
	/// the body meeting either platform below its top crashes.
	/// </summary>
	public void CheckPlatformCollisions(Platform from, Platform to)
	{
		if (_state != PlayerStates.Swinging)
		{
			return;
		}

		if (_progress > 1.0f && _lastY >= to.y && y < to.y)
		{
			float t = (_lastY - to.y) / (_lastY - y);
			float feetX = _lastX + (x - _lastX) * t;
			if (feetX >= to.x - to.width * 0.5f && feetX <= to.x + to.width * 0.5f)
			{
				_state = PlayerStates.Landed;
				_hitIdx = to.GetHitIdx(feetX - to.x);
				x = feetX;
				y = to.y;
				rotation = 0.0f;
				return;
			}
		}

		if (HitsSide(to))
		{
			Crash(true);
		}
		else if (HitsSide(from))
		{
			Crash(false);
		}
	}

	private void Crash(bool againstNextPlatform)
	{
		_state = PlayerStates.Crashed;
		_crashedAgainstNextPlatform = againstNextPlatform;
		dropSpeed = 0.0f;
		_fallEndY = y - Defines.GAME_HEIGHT;
	}

	/// <summary>
	/// The part of the body (hand to feet, with some thickness) below the platform's top, against
	/// the platform's x range.
	/// </summary>
	private bool HitsSide(Platform platform)
	{
		Vector2 feet = new Vector2(x, y);
		Vector2 hand = ropePos;
		float top = platform.y;

		if (feet.y >= top && hand.y >= top)
		{
			return false;
		}
		if (feet.y >= top)
		{
			feet.x = hand.x + (feet.x - hand.x) * (hand.y - top) / (hand.y - feet.y);
		}
		else if (hand.y >= top)
		{
			hand.x = feet.x + (hand.x - feet.x) * (feet.y - top) / (feet.y - hand.y);
		}

		float halfThickness = _width * 0.35f;
		float left = Mathf.Min(feet.x, hand.x) - halfThickness;
		float right = Mathf.Max(feet.x, hand.x) + halfThickness;
		return right > platform.x - platform.width * 0.5f && left < platform.x + platform.width * 0.5f;
	}

	private float CalcRopeAngle()
	{
		float angle = Mathf.Atan2(ropePos.y - _cornerPos.y, ropePos.x - _cornerPos.x);
		// Keeps a start below the corner on the left continuous with the clockwise swing.
		if (angle < -NMMath.HALF_PI)
		{
			angle += NMMath.PI * 2.0f;
		}
		return angle;
	}

	private void HangFromRope()
	{
		Vector2 dir = ropePos - _cornerPos;
		float length = dir.magnitude;
		if (length <= 0.0f)
		{
			return;
		}
		dir = dir / length;

		x = ropePos.x + dir.x * _bodyLength;
		y = ropePos.y + dir.y * _bodyLength;
		// Turns the sprite so its hand (attachX, attachY from the feet) points back along the rope.
		rotation = Mathf.Atan2(-dir.x, -dir.y) * Mathf.Rad2Deg - _bodyAngle;
	}

	private void ResetPose()
	{
		_sprite.x = 0.0f;
		_sprite.y = 0.0f;
		_sprite.rotation = 0.0f;
	}

	public void Update(float time)
	{
		switch (_state)
		{
			case PlayerStates.Shifting:
				x = NMMath.Merge(x, _shiftX, SHIFT_SPEED * time);
				Walk(time);
				if (x == _shiftX)
				{
					_state = PlayerStates.Idle;
					ResetPose();
				}
				break;

			case PlayerStates.Roping:
				Walk(time);
				break;

			case PlayerStates.Swinging:
				_lastX = x;
				_lastY = y;

				// Unwraps the angle so it keeps falling past -pi as the swing goes on.
				float angle = CalcRopeAngle();
				while (angle > _angle + NMMath.PI)
				{
					angle -= NMMath.PI * 2.0f;
				}
				while (angle < _angle - NMMath.PI)
				{
					angle += NMMath.PI * 2.0f;
				}
				_angle = angle;

				_progress = (_startAngle - _angle) / Mathf.Max(_startAngle - NMMath.HALF_PI, 0.1f);
				HangFromRope();
				break;

			case PlayerStates.Crashed:
				if (y > _fallEndY)
				{
					dropSpeed += FALL_GRAVITY * time;
					y -= dropSpeed * time;
				}
				break;
		}

		if (_waving)
		{
			// A short wiggle with a little hop.
			_waveProgress += time * 1.5f;
			float fade = 1.0f - _waveProgress;
			_sprite.rotation = Mathf.Sin(_waveProgress * NMMath.PI * 6.0f) * 12.0f * fade;
			_sprite.y = Mathf.Sin(_waveProgress * NMMath.PI) * _height * 0.15f;
			if (_waveProgress >= 1.0f)
			{
				_waving = false;
				ResetPose();
			}
		}
	}

	private void Walk(float time)
	{
		if (_waving)
		{
			return;
		}
		_walkPhase += time * 18.0f;
		_sprite.y = Mathf.Abs(Mathf.Sin(_walkPhase)) * _scale;
	}
}
