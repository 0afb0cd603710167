using UnityEngine;

/// <summary>
/// A sprite thrown with gravity and spin; it leaves its container once it has fallen below the
/// screen.
/// </summary>
public class GravitySprite : FSprite
{
	private const float GRAVITY = -1000.0f;

	private float _velocityX;
	private float _velocityY;
	private float _spin;
	private float _delay;

	public GravitySprite(string elementName) : base(elementName)
	{
	}

	/// <summary>
	/// Velocities in points a second, spin in degrees a second, delay in seconds.
	/// </summary>
	public void Move(float velocityX, float velocityY, float spin, float delay)
	{
		_velocityX = velocityX;
		_velocityY = velocityY;
		_spin = spin;
		_delay = delay;

		ListenForUpdate(HandleUpdate);
	}

	private void HandleUpdate()
	{
		float time = SwingGameMain.time;

		if (_delay > 0.0f)
		{
			_delay -= time;
			return;
		}

		_velocityY += GRAVITY * time;
		x += _velocityX * time;
		y += _velocityY * time;
		rotation += _spin * time;

		if (_velocityY < 0.0f && LocalToGlobal(Vector2.zero).y < -Futile.screen.halfHeight - Mathf.Max(width, height))
		{
			RemoveListenForUpdate();
			RemoveFromContainer();
		}
	}
}
