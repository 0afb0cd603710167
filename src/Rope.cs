using UnityEngine;

/// <summary>
/// A thin line from the top right corner of the player's platform to the player's hand. While
/// roping its far end (playerPos) is written by the owner; once swinging the rope is stiff and its
/// far end circles the corner clockwise, slowed going up and sped up coming down.
/// </summary>
public class Rope : FContainer
{
	private const float THICKNESS = 1.5f;
	private const float SWING_SPEED = 3.2f;
	private const float SWING_GRAVITY = 3.0f;
	private const float REMOVE_SPEED = 4.0f;

	private FSprite _line;
	private RopeStates _state;
	private Vector2 _cornerPos;
	private Vector2 _playerPos;
	private float _radius;
	private float _angle;
	private float _angularSpeed;
	private Vector2 _removeStartPos;
	private float _removeProgress;
	private float _removeSpeed;

	public Rope()
	{
		_line = new FSprite("Blank");
		_line.anchorX = 0.0f;
		AddChild(_line);

		Reset();
	}

	public void Reset()
	{
		_state = RopeStates.Idle;
		_radius = 0.0f;
		_angle = NMMath.PI;
		_angularSpeed = 0.0f;
		_removeProgress = 0.0f;
	}

	public Color color
	{
		get { return _line.color; }
		set { _line.color = value; }
	}

	public Vector2 playerPos
	{
		get { return _playerPos; }
		set
		{
			_playerPos = value;
			UpdateLine();
		}
	}

	public float length
	{
		get { return NMMath.calcDistance(_cornerPos.x, _cornerPos.y, _playerPos.x, _playerPos.y); }
	}

	/// <summary>
	/// Pi less the far end's angle around the corner: 0 level on the left, pi level on the right.
	/// </summary>
	public float swingProgress
	{
		get { return NMMath.PI - _angle; }
	}

	public void StartRoping(Player player, Platform platform)
	{
		_cornerPos = new Vector2(platform.xBase + platform.width * 0.5f, platform.yBase);
		_playerPos = new Vector2(player.x + player.attachX, player.y + player.attachY);
		_angle = CalcAngle();
		_state = RopeStates.Roping;
		UpdateLine();
	}

	public void Swing()
	{
		_radius = length;
		_angle = CalcAngle();
		_angularSpeed = SWING_SPEED;
		_state = RopeStates.Swinging;
	}

	public void Remove(float speed)
	{
		_removeStartPos = _playerPos;
		_removeProgress = 0.0f;
		_removeSpeed = speed;
		_state = RopeStates.Removing;
	}

	private float CalcAngle()
	{
		float angle = Mathf.Atan2(_playerPos.y - _cornerPos.y, _playerPos.x - _cornerPos.x);
		if (angle < -NMMath.HALF_PI)
		{
			angle += NMMath.PI * 2.0f;
		}
		return angle;
	}

	public void Update(float time)
	{
		switch (_state)
		{
			case RopeStates.Swinging:
				// Clockwise angular speed under a gravity that scales with the radius, so every
				// swing takes about as long whatever the rope's length.
				_angularSpeed += SWING_GRAVITY * Mathf.Cos(_angle) * time;
				_angle -= _angularSpeed * time;
				// Hanging straight down the rope rests against its own platform's side.
				if (_angle < -NMMath.HALF_PI)
				{
					_angle = -NMMath.HALF_PI;
					_angularSpeed = 0.0f;
				}
				playerPos = new Vector2(_cornerPos.x + Mathf.Cos(_angle) * _radius, _cornerPos.y + Mathf.Sin(_angle) * _radius);
				break;

			case RopeStates.Removing:
				_removeProgress = Mathf.Clamp01(_removeProgress + time * _removeSpeed * REMOVE_SPEED);
				float t = NMMath.EaseInQuad(_removeProgress);
				playerPos = new Vector2(NMMath.Lerp(_removeStartPos.x, _cornerPos.x, t), NMMath.Lerp(_removeStartPos.y, _cornerPos.y, t));
				if (_removeProgress >= 1.0f)
				{
					isVisible = false;
					_state = RopeStates.Idle;
				}
				break;

			default:
				UpdateLine();
				break;
		}
	}

	private void UpdateLine()
	{
		float dx = _playerPos.x - _cornerPos.x;
		float dy = _playerPos.y - _cornerPos.y;

		_line.x = _cornerPos.x;
		_line.y = _cornerPos.y;
		_line.width = Mathf.Sqrt(dx * dx + dy * dy);
		_line.height = THICKNESS;
		_line.rotation = -Mathf.Atan2(dy, dx) * Mathf.Rad2Deg;
	}
}
